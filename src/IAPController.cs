/*
 * Runs in-app purchases through Unity IAP and confirms each one with the game server before
 * reporting the outcome. InitializePurchasing registers the products. Once OnInitialized stores
 * the controller and extensions, BuyProductID or BuySubscriptionWithID records the pack in
 * currentInappDetails and starts a store purchase. ProcessPurchase passes the receipt to a
 * coroutine that extracts the purchase token, and ValidateIapReceiptWithSkServer sends that token
 * in a GET query while a timeout coroutine runs alongside. Outcomes reach listeners through
 * InAppPurchaseAction with whatever pack currentInappDetails holds at that moment, so a second
 * purchase started before the first finishes replaces it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using MiniJSON;

public class IAPController : MonoBehaviour, IStoreListener
{
	// An interface to the store.
    private static IStoreController m_StoreController;          
	// Store-specific purchasing extensions. Used for Apple restore.
    private static IExtensionProvider m_StoreExtensionProvider;
	/// <summary>
	/// Receives the pack plus true after the server confirms a purchase, or false on any reported
	/// failure; when no listener is attached, InAppSuccess grants the item through the session
	/// handler instead.
	/// </summary>
	public UnityAction<StoreModel, bool> InAppPurchaseAction;
	/// <summary>
	/// Kept so processServerRequest can stop the timeout once a server reply arrives.
	/// </summary>
	private Coroutine timeOutCoroutine; 
	/// Details of the purchase in progress.
    StoreModel currentInappDetails;

	/// <summary>
	/// Token handed to ValidateIapReceiptWithSkServer, kept so that processServerRequest can save
	/// it as the subscription receipt after the server confirms.
	/// </summary>
	string purchaseReceipt;

	public void InitializePurchasing(string[] productIdentifiers)
	{
		// Only a finished initialization short-circuits here; a second call made while the first
		// is still pending builds and initializes again.
		if (IsInitialized())
		{
			return;
		}
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(Constants.GOOGLE_PLAYSTORE_PUBLIC_KEY);  

		
		for (int i = 0; i < productIdentifiers.Length; i++) {
			// Every passed identifier is registered as consumable; subscription ids come from the
			// data holder's subscriptionPacks, not from the argument.
			builder.AddProduct (productIdentifiers [i], ProductType.Consumable);
		}
		var subInApps = GameManager.Instance.skDataHolder.subscriptionPacks;
		var subIdentifiers=new string[subInApps.Count];
		for (int i = 0; i < subInApps.Count; i++) {
			subIdentifiers[i]=subInApps[i].productIdentifier;
		}

		for (int i = 0; i < subIdentifiers.Length; i++) {		
			builder.AddProduct (subIdentifiers [i], ProductType.Subscription);
		}
							
		// Asynchronous: the result arrives later in OnInitialized or OnInitializeFailed through
		// the IStoreListener interface.
		UnityPurchasing.Initialize (this, builder);
		
	}


	private bool IsInitialized()
    {
		// Both fields are set together in OnInitialized, so this is true only after a successful
		// initialization.
		return (m_StoreController != null && m_StoreExtensionProvider != null);
    }

	public void BuyProductID(StoreModel productDetails)
    {
        if (IsInitialized())
        {
			currentInappDetails = null;
			// Stored before any check so that the failure callbacks below and the later
			// ProcessPurchase path all report this pack.
			currentInappDetails = productDetails;
			// A null pack or one with an empty objectCode returns silently, with no callback.
			if(currentInappDetails==null || string.IsNullOrEmpty(currentInappDetails.objectCode)) return;
		
            // The pack's productIdentifier must match an id registered in InitializePurchasing;
            // otherwise WithID gives null and the failure branch runs.
            Product product = m_StoreController.products.WithID(currentInappDetails.productIdentifier);
			if (product != null && product.availableToPurchase)
			{
				Debug.LogError(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The result comes back later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);
            }
        }
        else
        {
			Debug.LogError("BuyProductID FAIL. Not initialized.");
		    if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);
        }
    }
	/// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	/// Apple currently requires explicit purchase restoration for IAP.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized()) {
			Debug.LogError ("RestorePurchases FAIL. Not initialized.");
			return;
		}
		// Only Apple players get an explicit restore; the callback only logs whether the restore
		// request succeeded.
		if (Application.platform == RuntimePlatform.IPhonePlayer ||Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.LogError ("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
			apple.RestoreTransactions ((result) => {
				Debug.LogError ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else{
			Debug.LogError ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		// Takes the currency code of the first registered product. With no products, this index
		// throws before the fields below are set, so IsInitialized stays false.
		GameManager.Instance.countryCode = controller.products.all[0].metadata.isoCurrencyCode;
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.LogError ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
	{
		// Validation runs in a coroutine, and Complete is returned at once, so Unity IAP treats
		// the transaction as finished while the server check is still pending.
		StartCoroutine (ProcessAndValidatePurcahse (args));
		return PurchaseProcessingResult.Complete;
	}

	IEnumerator ProcessAndValidatePurcahse(PurchaseEventArgs args)
	{
		yield return new WaitForSeconds (0.5f);
		Debug.LogError (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

		string purchaseReceipt = args.purchasedProduct.receipt;
		Debug.Log (">>>>>>>>>>>PurchaseReceipt: " + (string.IsNullOrEmpty(purchaseReceipt) ? string.Empty : "<redacted>"));
		// Three layers are unwrapped: the receipt's Payload string, that payload's json string,
		// and its purchaseToken. When the payload has no json key, the token stays empty but
		// validation still goes ahead.
		var response = MiniJSON.Json.Deserialize(purchaseReceipt) as Dictionary<string, object>;
		if (response !=null && response.ContainsKey("Payload"))
		{
			string receipt =string.Empty;
			string pl=response["Payload"].ToString();
			var json = MiniJSON.Json.Deserialize(pl) as Dictionary<string, object>;
			Debug.Log (">>>>>>>>>>>Payload: " + json);
			if (json !=null && json.ContainsKey("json"))
			{
				Debug.Log (">>>>>>>>>>>json: <redacted>");

				string js=json["json"].ToString();
				var json2 = MiniJSON.Json.Deserialize(js) as Dictionary<string, object>;
				Debug.Log (">>>>>>>>>>>Payload: " + json);
				receipt = json2 ["purchaseToken"].ToString ();
			}
			Debug.Log (">>>>>>>>>>>receipt:  " + (string.IsNullOrEmpty(receipt) ? string.Empty : "<redacted>"));
			// A subscription token is saved on the session straight away with the server
			// timestamp; processServerRequest writes it again after the server confirms.
			if(currentInappDetails.storeType == StoreModel.StoreType.SubscriptionPack)
			{
				GameManager.Instance.gameSessionHandler.gameSession.subscriptionReceipt=receipt;
				GameManager.Instance.gameSessionHandler.gameSession.subscriptionPurchaseTime=ServerTimer.Instance.ServerTimeStamp;

			}

			ValidateIapReceiptWithSkServer (currentInappDetails,receipt);
		}
		else
		{
			Debug.LogError ("ProcessPurchase: receipt has no payload.");
			// With no Payload, no server call is made and listeners get false.
			InappFailed("Failed_NoReceipt");
		}
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.LogError (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		Debug.Log ("OnPurchaseFailed + hasreceipt"+product.hasReceipt);
		Debug.Log ("OnPurchaseFailed + availableToPurchase"+product.availableToPurchase);
		Debug.Log ("OnPurchaseFailed + receipt"+(string.IsNullOrEmpty(product.receipt) ? string.Empty : "<redacted>"));
		Debug.Log ("OnPurchaseFailed + transactionID"+product.transactionID);
		Debug.Log ("OnPurchaseFailed + GetHashCode"+product.GetHashCode());
		Debug.Log ("OnPurchaseFailed + transactionID"+product.transactionID);
		Debug.Log ("OnPurchaseFailed + definition"+product.definition);
		
		
		if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);


	}

	public void ValidateIapReceiptWithSkServer(StoreModel inAppDetails, string transactionReceipt) 
	{
		// A null pack stops here without invoking InAppPurchaseAction.
		if (inAppDetails == null) {
			return;
		}

		purchaseReceipt = transactionReceipt;


		string username = GameManager.Instance.skApiHandler.Username;
		string appVersion = GameManager.Instance.currentGameVersion;
		string deviceType = SystemInfo.deviceModel.ToString();


		string packageName = "com.fenrerio.kingsman"; 
		string productName = inAppDetails.productIdentifier.ToString();




		string sandboxVal = "0";
		string url = GameConstants.URL_PREFIX + "/iap/gauthorize.json?";

		sandboxVal = "0";
		// The sandbox value is 1 only when GameConstants.DEVELOPEMENT is set, and 0 otherwise.
		if (GameConstants.DEVELOPEMENT) {
			sandboxVal="1";
		}


		// Each value is URL-escaped and appended as a query parameter; countryName is always sent
		// empty.
		url = url + "deviceId=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.userInfo.udid);
		url = url + "&username=" + WWW.EscapeURL (username);
		url = url + "&amount=" + WWW.EscapeURL (inAppDetails.cost.ToString());
		url = url + "&purchaseType=" + WWW.EscapeURL (inAppDetails.storeType.ToString());
		url = url + "&sandbox=" + WWW.EscapeURL (sandboxVal);
		url = url + "&level=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.level.ToString());
		url = url + "&cash=" + WWW.EscapeURL (inAppDetails.premiumCurrency.ToString());

		url = url + "&deviceOS=" + WWW.EscapeURL (SystemInfo.operatingSystem.ToString());
		url = url + "&deviceType=" + WWW.EscapeURL (deviceType);

		url = url + "&countryName=" + WWW.EscapeURL (string.Empty);
		url = url + "&receipt=" + WWW.EscapeURL (transactionReceipt);

		url = url + "&packageName=" + WWW.EscapeURL (packageName);
		url = url + "&productName=" + WWW.EscapeURL (productName);
		url = url + "&appVersion=" + WWW.EscapeURL (appVersion);
		url = url + "&categoryCode=" + WWW.EscapeURL (inAppDetails.categoryCode);
		url = url + "&objectCode=" + WWW.EscapeURL (inAppDetails.objectCode);

		// This reads currentInappDetails rather than the argument; from ProcessAndValidatePurcahse
		// they are the same object.
		if(currentInappDetails.storeType == StoreModel.StoreType.SubscriptionPack){
			url=url+"&productKey=1";
		}

		Debug.Log ("<InappController> ValidateIapReceiptWithSkServer ===> "+productName);
		StartCoroutine (processServerRequest (url, null, inAppDetails));
	}

	IEnumerator processServerRequest(string url, WWWForm form, StoreModel inAppDetails)
	{
		WWW www =  new WWW (url);
		// The timeout coroutine runs in parallel, and each reply branch below stops it so that
		// only one outcome is reported.
		timeOutCoroutine=StartCoroutine (SetTimeOutForRequest (www, inAppDetails));
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			var json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

			// Success depends on SKApiHandler.IsAPISuccess reading the response text; an HTTP
			// request without an error is not enough on its own.
			if (SKApiHandler.IsAPISuccess (www.text)) {
				Debug.Log ("<InappController> processServerRequest ===> "+SKApiHandler.IsAPISuccess (www.text).ToString());

				StopCoroutine (timeOutCoroutine);
				json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				if (!string.IsNullOrEmpty (json ["iapId"] as string)) {
					// The acknowledgement runs in its own coroutine, and its result does not
					// change what listeners are told.
					StartCoroutine (AcknowledgeIapToSkServer (json ["iapId"] as string));
				}

				if(currentInappDetails.storeType==StoreModel.StoreType.SubscriptionPack){

					GameManager.Instance.gameSessionHandler.gameSession.subscriptionReceipt=purchaseReceipt;
					GameManager.Instance.gameSessionHandler.gameSession.subscriptionPurchaseTime=ServerTimer.Instance.ServerTimeStamp;

				}
				// InAppSuccess is reached only on this server-approved path.
				InAppSuccess(inAppDetails.productIdentifier);
				if(www!=null) www.Dispose();
				www=null;
			} 
			else {
				StopCoroutine (timeOutCoroutine);
				Debug.Log ("IAP There is some problem in uploading data ");
				InappFailed("Failed1");
				if(www!=null) www.Dispose();
				www=null;
			}
		}
		else {
			StopCoroutine (timeOutCoroutine);
			InappFailed("Failed2");
			if(www!=null) www.Dispose();
			www=null;
		}
	}
		

	IEnumerator AcknowledgeIapToSkServer(string skInAppUniqueId) {
		
		string url = GameConstants.URL_PREFIX + "/inapp-purchase.json?username="
			+ WWW.EscapeURL (GameManager.Instance.skApiHandler.Username) + "&iapId=" + WWW.EscapeURL (skInAppUniqueId);
		WWW www =  new WWW (url);
		yield return www;
		// Whatever the reply, the request is disposed and no callback runs.
		if (www != null && string.IsNullOrEmpty (www.error) && SKApiHandler.IsAPISuccess (www.text)) {
		} 
		www.Dispose();
		www=null;
	}


	IEnumerator SetTimeOutForRequest(WWW www , StoreModel inAppDetails)
	{
		// After REQUEST_TIMEOUT seconds this disposes the request and reports failure, unless
		// processServerRequest stopped it first.
		yield return new WaitForSeconds(GameConstants.REQUEST_TIMEOUT);

		if(www!=null)
		{
			www.Dispose();
			www=null;
			InappFailed("Failed_ TImeout");

		}
	}


	public void InappFailed( string error)
	{



			// The error text is not passed on; listeners get only the current pack and false.
			if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);

		
	}
	

	public void InAppSuccess(string id)
	{
		if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, true);
		else GameManager.Instance.gameSessionHandler.BuyStoreItemAtLaunch(id);
		fireTuneEvent();
	}
	private  void fireTuneEvent()
	{ 
		if ( currentInappDetails!=null ) 
		{
			if (!GameConstants.INAPP_CHEAT) 
			{

			}
		}
	}
	/// <summary>
	/// Follows the same flow as BuyProductID. The product is treated as a subscription because of
	/// how its id was registered in InitializePurchasing, not because of anything done here.
	/// </summary>
	public void BuySubscriptionWithID(StoreModel productDetails)
	{
		if (IsInitialized())
		{
			currentInappDetails = null;
			currentInappDetails = productDetails;
			if(currentInappDetails==null || string.IsNullOrEmpty(currentInappDetails.objectCode)) return;

            Product product = m_StoreController.products.WithID(currentInappDetails.productIdentifier);
			if (product != null) Debug.LogError(string.Format("attempt Purchasing product asychronously: '{0}'", product.definition.id));
				
			if (product != null && product.availableToPurchase)
			{
				Debug.LogError(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);
            }
        }
        else
        {
			Debug.LogError("BuyProductID FAIL. Not initialized.");
		    if(InAppPurchaseAction!=null)InAppPurchaseAction(currentInappDetails, false);
        }
    }
}
