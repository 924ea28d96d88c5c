using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
	// A player on the level map, or at base (the base itself held), with the scene's main canvas (no base builder, no HUD script).
	static GameManager Map(bool atBase = false)
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		if (atBase)
		{
			game.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
			TestGame.Scene("BaseBuilder");
			GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
			// The base itself is held: its layout handler and the camera's gestures do not start.
			PlayerLoopHost.NewPrefab("Prefabs/BaseBuilder/MissionBase").AddComponent<RoomLayoutHandler>().enabled = false;
			PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/EditorLoadingAnimation");
			BaseBuilderLoader loader = new GameObject("BaseBuilderLoader").AddComponent<BaseBuilderLoader>();
			loader.roomLayoutHandler = loader.roomBase.GetComponent<RoomLayoutHandler>();
			loader.roomLayoutHandler.gestureRecogniser = camera.AddComponent<GestureRecogniser>();
			loader.roomLayoutHandler.gestureRecogniser.enabled = false;
		}
		GameObject canvas = new GameObject("MainCanvas");
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<MainCanvas>();
		TestGame.Frames(2);
		return game;
	}

	static ArmoryUpgradeCell Cell(ArmoryUpgradeScreen screen, string code)
	{
		return screen.GetComponentsInChildren<ArmoryUpgradeCell>().First(c => c.getArmoryData() != null && c.getArmoryData().objectCode == code);
	}

	static ArmoryUpgradeScreen Armory()
	{
		ArmoryUpgradeScreen screen = TestGame.Built<ArmoryUpgradeScreen>("ArmoryUpgradeScreen", MainCanvas.MainCanvasInstance.transform);
		GameObject cell = (GameObject)typeof(ArmoryUpgradeScreen).GetField("armoryCell", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
		TestGame.Filled<ArmoryUpgradeCell>(cell);
		TestGame.Frames(2);
		return screen;
	}

	// Job 71: in the armory a locked weapon is bought for intel, the knife upgraded and a pistol round bought.
	[Fact]
	public void ArmoryUnlocksUpgradesAndSellsAmmoForIntel()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		ArmoryUpgradeScreen screen = Armory();
		ArmoryData armory = session.gameSession.armoryData;
		Assert.True(armory.IsArmoryUnlocked("o61"));

		Cell(screen, "o61").ArmoryBuyClick();
		Cell(screen, "o59").ArmoryUpgradeClick();
		ArmoryUpgradeCell pistol = Cell(screen, "o88");
		int rounds = pistol.ammoCount;
		pistol.AmmoBuyClick();
		screen.AmmoBuyClick();

		Assert.False(armory.IsArmoryUnlocked("o61"));
		Assert.Equal(2, armory.GetArmoryLevel("o59"));
		Assert.Equal(rounds + 1, armory.GetArmoryAmmoCount("o88"));
		Assert.Equal(1000 - 25 - 5, session.intel);
	}

	// Job 71 rules: nothing is bought without the intel or blueprints it needs; an ammo pack fills the storage exactly.
	[Fact]
	public void ArmoryRefusesWhatThePlayerCannotAfford()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		ArmoryData armory = session.gameSession.armoryData;
		armory.UpdateBluePrintCount(BluePrintModel.BluePrintType.knife, 3);
		session.intel = 10;
		ArmoryUpgradeScreen screen = Armory();

		Cell(screen, "o61").ArmoryBuyClick();
		Assert.Equal(TestGame.Text("moreIntel", 15), TestGame.AlertText());
		Assert.True(armory.IsArmoryUnlocked("o61"));

		ArmoryUpgradeCell knife = Cell(screen, "o59");
		knife.ArmoryUpgradeClick();
		knife.ArmoryUpgradeClick();
		Assert.Equal(TestGame.Text("moreBadgesType", 2).Replace("$", "knife"), TestGame.AlertText());
		Assert.Equal(2, armory.GetArmoryLevel("o59"));
		Assert.Equal(3, armory.GetBluePrintCount(BluePrintModel.BluePrintType.knife));

		ArmoryUpgradeCell pistol = Cell(screen, "o88");
		pistol.AmmoPACKPurchasePanelClick();
		Assert.Equal(TestGame.Text("moreIntel", pistol.ammoPackCost - 10), TestGame.AlertText());
		session.intel = 1000;
		pistol.AmmoPACKPurchasePanelClick();
		Assert.Equal(pistol.getArmoryLevelData().ammoMaxStorage, armory.GetArmoryAmmoCount("o88"));
		Assert.Equal(1000 - 12 * 5, session.intel);
	}

	// Job 71 rules: each round bought within the hour costs half as much again; an hour after the first the price is back to the level's.
	[Fact]
	public void AmmoPriceRisesWithinTheHourAndResetsAfter()
	{
		GameManager game = Map();
		ArmoryUpgradeScreen screen = Armory();
		ArmoryUpgradeCell pistol = Cell(screen, "o88");
		pistol.AmmoBuyClick();
		long intel = game.gameSessionHandler.intel;

		screen.AmmoBuyClick();
		screen.AmmoBuyClick();
		Assert.Equal(intel - 5 - 7, game.gameSessionHandler.intel);
		Assert.Equal(10, pistol.lastAmmoCost);

		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + GameConstants.AMMO_BUY_TIMEOUT + 200;
		screen.AmmpPanelCloseClick();
		pistol.gameObject.SetActive(false);
		pistol.gameObject.SetActive(true);
		Assert.Equal(5, pistol.lastAmmoCost);
	}

	static CurrencyStoreItem StoreItem(GameManager game, string code)
	{
		CurrencyStoreItem item = TestGame.Built<CurrencyStoreItem>("CurrencyStoreItem", MainCanvas.MainCanvasInstance.transform);
		item.Init(game.skDataHolder.storeInfo.Find(s => s.objectCode == code), game.GetComponent<IAPController>());
		return item;
	}

	// Job 82: the video offers name their reward: the offer alert free intel, the store's energy list its video card free energy.
	[Fact]
	public void VideoOffersNameTheirReward()
	{
		GameManager game = Map();
		game.ShowWatchVideoAlert();
		Assert.Equal("FREE INTEL", TestGame.AlertText("Title"));
		Func<CurrencyStoreScreen, string, CurrencyStoreItem> card = (screen, field) =>
			TestGame.Filled<CurrencyStoreItem>((GameObject)typeof(CurrencyStoreScreen).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen));
		CurrencyStoreItem video = null;
		CurrencyStoreScreen store = TestGame.Built<CurrencyStoreScreen>("OffersPanel", MainCanvas.MainCanvasInstance.transform, screen =>
		{
			video = card(screen, "videoItem");
			card(screen, "storeItem");
		});
		store.OfferContentSelected("Energy");
		Assert.True(video.gameObject.activeSelf);
		Assert.Equal("FREE ENERGY", video.transform.Find("typeTextPanel/typeText").GetComponent<Text>().text);
	}

	// Job 72: the currency store sells a shield for badges.
	[Fact]
	public void CurrencyStoreSellsAShieldForBadges()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		session.badges = 50;
		long now = ServerTimer.Instance.ServerTimeStamp;

		StoreItem(game, "o234").BuyButtonClick();

		Assert.Equal(10, session.badges);
		Assert.InRange(session.shieldEndTime, now + 8 * 3600, now + 8 * 3600 + 2);
	}

	// Job 72 rules: an item dearer than the badges held shows the shortfall and grants nothing.
	[Fact]
	public void CurrencyStoreRefusesAnItemThePlayerCannotAfford()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;

		StoreItem(game, "o235").BuyButtonClick();

		Assert.Equal(TestGame.Text("moreBadges", 90), TestGame.AlertText());
		Assert.Equal(10, session.badges);
		Assert.Equal(0, session.shieldEndTime);
	}

	static string Receipt(string token)
	{
		string json = System.Text.Json.JsonSerializer.Serialize(new { orderId = "GPA.0001", purchaseToken = token });
		string payload = System.Text.Json.JsonSerializer.Serialize(new { json = json, signature = "signature" });
		return System.Text.Json.JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "GPA.0001", Payload = payload });
	}

	static string ServerLog(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(log));
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	// Job 72: badges sold for money go to the store, whose purchase ends unpaid; even a paid receipt goes to the server for
	// validation, which refuses it, so the badges are not granted.
	[Fact]
	public void PaidReceiptRefusedByTheServerGrantsNothing()
	{
		GameManager game = Map();
		StoreItem(game, "o232").BuyButtonClick();
		TestGame.Frames(3);

		bool? paid = null;
		game.GetComponent<IAPController>().InAppPurchaseAction += (item, success) => paid = success;
		string log = ServerLog(() =>
		{
			Assert.True(PurchasingManager.CompletePurchase("com.example.stealth.badges80", Receipt("paid-token")));
			Assert.True(TestGame.Until(() => paid != null, 200));
		});

		Assert.False(paid.Value);
		Assert.Contains("/iap/gauthorize.json user=" + game.skApiHandler.Username + " -> 200 failure", log);
		Assert.DoesNotContain("/inapp-purchase.json", log);
		Assert.Equal(TestGame.Text("purchaseFailed"), TestGame.AlertText());
		Assert.Equal(10, game.gameSessionHandler.badges);
	}

	// Job 72: a briefcase bought in the store for badges opens at once: the base's main menu turns to the briefcases, and a
	// second later the gold briefcase opens, pays its intel, badges and blueprints and shows them.
	[Fact]
	public void StoreBriefcaseBoughtForBadgesOpensAtOnce()
	{
		GameManager game = Map(atBase: true);
		GameSessionHandler session = game.gameSessionHandler;
		Briefcases();
		MainMenuHandler mainMenu = MainMenu(MainCanvas.MainCanvasInstance.baseBuilderUiHandler);
		session.badges = 100;
		long intel = session.intel;

		StoreItem(game, "o240").BuyButtonClick();
		Assert.Equal(40, session.badges);
		Assert.True(TestGame.Until(() => RewardsAlert() != null, 200));
		TestGame.Frames(2);

		Assert.Equal(3, mainMenu.currentIndex);
		Assert.InRange(session.intel - intel, 800, 1599);
		Assert.InRange(session.badges - 40, 5, 9);
		Assert.Equal((session.intel - intel).ToString(), RewardsAlert().intelIconText.text);
		Assert.Equal((session.badges - 40).ToString(), RewardsAlert().badgeIconText.text);
		Assert.Equal("gold_box", RewardsAlert().briefCaseImage.sprite.name);
		ArmoryData armory = session.gameSession.armoryData;
		int blueprints = armory.GetBluePrintCount(BluePrintModel.BluePrintType.AR) + armory.GetBluePrintCount(BluePrintModel.BluePrintType.automaticGun)
			+ armory.GetBluePrintCount(BluePrintModel.BluePrintType.cufflinkMine);
		Assert.InRange(blueprints, 8, 20);
	}

	// Job 73: the starter pack shows its price and rewards; its purchase ends unpaid and grants nothing.
	[Fact]
	public void StarterPackPurchaseEndsUnpaidAndGrantsNothing()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		SpecialPack pack = TestGame.Built<SpecialPack>("SpecialPack", MainCanvas.MainCanvasInstance.transform);
		pack.panelType = PackType.StarterPack;
		TestGame.Frames(2);
		Assert.Equal("$1.99", pack.buyButtonText.text);
		Assert.Equal("50", pack.badgesReward.text);

		pack.BuySpecialPackAction();
		TestGame.Frames(3);

		Assert.Equal(TestGame.Text("purchaseFailed"), TestGame.AlertText());
		Assert.Equal(1000, session.intel);
		Assert.Equal(10, session.badges);
		Assert.Equal(0, session.energyFreeTime);
		Assert.DoesNotContain("o250", session.gameSession.purchasedPacks ?? string.Empty);
	}

	// Job 74 rules: energy refills while the game is closed, one unit per interval (600 s here) up to the level's 5 slots;
	// the time over a whole interval counts toward the next unit, and a full bar restarts the timer.
	[Theory]
	[InlineData(1, 1300, 3, 100)]
	[InlineData(4, 1300, 5, 0)]
	[InlineData(5, 1300, 5, 0)]
	[InlineData(2, 500, 2, 500)]
	public void EnergyRefillsWhileAwayOneUnitPerInterval(int energy, int away, int refilled, int sinceLastUnit)
	{
		GameManager game = TestGame.Launch();
		TestGame.Frames(2);
		game.gameSessionHandler.gameSession.currentEnergy = energy;
		game.gameSessionHandler.gameSession.energyStartTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - away;
		game.gameSessionHandler.SaveAndUploadSession();

		game = TestGame.Launch(newDevice: false);
		TestGame.Frames(2);

		EnergyController controller = game.gameSessionHandler.energyController;
		Assert.Equal(refilled, controller.currentEnergy);
		Assert.InRange(ServerTimer.Instance.ServerTimeStamp - game.gameSessionHandler.gameSession.energyStartTime, sinceLastUnit, sinceLastUnit + 3);
	}

	// Job 75: collecting the daily reward grants the day's reward once and records the claim.
	[Fact]
	public void DailyRewardCollectGrantsTheDaysRewardOnce()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		DailyRewardHandler panel = TestGame.Built<DailyRewardHandler>("DailyRewardHandler", MainCanvas.MainCanvasInstance.transform);
		GameObject row = (GameObject)typeof(DailyRewardHandler).GetField("dailyRewardItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
		TestGame.Filled<DailyRewardItem>(row);
		TestGame.Frames(2);
		Assert.Equal(7 + 1, row.transform.parent.childCount);

		panel.CollectButtonClick();
		panel.CollectButtonClick();

		Assert.Equal(1000 + 100, session.intel);
		Assert.Equal(1, session.gameSession.dailyReward.lastRewardDay);
		Assert.Equal(ServerTimer.Instance.ServerTimeStamp, session.gameSession.dailyReward.lastRewardTimeStamp);
	}

	// Job 75 rules: after its last day the 7-day track hands over to the 30-day one and back, each from day 0.
	[Theory]
	[InlineData("o148", 7, "o176", 0)]
	[InlineData("o176", 30, "o148", 0)]
	[InlineData("o148", 6, "o148", 6)]
	public void DailyRewardTrackRollsOverAfterItsLastDay(string track, int day, string nextTrack, int nextDay)
	{
		GameManager game = TestGame.Launch();
		game.gameSessionHandler.gameSession.dailyReward.objectCode = track;
		game.gameSessionHandler.gameSession.dailyReward.lastRewardDay = day;
		game.gameSessionHandler.SaveAndUploadSession();

		game = TestGame.Launch(newDevice: false);

		Assert.Equal(nextTrack, game.gameSessionHandler.gameSession.dailyReward.objectCode);
		Assert.Equal(nextDay, game.gameSessionHandler.gameSession.dailyReward.lastRewardDay);
	}

	static Button Slot(TimeBasedRewardItem item, int slot)
	{
		return (Button)typeof(TimeBasedRewardItem).GetField("collectButton" + slot, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
	}

	static string Label(Button button)
	{
		return button.transform.GetChild(0).GetComponent<Text>().text;
	}

	// Job 76: play-time rewards of the day open one by one as active play time passes each interval (300 s, 900 s, ...)
	// and are collected in order: intel 50, then a badge.
	[Fact]
	public void PlayTimeRewardsOpenByActiveTimeAndAreCollectedInOrder()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		session.gameSession.dailyReward.lastRewardDay = 1;
		session.gameSession.currentDayActiveTime = 600;
		TimeBasedRewardItem rewards = TestGame.Built<TimeBasedRewardItem>("TimeBasedRewardItem", MainCanvas.MainCanvasInstance.transform);
		rewards.lockImage.gameObject.SetActive(false);
		TestGame.Frames(25);
		Assert.Equal("COLLECT", Label(Slot(rewards, 1)));

		rewards.CollectButtonAction(0);
		TestGame.Frames(25);
		Assert.Equal("COLLECTED", Label(Slot(rewards, 1)));
		Assert.NotEqual("COLLECT", Label(Slot(rewards, 2)));
		session.gameSession.currentDayActiveTime = 900;
		TestGame.Frames(25);
		Assert.Equal("COLLECT", Label(Slot(rewards, 2)));
		rewards.CollectButtonAction(1);
		TestGame.Frames(25);

		Assert.Equal(1000 + 50, session.intel);
		Assert.Equal(10 + 1, session.badges);
		Assert.Equal(2, session.gameSession.currentDayCollectedIndex);
		Assert.False(Slot(rewards, 3).interactable);

		// A slot of armour gives armour blueprints.
		TimeRewardSlotModal armour = game.skDataHolder.timeBasedRewards[0].rewardsInfo[0].reward3;
		armour.rewardType = TimeBaseRewardModal.TimelyRewardType.Armor;
		session.gameSession.currentDayActiveTime = 100000;
		TestGame.Frames(25);
		rewards.CollectButtonAction(2);
		Assert.Equal(armour.rewardValue, session.gameSession.armoryData.allBluePrints.Find(p => p.type == BluePrintModel.BluePrintType.armor)?.count);
	}

	// Job 77: the free spin starts a new reward day and grants the reward the wheel lands on; the 2x bonus spin
	// is sold for money, and that purchase ends unpaid.
	[Fact]
	public void SpinWheelGrantsTheLandedRewardAndSellsTheBonusSpinUnpaid()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		session.gameSession.currentDayActiveTime = 4000;
		spinWheel wheel = TestGame.Built<spinWheel>("spinWheel", MainCanvas.MainCanvasInstance.transform);
		wheel.spinButtonText.transform.parent.gameObject.AddComponent<Button>();
		foreach (Image glow in wheel.rewardHighlightImages)
			glow.GetComponent<Animator>().enabled = false;
		TestGame.Frames(2);

		wheel.startRotate();
		Assert.Equal(1, session.gameSession.dailyReward.lastRewardDay);
		Assert.Equal(0, session.gameSession.currentDayActiveTime);
		Assert.True(TestGame.Until(() => wheel.dismissButton.gameObject.activeSelf, 200));

		int landed = Array.FindIndex(wheel.rewardHighlightImages, glow => glow.GetComponent<Animator>().enabled);
		SpinWheelRewardItemInfoModal reward = game.skDataHolder.spinWheelRewardsInfo.rewardsInfo[landed];
		bool intel = reward.rewardType == SpinWheelRewardItemInfoModal.SpinWheelRewardType.Intel;
		Assert.Equal(1000 + (intel ? reward.rewardValue : 0), session.intel);
		Assert.Equal(10 + (intel ? 0 : reward.rewardValue), session.badges);

		wheel.startRotate();
		Assert.True(TestGame.Until(() => TestGame.AlertText() == TestGame.Text("purchaseFailed"), 20));
		Assert.Equal(1, session.gameSession.dailyReward.lastRewardDay);
	}

	// The base builder's briefcase menu with its three slots (the base builder UI itself and its HUD are held, not started),
	// and what opening a briefcase shows: the briefcase, the intel flying to the HUD, the rewards alert.
	static BriefCaseUIHandler Briefcases()
	{
		GameObject baseUi = new GameObject("BaseBuilderUI");
		baseUi.SetActive(false);
		BaseBuilderUIHandler handler = TestGame.Filled<BaseBuilderUIHandler>(baseUi);
		handler.tutorialController = baseUi.AddComponent<BaseBuilderTutorialController>();
		BriefCaseUIHandler menu = TestGame.Built<BriefCaseUIHandler>("BriefCaseUIHandler", MainCanvas.MainCanvasInstance.transform);
		menu.breifcaseSlots = new List<BriefCase>();
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = new GameObject("Slot" + i);
			slot.transform.SetParent(menu.transform, false);
			menu.breifcaseSlots.Add(TestGame.Filled<BriefCase>(slot));
		}
		handler.breifCaseMenu = menu;
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler = handler;
		MainCanvas.MainCanvasInstance.hudView = TestGame.Filled<HudView>(handler.hudView).gameObject;
		for (int i = 1; i <= 5; i++)
			PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/UI/Briefcases/BriefCase0" + i);
		GameObject frame = new GameObject("Frame");
		frame.transform.SetParent(PlayerLoopHost.NewPrefab("Prefabs/Effects/Intel_Collection").transform, false);
		new GameObject("Icon", typeof(Image)).transform.SetParent(frame.transform, false);
		TestGame.Filled<BriefCaseRewardAlert>(PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/UI/Panels/BreifcaseRewardsAlert"));
		return menu;
	}

	static BriefCaseRewardAlert RewardsAlert()
	{
		return MainCanvas.MainCanvasInstance.GetComponentInChildren<BriefCaseRewardAlert>();
	}

	// The base's main menu: its entries in a scrolling row; the fourth holds the briefcases, the fifth the store.
	static MainMenuHandler MainMenu(BaseBuilderUIHandler handler)
	{
		MainMenuHandler menu = TestGame.Filled<MainMenuHandler>(handler.mainMenu);
		menu.scrollMenu = new GameObject("ScrollMenu", typeof(RectTransform));
		menu.scrollMenu.transform.SetParent(menu.transform, false);
		menu.menuItems = new List<ScrollMenuItem>();
		for (int i = 0; i < 7; i++)
		{
			GameObject item = new GameObject("Item" + i);
			item.transform.SetParent(menu.scrollMenu.transform, false);
			menu.menuItems.Add(item.AddComponent<ScrollMenuItem>());
			menu.menuItems[i].index = i;
		}
		menu.baseItem = menu.menuItems[0];
		menu.storeItem = menu.menuItems[4];
		menu.menuItemName.gameObject.AddComponent<Animator>();
		return menu;
	}

	static void MoveServerClock(int seconds)
	{
		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + seconds;
		TestGame.Frames(25);
	}

	// Job 78: a briefcase won in a mission is unlocked, opens when its unlock time has passed on the server clock,
	// and its collection rolls its blueprints into the armory; after its opening animation it pays its intel and badges,
	// shows them in the rewards alert and frees its slot.
	[Fact]
	public void BriefcaseUnlocksOverTimeAndIsCollected()
	{
		GameManager game = Map();
		BriefCaseUIHandler menu = Briefcases();
		BriefCaseModal won = game.briefCaseController.GetRewardBriefCase();
		menu.UpdateUI();
		BriefCase slot = menu.breifcaseSlots[0];
		BriefCaseModal briefcase = slot.modal;
		Assert.Equal(won.type, briefcase.type);

		slot.breifCaseTapped();
		TestGame.Press("RightButton");
		Assert.Equal(1, briefcase.isUnlocked);
		MoveServerClock(briefcase.unlockTime - 3);
		Assert.Equal(0, briefcase.isOpen);
		MoveServerClock(3);
		Assert.Equal(1, briefcase.isOpen);
		Assert.Equal("COLLECT", slot.timerLabel.text);

		GameSessionHandler session = game.gameSessionHandler;
		long intel = session.intel;
		int badges = session.badges;
		slot.breifCaseTapped();

		int draws = int.Parse(briefcase.rewardsModal[0].bluePrintsRange);
		Assert.InRange(session.gameSession.armoryData.GetBluePrintCount(BluePrintModel.BluePrintType.pistol), draws, 100);
		Assert.True(TestGame.Until(() => RewardsAlert() != null, 200));
		TestGame.Frames(2);
		Assert.True(session.intel > intel);
		Assert.Equal((session.intel - intel).ToString(), RewardsAlert().intelIconText.text);
		Assert.Equal((session.badges - badges).ToString(), RewardsAlert().badgeIconText.text);
		Assert.Equal(session.intel.ToString(), MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.text);
		Assert.Null(slot.modal);
		Assert.Empty(game.briefCaseController.briefCaseSlots);
	}

	// Job 78 rules: one briefcase unlocks at a time; skipping the wait costs badges by the time left, and without them
	// the briefcase stays shut.
	[Fact]
	public void BriefcaseUnlocksOneAtATimeAndItsSpeedUpCostsBadges()
	{
		GameManager game = Map();
		GameSessionHandler session = game.gameSessionHandler;
		BriefCaseUIHandler menu = Briefcases();
		game.briefCaseController.GetRewardBriefCase();
		game.briefCaseController.GetRewardBriefCase();
		menu.UpdateUI();
		BriefCase first = menu.breifcaseSlots[0];
		BriefCase second = menu.breifcaseSlots[1];
		first.breifCaseTapped();
		TestGame.Press("RightButton");

		second.breifCaseTapped();
		Assert.Equal("Finish the current unlock before unlocking new briefcase", TestGame.AlertText());
		Assert.Equal(0, second.modal.isUnlocked);

		MoveServerClock(60);
		int cost = first.modal.speedUpBadges;
		Assert.Equal(Utility.GetSpeedUpCostForRemainingTime(first.modal.unlockTime - first.modal.currentTime), cost);
		Assert.True(cost > session.badges);
		first.breifCaseTapped();
		Assert.Equal(" Do You want to collect now for " + cost + " Badges", TestGame.AlertText());
		TestGame.Press("RightButton");
		Assert.Equal("You do not have enough badges.", TestGame.AlertText());
		Assert.Equal(10, session.badges);
		Assert.Equal(0, session.gameSession.armoryData.GetBluePrintCount(BluePrintModel.BluePrintType.pistol));

		session.badges = cost + 5;
		first.breifCaseTapped();
		TestGame.Press("RightButton");
		Assert.Equal(5, session.badges);
		Assert.True(session.gameSession.armoryData.GetBluePrintCount(BluePrintModel.BluePrintType.pistol) > 0);
	}

	// Job 78 rules: after a restart a briefcase whose unlock time passed meanwhile is open; one still counting shows the time gone.
	[Fact]
	public void BriefcaseTimersCarryOverARestart()
	{
		GameManager game = TestGame.Launch();
		game.briefCaseController.GetRewardBriefCase();
		game.briefCaseController.GetRewardBriefCase();
		List<BriefCaseModal> slots = game.briefCaseController.briefCaseSlots;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		slots[0].isUnlocked = 1;
		slots[0].openTimeStamp = now - slots[0].unlockTime - 10;
		slots[1].isUnlocked = 1;
		slots[1].openTimeStamp = now - 100;
		game.gameSessionHandler.SaveAndUploadSession();

		game = TestGame.Launch(newDevice: false);

		slots = game.briefCaseController.briefCaseSlots;
		Assert.Equal(2, slots.Count);
		Assert.Equal(1, slots[0].isOpen);
		Assert.Equal(0, slots[1].isOpen);
		Assert.InRange(slots[1].currentTime, 100, 103);
	}
}
