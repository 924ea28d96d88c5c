/*
 * Fills one row of an unlock list. SetData writes the count and name text and sets the icon from a
 * sprite that GetImageFor loads from Resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockItem : MonoBehaviour {
	public Image iconImage;
	public Text itemCount;
	public Text itemName;

	// Use this for initialization
	void Start () {
		
	}
	
	public void SetData(string categoryCode,string objectCode, string name, int count)
    {
		
		Debug.Log("catCode:" + categoryCode);
		Debug.Log("objCode:" + objectCode);
		itemCount.text = count.ToString();
        itemName.text = name;

        Sprite newSprite = GetImageFor(categoryCode, objectCode);

        iconImage.sprite = newSprite;
	}

  

    Sprite GetImageFor(string categoryCode, string objectCode)
    {
        string Path = "Sprites/Store_Icons/" + objectCode + "_1";
        // Category code oc4 switches the lookup to the room icon folder, for example objectCode x
        // gives Sprites/RoomIcons/x_1. Every other category uses the store icons.
        if (categoryCode == "oc4")
        {
            Path = "Sprites/RoomIcons/"+objectCode+"_1";
        }
        Sprite spriteResources = Resources.Load<Sprite>(Path);

        return spriteResources;
    }

    // Update is called once per frame
    void Update () {
		
	}
}
