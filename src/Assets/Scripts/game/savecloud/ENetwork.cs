/*
 * Declares the save actions, save result codes, a callback that receives a result, and the choice
 * of local or remote source.
 */
using UnityEngine;

public enum ENetworkSaveAction
{
	WRITE,
	WRITE_BLOCK,
	READ,
	READ_DEFER,
}

public enum ENetworkSaveResult
{
	/// <summary>
	/// NONE is the zero value, so an unset result is neither SUCCEED nor FAIL.
	/// </summary>
	NONE,

	SUCCEED,
	FAIL,
	DATA_ERROR,
	DATA_VERSION_INVALID,

	NO_CLOUD_SAVE,
	NOT_AVAILABLE,
}

public delegate void DNetworkSaveResult (ENetworkSaveResult success);

public enum ENetworkSource
{
	LOCAL,
	REMOTE,
	LOCAL_OR_REMOTE
}
