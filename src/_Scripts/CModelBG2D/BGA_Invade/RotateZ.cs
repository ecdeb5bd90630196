/*
 * Spins the object about its local z axis by speed degrees per second while shouldUpdate is set.
 */
using UnityEngine;

namespace BGAInvade
{
    public class RotateZ : MonoBehaviour
    {
        public float speed = 1;

        public bool shouldUpdate = true;

        void Update()
        {

            if (shouldUpdate)
            {
                transform.Rotate(new Vector3(0, 0, speed) * Time.deltaTime);
            }

        }
    }
}
