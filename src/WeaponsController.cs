/*
 * Keeps the list of weapon codes usable in the current level and a counter of AR mode hacks.
 * Weapons are added, removed and checked by exact string match, and each hack use reports the
 * remaining hacks to the HUD.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponsController : MonoBehaviour 
{
	public List<string> AvailableWeapons;
	[HideInInspector]
	public int ArModeHackCount;
	[HideInInspector]
	public int ArModeHackLimit = 2;
	void Start()
	{
		// Replaces the list with an empty one, so any entries set in the inspector are dropped
		// when Start runs.
		AvailableWeapons = new List<string> ();
		string currentBase =GameManager.Instance.CurrentBaseName;
	}

	/// <summary>
	/// Removes an existing match before appending, so the weapon ends up last in the list.
	/// </summary>
	public void AddWeapon(string weapon)
	{
		for(int i = 0; i < AvailableWeapons.Count; i ++)
		{
			if(AvailableWeapons[i] == weapon)
			{
				AvailableWeapons.Remove(weapon);
			}
		}
		AvailableWeapons.Add(weapon);
	}

	public void DisableWeapon(string weaponName)
	{
		for(int i = 0; i < AvailableWeapons.Count; i++)
		{
			if(AvailableWeapons[i] == weaponName)
			{
				AvailableWeapons.RemoveAt(i);
				break;
			}
		}
	}

	public bool IsWeaponUnlocked(string weapon)
	{
		bool isUnlocked = false;
		for(int i = 0; i < AvailableWeapons.Count; i ++)
		{
			if(AvailableWeapons[i] == weapon)
			{
				isUnlocked = true;
				break;
			}
		}
		return isUnlocked;
	}

	/// <summary>
	/// Sends the remaining hacks, e.g. with the limit of 2 the first call reports 1 and the second
	/// reports 0.
	/// </summary>
	public void UpdateArModeHackCount()
	{
		ArModeHackCount ++;
		LevelManager.Instance.mainDriver.UpdateArHackCount(ArModeHackLimit - ArModeHackCount);
	}
}
