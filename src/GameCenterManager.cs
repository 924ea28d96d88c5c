/*
 * Wraps Google Play Games sign-in, leaderboards and achievements behind Unity's Social API.
 * AuthenticateUser activates the platform and starts a timeout coroutine on GameManager.Instance.
 * It then either reports an already signed-in user at once or waits for
 * Social.localUser.Authenticate. Whichever of the timeout or the sign-in result comes first
 * reports to the caller. gameCenterStatus, gameCenterId and timeOutCoroutine are the state shared
 * between these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;


[Serializable]
public class GameCenterManager {


		#region Initialization

		/// <summary>
		/// Starts at NONE and is set to AUTH_SUCCESS or AUTH_FAILED by the sign-in result or by the
		/// timeout.
		/// </summary>
		public GCStatus gameCenterStatus = GCStatus.NONE;
		public string gameCenterId = string.Empty;

		public string testGameCenterName = string.Empty;
		/// <summary>
		/// Handle of the pending timeout; null means the timeout has already fired or was stopped,
		/// and the sign-in callback relies on that to tell the two apart.
		/// </summary>
		Coroutine timeOutCoroutine;
		/// <summary>
		/// Static, so one running total is shared by every instance; only UpdateAchievementProgress
		/// changes it.
		/// </summary>
		static int prog;

		/// <summary>
		/// Runs on GameManager.Instance because this class is not a MonoBehaviour and cannot host
		/// coroutines itself.
		/// </summary>
		IEnumerator SetTimeOutForRequest(Action<bool> callBack)
		{
				yield return new WaitForSeconds(GameConstants.REQUEST_TIMEOUT);
				gameCenterStatus =  GCStatus.AUTH_FAILED;
				// Cleared before calling back so a later sign-in result can detect that failure
				// was already reported.
				timeOutCoroutine = null;
				if(callBack != null)
				{
						callBack(false);
						// Clears only this coroutine's own copy; a late Authenticate callback sees
						// timeOutCoroutine cleared and does not report again.
						callBack = null;
						Debug.LogError("***** GameCenterManager Time Out **** ");
				}
		}

		void StopTimeOutForRequest()
		{
				if(timeOutCoroutine != null)
				{
						// Stopped through GameManager.Instance, the same object that started it.
						GameManager.Instance.StopCoroutine(timeOutCoroutine);
						timeOutCoroutine = null;
				}
		}


	/// <summary>
	/// Authenticate user to gamecenter
	/// </summary>
	/// <param name="callBack">param name="callBack", it return true on success and false otherwise</param>
	public void AuthenticateUser(Action<bool> callBack = null)
		{
				// Setup the configuration
				PlayGamesClientConfiguration config =
						new PlayGamesClientConfiguration.Builder()
						.Build();
				
				// Setup the Plugin
				PlayGamesPlatform.InitializeInstance(config);
				PlayGamesPlatform.DebugLogEnabled = true;
				PlayGamesPlatform.Activate();


				// The timeout starts before the branch below, so both the already-signed-in path
				// and the Authenticate callback must stop it.
				timeOutCoroutine =  GameManager.Instance.StartCoroutine(SetTimeOutForRequest(callBack));
				Debug.LogError("********************* Authenticate Start **** ");
				// Already signed in: fill in the id and name and report success immediately
				// without calling Authenticate.
				if(IsUserAuthenticated())
				{
						StopTimeOutForRequest();
						Debug.LogError("********************* Already Authentication ");
						gameCenterId = Social.localUser.id;
						gameCenterStatus =  GCStatus.AUTH_SUCCESS;
						if(GameManager.Instance.gameSessionHandler != null)
						GameManager.Instance.gameSessionHandler.userInfo.profileName = Social.localUser.userName;
						if(callBack != null)
						{
				
								callBack(true);
								callBack = null;
						}
						return;
				}




				Social.localUser.Authenticate((bool success) =>
			{
				// If the timeout already reported false, drop the callback so the caller is not
				// told twice; status and id are still updated below.
				if(timeOutCoroutine == null)
					callBack = null;
				StopTimeOutForRequest();
				if (success)
				{
					Debug.LogError("********************* Authentication successful");
					string userInfo = "Username: " + Social.localUser.userName + "\nUser ID: " + Social.localUser.id + "\nIsUnderage: " + Social.localUser.underage;
					gameCenterId = Social.localUser.id;
					gameCenterStatus =  GCStatus.AUTH_SUCCESS;
					
					if(GameManager.Instance.gameSessionHandler != null)
						GameManager.Instance.gameSessionHandler.userInfo.profileName = Social.localUser.userName;

					if(callBack != null)
					{
						callBack(true);
						callBack = null;
					}
					AddSignInOutAnalytics(1);
				}
				else
				{
					Debug.LogError("****************** Authentication failed");
					gameCenterStatus =  GCStatus.AUTH_FAILED;
					if(callBack != null)
					{
						callBack(false);
						callBack = null;
					}
				}
			});
		}

		#endregion
		#region Leader Board Api's
		
		public void ReportLeaderboardScore(long score, string leaderboardID)
		{
			Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);

			Social.ReportScore(score, leaderboardID, (bool success) => {Debug.Log(success ? "Reported score successfully" : "Failed to report score");});
		}

		public void ShowLeaderBoardDeafultUI()
		{
				Social.ShowLeaderboardUI();
		}

		#endregion
		#region Achievements API's
		
		
		public void UpdateAchievementWithScore(string achievementID, double score)
		{
			// GetAchievementProgressForId returns 10 for any id and score, so each call reports
			// progress 10.
			double progress = GetAchievementProgressForId(achievementID, score);

			ReportAchievementProgress(achievementID, progress);
		}

		
		public void ReportAchievementProgress(string achievementID, double progress)
		{
			Debug.Log("Reporting Progress " + progress + " achievementID " + achievementID);
			Social.ReportProgress(achievementID, progress, (bool success) => { Debug.Log(success ? "Reported Progress successfully" : "Failed to report Progress"); });
			
		}
		
		/// <summary>
		/// Adds steps through the Play Games API directly instead of reporting a percentage; the
		/// callback logs the same message whether or not it succeeded.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps)
		{
			PlayGamesPlatform.Instance.IncrementAchievement(achievementID, steps, success =>
			                                                {
				Debug.Log("IncrementAchievement steps " + steps + " achievementID " + achievementID);
			});
		}
		
		
		/// <summary>
		/// Ignores both arguments.
		/// </summary>
		double GetAchievementProgressForId(string achievementID, double score)
		{
				return 10;
		}
		

		/// <summary>
		/// Logs each achievement's id, percent, completed flag and last report date, or a single
		/// message when the array is empty.
		/// </summary>
		void LoadAchievements()
		{
			Social.LoadAchievements(achievements =>
			{
				if (achievements.Length > 0)
				{
					Debug.Log("Got " + achievements.Length + " achievement instances");
					string myAchievements = "My achievements:\n";
					foreach (IAchievement achievement in achievements)
						myAchievements += "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " + achievement.lastReportedDate + "\n";
					Debug.Log(myAchievements);
				}
				else
					Debug.Log("No achievements returned");
			});
		}
		
		void LoadAchievementDescriptions()
		{
			Social.LoadAchievementDescriptions(descriptions =>
			{
				if (descriptions.Length > 0)
				{
					Debug.Log("Got " + descriptions.Length + " achievement descriptions");
					string myAchievements = "Achievement Descriptions:\n";
					foreach (IAchievementDescription description in descriptions)
						myAchievements += "\t" + description.id + " " + description.title + " " + description.unachievedDescription + "\n";
					Debug.Log(myAchievements);
				}
				else
					Debug.Log("Failed to load achievement descriptions");
			});
			
		}

		/// <summary>
		/// Opens the achievements screen only for a signed-in user; otherwise shows an OK alert
		/// asking for Google login.
		/// </summary>
		public void ShowAchivementsDeafultUI()
		{
			if(Social.localUser.authenticated)
			{	
				Social.ShowAchievementsUI();
	
				Dictionary<string,object> transactionDict = new Dictionary<string, object>();
				
				string source = String.Empty;
				source = "GooglePlay";
				if(!String.IsNullOrEmpty(source))
					transactionDict.Add("sourceType",source);
			
			}
			else
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Alert","Need Google Login",null,null,AlertType.NormalOkAlert);
			}
		}
		void AddSignInOutAnalytics(int status) //(status => 0 == signedOut, status => 1 == signedIn)
		{
			Dictionary<string,object> dataDict = new Dictionary<string, object>();

			string source = String.Empty;
			source = "GooglePlay";
				
				
		}

		public void UpdateAchievementProgress()
		{
				// Each call adds 10 and reports the new total to both ids, e.g. 10 then 20; prog
				// is never reset or capped here, so after ten calls it goes past 100.
				prog += 10;
				ReportAchievementProgress("st_5_1", prog);
				ReportAchievementProgress("st_25_8", prog);
		}

		public void ResetAchievements()
		{
		}
		public bool IsUserAuthenticated()
		{
				// Also used by AuthenticateUser to skip the sign-in request.
				return Social.localUser.authenticated;
		}
		#endregion
		

		public void SignoutUser()
		{
			// Signs out of Play Games and then logs the analytics event with status 0.
			PlayGamesPlatform.Instance.SignOut();
			AddSignInOutAnalytics(0);
		}

		#region Challegne API's

		#endregion
}
