/*
 * Slides the object along x from its position when fadeTo is called to the given x, with y and z
 * set to 0, using the inherited sm_t.
 */
using UnityEngine;

public class CShop_Song_List : CAnim
{
    // Use this for initialization
    void Start()
    {
        length = 0.5f;
    }

    float x0, x1;

    public void fadeTo(float x)
    {
        x0 = transform.localPosition.x;
        x1 = x;
        timer = 0;
        animateSpeed = 1;
    }

    // Update is called once per frame
    void Update()
    {
        AnimUpdate();
    }



    public override void Animate()
	{

		if (inside(0, 0.5f))
		{
            transform.localPosition = Vector3.Lerp(new Vector3(x0, 0, 0), new Vector3(x1, 0, 0), sm_t);
		}

	}

}
