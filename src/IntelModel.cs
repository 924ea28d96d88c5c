/*
 * Serializable settings for intel generation: rate, cap, storage and last generation time.
 */
using System;
using UnityEngine;
using WyrmTale;

[Serializable]
public class IntelModel
{
    public string code;
    public int generationRate;
    public int generationCap;
    public int storageCapecity;
    public float lastGeneratedTime;
}
