/*
 * Runs the player's search for a PvP opponent and the battle bookkeeping around it. A search asks
 * skPvPHandler for a user list, and its completion runs GetPvpUserSession. That method picks one
 * of three sources: a scripted PvP bot session for the first few searches once the base builder
 * reaches StageII, a local bot from botsList when the server list is empty, or the head of the
 * server list. A server opponent's session is downloaded and then played through PlayPvpSession.
 * NextPvpSession moves through whichever source is active. The flags, indices and
 * currentOpponentId/currentGuestName are shared state that later calls read, such as
 * UpdateStartbattleStatus, UpdateBattleResult and UpdatePvpOpponentSession. Start must run first,
 * because it loads the bot lists that the search methods index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class PVPController : MonoBehaviour
{

    /// <summary>
    /// Created from a prefab in LoadAnimation only if nothing was assigned, and destroyed in
    /// OnDestroy. Its PvPSearchAnimation component is told "Abort" whenever a search gives up.
    /// </summary>
    public GameObject searchAnimObj = null;
    /// <summary>
    /// Local fallback bots used when the server returns no users; PerformBotGamePlay indexes this
    /// array with botIndex.
    /// </summary>
    public BotUserListModal botList;
    /// <summary>
    /// Parsed from the same JSON as botList, but as a separate instance. PerformPVPBotGamePlay
    /// indexes it with pvpBotIndex - 1.
    /// </summary>
    public BotUserListModal pvpBots;
    public bool isBotGameplay = false;
    public bool isPvpBotGamePlay = false;
    /// <summary>
    /// Position in botList.users. CheckAndProceedBotGameplay resets it to 0, and NextPvpSession
    /// advances it and checks it against the array length.
    /// </summary>
    public int botIndex = 0;
    /// <summary>
    /// Number of scripted bot battles started so far. Every increment is copied into
    /// userInfo.pvpBotBattleCount, and RefreshBotsList reads it back from there, so the progression
    /// survives a restart.
    /// </summary>
    public int pvpBotIndex = 0;
    /// <summary>
    /// Parallel to botNames: the same index gives a bot's id and its display name.
    /// </summary>
    private List<string> botIds;
    private List<string> botNames;

    /// <summary>
    /// Whatever is set in the inspector is overwritten in Start with the GameManager's handler.
    /// </summary>
    public SKPvPHandler skPvPHandler = null;
    [System.NonSerialized]
    public string currentOpponentId;
    [System.NonSerialized]
    public string currentGuestName;
    [System.NonSerialized]
    public string oppName;
    [System.NonSerialized]
    public string oppDeviceName;
    [System.NonSerialized]
    public Dictionary<string, object> offlineBattleLogs;
    [System.NonSerialized]
    public Dictionary<string, object> attackedUsers;

    /// <summary>
    /// Set when a revenge session finishes downloading. While it is set, UpdateStartbattleStatus
    /// skips the server start call; UpdateBattleResult and GetRandomPVPusers clear it.
    /// </summary>
    [System.NonSerialized]
    public bool isRevengeBattle = false;
    [System.NonSerialized]
    public long currentGuestTotalIntel = 0;
    [System.NonSerialized]
    public bool pvpSearchAnimRunning = false;
    [System.NonSerialized]
    public int pvpResult = 0;
    [System.NonSerialized]
    public int pvpStars = 0;
    [System.NonSerialized]
    public int pvpHonorPoints = 0;
    [System.NonSerialized]
    public long pvpIntel = 0;
    [System.NonSerialized]
    public int pvpMissionRetryCount = 0;
    /// <summary>
    /// oppId and batId carry the revenge target from CanStartPvpRevengeBattle to its download
    /// callback.
    /// </summary>
    string oppId;
    string batId;
    public delegate void PvPSearchDidStart();
    /// <summary>
    /// Raised when a search begins so that listeners can react, for example by showing the search
    /// animation. NextPvpSession raises it only when showAnim is true.
    /// </summary>
    public event PvPSearchDidStart OnPvPSearchStart;
    /// <summary>
    /// Cost comes from skDataHolder for the player's current security room level.
    /// </summary>
    public long pvpSearchCost()
    {
        var level = GameManager.Instance.gameSessionHandler.FetchLevel();
        var cost = GameManager.Instance.skDataHolder.GetSearchCostForSecurityRoomLevel(level);
        return cost;
    }
    // Use this for initialization
    void Start()
  {
      // Resets all battle state, defers creation of the search canvas to the end of the frame,
      // then loads the bot lists.
      isBotGameplay = false;
      skPvPHandler = GameManager.Instance.skPvPHandler;

      StartCoroutine(LoadAnimation());
      
      currentOpponentId = string.Empty;
      currentGuestName = string.Empty;
      
      offlineBattleLogs = new Dictionary<string, object>(); 
      attackedUsers = new Dictionary<string, object>(); 
      isRevengeBattle = false;
      pvpResult = 0;
      pvpStars = 0;
      pvpHonorPoints = 0;
      pvpIntel = 0;
      pvpMissionRetryCount = 0;
      RefreshBotsList();
  }

        /// <summary>
        /// Loads the bot list JSON from Resources. If the asset is missing it returns before
        /// botList, pvpBots, botIds and botNames are assigned.
        /// </summary>
        void RefreshBotsList()
        {
            string path = "DataFiles/BotUsers/botsList";

            TextAsset botsList = Resources.Load<TextAsset>(path) as TextAsset;
            if(botsList == null)
            {
                return;
            }
            
            // Parsing twice gives two independent objects, so botList and pvpBots never share one
            // array.
            botList = JsonUtility.FromJson<BotUserListModal>(botsList.text);
            pvpBots = JsonUtility.FromJson<BotUserListModal>(botsList.text);
            pvpBotIndex = GameManager.Instance.gameSessionHandler.userInfo.pvpBotBattleCount;
            botIds = new List<string>();
            botNames = new List<string>();
            //pvp botsIds
           botIds.Add("92d5c4e4681748ad83572f050edf1e4d");
           botIds.Add("e87a4073be174cb78937780d6fff50fb");
           botIds.Add("0334add9c8af46f4a4539f1dbca401d2");
           botIds.Add("77533d1da41042e5a30979919926c71d");
           botIds.Add("8b06e93b1e9b42f2bfb80ae2ca5a7aee");
           botIds.Add("036cc5bcb1fc46eba7f1ac71fcc1a223");
           botIds.Add("97f7f40305ab41589c488d58ed4b15f0");
           botIds.Add("ea0a2dd714114add8b120742d65a4258");
           botIds.Add("58890e28e30e46aa96e8bbe09f4ffa62");
           botIds.Add("690d76519335454db1a68dc7ba006ba8");

           // Names pair with botIds by position, so both lists must keep the same length and
           // order. PerformPVPBotGamePlay and LoadPvPTutorialSession use one index for both.
           botNames.Add("Unstoppable_viking");
           botNames.Add("DeathStar");
           botNames.Add("Steeriks");
           botNames.Add("LeDiablo");
           botNames.Add("Pablo_Escobar");
           botNames.Add("TechTeck");
           botNames.Add("Toxin");
           botNames.Add("Wicked_Killer");
           botNames.Add("WolfConsole");
           botNames.Add("Trickster");
        }
	
        /// <summary>
        /// Starts a fresh server search. It clears any revenge or opponent state, raises the search
        /// event and requests users. Completion goes through OnPvpUsersListDownloadComplete to
        /// GetPvpUserSession.
        /// </summary>
        public void GetRandomPVPusers()
        {
            isRevengeBattle = false;
            GameManager.Instance.levelStates.LevelType = LOADED_LEVEL_TYPE.PVP;
            currentOpponentId = string.Empty;
            currentGuestName = string.Empty;
            
            if(OnPvPSearchStart != null)
            {
               OnPvPSearchStart();
            }

            skPvPHandler.getPvpUsers( new OnSkPvpOperationsCompletion(OnPvpUsersListDownloadComplete) );
        }

        /// <summary>
        /// Starts the tutorial battle against the bot at index 1 of the paired lists, without any
        /// server call. The session file is chosen by the current tutorial step: "bot1" on the
        /// "PVP-Open" step and "bot2" on any other step.
        /// </summary>
        public void LoadPvPTutorialSession()
        {
            GameManager.Instance.levelStates.LevelType = LOADED_LEVEL_TYPE.PVP;
            currentOpponentId = botIds[1]; 
            currentGuestName = botNames[1];
            
              if(OnPvPSearchStart != null)
              {
                 OnPvPSearchStart();
              }
            var tutorialStepLocation = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if(tutorialStepLocation.Equals("PVP-Open"))
            {
                GameManager.Instance.gameSessionHandler.pvpGameSession = GameSession.LoadFromPvPTutorialFile("bot1");
            }
            else
            {
                GameManager.Instance.gameSessionHandler.pvpGameSession = GameSession.LoadFromPvPTutorialFile("bot2");
            }
            // The session is saved to the replay path before the Mission scene loads, which is the
            // same order every battle start in this class follows.
            MissionBaseModel.SavePvpSessionToReplayPath(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);
            GameManager.Instance.LoadScene("Mission",string.Empty, LOADED_LEVEL_TYPE.PVP, 2.5f);
        }

        private void OnPvpUsersListDownloadComplete()
        {
            GetPvpUserSession();
        }


        /// <summary>
        /// Decision order: scripted bots first, then local bots when the server list is empty, then
        /// the server list head. Example: with pvpBotIndex 0 at StageII it becomes 1, and
        /// pvpBots.users[0] is played. The &lt;= 4 test lets this path start at most five scripted
        /// battles.
        /// </summary>
        public void GetPvpUserSession()
        {
            isPvpBotGamePlay = false;
            isBotGameplay = false;
            if(pvpBotIndex <= 4 && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage ==  GameSession.BaseBuilderStages.StageII)
            {
                isPvpBotGamePlay = true;
                pvpBotIndex++;
                GameManager.Instance.gameSessionHandler.userInfo.pvpBotBattleCount = pvpBotIndex;
                CheckAndProceedPVPBotGameplay();
                return;
            }
            
            
            // An empty or missing server list starts the local bot sequence from its first entry.
            if (skPvPHandler.pvpUserList == null ||skPvPHandler.pvpUserList.Count == 0 )
            {
                CheckAndProceedBotGameplay();
                return;
            }
            
            // Always takes the head of the list. Only PopUserFromList shrinks it, so skipping a
            // user means popping first.
            Dictionary<string, object> userInfo = (skPvPHandler.pvpUserList[0] as Dictionary<string, object> );
            string opponentId = userInfo["username"] as string;
            currentOpponentId = opponentId;
            currentGuestName  = userInfo["name"] as string;
            oppName  = userInfo["name"] as string;
            var scores =  userInfo["scores"] as Dictionary<string, object>;
            // profileName replaces the plain name only when the key exists and holds a non-empty
            // value.
            if(scores != null && scores.ContainsKey("profileName") && scores["profileName"] != null && scores["profileName"].ToString().Length > 0)
            {
                    currentGuestName  = scores["profileName"] as string;
            }
            // A user without scores is skipped. NextPvpSession(false) pops this entry and
            // re-enters this method without showing the animation.
            if(scores == null)
            {
                NextPvpSession(false);
                return;
            }
            oppDeviceName = scores["deviceName"] as string;
            // The opponent's session is downloaded first; the callback then calls PlayPvpSession,
            // which reads it through LoadFromPVPFile.
            skPvPHandler.DownloadPvpSession(opponentId, false, new OnSkPvpOperationsCompletion (OnPvpUsersDownloadSessionComplete) );
        }

        void OnPvpUsersDownloadSessionComplete()
        {
            PlayPvpSession();
        }

        /// <summary>
        /// Reached both after a normal server download and after a revenge download. It fires one
        /// analytics event, loads the downloaded session, saves it as the replay source and loads
        /// the Mission scene.
        /// </summary>
        public void PlayPvpSession()
        {
            var analyticsDataArchPVPStart = new Dictionary<string, object>();
            analyticsDataArchPVPStart.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
            analyticsDataArchPVPStart.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            analyticsDataArchPVPStart.Add("campaignLevel",  string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            analyticsDataArchPVPStart.Add("honorPoints",  string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            analyticsDataArchPVPStart.Add("opponentId", GameManager.Instance.pvpController.currentOpponentId);
            analyticsDataArchPVPStart.Add("opponentName", GameManager.Instance.pvpController.currentGuestName);
            // Energy is the sum of the level data energy of each selected armory. For example, two
            // armories with energy 3 and 5 report "8"; a null selection reports "0".
            int energy = 0;
            if(GameManager.Instance.gameSessionHandler.selectedArmories != null)
            {
                for(int i =0 ; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i++)
                {
                    var armoryData  = GameManager.Instance.skDataHolder.GetArmoryLevelData(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);
                    energy = energy + armoryData.energy;
                }
            }
            analyticsDataArchPVPStart.Add("energyUsed",  string.Empty + energy);
            AnalyticsManager.FireAnalyticsEvent("pvp_Battle_Revenge" ,analyticsDataArchPVPStart);
            GameManager.Instance.gameSessionHandler.pvpGameSession = GameSession.LoadFromPVPFile();
            MissionBaseModel.SavePvpSessionToReplayPath(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);
            GameManager.Instance.LoadScene("Mission",string.Empty, LOADED_LEVEL_TYPE.PVP, 2.5f);
        }

        /// <summary>
        /// Advances within whichever source is active. Scripted bots continue up to pvpBotIndex 5,
        /// local bots continue while botIndex is within botList, and the server path pops the head
        /// and tries the next user.
        /// </summary>
        public void NextPvpSession(bool showAnim)
        {
            
            if(OnPvPSearchStart != null)
            {
                if(showAnim)
                {
                    OnPvPSearchStart();
                }
                
            }
            if(isPvpBotGamePlay)
            {
                pvpBotIndex++;
                GameManager.Instance.gameSessionHandler.userInfo.pvpBotBattleCount = pvpBotIndex;
                // Example: pvpBotIndex 5 becomes 6. That fails this test, so the scripted sequence
                // ends, the animation aborts and a real server search starts.
                if( pvpBotIndex <= 5)
                {
                    PerformPVPBotGamePlay();
                }
                else
                {
                    if(searchAnimObj != null)
                    {
                        if(showAnim)
                        {
                            searchAnimObj.GetComponent<PvPSearchAnimation>().OnPvPSearchEnd("Abort");
                        }
                    }
                    isPvpBotGamePlay = false;
                     GetRandomPVPusers();
                }
            }
            else if(isBotGameplay)
            {
                botIndex++;
                if(botIndex < botList.users.Length)
                {
                    PerformBotGamePlay();
                }
                else
                {
                    if(searchAnimObj != null)
                    {
                        if(showAnim)
                        searchAnimObj.GetComponent<PvPSearchAnimation>().OnPvPSearchEnd("Abort");
                    }
                    // No local bots remain, so an alert is shown and dismissing it returns to the
                    // base builder.
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("noOpponentFound").ToUpper(),LocalizationManager.Instance.GetText("okay"),LocalizationManager.Instance.GetText("okay"),AlertType.NormalOkAlert ,null);
                    // OKAction removes itself from the dismiss event, so each alert leads to
                    // exactly one scene load.
                    GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += OKAction;
                }
            }
            else
            {
                // The head must be popped before GetPvpUserSession runs, otherwise the same user
                // would be picked again.
                PopUserFromList();
                GetPvpUserSession();
                // When five or fewer users remain, a new list is fetched without changing the
                // current opponent.
                if(skPvPHandler.pvpUserList.Count <= 5)
                {
                    GetNextRandomPVPusersInBackground();
                }
            }
        }
        void OKAction(bool status, bool isBack)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= OKAction;
            GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
        }

        /// <summary>
        /// Refills skPvPHandler's user list while a battle is being chosen. Nothing here reacts to
        /// its completion.
        /// </summary>
        public void GetNextRandomPVPusersInBackground()
        {
            GameManager.Instance.levelStates.LevelType = LOADED_LEVEL_TYPE.PVP;
            skPvPHandler.getPvpUsers( new OnSkPvpOperationsCompletion(OnPvpUsersListBackgroundDownloadComplete) );
        }

        private void OnPvpUsersListBackgroundDownloadComplete()
        {
           
        }
        
        IEnumerator LoadAnimation()
        {
            // Waiting for the end of the frame lets an assigned or already created searchAnimObj
            // be checked before a duplicate canvas is instantiated.
            yield return new WaitForEndOfFrame();
            
            if(searchAnimObj == null)
            {
                searchAnimObj = GameObject.Instantiate(Resources.Load("Prefabs/DevPrefabs/PVPCanvas")) as GameObject;
            }
            
        }

        public void CheckAndProceedPVPBotGameplay()
        {
            PerformPVPBotGamePlay();
        }

        public void CheckAndProceedBotGameplay()
        {
            botIndex = 0;
            PerformBotGamePlay();
        }
        /// <summary>
        /// The opponent id and name are random picks from the paired lists, and the battle layout
        /// comes from pvpBots.users[pvpBotIndex - 1]. Example: pvpBotIndex 3 loads "PVP_BOTS/" +
        /// users[2].sessionPath. If the index fails the range test, it falls back to a server
        /// search.
        /// </summary>
        public void PerformPVPBotGamePlay()
        {
            isPvpBotGamePlay = true;
            if(isPvpBotGamePlay)
            {
                int id = UnityEngine.Random.Range(0,botIds.Count);
                currentOpponentId = botIds[id];
                currentGuestName = botNames[id];
            }
            int index = pvpBotIndex - 1; 
            // With 6 users, only indices 0 to 4 pass this test.
            if(index >= 0 && index < pvpBots.users.Length-1)
            {
                var path = "PVP_BOTS/" + pvpBots.users[index].sessionPath ;
                GameManager.Instance.gameSessionHandler.pvpGameSession = LoadSessionForBotFile(path);
                MissionBaseModel.SavePvpSessionToReplayPath(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);
                GameManager.Instance.LoadScene("Mission",string.Empty, LOADED_LEVEL_TYPE.PVP, 2.5f);
            }
            else
            {
                GetRandomPVPusers();
            }
           
        }
        /// <summary>
        /// No range check is done here. Callers keep botIndex valid: CheckAndProceedBotGameplay
        /// sets it to 0, and NextPvpSession tests it against the length first.
        /// </summary>
        public void PerformBotGamePlay()
        {
            isBotGameplay = true;
            // Local bot battles have no server opponent, so the id stays empty.
            currentOpponentId = string.Empty;
            string path = botList.users[botIndex].sessionPath;
            currentGuestName = botList.users[botIndex].name;
            GameManager.Instance.gameSessionHandler.pvpGameSession = LoadSessionForBotFile(path);
            MissionBaseModel.SavePvpSessionToReplayPath(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);
            GameManager.Instance.LoadScene("Mission",string.Empty, LOADED_LEVEL_TYPE.PVP, 2.5f);
        }
        public static GameSession LoadSessionForBotFile(string botpath)
        {
            GameSession gameSession = GameSession.LoadFromBotFile(botpath);
            return gameSession;
        }

        /// <summary>
        /// Ends the search animation with "Abort" if the canvas exists.
        /// </summary>
        public void HideSearchAnim()
        {
            if(searchAnimObj != null)
            {
                searchAnimObj.GetComponent<PvPSearchAnimation>().OnPvPSearchEnd("Abort");
            }
        }
    	
        /// <summary>
        /// Runs at battle start. Replays are ignored entirely. For a revenge battle only the intel
        /// snapshot is taken, so no server start call is made and no start analytics event is
        /// fired.
        /// </summary>
        public void UpdateStartbattleStatus()
        {
            if(GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                return;
            }
            currentGuestTotalIntel = GameManager.Instance.gameSessionHandler.pvpGameSession.intel;

            if(isRevengeBattle)
            {
                return;
            }
            skPvPHandler.UpdateBattleStartStatus(currentOpponentId, new OnSkPvpOperationsCompletion(OnUpdateStartbattleStatusComplete));
        }	
        /// <summary>
        /// Fires the PvP_Battle_Start analytics event with the player's current progress and the
        /// opponent fields.
        /// </summary>
        public void OnUpdateStartbattleStatusComplete()
        {
            var analyticsDataArchPVPStart = new Dictionary<string, object>();
            analyticsDataArchPVPStart.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
            analyticsDataArchPVPStart.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            analyticsDataArchPVPStart.Add("campaignLevel",  string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            analyticsDataArchPVPStart.Add("honorPoints",  string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            analyticsDataArchPVPStart.Add("intelCount",  string.Empty + GameManager.Instance.gameSessionHandler.intel);
            analyticsDataArchPVPStart.Add("opponentId", currentOpponentId);
            analyticsDataArchPVPStart.Add("opponentName", currentGuestName);
            AnalyticsManager.FireAnalyticsEvent("PvP_Battle_Start" ,analyticsDataArchPVPStart);
        }
        /// <summary>
        /// Replays are ignored. status must be an integer string, or int.Parse throws before the
        /// server is told the result. The revenge flag is cleared right after the request is sent.
        /// </summary>
        public void UpdateBattleResult(string status)
        {
            if(GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                return;
            }

            pvpResult = int.Parse(status);
            
            skPvPHandler.UpdateBattleEndStatus(status, new OnSkPvpOperationsCompletion(OnUpdateBattleResultComplete));
            // waiting to receive response from server.
            
            isRevengeBattle = false;

        }
        /// <summary>
        /// For scripted or local bot battles, the recorded replay is uploaded after the server
        /// acknowledges the result.
        /// </summary>
        public void OnUpdateBattleResultComplete()
        {
            if(isBotGameplay || isPvpBotGamePlay )
            {
                UploadReplayForBattleId(skPvPHandler.currentBattleId);    
            }
            
        }
        /// <summary>
        /// Starts a chain: battle logs, then attack logs, then the badge refresh, then a
        /// leaderboard refresh.
        /// </summary>
        public void GetBattleLogsForPlayer()
        {
            skPvPHandler.GetBattleLogs(new OnSkPvpOperationsCompletion(OnGetBattleLogsForPlayerComplete));     
        }

        private void OnGetBattleLogsForPlayerComplete()
        {
            GetBattlesAttackedLogsForPlayer();     
        }

        public void GetBattlesAttackedLogsForPlayer()
        {
            skPvPHandler.GetBattleAttackLogs(new OnSkPvpOperationsCompletion(OnGetBattlesAttackedLogsForPlayerComplete));     
        }

        private void OnGetBattlesAttackedLogsForPlayerComplete()
        {
            refreshAttackLogBadges();
            // Invoke looks the method up by name, so renaming RefreshLeaderBoard would silently
            // stop the delayed refresh.
            Invoke("RefreshLeaderBoard",0.6f);
        }

        private void RefreshLeaderBoard()
        {
            GameManager.Instance.refreshLeagueLeaderBoards();
        }
        public void CheckOnlineStatusForUser(string user)
        {
            skPvPHandler.CheckOnlineStatusForUser(user, new OnSkPvpOperationsCompletion(OnCheckOnlineStatusForUserComplete));
        }
        private void OnCheckOnlineStatusForUserComplete()
        {

        }

        /// <summary>
        /// Scripted bot sessions are only saved locally. A real opponent's session is marked with
        /// levelOfDestruction 1, popped from the list, saved and uploaded.
        /// </summary>
        public void UpdatePvpOpponentSession()
        {
            if(isPvpBotGamePlay)
            {
                 MissionBaseModel.SavePvpSessionToFile(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);      
                 GameSession.SavePvpSessionToFile(GameManager.Instance.gameSessionHandler.pvpGameSession);   
            }
            else
            {
                GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase.levelOfDestruction = 1;
                PopUserFromList();
                SavePvpSessionAndUploadSession();
            }
        }
        public void SavePvpSessionAndUploadSession()
        {
            // Scripted bot sessions are never uploaded, even when this is called directly.
            if(isPvpBotGamePlay)
            {
                return;
            }
            if(GameManager.Instance.gameSessionHandler.pvpGameSession != null)
            {
                MissionBaseModel.SavePvpSessionToFile(GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase);      
                GameSession.SavePvpSessionToFile(GameManager.Instance.gameSessionHandler.pvpGameSession);     
                skPvPHandler.uploadPvpSession();
            }
        }
    	
        /// <summary>
        /// Replays are ignored. The result is clamped at zero; for example, intel 100 with an
        /// update of -150 gives -50, which is stored as 0.
        /// </summary>
        public void updateIntel(long intel)
        {
            if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                return;
            }
            GameManager.Instance.gameSessionHandler.pvpGameSession.intel += intel;
            if(GameManager.Instance.gameSessionHandler.pvpGameSession.intel < 0 )
            {
                GameManager.Instance.gameSessionHandler.pvpGameSession.intel = 0;
            }
        }
        /// <summary>
        /// Clamped at zero like updateIntel, but without a replay check.
        /// </summary>
        public void updateHonorPoints(int points)
        {
            GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints += points;
            if(GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints < 0 )
            {
                GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints = 0;
            }
        }
        /// <summary>
        /// Replaces the end time; it does not add to it.
        /// </summary>
        public void updateShieldTime( long time)
        {
            GameManager.Instance.gameSessionHandler.pvpGameSession.shieldEndTime = time;
        }

        public void UpdateRevengeStatus(string username , string battleId)
        {
            skPvPHandler.UpdateRevengeStatus(username , battleId, new OnSkPvpOperationsCompletion(OnUpdateRevengeStatusComplete));
        }
        
        private void OnUpdateRevengeStatusComplete()
        {
            Debug.Log("OnUpdateRevengeStatusComplete");
        }

        /// <summary>
        /// Ignored during a scripted bot battle. A null guestname keeps the current name. The ids
        /// are held in oppId/batId until the download completes.
        /// </summary>
        public void CanStartPvpRevengeBattle(string opponentId, string battleId , string guestname)
        {

            if(isPvpBotGamePlay)
            {
                return;
            }
            oppId = opponentId;
            batId = battleId;
            currentOpponentId = opponentId;
            if(guestname != null)
            {
                currentGuestName = guestname;
            }
            skPvPHandler.DownloadPvpSession(oppId, true, new OnSkPvpOperationsCompletion (OnCanStartPvpRevengeBattleComplete) );
        }
        /// <summary>
        /// Order matters: the revenge flag must be set before PlayPvpSession starts the battle, so
        /// that UpdateStartbattleStatus skips the start call.
        /// </summary>
        void OnCanStartPvpRevengeBattleComplete()
        {
            isRevengeBattle = true;
            UpdateRevengeStatus(oppId , batId);
            if(OnPvPSearchStart != null)
            {
                OnPvPSearchStart();
            }
            PlayPvpSession();
        }
        public void OnDestroy()
        {
            // Removes the canvas created by LoadAnimation together with this controller.
            if(searchAnimObj != null)
            {
                 Destroy(searchAnimObj);
            }
        }

        /// <summary>
        /// Counts new defence entries in offlineBattleLogs for the battle log badge. A status of 2
        /// adds that entry's intel and honor points and counts toward the defend quest; any other
        /// status subtracts them. The totals are applied only once per offline sync.
        /// </summary>
        public void refreshAttackLogBadges()
        {
            string attackId = GameManager.Instance.gameSessionHandler.gameSession.recentBattleAttackId;
            string defenceId = GameManager.Instance.gameSessionHandler.gameSession.recentBattleDefenceId;

            int intelGained = 0;
            int hpgained = 0;
            int battelLogBadgeAttackCount = 0;
            // With no recorded defence, only the last list entry is examined.
            if(defenceId == null || defenceId == string.Empty)
            {
                if(offlineBattleLogs.Count > 0 && offlineBattleLogs.ContainsKey("list"))
                {
                    List<object> userList = offlineBattleLogs["list"] as List<object>;
                    int count = userList.Count;
                    if(count > 0 )
                    {
                        Dictionary<string, object> item = userList[count-1] as Dictionary<string, object>;
                        GameManager.Instance.gameSessionHandler.gameSession.recentBattleAttackId = item["challengeId"].ToString();
                        int status = int.Parse(item["status"].ToString());
                        if(status == 2)
                        {
                            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.DefendSuccessInPvp, 1 ,WeaponType.None, BluePrintModel.BluePrintType.None , null);
                        }
                    }
                    // During an offline sync, the last entry becomes the recorded defence, and the
                    // badge shows 1.
                    if(GameManager.Instance.isOfflineSessionSync && count > 0 )
                    {
                         Dictionary<string, object> item = userList[count-1] as Dictionary<string, object>;
                        GameManager.Instance.gameSessionHandler.gameSession.recentBattleDefenceId = item["challengeId"].ToString();   
                        battelLogBadgeAttackCount = 1;
                        int status = int.Parse(item["status"].ToString());
                        int intel = int.Parse(item["intel"].ToString());
                        int hp = int.Parse(item["honorPoints"].ToString());
                        if(status == 2)
                        {
                                intelGained = intelGained + intel;
                                hpgained = hpgained+hp;
                                
                        }
                        else
                        {
                                intelGained = intelGained - intel;
                                hpgained = hpgained - hp;
                        }                 
                    }
                }
            }
            else
            {
                // With a recorded defence, only entries after its position count. Example: 5
                // entries with the defence at index 1 sum entries 2 to 4 and give a badge of 3. If
                // the id is not found, nothing is counted.
                List<object> userList = offlineBattleLogs["list"] as List<object>;
                int defenseIndex = -1;
                int listCount = userList.Count;
                if(userList.Count > 0 )
                {
                    foreach(object obj in userList)
                    {
                        Dictionary<string, object> item = obj as Dictionary<string, object>;
                        string challengeId = item["challengeId"].ToString();
                        if(challengeId == defenceId)
                        {
                            // defenseIndex is the position of the last defence already seen. Only
                            // the entries after it are summed and counted for the badge.
                            defenseIndex = userList.IndexOf(obj) ;
                            break;
                        }
                    }
                    if(defenseIndex >= 0)
                    {
                        foreach(object obj in userList)
                        {
                            Dictionary<string, object> item = obj as Dictionary<string, object>;
                            string challengeId = item["challengeId"].ToString();
                            int index = userList.IndexOf(obj);
                            if(index > defenseIndex)
                            {
                                int status = int.Parse(item["status"].ToString());
                                int intel = int.Parse(item["intel"].ToString());
                                int hp = int.Parse(item["honorPoints"].ToString());
                                if(status == 2)
                                {
                                        GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.DefendSuccessInPvp, 1 ,WeaponType.None, BluePrintModel.BluePrintType.None , null);
                                        intelGained = intelGained + intel;
                                        hpgained = hpgained+hp;
                                }
                                else
                                {
                                        intelGained = intelGained - intel;
                                        hpgained = hpgained - hp;
                                }
                            }
                        }
                        if(defenseIndex < listCount-1 && (listCount -1 - defenseIndex)>0)
                        {
                            battelLogBadgeAttackCount = battelLogBadgeAttackCount + (listCount -1 - defenseIndex);
                        }
                    }
                }
                
            }
            
            // The badge and totals are applied only when there is something to show and a main
            // canvas exists. Clearing isOfflineSessionSync stops the same totals from being added
            // twice.
            if(battelLogBadgeAttackCount > 0 && MainCanvas.MainCanvasInstance != null)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().updateBattleLogBadgeWithCount(battelLogBadgeAttackCount);
                if(GameManager.Instance.isOfflineSessionSync)
                {
                    GameManager.Instance.isOfflineSessionSync = false;
                    GameManager.Instance.gameSessionHandler.UpdateScore(0, intelGained, 0, 0, false);
                    GameManager.Instance.gameSessionHandler.UpdateHonorPoints(hpgained);
                }
            }
        }

        /// <summary>
        /// Saves the recorded time slots to file first, then uploads them for the battle.
        /// Completion refreshes the attack logs.
        /// </summary>
        public void UploadReplayForBattleId(string battleId)
        {
            Debug.Log("uploading opponent replay]");
            GameSession.SaveReplayToFile(GameManager.Instance.replayManager.timeSlotDataController.allTimeSlots);
            GameManager.Instance.skApiHandler.UploadReplay(battleId , new Action<bool>(UploadReplayForBattleIdComplete));
        }
        
        private void UploadReplayForBattleIdComplete(bool status)
        {
            Debug.Log("UploadReplayForBattleIdComplete");
            GetBattlesAttackedLogsForPlayer();
        }
        
        /// <summary>
        /// Removes the head of the server user list; does nothing when the list is empty.
        /// </summary>
        public void PopUserFromList()
        {
            if(skPvPHandler.pvpUserList.Count > 0)
            {
                skPvPHandler.pvpUserList.RemoveAt(0);
            }
        }
    
}
