using UnityEngine;

//spawn game objects depending on current setting and
//set position as defined by serialized transform array

public class IxriTroGOSpawnInOrder : MonoBehaviour {

	public GameObject prefabToSpawn;			//set the prefab to spawn
	public Transform[] spawnPositions;			//specifiy where it is being spawned
	public bool useAllChildTransformAsSpawnPoint;

	private GameObject[] objectPool;
	private int objectPoolID;
	private int spawnPositionID;				//indiciates the order (per current setting)

	[Range(2, 256)]								// number of pooled objects
	public int cachSize = 10;


	public enum spawnOrder { OneAfterAnother, RandomNonRepeat, TrueRandom}


	void Awake()
	{
		if (spawnPositions == null) Debug.LogWarning("spawnPositions is not set!");

		if (useAllChildTransformAsSpawnPoint && GetComponentsInChildren<Transform>() != null) spawnPositions = GetComponentsInChildren<Transform>();

		objectPool = new GameObject[cachSize];
		GameObject objectPoolRoot = new GameObject();
		objectPoolRoot.name = "ObjectPoolRoot";
		objectPoolRoot.transform.position = Vector3.zero;
		objectPoolRoot.transform.rotation = Quaternion.identity;


		for (int i = 0; i < objectPool.Length; i++)
		{
			objectPool[i] = (GameObject)Instantiate(prefabToSpawn);
			objectPool[i].SetActive(false);
			objectPool[i].transform.parent = objectPoolRoot.transform;
		}

	}

	public void SpawnPrefab()
	{

		if (prefabToSpawn != null)
		{


			GameObject newObject = objectPool[objectPoolID];

			newObject.transform.position = spawnPositions[spawnPositionID].position;
			newObject.transform.rotation = spawnPositions[spawnPositionID].rotation;

			//make sure the renderer is on again and start the particle system from the sly
			newObject.GetComponent<SpriteRenderer>().enabled = true;
			newObject.GetComponentInChildren<ParticleSystem>().Play();
			newObject.SetActive(true);



			spawnPositionID++;
			objectPoolID++;

			//start from thr beginning when end of position array is reached
			if (spawnPositionID >= spawnPositions.Length) spawnPositionID = 0;
			//start from beginning of cache pool when end is reached
			if (objectPoolID >= objectPool.Length) objectPoolID = 0;
		}
		else
		{
			Debug.LogWarning("prefabToSpawn is null!");
		}
	}

	
}
