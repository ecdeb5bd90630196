using UnityEngine;

/// <summary>
/// Look at. Make one object look at other targets 
/// </summary>
[ExecuteInEditMode]
public class LookAt : MonoBehaviour {
    //the agent should look at the plaet
    //create a public member uribale to acess the planet you wish to 'look_at'
    //from unity drag and drop the model(s) you wish to rotate
    public GameObject lookAtObject;
	/// <summary>
	/// LateUpdate runs after every Update, so a target moved this frame is already in place. With
	/// no target, the rotation is left unchanged.
	/// </summary>
	void LateUpdate () {

        if (lookAtObject != null)
            transform.LookAt(lookAtObject.transform.position);
        
	}
}
