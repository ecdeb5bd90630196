/*
 * Start spawns count children on this object's layer. Each Update spaces them evenly around a unit
 * circle in local XY, drifting the circle over time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// rotating circular mesh
/// spawn and using two sin and cosine wave to colour a position to create a circular rotatino effect
/// </summary>
public class RotatingCircularMesh : MonoBehaviour
{
    private const float twoPI = 2 * Mathf.PI;

    [Range(1, 64)]
    public int count = 12;

    [Range(0f, 1f)]
    public float positionUpdateSpeed = 0.15f;

    public Vector3 scale = new Vector3(1f, 1f, 1f);

    public GameObject spawnGameObject;
    private float currentTime = 0f;
    private List<GameObject> gameObjectList = new List<GameObject>();
   
    void Start()
    {
        // The count is read only here, so later changes do not add or remove objects.
        for (int i = 0; i < count; i++)
        {
            GameObject tempGameObject = Instantiate(spawnGameObject) as GameObject;
            tempGameObject.transform.parent = this.gameObject.transform;
            tempGameObject.layer = this.gameObject.layer;
            gameObjectList.Add(tempGameObject);
        }
    }

    void Update()
    {
        for (int i = 0; i < gameObjectList.Count; i++)
        {
            // Spreads the objects evenly round the circle. For example, with 12 objects, object 3
            // gets 0.25, a quarter turn.
            float normalizeValue = (float)i / gameObjectList.Count;
            // Adds the drift. At speed 0.15, one lap takes about 6.7 seconds.
            float newNV = normalizeValue + currentTime * positionUpdateSpeed;
            GameObject currentGameObject = gameObjectList[i];
            currentGameObject.transform.localPosition = calculateCircularPosition(newNV);
            currentGameObject.transform.localRotation = calculateCircularRotation(newNV);
            currentGameObject.transform.localScale = scale;
        }
        currentTime += Time.deltaTime;
    }
    
    Quaternion calculateCircularRotation(float normalizeValue)
    {
        // A negative z angle turns each object clockwise in step with its position. At 0.25 it
        // turns by -90 degrees.
        return Quaternion.Euler(0, 0, -Mathf.Abs(normalizeValue * 360));
    }

    //here is some sinwave code
    Vector3 calculateCircularPosition(float normalizeValue)
    {
        // Sine for x and cosine for y put value 0 at (0, 1) and 0.25 at (1, 0), so a rising value
        // moves clockwise.
        float x = Mathf.Sin(normalizeValue * twoPI);
        float y = Mathf.Cos(normalizeValue * twoPI);
        return new Vector3(x, y, 0);
    }

}
