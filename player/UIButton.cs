// Scene wiring: stands in for a UI button's persistent OnClick (a target and a method name set in the scene),
// so a tap on the object calls that method on the (cloned) target.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;

    void OnMouseUpAsButton()
    {
        target.SendMessage(method);
    }
}
