using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Links the local save to a game-center ID through the web service. Every path ends by calling the
/// completion callback once; true means a session was loaded or created and resumed.
/// </summary>
public class SessionSyncHandler : MonoBehaviour
{


	#region SK_LOGIN_AND_SYNC_SCENARIOS_WITH_THIRD_PARTY_ID
	//		 if there is no third party data
	//                        there are 2 possibilities
	//			 UD ID (SK) not found
	//			   CREATE NEW SESSION
	//			 UD ID(SK) found
	//			   - if sk registered with third party id(on same PLAY ID)
	//				 - start user session with data available in SK
	//			   - if sk not synced to any third party
	//				 - this scenario is not possible
	//	   there is third party data
	//		   there are 3 possibilities
	//			 below solution works in all the three possibilities
	//			 fetch the data from SK by logging with GameCenter ID
	//			 if GameCenter ID exists
	//					 -this is new device with existing GameCenter ID, not synced to any device locally
	//			 otherwise
	//					- play with variable ID's.
	//					- sync with gamecenter id using SK Api for GameCenter sync,
	//					- don't login with the sync id(gamecenter id). only sync.
	//					- play with variable id
	//					 				
	#endregion
	
	//	get data from SK using 3rd party id ,if faliure then try with local udid

	private Coroutine timeOutCoroutine = null;

	private OnSyncCompletion callBackOnSyncProcessCompletion;
	
	private bool isUserExists = false;
	
	private bool isSessionExists = false;
	
	private int usergameLevel = 1;
	
	private int userSessionsCount = -1;// no session

	private string profileName = string.Empty;

	/// <summary>
	/// Returns false with no request when offline, when the ID is empty, or when the save is
	/// already linked to this same ID.
	/// </summary>
	public void CheckForSessionSyncOptions(string gameCenterID,OnSyncCompletion _callBack){

		callBackOnSyncProcessCompletion = _callBack;		

		// Clears results from an earlier run so stale server values aren't applied.
		usergameLevel = 1;

		userSessionsCount = -1;

		profileName = string.Empty;

				if (!InternetValidator.Instance.IsInternetAvailable) {
					Debug.Log ("INTERNET NOT AVILABLE!!");
					if (callBackOnSyncProcessCompletion != null) {
								callBackOnSyncProcessCompletion.Invoke (false);
						}		

					return;

				}

				if (String.IsNullOrEmpty (gameCenterID)) {

					Debug.Log ("GameCenter ID NULL!!!");

					if (callBackOnSyncProcessCompletion != null) {
						callBackOnSyncProcessCompletion.Invoke (false);
					}

						return;
		
				}

				string localThridPartyId = GameManager.Instance.gameSessionHandler.userInfo.thirdPartyUDId;

				if (String.IsNullOrEmpty (localThridPartyId)) {
					// Second argument: whether the local save is already linked to a different
					// game-center ID.
					CheeckForUserExistancy(gameCenterID,false);
				} else {

					if (localThridPartyId != gameCenterID) {
						CheeckForUserExistancy(gameCenterID,true);
					} else {
					Debug.Log("Session Already running With GC ID!!!");
					if(callBackOnSyncProcessCompletion != null){
						callBackOnSyncProcessCompletion.Invoke(false);
						}
					}
				}		

	}
	
	private void AddSessionAnalytics(){

		Dictionary<string,object> Params = new Dictionary<string, object> ();

		int isGCLogin = 0;
		if (isGCLogin > -1)
			Params.Add ("isGameCenter", isGCLogin);
	}
	
