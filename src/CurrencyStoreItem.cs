/*
 * Runs one store tile: it fills the tile's labels from a StoreModel, a special pack, a video offer
 * or an intel pack, and handles its buy button. Items priced in badges (premiumCurrency) are paid
 * for locally. Items with a dollar cost go through IAPController, and its InAppPurchaseAction
 * event calls back into OnInappPurchase, which then grants the item. Granting goes through
 * buyItem, which either passes the StoreModel to the session handler or unpacks a special pack's
 * intel, badge, energy-time, blueprint and asset rewards. For Intel, Badge, Shield and Energy
 * items, a coroutine flies icon copies from the tile to the HUD and counts the HUD number up;
 * OnDisable puts the HUD back if that animation is cut off. Init and InitSpecialPack set storeData
 * and subscribe to the IAP event; SetIntelPackData sets storeData only.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class CurrencyStoreItem : MonoBehaviour 
{
	/// <summary>
	/// Shows the item amount. Shield items get an " HR" suffix, and special packs leave it empty.
	/// </summary>
	[SerializeField] private Text countText;

	/// <summary>
	/// Dollar price label. setUI sets it only when the item has no badge price.
	/// </summary>
	[SerializeField] private Text costText;

	[SerializeField] private Text typeText;

	[SerializeField] private Text discountText;

	/// <summary>
	/// Shown when the price is in badges; its child Text holds that badge price.
	/// </summary>
	[SerializeField] private GameObject bedgeIcon;

	[SerializeField] private Button buyButton;

	[SerializeField] private Image itemIcon;

	[SerializeField] private GameObject glow;

	[SerializeField] private bool isVideoButton;

	/// <summary>
	/// Turned on by SetIntelPackData for pack index 1 during the "IntelStoreOpen" tutorial step.
	/// </summary>
	public GameObject tutorialArrow;

	/// <summary>
	/// The item being sold. CollectSpecialPack overwrites its storeType and count to drive one
	/// animation per reward, so after a special pack it holds the last reward played.
	/// </summary>
	private StoreModel storeData;

	/// <summary>
	/// Set by InitSpecialPack. buyItem uses it to pick BuySpecialPackAction over BuyStoreItem, and
	/// the cheat purchase path skips the collection animation when it is set.
	/// </summary>
	public bool isSpecialPack;

	private SKSpecialPackModal specialPackmodel;

	private IAPController iapController;

	/// <summary>
	/// True while StartIntelAnimation is running; OnDisable reads it to decide whether the HUD
	/// needs restoring.
	/// </summary>
	private bool isCollectionAnimStarted;
	/// <summary>
	/// Root object of the current collection effect. Every flying icon copy is parented to it, so
	/// destroying it also removes any copies still in flight.
	/// </summary>
	private GameObject intel;
	/// <summary>
	/// Label written by SetIntelPackData as "&lt;count&gt; INTEL".
	/// </summary>
	public Text intelSpecialPackText;

	/// <summary>
	/// Each call adds one handler to InAppPurchaseAction and OnDestroy removes one, so calling it
	/// once per tile keeps the two paired.
	/// </summary>
	public void Init(StoreModel data , IAPController controller)
	{
		storeData = data;
		iapController = controller;
		iapController.InAppPurchaseAction += OnInappPurchase;
		setUI();

	}


	/// <summary>
	/// Builds the UI from data.specialPack instead of the StoreModel's own fields, and marks the
	/// tile so that buyItem grants pack rewards.
	/// </summary>
	public void InitSpecialPack(StoreModel data, IAPController controller)
	{
		storeData = data;
		isSpecialPack = true;
		specialPackmodel = data.specialPack;
		iapController = controller;
		iapController.InAppPurchaseAction += OnInappPurchase;
		setSpecialPackUI();
	}

	/// <summary>
	/// A badge price wins over a dollar cost. When both are zero, neither branch runs, and the
	/// badge icon and cost text keep whatever state they already had.
	/// </summary>
	private void setUI()
	{
		
		countText.text = storeData.count.ToString();

		if(storeData.premiumCurrency > 0)
		{
			bedgeIcon.SetActive(true);
			bedgeIcon.GetComponentInChildren<Text>().text = storeData.premiumCurrency.ToString();
		}
		else if(storeData.cost > 0)
		{
			bedgeIcon.SetActive(false);
			costText.text = "$"+storeData.cost.ToString();
		}

		// The localization key is the enum name in lower case, so StoreType.Intel looks up
		// "intel". Briefcase items use their objectName instead. If the uppercased lookup equals
		// "-NULL-", the uppercased enum name is used.
		typeText.text = LocalizationManager.Instance.GetText(storeData.storeType.ToString().ToLower()).ToUpper();

		if(storeData.storeType == StoreModel.StoreType.Briefcase){
			typeText.text = storeData.objectName.ToUpper();
		}

		if(typeText.text == "-NULL-"){
			typeText.text = storeData.storeType.ToString().ToUpper();
		}

		if(storeData.storeType == StoreModel.StoreType.Shield){
			// Shield counts are shown as hours, so a count of 8 displays as "8 HR".
			countText.text = countText.text + " HR";
		}

		// Icons load from Resources at Sprites/icons/Store/<objectCode>_1. If that sprite is
		// missing, the tile keeps its current image.
		Sprite img = Resources.Load<Sprite>("Sprites/icons/Store/" + storeData.objectCode + "_1");
        if (img != null)
        {
            itemIcon.sprite = img;
        }

		if(storeData.storeType == StoreModel.StoreType.Briefcase){
			Vector3 scale = new Vector3(1.5f,1.5f,1);
			this.itemIcon.gameObject.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Special packs show only a dollar price and the pack name in upper case, or a blank name. The
	/// count, badge icon and glow are cleared or hidden.
	/// </summary>
	private void setSpecialPackUI()
	{
		countText.text = string.Empty;
		bedgeIcon.SetActive(false);
		glow.SetActive(false);
		costText.text = "$"+ specialPackmodel.cost.ToString();

		if(!string.IsNullOrEmpty(specialPackmodel.packName))
		{
			typeText.text = specialPackmodel.packName.ToUpper();
		}
		else
		{
			typeText.text = string.Empty;
		}
		          
		Sprite img = Resources.Load<Sprite>("Sprites/icons/Store/" + specialPackmodel.objectCode + "_1");
        if (img != null)
        {
            itemIcon.sprite = img;
        }

		// The buy button is disabled only while the tutorial is showing step "IntelStoreOpen";
		// otherwise it is enabled. If there is no baseBuilderUiHandler, the button is left as it
		// is. SetVideoData and SetIntelPackData repeat this rule.
		if (buyButton != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
			{
				if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen"))
				{
					buyButton.enabled = false;
				}
				else
				{
					buyButton.enabled = true;
				}
			}
			else
			{
				buyButton.enabled = true;
			}
		}
	}

	/// <summary>
	/// Deactivating the tile's GameObject stops its coroutines, so the closing steps of
	/// StartIntelAnimation never run. This repeats them: it stops the HUD animator, hides the glow,
	/// rewrites the counter from the session value, turns the main text back on and clears the
	/// overlay child text that showed the counting value.
	/// </summary>
	private void OnDisable()
	{
		if(isCollectionAnimStarted)
		{
			if(storeData.storeType == StoreModel.StoreType.Intel)
			{
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelAnim.GetComponent<Animator>().enabled = false;
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelGlow.SetActive(false);
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.text = GameManager.Instance.gameSessionHandler.intel.ToString();
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = true;
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
			}
			else if(storeData.storeType == StoreModel.StoreType.Badge)
			{
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeAnim.GetComponent<Animator>().enabled = false;
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeGlow.SetActive(false);
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.text = GameManager.Instance.gameSessionHandler.badges.ToString();
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.enabled = true;
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
			}
			else if(storeData.storeType == StoreModel.StoreType.Shield)
			{
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldAnim.GetComponent<Animator>().enabled = false;
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldGlow.SetActive(false);
			}
			else if(storeData.storeType == StoreModel.StoreType.Energy)
			{

			}

			// Removes the half-finished effect and any icon copies parented to it.
			if(intel != null)
			{
				Destroy(intel);
			}
		
			// Undoes the switch to ScreenSpaceOverlay that StartIntelAnimation makes in
			// LevelMapScene.
			if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene") 
			{
				MainCanvas.MainCanvasInstance.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
			}
		}
	}
		
	/// <summary>
	/// A badge price is checked before a dollar cost. Badge purchases are deducted and granted at
	/// once, while dollar purchases wait for OnInappPurchase. The tutorial step "IntelStoreOpen"
	/// grants the item for free and returns early, and INAPP_CHEAT grants every click.
	/// </summary>
	public void BuyButtonClick()
	{

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_button_tap", false, false, 1f);
		bool isFree = false;

		if(storeData != null && storeData.premiumCurrency > 0)
		{
			// Only this branch spends badges. The animation is skipped in the Mission scene and
			// for Briefcase items.
			if(storeData.premiumCurrency <= GameManager.Instance.gameSessionHandler.badges)
			{
				isFree = true;
				if(GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() != "Mission" && storeData.storeType != StoreModel.StoreType.Briefcase)
				{
					StartCoroutine(StartIntelAnimation());
				}
				// The third argument is the badge change, the same slot BuySpecialPackAction fills
				// with badgesReward; a negative value spends badges.
				GameManager.Instance.gameSessionHandler.UpdateScore(0,0,-storeData.premiumCurrency,0);

			}
			else
			{
				if(!GameConstants.INAPP_CHEAT)
				{
					// The shortfall fills the "#" in the localized text. For example, a price of
					// 50 with 30 badges owned shows 20.
					int moreBadges = storeData.premiumCurrency - GameManager.Instance.gameSessionHandler.badges;
					
					string moreBadgesStr = LocalizationManager.Instance.GetText("moreBadges").ToUpper();
					moreBadgesStr = moreBadgesStr.Replace("#", moreBadges.ToString());
					
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), moreBadgesStr,LocalizationManager.Instance.GetText("cancel").ToUpper(),LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert);
					// PurchaseAlertDismissed removes itself from the event, so each alert gets
					// exactly one callback.
					GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed; 
				}
			}
		}
		else if(storeData != null  && storeData.cost > 0)
		{
			if(GameConstants.INAPP_CHEAT)
			{
				isFree = true;
				if(!isSpecialPack && GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() != "Mission")
				{
					StartCoroutine(StartIntelAnimation());
				}				
			}
			else
			{
				// Shows a message-only alert with the uppercased "connecting" text plus "...". It
				// stays up until RemoveProgressView runs on the purchase result or in the tutorial
				// path.
				ShowProgressView(string.Format("{0}...", LocalizationManager.Instance.GetText("connecting").ToUpper()));

                
                // Most values are turned into strings first; assetType is passed as the enum
                // value.
                Dictionary<string, object> analyticsparameters = new Dictionary<string, object>();
                analyticsparameters.Add("campaignLevel", string.Concat(string.Empty, GameManager.Instance.gameSessionHandler.CurrentCampaignLevel));
                analyticsparameters.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
                analyticsparameters.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
                analyticsparameters.Add("honorPoints", string.Concat(string.Empty, GameManager.Instance.gameSessionHandler.honorPoints));
                analyticsparameters.Add("assetType", storeData.storeType);
                analyticsparameters.Add("assetPackName", storeData.objectCode);
                analyticsparameters.Add("assetCount", string.Concat(string.Empty, storeData.count));
                analyticsparameters.Add("currencySpent", string.Concat(string.Empty, storeData.cost));
                AnalyticsManager.FireAnalyticsEvent("store_purchase", analyticsparameters);

				// Nothing is granted here. The grant happens when the controller raises
				// InAppPurchaseAction for this objectCode.
				iapController.BuyProductID(storeData);			
            }
		}

		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null &&
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
		{
			// This path also covers the free intel pack from SetIntelPackData, whose zero price
			// matches neither branch above. It dismisses the tutorial and returns, so the later
			// cheat check does not grant a second time.
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen"))
			{
				isFree = true;
				buyItem();
				RemoveProgressView();
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
				return;
			}
		}

		// With the cheat on, even a player short of badges gets the item. The shortfall alert is
		// skipped and nothing is deducted.
		if(GameConstants.INAPP_CHEAT)
		{
			isFree = true;
		}


		if(isFree) 
		{
			buyItem();
		}

	}

	/// <summary>
	/// The animation coroutine starts before UpdateScore. StartCoroutine runs it up to its first
	/// wait, so it records the HUD amount from before the reward and counts up from there.
	/// </summary>
	public void BuySpecialPackAction()
	{
		Debug.Log("intelReward: "+ specialPackmodel.intelReward);
		Debug.Log("badgesReward: "+ specialPackmodel.badgesReward);
		Debug.Log("energyreward: "+ specialPackmodel.energyReward);
		Debug.Log("bluePrintreward: "+ specialPackmodel.bluePrintRewardString);

		StartCoroutine(CollectSpecialPack());

		GameManager.Instance.gameSessionHandler.UpdateScore(0,specialPackmodel.intelReward,specialPackmodel.badgesReward,0,true); 

		// The end of free energy is the current server time stamp plus energyReward, in the same
		// units. For example, 1000 + 3600 gives 4600.
		long currentTimeStamp = ServerTimer.Instance.ServerTimeStamp;
		long newFreeEnergyTime = currentTimeStamp + specialPackmodel.energyReward;
		GameManager.Instance.gameSessionHandler.AddEnergyFreeTime(newFreeEnergyTime);

		string bluePrintReward = specialPackmodel.bluePrintRewardString;
		// A blueprint reward string is a comma-separated list of "Type-Count" entries, such as
		// "B-5,R-2". Strings shorter than three characters are treated as empty. Each entry must
		// contain a '-', or components[1] throws. The count must parse as an int, or int.Parse
		// throws.
		if(bluePrintReward.Length >= 3)
		{
			// For example, the entry "R-2" maps to Red with count 2. It adds 2 Red blueprints to
			// the armory and fires Blueprints_Collect with red "2" and blue, orange and yellow
			// "0".
			string[] eachReward = bluePrintReward.Split(',');
			foreach(string rewardItem in eachReward)
			{
				string[] components = rewardItem.Split('-');
				string bluePrintType = components[0];
				string bluePrintCountStr = components[1];

				BluePrintModel.BluePrintType bltype = GetBluePrintModalForStr(bluePrintType);
				string rewardText = bltype.ToString() + " " + bluePrintCountStr;

				Dictionary<string, object> analyticsparameters = new Dictionary<string, object>();
				BluePrintModel.BluePrintType selectedbluePrintType = GetBluePrintModalForStr(bluePrintType);

				int count = int.Parse(bluePrintCountStr);
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(selectedbluePrintType, count);
			
				LevelModel level = null;
				if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
				{
					level = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder");
				}
				else
				{
					level = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);
				}

				analyticsparameters.Add("currenPlayerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
                analyticsparameters.Add("securitylevelnumber", GameManager.Instance.gameSessionHandler.gameSession.level.ToString());
                analyticsparameters.Add("sourceType", "Store");

				// Only the four colour types add colour keys. Weapon types such as AR or grenade
				// send the event without any of them.
				switch (selectedbluePrintType)
				{
				case BluePrintModel.BluePrintType.Blue:
						analyticsparameters.Add("blue", string.Concat(string.Empty, count));
						analyticsparameters.Add("orange", "0");
						analyticsparameters.Add("red", "0");
						analyticsparameters.Add("yellow", "0");
					break;
				case BluePrintModel.BluePrintType.Yellow:
						analyticsparameters.Add("blue", "0");
						analyticsparameters.Add("orange", "0");
						analyticsparameters.Add("red", "0");
						analyticsparameters.Add("yellow", string.Concat(string.Empty, count));
					break;
				case BluePrintModel.BluePrintType.Red:
						analyticsparameters.Add("blue", "0");
						analyticsparameters.Add("orange", "0");
						analyticsparameters.Add("red", string.Concat(string.Empty, count));
						analyticsparameters.Add("yellow", "0");
					break;
				case BluePrintModel.BluePrintType.Orange:
						analyticsparameters.Add("blue", "0");
						analyticsparameters.Add("orange", string.Concat(string.Empty, count));
						analyticsparameters.Add("red", "0");
						analyticsparameters.Add("yellow", "0");
					break;
				}
				AnalyticsManager.FireAnalyticsEvent("Blueprints_Collect",analyticsparameters);

			}
		}

		// Asset entries are comma-separated "Category-ObjectCode" pairs and need more than three
		// characters. Index 0 is the category code and index 1 is the object code.
		string assetReward = specialPackmodel.assetRewardString;
		if(assetReward.Length > 3)
		{
			string[] eachReward = assetReward.Split(',');
			int len = eachReward.Length;
			List<string> assetDisplayNamesList = new List<string>();
			string[] analyticsAssetNamesList = new string[len];
			string analyticsAssetNames = string.Empty;
			Dictionary<string,object>[] prefabsInfo = new Dictionary<string, object>[len];
			for(int i=0;i < eachReward.Length;i++)
			{
				string assetItem = eachReward[i];
				string[] components = assetItem.Split('-');
				string objCode = components[1];
				string categoryCode = components[0];

				Dictionary<string, object> tempObj = new Dictionary<string, object>();
				tempObj.Add("code", objCode);
				tempObj.Add("categoryCode", categoryCode);
				prefabsInfo[i] = tempObj;

				// The exact runtime type decides which cast runs, so a subclass of these types
				// matches no branch and its name slot stays null.
				object o = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(categoryCode, objCode);

				if(o.GetType() == typeof(SKRoomModal))
				{
					SKRoomModal data = (SKRoomModal) o;
					analyticsAssetNamesList[i] = data.objectName;
				}
				else if(o.GetType() == typeof(SKDefenseObjModal))
				{
					SKDefenseObjModal data = (SKDefenseObjModal) o;
					analyticsAssetNamesList[i] = data.objectName;
				}
				else if(o.GetType() == typeof(SKResourceObjModal))
				{
					SKResourceObjModal data = (SKResourceObjModal) o;
					analyticsAssetNamesList[i] = data.objectName;
				}
				else if(o.GetType() == typeof(SKStaticObjModal))
				{
					SKStaticObjModal data = (SKStaticObjModal) o;
					analyticsAssetNamesList[i] = data.objectName;
				}
				else if(o.GetType() == typeof(SKPortalModel))
				{
					SKPortalModel data = (SKPortalModel) o;
					analyticsAssetNamesList[i] = data.objectName;
				}
				else if(o.GetType() == typeof(SKGuardsModel))
				{
					SKGuardsModel data = (SKGuardsModel) o;
					analyticsAssetNamesList[i] = data.objectName;
				}

			}

			// A second lookup per entry gets the prefab name, then each asset is added to the base
			// inventory. An entity type outside the six listed leaves prefabName empty.
			foreach(Dictionary<string, object> parameters in prefabsInfo)
			{
				string catCode = (string) parameters["categoryCode"];
				string objectCode = (string) parameters["code"];

				string prefabName = string.Empty;

				object o = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(catCode, objectCode);

				if(o.GetType() == typeof(SKRoomModal))
				{
					SKRoomModal data = (SKRoomModal) o;
					prefabName = data.prefabName;
				}
				else if(o.GetType() == typeof(SKDefenseObjModal))
				{
					SKDefenseObjModal data = (SKDefenseObjModal) o;
					prefabName = data.prefabName;
				}
				else if(o.GetType() == typeof(SKResourceObjModal))
				{
					SKResourceObjModal data = (SKResourceObjModal) o;
					prefabName = data.prefabName;
				}
				else if(o.GetType() == typeof(SKStaticObjModal))
				{
					SKStaticObjModal data = (SKStaticObjModal) o;
					prefabName = data.prefabName;
				}
				else if(o.GetType() == typeof(SKPortalModel))
				{
					SKPortalModel data = (SKPortalModel) o;
					prefabName = data.prefabName;
				}
				else if(o.GetType() == typeof(SKGuardsModel))
				{
					SKGuardsModel data = (SKGuardsModel) o;
					prefabName = data.prefabName;
				}


                InventoryModel tempInventoryModeldata = new InventoryModel();
                tempInventoryModeldata.assetName = prefabName;
                tempInventoryModeldata.categoryCode = catCode;
                tempInventoryModeldata.objectCode = objectCode;
                GameManager.Instance.gameSessionHandler.AddBaseObject(tempInventoryModeldata, true);
			}
		}
			
	}

	/// <summary>
	/// When status is true, it opens a purchase screen through the HUD in BaseBuilder or through
	/// the campaign levels manager in LevelMapScene. Other scenes do nothing.
	/// </summary>
	private void PurchaseAlertDismissed(bool status,bool isBack)
	{

		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PurchaseAlertDismissed;

		if(status)
		{
			if(GameManager.Instance.sceneSwitcher.CurrentLoadedLevel()  == "BaseBuilder")
			{
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(2, "out of resource alert");
			}
			else if(GameManager.Instance.sceneSwitcher.CurrentLoadedLevel()  == "LevelMapScene")
			{
				MainCanvas.MainCanvasInstance.campaignLevelsManager.PlusButtonAction(2, "out of resource alert");
			}
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive. For example, "SK" gives shoeKnife, while "sk" or an
	/// unknown code gives None.
	/// </summary>
	private BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
	{
		BluePrintModel.BluePrintType bluePrintType;		
		
		if(str == "O")
		{
			bluePrintType = BluePrintModel.BluePrintType.Orange;
		}
		else if(str == "B")
		{
			bluePrintType = BluePrintModel.BluePrintType.Blue;
		}
		else if(str == "R")
		{
			bluePrintType = BluePrintModel.BluePrintType.Red;
		}
		else if(str == "Y")
		{
			bluePrintType = BluePrintModel.BluePrintType.Yellow;
		}
		else if(str == "AR")
		{
			bluePrintType = BluePrintModel.BluePrintType.AR;
		}
		else if(str == "K")
		{
			bluePrintType = BluePrintModel.BluePrintType.knife;
		}
		else if(str == "P")
		{
			bluePrintType = BluePrintModel.BluePrintType.pistol;
		}
        else if (str == "SK")
        {
            bluePrintType = BluePrintModel.BluePrintType.shoeKnife;
        }
        else if (str == "UG")
        {
            bluePrintType = BluePrintModel.BluePrintType.umbrellaGun;
        }
        else if (str == "AG")
        {
            bluePrintType = BluePrintModel.BluePrintType.automaticGun;
        }
        else if (str == "SD")
        {
            bluePrintType = BluePrintModel.BluePrintType.sleepDart;
        }
        else if (str == "CM")
        {
            bluePrintType = BluePrintModel.BluePrintType.cufflinkMine;
        }
        else if (str == "G")
        {
            bluePrintType = BluePrintModel.BluePrintType.grenade;
        }
        else
		{
			bluePrintType = BluePrintModel.BluePrintType.None;
		}

		return bluePrintType;
	}

	/// <summary>
	/// In the Mission scene, the store is closed with BackClick after the grant.
	/// </summary>
	private void buyItem()
	{
		if(isSpecialPack)
		{
			BuySpecialPackAction();
		}
		else
		{
			GameManager.Instance.gameSessionHandler.BuyStoreItem(storeData);
		}

        
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "Mission")
        {
				GameManager.Instance.uiManager.BackClick();
        }
	}

	/// <summary>
	/// Every subscribed tile receives every purchase result, so the objectCode check limits
	/// handling to the tile that started the purchase. The progress alert is removed first, then a
	/// success or failure alert is shown, and only success grants the item.
	/// </summary>
	private void OnInappPurchase(StoreModel data,bool isPurchased)
	{
		if(data != null && string.Equals(data.objectCode,storeData.objectCode))
		{
			RemoveProgressView();

			if(isPurchased)
			{
                
                Dictionary<string, object> analyticsparameters = new Dictionary<string, object>();
                analyticsparameters.Add("currentPlayerLevel", string.Concat(string.Empty, GameManager.Instance.gameSessionHandler.level));
                analyticsparameters.Add("currentintel", string.Concat(string.Empty, GameManager.Instance.gameSessionHandler.intel));
                analyticsparameters.Add("currentGems", string.Concat(string.Empty, GameManager.Instance.gameSessionHandler.badges));
                analyticsparameters.Add("IAPAmount", string.Concat(string.Empty, storeData.cost));
                analyticsparameters.Add("isProduction", "true");
                analyticsparameters.Add("purchasedBadges", string.Concat(string.Empty,storeData.count));
                analyticsparameters.Add("bundleId", data.productIdentifier);
                AnalyticsManager.FireAnalyticsEvent("Purchase_Badges_Buy", analyticsparameters);

				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), LocalizationManager.Instance.GetText("purchaseSuccessful").ToUpper(), null,null, AlertType.NormalOkAlert);
				buyItem();
			}
			else
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), LocalizationManager.Instance.GetText("purchaseFailed").ToUpper(), null,null, AlertType.NormalOkAlert);
			}

		}
	}

	/// <summary>
	/// Unsubscribes so the controller does not call into a destroyed tile.
	/// </summary>
	private void OnDestroy()
	{
		if(iapController != null)
		{
			iapController.InAppPurchaseAction -= OnInappPurchase;
		}
	}

	/// <summary>
	/// Message-only alert with no buttons, used as a progress indicator.
	/// </summary>
	private void ShowProgressView(string message)
	{

		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), message, null,null, AlertType.OnlyMessageAlert);

	}

	private void RemoveProgressView()
	{

		GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert(false);

	}

	/// <summary>
	/// The offer is used as a localization key. The amount gets a plus sign, so 50 shows as "+50".
	/// </summary>
	public void SetVideoData(string offer,int amount)
	{
		typeText.text = LocalizationManager.Instance.GetText(offer).ToUpper();
		countText.text = "+"+amount;
		if (buyButton != null)
		{
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null &&
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
			{
				if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen"))
				{
					buyButton.enabled = false;
				}
				else
				{
					buyButton.enabled = true;
				}
			}
			else
			{
				buyButton.enabled = true;
			}
		}
	}

	/// <summary>
	/// Takes about 2.6 seconds: a 0.5 s wait, then eight copies released 0.2 s apart over 1.6 s,
	/// each flying for 0.4 s, then a final 0.5 s wait. The first copy lands about 1.1 s in and
	/// starts the 1.6 s count-up, which keeps running after this coroutine ends.
	/// </summary>
	IEnumerator StartIntelAnimation()
	{

		isCollectionAnimStarted = true;

		if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene") 
		{
			// The canvas stays in overlay mode for the whole effect. It is set back at the end, or
			// by OnDisable if the effect is cut off.
			MainCanvas.MainCanvasInstance.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;
		}

		Sprite animSprite = new Sprite ();
		long currentAmount = 0;
		
		// The current amount is captured before any grant. The HUD's main text is hidden, and its
		// child text shows the value that will count up.
		if (storeData.storeType == StoreModel.StoreType.Intel) 
		{
			animSprite = Resources.Load<Sprite> ("Sprites/UIIcons/Intel");
			currentAmount = GameManager.Instance.gameSessionHandler.intel;
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = false;
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>().text = currentAmount.ToString();
		}
		else if (storeData.storeType == StoreModel.StoreType.Badge)
		{
			animSprite = Resources.Load<Sprite> ("Sprites/UIIcons/Badge");
			currentAmount = GameManager.Instance.gameSessionHandler.badges;
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.enabled = false;
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.transform.GetChild(0).GetComponent<Text>().text = currentAmount.ToString();
		}
		else if (storeData.storeType == StoreModel.StoreType.Shield)
		{
			animSprite = Resources.Load<Sprite>("Sprites/UIIcons/Shield");
		}
		else if (storeData.storeType == StoreModel.StoreType.Energy)
		{
			animSprite = Resources.Load<Sprite> ("Sprites/UIIcons/Energy");
		}

		if(intel != null)
		{
			Destroy(intel);
		}
		// Destroying any earlier root first means only one effect tree exists at a time. The root
		// starts at the tile's icon.
		intel = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
		intel.transform.Find("Frame/Icon").GetComponent<Image>().sprite = animSprite;
		intel.transform.SetParent(MainCanvas.MainCanvasInstance.transform,false);
		intel.transform.SetAsLastSibling();
		intel.transform.position = itemIcon.transform.position;

		yield return new WaitForSeconds(0.5f);
		Animator animator = null;
		Vector3 pos = Vector3.zero;
		GameObject animGlow = null;
		if (storeData.storeType == StoreModel.StoreType.Intel)
		{
			pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelIcon.transform.position;
			animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelAnim.GetComponent<Animator>();
			animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelGlow;
		}
		else if (storeData.storeType == StoreModel.StoreType.Badge)
		{
			pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeIcon.transform.position;
			animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeAnim.GetComponent<Animator>();
			animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeGlow;
		}
		else if (storeData.storeType == StoreModel.StoreType.Shield)
		{
			pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldIcon.transform.position;
			animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldAnim.GetComponent<Animator>();
			animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldGlow;

		}
		else if (storeData.storeType == StoreModel.StoreType.Energy)
		{
			pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().energyIcon.transform.position;
		}

		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_collect_intel", false, false, 1f);
		bool collectionStarted = false;
		// Four rounds of two give eight icon copies. Each one aims at the HUD icon plus a random
		// offset of -10 to 5 in x and -10 to 0 in y.
		for(int j=0;j<4;j++)
		{
			for(int i=0;i<2;i++)
			{
				GameObject intelObj = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
				intelObj.transform.Find("Frame/Icon").GetComponent<Image>().sprite = animSprite;
				intelObj.transform.SetParent(intel.transform, false);
				intelObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				yield return new WaitForSeconds (0.2f);
				Vector3 targetPos = Vector3.zero;
				targetPos = pos + new Vector3(Random.Range(-10.0f,5.0f),Random.Range(-10.0f,0.0f),0);
				GoTween tween = Go.to(intelObj.transform ,0.4f , new GoTweenConfig()
				                      .position(targetPos));
				tween.setOnCompleteHandler( (e) => 
				                           		{
					// The closure shares collectionStarted, so only the first copy to land starts
					// the count-up. Every copy that lands turns on the animator and glow and then
					// destroys itself.
					if(!collectionStarted){
						collectionStarted = true;
						if (storeData.storeType == StoreModel.StoreType.Intel)
						{
							StartCoroutine(UpdateIntelValue(currentAmount));
						}
						else if (storeData.storeType == StoreModel.StoreType.Badge)
						{
							StartCoroutine(UpdateBadgeValue((int)currentAmount));
						}
					}
					if(animator != null && !animator.enabled)
						animator.enabled = true;
					if(animGlow != null)
						animGlow.SetActive(true);
					Destroy(intelObj);  
				});


			}
		}

		// Waits for the last copy, which lands 0.4 s after release, to finish before tearing down
		// the effect.
		yield return new WaitForSeconds(0.5f);
		if(animGlow != null)
			animGlow.SetActive(false);
		if(animator != null)
			animator.enabled = false;
		Destroy(intel);

		isCollectionAnimStarted = false;


		if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene") 
		{
			MainCanvas.MainCanvasInstance.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		}
	}

	/// <summary>
	/// The shown gain is capped at the free storage space. For example, storage 1000, current 900
	/// and count 500 show only 100. The overlay text climbs in proportion to the elapsed fraction
	/// of 1.6 s, then is cleared as the main text returns.
	/// </summary>
	IEnumerator UpdateIntelValue(long currentValue)
	{
		long purchasedVal = storeData.count;
		if(purchasedVal > (GameManager.Instance.gameSessionHandler.totalIntelStorage - currentValue))
		{
			purchasedVal = (GameManager.Instance.gameSessionHandler.totalIntelStorage - currentValue);
		}

		float timer = 0;
		Text intelText = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>();
		while(timer <= 1.6f)
		{
			timer += Time.deltaTime;
			int val = (int)((timer/1.6f) * purchasedVal);
			intelText.text = (currentValue + val).ToString();
			yield return new WaitForEndOfFrame();
		}
		intelText.text = string.Empty;
		MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = true;
		// After the count-up, it calls the HUD or campaign plus-button action with argument 1 in
		// BaseBuilder and LevelMapScene.
		if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder") 
		{
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert");
		}
		else if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene") 
		{
			MainCanvas.MainCanvasInstance.campaignLevelsManager.PlusButtonAction(1, "out of resource alert");
		}
		
	}

	/// <summary>
	/// Works the same way as UpdateIntelValue but with no storage cap.
	/// </summary>
	IEnumerator UpdateBadgeValue(int currentValue)
	{
		int purchasedVal = storeData.count;
		float timer = 0;
		Text badgeText = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.transform.GetChild(0).GetComponent<Text>();
		while(timer <= 1.6f)
		{
			timer += Time.deltaTime;
			int val = (int)((timer/1.6f) * purchasedVal);
			badgeText.text = (currentValue + val).ToString();
			yield return new WaitForEndOfFrame();
		}
		badgeText.text = string.Empty;
		MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.enabled = true;
	}

	/// <summary>
	/// Plays the badge reward and then the intel reward one after the other, because each yield
	/// waits for the inner coroutine to finish. A reward of zero skips its animation.
	/// </summary>
	IEnumerator CollectSpecialPack()
	{
		if(specialPackmodel.badgesReward > 0)
		{
			storeData.storeType = StoreModel.StoreType.Badge;
			storeData.count = specialPackmodel.badgesReward;
			yield return StartCoroutine(StartIntelAnimation());
		}

		if(specialPackmodel.intelReward > 0)
		{
			storeData.storeType = StoreModel.StoreType.Intel;
			storeData.count = specialPackmodel.intelReward;
			yield return StartCoroutine(StartIntelAnimation());
		}
	}

	/// <summary>
	/// Builds a fresh Intel StoreModel without an IAP controller, so this tile can only be bought
	/// with badges. Pack index 1 costs 0 during the "IntelStoreOpen" step, and BuyButtonClick then
	/// grants it through the tutorial path. Otherwise the price comes from
	/// GetPurchaseIntelCostPackOfType.
	/// </summary>
	public void SetIntelPackData(int index)
	{
		storeData = new StoreModel();
		storeData.storeType = StoreModel.StoreType.Intel;
        if (index == 1 && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null &&
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing &&
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen"))
        {
            storeData.premiumCurrency = 0;
            if (tutorialArrow != null)
            {
                tutorialArrow.SetActive(true);
            }
        }
        else
        {
            if (buyButton != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen"))
                    {
                        buyButton.enabled = false;
                    }
                    else
                    {
                        buyButton.enabled = true;
                    }
                }
                else
                {
                    buyButton.enabled = true;
                }
            }
            storeData.premiumCurrency = GameManager.Instance.skDataHolder.GetPurchaseIntelCostPackOfType(index);
        }
		// The reward is cast to int to fit StoreModel.count.
		storeData.count = (int)GameManager.Instance.skDataHolder.GetPurchasedIntelRewardForType(index);

		bedgeIcon.SetActive(true);
		bedgeIcon.GetComponentInChildren<Text>().text = storeData.premiumCurrency.ToString();

		intelSpecialPackText.text = storeData.count.ToString() + " INTEL";


	}


}
