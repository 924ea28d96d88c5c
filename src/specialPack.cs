/*
 * Drives a purchasable special-pack panel. Start subscribes to the IAP controller's purchase event
 * and picks the pack for panelType: the last matching special pack, or the first subscription pack
 * for Subscription. It then builds a StoreModel from that pack and fills the price, title and
 * reward texts. BuySpecialPackAction shows a "connecting" alert and hands the StoreModel to the
 * controller. OnInappPurchase ignores events for other products by comparing objectCode. On
 * success it grants the rewards through AddRewards and hides the panel, and OnDestroy
 * unsubscribes. ClaimFreeIntel is a separate path, guarded by the session's freeIntelCollected
 * flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
public class SpecialPack : MonoBehaviour {

	/// <summary>
	/// Set per panel in the inspector. Start never matches None, so a panel left at None finds no
	/// special pack.
	/// </summary>
	public PackType panelType = PackType.None;

	/// <summary>
	/// Copied from packInfo in Start. AddRewards passes the intel and badge values to UpdateScore,
	/// and ClaimFreeIntel animates intelRewardValue.
	/// </summary>
	int intelRewardValue;
	int badgesRewardValue;
	int energyRewardValue;
   	private Dictionary<string,object>[] bluePrintRewardsList;
    private Dictionary<string,object>[] unlockedItems;

	public Text intelReward;
	public Text badgesReward;
	public Text energyReward;
	public Text specialPackTitle;
	public Text roomName;
	public Image roomImage;
	public Image roomImage2;
	public Image bp1;
	public Image bp2;
	public Image bp3;
	public Text bluePrintRewardText1;
	public Text bluePrintRewardText2;
	public Text bluePrintRewardText3;
	public Text weaponRewardText;
	public Text weaponName;

	/// <summary>
	/// Stays null when no pack matches panelType. Start then leaves storeData and all texts
	/// untouched.
	/// </summary>
	SKSpecialPackModal packInfo = null;
	/// <summary>
	/// Built in Start. Its objectCode is the key OnInappPurchase matches events against, and
	/// ShowProgressView reads its productIdentifier.
	/// </summary>
	StoreModel storeData;
	public Text buyButtonText;
	IAPController iapController;
	public Button claimButton;

	void Start () {
		iapController = GameManager.Instance.GetComponent<IAPController> ();
		// Subscribed for the panel's whole lifetime and removed again in OnDestroy.
		iapController.InAppPurchaseAction += OnInappPurchase;
		List <StoreModel> packs = GameManager.Instance.skDataHolder.specialPacks;
		// The loop does not break, so when several packs share this panelType the last one in the
		// list is used.
		foreach (StoreModel item in packs) {
			if (item.specialPack != null && item.specialPack.packType != PackType.None && item.specialPack.packType == panelType) {
				packInfo = item.specialPack;
			}
		}

		// Keeps the free-intel button hidden on later openings once ClaimFreeIntel has set the
		// flag.
		if (GameManager.Instance.gameSessionHandler.userInfo.freeIntelCollected && claimButton != null) {
			claimButton.interactable = false;
			claimButton.gameObject.SetActive (false);
		}

		// For subscriptions the first subscription pack replaces anything the loop above may have
		// chosen.
		if (panelType == PackType.Subscription) {
            List <StoreModel> subscriptionPacks = GameManager.Instance.skDataHolder.subscriptionPacks;
            StoreModel model = subscriptionPacks [0];
            packInfo = model.specialPack;
        }

		if (packInfo != null) {
			// The subscription branch differs from the other branch in its store type and in never
			// filling the intel, badge or energy texts.
			if (panelType == PackType.Subscription) {
				storeData = new StoreModel ();
				storeData.storeType = StoreModel.StoreType.SubscriptionPack;
				storeData.productIdentifier = packInfo.packIdentifier;
				storeData.objectName = packInfo.packName;
				storeData.objectCode = packInfo.objectCode;

				buyButtonText.text = "$" + packInfo.cost;
				intelRewardValue = packInfo.intelReward;
                badgesRewardValue = packInfo.badgesReward;
				specialPackTitle.text = packInfo.packName.ToUpper ();
			} else {
				storeData = new StoreModel ();
				storeData.storeType = StoreModel.StoreType.StarterPack;
				storeData.productIdentifier = packInfo.packIdentifier;
				storeData.objectName = packInfo.packName;
				storeData.objectCode = packInfo.objectCode;

				buyButtonText.text = "$" + packInfo.cost;
				intelRewardValue = packInfo.intelReward;
				badgesRewardValue = packInfo.badgesReward;
				energyRewardValue = packInfo.energyReward;
				specialPackTitle.text = packInfo.packName.ToUpper ();

				// For this one hard-coded product identifier the intel text is left as it is.
				// ShowProgressView checks the same identifier.
				if (storeData.productIdentifier != "com.fenrerio.selratro.starterpack") {
					intelReward.text = intelRewardValue.ToString ();
				}

				badgesReward.text = badgesRewardValue.ToString ();

				// Integer division treats energyReward as seconds and truncates to whole hours:
				// 7200 gives "2", 5400 gives "1", followed by the localized upper-case word for
				// hours.
				int hours = packInfo.energyReward / 60 / 60;
				energyReward.text = hours + " " + LocalizationManager.Instance.GetText ("hours").ToUpper ();

				string bpString = packInfo.bluePrintRewardString;
			}
		}
	}

	/// <summary>
	/// Maps a short code to a blueprint type with exact, case-sensitive comparisons. For example
	/// "SK" gives shoeKnife, while "sk" or any unknown code gives None.
	/// </summary>
	BluePrintModel.BluePrintType GetBluePrintModalForStr (string str) {
		BluePrintModel.BluePrintType type = BluePrintModel.BluePrintType.None;
		if(str == "O") {
			type = BluePrintModel.BluePrintType.Orange;
		} else if (str == "B") {
			type = BluePrintModel.BluePrintType.Blue;
		} else if (str == "R") {
			type = BluePrintModel.BluePrintType.Red;
		} else if (str == "Y") {
			type = BluePrintModel.BluePrintType.Yellow;
		} else if (str == "AR") {
			type = BluePrintModel.BluePrintType.AR;
		} else if (str == "K") {
			type = BluePrintModel.BluePrintType.knife;
		} else if (str == "P") {
			type = BluePrintModel.BluePrintType.pistol;
		} else if (str == "SK") {
			type = BluePrintModel.BluePrintType.shoeKnife;
		} else if (str == "UG") {
			type = BluePrintModel.BluePrintType.umbrellaGun;
		} else if (str == "AG") {
			type = BluePrintModel.BluePrintType.automaticGun;
		} else if (str == "SD") {
			type = BluePrintModel.BluePrintType.sleepDart;
		} else if (str == "CM") {
			type = BluePrintModel.BluePrintType.cufflinkMine;
		} else if (str == "G") {
			type = BluePrintModel.BluePrintType.grenade;
		}else {
			type = BluePrintModel.BluePrintType.None;
		}

		return type;
	}

	/// <summary>
	/// Subscriptions call DismissPanel right after starting the purchase. Other packs keep the
	/// panel open until OnInappPurchase hides it on success.
	/// </summary>
	public void BuySpecialPackAction () {

        ShowProgressView(LocalizationManager.Instance.GetText("connecting").ToUpper() + "...");

		if (panelType == PackType.Subscription) {
			iapController.BuySubscriptionWithID(storeData);
            DismissPanel();
		} else {
			iapController.BuyProductID (storeData);
		}
	}

    /// <summary>
    /// Merges one item into the session inventory and the base inventory view. With an empty
    /// inventory the populator is initialised and the item added to the view. Otherwise the first
    /// entry with the same objectCode and objectLevel has its count raised by one. If the loop
    /// reaches the last entry without a match, the item is appended.
    /// </summary>
    private void UpdateObjectsToBaseInventory(InventoryModel im)
    {
        InventoryPopulator ip = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Base;
        List<InventoryModel> im_GameSession = GameManager.Instance.gameSessionHandler.gameSession.inventory;
        if (im_GameSession.Count == 0)
        {
            ip.Initialise();
            ip.IndividualAdder(im);
        }
        else
        {
            // The loop walks a copy, so appending to the session list inside it cannot extend the
            // iteration. Both lists hold the same item objects, so count++ changes the session
            // entry.
            List<InventoryModel> tempList = new List<InventoryModel>(im_GameSession);
            for (int j = 0; j < tempList.Count; j++)
            {
                if (tempList[j].objectCode == im.objectCode && tempList[j].objectLevel == im.objectLevel)
                {
                    tempList[j].count++;
                    ip.UpdateIndividualItemCount(tempList[j]);
                    break;
                }
                else if (j == tempList.Count - 1)
                {
                    im_GameSession.Add(im);
                    ip.IndividualAdder(im);
                }
            }
        }
    }

    /// <summary>
    /// Grants intel and badges through UpdateScore. A subscription then hides the subscription
    /// button and shows the subscription UI. Any other pack is recorded as purchased by objectCode
    /// and its info panel is dismissed.
    /// </summary>
    public void AddRewards()
    {
        Debug.Log("intelReward: "+intelRewardValue);
        Debug.Log("badgesReward: " + badgesRewardValue);
        Debug.Log("energyreward: " + energyRewardValue);
        Debug.Log("bluePrintreward: " + bluePrintRewardsList);
        Debug.Log("unlocks: " + unlockedItems);
        GameManager.Instance.gameSessionHandler.UpdateScore(0, intelRewardValue, badgesRewardValue, 0, true);

        if (panelType == PackType.Subscription)
        {
            MainCanvas.MainCanvasInstance.subscriptionButton.SetActive(false);
            GameManager.Instance.ShowSubscriptionUI();
        }
        else
        {
            GameManager.Instance.gameSessionHandler.gameSession.AddPurchasedPack(packInfo.objectCode);
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.DismissSpecialPackInfoAction(true);
        }
    }

	void ShowProgressView(string message) {
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), message, null, null, AlertType.OnlyMessageAlert, null);

        // For the starter pack, dismissing this alert later triggers showBriefCaseAnimations.
        if (storeData.productIdentifier == "com.fenrerio.selratro.starterpack")
        {
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += showBriefCaseAnimations;
        }
    }
    
	void RemoveProgressView() {
        GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert(false);
    }

    private void OnInappPurchase (StoreModel data, bool isPurchased) {
		// The controller raises this event for every purchase, so only events whose objectCode
		// equals this panel's are handled. The static string.Equals also accepts null codes.
		if (data != null && string.Equals(data.objectCode, storeData.objectCode)) {
			RemoveProgressView ();
			if (isPurchased) {
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),LocalizationManager.Instance.GetText("purchaseSuccessfull").ToUpper(), null, null, AlertType.NormalOkAlert, null);
				AddRewards ();
				// Hidden only after the rewards are applied. A failed purchase leaves the panel
				// open so the player can retry.
				gameObject.SetActive (false);
			}else {
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),LocalizationManager.Instance.GetText("purchaseFailed").ToUpper(), null, null, AlertType.NormalOkAlert, null);
			}
		}
	}
	/// <summary>
	/// Hides the button, plays the intel animation from the button's position and sets the flag
	/// that Start checks to keep the button hidden.
	/// </summary>
	public void ClaimFreeIntel () {
		if (claimButton != null) {
			claimButton.interactable = false;
			claimButton.gameObject.SetActive (false);
		}
		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas ("Intel", intelRewardValue, 0, claimButton.transform.position);
		GameManager.Instance.gameSessionHandler.userInfo.freeIntelCollected = true;
	}

	//Dismiss Action

	public void DismissPanel () {
        GameManager.Instance.uiManager.BackClick();
    }
	/// <summary>
	/// Removes the handler so the controller stops calling into a destroyed panel.
	/// </summary>
	void OnDestroy () {
		if (iapController != null) {
			iapController.InAppPurchaseAction -= OnInappPurchase;
		}
	}

	/// <summary>
	/// Loads the sprite for a blueprint type from Resources. Types without a case, such as None or
	/// the colour types, return null, as does any path Resources.Load cannot find.
	/// </summary>
	Sprite GetBluePrintImageForType (BluePrintModel.BluePrintType type) {
		Sprite spr = null;
		switch (type) {
		case BluePrintModel.BluePrintType.knife:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_knife");
			break;
		case BluePrintModel.BluePrintType.shoeKnife:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_shoeKnife");
			break;
		case BluePrintModel.BluePrintType.AR:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_ar");
			break;
		case BluePrintModel.BluePrintType.pistol:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_pistol");
			break;
		case BluePrintModel.BluePrintType.sleepDart:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_dart");
			break;
		case BluePrintModel.BluePrintType.automaticGun:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_rifle");
			break;
		case BluePrintModel.BluePrintType.cufflinkMine:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_cufflink");
			break;
		case BluePrintModel.BluePrintType.umbrellaGun:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_umbrellaGun");
			break;
		case BluePrintModel.BluePrintType.grenade:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/br_granide");
			break;
		case BluePrintModel.BluePrintType.armor:
			spr = Resources.Load<Sprite> ("Sprites/blueprints/bp_armor");
			break;
		}

		return spr;
	}

    /// <summary>
    /// Unsubscribes itself first, so one starter-pack purchase attempt triggers it at most once. It
    /// then calls showAnim after a one-second delay through Invoke by method name.
    /// </summary>
    void showBriefCaseAnimations(bool status,bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= showBriefCaseAnimations;
        Invoke("showAnim",1f);
    }

    void showAnim()
    {
        GameManager.Instance.gameSessionHandler.startBriefCaseAnimations("o240");
    }
}
