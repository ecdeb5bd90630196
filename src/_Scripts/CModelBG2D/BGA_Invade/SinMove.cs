/*
 * Sets local y to abs(amplty * sin(timePassed * feq + offset)), keeping x and z. Clearing
 * shouldUpdate freezes the time, but y is still written every frame.
 */
using UnityEngine;

namespace BGAInvade
{
    public class SinMove : MonoBehaviour
    {

        public float offset;
        float timePassed;
        public float amplty = 1;
        public float feq = 1;

        public bool shouldUpdate = true;

        void Update()
        {
            if (shouldUpdate)
            {
                timePassed += Time.deltaTime;
            }

            transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Abs(amplty * Mathf.Sin(timePassed * feq + offset)), transform.localPosition.z);
        }
    }
}
