/*
 * Represents one weapon loadout slot. On enable it shows the empty-slot animation, or a lock with
 * the required level when the player's level is below the slot's unlock level from master values.
 * Init fills the slot with a chosen weapon and tells the previously held MapArmoryUpgradeCell to
 * redraw. Tapping a filled slot calls resetSelection, which reports the removal to LevelScreen and
 * empties the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedArmoryCell: MonoBehaviour {

    [SerializeField]
    private Image icon;
	[SerializeField]
	private Sprite plusIcon;
    [SerializeField]
  	private Sprite lockIcon;
    [SerializeField]
    private Text energyText;
    [SerializeField]
    private Text secRoomLevelNo;
    
    [SerializeField]
    private GameObject cellAnimator;

    [SerializeField]
    private GameObject lockPanel;
    /// <summary>
    /// 1-based slot number, used to index weaponSlotsUnlockSecRoomLvlNo at slotNo - 1.
    /// </summary>
    [SerializeField]
    private int slotNo;

    ArmoryModel armoryData;

    MapArmoryUpgradeCell currentArmoryCell;
    MapArmoryUpgradeCell previousArmoryCell;
    bool isLock;

    public LevelScreen levelScreen;

	void Awake()
	{
		plusIcon = icon.sprite;
	}

    void OnEnable()
    {
        if(currentArmoryCell == null)
        {
            icon.transform.parent.gameObject.SetActive(false);
            cellAnimator.SetActive(true);
        }

        if(!isSlotLock())
        {
            lockPanel.SetActive(false);
            if (currentArmoryCell == null)
            {
                cellAnimator.gameObject.SetActive(true);
            }
        }
        else
        {
            cellAnimator.gameObject.SetActive(false);
            lockPanel.SetActive(true);
            secRoomLevelNo.text = GameManager.Instance.skDataHolder.masterValues.weaponSlotsUnlockSecRoomLvlNo[slotNo - 1].ToString();
        }
    }

    /// <summary>
    /// The slot is unlocked when its required level is at or below FetchLevel; for example, a
    /// requirement of 5 at level 4 keeps it locked. The result is also stored in isLock.
    /// </summary>
    public bool isSlotLock()
    {
        int level = GameManager.Instance.gameSessionHandler.FetchLevel();
        if(GameManager.Instance.skDataHolder.masterValues.weaponSlotsUnlockSecRoomLvlNo[slotNo - 1] <= (level))
        {
            isLock = false;
            return false;
        }
        isLock = true;
        return true;
    }

	public void Init(ArmoryModel data , MapArmoryUpgradeCell newCell)
	{
		armoryData = data;
        
		icon.transform.parent.gameObject.SetActive (true);
        icon.sprite = Resources.Load<Sprite>("Sprites/icons/Weapons/" + armoryData.objectCode + "_1");
        energyText.text = GameManager.Instance.skDataHolder.GetArmoryLevelData(armoryData.objectCode).energy.ToString();
        // Only the immediately previous cell is remembered and redrawn.
        previousArmoryCell = currentArmoryCell;
        currentArmoryCell = newCell;
        if(previousArmoryCell != null)
        {
            previousArmoryCell.resetUIOnOtherArmorySelection();
        }
        cellAnimator.SetActive(false);

	}

	public void resetSelection()
	{
        icon.transform.parent.gameObject.SetActive(false);
        if(currentArmoryCell != null && currentArmoryCell.armorySessionData != null)
        {
            levelScreen.OnObjectUnDetected(currentArmoryCell.armorySessionData);
            currentArmoryCell.resetUIOnOtherArmorySelection();
        }
        // Requires a weapon in the slot, because currentArmoryCell is used here without a null
        // check; OnArmoryClick ensures this before calling.
        levelScreen.UpdateAnalytics("remove", currentArmoryCell.GetWeaponName());
        currentArmoryCell = previousArmoryCell = null;
        cellAnimator.SetActive(true);
	}

	public void OnArmoryClick()
	{
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
        if (currentArmoryCell != null)
        {
            resetSelection();
        }
        
	}

    public void setLockIcon()
    {
		cellAnimator.SetActive(false);
		icon.transform.parent.gameObject.SetActive(false);
    }

}
