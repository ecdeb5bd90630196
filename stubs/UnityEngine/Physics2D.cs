// Stand-in for Unity's 2D colliders: no physics; a collider is a component that can be switched on and off.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
}
