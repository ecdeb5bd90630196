/*
 * Declares a message-box overlay with a callback delegate and button enums; every virtual member
 * has an empty body, so behaviour comes only from overrides.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MessageBox : CUIOverlay{
	/// <summary>
	/// The callback receives the box itself and the action chosen, so one handler can serve several
	/// boxes.
	/// </summary>
	public delegate void DAction(CUI_MessageBox mb,MB_ActionType actionType);
	public enum MB_Type{
		NONE	,
		YES_NO	,
		OK
	};
	public enum MB_ActionType{
		YES	,
		NO	,
		OK
	}

	public virtual void setup(string text,MB_Type type ,Vector2 size , DAction action){
	
	}
	
	private void ResetUI(){}
	
	public virtual void setText(string t){}
	
	public virtual void Dismiss(){}
	
	public virtual void Kill(){}
	
	public virtual void StartDetecting(){}
	public virtual void StopDetecting(){}


}
