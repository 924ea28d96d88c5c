/*
 * Stands for one weapon button in the weapon scroll: UpdateParameters stores the weapon code,
 * refills the shared armory model's ammo from its level data and loads its HUD sprite. Tapping the
 * button then makes it the player's selected weapon and updates the HUD. GetAvailableAmmo reads
 * the remaining ammo back from the same shared model.
 */
using UnityEngine;

public class WeaponItem : MonoBehaviour {

	[HideInInspector]
	public int positionId;
	public WeaponScroll parent;
	Sprite selectedHudWeaponSprite;
	private string objectCode;
	void Awake () {
		
	}
	void Start () 
	{
		
	}
	
	/// <summary>
	/// Must run before the button is tapped, since it sets the code that the tap and
	/// GetAvailableAmmo use.
	/// </summary>
	public void UpdateParameters(string weaponCode)
	{
		objectCode = weaponCode;
		ArmoryModel model = GameManager.Instance.skDataHolder.GetArmory(weaponCode);
		ArmoryLevelData levelData = GameManager.Instance.skDataHolder.GetArmoryLevelData(weaponCode);
		// Writes to the model held by the data holder, so the refill and the zeroed usage apply
		// wherever that armory model is read.
		model.ammoCount = levelData.ammoUseLimit;
		model.usedAmmoCount = 0;
		selectedHudWeaponSprite = Resources.Load<Sprite>("Sprites/icons/Hud_Icons/"+objectCode+"_hud_1");
	}
	public void OnClickedButtonAction()
	{
		PlayerControl controller = LevelManager.Instance.playerController;
		controller.UpdateSelectedWeapon(objectCode);
		// The weapon with this code passes false as the first ammo flag to the HUD; every other
		// weapon passes true.
		if(objectCode == "o59")
		{
			LevelManager.Instance.mainDriver.UpdateAmmoInHud(false, false);
			LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(selectedHudWeaponSprite, false, true);
		}
		else
		{
			LevelManager.Instance.mainDriver.UpdateAmmoInHud(true, false);
			LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(selectedHudWeaponSprite, false, true);
		}
	}
	
	public int GetAvailableAmmo()
	{
		ArmoryModel model = GameManager.Instance.skDataHolder.GetArmory(objectCode);
		// This weapon code and a missing armory model both report 1.
		if(objectCode == "o59")
		{
			return 1;
		}
		if(model != null)
			return model.ammoCount;
		else
			return 1;
	}
}
