// Stand-in for UnityEngine's 2D colliders: components that can be switched on and off.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
}
