/*
 * Animates a counter that eases from its shown value toward a target. While counting it scales an
 * icon up when rising and down when falling, and plays a sound every third frame. Once the shown
 * value matches, it eases the icon back to normal size.
 */
using UnityEngine;

public class CBitCount : MonoBehaviour {
	[SerializeField]
	private CNumberView numbers;
	[SerializeField]
	private Transform bitsSp;
	private int numberBuff = 0;
	private float numberShow = 0;
	public AudioClip m_sfx;
	public int number{
		set{ numberBuff = value;}
	}
	public bool setLocation = true;
	void Start () {
		this.numberShow = (float)numberBuff;
		string s = ((int)numberShow).ToString();
		numbers.number = s;
		if(this.setLocation)
			numbers.transform.localPosition = new Vector3(14.5f * s.Length,0,-100);
	}
	void Update(){
		if (numberBuff != (int)numberShow) {
			// Lerp from below never reaches the target, so a one-step gap snaps straight to it; a
			// falling value needs no snap because truncation lands on the target.
			if(numberBuff - (int)numberShow == 1){
				numberShow = (float)numberBuff;
			}
			if (numberBuff > (int)numberShow) {
				bitsSp.localScale = Vector3.Lerp(bitsSp.localScale,new Vector3(1.8f,1.8f,1.8f),5*Time.deltaTime);
			}else if (numberBuff < (int)numberShow){
				bitsSp.localScale = Vector3.Lerp(bitsSp.localScale,new Vector3(0.6f,0.6f,0.6f),5*Time.deltaTime);
			}
			numberShow = Mathf.Lerp(numberShow,(float)numberBuff,5 * Time.deltaTime);
			string s = ((int)numberShow).ToString();
			numbers.number = s;
			if(this.setLocation)
				numbers.transform.localPosition = new Vector3(14.5f * s.Length,0,-100);
			if(Time.frameCount % 3==0)CSFX_Mgr.Play(m_sfx, 1);
		}else{
			if(!Mathf.Approximately( bitsSp.localScale.x,1))bitsSp.localScale = Vector3.Lerp(bitsSp.localScale, new Vector3(1,1,1),8*Time.deltaTime);
		}
	}
}
