using UnityEngine;

public class CAB_RandomLength : StateMachineBehaviour {
	public string NextStateName;
	public string TriggerName;
	
	public int[] numCycle;
	int length;
	float timeEnter;
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		length = numCycle[Random.Range(0, numCycle.Length)];
		timeEnter = Time.time;
	}
	
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		float time = Time.time - timeEnter;
		if ( time / stateInfo.length >= length)
		{
			if ( string.IsNullOrEmpty(TriggerName))
			{
				animator.Play(NextStateName);
			}
			else
			{
				animator.SetTrigger(TriggerName);
			}
		}
	}
}