	private void CheeckForUserExistancy(string gameCenterID,bool isCurrentSessionSyncedToGc){
		// If the GC ID already has a server session, that session is loaded. Otherwise an unlinked
		// save is linked to the ID; a save linked elsewhere recovers the backup account or starts
		// fresh.
		StartCoroutine( CheckForUserInSk(gameCenterID,delegate(bool userExists,string profileName,string skUDID){
			if(userExists == false){	

				if(isCurrentSessionSyncedToGc == false){
					StartCoroutine( UpdateUserIdWithThirdPartyUDID(GameManager.Instance.skApiHandler.Username,gameCenterID,(
						bool status,string pName,string skUdid)=>{
			Debug.Log("Device Session successfully Synced with GC ID!!!");
			GameManager.Instance.gameSessionHandler.userInfo.thirdPartyUDId = gameCenterID;
			GameManager.Instance.gameSessionHandler.userInfo.profileName = pName;
			GameManager.Instance.gameSessionHandler.userInfo.skUDID = skUdid;
			UserInfo.SaveToFile(GameManager.Instance.gameSessionHandler.userInfo);
						if(callBackOnSyncProcessCompletion != null){
							callBackOnSyncProcessCompletion.Invoke(false);
						}
			AddSessionAnalytics();
					}));	
				} else {
					// The backup ID is URL-escaped once here and used escaped in both later
					// requests.
					string skBackupID = WWW.EscapeURL(GameManager.Instance.gameSessionHandler.userInfo.skUDIDBackUP);

					if(String.IsNullOrEmpty(skBackupID)){

					//create fresh session
					CreateFreshSession(gameCenterID);

					AddSessionAnalytics();

					} else  {
					// this is not an empty scenario, it is possible that a user might not want to login with GC
					// check with SK ID if user exists in SK with that SKID
						StartCoroutine(CheckForUserInSk(skBackupID,
						                                delegate(bool status,string pName,string skUdid){

							if(status == true){
								StartCoroutine(UpdateUserIdWithThirdPartyUDID(skBackupID,gameCenterID,delegate(bool _status,string existUserProfileName,string existUserskUDID){
									LoadGCSessionFromSk(gameCenterID,existUserProfileName,existUserskUDID);			
								}));
							}
							else {
							// this is an the case where user login with new SK and wants sync with GC
							CreateFreshSession(gameCenterID);
							AddSessionAnalytics();
							}
						}));
					}  
				}

			}else{

				LoadGCSessionFromSk(gameCenterID,profileName,skUDID);

			}
		}));
	}
	
	public void CreateFreshSession(string newID){

		// Creates the account through the login endpoint, then resets the local session to number
		// 1 and uploads it.
		StartCoroutine(UpdateUserIdWithThirdPartyUDID(newID,string.Empty,delegate(bool status,string profileName,string skUDID){
			GameManager.Instance.RefreshUserSession();
			GameManager.Instance.gameSessionHandler.userInfo.sessionNumber = 1;
			GameManager.Instance.gameSessionHandler.userInfo.thirdPartyUDId = newID;	
			GameManager.Instance.gameSessionHandler.userInfo.skUDID = skUDID;
			GameManager.Instance.gameSessionHandler.userInfo.profileName = profileName;
			
			UserInfo.SaveToFile(GameManager.Instance.gameSessionHandler.userInfo);			
			
			StartCoroutine(GameManager.Instance.skApiHandler.UploadUserSessionWithCoroutine());
			LaunchGameWithUpdatedSession(newID);		
			
		} ));
	}

	/// <summary>
	/// Applies the session count and level fetched by CheckForUserInSk before saving and
	/// downloading the session. userSessionsCount stays -1 if the server sent no count.
	/// </summary>
	void LoadGCSessionFromSk (string newID,string profileName,string skUDID)
	{
		GameManager.Instance.RefreshUserSession();
		
		GameManager.Instance.gameSessionHandler.userInfo.sessionNumber = userSessionsCount;	
	
		GameManager.Instance.gameSessionHandler.userInfo.userGameLevel = usergameLevel;

		GameManager.Instance.gameSessionHandler.userInfo.profileName = profileName;
		GameManager.Instance.gameSessionHandler.userInfo.thirdPartyUDId = newID;	
		GameManager.Instance.gameSessionHandler.userInfo.skUDID = skUDID;
		
		UserInfo.SaveToFile(GameManager.Instance.gameSessionHandler.userInfo);	
		StartCoroutine(GameManager.Instance.skApiHandler.DownloadingSession( delegate(bool status) {					
			// launch the app with session number acquired
			LaunchGameWithUpdatedSession(newID);
		}));
	}
	
