/*
 * Manages four fixed weapon icons on a curved selector, together with the matching HUD image.
 * WeaponSelected returns every icon to its normal sprite, highlights the chosen one and pushes the
 * HUD sprite to the main driver. Unless a tutorial blocks it, it then sets the player's weapon
 * code and refreshes ammo and enemy checks. CenterToItem reorders Weaponslist so the chosen weapon
 * sits at slot 2 and lays the others out on Angleslist and WeaponsPositionsList with wrap-around,
 * while GetWeaponPosition computes a panel anchor from the number of selected armories.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CircularWeaponSelection : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Icon objects in slot order; CenterToItem replaces this list so that after each call entry i
	/// is the weapon shown at slot i.
	/// </summary>
	public List<GameObject> Weaponslist;
	/// <summary>
	/// Z rotation for each slot index, read in step with WeaponsPositionsList; both need at least
	/// as many entries as Weaponslist.
	/// </summary>
	public List<float> Angleslist;
	public List<Vector2> WeaponsPositionsList;
	public GameObject WeaponContentView;
	public ScrollRect WeaponScrollRect;
	public GameObject umbrellGun;
	public GameObject gun;
	public GameObject knife;
	public GameObject shoeKnife;
	public Image selectedWeaponImage;
	public GameObject WeaponSelectionPanel;

	public Sprite gunSprite;
	public Sprite knifeSprite;
	public Sprite shoeKnifeSprite;
	public Sprite UmbrellaSprite;
	public Sprite selectedGunSprite;
	public Sprite selectedKnifeSprite;
	public Sprite selectedShoeKnifeSprite;
	public Sprite selectedUmbrellaSprite;
	public Sprite selectedHudGunSprite;
	public Sprite selectedHudKnifeSprite;
	public Sprite selectedHudShoeKnifeSprite;
	public Sprite selectedHudUmbrellaSprite;
	public Sprite disabledHudGunSprite;
	public Sprite disabledHudKnifeSprite;
	public Sprite disabledHudShoeKnifeSprite;
	public Sprite disabledHudUmbrellaSprite;
	public Sprite disabledGunSprite;
	public Sprite disabledKnifeSprite;
	public Sprite disabledShoeKnifeSprite;
	public Sprite disabledUmbrellaSprite;
	public Sprite bulletBadge;
	public Sprite disabledbulletBadge;
	public Sprite bullet;
	public Sprite disabledbullet;
	public GameObject UmbrellaBulletsView; 
	public GameObject GunBulletsview; 
	public GameObject UmbrellaBulletSprite;
	public Text UmbrellaTextCount;
	public GameObject GunBulletSprite;
	public Text GunBulletTextCount;
	int currentIndex;
	float scrollPreviousPosX;
    int currentSelectedIndex;
	Vector2 touchStartPosition; 
	Vector2 touchEndPosition; 

    private void Awake()
    {
        UpdateUnlockedWeapons(); 
    }

    private void SetDefaultWeapon()
    {
        // Moves the weapon at position 1 of the current list into the centre slot.
        currentSelectedIndex = 1;
        CenterToItem(1, true);

    }
    public void OnBeginDrag(PointerEventData data)
    {
        touchStartPosition = data.position; 
    }

	public void OnEndDrag(PointerEventData data)
	{

	}

	public void WeaponSelected(string weaponName)
	{
		// Every icon is reset first so that only the weapon chosen below shows its selected
		// sprite; SetNativeSize after each swap resizes the image to its new sprite.
		gun.GetComponent<Image>().sprite = gunSprite; 
		gun.GetComponent<Image>().SetNativeSize();
		knife.GetComponent<Image>().sprite = knifeSprite;
		knife.GetComponent<Image>().SetNativeSize();
		umbrellGun.GetComponent<Image>().sprite = UmbrellaSprite;
		umbrellGun.GetComponent<Image>().SetNativeSize();
		shoeKnife.GetComponent<Image>().sprite = shoeKnifeSprite;
		shoeKnife.GetComponent<Image>().SetNativeSize();
		// The HUD scale is reset here because only the Gun branch shrinks it to 0.7.
		selectedWeaponImage.transform.localScale = Vector3.one; 

		// Any name other than Knife, Gun or UmbrellaGun takes the shoe-knife branch.
		if (weaponName == "Knife")
		{
			selectedWeaponImage.sprite = selectedHudKnifeSprite;
			knife.GetComponent<Image>().sprite = selectedKnifeSprite; 
			knife.GetComponent<Image>().SetNativeSize();

		}
		else if (weaponName == "Gun")
		{
			selectedWeaponImage.sprite = selectedHudGunSprite;
			gun.GetComponent<Image>().sprite = selectedGunSprite; 
			gun.GetComponent<Image>().SetNativeSize(); 
			selectedWeaponImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f); 

		}
		else if(weaponName == "UmbrellaGun")
		{
			selectedWeaponImage.sprite = selectedHudUmbrellaSprite;
			umbrellGun.GetComponent<Image>().sprite = selectedUmbrellaSprite; 
			umbrellGun.GetComponent<Image>().SetNativeSize();

		}
		else
		{
			selectedWeaponImage.sprite = selectedHudShoeKnifeSprite;
			shoeKnife.GetComponent<Image>().sprite = selectedShoeKnifeSprite; 
			shoeKnife.GetComponent<Image>().SetNativeSize();
		}

		selectedWeaponImage.SetNativeSize();
		// The HUD sprite is pushed before the tutorial check, so it changes even when the early
		// return below skips the rest.
		LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(selectedWeaponImage.sprite, false, true);
		PlayerControl player = LevelManager.Instance.playerController;
		// While a tutorial is showing, the selection only continues when mainDriver.weaponTutorial
		// is set, and in that case it also dismisses the tutorial; otherwise the sound, weapon
		// code and ammo updates are skipped.
		if (LevelManager.Instance.tutorialController.isTutorialShowing)
		{

			if (LevelManager.Instance.mainDriver.weaponTutorial == false)
			{
				return; 
			}
			LevelManager.Instance.tutorialController.DismissTutorialView();

		}
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		if (player != null)
		{
			// Maps names to the player's weapon codes, with ShoesKnife as the shoe-knife key; a
			// name outside these four keys throws KeyNotFoundException at the lookup, after the
			// sprites have already changed.
			Dictionary<string, string> weaponsDict = new Dictionary<string, string>();
			weaponsDict.Add("ShoesKnife", "o61");
			weaponsDict.Add("Gun", "o88");
			weaponsDict.Add("UmbrellaGun", "o89");
			weaponsDict.Add("Knife", "o59");
		    player.selectedWeapon = weaponsDict[weaponName];
		}
		// These run after the weapon code is assigned, whenever a player exists.
		LevelManager.Instance.mainDriver.UpdateAmmoInHud(true, true);
		LevelManager.Instance.enemyController.CheckAndUpdateSelectedWeapon();
		EnableBulletsBlinking();
	}

	void Update()
	{

	}

	/// <summary>
	/// Places Weaponslist[index] at slot 2; weapons after it take slots 3, 4, and so on, those
	/// before it take 1 and 0, and any slot past either end wraps by the list count. E.g. five
	/// weapons and index 3: w4 goes to slot 3, w2 to 1, w1 to 0 and w0 to slot -1, wrapped to 4,
	/// giving the order w1, w2, w3, w4, w0.
	/// </summary>
	public void CenterToItem(int index, bool scrollinUp)
	{
		int totalWeaponCount = Weaponslist.Count;
		// The centre is fixed at position 2, so the lists need at least three entries.
		int centerIndex = 2;
		currentSelectedIndex = index;
		int leftslots = index;
		int rightslots = totalWeaponCount - index - 1;
		// The new order is built in a copy because Weaponslist is still read by old positions
		// while slots are assigned; every slot is written once, since the offsets cover the whole
		// list modulo its count.
		List<GameObject> tempWeaponsList = new List<GameObject>();
		tempWeaponsList.AddRange(Weaponslist);
		// Both branches produce the same placement and differ only in the order rotation and
		// position are written.
		if (scrollinUp)
		{
				for (int j = 1; j <= rightslots; j++)
				{
					int slotId = centerIndex + j;
					if (slotId < totalWeaponCount)
					{
						Vector3 tempRotation = Weaponslist[index + j].transform.eulerAngles;
						tempRotation.z = Angleslist[slotId];
						Weaponslist[index + j].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId];
						Weaponslist[index + j].transform.eulerAngles = tempRotation;
						tempWeaponsList[slotId] = Weaponslist[index + j];
					}
					else
					{
						Vector3 tempRotation = Weaponslist[index + j].transform.eulerAngles;
						// slotId is at most count+1 here, so a single subtraction always lands
						// inside the list.
						tempRotation.z = Angleslist[slotId - totalWeaponCount];
						Weaponslist[index + j].transform.eulerAngles = tempRotation;
						Weaponslist[index + j].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId - totalWeaponCount];
						tempWeaponsList[slotId - totalWeaponCount] = Weaponslist[index + j];
					}

				}

			if (index > 0)
			{
				for (int j = 1; j <= leftslots; j++)
				{
					int slotId = centerIndex - j;
					if (slotId >= 0)
					{
						Vector3 tempRotation = Weaponslist[index - j].transform.eulerAngles;
						tempRotation.z = Angleslist[slotId];
						Weaponslist[index - j].transform.eulerAngles = tempRotation;
						Weaponslist[index - j].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId];
						tempWeaponsList[slotId] = Weaponslist[index - j];
					}
					else
					{
						Vector3 tempRotation = Weaponslist[index - j].transform.eulerAngles;
						// Negative slots wrap to the end, e.g. -1 becomes count-1.
						tempRotation.z = Angleslist[totalWeaponCount + slotId];
						Weaponslist[index - j].transform.eulerAngles = tempRotation;
						Weaponslist[index - j].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[totalWeaponCount + slotId];
						tempWeaponsList[totalWeaponCount + slotId] = Weaponslist[index - j];
					}
				}
			}
			}
		else
		{
			// Without scrollinUp, right-hand weapons that would wrap move to the start of the
			// angle and position lists, as above.
			for (int k = 1; k <= rightslots; k++)
			{
				int slotId1 = centerIndex + k;
				if (slotId1 < totalWeaponCount)
				{
					Vector3 tempRotation = Weaponslist[index + k].transform.eulerAngles;
					tempRotation.z = Angleslist[slotId1];
					Weaponslist[index + k].transform.eulerAngles = tempRotation;
					Weaponslist[index + k].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId1];
					tempWeaponsList[slotId1] = Weaponslist[index + k];
				}
				else
				{
					Vector3 tempRotation = Weaponslist[index + k].transform.eulerAngles;
					tempRotation.z = Angleslist[slotId1 - totalWeaponCount];
					Weaponslist[index + k].transform.eulerAngles = tempRotation;
					Weaponslist[index + k].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId1 - totalWeaponCount];
					tempWeaponsList[slotId1 - totalWeaponCount] = Weaponslist[index + k];
				}

			}

			for (int l = 1; l <= leftslots; l++)
			{
				int slotId2 = centerIndex - l;
				if (slotId2 >= 0)
				{
					Vector3 tempRotation = Weaponslist[index - l].transform.eulerAngles;
					tempRotation.z = Angleslist[slotId2];
					Weaponslist[index - l].transform.eulerAngles = tempRotation;
					tempWeaponsList[slotId2] = Weaponslist[index - l];
					Weaponslist[index - l].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[slotId2];
				}
				else
				{
					Vector3 tempRotation = Weaponslist[index - l].transform.eulerAngles;
					tempRotation.z = Angleslist[totalWeaponCount + slotId2];
					Weaponslist[index - l].transform.eulerAngles = tempRotation;
					tempWeaponsList[totalWeaponCount + slotId2] = Weaponslist[index - l];
					Weaponslist[index - l].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[totalWeaponCount + slotId2];
				}
			}
		}

		// The centred weapon gets its position, but its z rotation is left as it was.
		Weaponslist[index].GetComponent<RectTransform>().anchoredPosition = WeaponsPositionsList[2];
		tempWeaponsList[2] = Weaponslist[index];
		// Weaponslist now follows slot order, so indexes passed in later refer to the new
		// arrangement.
		Weaponslist = tempWeaponsList;
	}

	public void EnableBulletsBlinking()
	{
		// Stops at once when there is no player controller.
		PlayerControl player = LevelManager.Instance.playerController;
		if (player == null)
		{

			return;
		}

	}

	public void SetBulletViewProperties()
	{
		PlayerControl player = LevelManager.Instance.playerController;
        if (player == null)
        {

            return;
        }
	}

	public void UpdateUnlockedWeapons()
	{
		GameSessionHandler gameSession = GameManager.Instance.gameSessionHandler; 
		// Applies only when weapons unlock in sequence, and it leaves out PVP and base-builder
		// play-test levels.
		if (GameConstants.UNLOCK_WEAPONS_SEQUENTIALLY == true) {
			if (GameManager.Instance.levelStates != null && (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)) {
				return; 
			}
			List<ArmoryModel> weaponList = gameSession.GetArmoryInfo (); 

			// The level code's leading L characters are stripped before parsing, e.g. L12 gives
			// 12; any other non-digit text makes int.Parse throw.
			int currentLevel = int.Parse (gameSession.currentLevel.TrimStart ('L')); 
			for (int i = 0; i < weaponList.Count; i++) {
				if (weaponList [i].unlockLevel < currentLevel) {
					continue; 
				}
			}
		}
	}

	public Vector2 GetWeaponPosition()
	{
		int weaponCount = GameManager.Instance.gameSessionHandler.selectedArmories.Count;
		Vector2 pos = WeaponSelectionPanel.GetComponent<RectTransform>().anchoredPosition; 
		// The panel width minus 102 for each weapon and 102 for each gap between weapons; e.g.
		// width 800 and three weapons give 800 - 306 - 204 = 290. Both x and y of the copied
		// anchor are replaced, y with half the height downwards.
		pos.x = WeaponSelectionPanel.GetComponent<RectTransform>().rect.width - (weaponCount* 102) - ((weaponCount-1) * 102) ; 
		pos.y = -WeaponSelectionPanel.GetComponent<RectTransform>().rect.height / 2; 
        return pos; 
	}
}
