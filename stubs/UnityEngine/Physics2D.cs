// Stand-in for Unity's 2D physics: colliders and bodies keep what the scripts set; nothing is simulated.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        bool sleeping;
        public void Sleep() { sleeping = true; velocity = Vector2.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }
    }

    public class Collision2D
    {
        public Collider2D collider;
    }
}
