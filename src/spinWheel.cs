/*
 * Runs a spin wheel panel with one free spin and a paid bonus spin. startRotate records the daily
 * reward, draws one of eight stop angles into randomFinalAngle and sets _isStarted. Update then
 * eases the inner and outer wheels over four seconds. When the spin ends, AddRewardsAndUpdateUi
 * maps randomFinalAngle to a configured reward and a glow image, grants the reward, fires
 * analytics and offers the bonus spin. With isFreeSpin false, the next tap goes to
 * PurchaseBonusSpin instead. A successful purchase event sets isFreeSpin and doubleRewards, so the
 * next spin shows and pays rewards times the configured multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class spinWheel : MonoBehaviour
{
    public GameObject spinWheelAsset;
    public GameObject outerWheel;

    /// <summary>
    /// _isStarted gates Update. _startAngle is the resting angle carried from one spin into the
    /// next. _currentLerpRotationTime is the elapsed time of the current spin.
    /// </summary>
    private bool _isStarted;
    private float[] _sectorsAngles;
    private float _finalAngle;
    private float _startAngle;
    private float _currentLerpRotationTime;

    public Text spinButtonText;
    /// <summary>
    /// True on Start and after a successful purchase, and false once a spin begins. It decides
    /// whether startRotate spins or buys.
    /// </summary>
    bool isFreeSpin = false;
    bool doubleRewards = false;
    IAPController iapController;

    public Text[] allRewardTexts;
    public Image[] allRewardIcons;
    public Image[] rewardHighlightImages;
    public Transform collectionPoint;
    public Button dismissButton;

    float randomFinalAngle;
    /// <summary>
    /// Hold the amounts from the latest spin, which are passed to the collect animation and to
    /// analytics.
    /// </summary>
    long purchasedIntel=0;
    int purchasedBadges=0;

    void Start()
    {
        isFreeSpin = true;
        doubleRewards = false;
        iapController = GameManager.Instance.GetComponent<IAPController>();
        iapController.InAppPurchaseAction += OnInappPurchase;
        SetUIforSpin(doubleRewards);
        dismissButton.gameObject.SetActive(false);
    }

    public void startRotate()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        if (!isFreeSpin)
        {
            PurchaseBonusSpin();
        }
        else
        {
            // Marks today's reward as taken using the server timestamp. This runs for every spin
            // started here, including the one unlocked by a purchase.
            GameManager.Instance.gameSessionHandler.gameSession.currentDayActiveTime = 0;
            GameManager.Instance.gameSessionHandler.gameSession.currentDayCollectedIndex = 0;
            GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp = ServerTimer.Instance.ServerTimeStamp;
            GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay++;
            // The spin button stays disabled until Update finishes the spin.
            spinButtonText.transform.parent.GetComponent<Button>().interactable = false;
            dismissButton.gameObject.SetActive(false);

            isFreeSpin = false;
            _currentLerpRotationTime = 0.0f;

            // The eight stop angles. A position in this array, not the angle itself, is what
            // GetRewardForAngle and GetGlowIndexForAngle map to reward and glow slots.
            _sectorsAngles = new float[] { 15, -30, 75, 120, 175, 225, 255, 300 };
            // Number of full turns added before the stop angle.
            int n = 7;
            
            // The int overload of Random.Range excludes its maximum, so the index is 0 to 7.
            randomFinalAngle = _sectorsAngles[Random.Range(0, _sectorsAngles.Length)];

            Debug.Log("Angle is " + randomFinalAngle);
            // For a stop angle of 75 this gives -(7*360+75) = -2595, seven full turns in the
            // negative z direction before stopping.
            _finalAngle = -(n * 360 + randomFinalAngle);

            _isStarted = true;
        }
    }

    /// <summary>
    /// Fills each reward slot i from the i-th configured reward. That assumes at least as many
    /// texts and icons as configured rewards. With doubling, a value of 50 and a multiplier of 2
    /// show "100". Intel and Badges get glow sprites, and any other type gets a null sprite.
    /// </summary>
    void SetUIforSpin(bool isDoublebonus)
    {
        SpinWheelRewardInfoModal configuredRewards = GameManager.Instance.skDataHolder.spinWheelRewardsInfo;
        int count = configuredRewards.rewardsInfo.Count;
        List<SpinWheelRewardItemInfoModal> rewardInfo = configuredRewards.rewardsInfo;

        for (int i = 0; i < count; i++)
        {
            Text mytext = allRewardTexts[i];
            mytext.text = rewardInfo[i].rewardValue.ToString();

            if (isDoublebonus)
            {
                float val = configuredRewards.rewardMultiplier * rewardInfo[i].rewardValue;
                mytext.text = val.ToString();
            }

			SpinWheelRewardItemInfoModal.SpinWheelRewardType type = rewardInfo[i].rewardType;
			Sprite sp = null;
			if (type == SpinWheelRewardItemInfoModal.SpinWheelRewardType.Intel) {
				sp = Resources.Load<Sprite>("Sprites/Spin Wheel assets/Intel_glow");
			}else if (type == SpinWheelRewardItemInfoModal.SpinWheelRewardType.Badges) {
				sp = Resources.Load<Sprite>("Sprites/Spin Wheel assets/badges_glow");
			}
			Image currentImg = allRewardIcons[i];
			currentImg.sprite = sp;
		}
    }

    void Update()
    {
        if (!_isStarted)
            return;

        float duration = 4f;

        _currentLerpRotationTime += Time.deltaTime;

        // Once the time runs out, clamping it to the full duration makes t equal 1 below, so this
        // frame lands exactly on _finalAngle.
        if (_currentLerpRotationTime > duration || spinWheelAsset.transform.eulerAngles.z == _finalAngle)
        {
            _currentLerpRotationTime = duration;
            _isStarted = false;

            // C# % keeps the sign, so -2595 % 360 is -75. The next spin starts from that
            // equivalent orientation instead of an ever-growing angle.
            _startAngle = _finalAngle % 360;
            Debug.Log("randomFinalAngle " + randomFinalAngle);
            spinButtonText.transform.parent.GetComponent<Button>().interactable = true;
            dismissButton.gameObject.SetActive(true);
            // Runs once per spin, because _isStarted is cleared just above.
            AddRewardsAndUpdateUi();
        }

        float t = _currentLerpRotationTime / duration;
        // Smootherstep, 6t^5-15t^4+10t^3, eases the spin in and out. At t=0.5 it still gives 0.5.
        t = t * t * t * (t * (6f * t - 15f) + 10f);

        float angle = Mathf.Lerp(_startAngle, _finalAngle, t);
        spinWheelAsset.transform.eulerAngles = new Vector3(0, 0, angle);

        // The outer ring lerps toward the positive angle, for example toward 2595 instead of
        // -2595, so it turns against the inner wheel.
        float outerWheelAngle = Mathf.Lerp(_startAngle, -_finalAngle, t);
        outerWheel.transform.eulerAngles = new Vector3(0, 0, outerWheelAngle);
    }

    /// <summary>
    /// Sends the player level as a string with the close event, then plays the tap sound and
    /// navigates back.
    /// </summary>
    public void DismissPanel () {
		Dictionary<string, object> playerProperties = new Dictionary<string, object>();
		playerProperties.Add("playerLevel", string.Empty+ GameManager.Instance.gameSessionHandler.level);
		AnalyticsManager.FireAnalyticsEvent("spin_wheel_closed", playerProperties);
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		GameManager.Instance.uiManager.BackClick();
    }

    void ShowProgressView(string message) {
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), message, null, null, AlertType.OnlyMessageAlert, null);
    }
    
    void RemoveProgressView() {
        GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert(false);
    }

    /// <summary>
    /// On success the wheel is re-armed for a doubled spin. Disabling the previous winner's glow
    /// Animator and calling Rebind returns it to its default pose.
    /// </summary>
    private void OnInappPurchase (StoreModel data, bool isPurchased) {
        if (data != null) {
            RemoveProgressView ();
            if (isPurchased) {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),LocalizationManager.Instance.GetText("purchaseSuccessfull").ToUpper(), null, null, AlertType.NormalOkAlert, null);
                isFreeSpin = true;
                doubleRewards = true;
                spinButtonText.text = "SPIN NOW";
                SetUIforSpin(doubleRewards);
                Image img =GetGlowIndexForAngle(randomFinalAngle);
                img.gameObject.GetComponent<Animator>().enabled = false;
                img.gameObject.GetComponent<Animator>().Rebind();
            }else {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),LocalizationManager.Instance.GetText("purchaseFailed").ToUpper(), null, null, AlertType.NormalOkAlert, null);
            }
        }
    }

    void PurchaseBonusSpin()
    {
		// The bonus spin product is the second entry of purchasePacks. Its identifiers are copied
		// into a BonusSpin StoreModel for the controller.
		PurchasePacks spinPack = GameManager.Instance.skDataHolder.purchasePacks[1];
		StoreModel model = new StoreModel();
		model.storeType = StoreModel.StoreType.BonusSpin;
		model.productIdentifier = spinPack.productIdentifier;
		model.objectName = spinPack.objectName;
		model.objectCode = spinPack.objectCode;
		ShowProgressView(LocalizationManager.Instance.GetText("connecting").ToUpper() + "...");
        iapController.BuyProductID(model);
    }

    void OnDestroy () {
		if (iapController != null) {
			iapController.InAppPurchaseAction -= OnInappPurchase;
		}
	}

    /// <summary>
    /// Looks up the reward for randomFinalAngle. Intel rewards go to purchasedIntel, and every
    /// other type is paid as badges.
    /// </summary>
    private void AddRewardsAndUpdateUi ()
    {
        SpinWheelRewardItemInfoModal rewardInfo = GetRewardForAngle(randomFinalAngle);

        SpinWheelRewardItemInfoModal.SpinWheelRewardType type = rewardInfo.rewardType;
        SpinWheelRewardInfoModal configuredRewards = GameManager.Instance.skDataHolder.spinWheelRewardsInfo;

        int reward = 0;
        int badgeReward = 0;

        if (type == SpinWheelRewardItemInfoModal.SpinWheelRewardType.Intel)
        {
            reward = rewardInfo.rewardValue;
            purchasedIntel = reward;
            if (doubleRewards == true)
            {
                // The cast applies to the multiplier before multiplying, so it is truncated first.
                // A multiplier of 2 and a reward of 50 give 100, and 2.5 would also give 100.
                purchasedIntel = (int)configuredRewards.rewardMultiplier * reward;
            }
            MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel", purchasedIntel, purchasedBadges, collectionPoint.position);
        }
        else
        {
            badgeReward = rewardInfo.rewardValue;
            purchasedBadges = badgeReward;
            if (doubleRewards == true)
            {
                purchasedBadges = (int)configuredRewards.rewardMultiplier * purchasedBadges;
            }
            MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Badge", purchasedIntel, purchasedBadges, collectionPoint.position); 
        }

		// Whether the spin counts as paid is judged by doubleRewards alone.
		string eventName = "spinWheel_free";
		if (doubleRewards == true) {
			eventName = "spinWheel_paid";
		}

		Dictionary<string, object> playerProperties = new Dictionary<string, object>();
		playerProperties.Add("playerLevel", string.Empty+ GameManager.Instance.gameSessionHandler.level);
		playerProperties.Add("rewardType", string.Empty+ type.ToString());
		playerProperties.Add("intelReward", string.Empty+purchasedIntel.ToString());
		playerProperties.Add("badgesReward", string.Empty+purchasedBadges.ToString());
		AnalyticsManager.FireAnalyticsEvent(eventName, playerProperties);

        // Every finished spin turns the button into the paid bonus offer. The next tap goes to
        // PurchaseBonusSpin because isFreeSpin is already false.
        spinButtonText.text = "2X REWARDS FOR $0.99";
        Image img = GetGlowIndexForAngle(randomFinalAngle);
        // Rebind before enabling restarts the glow animation from its first frame on the winning
        // sector.
        img.gameObject.GetComponent<Animator>().Rebind();
        img.gameObject.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Blinks the image four times with 0.2-second on and off phases, 1.6 seconds in all, and ends
    /// with it hidden.
    /// </summary>
    IEnumerator AnimateImage (Image img) {
        img.gameObject.SetActive (true);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (false);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (true);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (false);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (true);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (false);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (true);
        yield return new WaitForSeconds(0.2f);
        img.gameObject.SetActive (false);
        yield return new WaitForSeconds(0.2f);
    }

	/// <summary>
	/// IndexOf needs an exact float match. That works because randomFinalAngle is taken from
	/// _sectorsAngles itself. Indices 0 and 1 map straight across, while 2 to 7 map in reverse to
	/// rewards 7 to 2. For example 120 is index 3, giving rewards[6]. An angle not in the array,
	/// such as the initial 0, leaves the result null.
	/// </summary>
	SpinWheelRewardItemInfoModal GetRewardForAngle (float angle) {
		SpinWheelRewardItemInfoModal rewardInfo = null;
		SpinWheelRewardInfoModal configuredRewards = GameManager.Instance.skDataHolder.spinWheelRewardsInfo;
		int count = configuredRewards.rewardsInfo.Count;
		List<SpinWheelRewardItemInfoModal> rewards = configuredRewards.rewardsInfo;
		int index = System.Array.IndexOf(_sectorsAngles, angle);

		switch (index) {
			case 0:
				rewardInfo = rewards[0];
				break;
			case 1:
				rewardInfo = rewards[1];
				break;
			case 2:
				rewardInfo = rewards[7];
				break;
			case 3:
				rewardInfo = rewards[6];
				break;
			case 4:
				rewardInfo = rewards[5];
				break;
			case 5:
				rewardInfo = rewards[4];
				break;
			case 6:
				rewardInfo = rewards[3];
				break;
			case 7:
				rewardInfo = rewards[2];
				break;
		}

		return rewardInfo;
	}

    /// <summary>
    /// Uses the same index mapping as GetRewardForAngle, so the glowing slot always matches the
    /// reward paid.
    /// </summary>
    Image GetGlowIndexForAngle (float angle) {
        Image img = null;
        int index = System.Array.IndexOf(_sectorsAngles, angle);

        switch (index) {
            case 0:
            img = rewardHighlightImages[0];
            break;
            case 1:
            img = rewardHighlightImages[1];
            break;
            case 2:
            img = rewardHighlightImages[7];
            break;
            case 3:
            img = rewardHighlightImages[6];
            break;
            case 4:
            img = rewardHighlightImages[5];
            break;
            case 5:
            img = rewardHighlightImages[4];
            break;
            case 6:
            img = rewardHighlightImages[3];
            break;
            case 7:
            img = rewardHighlightImages[2];
            break;
        }
        return img;
    }
}
