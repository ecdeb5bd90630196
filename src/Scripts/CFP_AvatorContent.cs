using UnityEngine;

public class CFP_AvatorContent : MonoBehaviour {
}
