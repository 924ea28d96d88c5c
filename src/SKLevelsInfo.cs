/*
 * Serializable settings for one level: points, energy time and slots, an income Cost and a reward
 * weapon code.
 */
using UnityEngine;

[System.Serializable]
public class SKLevelsInfo {
    public string lable;
    public int points;
    public int energytime;
    public int energySlots;
    public Cost income;
    public string rewardWeaponCode;

	// Use this for initialization
	void Start () {
		
	}
	
}
