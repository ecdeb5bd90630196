/*
 * Draws a string as a row of sprites, one SpriteRenderer per character placed right to left, and
 * also sends gameplay and purchase analytics events. CNumberView maps digits and the characters .
 * / + - to sprites and shows them in its digit slots. CAnalytics builds event dictionaries from
 * save data and play settings.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CNumberView : MonoBehaviour {
	public string startUpNuber;
	public SpriteRenderer[] digits;
	public string spriteSetName;
	[SerializeField]
	private Sprite[] numberSprite;
	[SerializeField]
	private Sprite dotSprite;
	[SerializeField]
	private Sprite slashSprite;
	[SerializeField]
	private Sprite plusSprite;
	[SerializeField]
	private Sprite minusSprite;
	public Color startUpColor = Color.white;
	private bool setuped = false;
	private Dictionary<char,Sprite> sprite = new Dictionary<char, Sprite>();
	public float spacing = 130;
	private string _number = null;
	public string number {
		get {
			return _number;
		}
		set {
			setNumber (value);
			_number = value;
		}
	}
	private Color _color  ;
	public Color color {
		get{ return _color;}
		set{ foreach(SpriteRenderer s in this.digits)
			{
				s.color = value;
			}
			this._color = value;
		}
	}
	public void setUp(){
		// Set first so that the number assignment at the end of this method, which goes through
		// setNumber, does not call setUp again.
		this.setuped = true;
		this.sprite = new Dictionary<char, Sprite>();
		for (int i = 0; i < numberSprite.Length; i++) {
			// Each sprite is keyed by the first character of its index, so index 3 maps to '3'.
			this.sprite[i.ToString()[0]] = numberSprite[i]; 
		}
		this.sprite ['.'] = this.dotSprite;
		this.sprite ['/'] = this.slashSprite;
		this.sprite ['+'] = this.plusSprite;
		this.sprite ['-'] = this.minusSprite;
		for(int i = 0; i < digits.Length;i++)
		{
			// Slot 0 sits at x 0 and each later slot one spacing further left, so slot 0 shows the
			// last character.
			digits[i].transform.localPosition = new Vector3(spacing * -1*i, 0);
			if(this._number == null)
			{
				digits[i].gameObject.SetActive(false);
			}
		}
		if(this._number == null)this.number = startUpNuber;
		if(this._color != this.startUpColor)this.color = this.startUpColor;
	}
	void Awake(){
		setUp ();
	}
	private void setNumber(string num){
		if (!this.setuped) 
			this.setUp ();

		int i = 0;
		// With five slots, "12.5" puts '5' in slot 0, '.' in slot 1, '2' in slot 2 and '1' in slot
		// 3, and hides slot 4. Characters beyond the slot count at the left are dropped, and
		// spaces or unmapped characters hide their slot.
		for (i = 0; i < num.Length && i < this.digits.Length; i++) {
			if( num[num.Length - i - 1]!=' ')
			{

				if(this.sprite.ContainsKey(num[num.Length - i - 1]))
				{
					this.digits[i].sprite = this.sprite[num[num.Length - i - 1]];
					this.digits[i].gameObject.SetActive(true);
				}
			    else{
					this.digits[i].gameObject.SetActive(false);
				}
			}else{
				this.digits[i].gameObject.SetActive(false);
			}
		}
		for(;i < this.digits.Length;i++)
		{
			this.digits[i].gameObject.SetActive(false);
		}

	}
}

public class CAnalytics{
	public static void FreePlayGameOver(string songID,string levelName,bool clear,int score,float time,CMP_Mode mode){
		var dict = new Dictionary<string, object>() { {"song", songID }, {"level" , levelName } , {"score" , score} , {"rank", CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank }, { "time", time }, { "clear" , clear } ,{"deviceModel",SystemInfo.deviceModel}};
		// Mode settings are added only when they differ from their defaults: narrow from 100,
		// accel from 0, and the flags only when true.
		if (mode.Narrow != 100)
			dict ["narrow"] =  mode.Narrow.ToString();
		if (mode.Accel != 0)
			dict ["accel"] = mode.Accel.ToString();
		if (mode.Mirror)
			dict ["mirror"] = mode.Mirror;
		if (mode.Bleed)
			dict ["bleed"] = mode.Bleed;
		if (mode.LAuto || mode.RAuto || mode.PAuto)
			dict ["auto"] = mode.LAuto || mode.RAuto || mode.PAuto;
		UnityEngine.Analytics.Analytics.SetUserId (CGlobalMgr.SaveMgr.saveData.sysinfo1.identifier.ToString () );
		UnityEngine.Analytics.Analytics.CustomEvent ("FreePlayGameOver", dict);
	}


	public static void ItemBought(string itemid){
		var dict = new Dictionary<string, object>() { { "itemID", itemid } };
		UnityEngine.Analytics.Analytics.SetUserId (CGlobalMgr.SaveMgr.saveData.sysinfo1.identifier.ToString () );
		UnityEngine.Analytics.Analytics.CustomEvent ("ItemBought", dict);
	}
}
