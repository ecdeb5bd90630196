/*
 * Reports connectivity from Unity's reachability status: carrier data or local network counts as
 * connected, and only NotReachable gives false.
 */
using UnityEngine;

public class CNetwork
{
    public static bool isNetworkConnected()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }
}
