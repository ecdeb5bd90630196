using UnityEngine;

public enum EShopType
{
	NONE,

	GOOGLE_PLAY,
	APP_STORE,

	CODE,
	BITS,
	VER1,//old product id
	SHARE,
	FREE,
	FRAG,
}

public enum EShopItemType
{
	NONE,

	BITS,
	PACKAGE,//repeat
	PREMIUM,
	DOUBLE_EXP,
    RANK,
	ITEM,
    TRACK,//track
	CREDIT,
	CONSUMABLE,//temp use only
}
