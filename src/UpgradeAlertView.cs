using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Content of the "UpgradeAlert" alert: the icon of the object the player can afford to upgrade.
/// </summary>
public class UpgradeAlertView : MonoBehaviour
{
    [SerializeField]
    private Image icon;

    public void Init(string categoryCode, string objectCode)
    {
        // Weapons keep their icons with the armory sprites, base objects with the store icons.
        if (categoryCode == Constants.WEAPONS_CATEGORY)
        {
            icon.sprite = Resources.Load<Sprite>("Sprites/icons/Weapons/" + objectCode + "_1");
        }
        else
        {
            icon.sprite = Resources.Load<Sprite>("Sprites/Store_Icons/" + objectCode + "_1");
        }
    }
}
