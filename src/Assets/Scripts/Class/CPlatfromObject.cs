using UnityEngine;

public class CPlatfromObject : MonoBehaviour
{
    [System.Serializable]
    public class PlatfromObj
    {
        public Platfrom platfrom;
        public GameObject obj;
    }

    public enum Platfrom
    {
        GPG,
        IOS
    };

    public PlatfromObj[] platfromObj;

    void Start()
    {
        Platfrom currentPlatfrom = Platfrom.GPG;
#if UNITY_IOS
        currentPlatfrom = Platfrom.IOS;
#endif

#if UNITY_ANDROID
        currentPlatfrom = Platfrom.GPG;

#endif
        foreach (PlatfromObj p in platfromObj)
        {
            if (p.platfrom != currentPlatfrom)
            {
                if (p.obj != null) {
                    Destroy(p.obj);
                }
                
            }
            else
            {
                if (p.obj != null)
                {
                    p.obj.SetActive(true);
                }
                
            }
        }
        Destroy(this);
    }
}
