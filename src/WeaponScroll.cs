/*
 * Drives a circular weapon wheel on the HUD built from pre-placed slot objects. Start fills the
 * slots from the session's selected armories, repeating them in turn when there are fewer weapons
 * than slots, and stores each slot's anchored position. Drags and clicks rotate the wheel one step
 * at a time: each slot's positionId shifts by one with wraparound, the slot tweens to the stored
 * position for its new id, and changedWeaponsList, rebuilt in display order, is copied back into
 * weaponsList so index 2 is the centre, selected weapon. Each step selects through WeaponItem,
 * fires analytics and saves replay records; rotationFinished throttles drag steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WeaponScroll : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    public GameObject wheel;
    public GameObject CircularView;
    /// <summary>
    /// Slot objects placed in the scene. After UpdateWeaponsView, the slot at index i has
    /// WeaponItem.positionId i, which the rotation methods rely on.
    /// </summary>
    public List<GameObject> weaponsList;
    /// <summary>
    /// Anchored position of each slot as laid out in the scene, indexed by positionId; a rotated
    /// slot tweens to the entry for its new id.
    /// </summary>
    public List<Vector2> positionList;
    public List<Animator> animators;
    /// <summary>
    /// Background sprites of a slot, swapped to outOfAmmoImage when its WeaponItem reports zero
    /// ammo.
    /// </summary>
    public Sprite normalImage, outOfAmmoImage;
    /// <summary>
    /// Parallel to weaponSelectedSprites: entry i of both lists is taken to be the same weapon,
    /// because the normal lookup matches on the selected sprite's name.
    /// </summary>
    public List<Sprite> weaponNormalSprites;
    public List<Sprite> weaponSelectedSprites;
    /// <summary>
    /// Pointer position from the previous drag event; OnDrag measures movement per event, not from
    /// the start of the drag.
    /// </summary>
    Vector2 prevTouchPosition;
    string selectedWeaponCode;
    /// <summary>
    /// Index into weaponsList of the centred weapon; set to 2 whenever a selection is made.
    /// </summary>
    int selectedIndex;
    /// <summary>
    /// False from the start of a rotation step until RotationFinished runs 0.6 s later, so a
    /// continuing drag advances at most one step per 0.6 s.
    /// </summary>
    bool rotationFinished = true;
    /// <summary>
    /// Cleared by the tutorial lock; only EnableAllWeapons(true) sets it again.
    /// </summary>
    bool canScroll = true;
    /// <summary>
    /// Scratch list of the first five slots, rewritten in new display order during a rotation and
    /// copied back by UpdateWeaponsView.
    /// </summary>
    List<GameObject> changedWeaponsList;


    // Use this for initialization
    void Start()
    {
        // In replay playback the weapons come from the recorded code list instead of being
        // recorded below.
        if (GameManager.Instance.replayManager.playReplay)
        {
            //Enable weapons based on replay.
            LevelManager.Instance.AddWeaponsInReplay(GameManager.Instance.replayManager.weaponsList);
        }

        var selectedArmories = GameManager.Instance.gameSessionHandler.selectedArmories;
        if (selectedArmories != null)
        {
            // Removes the first armory with each of these two object codes, so they never take a
            // slot on the wheel.
            var item = GameManager.Instance.gameSessionHandler.selectedArmories.Find(armory => armory.objectCode == "o94");
            if (item != null)
            {
                selectedArmories.Remove(item);
            }
            item = GameManager.Instance.gameSessionHandler.selectedArmories.Find(armory => armory.objectCode == "o242");
            if (item != null)
            {
                selectedArmories.Remove(item);
            }
        }
        if (selectedArmories != null && selectedArmories.Count > 0)
        {
            if (!GameManager.Instance.replayManager.playReplay)
            {
                for (int i = 0; i < selectedArmories.Count; i++)
                {
                    GameManager.Instance.replayManager.weaponsList.Add(selectedArmories[i].objectCode);
                }
            }
            // Example with armories A, B, C and five slots: the first loop fills slots 0 to 2 with
            // A, B, C, then the while loop starts again at slot 3 and fills A, B, stopping when
            // totalWeapons reaches 5. The wheel reads A, B, C, A, B.
            if (selectedArmories.Count > 1)
            {
                int totalWeapons = 0;
                for (int i = 0; i < selectedArmories.Count; i++, totalWeapons++)
                {
                    CreateWeaponOnScrollView(selectedArmories[i].objectCode, i);
                }
                int multiply = 0;
                while (totalWeapons < weaponsList.Count)
                {
                    int startPosition = totalWeapons;
                    for (int i = 0; i < selectedArmories.Count && totalWeapons < weaponsList.Count; i++, totalWeapons++)
                    {
                        CreateWeaponOnScrollView(selectedArmories[i].objectCode, startPosition + i);
                    }
                    multiply++;
                }
            }
            else
            {
                // With a single weapon only the centre slot stays visible, and it is handed to the
                // player directly because SelectDefaultWeapon needs more than one slot.
                for (int i = 0; i < weaponsList.Count; i++)
                {
                    if (i != 2)
                    {
                        weaponsList[i].SetActive(false);
                    }
                }
                CreateWeaponOnScrollView(selectedArmories[0].objectCode, 2);
                LevelManager.Instance.playerController.UpdateSelectedWeapon(selectedArmories[0].objectCode);
            }

            // Positions are taken before any rotation, so positionList[i] is the home position of
            // slot i.
            for (int i = 0; i < weaponsList.Count; i++)
            {
                positionList.Add(weaponsList[i].GetComponent<RectTransform>().anchoredPosition);
            }

            changedWeaponsList = new List<GameObject>();
            // The rotation and view code works on exactly five slots, so weaponsList needs at
            // least five entries here.
            for (int i = 0; i < 5; i++)
            {
                changedWeaponsList.Add(weaponsList[i]);
            }
            UpdateWeaponsView();
            SelectDefaultWeapon();
        }
        else
        {
            // No armories: every slot is hidden and the list emptied, so later calls see an empty
            // weaponsList and their count checks skip them.
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].SetActive(false);
            }
            weaponsList.Clear();
            wheel.SetActive(false);
            LevelManager.Instance.mainDriver.BulletCountBg.SetActive(false);
        }

        // In a manual campaign level whose weapon-selection tutorial step is not done, the wheel
        // is locked. After the stealth-kill step only the "o59" slot is shown; before it the whole
        // wheel object is hidden.
        if ((GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("SelectWeapon"))
        {
            if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("StealthKill"))
            {
                EnableAllWeapons(false);
                canScroll = false;
                UnlockWeapon("o59");
            }
            else
            {
                gameObject.SetActive(false);
                EnableAllWeapons(false);
                canScroll = false;
            }
        }
    }

    /// <summary>
    /// Turns a pre-placed slot into a weapon: sets its normal icon at full alpha, adds WeaponItem
    /// and Button, and names the object after the object code. Later lookups such as UnlockWeapon,
    /// UpdateCollectedAmmoWeapon and selectedWeaponCode find a weapon by that name.
    /// </summary>
    private void CreateWeaponOnScrollView(string objectCode, int index)
    {
        GameObject weapon = weaponsList[index];
        UpdateWeaponImage(weapon, objectCode, 1, 1.0f);
        weapon.AddComponent<WeaponItem>();
        weapon.AddComponent<Button>();
        weapon.GetComponent<Button>().onClick.AddListener(() => OnClickedWeapon(weapon));

        weapon.name = objectCode;
        weapon.GetComponent<WeaponItem>().UpdateParameters(objectCode);
        weapon.GetComponent<WeaponItem>().transform.SetParent(this.transform);
        weapon.GetComponent<WeaponItem>().positionId = index;
    }

    //Method called when we click on the weapon slot
    public void OnClickedWeapon(GameObject weaponObject)
    {
        if (!canScroll)
            return;

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            return;

        int index = GetWeaponIndex(weaponObject);
        float diff = selectedIndex - index;
        if (diff != 0)
        {
            UpdateSelectedWeaponSlot(new Vector2(0, -diff));
        }
    }

    /// <summary>
    /// Coroutine that turns the wheel to the slot named weaponCode, one step every 0.3 s,
    /// |selectedIndex - index| times in the same direction. currentIndex stays at weaponsList.Count
    /// when no slot matches, and then nothing rotates.
    /// </summary>
    public IEnumerator UpdateCollectedAmmoWeapon(string weaponCode)
    {
        if (weaponsList.Count > 1)
        {
            int currentIndex = weaponsList.Count;
            for (int i = 0; i < weaponsList.Count; i++)
            {
                if (weaponsList[i].name == weaponCode)
                {
                    currentIndex = GetWeaponIndex(weaponsList[i]);
                    break;
                }
            }
            if (currentIndex < weaponsList.Count)
            {
                float diff = selectedIndex - currentIndex;
                int loopLimit = (int)(Mathf.Abs(diff));
                for (int i = 0; i < loopLimit; i++)
                {
                    UpdateSelectedWeaponSlot(new Vector2(0, -diff));
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Returns the list index of weaponObject, or 0 when there are fewer than two slots or no slot
    /// matches.
    /// </summary>
    private int GetWeaponIndex(GameObject weaponObject)
    {
        int index = 0;
        if (weaponsList.Count < 2) return index;
        for (int i = 0; i < weaponsList.Count; i++)
        {
            if (weaponsList[i] == weaponObject)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Selects the centre slot at startup and records it for analytics and replay with a zero
    /// direction; the replay position uses the controller's playerZvalue for z.
    /// </summary>
    public void SelectDefaultWeapon()
    {
        if (weaponsList != null && weaponsList.Count > 1)
        {
            weaponsList[2].GetComponent<WeaponItem>().OnClickedButtonAction();
            selectedIndex = GetWeaponIndex(weaponsList[2]);
            selectedWeaponCode = weaponsList[2].name;
            UpdateAnalyticsData(LevelManager.Instance.playerController.GetWeaponNameForWeapnType(selectedWeaponCode));
            UpdateReplayData(Vector2.zero, new Vector3(LevelManager.Instance.playerController.transform.position.x, LevelManager.Instance.playerController.transform.position.y, LevelManager.Instance.playerController.playerZvalue));
        }
    }

    /// <summary>
    /// A drag that begins during a rotation keeps the old prevTouchPosition; OnDrag overwrites it
    /// on the next event anyway.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (rotationFinished)
        {
            prevTouchPosition = eventData.position;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (!canScroll)
            return;

        // Rotation needs at least two armories; with one, only the centre slot is shown.
        if (GameManager.Instance.gameSessionHandler.selectedArmories == null || GameManager.Instance.gameSessionHandler.selectedArmories.Count < 2)
            return;

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            return;

        Vector2 currPosition = data.position;
        Vector2 direction = currPosition - prevTouchPosition;
        prevTouchPosition = currPosition;
        // Movement above 2.5 screen units since the last event triggers one step, but only when no
        // step is still running.
        if (direction.magnitude > 2.5f && rotationFinished)
        {
            UpdateSelectedWeaponSlot(direction);
        }
    }

    /// <summary>
    /// Any non-zero y decides the direction by its sign alone; otherwise positive x rotates up and
    /// zero or negative x rotates down. After moving, the weapon now at display index 2 is selected
    /// and weaponsList is resynced. The magnitude of direction is never used, so each call is one
    /// step.
    /// </summary>
    public void UpdateSelectedWeaponSlot(Vector2 direction)
    {
        if (LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("SelectWeapon"))
        {
            LevelManager.Instance.tutorialController.DismissTutorialView();
        }

        rotationFinished = false;
        if (Mathf.Abs(direction.y) > 0)
        {
            if (direction.y > 0)
            {
                UpdateWeaponsViewToUp();
            }
            else
            {
                UpdateWeaponsViewToDown();
            }
        }
        else
        {
            if (direction.x > 0)
            {
                UpdateWeaponsViewToUp();
            }
            else
            {
                UpdateWeaponsViewToDown();
            }
        }

        if (changedWeaponsList != null && changedWeaponsList.Count >= 3)
        {
            // changedWeaponsList holds the new display order here, so index 2 is the slot that has
            // just moved into the centre.
            changedWeaponsList[2].GetComponentInChildren<WeaponItem>().OnClickedButtonAction();
            selectedIndex = 2;
            selectedWeaponCode = changedWeaponsList[2].name;
            UpdateAnalyticsData(LevelManager.Instance.playerController.GetWeaponNameForWeapnType(selectedWeaponCode));
            UpdateWeaponsView();
        }
        // The 0.6 s delay is longer than the 0.3 s slide tweens, so the next drag step starts
        // after the wheel has settled.
        Invoke("RotationFinished", 0.6f);
        UpdateReplayData(direction, LevelManager.Instance.playerController.transform.position);

    }


    /// <summary>
    /// Skipped during replay playback. If the joystick is moving the player, a Movement entry
    /// marked Ended with playerPos is saved first, then a WeaponSelection entry carrying the
    /// direction and selectedWeaponCode.
    /// </summary>
    private void UpdateReplayData(Vector2 direction, Vector3 playerPos)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick())
            {
                PlayerData playerData = new PlayerData();
                playerData.movementDirection = direction;
                playerData.playerPosition = playerPos;
                playerData.actionType = PlayerData.ActionType.Movement;
                playerData.movementType = PlayerData.MovementType.None;
                playerData.touchState = TouchState.Ended;
                GameManager.Instance.replayManager.saveSlots(playerData);
            }

            PlayerData playerData1 = new PlayerData();
            playerData1.movementDirection = direction;
            playerData1.playerPosition = LevelManager.Instance.playerController.transform.position;
            playerData1.actionType = PlayerData.ActionType.Movement;
            playerData1.movementType = PlayerData.MovementType.WeaponSelection;
            playerData1.weaponObjectCode = selectedWeaponCode;
            playerData1.touchState = TouchState.None;
            GameManager.Instance.replayManager.saveSlots(playerData1);
        }
    }


    /// <summary>
    /// Shifts every slot one position forward; the last slot wraps to 0. With five slots the slot
    /// at 1 moves into the centre, 2. Relies on weaponsList[i] having positionId i.
    /// </summary>
    private void UpdateWeaponsViewToDown()
    {
        for (int i = 0; i < weaponsList.Count; i++)
        {
            int newPositionId = 0;
            if (i == weaponsList.Count - 1)
            {
                newPositionId = 0;
            }
            else
            {
                newPositionId = weaponsList[i].GetComponent<WeaponItem>().positionId + 1;
            }
            weaponsList[i].GetComponent<WeaponItem>().positionId = newPositionId;
            changedWeaponsList[newPositionId] = weaponsList[i];
            var tween = Go.to(weaponsList[i].transform, 0.3f, new GoTweenConfig().anchoredPosition(positionList[newPositionId]));
            tween.autoRemoveOnComplete = true;
        }
    }

    /// <summary>
    /// Shifts every slot one position back; the slot at 0 wraps to the last position. With five
    /// slots the slot at 3 moves into the centre.
    /// </summary>
    private void UpdateWeaponsViewToUp()
    {
        for (int i = 0; i < weaponsList.Count; i++)
        {
            int newPositionId = 0;
            if (i == 0)
            {
                newPositionId = weaponsList.Count - 1;
            }
            else
            {
                newPositionId = weaponsList[i].GetComponent<WeaponItem>().positionId - 1;
            }
            weaponsList[i].GetComponent<WeaponItem>().positionId = newPositionId;
            changedWeaponsList[newPositionId] = weaponsList[i];
            var tween = Go.to(weaponsList[i].transform, 0.3f, new GoTweenConfig().anchoredPosition(positionList[newPositionId]));
            tween.autoRemoveOnComplete = true;
        }
    }

    /// <summary>
    /// Copies the new display order into the first five entries of weaponsList and restyles each
    /// active slot. Centre: selected icon, full alpha, jerk effect. The two end slots: scale 0.8
    /// and alpha 0, so they are hidden. Slots 1 and 3: scale 0.8, alpha 0.6.
    /// </summary>
    void UpdateWeaponsView()
    {
        for (int i = 0; i < 5; i++)
        {
            //Assign from changed list
            weaponsList[i] = changedWeaponsList[i];

            if (weaponsList[i].activeInHierarchy)
            {
                weaponsList[i].GetComponent<Image>().sprite = normalImage;
                //If ammo is zero then update image to empty
                if (weaponsList[i].GetComponentInChildren<WeaponItem>().GetAvailableAmmo() == 0)
                {
                    weaponsList[i].GetComponent<Image>().sprite = outOfAmmoImage;
                }

                if (i == 2)
                {
                    StartCoroutine(StartJerkEffect(weaponsList[i]));
                    // The wheel animator runs from here until StartJerkEffect turns it off after
                    // its first bump.
                    wheel.GetComponent<Animator>().enabled = true;
                    UpdateWeaponItemAfterScroll(weaponsList[i], weaponsList[i].name, Vector3.one, 1.0f, 1.0f, 2);
                }
                else if (i == 0 || i == weaponsList.Count - 1)
                {
                    UpdateWeaponItemAfterScroll(weaponsList[i], weaponsList[i].name, Vector3.one * 0.8f, 0.0f, 0.0f, 1);
                }
                else
                {
                    UpdateWeaponItemAfterScroll(weaponsList[i], weaponsList[i].name, Vector3.one * 0.8f, 0.6f, 0.6f, 1);
                }
            }
        }
    }

    /// <summary>
    /// Sets the icon sprite and its alpha at once, then over 0.2 s tweens the slot background's
    /// alpha to outerAlpha, the slot's scale, and the icon's colour.
    /// </summary>
    private void UpdateWeaponItemAfterScroll(GameObject weapon, string name, Vector3 scale, float innerAlpha, float outerAlpha, int imageType)
    {
        UpdateWeaponImage(weapon, name, imageType, innerAlpha);
        Color c1 = weapon.GetComponent<Image>().color;
        var tween = Go.to(weapon.GetComponent<Image>(), 0.2f, new GoTweenConfig().colorProp("color", new Color(c1.r, c1.g, c1.b, outerAlpha)));
        tween.autoRemoveOnComplete = true;

        var tween1 = Go.to(weapon.transform, 0.2f, new GoTweenConfig().scale(scale));
        tween1.autoRemoveOnComplete = true;

        var tween2 = Go.to(GetWeaponImage(weapon), 0.2f, new GoTweenConfig().colorProp("color", new Color(c1.r, c1.g, c1.b, outerAlpha)));
        tween2.autoRemoveOnComplete = true;
    }

    /// <summary>
    /// Waits 0.3 s, the length of the slide tween, so it reads the slot's final position. It then
    /// moves the slot 10 units up, 10 below, and back, each in 0.01 s, with each tween started from
    /// the previous one's completion handler.
    /// </summary>
    IEnumerator StartJerkEffect(GameObject weapon)
    {
        yield return new WaitForSeconds(0.3f);
        Vector2 position = weapon.GetComponent<RectTransform>().anchoredPosition;
        var tween = Go.to(weapon.transform, 0.01f, new GoTweenConfig().anchoredPosition(new Vector2(position.x, position.y + 10)));
        tween.setOnCompleteHandler((c) =>
        {
            var tween1 = Go.to(weapon.transform, 0.01f, new GoTweenConfig().anchoredPosition(new Vector2(position.x, position.y - 10)));
            tween1.setOnCompleteHandler((v) =>
            {
                var tween2 = Go.to(weapon.transform, 0.01f, new GoTweenConfig().anchoredPosition(new Vector2(position.x, position.y)));
                tween2.setOnCompleteHandler((h) =>
                {
                    tween2.destroy();
                });
                tween1.destroy();
            });
            wheel.GetComponent<Animator>().enabled = false;
            tween.destroy();
        });
    }

    void RotationFinished()
    {
        rotationFinished = true;
    }

    /// <summary>
    /// Type 2 uses the selected sprite at icon scale 0.8; any other type uses the normal sprite at
    /// 0.5. Only the alpha of the icon's colour changes.
    /// </summary>
    private void UpdateWeaponImage(GameObject weapon, string objectCode, int type, float alpha)
    {
        Image image = GetWeaponImage(weapon);
        image.sprite = GetWeaponSpriteForObjectCode(type, objectCode);
        Color c1 = image.color;
        if (type == 2)
        {
            image.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            image.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        c1.a = alpha;
        image.color = c1;
    }

    /// <summary>
    /// Returns the first Image named "Weapon" in the slot or its children, or null when there is
    /// none.
    /// </summary>
    private Image GetWeaponImage(GameObject weapon)
    {
        Image image = null;
        var result = weapon.GetComponentsInChildren<Image>();
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i].name.Equals("Weapon"))
            {
                image = result[i];
                break;
            }
        }
        return image;
    }

    public Vector2 GetSelectedWeaponPositon()
    {
        // Anchored position of the selected slot, read after any tween has moved it.
        return weaponsList[selectedIndex].GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// Marks every active slot with zero ammo. With more than one armory it then finds the first
    /// slot in list order with ammo and rotates one step: up if that slot is past selectedIndex,
    /// otherwise down.
    /// </summary>
    public void SetOutOfAmmoImage()
    {
        if (weaponsList != null && weaponsList.Count > 1)
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                if (weaponsList[i].activeInHierarchy && weaponsList[i].GetComponentInChildren<WeaponItem>().GetAvailableAmmo() == 0)
                {
                    weaponsList[i].GetComponent<Image>().sprite = outOfAmmoImage;
                }
            }

            if (GameManager.Instance.gameSessionHandler.selectedArmories.Count > 1)
            {
                for (int i = 0; i < weaponsList.Count; i++)
                {
                    if (weaponsList[i].GetComponentInChildren<WeaponItem>().GetAvailableAmmo() > 0)
                    {
                        if (i > selectedIndex)
                        {
                            UpdateSelectedWeaponSlot(new Vector2(0, 1));
                        }
                        else
                        {
                            UpdateSelectedWeaponSlot(new Vector2(0, -1));
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores the normal background on active slots that have ammo; it does not rotate the wheel.
    /// </summary>
    public void SetNormalAmmoImage()
    {
        if (weaponsList != null && weaponsList.Count > 1)
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                if (weaponsList[i].activeInHierarchy && weaponsList[i].GetComponentInChildren<WeaponItem>().GetAvailableAmmo() > 0)
                {
                    weaponsList[i].GetComponent<Image>().sprite = normalImage;
                }
            }
        }
    }


    /// <summary>
    /// Sends a "weapon_wheelSelect" event with the current level and the weapon name.
    /// </summary>
    private void UpdateAnalyticsData(string weaponName)
    {
        Dictionary<string, object> parameter = new Dictionary<string, object>();
        parameter.Add("campaignLevel", GameManager.Instance.gameSessionHandler.currentLevel);
        parameter.Add("weaponName", weaponName);
        AnalyticsManager.FireAnalyticsEvent("weapon_wheelSelect", parameter);
    }

    /// <summary>
    /// Reactivates the wheel object and every slot with this name. Because slots are repeated to
    /// fill the wheel, more than one slot can match.
    /// </summary>
    public void UnlockWeapon(string objectCode)
    {
        for (int i = 0; i < weaponsList.Count; i++)
        {
            if (weaponsList[i].name == objectCode)
            {
                gameObject.SetActive(true);
                weaponsList[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Passing false hides every slot but leaves canScroll as it is; only true enables scrolling
    /// again.
    /// </summary>
    public void EnableAllWeapons(bool status)
    {
        if (status)
        {
            canScroll = true;
        }
        for (int i = 0; i < weaponsList.Count; i++)
        {
            weaponsList[i].SetActive(status);
        }
    }

    /// <summary>
    /// Type 1 returns a normal sprite, any other type a selected sprite. The match is by substring
    /// of the object code in the selected sprite's name, and the first match wins. Returns null
    /// when nothing matches.
    /// </summary>
    public Sprite GetWeaponSpriteForObjectCode(int type, string ObjectCode)
    {
        Sprite sprite = null;
        if (type == 1)
        {
            for (int i = 0; i < weaponNormalSprites.Count; i++)
            {
                string name = weaponSelectedSprites[i].name;
                if (name.Contains(ObjectCode))
                {
                    sprite = weaponNormalSprites[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < weaponSelectedSprites.Count; i++)
            {
                string name = weaponSelectedSprites[i].name;
                if (name.Contains(ObjectCode))
                {
                    sprite = weaponSelectedSprites[i];
                    break;
                }
            }
        }
        return sprite;
    }
}
