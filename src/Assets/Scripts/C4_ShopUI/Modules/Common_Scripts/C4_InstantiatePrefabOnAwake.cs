/*
 * Spawns one copy of the assigned prefab in Awake and parents it to this object with zero local
 * position, identity rotation and unit scale.
 */
using UnityEngine;

public class C4_InstantiatePrefabOnAwake : MonoBehaviour 
{
  public GameObject prefab;

	void Awake()
  {
    GameObject instance =GameObject.Instantiate(this.prefab) as GameObject;
    instance.transform.parent = this.transform;
    instance.transform.localPosition = Vector3.zero;
    instance.transform.localRotation = Quaternion.identity;
    instance.transform.localScale = Vector3.one;
	}
}