	void LaunchGameWithUpdatedSession(string newID){
		GameManager.Instance.gameSessionHandler.ResumeUserSession();
		if(callBackOnSyncProcessCompletion != null){
			callBackOnSyncProcessCompletion.Invoke(true);
		}
	
	}
	
	
	
	#region ///	<summary>
	///	SK REQUESTS
	///	</summary>	
	
	// if userID is important then use third party other wise get the userid from gs.userinfo
	private IEnumerator CheckForUserInSk (string userId,Action<bool,string,string> callBack)
	{

		string skUDIDValue = "";
		
		string useridfaValue = "";
		
		string checkUDIDValue = "1";		
		
		string url = GameConstants.URL_PREFIX + "/game-info/latest-version.json?" + 
			
			"username=" + userId +
			
			"&skUDID=" + skUDIDValue +
			
			"&useridfa=" + useridfaValue +
			
			"&doNotCheckUDID=" + checkUDIDValue;

		WWW www = new WWW (url);

		// Only one timeout runs at a time; starting a new request cancels the timer from the
		// earlier one.
		if (timeOutCoroutine != null) {
						StopCoroutine (timeOutCoroutine);
				}

		timeOutCoroutine = null;

		timeOutCoroutine = StartCoroutine (SetTimeOutForRequest (www, callBack));
		
		yield return www;
		
		if (www != null) {
			
			Debug.Log ("GettingLatestGameInfoVersion URL : " );

			if (timeOutCoroutine != null) {
				StopCoroutine (timeOutCoroutine);
			}

			timeOutCoroutine = null;

			if (string.IsNullOrEmpty (www.error) && SKApiHandler.IsAPISuccess (www.text)) {
				
				Dictionary<string,object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string,object>;
				
				this.isUserExists = Convert.ToBoolean (dict ["isLogin"]);
				
				this.isSessionExists = Convert.ToBoolean (dict ["isUserSessionExists"]);

				// Count, level and name are kept for lookups by GC ID, and for the backup ID only when its user and session exist.
				if(userId != GameManager.Instance.gameSessionHandler.userInfo.skUDIDBackUP || (this.isUserExists && this.isSessionExists)){

										if (dict.ContainsKey ("sessionCount"))
												this.userSessionsCount = Convert.ToInt32 (dict ["sessionCount"]);

										this.usergameLevel = int.Parse (dict ["level"].ToString ());
										this.profileName = dict ["name"] as string;
								}
				if (isUserExists) {
					if (isSessionExists) {
						if(callBack != null)
						callBack (true, dict ["name"] as string, dict ["skUDID"] as string);
					}else{
						// means fetching data failed
						
						StartCoroutine (
							DeleteUser (userId,
							            delegate(bool status) {								
								if(callBack != null)
								callBack (false, string.Empty, string.Empty);
							}));
					}
				}else{
					// user with session number 1 does not exists
					if(callBack != null)					
					callBack (false, string.Empty, string.Empty);
				}
			} else {
				// failed connection to server ,stop the process and try again to launch
				if(callBackOnSyncProcessCompletion != null){
					callBackOnSyncProcessCompletion.Invoke(false);
				}
			}
			
			if (www != null)
				www.Dispose ();
			
			www = null;
		} else {
			
			// failed connection to server ,stop the process and try again to launch
			if(callBackOnSyncProcessCompletion != null){
				callBackOnSyncProcessCompletion.Invoke(false);
			}
		}
	}
	
