using UnityEngine;

public class CBGA_ceng1fong1 : MonoBehaviour {

    


	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}

}
