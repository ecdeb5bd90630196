/*
 * Sizes the package scroller by the package page manager's buyable entry count.
 */
using UnityEngine;

public class C4_ShopUI_UpdateScrollerLimit_Package : C4_ShopUI_UpdateScrollerLimit {

	public C4_ShopUI_PackagePageManager packagePagemanager;

	protected override int updateRowCountToUse ()
	{
		return packagePagemanager.concreteBuyableScriptableObjectList.Length;
	}
}