	/// <summary>
	/// Logs in as currentId and sends updatedId as the third-party ID. A non-success response skips
	/// callBack and reports false to the completion callback.
	/// </summary>
	private IEnumerator UpdateUserIdWithThirdPartyUDID (string currentId,string updatedId, Action<bool,string,string> callBack)
	{	
		string url = null;
		
		url = GameConstants.URL_PREFIX + "/users/login.json?username=" + currentId;
		
		url += "&deviceId=" + GameManager.Instance.gameSessionHandler.userInfo.udid;
		
		url += "&facebookId=" + updatedId;
			
		url += "&platform=" + WWW.EscapeURL("Android");
		
		WWW www = new WWW (url);

		if (timeOutCoroutine != null) {
			StopCoroutine (timeOutCoroutine);
		}

		timeOutCoroutine = null;
		
		timeOutCoroutine = StartCoroutine (SetTimeOutForRequest (www, callBack));
		
		yield return www;
		
		if (www != null) {

			if (timeOutCoroutine != null) {
				StopCoroutine (timeOutCoroutine);
			}

			timeOutCoroutine = null;

			Debug.Log ("AddingUser URL : "  );		
			
			if (string.IsNullOrEmpty (www.error) && SKApiHandler.IsAPISuccess (www.text)) {
				
				Dictionary<string,object> resultDict = MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
				Dictionary<string,object> payLoadDict = resultDict["userDet"] as Dictionary<string,object>;
				
				if (www != null)
					www.Dispose ();
				
				www = null;
				
				if(callBack != null){
					callBack(true,payLoadDict["name"] as string,payLoadDict["skUDID"] as string);
				}
				
			} else {
				
				// failed connection to server ,stop the process and try again to launch
				
				if (www != null)
					www.Dispose ();
				
				www = null;
				
				if(callBackOnSyncProcessCompletion != null){
					callBackOnSyncProcessCompletion.Invoke(false);
				}
				
			}
			
			
		} else {
			
			// failed connection to server ,stop the process and try again to launch
			
			
			if(callBackOnSyncProcessCompletion != null){
				callBackOnSyncProcessCompletion.Invoke(false);
			}
			
		}
		
	}
	
	/// <summary>
	/// callBack gets true even when the delete fails, so the sync always goes on.
	/// </summary>
	private IEnumerator DeleteUser(string userID,Action<bool> callBack){
		string url = null;
		
		url = GameConstants.URL_PREFIX + "/users/delete.json?username=" + userID + "&skUDID=";
		
		WWW www = new WWW (url);
		
		yield return www;		
		
		if (string.IsNullOrEmpty (www.error) && SKApiHandler.IsAPISuccess (www.text)) {
			
			Debug.Log ("USER DELETED!!!");
			
			if(callBack != null)
				callBack(true);
			
		} else {
			if(callBack != null)
				callBack(true);
		}		
	}
	
	#endregion

	/// <summary>
	/// After REQUEST_TIMEOUT seconds it disposes the request and reports false. A late response can
	/// still run the request's own handling, so the completion callback may then fire again.
	/// </summary>
	private IEnumerator SetTimeOutForRequest(WWW www,Action<bool> callBack){
				yield return new WaitForSeconds (GameConstants.REQUEST_TIMEOUT);
				if (www != null) {
						
						www.Dispose ();
						
						www = null;
				}
				
				Debug.Log ("SetTimeOutForRequest From Session Sync Handler");
				
				if (callBackOnSyncProcessCompletion != null) {
						callBackOnSyncProcessCompletion.Invoke (false);
				}
		
	}

	private IEnumerator SetTimeOutForRequest(WWW www,Action<bool,string,string> callBack){
		yield return new WaitForSeconds (GameConstants.REQUEST_TIMEOUT);
		if (www != null) {
			
			www.Dispose ();
			
			www = null;
		}
		
		Debug.Log ("SetTimeOutForRequest From Session Sync Handler");
		
		if (callBackOnSyncProcessCompletion != null) {
			callBackOnSyncProcessCompletion.Invoke (false);
		}
		
	}
}
