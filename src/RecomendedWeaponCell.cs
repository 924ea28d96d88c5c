/*
 * Shows a recommended weapon's icon and level, or hides the cell for a null entry. On the
 * level-fail variant, the level texts are hidden and a tap opens an armory panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecomendedWeaponCell : MonoBehaviour
{

	[SerializeField]
	private Image weaponIcon;

    [SerializeField]
    private Text weaponLevelText;
	[SerializeField]
	private Text lvlText;
	[SerializeField]
	private GameObject parent;

	[SerializeField]
	private bool isLevelFail;

	public void Init(RecomedWeapons weapon)
	{
		if (weapon == null) {
			parent.SetActive (false);
		} else {
			parent.SetActive (true);
			weaponLevelText.text = weapon.weaponLevelNo.ToString();
			weaponIcon.sprite = Resources.Load<Sprite> ("Sprites/icons/Weapons/" + weapon.weaponCode+"_1");
			// isLevelFail is set in the Inspector. Init only hides the level texts and never shows
			// them again.
			if (isLevelFail) {
				weaponLevelText.gameObject.SetActive (false);
				lvlText.gameObject.SetActive (false);
			}
		}
	}

	public void weaponClick()
	{
		if (isLevelFail) {
			string path = "Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ArmoryPanel-LevelFail";
			GameObject panel = (GameObject)Instantiate (Resources.Load (path), MainCanvas.MainCanvasInstance.transform);
			// Moving the new panel to last sibling draws it above the canvas's other children.
			panel.transform.SetAsLastSibling ();
		}
	}
}
