/*
 * Empty singleton type deriving from CSingleton, adding no members of its own.
 */
using UnityEngine;

public class CShop_PageSong : CSingleton<CShop_PageSong>
{
}
