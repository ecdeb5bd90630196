using UnityEngine;

public class CPlatfromObjectPosition : MonoBehaviour {
	
    [System.Serializable]
    public class PlatfromObj
    {
        public Platfrom platfrom;
        public float posX;
    }

    public enum Platfrom
    {
        GPG,
        IOS
    };
    public PlatfromObj[] platfromObj;
    
    void Start () {
        Platfrom currentPlatfrom = Platfrom.GPG;
#if UNITY_IOS
        currentPlatfrom = Platfrom.IOS;
#endif

#if UNITY_ANDROID
        currentPlatfrom = Platfrom.GPG;

#endif



        foreach (PlatfromObj p in platfromObj)
        {
            if (p.platfrom == currentPlatfrom)
            {
                Vector3 pos = transform.localPosition;
                pos.x = p.posX;
                transform.localPosition = pos;
                break;
            }
        }
        Destroy(this);
    }
}
