/*
 * Drives the in-level weapon picker: an arrow button opens and closes a panel listing the weapons,
 * and tapping a weapon swaps the button and HUD sprites and hands the choice to the player. Start
 * builds a name-keyed dictionary from weaponsList, which ToggleWeaponsList and
 * UpdateUnlockedWeapons use to activate the armories selected in GameManager's session by their
 * objectCode. WeaponSelected updates the images, then WeaponDidSelected maps the weapon name to a
 * code on the PlayerControl and refreshes the ammo and enemy weapon state. While a tutorial is
 * showing, toggling and selecting are ignored unless the main driver's weaponTutorial flag is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class WeaponSelection : MonoBehaviour
{
    public GameObject arrowPointer;
    public GameObject shoeKnife;
    /// <summary>
    /// True while the panel is open; ToggleWeaponsList flips it after starting the open or close
    /// tween.
    /// </summary>
    bool listOpen;
    bool isGamePausedManually;

    public GameObject umbrellGun;
    public GameObject gun;
    public GameObject knife;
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

    /// <summary>
    /// Each entry is keyed by its GameObject name, so names must be unique and must match the
    /// armory objectCodes and the Gun, UmbrellaGun and ShoesKnife keys used when opening.
    /// </summary>
    public List<GameObject> weaponsList;
    private Dictionary<string, GameObject> weapons;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The dictionary is built in Start, so the lookups in ToggleWeaponsList fail if it is
        // called before Start has run; a duplicate name makes Add throw.
        weapons = new Dictionary<string, GameObject>();

        for (int i = 0; i < weaponsList.Count; i++)
        {
            weapons.Add(weaponsList[i].name, weaponsList[i]);
        }

        // Activates the session's selected armories as soon as the dictionary exists.
        UpdateUnlockedWeapons();
    }

    public void ShowWeaponUIForTutorial()
    {
        // Every tap sound in this class uses the second entry of AudioSources.
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        gameObject.SetActive(true);
    }

    public void SwitchToGun()
    {
    }

    /// <summary> 
    /// On Pressing arrow button this methd will display Weapons. 
    /// </summary>
    public void ToggleWeaponsList()
    {
        // During a tutorial the arrow is ignored unless this is the weapon tutorial, in which case
        // the tutorial view is dismissed before the list opens or closes.
        if (LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            if (!LevelManager.Instance.mainDriver.weaponTutorial)
            {
                return;
            }
            LevelManager.Instance.tutorialController.DismissTutorialView();
        }

        PlayerControl player = LevelManager.Instance.playerController;

        if (!listOpen)
        {
            WeaponSelectionPanel.SetActive(true);
            GameSessionHandler currentSession = GameManager.Instance.gameSessionHandler;
            int enabledWeaponCounts = 0;

            // Each selected armory's objectCode must be a key in weapons, or the lookup throws
            // KeyNotFoundException; null entries are skipped.
            if (currentSession.selectedArmories != null)
            {
                for (int i = 0; i < currentSession.selectedArmories.Count; i++)
                {
                    if (weapons != null && currentSession.selectedArmories[i]!=null )
                    {
                        GameObject weaponObj = weapons[currentSession.selectedArmories[i].objectCode];
                        weaponObj.SetActive(true);
                        enabledWeaponCounts++;
                    }
                }
            }

            // Enable Default load-out weapons
            weapons["Gun"].SetActive(true);
            // The three default weapons are switched on every time the list opens, in addition to
            // any selected armories.
            weapons["UmbrellaGun"].SetActive(true);
            weapons["ShoesKnife"].SetActive(true);

            // The count from the loop above is overwritten here, so the width is always (3 + 1) *
            // 182 + 56 = 784.
            enabledWeaponCounts = 3;
            if (enabledWeaponCounts > 0)
            {
                Vector2 imageRect = WeaponSelectionPanel.GetComponent<RectTransform>().sizeDelta;
                imageRect.x = (enabledWeaponCounts + 1) * 182 + 56;

                WeaponSelectionPanel.GetComponent<RectTransform>().sizeDelta = imageRect;             
                
                // The panel grows from the zero x scale set on closing to full size over 0.3
                // seconds; the handler captures tween1 so the tween destroys itself when it
                // finishes.
                GoTween tween1 = Go.to(WeaponSelectionPanel.transform, .3f, new GoTweenConfig().scale(new Vector3(1, 1, 1)));
                tween1.setOnCompleteHandler((c) => { tween1.destroy(); });
                listOpen = true;
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
            }
        }
        else
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
            arrowPointer.SetActive(false);

            // Closing hides the panel at once and tweens its x scale to 0, which is the scale the
            // open tween grows back from.
            WeaponSelectionPanel.SetActive(false);

            GoTween tween1 = Go.to(WeaponSelectionPanel.transform, .3f, new GoTweenConfig().scale(new Vector3(0, 1, 1)));
            tween1.setOnCompleteHandler((c) => { tween1.destroy(); });
            listOpen = false;

            // Closing the list moves the tutorial on to its EscapeEnemyAttack dialogue step.
            LevelManager.Instance.tutorialController.ShowTutorialStep("EscapeEnemyAttack", ViewType.Dailouge);
        }
    }

    /// <summary> 
    /// On Pressing multiple button this methd will refresh weapons. 
    /// </summary>
    public void UpdateUnlockedWeapons()
    {
        GameSessionHandler currentSession = GameManager.Instance.gameSessionHandler;

        // This block runs only when sequential unlocking is on and the level is neither PVP nor a
        // base-builder play test.
        if (GameConstants.UNLOCK_WEAPONS_SEQUENTIALLY && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            List<ArmoryModel> armourListLevelMapped = currentSession.GetArmoryInfo();
			// The level number comes from currentLevel with leading L characters removed, e.g. L12
			// gives 12; any other non-digit text makes Int32.Parse throw.
			int level = Int32.Parse(currentSession.currentLevel.TrimStart(new Char[] { 'L' }));
			for (int i=0; i< armourListLevelMapped.Count; i++)
            {
                if (armourListLevelMapped[i].unlockLevel < level)
                {
                }
            }
        }

        // Unlike ToggleWeaponsList, this switches on only the weapons not already active in the
        // hierarchy and leaves the defaults alone.
        if (currentSession.selectedArmories != null)
        {
            for (int i = 0; i < currentSession.selectedArmories.Count; i++)
            {
                if (weapons != null && currentSession.selectedArmories[i]!=null)
                {
                    GameObject weaponObj = weapons[currentSession.selectedArmories[i].objectCode];
                    if (!weaponObj.activeInHierarchy)
                    {
                        weaponObj.SetActive(true);
                    }
                }
            }
        }
    }

    public Vector2 GetWeaponPosition()
    {
        Vector2 newPosition = WeaponSelectionPanel.GetComponent<RectTransform>().anchoredPosition;
        // weaponCount comes from the session's selected armories rather than from the weapons
        // shown, and selectedArmories must not be null here.
        int weaponCount = GameManager.Instance.gameSessionHandler.selectedArmories.Count;
        
        // Steps back from the panel width by 102 per weapon plus 102 per gap, e.g. 3 weapons give
        // width - 306 - 204 = width - 510; y sits half the panel height below the anchor.
        newPosition.x = (WeaponSelectionPanel.GetComponent<RectTransform>().rect.width) - (weaponCount * 102) - ((weaponCount - 1) * 102);
        newPosition.y = -WeaponSelectionPanel.GetComponent<RectTransform>().rect.height / 2;
        return newPosition;
    }

    /// <summary> 
    /// On Pressing multiple button this methd will update UI SELECTED Weapon . 
    /// </summary>
    public void WeaponSelected(GameObject selectedWeapon)
    {
        // Tab1 is ignored, so tapping it changes neither a sprite nor the selection.
        if (selectedWeapon.name == "Tab1")
        {
            return;
        }
        // All four buttons are reset to their normal sprites first, so only the chosen one keeps
        // its highlight.
        gun.GetComponent<Image>().sprite = gunSprite;
        gun.GetComponent<Image>().SetNativeSize();

        knife.GetComponent<Image>().sprite = knifeSprite;
        knife.GetComponent<Image>().SetNativeSize();

        umbrellGun.GetComponent<Image>().sprite = UmbrellaSprite;
        umbrellGun.GetComponent<Image>().SetNativeSize();

        shoeKnife.GetComponent<Image>().sprite = shoeKnifeSprite;
        shoeKnife.GetComponent<Image>().SetNativeSize();

        // The HUD image scale is reset to 1 here because only the gun branch shrinks it to 0.7.
        selectedWeaponImage.transform.localScale = Vector3.one;

        if (selectedWeapon.name == "Knife")
        {
            selectedWeaponImage.sprite = selectedHudKnifeSprite;
            knife.GetComponent<Image>().sprite = selectedKnifeSprite;
            knife.GetComponent<Image>().SetNativeSize();
        }
        else if (selectedWeapon.name == "Gun")
        {
            selectedWeaponImage.sprite = selectedHudGunSprite;
            gun.GetComponent<Image>().sprite = selectedGunSprite;
            gun.GetComponent<Image>().SetNativeSize();
            selectedWeaponImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        else if (selectedWeapon.name == "UmbrellaGun")
        {
            selectedWeaponImage.sprite = selectedHudUmbrellaSprite;
            umbrellGun.GetComponent<Image>().sprite = selectedUmbrellaSprite;
            umbrellGun.GetComponent<Image>().SetNativeSize();
        }
        else
        {
            // Any name other than Knife, Gun or UmbrellaGun falls through to the shoe knife
            // sprites.
            selectedWeaponImage.sprite = selectedHudShoeKnifeSprite;
            shoeKnife.GetComponent<Image>().sprite = selectedShoeKnifeSprite;
            shoeKnife.GetComponent<Image>().SetNativeSize();
        }
        selectedWeaponImage.SetNativeSize();

        // The name is passed on for the player lookup, and the HUD then receives the sprite set
        // above.
        WeaponDidSelected(selectedWeapon.name);
        LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(selectedWeaponImage.sprite, false, true);
    }

    private void WeaponDidSelected(string weaponName)
    {
        PlayerControl player = LevelManager.Instance.playerController;

        // This tutorial gate returns before the sound and the player update, but WeaponSelected
        // has already swapped the sprites and still updates the HUD afterwards.
        if (LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            if(!LevelManager.Instance.mainDriver.weaponTutorial){
                return;
            }
            LevelManager.Instance.tutorialController.DismissTutorialView();
        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        if (player != null)
        {
            // Maps button names to the codes stored in player.selectedWeapon; a name outside these
            // four keys throws KeyNotFoundException.
            Dictionary<string, String> enumWeap = new Dictionary<string, string>
            {
                {"ShoesKnife", "o61"},
                {"Gun", "o88"},
                {"UmbrellaGun", "o89"},
                {"Knife", "o59"}
            };
            player.selectedWeapon = enumWeap[weaponName];
        }

        // After the player's weapon changes, the HUD ammo is refreshed first and the enemy
        // controller's weapon check runs second.
        LevelManager.Instance.mainDriver.UpdateAmmoInHud(true, true);

        LevelManager.Instance.enemyController.CheckAndUpdateSelectedWeapon();

        EnableBulletsBlinking();
    }

    public void EnableBulletsBlinking()
    {
    }

    public void SetBulletViewProperties()
    {
    }
}
