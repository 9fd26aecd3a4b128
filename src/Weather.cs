/*
 * At scene start, rolls once whether the clouds and the wind objects are shown, and adds one
 * shared random amount to the WaypointFollow speed of each. Wind objects share one sprite that is
 * generated only when Memory has none yet and then reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weather : MonoBehaviour
{
    public float CloudsProbability;

    public float WindProbability;
    public float WindAmplitude;

    public List<GameObject> Clouds;
    public List<GameObject> Wind;

    public void Awake()
    {
        // This float overload of Random.Range returns a value between 0 and WindAmplitude. It is
        // added even to objects that end up inactive.
        float windAmplitude = Random.Range(0, WindAmplitude);

        bool cloudsAvailable = Random.value < CloudsProbability;
        for (int i = 0; i < Clouds.Count; ++i)
        {
            Clouds[i].SetActive(cloudsAvailable);
            Clouds[i].GetComponent<WaypointFollow>().Speed += windAmplitude;
        }
        
        bool windAvailable = Random.value < WindProbability;
        if (Memory.Instance.WindSprite == null)
        {
            Memory.Instance.WindSprite = PerlinSprite.GetSprite(null);
        }

        for (int i = 0; i < Wind.Count; ++i)
        {
            Wind[i].SetActive(windAvailable);
            Wind[i].GetComponent<SpriteRenderer>().sprite = Memory.Instance.WindSprite;
            Wind[i].GetComponent<WaypointFollow>().Speed += windAmplitude;
        }
    }
}
