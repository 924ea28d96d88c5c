/*
 * Handles the base-builder bottom bar: the store, campaign, PvP and armory buttons. Most handlers
 * first read the tutorial controller through MainCanvas and return early while a tutorial is
 * showing; the store button lets two tutorial step locations through. The store button runs
 * WrongSetup on the currently selected object and either shows an alert for the first failed check
 * or closes the builder options. PvP entry goes through LoadPvPSession, which can show the energy
 * panel, show an active-shield alert whose dismissal re-enters through PvpAlertCallBack, or save
 * and call LoadRandomPvPSession to spend intel on a search. The campaignButtonTapped field tells
 * AlertCallBack whether to go to the level map or to a PvP search.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomMenu : MonoBehaviour
{
    /// <summary>
    /// Not set in Start; WrongSetup fills it from BaseBuilderLoader.Instance the first time it runs
    /// and reuses it afterwards.
    /// </summary>
    private RoomLayoutHandler roomLayoutHandler;
    private ElevatorStaircaseController elevatorStaircaseController;
    public GameObject storeButton;
    public GameObject battleLogButton;
    public GameObject armoryButton;
    public GameObject clansButton;
    public GameObject socailButton;
    private BaseBuilderOptionsController baseBuilderOptionsScript;
    private CameraFollowAndZoom cameraFollowAndZoom;
    /// <summary>
    /// Set to true by CampiaginButtonClicked and to false on LoadPvPSession's save-and-search path;
    /// AlertCallBack reads it to choose between the level map and a random PvP search.
    /// </summary>
    private bool campaignButtonTapped;
    private void Start()
    {
        // Cached once so that WrongSetup can read elevator_stop_valid_pos from the main camera's
        // controller.
        cameraFollowAndZoom = Camera.main.GetComponent<CameraFollowAndZoom>();
        // The options controller is found as a child named "BaseBuilderOptions" of this object's
        // parent, so both must share that parent when Start runs.
        baseBuilderOptionsScript = transform.parent.Find("BaseBuilderOptions").GetComponent<BaseBuilderOptionsController>();
    }
    public void StoreButtonClick()
    {
        // While a tutorial is showing, only the steps whose location is "StoreTurrent-Open" or
        // "StoreAgent-Open" let the click through; any other step ignores it.
        if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if(!(location.Equals("StoreTurrent-Open") || location.Equals("StoreAgent-Open")))
            {
                return;
            }
        }

        // Code 0 means the setup passed, so only then is the tap sound played and the options
        // closed. Codes 1 to 4 each show a one-button alert and leave the builder options open.
        switch(WrongSetup())
        {
            case 1: GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Invalid Purchase", "Confirm purchase using Intel or remove the object",
                null, "Dismiss", AlertType.NormalOkAlert); break;
            case 2: GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Invalid Position", "Objects are overlapping",
                null, "Dismiss", AlertType.NormalOkAlert); break;
            case 3: GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Incomplete", "Elevator system is incomplete",
                null,"Dismiss", AlertType.NormalOkAlert); break;
            case 4: GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Invalid Position", "The Door is in an invalid position",
                null, "Adjust", AlertType.NormalOkAlert); break;
            default:
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_button_tap", false);
                baseBuilderOptionsScript.CancleOptionsClick(); break;
        }      
    }

    /// <summary>
    /// Runs the checks in a fixed order and returns the code of the first one that fails. For
    /// example, an unpurchased object that also overlaps returns 1, not 2. With nothing selected it
    /// returns 0 at once, so the later elevator and door checks are skipped.
    /// </summary>
    private int WrongSetup()
    {
        if (roomLayoutHandler == null)
        {
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        }
        // The selection comes from the option controller held by the room layout handler, not from
        // this menu.
        GameObject selectedObj = roomLayoutHandler.baseBuilder_optionController.currentSelectedObject;
        if (selectedObj == null)
        {
            return 0;
        }
        else if (!selectedObj.GetComponent<GridItem>().gridItemModel.isPurchased)
        {
            return 1;
        }
        // Both this read and the purchase check above expect the selected object to carry a
        // GridItem component.
        bool isOverlapping = selectedObj.GetComponent<GridItem>().IsOverlapping;
        if (isOverlapping)
        {
            return 2;
        }
        else if (roomLayoutHandler.elevatorAndStairController.underConstruction_Lift != null ||
            roomLayoutHandler.elevatorAndStairController.underConstruction_Staircase != null)
        {
            // Either an unfinished lift or an unfinished staircase on the elevator controller
            // counts as an incomplete elevator system.
            return 3;
        }
        else if (!cameraFollowAndZoom.elevator_stop_valid_pos)
        {
            // The door position check uses a flag kept by the camera controller that was cached in
            // Start.
            return 4;
        }
        return 0;
    }
    public void TempButtonClick()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }
    }
    public void SaveAction()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }
    }
    
    private bool AItest(){
        // Returns the path check of the PathValidatorAI on the room layout handler's GameObject.
        return roomLayoutHandler.gameObject.GetComponent<PathValidatorAI>().CheckValidPath();
    }

    private bool OverlapTest(){
        return roomLayoutHandler.GetComponent<GridSystem>().objOverlap;
    }

    private void ProceedWithgame(){
        // Loads the "Mission" scene with the BASE_BUILDER_PLAY_TEST level type.
        GameManager.Instance.LoadScene("Mission", string.Empty, LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST, 2.5f);
    }

    /// <summary>
    /// The handler first removes itself from AlertDismissAction, so a dismissal runs it once and
    /// later alerts do not reach it. The right button reloads the base session and then goes to the
    /// level map or a PvP search, depending on campaignButtonTapped. Any other dismissal saves
    /// through the options controller if one was found.
    /// </summary>
    private void AlertCallBack( bool isRightButton, bool isBack){
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction -= AlertCallBack;
        if(isRightButton){
            GameManager.Instance.gameSessionHandler.ReloadGameBaseSession();
            if (campaignButtonTapped)
            {
                GameManager.Instance.LoadScene("LevelMapScene", string.Empty,LOADED_LEVEL_TYPE.NONE,1.5f);
            }
            else
            {
                LoadRandomPvPSession();
            }
        }else if( baseBuilderOptionsScript != null){
            baseBuilderOptionsScript.SaveClick();
        }
    }



    /// <summary>
    /// The alert is shown before AlertCallBack subscribes, and the callback then handles the
    /// dismissal of this save/continue alert.
    /// </summary>
    private void ShowBaseSaveWarningAlert()
    {
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(),
                                                                               LocalizationManager.Instance.GetText("exitWithoutSave").ToUpper(),
                                                                               LocalizationManager.Instance.GetText("save").ToUpper(),
                                                                               LocalizationManager.Instance.GetText("continue").ToUpper(),
                                                                               AlertType.NormalOkCancelAlert);
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction += AlertCallBack;
    }

    public void CampiaginButtonClicked()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }
        // Recorded before saving so that any later AlertCallBack sends the player to the level map
        // rather than to PvP.
        campaignButtonTapped = true;
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
        GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);
    }
    /// <summary>
    /// Unsubscribes itself first, like AlertCallBack. A false status disables the shield and
    /// re-enters LoadPvPSession, which recomputes the shield time difference.
    /// </summary>
    public void PvpAlertCallBack(bool status, bool isBack)
    {
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction -= PvpAlertCallBack;
        if (!status)
        {
            GameManager.Instance.gameSessionHandler.DisableShieldForRaid();
            LoadPvPSession();
        }
    }
    public  void LoadPvPSession()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }
        long endTime = GameManager.Instance.gameSessionHandler.shieldEndTime;
        long currentTime = ServerTimer.Instance.ServerTimeStamp;
        // A positive difference means the shield has not yet expired. For example, an end of 1000
        // and a server time of 900 give 100, which leads to the shield alert once the PvP tutorial
        // is finished.
        long diff = endTime - currentTime;
        // Energy is checked before the shield. With zero energy outside CampaignTestPlay, only the
        // EnergyPanel prefab is spawned under the main canvas, and no session is saved or search
        // started.
        if (GameManager.Instance.gamePlayType != GamePlayType.CampaignTestPlay && GameManager.Instance.gameSessionHandler.energyController.CurrentEnergy == 0)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/EnergyPanel")) as GameObject;
            go.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
        }
        else if (diff > 0 && GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("activeShield").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("canDisableShield").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("yes").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("no").ToUpper(),
                                                                                   AlertType.NormalOkCancelAlert);
            AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
            alertController.AlertDismissAction += PvpAlertCallBack;
        }
        else
        {
            // Cleared here so that any later AlertCallBack routes to the PvP search rather than to
            // the level map.
            campaignButtonTapped = false;
            GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
            LoadRandomPvPSession();
        }
    }

    private void LoadRandomPvPSession()
    {
        // Without internet, only an alert is shown and no intel is spent.
        if (InternetValidator.Instance.IsInternetAvailable)
        { 
            long intel = GameManager.Instance.gameSessionHandler.intel;
            long searchCost = GameManager.Instance.pvpController.pvpSearchCost();
            bool isEnoughIntel = false;
            // The comparison is strict: intel of 100 against a search cost of 100 counts as not
            // enough.
            if (intel > searchCost)
            {
                isEnoughIntel = true;
            }

            if (isEnoughIntel)
            {
                // The search cost is deducted as a negative second argument to UpdateScore before
                // opponents are requested.
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -searchCost);
                GameManager.Instance.pvpController.GetRandomPVPusers();
            }
            else
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("searchOpponent").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("noEnoughIntel").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                       AlertType.NormalOkAlert);
            }
        }
        else
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("noInternet").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("checkNetwork").ToUpper(),
                                                                                   null,
                                                                                   LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                   AlertType.NormalOkAlert);
        }
    }

    public void ArmoryButtonClick()
    {
        // Opens the armory screen through the UI manager's screen loader.
        GameManager.Instance.uiManager.CreateScreen("Upgarde/ArmoryPanel", false, string.Empty, true);
    }

}
