using UnityEngine;

public class CAB_Random : StateMachineBehaviour {
	
	public string randomParameterName;
	public int rangeMin;
	public int rangeMax;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetInteger (randomParameterName, Random.Range (rangeMin, rangeMax + 1));
	}
}
