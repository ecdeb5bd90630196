using UnityEngine;

public class C4News : MonoBehaviour
{
}
