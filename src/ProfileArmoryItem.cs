/*
 * Fills one weapon row in a profile armory list from a dictionary: five values go to text fields,
 * with the name uppercased, and an icon is loaded by object code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileArmoryItem : MonoBehaviour
{
	public Text levelNoText;

	public Text itemNameText;

	public Text ammoCountText;

	public Text damageText;

	public Text energyText;

	public Image itemImage;

	private void Start()
	{
	}

	/// <summary>
	/// All seven keys must be present with non-null values; the indexer throws KeyNotFoundException
	/// for a missing key.
	/// </summary>
	public void SetUI(Dictionary<string, object> info)
	{
		levelNoText.text = info["level"].ToString();
		itemNameText.text = info["name"].ToString().ToUpper();
		ammoCountText.text = info["ammo"].ToString();
		damageText.text = info["damage"].ToString();
		energyText.text = info["energy"].ToString();
		string objectCode = info["objectCode"].ToString();
		string categoryCode = info["categoryCode"].ToString();
		itemImage.sprite = GetImageFor(categoryCode, objectCode);
		// Only these two codes get an 80 by 80 icon; others keep the prefab's size.
		if (objectCode == "o92" || objectCode == "o91")
		{
			itemImage.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 80f);
		}
	}

	private Sprite GetImageFor(string categoryCode, string objectCode)
	{
		// Only objectCode picks the sprite; Resources.Load yields null if no such sprite exists.
		Sprite sprite = Resources.Load<Sprite>("Sprites/icons/Weapons/" + objectCode + "_2");
		return sprite;
	}
}
