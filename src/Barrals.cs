/*
 * Holds two GameObject references, actualObj and effectedObj, with no behaviour.
 */
using UnityEngine;

public class Barrals : MonoBehaviour
{
    public GameObject actualObj;
    public GameObject effectedObj;
}
