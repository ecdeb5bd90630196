using UnityEngine;

    //IBillBoardQuad
    //Billboard the quad's direction to the designated camera location.
    //Make a traditional skybox look passible for directionalLight (Bidirectional Reflectance Distribution function- BRDF) and it's reflective properties.

    public class BillBoardQuad : MonoBehaviour
    {

        public Camera lookAtCamera;

        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {
            transform.LookAt(lookAtCamera.transform.position);

        }

    }
