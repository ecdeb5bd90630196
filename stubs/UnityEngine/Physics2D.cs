// Stand-in for Unity's 2D physics, its plainest working part: a non-kinematic, awake body moves by its velocity each
// frame; when the boxes of two objects (one with a body) first overlap, both get OnCollisionEnter2D (a body stops
// against the other, as the default material does) or, if either collider is a trigger, OnTriggerEnter2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal Rect Box()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            Vector2 wh = new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y));
            return new Rect(p.x + offset.x * s.x - wh.x / 2, p.y + offset.y * s.y - wh.y / 2, wh.x, wh.y);
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        bool sleeping;
        public void Sleep() { sleeping = true; velocity = Vector2.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }

        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        // One physics step of the frame (before Update, as Unity's).
        internal static void Step(float dt)
        {
            List<GameObject> live = Engine.Live().Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody2D b in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).Where(b => !b.isKinematic && !b.sleeping).ToList())
                b.transform.position += (Vector3)(b.velocity * dt);
            // Each box once with its body and its rect; a pair needs a body on one side.
            var boxes = live.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled && !c.destroyed)
                            .Select(c => (box: c, body: c.GetComponent<Rigidbody2D>(), rect: c.Box())).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i].box, c = boxes[j].box;
                    Rigidbody2D ba = boxes[i].body, bc = boxes[j].body;
                    if (a.gameObject == c.gameObject || (ba == null && bc == null) || !boxes[i].rect.Overlaps(boxes[j].rect)) continue;
                    now.Add((a, c));
                    if (touching.Contains((a, c))) continue;
                    if (a.isTrigger || c.isTrigger)
                    {
                        GameObject.Deliver(a.gameObject, "OnTriggerEnter2D", c);
                        GameObject.Deliver(c.gameObject, "OnTriggerEnter2D", a);
                        continue;
                    }
                    foreach (Rigidbody2D b in new[] { ba, bc }.Where(b => b != null && !b.isKinematic)) b.velocity = Vector2.zero;
                    GameObject.Deliver(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = c });
                    GameObject.Deliver(c.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            touching = now;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
    }
}
