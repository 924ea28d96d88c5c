/*
 * Runs the PvP server calls as Unity coroutines: finding opponent candidates, downloading and
 * unzipping an opponent's session, reporting battle start and end, checking online status,
 * fetching battle and attack logs, uploading a zipped session and marking a revenge. Each public
 * entry point first asks InternetValidator. When offline it records the request kind in
 * currentApiRequest and routes a status through SKStatusCallback, which shows an alert, calls the
 * pvp controller or only logs. Online calls build a GET or POST URL from GameConstants.URL_PREFIX
 * and game-manager state, wait on WWW, parse JSON with MiniJSON, and on most paths invoke the
 * caller's completion delegate. currentBattleId is shared: battle start or revenge sets it, and
 * battle end and session upload read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SKPvPHandler : MonoBehaviour
{
		/// <summary>
		/// Completion delegate stored by GetPvpUsersList. It is cleared by Destroy, by the
		/// default-status tail of SetTimeOutForRequest and by uploadPvpSession. The other request
		/// coroutines take a parameter with the same name that hides this field inside them.
		/// </summary>
		private OnSkPvpOperationsCompletion callBack;
		/// <summary>
		/// Timer handle for the users-list, online-check and upload requests. Each of them stops
		/// the timer once its response arrives, so the timer cannot report a failure for a finished
		/// request. One field serves all three, so starting a second request replaces the stored
		/// handle of the first.
		/// </summary>
		private Coroutine timeOutCoroutine;
		/// <summary>
		/// Timer handle used only by the session download. Every branch that is not a timeout stops
		/// the timer and clears this handle.
		/// </summary>
		private Coroutine pvpTimeOut;
		/// <summary>
		/// Read through to skApiHandler on each access, so a change of user there shows up in the
		/// next request URL.
		/// </summary>
		public string Username {
				get { 
						return GameManager.Instance.skApiHandler.Username;
				}
		}
		/// <summary>
		/// Request kind that was blocked because the device was offline. NetworkRetry reads it
		/// after the no-internet alert is dismissed.
		/// </summary>
		private PVPAPIStatus currentApiRequest;
		/// <summary>
		/// Opponent candidates built up across calls. Each entry is a deserialized JSON user object
		/// that must carry a "username" key, which is used for de-duplication.
		/// </summary>
		public List<Dictionary<string,object>> pvpUserList;
		/// <summary>
		/// Matched as a plain substring by IsSuccess, so the response must contain exactly this
		/// spacing and quoting.
		/// </summary>
		static string s_RequestSuccessString = "\"status\":\"success\"";
		/// <summary>
		/// Count of session-download failures in a row. SKStatusCallback switches to bot gameplay
		/// on the sixth failure and resets the count; a success also resets it.
		/// </summary>
		private int apiFailedRetryCount;
		/// <summary>
		/// Retry counter shared by the battle-start and battle-end helpers. Each public Update call
		/// resets it to 0, and the helpers increment it before testing it against 1, so each call
		/// gets at most one automatic retry.
		/// </summary>
		private int retryApiCount;
		/// <summary>
		/// Last result passed to UpdateBattleEndStatus, kept so that
		/// retryFailedRequestForBattleEndStatus can resend it.
		/// </summary>
		private string battleWinStatus = string.Empty;
		/// <summary>
		/// Last opponent passed to UpdateBattleStartStatus, kept for the start retry. The Length
		/// &gt; 1 test there skips the retry while this is still empty.
		/// </summary>
		private string currentEnemyId = string.Empty;
		// Use this for initialization
		void Start ()
		{ 
				// The list is created here rather than at declaration, so it exists only once
				// Unity has run Start on this component.
				pvpUserList = new List<Dictionary<string, object>> ();
				currentBattleId = string.Empty;
		}
		/// <summary>
		/// Drops the stored completion and stops the users-list timer, so neither can run later.
		/// The session-download timer in pvpTimeOut is not touched here.
		/// </summary>
		private void Destroy ()
		{
				callBack = null;
				if (this.timeOutCoroutine != null) {
						StopCoroutine (this.timeOutCoroutine);
				}
				this.timeOutCoroutine = null;        
		}

		#region GET PVP USERS

		/// <summary>
		/// When offline it records GET_PVP_USERS_FAILED for NetworkRetry and shows the no-internet
		/// alert. The supplied callback is never invoked on that path.
		/// </summary>
		public void getPvpUsers(OnSkPvpOperationsCompletion _callback){
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (GetPvpUsersList (_callback));
				} else {
						currentApiRequest = PVPAPIStatus.GET_PVP_USERS_FAILED;
						SKStatusCallback (PVPAPIStatus.NO_INTERNET);
				}
		}
		/// <summary>
		/// Fetches up to 10 opponents matched on honor points and base level, merges new names into
		/// pvpUserList, then calls callBack. Every failure reports GET_PVP_USERS_FAILED, which
		/// starts bot gameplay, and then still calls callBack.
		/// </summary>
		IEnumerator GetPvpUsersList (OnSkPvpOperationsCompletion _callback)
		{
				callBack = _callback;
				string url = null;
				var userLimit = 10;
				int honorPoints = GameManager.Instance.gameSessionHandler.honorPoints;
				var securityRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel ();
				// Example: with user "a", 120 honor points and level 3 the query becomes
				// validBaseUsers.json?username=a&limit=10&trophies=120&baseLevel=3. Username is
				// inserted without URL escaping.
				url = GameConstants.URL_PREFIX + "/battle/validBaseUsers.json?username=" + Username +
						"&limit=" + userLimit + "&trophies=" + honorPoints + "&baseLevel=" + securityRoomLevel;
				using (WWW www = new WWW(url)) {
						bool timedOut = false;
						// If the timer finishes first, it sets timedOut and reports the failure
						// itself. The check after the yield then ends this coroutine without a
						// second report and without calling callBack.
						timeOutCoroutine = StartCoroutine (SetTimeOutForRequest (www, PVPAPIStatus.GET_PVP_USERS_FAILED, (ok) => timedOut = true));
						yield return www;
						if (timedOut)
								yield break;
						if (www != null) {
								// Stopping the timer as soon as the response is in keeps it from
								// later reporting a failure and starting bot gameplay for a
								// request that completed.
								if (timeOutCoroutine != null) {
										StopCoroutine (timeOutCoroutine);
										timeOutCoroutine = null;
								}
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;
												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												var users = dict ["users"] as List<object>;
												// Appends each returned user whose username is not
												// already in the list. Example: the list holds A and
												// B and the response holds A and C, so the list
												// becomes A, B, C. The inner scan runs to the end
												// even after it finds a match.
												for (int i = 0; i < users.Count; i++) {
														var user = users [i] as Dictionary<string,object>;
														var key = user ["username"] as string;
														bool isNotExist = true;
														for (int j = 0; j < pvpUserList.Count; j++) {
																var items = pvpUserList [j];
																string userStr = items ["username"] as string;
																if (key == userStr) {
																		isNotExist = false;
																}
														}
														if (isNotExist) {
																pvpUserList.Add (user);
														}
												}
												if (callBack != null)
														callBack ();
										} else {
												SKStatusCallback (PVPAPIStatus.GET_PVP_USERS_FAILED);
												if (callBack != null)
														callBack ();
										}
								} else {
										SKStatusCallback (PVPAPIStatus.GET_PVP_USERS_FAILED);
										if (callBack != null)
												callBack ();
								}
						} else {
								SKStatusCallback (PVPAPIStatus.GET_PVP_USERS_FAILED);
								if (callBack != null)
										callBack ();
						}
				}    
		}
		// check the status SUCCESS
		public bool IsSuccess (string status)
		{
				bool success = status.Contains (s_RequestSuccessString);
				return success;
		}
		/// <summary>
		/// Waits REQUEST_TIMEOUT seconds and then acts on the status. Only GET_PVP_USERS_FAILED
		/// flips the caller's flag and reports the failure. Any other non-default status ends after
		/// the log, so for the online check and the upload this timer only logs. The default enum
		/// value runs the tail that flips the flag and clears callBack. The request itself is not
		/// aborted here.
		/// </summary>
		IEnumerator SetTimeOutForRequest (WWW www, PVPAPIStatus status, Action<bool> callback = null)
		{
				yield return new WaitForSeconds (GameConstants.REQUEST_TIMEOUT);
				Debug.Log ("GONE WITH :::::" + status);
				switch (status) {
				case PVPAPIStatus.GET_PVP_USERS_FAILED:
						{
								if (callback != null) {
										callback (false);
								}
								SKStatusCallback (PVPAPIStatus.GET_PVP_USERS_FAILED);
								yield break;
						}
				}
				if (status != default(PVPAPIStatus)) {
						yield break;
				}

				if (callback != null) {
						callback (false);
				}
				callBack = null;
		}

		#endregion


		#region DOWNLOAD SESSION

		/// <summary>
		/// When offline, a revenge attempt closes the loading panel with "Mission" and shows the
		/// can't-attack alert. Any other attempt records the request kind and shows the no-internet
		/// alert instead.
		/// </summary>
		public void DownloadPvpSession (string username, bool isRevenge, OnSkPvpOperationsCompletion _callback)
		{
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (DownloadingPvpUserSession (username, isRevenge, _callback));

				} else {
						if(isRevenge){
								GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidFinished( "Mission");
								GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(),LocalizationManager.Instance.GetText("youCantAttackNow").ToUpper(),LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert,null);       
						}else{
								currentApiRequest = PVPAPIStatus.GET_PVP_USER_SESSION_FAILED;
								SKStatusCallback (PVPAPIStatus.NO_INTERNET);
						}
				}
		}

		/// <summary>
		/// Same timing as SetTimeOutForRequest, but it acts for GET_PVP_USER_SESSION_FAILED. Its
		/// failure report adds to apiFailedRetryCount even when the download was a revenge.
		/// </summary>
		IEnumerator TimedOutAtRequest (WWW www, PVPAPIStatus status, Action<bool> callback = null)
		{
				yield return new WaitForSeconds (GameConstants.REQUEST_TIMEOUT);
				Debug.Log ("GONE WITH :::::" + status);
				switch (status) {
				case PVPAPIStatus.GET_PVP_USER_SESSION_FAILED:
						{
								if (callback != null) {
										callback (false);
								}
								SKStatusCallback (PVPAPIStatus.GET_PVP_USER_SESSION_FAILED);
								yield break;
						}
				}
				if (status != default(PVPAPIStatus)) {
						yield break;
				}
				if (callback != null) {
						callback (false);
				}
				callBack = null;
		}

		/// <summary>
		/// Downloads the opponent's zipped session, writes it to Zip/Session.zip and unzips it into
		/// LocalDB/PvpUsers, where ZipTheSessionFiles later reads. The callBack parameter hides the
		/// field. Unlike the users-list path, the timer here is stopped only after the unzip.
		/// </summary>
		IEnumerator DownloadingPvpUserSession (string username, bool isRevenge, OnSkPvpOperationsCompletion callBack = null)
		{
				string url = GameConstants.URL_PREFIX + "/users/getPvPSession.json?username=" + username;
				using (WWW www = new WWW(url)) {
						bool timedOut = false;
						pvpTimeOut = StartCoroutine (TimedOutAtRequest (www, PVPAPIStatus.GET_PVP_USER_SESSION_FAILED, (ok) => timedOut = true));
						yield return www;
						if (timedOut)
								yield break;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												// Overwrites any earlier Session.zip. The existence
												// check that follows decides between unzipping and
												// the failure branch.
												File.WriteAllBytes (Utility.DataPathWithDirectory ("Zip") + "/Session.zip", www.bytes);
												if (File.Exists (Utility.DataPathWithDirectory ("Zip") + "/Session.zip")) {
														// The unzip runs to completion in its first step and
														// then waits one frame. timedOut is checked again
														// because the timer is still running during that
														// wait.
														yield return StartCoroutine (UnzipFile (Utility.DataPathWithDirectory ("Zip") + "/Session.zip", Utility.DataPathWithDirectory ("LocalDB/PvpUsers")));
														if (timedOut)
																yield break;
                       
														if (pvpTimeOut != null) {
																StopCoroutine (pvpTimeOut);
																pvpTimeOut = null;
														}
														// When a callback was given, only the callback runs.
														// Without one, a non-revenge download reports
														// success, which resets apiFailedRetryCount, and a
														// revenge download reports nothing.
														if (callBack != null) {
																callBack ();
														} else {
																if (isRevenge == false) {
																		SKStatusCallback (PVPAPIStatus.GET_PVP_USER_SESSION_SUCCESS);
																}
														}
												} else {
														if (pvpTimeOut != null) {
																StopCoroutine (pvpTimeOut);
																pvpTimeOut = null;
														}
														// A revenge attempt ends with the Mission scene and
														// the can't-attack alert. Otherwise the failure
														// report either asks for the next PvP session or, on
														// the sixth failure in a row, switches to bots.
														if(isRevenge){
																GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidFinished( "Mission");
																GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(),LocalizationManager.Instance.GetText("youCantAttackNow").ToUpper(),LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert,null);       
														}else{
																SKStatusCallback (PVPAPIStatus.GET_PVP_USER_SESSION_FAILED);
														}
												}
										} else {
												if (pvpTimeOut != null) {
														StopCoroutine (pvpTimeOut);
														pvpTimeOut = null;
												}
												if(isRevenge){
														GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidFinished( "Mission");
														GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(),LocalizationManager.Instance.GetText("youCantAttackNow").ToUpper(),LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert,null);       
												}else{
														SKStatusCallback (PVPAPIStatus.GET_PVP_USER_SESSION_FAILED);
												}
										}
								} else {
										if (pvpTimeOut != null) {
												StopCoroutine (pvpTimeOut);
												pvpTimeOut = null;
										}
										if(isRevenge){
												GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidFinished( "Mission");
												GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(),LocalizationManager.Instance.GetText("youCantAttackNow").ToUpper(),LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert,null);       
										}else{
												SKStatusCallback (PVPAPIStatus.GET_PVP_USER_SESSION_FAILED);
										}
								}
						}
				}
		}

		/// <summary>
		/// ZipUtil.Unzip finishes before the first yield. The yield of null only lets callers use
		/// yield return StartCoroutine on it and resume on the next frame.
		/// </summary>
		public IEnumerator UnzipFile (string filePath, string outputUnzipPath)
		{
				ZipUtil.Unzip (filePath, outputUnzipPath);
				yield return null;
		}

		#endregion

		#region STATUS CALLBACK


		/// <summary>
		/// Central reaction to request outcomes. Example for repeated session failures: the count
		/// goes 1 through 5 and each time calls NextPvpSession(false); the sixth call starts bot
		/// gameplay and sets the count back to 0. Statuses with no case here, such as the
		/// battle-end, online-check, log and revenge failures, are only logged. The message and url
		/// parameters are not read.
		/// </summary>
		private void SKStatusCallback (PVPAPIStatus status, string message = null, string url = null)
		{
				Debug.Log ("skstatuscallback" + status);
				switch (status) {
				case PVPAPIStatus.GET_PVP_USER_SESSION_SUCCESS:
						{
								apiFailedRetryCount = 0;
								break;
						}
				case PVPAPIStatus.GET_PVP_USER_SESSION_FAILED:
						{
								apiFailedRetryCount++;
								if (apiFailedRetryCount > 5) {
										apiFailedRetryCount = 0;
										Debug.Log ("GET_PVP_USER_SESSION_FAILED_ LOAD BOT USERS ");
										GameManager.Instance.pvpController.CheckAndProceedBotGameplay ();
								} else {
										GameManager.Instance.pvpController.NextPvpSession(false);
								}
								break;
						}
				case PVPAPIStatus.NO_INTERNET:
						{

								GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (LocalizationManager.Instance.GetText ("alert").ToUpper (), LocalizationManager.Instance.GetText ("internetUnavailable").ToUpper (), LocalizationManager.Instance.GetText ("okay").ToUpper (), LocalizationManager.Instance.GetText ("okay").ToUpper (), AlertType.NormalOkAlert, null);
								// NetworkRetry removes itself when it runs, so each subscription
								// handles a single dismissal of the alert.
								GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += NetworkRetry;
								GameManager.Instance.pvpController.HideSearchAnim ();
								break;
						}
				case PVPAPIStatus.PVP_UPDATE_BATTLE_START_FAILED:
						{
								break;
						}
				case PVPAPIStatus.GET_PVP_USERS_FAILED:
						{
								Debug.Log ("GET_PVP_USERS_FAILED ");
								Debug.Log ("GET_PVP_USERS_FAILED LOAD BOT USERS ");

								GameManager.Instance.pvpController.CheckAndProceedBotGameplay ();

								break;
						}
				case PVPAPIStatus.PVP_UPLOAD_SESSION_SUCCESS:
						{
								Debug.Log ("pvp opponent session updated successfully");
								// Uses whatever currentBattleId holds at this moment, as set by
								// the last battle start or revenge.
								GameManager.Instance.pvpController.UploadReplayForBattleId (currentBattleId);
								break;
						}
				}
		}

		/// <summary>
		/// Sends no new request. For the two tracked request kinds it hides the search animation,
		/// and on every dismissal it deducts the equipped energy. The status and isBack arguments
		/// are ignored.
		/// </summary>
		private void NetworkRetry (bool status, bool isBack)
		{
				GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= NetworkRetry;
				if (currentApiRequest == PVPAPIStatus.GET_PVP_USERS_FAILED) {            
						Debug.Log ("retry for network" + PVPAPIStatus.GET_PVP_USERS_FAILED);
						GameManager.Instance.pvpController.HideSearchAnim ();
				} else if (currentApiRequest == PVPAPIStatus.GET_PVP_USER_SESSION_FAILED) {
						Debug.Log ("retry for network" + PVPAPIStatus.GET_PVP_USER_SESSION_FAILED);
						GameManager.Instance.pvpController.HideSearchAnim ();
				}
				int energyConsumeValue = GameManager.Instance.gameSessionHandler.totalEqipedEnergy ();
				// Passes the negated total to UpdateEnergy. Example: 5 equipped gives
				// UpdateEnergy(-5). This runs whatever currentApiRequest holds.
				GameManager.Instance.gameSessionHandler.UpdateEnergy(-energyConsumeValue);
		}


		#endregion


		#region Update battle start status

		/// <summary>
		/// After UpdateBattleStartStatus resets the counter, the first failure raises it to 1 and
		/// resends the request. A failure of that resend raises it to 2 and stops. The resend
		/// reports to OnUpdateStartbattleStatusComplete, not to the original caller, who was
		/// already called back.
		/// </summary>
		private void retryFailedRequestForBattleStartStatus ()
		{
				Debug.Log ("retryFailedRequestForBattleStartStatus:");
				retryApiCount++;
				if(currentEnemyId.Length > 1 && retryApiCount <= 1  && InternetValidator.Instance.IsInternetAvailable){
						StartCoroutine (UpdateBattleStartStatusWithSk (currentEnemyId, OnUpdateStartbattleStatusComplete));
				}
				
		}

		private void OnUpdateStartbattleStatusComplete(){
				GameManager.Instance.pvpController.OnUpdateStartbattleStatusComplete ();
		}

		public void UpdateBattleStartStatus (string username, OnSkPvpOperationsCompletion _callback)
		{
				// The opponent is saved and the counter reset before the request starts, so a
				// retry resends this opponent with a fresh single retry.
				currentEnemyId = username;
				retryApiCount = 0;
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (UpdateBattleStartStatusWithSk (username, _callback));
				} else {
						// Offline, this status reaches an empty case in SKStatusCallback and the
						// callback is not invoked, so the caller gets no completion.
						currentApiRequest = PVPAPIStatus.PVP_UPDATE_BATTLE_START_FAILED;
						SKStatusCallback (PVPAPIStatus.PVP_UPDATE_BATTLE_START_FAILED);
				}
		}




		/// <summary>
		/// Starts a PvP battle on the server. Tournament, push and duplicate-check flags are fixed
		/// at "0". isBot becomes "1" when either bot flag on the pvp controller is set. The
		/// returned battle id is kept for the end report.
		/// </summary>
		IEnumerator UpdateBattleStartStatusWithSk (string user, OnSkPvpOperationsCompletion callBack = null)
		{
				string userid = Username;
				string enemyId = user;
				string isTournament = "0";
				string isBot = "0";
				string sendPush = "0";
				string message = "You are under attack !!";
				string duplicateCheck = "0";
				if (GameManager.Instance.pvpController.isBotGameplay || GameManager.Instance.pvpController.isPvpBotGamePlay) {
						isBot = "1";
						
				}
				// Cleared before the request, so a failed or refused start leaves the end report
				// with an empty battleId.
				currentBattleId = string.Empty;
				var url = GameConstants.URL_PREFIX + "/battle/startPvPBattle.json?username=" + userid + "&neighbour=" + enemyId + "&isTournament=" + isTournament + "&isBot=" + isBot + "&push=" + sendPush + "&message=" + message + "&appVersion=" + WWW.EscapeURL (GameManager.Instance.currentGameVersion) + "&duplicateCheck=" + duplicateCheck;
				using (WWW www = new WWW(url)) {
						yield return www;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;
												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												string status = dict ["status"] as string;
												// The id is kept only when the parsed status field
												// is exactly "success", even after IsAPISuccess has
												// passed.
												if (status == "success") {
														currentBattleId = dict ["battleId"] as string;
												}
												Debug.Log ("battle start success:" + dict["status"]);
												Debug.Log ("currentBattleId:" + currentBattleId);
												// The callback runs on every path. On failures it
												// runs before the single retry is attempted.
												if(callBack!=null)
												{
														callBack.Invoke();
												}
										} else {
												if(callBack != null){
														callBack.Invoke();
												}
												Debug.Log ("update battle start failed" + www.error + www.text);
												retryFailedRequestForBattleStartStatus ();           
										}
								} else {
										if(callBack != null){
												callBack.Invoke();
										}
										Debug.Log ("update battle start failed" + www.error + www.text);
										retryFailedRequestForBattleStartStatus ();
								}
						} else {
								if(callBack!=null)
								{
										callBack.Invoke();
								}
								Debug.Log ("update battle start failed" + www.error + www.text);
								retryFailedRequestForBattleStartStatus ();
						}
				}
		}

		#endregion


		#region Update battle end status

		/// <summary>
		/// Same single-retry rule as the start helper, applied to battleWinStatus, with results
		/// reported to OnUpdateBattleResultComplete.
		/// </summary>
		private void retryFailedRequestForBattleEndStatus ()
		{
				Debug.Log ("retryFailedRequestForBattleEndStatus");
				retryApiCount++;
				if (battleWinStatus.Length > 1 && retryApiCount <= 1 && InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (UpdateBattleEndStatusWithSk (battleWinStatus, OnUpdateBattleResultComplete));
				}
		}
		private void OnUpdateBattleResultComplete(){
				GameManager.Instance.pvpController.OnUpdateBattleResultComplete ();
		}

		public void UpdateBattleEndStatus (string status, OnSkPvpOperationsCompletion _callback)
		{
				// Saved before sending so that the retry helper can resend the same result.
				battleWinStatus = status;
				retryApiCount = 0;
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (UpdateBattleEndStatusWithSk (status, _callback));
				} else {
						currentApiRequest = PVPAPIStatus.PVP_UPDATE_BATTLE_END_FAILED;
						// Offline, this status has no case in SKStatusCallback, so it is only
						// logged and the callback never runs.
						SKStatusCallback (PVPAPIStatus.PVP_UPDATE_BATTLE_END_FAILED);
				}
		}


		/// <summary>
		/// Reports the battle outcome together with the pvp controller's intel, honor points,
		/// opponent id and star rating. The stars are sent as damageStatus. The battleId comes from
		/// currentBattleId and is empty if the start request failed.
		/// </summary>
		IEnumerator UpdateBattleEndStatusWithSk (string status, OnSkPvpOperationsCompletion callBack = null)
		{
				string userid = Username;
				string battleStatus = status;
				string challengeId = currentBattleId;
				string sendPush = "0";
				string message = "0";
				string intel = GameManager.Instance.pvpController.pvpIntel.ToString ();
				string honorPoints = GameManager.Instance.pvpController.pvpHonorPoints.ToString ();
				string oppId = GameManager.Instance.pvpController.currentOpponentId;
				string starRating = GameManager.Instance.pvpController.pvpStars.ToString ();

				var url = GameConstants.URL_PREFIX + "/battle/endPvPBattle.json?username=" + Username + "&status=" + battleStatus + "&push=" + sendPush + "&message=" + message + "&battleId=" + challengeId + "&neighbour=" + oppId + "&intel=" + intel + "&damageStatus=" + starRating + "&honorPoints=" + honorPoints;
				Debug.Log ("update battle end");
				using (WWW www = new WWW(url)) {
						yield return www;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;

												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												// Success only logs the returned status. The
												// callback runs on every path, and failures also
												// attempt the single retry.
												Debug.Log ("battle end  successfully" + dict ["status"]);
												if(callBack != null){
														callBack.Invoke();
												}
										} else {
												if(callBack != null){
														callBack.Invoke();
												}
												Debug.Log ("update battle end failed" + www.error + www.text);
												retryFailedRequestForBattleEndStatus ();
										}
								} else {
										if(callBack != null){
												callBack.Invoke();
										}
										Debug.Log ("update battle end failed" + www.error + www.text);
										retryFailedRequestForBattleEndStatus ();
								}
						} else {
								Debug.Log ("update battle end failed" + www.error + www.text);
								if(callBack != null){
										callBack.Invoke();
								}
								retryFailedRequestForBattleEndStatus ();
						}
				}
		}

		#endregion

		#region CHECK ONLINE STATUS



		public void CheckOnlineStatusForUser (string username, OnSkPvpOperationsCompletion _callback)
		{
				if (InternetValidator.Instance.IsInternetAvailable) {
						// Offline, the failure status has no case in SKStatusCallback, so nothing
						// beyond the log happens and the callback does not run.
						StartCoroutine (CheckOnlineStatusForUserWithSk (username, _callback));
				} else {
						currentApiRequest = PVPAPIStatus.PVP_CHECK_ONLINE_STATUS_FAILED;
						SKStatusCallback (PVPAPIStatus.PVP_CHECK_ONLINE_STATUS_FAILED);
				}
		}


		/// <summary>
		/// Asks whether a user is online, always with an empty battleId. Its timer status falls
		/// into the log-only branch. The callback runs once the response arrives, whatever the
		/// outcome, and receives no result because the parsed data is not stored.
		/// </summary>
		IEnumerator CheckOnlineStatusForUserWithSk (string username, OnSkPvpOperationsCompletion callBack = null)
		{
				string userid = string.Empty;
				string battleId = string.Empty;
				string url = GameConstants.URL_PREFIX + "/battle/checkOnline.json?username=" + username + "&battleId=" + battleId;

				using (WWW www = new WWW(url)) {
						timeOutCoroutine = StartCoroutine (SetTimeOutForRequest (www, PVPAPIStatus.PVP_CHECK_ONLINE_STATUS_FAILED, null));
						yield return www;
						if (www != null) {
								if (timeOutCoroutine != null) {
										StopCoroutine (timeOutCoroutine);
										timeOutCoroutine = null;
								}

								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;

												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												if (callBack != null) {
														callBack ();
												}
										} else {
												if (callBack != null)
														callBack ();
										}
								} else {
										if (callBack != null)
												callBack ();
								}
						} else {
								if (callBack != null)
										callBack ();
						}
				}
		}

		#endregion


		#region Get Battle Logs
		//battlelog api
		public void GetBattleLogs (OnSkPvpOperationsCompletion _callback)
		{
				// Offline, the failure status is only logged and the callback is not invoked.
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (GetBattleLogsForUserWithSk (Username, _callback));
				} else {
						currentApiRequest = PVPAPIStatus.PVP_GET_BATTLE_LOGS_FAILED;
						SKStatusCallback (PVPAPIStatus.PVP_GET_BATTLE_LOGS_FAILED);
				}
		}


		/// <summary>
		/// Requests up to 10 battle log entries from timestamp 0. On success the whole parsed
		/// response replaces pvpController.offlineBattleLogs. On failure the previous value is
		/// kept, and the callback runs on every path.
		/// </summary>
		IEnumerator GetBattleLogsForUserWithSk (string username, OnSkPvpOperationsCompletion callBack = null)
		{
				String userid = Username;
				String battleId = string.Empty;
				String limit = "10";
				String ts = "0";
				var url = GameConstants.URL_PREFIX + "/battle/battle-info.json?username=" + username + "&limit=" + limit + "&fromTS=" + ts;
				using (WWW www = new WWW(url)) {
						yield return www;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;
												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												GameManager.Instance.pvpController.offlineBattleLogs = dict;

												if (callBack != null) {
														callBack ();
												}
										} else {
												if (callBack != null)
														callBack ();
										}
								} else {
										if (callBack != null)
												callBack ();
								}
						} else {
								if (callBack != null)
										callBack ();
						}
				}
		}	
				


		public void GetBattleAttackLogs (OnSkPvpOperationsCompletion _callback)
		{
				// Offline, the failure status is only logged and the callback is not invoked.
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (GetBattleAttackLogsForUserWithSk (Username, _callback));
				} else {
						currentApiRequest = PVPAPIStatus.PVP_GET_BATTLE_ATTACK_LOGS_FAILED;
						SKStatusCallback (PVPAPIStatus.PVP_GET_BATTLE_ATTACK_LOGS_FAILED);
				}
		}

		/// <summary>
		/// Same request shape as the battle logs, but against attackedList. On success the parsed
		/// response replaces pvpController.attackedUsers; otherwise it is left unchanged.
		/// </summary>
		IEnumerator GetBattleAttackLogsForUserWithSk (string username, OnSkPvpOperationsCompletion callBack = null)
		{
				String userid = Username;
				String battleId = string.Empty;
				String limit = "10";
				String ts = "0";
				var url = GameConstants.URL_PREFIX + "/battle/attackedList.json?username=" + username + "&limit=" + limit + "&fromTS=" + ts;
				using (WWW www = new WWW(url)) {
						yield return www;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;

												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												GameManager.Instance.pvpController.attackedUsers = dict;
												Debug.Log ("Attack logs received successfully");
												if (callBack != null) {
														callBack ();
												}
										} else {
												if (callBack != null)
														callBack ();
												Debug.Log ("Attack logs fetching failed");
										}
								} else {
										if (callBack != null)
												callBack ();
										Debug.Log ("Attack logs fetching failed");
								}
						} else {
								if (callBack != null)
										callBack ();
								Debug.Log ("Attack logs fetching failed");
						}
				}
		}


		#endregion
		#region UPLOAD SESSION

		/// <summary>
		/// Cleared in Start and at each battle start, set from a successful start response or by a
		/// revenge request. It is read by the battle-end report and by the replay upload after a
		/// successful session upload.
		/// </summary>
		public string currentBattleId;
		/// <summary>
		/// Zips the session files synchronously and only then starts the upload, so the archive is
		/// complete before it is read. Clearing callBack means the upload itself calls back no
		/// caller. Its only follow-up is the success status, which triggers the replay upload.
		/// </summary>
		public void uploadPvpSession ()
		{
				ZipTheSessionFiles ();
				callBack = null;
				StartCoroutine (uploadToServer ());



		}

		/// <summary>
		/// Posts the zipped session as multipart form data. The file goes under the field
		/// "staticFile" with the name GameSession.zip. If PVPSession.zip is missing, the form is
		/// sent without a file.
		/// </summary>
		IEnumerator uploadToServer ()
		{

				WWWForm form = new WWWForm ();

				if (File.Exists (Utility.DataPathWithDirectory ("Zip") + "/PVPSession.zip")) {
						form.AddBinaryData ("staticFile", File.ReadAllBytes (Utility.DataPathWithDirectory ("Zip") + "/PVPSession.zip"), "GameSession.zip");
				}
				string url = GetURLStringForSessionUpload ();
				using (WWW w = new WWW (url, form)) {
						// With this status the timer reaches the log-only branch, so a slow upload
						// is never cut short by it.
						timeOutCoroutine = StartCoroutine (SetTimeOutForRequest (w, PVPAPIStatus.PVP_UPLOAD_SESSION_FAILED, null));
						yield return w;
						if (w != null) {
								if (timeOutCoroutine != null) {
										StopCoroutine (timeOutCoroutine);
										timeOutCoroutine = null;
								}
								string result = w.text;
								if (string.IsNullOrEmpty (w.error)) {
										if (SKApiHandler.IsAPISuccess (result)) {
												bool updatedTimeStamp = false;
												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (result) as Dictionary<string, object>;
												Debug.Log ("PVP opp session _ uploadToServer _status:" + dict ["status"]);
												// Triggers UploadReplayForBattleId with
												// currentBattleId. The callBack checks that follow
												// read the shared field, so they run only if another
												// request has set it since uploadPvpSession cleared
												// it.
												SKStatusCallback (PVPAPIStatus.PVP_UPLOAD_SESSION_SUCCESS);
												if (callBack != null) {
														callBack ();
												}
										} else if (callBack != null) {
												callBack ();
										}
								} else if (callBack != null) {
										callBack ();
								}
						} else if (callBack != null) {
								callBack ();
						}
				}
		}

		private string GetURLStringForSessionUpload ()
		{
				string sessionURLString = null;
				// Both username and udid carry the opponent id, so the session is stored under the
				// opponent and not the local user.
				sessionURLString = GameConstants.URL_PREFIX + "/users/add-static-session.json?username=" + GameManager.Instance.pvpController.currentOpponentId;

				var activeBase = 1;
				var level = GameManager.Instance.gameSessionHandler.pvpGameSession.level;
				var badges = GameManager.Instance.gameSessionHandler.pvpGameSession.badges;
				string profileName = GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName;
				sessionURLString += "&name=" + WWW.EscapeURL (Convert.ToString (GameManager.Instance.pvpController.oppName)) + "&score=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.xp.ToString ()) + "&level=" + WWW.EscapeURL (level.ToString ()) + "&points=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.xp.ToString ()) + "&badges=" + WWW.EscapeURL (badges.ToString ()) + "&intel=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.intel.ToString ()) + "&shieldEndTime=" +
						WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.shieldEndTime.ToString ()) + "&honorPoints=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints.ToString ()) + "&appVersion=" + WWW.EscapeURL (GameManager.Instance.currentGameVersion) + "&deviceName=" + WWW.EscapeURL (GameManager.Instance.pvpController.oppDeviceName) + "&fbname=" + WWW.EscapeURL (string.Empty) + "&facebookId=" + WWW.EscapeURL (string.Empty) + "&facebooknm=" + WWW.EscapeURL (string.Empty) + "&activeBase=" + WWW.EscapeURL ("1") + "&manuallyModified=" + WWW.EscapeURL ("1") + "&profileName=" + profileName + "&udid=" + WWW.EscapeURL (GameManager.Instance.pvpController.currentOpponentId) + "&weeklyHonorPoints=" + WWW.EscapeURL (GameManager.Instance.gameSessionHandler.pvpGameSession.weeklyHonorPoints.ToString ());

				return sessionURLString;
		}



		/// <summary>
		/// Builds PVPSession.zip from the files that the session download unzipped into
		/// LocalDB/PvpUsers. GameSession.json and BaseSession1.json are always listed, and
		/// InactiveBase1.json is added only when it exists.
		/// </summary>
		private void ZipTheSessionFiles ()
		{
				if (File.Exists (Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/InactiveBase1.json")) {
						string[] files = new string[3]{ Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/GameSession.json",
								Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/BaseSession1.json", Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/InactiveBase1.json" };
						ZipUtil.Zip (Utility.DataPathWithDirectory ("Zip") + "/PVPSession.zip", files);
				} else {
						string[] files = new string[2]{ Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/GameSession.json",
								Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/BaseSession1.json" };
						ZipUtil.Zip (Utility.DataPathWithDirectory ("Zip") + "/PVPSession.zip", files);

				}
		}


		#endregion


		#region Update Revenge Status

		public void UpdateRevengeStatus (string username, string battleId, OnSkPvpOperationsCompletion _callback)
		{
				// Offline, the failure status is only logged and the callback is not invoked.
				if (InternetValidator.Instance.IsInternetAvailable) {
						StartCoroutine (UpdateRevengeStatusWithSK (username, battleId, _callback));
				} else {
						currentApiRequest = PVPAPIStatus.PVP_UPDATE_REVENGE_STATUS_FAILED;
						SKStatusCallback (PVPAPIStatus.PVP_UPDATE_REVENGE_STATUS_FAILED);
				}
		}


		IEnumerator UpdateRevengeStatusWithSK (string username, string battleId, OnSkPvpOperationsCompletion callBack = null)
		{
				string url = GameConstants.URL_PREFIX + "/battle/revenge.json?username=" + username + "&battleId=" + battleId;
				// Set before the request is sent, so a later battle-end report uses this battle id
				// even if the revenge request fails.
				currentBattleId = battleId;
				using (WWW www = new WWW(url)) {
						yield return www;
						if (www != null) {
								if (string.IsNullOrEmpty (www.error)) {
										if (SKApiHandler.IsAPISuccess (www.text)) {
												bool updatedTimeStamp = false;
												Dictionary<string, object> dict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
												// The parsed response is not kept. The callback runs
												// on every path, success or failure.
												if (callBack != null)
														callBack ();
										}
										else if (callBack != null)
												callBack ();
								} else
								if (callBack != null)
										callBack ();
						}
						else if (callBack != null)
								callBack ();
				}
		}
		#endregion

}
