/*
 * Shows a base item's count and icon on the profile screen, trying three sprite paths in turn
 * until one loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileBaseItem : MonoBehaviour
{
	public Text itemCount;

	public Image itemImage;

	private void Start()
	{
	}

	public void SetUI(string itemCode, string count, string categoryCode)
	{
		itemCount.text = count;
		itemImage.sprite = GetImageFor(categoryCode, itemCode);
	}

	private Sprite GetImageFor(string categoryCode, string objectCode)
	{
		// Lookup order is the object icon (in the Rooms subfolder for category oc4), then the
		// category icon, then a fixed default. For example, code x in oc4 tries
		// Store_Icons/Rooms/x_1, then Store_Icons/oc4_1, then UpgradeScreen/kg_icon.
		string folder = "Sprites/Store_Icons/";
		if (categoryCode == "oc4")
		{
			folder = "Sprites/Store_Icons/Rooms/";
		}
		Sprite sprite = Resources.Load<Sprite>(folder + objectCode + "_1");
		if (sprite == null)
		{
			Debug.Log("IMAGE NOT FOUND FOR " + objectCode + " -- " + categoryCode);
			sprite = Resources.Load<Sprite>("Sprites/Store_Icons/" + categoryCode + "_1");
		}
		if (sprite == null)
		{
			Debug.Log("IMAGE NOT FOUND FOR " + objectCode + " -- " + categoryCode);
			sprite = Resources.Load<Sprite>("Sprites/UpgradeScreen/kg_icon");
		}
		return sprite;
	}
}
