/*
 * Runs the out-of-energy panel. On Start it fires an Out_Of_Energy analytics event with the
 * player's level, campaign level, honor points and badges, subscribes to the IAP controller,
 * builds a StoreModel from the fullEnergyObjectId and fullEnergyProductId values, and fills in the
 * cost and reward labels. updateNextEnergyTime shows the countdown to the next energy and
 * registers itself again every second through the time manager while time remains. EnergyAction
 * handles the three offers: badges buy a refill directly, the unlimited offer starts a purchase
 * whose result is handled in OnInappPurchase, and the video offer shows an ad. The panel destroys
 * itself after every action except a started purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EnergyPanel : MonoBehaviour {

    public Text energytime;
    public Text fullEnergyCost;
    public Text unlimitedEnergyTime;
    public Text unlimitedEnergyCost;
    public Text videoEnergyReward;
    private IAPController iapController;
    private StoreModel storeData;

    void Start () {

        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);

        eventParameters.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);

        eventParameters.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);

        eventParameters.Add("badgeCount", string.Empty + GameManager.Instance.gameSessionHandler.badges);

        AnalyticsManager.FireAnalyticsEvent("Out_Of_Energy", eventParameters);


        iapController = GameManager.Instance.GetComponent<IAPController>();
        // Subscribed here and removed in OnDestroy.
        iapController.InAppPurchaseAction += OnInappPurchase;

        storeData = new StoreModel();
        storeData.objectCode = GameManager.Instance.skDataHolder.masterValues.fullEnergyObjectId;
        storeData.productIdentifier = GameManager.Instance.skDataHolder.masterValues.fullEnergyProductId;

        fullEnergyCost.text = GameManager.Instance.skDataHolder.masterValues.fullEnergyCost.ToString();

        // unlimitedTime is in seconds, so dividing by 3600 gives whole hours; for example, 7200
        // shows 2 followed by the localized hours word.
        int minutes = (GameManager.Instance.skDataHolder.masterValues.unlimitedTime / 60)/ 60;

        unlimitedEnergyTime.text = minutes.ToString()+" "+LocalizationManager.Instance.GetText("hours").ToUpper();
        unlimitedEnergyCost.text = GameManager.Instance.skDataHolder.masterValues.unlimitedCost;

        videoEnergyReward.text = "+" + GameManager.Instance.skDataHolder.masterValues.videoEnergyReward;
        
        updateNextEnergyTime();

    }

    void updateNextEnergyTime()
	{
        int nextEnergyTime = GameManager.Instance.gameSessionHandler.energyController.nextEnergyTime;

        // A positive value means energy is still regenerating; otherwise the label shows the
        // localized full text and no timer is scheduled, which ends the refresh loop.
        if(nextEnergyTime > 0)
        {
			// Splits the seconds into days, hours, minutes and seconds; for example, 3725 gives 0,
			// 1, 2 and 5, shown as 01:02:05, since days are not displayed.
			int days = nextEnergyTime / (1 * 24  * 60 * 60);
			nextEnergyTime -= days * (1 * 24 * 60 * 60);

			int hours = nextEnergyTime / (60 * 60);
            nextEnergyTime -= hours * (60 * 60);
            int minutes = nextEnergyTime / 60;
            nextEnergyTime -= minutes * 60;
            int seconds = nextEnergyTime;


			// Clamping keeps every part from being shown below zero.
			if(days < 0){
				days = 0;
			}

            if (hours < 0)
            {
                hours = 0;
            }

            if (minutes < 0)
            {
                minutes = 0;
            }

            if (seconds < 0)
            {
                seconds = 0;
            }


			string day = days.ToString();
			if (days <= 9)
				day = "0" + days.ToString();

			day = days.ToString();

            string hour = hours.ToString();
            if (hours <= 9)
                hour = "0" + hours.ToString();

            string minute = minutes.ToString();
            if (minutes <= 9)
                minute = "0" + minutes.ToString();

            string second = seconds.ToString();
            if (seconds <= 9)
                second = "0" + seconds.ToString();

            if(energytime != null)
                energytime.text = hour + ":" + minute + ":" + second;
            
            // Schedules this method again after one second, so the label ticks down.
            GameManager.Instance.timeManager.AddTimer(1, updateNextEnergyTime);
        }
        else
        {
            if(energytime != null)
                energytime.text = LocalizationManager.Instance.GetText("full").ToUpper();
        }


        if(nextEnergyTime == GameManager.Instance.gameSessionHandler.energyController.energyGenTime)
        {

            energytime.text = LocalizationManager.Instance.GetText("full").ToUpper();
        }
    }

	public void EnergyAction(int buttonIndex)
    {
		if (buttonIndex == 1) {

            // When badges are short, the shortfall replaces # in the localized message (a cost of
            // 50 with 30 badges gives 20); PurchaseAlertDismissed is subscribed before the panel
            // is destroyed and unsubscribes itself when the alert closes.
            if (GameManager.Instance.gameSessionHandler.badges < GameManager.Instance.skDataHolder.masterValues.fullEnergyCost)
            {
                int reqBadge = GameManager.Instance.skDataHolder.masterValues.fullEnergyCost - GameManager.Instance.gameSessionHandler.badges;
                string message = LocalizationManager.Instance.GetText("getMissingbadges").ToUpper();
                message = message.Replace("#",reqBadge.ToString());
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),
                                                                                       message,
                                                                                       LocalizationManager.Instance.GetText("cancel").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("get").ToUpper(),AlertType.NormalOkCancelAlert);

                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;
                Destroy(gameObject);
                return;
            }


            
            // Tops up to full by adding the empty slots as purchased energy, for example 10 slots
            // with 1 available adds 9, then passes the negative full-energy cost as the third
            // UpdateScore value.
            int currentEnergy = GameManager.Instance.gameSessionHandler.GetAvailableEnergy();

            	int totalEnergy = GameManager.Instance.gameSessionHandler.GetTotalEnergySlots();                    //total energy
            	int purchasedEnergy = totalEnergy - currentEnergy;                                                  //10 -1 will be 9 slots caluculation
            	GameManager.Instance.gameSessionHandler.AddPurchasedEnergy(purchasedEnergy);
            	GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, -GameManager.Instance.skDataHolder.masterValues.fullEnergyCost);


        }
        else if (buttonIndex == 2)      //unlimited button
        {
            // Shows a message-only alert while the store responds; the method returns before
            // Destroy so OnInappPurchase can remove the alert and handle the result.
            ShowProgressView(LocalizationManager.Instance.GetText("connecting").ToUpper() +"...");
            iapController.BuyProductID(storeData);
            return;

        }else if(buttonIndex == 3)      //watch a video for energy
        {
            GameManager.Instance.ShowVideoAd(false);
        }

        Destroy(gameObject);

    }

    private void PurchaseAlertDismissed(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PurchaseAlertDismissed;
        // status true opens the offers screen on its badge content.
        if (status)
        {
            
            GameObject store = GameManager.Instance.uiManager.CreateScreen("OffersPanel", true);

            store.GetComponent<CurrencyStoreScreen>().OfferContentSelected("Badge");
        }
    }

    void OnInappPurchase(StoreModel data, bool isPurchased)
    {
        // Every purchase result arrives through the same event, so only results whose object code
        // matches this panel's StoreModel are handled here.
        if (data != null && string.Equals(data.objectCode, storeData.objectCode))
        {
            RemoveProgressView();
            if (isPurchased)
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),LocalizationManager.Instance.GetText("purchaseSuccessful").ToUpper(),
                                                           null, null, AlertType.NormalOkAlert);

                //Set all the energy as purchased energy and thank you message
             
                int currentEnergy = GameManager.Instance.gameSessionHandler.GetAvailableEnergy();

            	// Fills all empty slots as purchased energy, then sets the energy-free end time to
            	// the server timestamp plus unlimitedTime seconds.
            	int totalEnergy = GameManager.Instance.gameSessionHandler.GetTotalEnergySlots();                    //total energy
            	int purchasedEnergy = totalEnergy - currentEnergy;                                                  //10 -1 will be 9 slots caluculation
            	GameManager.Instance.gameSessionHandler.AddPurchasedEnergy(purchasedEnergy);


                long currentTime = ServerTimer.Instance.ServerTimeStamp;
                long energyFreeTime = currentTime + GameManager.Instance.skDataHolder.masterValues.unlimitedTime;
                GameManager.Instance.gameSessionHandler.AddEnergyFreeTime(energyFreeTime);

                Destroy(gameObject);

            }
            else
            {

                // On failure the panel stays open, so the player can choose again.
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), LocalizationManager.Instance.GetText("purchaseFailed").ToUpper(),
                                                           null, null, AlertType.NormalOkAlert);
            }
        }
    }

    void OnDestroy()
    {
        // The controller is null if Start never ran; unsubscribing stops purchase results from
        // reaching the destroyed panel.
        if (iapController != null)
        {
            iapController.InAppPurchaseAction -= OnInappPurchase;
        }
    }

    void ShowProgressView(string message)
    {
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),message, null,null, AlertType.OnlyMessageAlert);
    }

    /// <summary>
    /// Removes the progress view.
    /// </summary>
    void RemoveProgressView()
    {
		GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert();
    }

}
