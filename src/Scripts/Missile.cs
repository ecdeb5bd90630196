/*
 * Moves a sprite upward at a fixed speed until its lifetime ends or it touches an object carrying
 * a SinMove component. Then it hides the sprite and detaches its smoke trail so the trail can
 * fade. After the trail's particle lifetime, it reattaches the trail and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class Missile : MonoBehaviour {

	public float speed = 100f;
	public float lifeTime = 1f;

	float currentLifeTime;

	ParticleSystem smokeTrailParticle;



	void Start () {
		currentLifeTime = lifeTime;
		smokeTrailParticle = GetComponentInChildren<ParticleSystem>();


	}
	
	void Update () {

		transform.Translate(Vector3.up * speed * Time.deltaTime);

		currentLifeTime -= Time.deltaTime;
		if ( currentLifeTime <= 0f ) recycle();


	}

	void OnTriggerEnter2D( Collider2D coll )
	{
		if (coll.gameObject.GetComponentInChildren<BGAInvade.SinMove>() )
		{
			spawnExplosion ();
			recycle ();
		}
	}

	void spawnExplosion()
	{
	}

	void recycle ()
	{
		currentLifeTime = lifeTime;

		// Detaching with zero emission leaves the existing smoke in place to fade out, instead of
		// it moving or vanishing with the missile.
		smokeTrailParticle.transform.parent = null;
		smokeTrailParticle.emissionRate = 0f;
		StartCoroutine( waitAndReconstructParticle() );

		GetComponent<SpriteRenderer>().enabled = false;
	}


	IEnumerator waitAndReconstructParticle()
	{
		yield return new WaitForSeconds (smokeTrailParticle.startLifetime);


		smokeTrailParticle.transform.parent = gameObject.transform;	//reparent the particle system to the parent
		smokeTrailParticle.transform.localPosition = Vector3.zero;
		smokeTrailParticle.transform.localRotation = Quaternion.identity;
		smokeTrailParticle.emissionRate = 100f;
		smokeTrailParticle.Stop ();
		gameObject.active = false;
	}


}
