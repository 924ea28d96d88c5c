/*
 * Runs the base builder tutorial as a chain of steps keyed by location strings. Start loads the
 * step records, and ShowTutorialStep finds a step by location, raises Visible and starts a
 * coroutine. After a short delay that coroutine arranges the shared arrow, overlays, camera and
 * bottom menu for the location, then shows a panel or a dialogue with localized text. The player's
 * tap (DismissTutorialView) or other game code (DismissTutorialViewExternally, DisableArrow) ends
 * a step through DismissView. DismissView fires analytics, raises Dismiss, restores the overlays,
 * marks the step completed and saves, then shows nextImmediateTutorial. currentTutorialStep and
 * isTutorialShowing are the state these paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using System.IO;

public partial class BaseBuilderTutorialController : MonoBehaviour
{
    /// <summary>
    /// Replaced in Start by LoadData. Every lookup and completion flag below goes through this one
    /// object, and each save passes the whole object rather than a single step.
    /// </summary>
    public TutorialData tutorialData; //Data File
    /// <summary>
    /// Set in ShowTutorialStep only when the lookup succeeds. If the lookup finds nothing and
    /// returns early, this keeps pointing at the previous step, which the view, dismissal and
    /// analytics methods then still read.
    /// </summary>
    public TutorialStep currentTutorialStep;

    /// <summary>
    /// Holds the two notifications other code can subscribe to; TriggerPanel picks one by its name
    /// string.
    /// </summary>
    [Serializable]
    public class TutorialEvents
    {
        public event Action OnPanelVisible;
        public event Action OnPanelDismiss;

        /// <summary>
        /// Only "Visible" and "Dismiss" do anything; any other string, including a misspelling, is
        /// ignored without error. The null checks matter because an event with no subscribers is
        /// null, and invoking it would throw.
        /// </summary>
        public void TriggerPanel(string type)
        {
            switch (type)
            {
                case "Visible":
                    if (OnPanelVisible != null)
                    {
                        OnPanelVisible();
                    }
                    break;

                case "Dismiss":
                    if (OnPanelDismiss != null)
                    {
                        OnPanelDismiss();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Recreated in Start, so handlers attached to an instance that existed before Start ran are
    /// dropped; subscribe after Start.
    /// </summary>
    public TutorialEvents events; //Container class for all events/delegates.
    public GameObject profileScreen;

    /// <summary>
    /// Full-screen panel used when a step's panelType is Panel. Some steps switch off its Image so
    /// only the text remains over the game UI, and DismissView turns the Image back on.
    /// </summary>
    public GameObject panelView;
    public GameObject panelTextBg;

    /// <summary>
    /// Dialogue box for dialogue type 0. Steps disable its Image or its raycastTarget so UI
    /// raycasts pass through to whatever lies underneath, and DismissView restores both.
    /// </summary>
    public GameObject dailougeView;
    public GameObject dailougeTextBg;

    public GameObject dailougeSlider;
    public GameObject dailougeIcon;
    public Text dailougeText;
    /// <summary>
    /// Made visible for every step after the initial delay. Individual cases hide its GameObject or
    /// disable the Text component, and DismissView re-enables the component only on the branch
    /// where the panel is not active.
    /// </summary>
    public Text dailougeTapText;

    /// <summary>
    /// Second dialogue box, used only when dialogueType is not 0, which only the Agent-Aware-2 step
    /// arranges.
    /// </summary>
    public GameObject dailougeView2;
    public Text dailougeText2;
    public Text dailougeTapText2;
    public Text panelText;
    /// <summary>
    /// Activated in ShowTutorialStep for every step and hidden again by several location cases.
    /// </summary>
    public GameObject TapToContinueText;
    private int level;
    /// <summary>
    /// arrow is one pointer shared by all steps. Each step that uses it sets its anchors,
    /// anchoredPosition and Z rotation itself, so a step that only activates it keeps whatever
    /// placement the previous step left.
    /// </summary>
    public GameObject hand, line, curvedLine, joystick, arrow;
    /// <summary>
    /// Several steps make it non-interactable; within this class only DismissView makes it
    /// interactable again.
    /// </summary>
    public Button dismissButton;
    public GameObject TouchInfoScreen;
    public Image PanleBlackBG;
    /// <summary>
    /// Set true when a step is shown and false in DismissView. DismissTutorialView and
    /// DismissTutorialViewExternally act only while it is true, which stops a second dismissal of
    /// the same step.
    /// </summary>
    public bool isTutorialShowing;
    /// <summary>
    /// In the StoreTurrent-Click and StoreComputer-Click steps, the anchoredPosition of these
    /// buttons is copied onto resourceArrow.
    /// </summary>
    public RectTransform defenceBtn;
    public RectTransform resourceBtn;
    public GameObject resourceArrow;
    /// <summary>
    /// Reset to 0 at the start of every step's coroutine. 0 selects dailougeView, and any other
    /// value selects dailougeView2 in ShowDailougeView.
    /// </summary>
    int dialogueType = 0;
    /// <summary>
    /// Reset to true for each step. A case sets it false to skip the panel and dialogue entirely,
    /// as Agent-Aware-0-1 does while its video plays.
    /// </summary>
    bool showUI = true;

    /// <summary>
    /// Reset to false at the start of every step. Only StoreRoom-Confirm, Security-Room,
    /// Agent-Aware-1, gaurdUpgrade2 and Agent-Aware-3 set it true.
    /// </summary>
    public bool allowObjectMove;
    public CameraFollowAndZoom cameraZoomFollow;

    MainMenuHandler mainMenuHandler;
    /// <summary>
    /// Tween currently moving the arrow in AnimateArrow and ReverseArrow; kept so that a running
    /// tween can be destroyed before a new one starts.
    /// </summary>
    GoTween arrowTween;

    /// <summary>
    /// Hides every overlay before any step is requested. Camera.main and the MainCanvas singleton
    /// must exist when this runs, or the lookups below throw.
    /// </summary>
    private void Start()
    {
        panelView.SetActive(false);
        dailougeView.SetActive(false);
        joystick.SetActive(false);
        hand.SetActive(false);
        line.SetActive(false);
        curvedLine.SetActive(false);
        // The name must match the one passed to SaveData and DeleteTutorialData elsewhere in this
        // class, so that loads, saves and resets refer to the same data.
        TutorialData.MoveDataToDocumentsPath("BaseBuilderStepsv1");
        tutorialData = TutorialData.LoadData("BaseBuilderStepsv1");
        events = new TutorialEvents();

        // Overrides any inspector assignment of cameraZoomFollow with the component on the main
        // camera.
        cameraZoomFollow = Camera.main.GetComponent<CameraFollowAndZoom>();
        mainMenuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
    }

    void Awake()
    {
    }

    /// <summary>
    /// Configures overlays, camera and menus for one step, then shows its text. The 0.5 s wait
    /// comes first, so the previous screen state stays for half a second after ShowTutorialStep.
    /// The defaults reset just after the wait apply to every location, and a location with no case
    /// here gets only those defaults. Turret-Repair and gaurdUpgrade3 yield 1 s more and
    /// Steal-Intel 5 s more, which delays their view by that amount.
    /// </summary>
    IEnumerator SetTutorialStepSpecificViews(string location)
    {
        yield return new WaitForSeconds(0.5f);
        dailougeTapText.gameObject.SetActive(true);
        showUI = true;
        allowObjectMove = false;
        dialogueType = 0;

        // Case labels must match the step's location exactly. These are the same strings stored in
        // the step data and tested again in DismissView, FireEvents and DismissTutorialView.
        switch (location)
        {
            case "EnterName":
                {
                    dismissButton.interactable = false;
                    break;
                }
            case "BBIntro-2":
                {
                    cameraZoomFollow.GoToPosition(new Vector3(2, 50, -250));
                    break;
                }
            case "BBIntro-3":
                {
                    cameraZoomFollow.GoToPosition(new Vector3(2, 50, -250));
                    break;
                }
            case "BBIntro-4":
                {
                    cameraZoomFollow.GoToPosition(new Vector3(15, 26, -92));
                    break;
                }
            // Arrow placements use a point anchor (anchorMin equal to anchorMax), so
            // anchoredPosition is an offset from that point. Here (0.5, 0) is the bottom centre,
            // so (350, 178) puts the arrow 350 units right of centre and 178 up. Most steps share
            // the -211 degree Z rotation.
            case "StoreTurrent-Open":
            case "StoreAgent-Open":
                {
                    arrow.SetActive(true);
                    // Turns off the dialogue backdrop for this step; DismissView re-enables the
                    // Image.
                    dailougeView.GetComponent<Image>().enabled = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(350, 178);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    dailougeTapText.gameObject.SetActive(false);
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    // Layout mode goes to RoomProps and PanStatus is cleared; DismissView sets
                    // PanStatus true again.
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreRoom-Open":
                {
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().enabled = false;
                    // (0, 0) anchors to the bottom-left corner, so (175, 418) is measured from
                    // there. The StoreComputer, StoreServer and StoreStairCase open steps reuse
                    // the same spot.
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, 418);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreComputer-Open":
                {
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().enabled = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, 418);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    dailougeTapText.gameObject.SetActive(false);
                    if (BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate == true)
                    {
                        BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = true;
                        BaseBuilderLoader.Instance.roomLayoutHandler.MissionbaseModeSwitch(null);
                    }
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreServer-Open":
                {
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().enabled = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, 418);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    dailougeTapText.gameObject.SetActive(false);
                    if (BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate == true)
                    {
                        BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = true;
                        BaseBuilderLoader.Instance.roomLayoutHandler.MissionbaseModeSwitch(null);
                    }
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreStairCase-Open":
                {
                    // Called with (false, false) here and in Save-Base. StoreRoom-Confirm and
                    // Agent-Aware-3 pass (false, true), and Security-Room passes (true, true).
                    BaseBuilderLoader.Instance.roomLayoutHandler.Spawn_Tutorial_room_hint(false, false);
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().enabled = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, 418);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    dailougeTapText.gameObject.SetActive(false);
                    if (BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate == true)
                    {
                        BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = true;
                        BaseBuilderLoader.Instance.roomLayoutHandler.MissionbaseModeSwitch(null);
                    }
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreTurrent-Defence":
                {
                    dailougeView.SetActive(false);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }
            // The arrow is positioned now but shown 2 s later through Invoke. Invoke finds the
            // method by its name string, so renaming acitvateArrow breaks this without any compile
            // error.
            case "StoreTurrent-Click":
                {
                    dailougeView.SetActive(false);
                    TapToContinueText.gameObject.SetActive(false);
                    Invoke("acitvateArrow", 2);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, 100);
                    // Copies the defence button's anchoredPosition onto resourceArrow;
                    // StoreComputer-Click does the same with the resource button.
                    resourceArrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(defenceBtn.anchoredPosition.x, defenceBtn.anchoredPosition.y);
                    resourceArrow.SetActive(true);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    // With raycastTarget off, taps fall through the dialogue box to the UI
                    // underneath it; DismissView turns it back on.
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.eulerAngles = new Vector3(0, 0, 60);
                    break;
                }
            case "StoreComputer-Click":
                {
                    dailougeView.SetActive(false);
                    TapToContinueText.gameObject.SetActive(false);
                    resourceArrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(resourceBtn.anchoredPosition.x, resourceBtn.anchoredPosition.y);
                    resourceArrow.SetActive(true);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }
            // Anchor (0, 0.5) is the midpoint of the left edge, so (590, -300) is 590 units right
            // of it and 300 below. StoreStairCase-Portals uses the same placement.
            case "StoreComputer-Resources":
                {
                    dailougeView.SetActive(false);
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(590, -300);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -30);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreServer-Resources":
                {
                    dailougeView.SetActive(false);
                    allowObjectMove = false;
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "StoreAgent-Defence":
                {
                    dailougeView.SetActive(false);
                    allowObjectMove = false;
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }
            case "StoreStairCase-Portals":
                {
                    dailougeView.SetActive(false);
                    allowObjectMove = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(590, -300);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -30);
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    break;
                }
            case "StoreRoom-Rooms":
                {
                    dailougeView.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    break;
                }
            // Unlike the other confirm steps, this one keeps the dialogue visible and anchors the
            // arrow to the screen centre, with PanStatus off.
            case "StoreTurrent-Confirm":
                {
                    dailougeView.SetActive(true);
                    arrow.SetActive(true);
                    dailougeTapText.gameObject.SetActive(false);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(235, -272);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    cameraZoomFollow.PanStatus = false;
                    allowObjectMove = false;
                    break;
                }
            // These confirm steps hide the dialogue and leave PanStatus true, unlike most store
            // steps.
            case "StoreComputer-Confirm":
            case "StoreServer-Confirm":
            case "StoreAgent-Confirm":
            case "StoreStairCase-Confirm-1":
                {
                    dailougeView.SetActive(false);
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, 363);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    cameraZoomFollow.PanStatus = true;
                    allowObjectMove = false;
                    dailougeTapText.gameObject.SetActive(false);
                    break;
                }

            case "StoreStairCase-Confirm-2":
                {
                    dailougeTapText.gameObject.SetActive(false);
                    dailougeView.SetActive(false);
                    arrow.SetActive(true);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, 363);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    cameraZoomFollow.PanStatus = true;
                    cameraZoomFollow.GoToPosition(new Vector3(0, 125, -100));
                    allowObjectMove = false;
                    break;
                }

            // Neither ShowPanelView nor ShowDailougeView activates a view for this location.
            // setCamPos runs 0.1 s later to hide the dialogue again and move the camera, and
            // object moving is allowed.
            case "StoreRoom-Confirm":
                {
                    allowObjectMove = true;
                    dailougeView.SetActive(false);
                    arrow.SetActive(false);
                    BaseBuilderLoader.Instance.roomLayoutHandler.Spawn_Tutorial_room_hint(false, true);
                    Invoke("setCamPos", 0.1f);
                    break;
                }

            case "Security-Room":
                {
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    TapToContinueText.gameObject.SetActive(false);
                    // List.Find returns null when no grid item has ID -2, and the GetComponent
                    // call below would then throw, so that item must be present whenever this step
                    // is shown.
                    GridItem Room_gridItem = null;

                    System.Predicate<GridItem> match;
                    match = ((GridItem p) => { return (p.gridItemModel.ID == -2); });
                    Room_gridItem = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(match);
                    Room_gridItem.GetComponent<PartitionHandler>().ArrowForSecurityRoom(true);

                    BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);

                    Room_gridItem.GetComponent<CustomDragHandler>().MoveCameraToThisRoom(true);
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    cameraZoomFollow.PanStatus = true;
                    allowObjectMove = true;
                    BaseBuilderLoader.Instance.roomLayoutHandler.Spawn_Tutorial_room_hint(true, true);
                    break;
                }

            // Starts the video and sets showUI false so no panel or dialogue appears.
            // DismissTutorialView refuses this location, so the step ends from OnVideoFinish when
            // the native player reports that the Attack video has finished.
            case "Agent-Aware-0-1":
                {
                    playVideo_AA01();

                    dailougeView.SetActive(false);
                    arrow.SetActive(false);
                    showUI = false;
                    break;
                }
            case "Agent-Aware-0-2":
                {
                    // As with the other lookups by ID -4, Find yields null if no such item exists,
                    // and the next line would then throw.
                    GridItem chamber_of_enemy = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -4);
                    CustomDragHandler room_dragHandler = chamber_of_enemy.GetComponent<CustomDragHandler>();
                    room_dragHandler.SetCameraZoomPos();
                    room_dragHandler.SendCameraToThisPos(false);
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.RoomProps, false);
                    // Calls HealthControl(false) on the first MBEnemyPlacementRules found under
                    // the room's prop layout handler.
                    chamber_of_enemy.GetComponent<PartitionHandler>().propLayoutHandler.GetComponentInChildren<MBEnemyPlacementRules>().HealthControl(false);
                    break;
                }
            // spectate is cleared before the camera is sent to the room with ID -4 and set true
            // again at the end of the case. gaurdUpgrade2 repeats the same sequence with a
            // different arrow spot.
            case "Agent-Aware-1":
                {
                    Invoke("acitvateArrow", 1);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, -100);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 60);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dailougeTapText.gameObject.SetActive(false);

                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.Rooms, false);

                    cameraZoomFollow.PanStatus = false;

                    allowObjectMove = true;

                    BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = false;
                    GridItem chamber_of_turret = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -4);
                    CustomDragHandler room_dragHandler = chamber_of_turret.GetComponent<CustomDragHandler>();
                    room_dragHandler.SetCameraZoomPos();
                    room_dragHandler.SendCameraToThisPos(false);

                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = true;
                    break;
                }
            case "gaurdUpgrade2":
                {
                    Invoke("acitvateArrow", 1);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, -190);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 60);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dailougeTapText.gameObject.SetActive(false);

                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.Rooms, false);

                    cameraZoomFollow.PanStatus = false;

                    allowObjectMove = true;

                    BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = false;
                    GridItem chamberofturret = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -4);
                    CustomDragHandler room_drag = chamberofturret.GetComponent<CustomDragHandler>();
                    room_drag.SetCameraZoomPos();
                    room_drag.SendCameraToThisPos(false);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate = true;

                    break;
                }
            case "Turret-Repair":
                {
                    // This extra second inside the coroutine means the arrow, the restored panel
                    // image and the view itself appear 1.5 s after ShowTutorialStep.
                    yield return new WaitForSeconds(1);
                    acitvateArrow();
                    panelView.GetComponent<Image>().enabled = true;
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(530, 155);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.eulerAngles = new Vector3(0, 0, 60);
                    cameraZoomFollow.PanStatus = false;
                    TapToContinueText.SetActive(false);
                    dailougeTapText.gameObject.SetActive(false);
                    break;
                }

            // EnablePVPArrow is public and places the arrow at offset (209, 112) from the
            // bottom-left corner; this step reuses it.
            case "PVP-Open":
                {
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    EnablePVPArrow();
                    dailougeTapText.gameObject.SetActive(false);
                    break;
                }

            case "PVP-Complete":
                {
                    arrow.SetActive(false);
                    break;
                }

            case "Agent-Aware-3":
                {
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(69, 650);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);

                    cameraZoomFollow.PanStatus = true;
                    allowObjectMove = true;
                    GridItem chamber_new_added = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == 0);
                    CustomDragHandler room_dragHandler = chamber_new_added.GetComponent<CustomDragHandler>();

                    // If the room with ID 0 already sits on one of the three listed cells, for
                    // example xCell 4 and yCell 6, the step is dismissed at once. That dismissal
                    // passes because ShowTutorialStep already set isTutorialShowing. Any other
                    // cell, such as (2, 5), shows the room hint and sends the camera to that room.
                    // In both cases execution continues to the showUI block after the switch.
                    if ((room_dragHandler.gridItem.xCell == 1 && room_dragHandler.gridItem.yCell == 5) || (room_dragHandler.gridItem.xCell == 4 && room_dragHandler.gridItem.yCell == 6) || (room_dragHandler.gridItem.xCell == 0 && room_dragHandler.gridItem.yCell == 7))
                    {
                        DismissTutorialViewExternally();
                    }
                    else
                    {
                        BaseBuilderLoader.Instance.roomLayoutHandler.Spawn_Tutorial_room_hint(false, true);
                        room_dragHandler.SetCameraZoomPos();
                        room_dragHandler.SendCameraToThisPos(true);
                    }
                    break;
                }

            // Clears the room hint and isObjectMissPlaced, points the arrow at the right-middle
            // offset (-385, -145) and disables the dismiss button.
            case "Save-Base":
                {
                    BaseBuilderLoader.Instance.roomLayoutHandler.Spawn_Tutorial_room_hint(false, false);
                    cameraZoomFollow.isObjectMissPlaced = false;

                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.Rooms, false);
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-385, -145);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -125);
                    dailougeTapText.gameObject.SetActive(false);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;

                    cameraZoomFollow.PanStatus = false;
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
                    GridItem selected_room_gridItem = null;
                    PropsLayoutHandler selectedRoom_RoomBase = null;

                    System.Predicate<GridItem> match;
                    match = ((GridItem p) => { return (p.gridItemModel.ID == -4); });
                    selected_room_gridItem = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(match);

                    selectedRoom_RoomBase = selected_room_gridItem.GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
                    // Makes the room with ID -4 the current editable object. A missing ID makes
                    // Find return null and the GetComponent call above throw.
                    BaseBuilderLoader.Instance.roomLayoutHandler.SetCurrentEditableObject(selected_room_gridItem.GetComponent<CustomDragHandler>());
                    break;
                }
            case "Campaign-Button":
                {
                    dailougeTapText.gameObject.SetActive(false);
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-190, 70);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    arrow.transform.eulerAngles = new Vector3(0, 0, -211);
                    cameraZoomFollow.PanStatus = false;
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    break;
                }

            // Only step that sets dialogueType to 1, which routes its text to the second dialogue
            // box.
            case "Agent-Aware-2":
                {
                    cameraZoomFollow.ChangeLayoutMode(LayoutEditMode.Rooms, false);
                    dialogueType = 1;
                    break;
                }
            case "WeaponSelection-Start":
            case "BBPlayTest-Start":
                {
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "Agent-Aware-7-2":
                {
                    BaseBuilderLoader.Instance.roomLayoutHandler.RemoveAllObjectsTutorialStep();
                    break;
                }
            // No setup beyond the defaults; this location differs from an unknown one only through
            // its analytics mapping in FireEvents.
            case "Collect-Intel":
                {
                    break;
                }

            case "Upgrade-Intel":
                {
                    BaseBuilderLoader.Instance.roomLayoutHandler.SetArrowVisibility(false);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    cameraZoomFollow.GoToPosition(new Vector3(0, 60, -200));
                    break;
                }

            case "EditTurrent-Open":
            case "Room-Edit":
                {
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, 300);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -210);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;
                    GameManager.Instance.uiManager.HomeClick();
                    dailougeTapText.gameObject.SetActive(false);
                    cameraZoomFollow.PanStatus = false;
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    break;
                }
            case "StoreTurrent-Save":
                {
                    Invoke("acitvateArrow", 1);
                    TapToContinueText.SetActive(false);
                    dailougeTapText.gameObject.SetActive(false);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-350, -135);
                    arrow.transform.eulerAngles = new Vector3(0, 0, -120);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;

                    cameraZoomFollow.PanStatus = false;
                    break;
                }

            case "Revenge-PVP":
                {
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-355, 200);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 150);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;
                    GameManager.Instance.uiManager.HomeClick();
                    cameraZoomFollow.PanStatus = false;
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    break;
                }

            case "RevengeButton-PVP":
                {
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, 200);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 235);
                    dailougeView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;
                    GameManager.Instance.uiManager.HomeClick();
                    cameraZoomFollow.PanStatus = false;
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    break;
                }

            // isRoaming is set before the 1 s wait. DismissView clears it when Turret-Repair or
            // gaurdUpgrade4 is dismissed.
            case "gaurdUpgrade3":
                {
                    cameraZoomFollow.isRoaming = true;
                    yield return new WaitForSeconds(1);
                    arrow.SetActive(true);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(525, -210);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 60);
                    break;
                }
            // Only delays: counting the initial half second, the view appears 5.5 s after
            // ShowTutorialStep.
            case "Steal-Intel":
                {
                    yield return new WaitForSeconds(5);
                    break;
                }
            // The arrow is placed from the briefcase menu's anchoredPosition. x is briefcase x
            // plus arrow width, and y is briefcase y plus (half the briefcase height minus the
            // arrow height). A 200-tall briefcase at (40, 300) with a 60 by 50 arrow gives x = 40
            // + 60 = 100 and y = 300 + (100 - 50) = 350.
            case "BriefCase-Unlock1":
            case "BriefCase-Unlock2":
                {
                    arrow.SetActive(true);
                    TapToContinueText.SetActive(false);
                    dailougeTapText.gameObject.SetActive(false);
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.0f, 0.5f);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.5f);
                    Vector2 briefCasePos = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.GetComponent<RectTransform>().anchoredPosition;
                    Rect briefCaseRect = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.GetComponent<RectTransform>().rect;
                    float y = (briefCaseRect.height / 2) - arrow.GetComponent<RectTransform>().rect.height;
                    Vector2 pos = new Vector2(briefCasePos.x + arrow.GetComponent<RectTransform>().rect.width, briefCasePos.y + y);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = pos;
                    arrow.transform.eulerAngles = new Vector3(0, 0, 57.5f);
                    // The panel's raycastTarget is cleared here; DismissView sets it again only
                    // when panelView is active at dismissal.
                    panelView.GetComponent<Image>().raycastTarget = false;
                    dismissButton.interactable = false;
                    break;
                }
            case "Intel-Shortage":
                {
                    arrow.SetActive(true);
                    arrow.transform.eulerAngles = new Vector3(0, 0, 150);
                    dismissButton.interactable = false;
                    Vector2 arrowPos = new Vector2(180, 250);
                    arrow.transform.GetComponent<RectTransform>().anchoredPosition = arrowPos;
                    arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
                    arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
                    dailougeTapText.enabled = false;
                    break;
                }
            // SetAsLastSibling moves this object to the end of its parent's children, and Unity UI
            // draws the last sibling on top.
            case "gaurdUpgradeDelay":
                {
                    dismissButton.interactable = false;
                    dailougeTapText.enabled = false;
                    transform.SetAsLastSibling();
                    break;
                }
        }

        // Agent-Aware-0-1 is the only case that sets showUI false. Whether the step uses the panel
        // or the dialogue comes from the step data, not from the location.
        if (showUI == true)
        {
            switch (currentTutorialStep.panelType)
            {
                case ViewType.Panel:
                    {
                        ShowPanelView(location);
                        break;
                    }

                case ViewType.Dailouge:
                    ShowDailougeView(location, dialogueType);
                    break;
            }
        }
    }

    /// <summary>
    /// Invoked by name 0.1 s after the StoreRoom-Confirm setup. It hides the dialogue again and
    /// turns panning back on before moving the camera.
    /// </summary>
    void setCamPos() {

        dailougeView.SetActive(false);
        cameraZoomFollow.PanStatus = true;
        cameraZoomFollow.GoToPosition(new Vector3(0, 66, -250));
    }
    /// <summary>
    /// Target of delayed Invoke calls that name it by string; keep the spelling in step with those
    /// calls.
    /// </summary>
    void acitvateArrow()
    {
        arrow.SetActive(true);
    }

    /// <summary>
    /// Entry point for other code and for step chaining. Array.Find returns the first step whose
    /// location matches exactly, so duplicate locations resolve to the earliest one. The completed
    /// flag is not checked here, so an already completed step is shown again when requested.
    /// </summary>
    public void ShowTutorialStep(string location)
    {
        if (GameConstants.SKIP_TUTORIAL)
        {
            return;
        }
        TutorialStep tutorialStep = null;

        if (tutorialData != null)
        {
            tutorialStep = Array.Find(tutorialData.tutorialSteps, data => data.location == location);
        }

        // Once events exists, an unknown location raises Dismiss and returns without touching
        // currentTutorialStep or isTutorialShowing.
        if (tutorialStep == null && events != null)
        {
            events.TriggerPanel("Dismiss");

            return;
        }

        // These are set before the coroutine's 0.5 s delay, so a dismissal arriving during that
        // delay already acts on the new step.
        isTutorialShowing = true;
        TapToContinueText.SetActive(true);
        currentTutorialStep = tutorialStep;

        if (events != null)
        {
            events.TriggerPanel("Visible");
        }

        // Calling this again before an earlier coroutine finishes leaves both running. Each
        // applies its own location case, but both read currentTutorialStep, which by then holds
        // the newer step.
        StartCoroutine(SetTutorialStepSpecificViews(location));
    }

    void ShowPanelView(string location)
    {
        // For these locations only the panel's Image is turned off, so the text stays without its
        // backdrop; DismissView re-enables the Image.
        if (location.Equals("Save-Base") || location.Equals("Security-Room") || location.Equals("StoreTurrent-Click") || location.Equals("StoreComputer-Click") || location.Equals("Turret-Repair") || location.Equals("BriefCase-Unlock1") || location.Equals("BriefCase-Unlock2"))
        {
            panelView.GetComponent<Image>().enabled = false;
        }
        if (!location.Equals("StoreRoom-Confirm"))
        {
            panelView.SetActive(true);
        }
        // If the localized result contains "-NULL-", the raw description is shown instead. Either
        // way the text is upper-cased before display.
        string tutorialTextString = LocalizationManager.Instance.GetText(currentTutorialStep.description).ToUpper();
        if (tutorialTextString.Contains("-NULL-"))
        {
            tutorialTextString = currentTutorialStep.description;
        }
        panelText.text = tutorialTextString.ToUpper();
    }

    /// <summary>
    /// Type 0 fills dailougeView, using the same "-NULL-" check as the panel. Any other type fills
    /// dailougeView2 with the localized text as returned. In both branches the tap text's Animator
    /// is enabled.
    /// </summary>
    void ShowDailougeView(string location, int type)
    {
        if (type == 0)
        {
            if (location.Equals("Save-Base") || location == "Agent-Aware-3" || location == "Intel-Shortage" || location == "gaurdUpgradeDelay")
            {
                dailougeView.GetComponent<Image>().enabled = false;
            }
            // StoreRoom-Confirm keeps the box hidden; its setup case and setCamPos also turn it
            // off.
            if (!location.Equals("StoreRoom-Confirm"))
            {
                dailougeView.SetActive(true);
            }
            if (currentTutorialStep != null)
            {
                string tutorialTextString = LocalizationManager.Instance.GetText(currentTutorialStep.description).ToUpper();
                if (tutorialTextString.Contains("-NULL-"))
                {
                    tutorialTextString = currentTutorialStep.description;
                }
                dailougeText.text = tutorialTextString.ToUpper();
            }

            dailougeTapText.GetComponent<Animator>().enabled = true;
        }
        else
        {
            dailougeView2.SetActive(true);

            if (currentTutorialStep != null)
            {
                dailougeText2.text = LocalizationManager.Instance.GetText(currentTutorialStep.description).ToUpper();
            }

            dailougeTapText2.GetComponent<Animator>().enabled = true;
        }
    }

    /// <summary>
    /// Finishes the current step. It fires analytics, notifies listeners, restores the overlays and
    /// flags that the location cases change, records completion, then chains to the next step. With
    /// no current step it does nothing.
    /// </summary>
    void DismissView()
    {
        if (currentTutorialStep == null)
        {
            return;
        }
        FireEvents();

        if (events != null)
        {
            events.TriggerPanel("Dismiss");
        }
        // HideTutorialViewForBriefCaseDuringCollectionAnimation can deactivate panelView.
        // Reactivating it here lets the activeInHierarchy branch below restore the panel's Image
        // and raycastTarget.
        if (currentTutorialStep.location.Equals("BriefCase-Unlock2"))
        {
            panelView.SetActive(true);
        }
        // Restores whichever backdrop the step may have hidden, before both views are turned off
        // below.
        if (panelView.activeInHierarchy)
        {
            panelView.GetComponent<Image>().enabled = true;
            panelView.GetComponent<Image>().raycastTarget = true;
        }
        else
        {
            dailougeView.GetComponent<Image>().enabled = true;
            dailougeTapText.enabled = true;
        }

        dismissButton.interactable = true;
        panelView.SetActive(false);
        dailougeView.SetActive(false);
        dailougeView2.SetActive(false);
        joystick.SetActive(false);
        hand.SetActive(false);
        line.SetActive(false);
        curvedLine.SetActive(false);
        arrow.SetActive(false);

        dailougeView.GetComponent<Image>().raycastTarget = true;

        dailougeView.GetComponent<Image>().enabled = true;

        isTutorialShowing = false;
        cameraZoomFollow.PanStatus = true;

        // Forces a positive X and Y scale on the shared arrow, so (-1, 1, 1) becomes (1, 1, 1); Z
        // keeps its sign.
        Vector3 arrowScale = arrow.transform.localScale;
        arrowScale.x = Mathf.Abs(arrowScale.x);
        arrowScale.y = Mathf.Abs(arrowScale.y);
        arrow.transform.localScale = arrowScale;
        // Branch order matters. A location is tested against "Store" first and then the other
        // substrings, and one caught by a branch is marked completed only if its inner check names
        // it. StoreTurrent-Click contains "Store" but matches no inner check, so it is neither
        // marked nor saved. A location that matches no branch falls to the final else and is
        // marked completed.
        if (currentTutorialStep.location.Contains("Store"))
        {
            if (currentTutorialStep.location.Equals("StoreTurrent-Save"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

                if (BaseBuilderLoader.Instance.roomLayoutHandler.lastEditedObject != null)
                {
                    BaseBuilderLoader.Instance.roomLayoutHandler.lastEditedObject.SetArrowStatus(false);
                    BaseBuilderLoader.Instance.roomLayoutHandler.lastEditedObject = null;
                }
            }
            else if (currentTutorialStep.location.Equals("StoreComputer-Confirm") || currentTutorialStep.location.Equals("StoreComputer-End"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

            }
            else if (currentTutorialStep.location.Equals("StoreServer-Confirm"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

            }
            else if (currentTutorialStep.location.Equals("StoreAgent-Confirm"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

            }
            else if (currentTutorialStep.location.Equals("StoreRoom-Confirm"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

            }
            else if (currentTutorialStep.location.Equals("StoreStairCase-Confirm-2"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

            }
        }
        else if (currentTutorialStep.location.Contains("Agent-Aware-0"))
        {
            if (currentTutorialStep.location.Equals("Agent-Aware-0-2"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }
        }
        else if (currentTutorialStep.location.Contains("PVP"))
        {
            if (currentTutorialStep.location.Equals("PVP-Open"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }
            else if (currentTutorialStep.location.Equals("PVP-Complete"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }
            else if (currentTutorialStep.location.Equals("Revenge-PVP"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }
            else if (currentTutorialStep.location.Equals("RevengeButton-PVP"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
                GameManager.Instance.gameSessionHandler.PVPRevangeTutorialFinished = true;
                // Sets isTutorialShowing back to true after it was cleared above. The next
                // DismissTutorialView or DismissTutorialViewExternally call will therefore run
                // DismissView again.
                isTutorialShowing = true;
            }
            else if (currentTutorialStep.location.Contains("Excellent-PVP-Revenge"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "Excellent-PVP-Revenge");
            }
        }
        else if (currentTutorialStep.location.Contains("Agent-Aware-5"))
        {
            GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
            GameManager.Instance.GetComponent<PushNotifications>().showNotificationAlert();
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
        }
        else if (currentTutorialStep.location.Equals("Turret-Repair"))
        {
            // Also clears isRoaming, which the gaurdUpgrade3 setup sets.
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Turret-Repair");
            cameraZoomFollow.isRoaming = false;
        }
        else if (currentTutorialStep.location.Contains("Agent-Aware-7"))
        {
            if (currentTutorialStep.location.Equals("Agent-Aware-7-2"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }

            if (currentTutorialStep.location.Equals("Agent-Aware-7-3"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }

        }
        else if (currentTutorialStep.location.Equals("Campaign-Button"))
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

        }
        else if (currentTutorialStep.location.Contains("WeaponSelection"))
        {
            if (currentTutorialStep.location.Contains("WeaponSelection-Start"))
            {
                currentTutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }

        }
        else if (currentTutorialStep.location.Equals("Save-Base"))
        {
            // Besides completion, this sets both tutorial-finished flags on the session handler
            // and leaves BBCompletedStage at StageII.
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            // Assigning some tutorial complete flags to remove not required tutorial which are waiting due to some error
            GameManager.Instance.gameSessionHandler.BaseBuilderTutorialFinished = true;
            GameManager.Instance.gameSessionHandler.PVPTutorialFinished = true;


            GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageI;
            GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
        }
        else if (currentTutorialStep.location.Contains("gaurdUpgrade4"))
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "gaurdUpgrade4");
            cameraZoomFollow.isRoaming = false;
        }
        else
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
        }

        // Chaining runs last, after the step is saved. Every branch below calls ShowNextTutorial,
        // so any non-empty nextImmediateTutorial is shown. Its setup starts after the coroutine's
        // 0.5 s delay, not inside this call.
        if (!string.IsNullOrEmpty(currentTutorialStep.nextImmediateTutorial))
        {
            if (currentTutorialStep.location.Equals("EnterName"))
            {
                ShowNextTutorial();
            }
            else
            {
                switch (currentTutorialStep.location)
                {
                    case "StoreTurrent-Click":
                    case "Revenge-PVP":
                    case "EditTurrent-Open":
                    case "gaurdUpgrade4":
                        ShowNextTutorial();
                        break;
                    default:
                        ShowNextTutorial();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sends one analytics event name per listed location; unlisted locations send nothing. It runs
    /// before completion is recorded, so it fires on every dismissal of a step, including one
    /// already completed earlier.
    /// </summary>
    void FireEvents()
    {
        switch (currentTutorialStep.location)
        {
            case "BBIntro-4":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_35");
                break;
            case "EditTurrent-Open":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_36");
                break;
            case "StoreTurrent-Click":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_37");
                break;
            case "StoreTurrent-Save":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_38");
                break;
            case "Upgrade-Intel":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_39");
                break;
            case "Collect-Intel":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_40");
                break;
            case "gaurdUpgrade1":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_41");
                break;
            case "gaurdUpgrade2":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_42");
                break;
            case "gaurdUpgrade4":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_43");
                break;
            case "Agent-Aware-0":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_47");
                break;
            case "Agent-Aware-1":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_48");
                break;
            case "Turret-Repair":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_49");
                break;
            case "Steal-Intel":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_50");
                break;
            case "Revenge-PVP":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_51");
                break;
            case "RevengeButton-PVP":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_52");
                break;
            case "Excellent-PVP-Revenge":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_54");
                break;
            case "Room-Intro":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_55");
                break;
            case "Room-Edit":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_56");
                break;
            case "StoreRoom-Rooms":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_57");
                break;
            case "StoreRoom-Confirm":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_58");
                break;
            case "StoreStairCase-Placed":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_59");
                break;
            case "Intel-Intro":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_60");
                break;
            case "StoreComputer-Resources":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_61");
                break;
            case "StoreComputer-Confirm":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_62");
                break;
            case "StoreComputer-Storage":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_63");
                break;
            case "StoreServer-Open":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_64");
                break;
            case "StoreServer-Resources":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_65");
                break;
            case "StoreServer-Confirm":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_66");
                break;
            case "Save-Base":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_67");
                break;
            case "Agent-Aware-5":
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_68");
                break;
        }
    }

    /// <summary>
    /// Needs a non-null currentTutorialStep. An unknown next location makes ShowTutorialStep raise
    /// Dismiss instead of showing anything.
    /// </summary>
    void ShowNextTutorial()
    {
        ShowTutorialStep(currentTutorialStep.nextImmediateTutorial);
    }

    /// <summary>
    /// Handles the player's tap on the tutorial view. The locations listed below return without
    /// change, so those steps can only end through DismissTutorialViewExternally, DisableArrow or
    /// other calls that skip these checks.
    /// </summary>
    public void DismissTutorialView()
    {
        if (currentTutorialStep.location.Equals("Revenge-PVP") ||
            currentTutorialStep.location.Equals("EditTurrent-Open") ||
            currentTutorialStep.location.Equals("Agent-Aware-1") || currentTutorialStep.location.Equals("Turret-Repair") ||
            currentTutorialStep.location.Equals("Agent-Aware-3") || currentTutorialStep.location.Equals("EnterName") ||
            currentTutorialStep.location.Equals("StoreStairCase-Open"))
        {
            return;
        }
        else if (currentTutorialStep.location.Contains("Agent-Aware-0-1"))
        {
            return;
        }
        else if (currentTutorialStep.location.Contains("Save-Base"))
        {
            return;
        }
        else if (currentTutorialStep.location.Contains("Security-Room"))
        {
            return;
        }
        else if (currentTutorialStep.location.Contains("PVP-Open"))
        {
            return;
        }
        else if (currentTutorialStep.location.Equals("WeaponSelection-Start") ||
                currentTutorialStep.location.Equals("BBPlayTest-Start"))
        {
            return;
        }
        else if (currentTutorialStep.location.Equals("StoreTurrent-Click") || currentTutorialStep.location.Contains("StoreComputer")
                 || currentTutorialStep.location.Contains("StoreAgent") || currentTutorialStep.location.Contains("StoreRoom") ||
                 currentTutorialStep.location.Contains("StoreServer") || currentTutorialStep.location.Equals("Security-Confirm"))
        {
            if (!(currentTutorialStep.location.Equals("StoreComputer-End") || currentTutorialStep.location.Equals("StoreServer-End")))
            {
                return;
            }
        }
        if (isTutorialShowing == true)
        {
            // Index 1 of the shared audio source array must exist.
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
            DismissDailougeView();
        }
    }

    /// <summary>
    /// The path is the StreamingFiles folder under Utility.DataPathWithDirectory plus Attack.mp4.
    /// OnVideoFinish matches on the "Attack" title passed here.
    /// </summary>
    void playVideo_AA01()
    {
        UnityEngine.Debug.Log("Play Video");

        GameManager.Instance.nativeHandler.PlayVideo("Native", "Attack", (Utility.DataPathWithDirectory("StreamingFiles/") + "Attack.mp4"));
        NativeHandler.OnVideoFinished += OnVideoFinishInDevice;
    }

    /// <summary>
    /// Routes to OnVideoFinish after 0.1 s without touching the static event subscription.
    /// </summary>
    IEnumerator OnVideoFinishInEditor(string videoName)
    {
        yield return new WaitForSeconds(0.1f);
        OnVideoFinish(videoName);
    }

    /// <summary>
    /// Unsubscribes before handling, so each playVideo_AA01 call gets one notification;
    /// OnVideoFinish ignores titles other than Attack.
    /// </summary>
    void OnVideoFinishInDevice(string videoTitle)
    {
        NativeHandler.OnVideoFinished -= OnVideoFinishInDevice;
        OnVideoFinish(videoTitle);
    }

    void OnVideoFinish(string videoTitle)
    {
        switch (videoTitle)
        {
            case "Attack":
                DismissTutorialViewExternally();
                break;
        }
    }

    /// <summary>
    /// Dismisses whatever step is current, bypassing the location checks in DismissTutorialView;
    /// only isTutorialShowing gates it.
    /// </summary>
    public void DismissTutorialViewExternally()
    {
        if (isTutorialShowing == true)
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
            DismissDailougeView();
        }
    }

    void DismissDailougeView()
    {
        DismissView();
    }

    /// <summary>
    /// The loaded data must contain a TouchInfo step, or tutorialStep is null and the assignment
    /// throws. After saving, it asks the first BaseBuilderTutorialController that FindObjectOfType
    /// returns to show LevelMission.
    /// </summary>
    public void DismissTouchInfoControlScreen()
    {
        TouchInfoScreen.SetActive(false);
        TutorialStep tutorialStep = Array.Find(tutorialData.tutorialSteps, data => data.location == "TouchInfo");
        tutorialStep.completed = true;
        TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");

        FindObjectOfType<BaseBuilderTutorialController>().ShowTutorialStep("LevelMission");
    }

    /// <summary>
    /// Deletes only the persisted data. The loaded tutorialData and currentTutorialStep keep their
    /// completion flags in memory until the data is loaded again.
    /// </summary>
    public void ResetTutorial()
    {
        TutorialData.DeleteTutorialData("BaseBuilderStepsv1");
    }

    /// <summary>
    /// Marks one step completed without showing or dismissing it. It saves only when the flag
    /// actually changes and ignores an unknown location.
    /// </summary>
    public void SkipTutorial(string location)
    {
        TutorialStep tutorialStep = Array.Find(tutorialData.tutorialSteps, data => data.location == location);

        if (tutorialStep != null)
        {
            if (!tutorialStep.completed)
            {
                tutorialStep.completed = true;
                TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
            }
        }
    }

    /// <summary>
    /// Bobbing loop. AnimateArrow moves the arrow 10 units down over 0.2 s, and its completion
    /// handler starts ReverseArrow, which moves it 10 units up and calls back here. An arrow at y
    /// 300 therefore alternates between 290 and 300. The loop stops the first time either method
    /// finds the arrow inactive.
    /// </summary>
    private void AnimateArrow()
    {
        if (arrow.activeInHierarchy)
        {
            if (arrowTween != null)
            {
                arrowTween.destroy();
                arrowTween = null;
            }
            Vector2 dest = new Vector2(0, 0);
            Vector2 currentPos = arrow.GetComponent<RectTransform>().anchoredPosition;
            dest = new Vector3(currentPos.x, arrow.GetComponent<RectTransform>().anchoredPosition.y - 10);
            arrowTween = Go.to(arrow.transform, 0.2f, new GoTweenConfig().anchoredPosition(dest));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                ReverseArrow();
                arrowTween.destroy();
            });
        }
    }

    private void ReverseArrow()
    {
        if (arrow.activeInHierarchy)
        {
            if (arrowTween != null)
            {
                arrowTween.destroy();
                arrowTween = null;
            }
            Vector2 dest = new Vector2(0, 0);
            Vector2 currentPos = arrow.GetComponent<RectTransform>().anchoredPosition;
            dest = new Vector3(currentPos.x, arrow.GetComponent<RectTransform>().anchoredPosition.y + 10);
            arrowTween = Go.to(arrow.transform, 0.2f, new GoTweenConfig().anchoredPosition(dest));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                AnimateArrow();
                arrowTween.destroy();
            });
        }
    }

    /// <summary>
    /// Clears isTutorialShowing before dismissing. DismissView does not check that flag, so the
    /// step is still completed and the next one chained.
    /// </summary>
    public void DisableArrow()
    {
        arrow.SetActive(false);
        isTutorialShowing = false;
        DismissDailougeView();
    }
    #region Utility methods for external classes
    /// <summary>
    /// Returns true when the step is completed or when no step has that location, so a misspelt
    /// location reads as done. A step found with completed false gives false. tutorialData must be
    /// loaded, since Array.Find throws on a null array.
    /// </summary>
    public bool IsTutorialStepCompleted(string location)
    {
        bool status = false;
        TutorialStep tutorialStep = Array.Find(tutorialData.tutorialSteps, data => data.location == location);

        if (tutorialStep != null)
        {
            if (tutorialStep.completed)
            {
                status = true;
            }
        }
        if (tutorialStep == null)
        {
            status = true;
        }
        return status;
    }

    /// <summary>
    /// Exact, case-sensitive match against the step last set by ShowTutorialStep; false when none
    /// has been shown.
    /// </summary>
    public bool CheckCurrentTutorialStep(string location)
    {
        bool status = false;

        if ((currentTutorialStep != null) && (currentTutorialStep.location == location))
        {
            status = true;
        }
        return status;
    }

    /// <summary>
    /// Places the shared arrow at (209, 112) from the bottom-left corner with the common -211
    /// degree rotation; the PVP-Open setup calls this.
    /// </summary>
    public void EnablePVPArrow()
    {

        arrow.SetActive(true);
        arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
        arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(209, 112);
        arrow.transform.eulerAngles = new Vector3(0, 0, -211);

    }

    public void DismissArrow()
    {
        arrow.SetActive(false);
    }

    /// <summary>
    /// Hides the arrow and panel without dismissing the step, so isTutorialShowing stays true and
    /// the step is neither completed nor saved.
    /// </summary>
    public void HideTutorialViewForBriefCaseDuringCollectionAnimation()
    {
        arrow.SetActive(false);
        panelView.SetActive(false);
    }

    /// <summary>
    /// Sets every step's completed flag to the given value and saves once. Passing false makes
    /// IsTutorialStepCompleted return false for every step in the data.
    /// </summary>
    public void completeAllSteps(bool completed)
    {
        for (int i = 0; i < tutorialData.tutorialSteps.Length; i++)
        {
            tutorialData.tutorialSteps[i].completed = completed;
        }
        TutorialData.SaveData(tutorialData, "BaseBuilderStepsv1");
    }
    #endregion
}
