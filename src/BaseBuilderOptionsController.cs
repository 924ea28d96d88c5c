/*
 * Runs the option bar that appears when an item in the base builder is selected. Init sorts the
 * item into a BehaviourType, and setUI then turns on only the buttons allowed for that type. The
 * click handlers check the placement, update the session score, quests and analytics, and refresh
 * the bottom menu. The selected GameObject, its GridItemModel and the behaviour type are shared
 * state read by most handlers, so Init must run before the object-specific handlers are used. The
 * base-wide actions (save, play, reset, remove all, cancel, finish later) test the layout with the
 * camera's WrongSetup check and the path validator, and the reset family runs its action inside a
 * door close/open coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuilderOptionsController : MonoBehaviour
{
    /// <summary>
    /// Raised by the cancel, save, info, upgrade, collect and remove handlers with the action the
    /// player chose. Each raise is guarded by a null check, so having no subscribers is allowed.
    /// </summary>
    public event Action<ObjectActions> OnOptionButtonClicked;
    public GameObject ObjectCancle;
    public GameObject ObjectSave;
    public GameObject Info;
    public GameObject Upgrade;
    public GameObject CollectIntel;
    public GameObject Repair;
    public GameObject Remove;
    public GameObject CancleOptions;
    public GameObject Play;
    public GameObject ColorPalette;
    public GameObject Store;
    public GameObject InventoryPanel;
    public GameObject RotateProp;
    public GameObject WallEdit;
    public GameObject WallwithDoorEdit;
    public GameObject WallwithGlassEdit;
    public GameObject storePanel;
    public GameObject closeButton;
    public Text GeneratedIntelText;
    public Text repairIntelText;
    public Image saveButtonImage;
    /// <summary>
    /// Mode of the option bar for the current selection. Init and setOptionType write it, and setUI
    /// reads it to choose the visible buttons. It is public, so the value last written stays in
    /// place until the next Init.
    /// </summary>
    public BehaviourType behaviourType;
    /// <summary>
    /// Public flag that other code sets. While it is true, ObjectSaveClick, PlayClick and the
    /// non-tutorial path of SaveClick show an invalid-placement or connection alert instead of
    /// going on.
    /// </summary>
    public bool overlapping = false;
    public GameObject currentSelectedObject;
    public Text selectedObjectNameText;
    public GridItemModel currentGridItemModel;
    private BaseBuilderUIHandler baseBuilderUIhandler;
    /// <summary>
    /// Cost entry for the selected object at its current level. It is reset to null on each
    /// two-argument Init and set again by setOptionType only for intel generators, upgradable
    /// objects and repair objects. setUI reads its repairCost for the repair label.
    /// </summary>
    private UpgradeInfoModal currentObjectUpgradeModal;
    private RoomLayoutHandler roomLayouthandler;
    private CameraFollowAndZoom cameraFollowZoom;
    private BaseBuilderTutorialController base_builder_tutorial_controller;
    private ElevatorStaircaseController elevatorStaircaseController;
    private MainMenuHandler mainMenuHandler;
    public Transform inventory_arrow;
    public Image BoardImage;
    public GameObject StoreMenu;
    public GameObject Inventorymenu;
    public GameObject storeCategoriesMenu;
    public GameObject storeItemsMenu;
    public Text storeItemsTitle;
    public GameObject storeitemCell;
    public GameObject[] chamberGlowItems;
    public Button storeButton;
    public Button inventoryButton;
    public string currentStoreType;
    /// <summary>
    /// Intel amount last pushed in through UpdateGenetatedIntel. CollectIntelClick adds this amount
    /// to the session, and each two-argument Init sets it back to zero.
    /// </summary>
    private long generatedIntel;
    /// <summary>
    /// Code for the pending base-wide action: 1 reset layout, 2 reset rooms, 3 remove all, 4
    /// cancel, 5 finish later. The public entry points set it, ButtonAction reads it after its 0.8
    /// s delay, and ButtonAction sets it back to 0 when finished.
    /// </summary>
    private int buttonIndex;

    /// <summary>
    /// OnEnable can run before Start on the first activation, so the layout handler is fetched here
    /// if it is still missing. Spectate is switched off so gestures act on the selection while the
    /// bar is shown. OnDisable switches it back on.
    /// </summary>
    void OnEnable()
    {
        if (roomLayouthandler == null)
            roomLayouthandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        roomLayouthandler.gestureRecogniser.spectate = false;
    }

    void Start()
    {
        InitializeReferences();
    }

    /// <summary>
    /// Caches the scene objects that most handlers use. It is called from Start, and also lazily
    /// from Init, PlayClick, SaveClick, StoreOpenClose and the reset family when a cached field is
    /// still null. GameObject.Find only returns active objects, so "LiftAndStaircase" must be
    /// active at that point.
    /// </summary>
    void InitializeReferences()
    {
        baseBuilderUIhandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
        roomLayouthandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        cameraFollowZoom = Camera.main.GetComponent<CameraFollowAndZoom>();
        elevatorStaircaseController = GameObject.Find("LiftAndStaircase").GetComponent<ElevatorStaircaseController>();
        base_builder_tutorial_controller = baseBuilderUIhandler.tutorialController;
        mainMenuHandler = baseBuilderUIhandler.mainMenu.GetComponent<MainMenuHandler>();
    }

    /// <summary>
    /// Hiding the bar deselects an intel generator on the layout handler, which pairs with the
    /// OnObjectSelected call in setOptionType. It then puts the gesture recogniser back into
    /// spectate, the state that CancleOptionsClick checks.
    /// </summary>
    void OnDisable()
    {
        if (behaviourType == BehaviourType.IntelGenerator && roomLayouthandler != null)
            roomLayouthandler.OnObjectDeSelect(currentSelectedObject);
        roomLayouthandler.gestureRecogniser.spectate = true;
    }

    /// <summary>
    /// Classifies the selected item and redraws the bar. An unpurchased item becomes Confirm. A
    /// purchased o15 (Lift) or o16 (StaircaseDoor) whose elevator number is still -1 becomes
    /// Confirm until its place is confirmed, and Elevator after that. Every other purchased item is
    /// sorted by setOptionType. For example, a bought lift with elevator_ID -1 and confirmedPlace
    /// true ends up as Elevator, which shows only Remove. ObjectSaveClick and CollectIntelClick
    /// call this again to refresh the bar after they change the model.
    /// </summary>
    public void Init(GameObject currentSelected, GridItemModel gridItemModel)
    {
        // References are initialized lazily because Init can be called by other scripts before
        // this component's Start has run.
        if (baseBuilderUIhandler == null)
            InitializeReferences();
        currentSelectedObject = currentSelected;
        currentGridItemModel = gridItemModel;
        // The previous selection's cost entry is cleared so that a type that does not set it, such
        // as Static or Confirm, cannot show stale costs.
        currentObjectUpgradeModal = null;
        baseBuilderUIhandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
        generatedIntel = 0;
        if (!gridItemModel.isPurchased)
        {
            behaviourType = BehaviourType.Confirm;

        }
        else
        {
            if (gridItemModel.isPurchased)
            {
                // Both conditions call GetComponent on the selected object, so an o15 needs a Lift
                // component and an o16 needs a StaircaseDoor. The second GetComponent only runs
                // when the object code is o16.
                if ((gridItemModel.objectCode == "o15" && currentSelected.GetComponent<Lift>().elevator_ID == -1)
                    || (gridItemModel.objectCode == "o16" && currentSelected.GetComponent<StaircaseDoor>().elevatorNumber_Staircase == -1))
                {
                    if (gridItemModel.objectCode == "o15")
                    {
                        if (!currentSelected.GetComponent<Lift>().confirmedPlace)
                        {
                            behaviourType = BehaviourType.Confirm;
                        }
                        else
                        {
                            behaviourType = BehaviourType.Elevator;
                        }

                    }
                    else if (gridItemModel.objectCode == "o16")
                    {
                        if (!currentSelected.GetComponent<StaircaseDoor>().CONFIRMED_PLACE)
                        {
                            behaviourType = BehaviourType.Confirm;
                        }
                        else
                        {
                            behaviourType = BehaviourType.Elevator;
                        }
                    }
                }
                else
                {
                    setOptionType();
                }
            }


        }

        // setUI must come last because it reads behaviourType, currentGridItemModel and
        // currentObjectUpgradeModal, which were all set above.
        setUI();
    }

    /// <summary>
    /// Wall-edit selection. This overload does not call InitializeReferences, so
    /// baseBuilderUIhandler must already be cached, for example by Start. It also leaves
    /// currentGridItemModel as it was from the previous selection.
    /// </summary>
    public void Init(GameObject current_selected)
    {
        currentSelectedObject = current_selected;
        baseBuilderUIhandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
        // setUI hides every button and then returns at the WallEdit case. The wall-type buttons
        // are shown separately, through WallEditingControl.
        behaviourType = BehaviourType.WallEdit;
        setUI();
    }

    /// <summary>
    /// Rebuilds the visible buttons from behaviourType. Every button is switched off first, so a
    /// change of type never leaves buttons from the previous type on screen. After the switch, it
    /// sets the save/play image, the repair cost label and the object name label.
    /// </summary>
    public void setUI()
    {
        ObjectCancle.SetActive(false);
        ObjectSave.SetActive(false);
        CollectIntel.SetActive(false);
        Repair.SetActive(false);
        Info.SetActive(false);
        Upgrade.SetActive(false);
        Remove.SetActive(false);
        CancleOptions.SetActive(false);
        ColorPalette.SetActive(false);
        Play.SetActive(false);
        Store.SetActive(false);
        // Passing false means the rotate prop button is hidden here for every object type.
        RotateButtonActivation(false);
        WallEdit.SetActive(false);
        WallwithDoorEdit.SetActive(false);
        WallwithGlassEdit.SetActive(false);

        switch (behaviourType)
        {
            case BehaviourType.Confirm:
                ObjectCancle.SetActive(true);
                ObjectSave.SetActive(true);
                break;
            case BehaviourType.IntelGenerator:
                CancleOptions.SetActive(true);
                Play.SetActive(true);
                // Objects coded o1 never get a Remove button in the intel-generator or upgradable
                // layouts.
                if (currentGridItemModel.objectCode != "o1")
                {
                    Remove.SetActive(true);
                }

                break;
            case BehaviourType.Repair:
                CancleOptions.SetActive(true);
                Remove.SetActive(true);
                break;
            case BehaviourType.Upgradable:
                Remove.SetActive(true);
                CancleOptions.SetActive(true);
                Play.SetActive(true);
                if (currentGridItemModel.objectCode == "o1")
                {
                    Remove.SetActive(false);
                }
                break;
            case BehaviourType.Static:
                Remove.SetActive(true);
                CancleOptions.SetActive(true);
                Play.SetActive(true);
                // An oc4 item whose CustomDragHandler marks it as entryRoom keeps only the Play
                // button. The checks for Remove and Cancel are both skipped.
                if (currentGridItemModel.categoryCode == "oc4" && currentSelectedObject.GetComponent<CustomDragHandler>().entryRoom)
                {
                    Remove.SetActive(false);
                    CancleOptions.SetActive(false);
                }
                break;
            // Spectate swaps the bottom menu to the main menu and then still runs the shared
            // save-image and label steps below.
            case BehaviourType.Spectate:
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                break;
            // EditBaseBuilder and WallEdit return early, so the save image, the repair label and
            // the name label are not touched for these types. Nill and any other unlisted type
            // hide everything and still run the steps below.
            case BehaviourType.EditBaseBuilder:
                return;
            case BehaviourType.Elevator:
                Remove.SetActive(true);
                break;
            case BehaviourType.WallEdit:
                return;
        }

        // On an active base whose completed stage is StageII, the main menu button shows "Play".
        // Otherwise it shows "Save" for any type except Confirm, which keeps whatever image was
        // there before.
        if (GameManager.Instance.gameSessionHandler.ActiveBase && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {
            mainMenuHandler.ChnageSvaeImage("Play");
        }
        else if (behaviourType != BehaviourType.Confirm)
        {
            mainMenuHandler.ChnageSvaeImage("Save");

        }

        if (behaviourType == BehaviourType.Repair)
        {
            // The repair cost comes from the entry that setOptionType picked for a damaged object.
            repairIntelText.text = currentObjectUpgradeModal.repairCost.intel.ToString();
        }
        // Hides Upgrade for an oc6 resource at or past its last level. For example, with 3
        // upgradeCost entries, level 3 gives 3 >= 3, so Upgrade is hidden.
        if (currentGridItemModel.categoryCode == "oc6")
        {
            object data = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(currentGridItemModel.categoryCode, currentGridItemModel.objectCode);
            if (data is SKResourceObjModal)
            {
                int level = currentGridItemModel.objectLevel;
                UpgradeInfoModal[] upgradeCost = ((SKResourceObjModal)data).upgradeCost;
                if (level >= upgradeCost.Length)
                {
                    Upgrade.SetActive(false);
                }
            }
        }
        object data1 = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(currentGridItemModel.categoryCode, currentGridItemModel.objectCode);
        if (data1 != null)
        {

            // The catalogue entry is cast to SKBaseModal for its display name, shown in upper
            // case. When the lookup finds nothing, the label is cleared.
            selectedObjectNameText.text = ((SKBaseModal)data1).objectName.ToUpper();
        }
        else
        {
            selectedObjectNameText.text = string.Empty;
        }
        // Enabling the label's Animator lets its animation play for the new name.
        selectedObjectNameText.GetComponent<Animator>().enabled = true;
    }


    /// <summary>
    /// Chooses Repair, Static, IntelGenerator or Upgradable from the object's catalogue data.
    /// Levels count from 1, so the cost entry is upgradeCost[level - 1]; for example, level 2 reads
    /// index 1. An object with any intel in recurringIncom at that level is an intel generator.
    /// Types with no upgrade table, and unknown data types, become Static and return early, so no
    /// cost entry is stored for them.
    /// </summary>
    void setOptionType()
    {
        if (currentGridItemModel != null)
        {
            object data = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(currentGridItemModel.categoryCode, currentGridItemModel.objectCode);

            UpgradeInfoModal upgradeInfo = null;
            int currentLevel = currentGridItemModel.objectLevel;

            // A damaged object is always Repair. Only guard and defense data supply the repair
            // cost entry here.
            if (currentGridItemModel.isDamaged)
            {
                if (data is SKGuardsModel)
                {

                    upgradeInfo = ((SKGuardsModel)data).upgradeCost[currentLevel - 1];

                }
                if (data is SKDefenseObjModal)
                {

                    upgradeInfo = ((SKDefenseObjModal)data).upgradeCost[currentLevel - 1];

                }

                behaviourType = BehaviourType.Repair;
            }
            else
            {
                if (data is SKDefenseObjModal)
                {

                    // A missing or empty upgrade table makes the object Static. The early return
                    // skips the cost storage and the layout registration at the end of this
                    // method.
                    if (((SKDefenseObjModal)data).upgradeCost == null || ((SKDefenseObjModal)data).upgradeCost.Length == 0)
                    {
                        behaviourType = BehaviourType.Static;
                        return;
                    }
                    upgradeInfo = ((SKDefenseObjModal)data).upgradeCost[currentLevel - 1];
                    if (upgradeInfo.recurringIncom.intel > 0)
                    {
                        behaviourType = BehaviourType.IntelGenerator;
                    }
                    else
                    {
                        behaviourType = BehaviourType.Upgradable;
                    }
                }
                else if (data is SKGuardsModel)
                {
                    if (((SKGuardsModel)data).upgradeCost == null || ((SKGuardsModel)data).upgradeCost.Length == 0)
                    {
                        behaviourType = BehaviourType.Static;
                        return;
                    }
                    upgradeInfo = ((SKGuardsModel)data).upgradeCost[currentLevel - 1];
                    if (upgradeInfo.recurringIncom.intel > 0)
                    {
                        behaviourType = BehaviourType.IntelGenerator;
                    }
                    else
                    {
                        behaviourType = BehaviourType.Upgradable;
                    }

                }

                else if (data is SKResourceObjModal)
                {

                    if (((SKResourceObjModal)data).upgradeCost == null || ((SKResourceObjModal)data).upgradeCost.Length == 0)
                    {
                        behaviourType = BehaviourType.Static;
                        return;
                    }
                    SKBaseModal spc021 = (SKBaseModal)data;

                    // Premium resources always read the first upgrade entry, whatever their level.
                    // For example, a premium resource at level 4 still uses upgradeCost[0].
                    if (spc021.isPremiumResource)
                    {
                        upgradeInfo = ((SKResourceObjModal)data).upgradeCost[0];
                    }
                    else
                    {
                        upgradeInfo = ((SKResourceObjModal)data).upgradeCost[currentLevel - 1];
                    }


                    if (upgradeInfo.recurringIncom.intel > 0)
                    {
                        behaviourType = BehaviourType.IntelGenerator;

                    }
                    else
                    {
                        behaviourType = BehaviourType.Upgradable;
                    }
                }
                else if (data is SKSecurityRoomModal)
                {
                    if (((SKSecurityRoomModal)data).upgradeCost == null || ((SKSecurityRoomModal)data).upgradeCost.Length == 0)
                    {
                        behaviourType = BehaviourType.Static;
                        return;
                    }
                    upgradeInfo = ((SKSecurityRoomModal)data).upgradeCost[currentLevel - 1];
                    if (upgradeInfo.recurringIncom.intel > 0)
                    {
                        behaviourType = BehaviourType.IntelGenerator;
                    }
                    else
                    {
                        behaviourType = BehaviourType.Upgradable;
                    }
                }
                else
                {
                    behaviourType = BehaviourType.Static;
                    return;
                }

            }
            // Only intel generators are registered with the layout handler through
            // OnObjectSelected, which receives the chosen cost entry. OnDisable later deselects
            // them.
            if (behaviourType == BehaviourType.IntelGenerator)
            {
                currentObjectUpgradeModal = upgradeInfo;
                BaseBuilderLoader.Instance.roomLayoutHandler.OnObjectSelected(currentObjectUpgradeModal, currentSelectedObject);
            }
            else if (behaviourType == BehaviourType.Upgradable || behaviourType == BehaviourType.Repair)
            {
                currentObjectUpgradeModal = upgradeInfo;
            }

        }
    }

    /// <summary>
    /// Shows the intel the selected generator has produced and enables the collect button only from
    /// 10 upward. For example, 9 leaves the button disabled and 10 enables it. The int is stored
    /// into the long field without loss.
    /// </summary>
    public void UpdateGenetatedIntel(int intel)
    {
        generatedIntel = intel;
        GeneratedIntelText.text = generatedIntel.ToString();
        if (generatedIntel < 10)
        {
            CollectIntel.GetComponent<Button>().interactable = false;
        }
        else
        {
            CollectIntel.GetComponent<Button>().interactable = true;
        }

        GeneratedIntelText.text = generatedIntel.ToString();
    }

    /// <summary>
    /// Sets the main menu image to "Save" through a fresh lookup of the main menu, without using
    /// the cached mainMenuHandler.
    /// </summary>
    public void UpdateSaveButtonText()
    {
        MainMenuHandler menuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        menuHandler.ChnageSvaeImage("Save");
    }

    /// <summary>
    /// Cancels the placement or edit of the selected object. The whole action is blocked while a
    /// tutorial is showing. Otherwise it raises the event, deletes through the UI handler, redraws
    /// the menus and fires the cancel analytics event.
    /// </summary>
    public void ObjectCancleClick()
    {
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (OnOptionButtonClicked != null)
            OnOptionButtonClicked(ObjectActions.CancleObject);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        if (baseBuilderUIhandler != null)
        {

            baseBuilderUIhandler.DeleteObject(true);

        }
        // Cancelling a lift while another lift is under construction sets the type to Nill. setUI
        // then hides every button, and because Nill is not a listed case it still refreshes the
        // save image and labels.
        if (currentGridItemModel != null && currentGridItemModel.objectCode == "o15" && elevatorStaircaseController.underConstruction_Lift != null)
        {
            behaviourType = BehaviourType.Nill;
            setUI();
        }
        else
            baseBuilderUIhandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);


        // The analytics values are read from the selected GameObject's own GridItem model, not
        // from currentGridItemModel.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("assetName", currentSelectedObject.GetComponent<GridItem>().gridItemModel.assetName);
        dic.Add("assetLevel", string.Empty + currentSelectedObject.GetComponent<GridItem>().gridItemModel.objectLevel);
        AnalyticsManager.FireAnalyticsEvent("base_asset_cancelled", dic);

        MainMenuHandler menuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        menuHandler.ChangeButtonPosition(true);
    }

    /// <summary>
    /// Confirms the placement of the selected object. Tutorial steps are handled first. The general
    /// path then checks the position and, for a valid one, marks the item purchased, runs the
    /// category steps, charges the scaled price, awards XP and fires analytics. When the position
    /// is invalid it shows an alert instead, except during a tutorial.
    /// </summary>
    public void ObjectSaveClick()
    {

        // Only tutorial steps whose location contains "Confirm" take this branch. After saving and
        // uploading, execution carries on into the placement check below; it does not return.
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            string location = base_builder_tutorial_controller.currentTutorialStep.location;
            if (location.Contains("Confirm") || location.Equals("StoreTurrent-Confirm"))
            {


                currentSelectedObject.GetComponent<GridItem>().gridItemModel.isPurchased = true;
                if (location.Contains("StoreTurrent-Confirm"))
                {
                    GridItem gridItem = currentSelectedObject.GetComponent<GridItem>();
                    EnemyModel enemyToBeUpdated = (EnemyModel)currentGridItemModel;
                    enemyToBeUpdated.parentGridPosition = currentSelectedObject.transform.parent.parent.GetComponent<GridItem>().gridItemModel.position;
                    gridItem.UpdateSavedModel(enemyToBeUpdated);
                }

                if (location.Contains("StoreRoom-Confirm"))
                {
                    // The StoreRoom-Confirm step looks for the grid item whose model ID is 0. Only
                    // when that item sits at cell (5, -4) is its ID changed to -7. At any other
                    // cell the method returns at once, so there is no UIReset, no upload and no
                    // general save.
                    CustomDragHandler itemToConfirm = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == 0).GetComponent<CustomDragHandler>();
                    if (itemToConfirm.gridItem.xCell == 5 && itemToConfirm.gridItem.yCell == -4)
                    {
                        itemToConfirm.gridItem.gridItemModel.ID = -7;
                    }
                    else
                        return;
                }
                if (location.Contains("StoreStairCase-Confirm-1"))
                {
                    StaircaseDoor staircaseDoor = currentSelectedObject.GetComponent<StaircaseDoor>();
                    staircaseDoor.StaircConfirmFromTutorial();
                }
                else if (location.Contains("StoreStairCase-Confirm-2"))
                {
                    StaircaseDoor staircaseDoor = currentSelectedObject.GetComponent<StaircaseDoor>();
                    staircaseDoor.StairConfirm();
                }

                // The tutorial confirm resets the bar, closes the tutorial view and then saves and
                // uploads the session.
                UIReset();
                base_builder_tutorial_controller.DismissTutorialViewExternally();
                GameManager.Instance.gameSessionHandler.SaveAndUploadSession(true, false);

            }

        }

        // An overlapping placement, or a camera that reports an invalid elevator stop, blocks the
        // save. During a tutorial it returns quietly; otherwise the player gets an adjust alert.
        if (overlapping || !cameraFollowZoom.elevator_stop_valid_pos)
        {
            if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
            {
                return;
            }
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalid").ToUpper(), LocalizationManager.Instance.GetText("invalidPosition").ToUpper(), null, LocalizationManager.Instance.GetText("adjust").ToUpper(), AlertType.NormalOkAlert);
        }
        else
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

            // Objects outside the "oc3" and "oc4" categories exit here without being confirmed
            // while they are in free-flow drag.
            if (currentGridItemModel.categoryCode != "oc3" && currentGridItemModel.categoryCode != "oc4")
            {
                if (currentSelectedObject.GetComponent<CustomDragHandler>().free_flow)
                {
                    return;
                }
            }

            // The item is marked purchased before the category-specific steps run. The lift path
            // can turn this back to false if the lifts do not line up.
            currentSelectedObject.GetComponent<GridItem>().gridItemModel.isPurchased = true;
            if (currentGridItemModel.categoryCode == "oc9")
            {
                if (currentSelectedObject.GetComponent<CustomDragHandler>().free_flow)
                {
                    return;
                }
                // For oc9 items, the enemy model records the grid position of the GridItem two
                // transform levels up, so the item must sit at that depth under a grid item. The
                // model is then saved and the appointing quest advances by one.
                GridItem gridItem = currentSelectedObject.GetComponent<GridItem>();
                EnemyModel enemyToBeUpdated = (EnemyModel)currentGridItemModel;
                enemyToBeUpdated.parentGridPosition = currentSelectedObject.transform.parent.parent.GetComponent<GridItem>().gridItemModel.position;
                gridItem.UpdateSavedModel(enemyToBeUpdated);
                GameManager.Instance.questManager.UpdateQuest(QuesTypes.SecureBaseByAppointingEnemies, 1, WeaponType.None, BluePrintModel.BluePrintType.None);

            }
            else if (currentGridItemModel.objectCode == "o15")
            {
                // The lift is aligned first, and then the grid's objOverlap flag is checked. A
                // lift that is misaligned and was not placed from inventory is returned to
                // unpurchased, and the save stops with an alert. A lift from inventory goes on
                // even when it overlaps.
                Lift liftscript = currentSelectedObject.GetComponent<Lift>();

                liftscript.AlignTheLift();

                if (liftscript.thisLiftGridItem.gridSystem.objOverlap)
                {
                    if (!liftscript.thisLiftGridItem.is_from_inventory)
                    {
                        liftscript.thisLiftGridItem.gridItemModel.isPurchased = false;
                        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalid").ToUpper(), LocalizationManager.Instance.GetText("elevatorsNotAligned").ToUpper(), null, LocalizationManager.Instance.GetText("adjust").ToUpper(), AlertType.NormalOkAlert);
                        return;
                    }
                }

                if (liftscript.thisLiftGridItem.is_from_inventory)
                {
                    liftscript.from_inventory_and_confirmed = true;
                }


                // These lift steps run in a fixed order: chambers, position validity, extra
                // pillars, and finally the confirm call itself.
                liftscript.CheckChambers();
                liftscript.ValidPositionCheck();
                liftscript.ExtraPillarController();
                liftscript.OnClickConfirm(true);

            }
            else if (currentGridItemModel.objectCode == "o16" && !base_builder_tutorial_controller.isTutorialShowing)
            {
                StaircaseDoor staircaseDoor = currentSelectedObject.GetComponent<StaircaseDoor>();
                staircaseDoor.StairConfirm();
                staircaseDoor.ExtraPillarCreator();
            }
            else if (currentGridItemModel.objectCode == "o13")
            {
                GameManager.Instance.questManager.UpdateQuest(QuesTypes.InstallComputer, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
            }
            if (OnOptionButtonClicked != null)
            {
                OnOptionButtonClicked(ObjectActions.Save);
            }

            // Pricing uses the catalogue entry of the selected GameObject's own model. The as-cast
            // gives null when the entry is not an SKBaseModal.
            SKBaseModal spc025 = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(
                currentSelectedObject.GetComponent<GridItem>().gridItemModel.categoryCode, currentSelectedObject.GetComponent<GridItem>().gridItemModel.objectCode) as SKBaseModal;
            Cost cost = spc025.purchaseCost;
            Cost incomeCost = spc025.incomeReward;

            List<GridItemModel> listOfSimilarItems = GameManager.Instance.gameSessionHandler.ObjectOccurence(
                spc025.objectCode, spc025.categoryCode);

            // The count of matching items in the session, minus one, gives the number of earlier
            // copies. For room codes o2, o3, o4, o5, o6 and o8, the matching GameConstants count
            // is also subtracted, and the result is clamped at zero.
            int occurence = (listOfSimilarItems.Count) - 1;
            int limit = 0;
            if (spc025.objectCode == "o2")
            {
                limit = GameConstants.ONE_ONE_ROOMS_COUNT;
                occurence = occurence - GameConstants.ONE_ONE_ROOMS_COUNT;
            }
            if (spc025.objectCode == "o3")
            {
                limit = GameConstants.ONE_TWO_ROOMS_COUNT;
                occurence = occurence - GameConstants.ONE_TWO_ROOMS_COUNT;
            }
            if (spc025.objectCode == "o4")
            {
                limit = GameConstants.ONE_THREE_ROOMS_COUNT;
                occurence = occurence - GameConstants.ONE_THREE_ROOMS_COUNT;
            }
            if (spc025.objectCode == "o5")
            {
                limit = GameConstants.TWO_TWO_ROOMS_COUNT;
                occurence = occurence - GameConstants.TWO_TWO_ROOMS_COUNT;

            }
            if (spc025.objectCode == "o6")
            {
                limit = GameConstants.TWO_THREE_ROOMS_COUNT;
                occurence = occurence - GameConstants.TWO_THREE_ROOMS_COUNT;
            }

            if (spc025.objectCode == "o8")
            {
                limit = GameConstants.THREE_THREE_ROOMS_COUNT;
                occurence = occurence - GameConstants.THREE_THREE_ROOMS_COUNT;
            }

            if (occurence < 0)
            {
                occurence = 0;
            }
            int honerPoints = 0;

            if (incomeCost.points > 0)
            {
                honerPoints = incomeCost.points;
            }
            long intel = spc025.purchaseCost.intel;
            // Each earlier copy multiplies the price once, with the result truncated to an int at
            // every step. For example, a purchase intel of 100 with a multiplier of 1.5 and 2
            // earlier copies gives 100, then 150, then 225. A starting price of 101 gives 151
            // after one step. When the multiplier is 0 or below, the base price is charged.
            int sixes = occurence;
            if (spc025.costMultiplier > 0)
            {

                for (; sixes > 0; sixes--)
                {
                    intel = (int)(intel * spc025.costMultiplier);
                }
            }
            // Premium resources take the scaled price from the third UpdateScore argument as an
            // int; all other items take it from the second argument. XP comes from the entry's
            // positive incomeReward points in both cases.
            if (spc025.isPremiumResource)
            {
                GameManager.Instance.gameSessionHandler.UpdateScore(honerPoints, 0, (int)(-intel), 0, false);
            }
            else
                GameManager.Instance.gameSessionHandler.UpdateScore(honerPoints, -intel, 0, 0, false);


            string floatingString = string.Empty;
            floatingString += "\n +" + honerPoints.ToString() + " XP";
            // Objects o13 and o1 get their timestamp set to server time on placement, and their
            // saved model is updated.
            switch (currentGridItemModel.objectCode)
            {
                case "o13":
                case "o1":
                    currentGridItemModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
                    currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(currentGridItemModel);
                    break;

            }


            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("assetName", currentGridItemModel.objectCode + "_" + currentGridItemModel.objectLevel);
            dic.Add("drivenType", "build");
            AnalyticsManager.FireAnalyticsEvent("base_asset_added", dic);


            // While an elevator is still under construction, saving an o15 or o16 runs Init again,
            // so the bar moves on to the Confirm or Elevator layout. Otherwise the arrow is
            // hidden.
            if (elevatorStaircaseController.IsElevatorUnderConstruction()
                && (currentGridItemModel.objectCode == "o15" || currentGridItemModel.objectCode == "o16"))
            {
                Init(currentSelectedObject, currentGridItemModel);
            }
            else
            {
                roomLayouthandler.SetArrowVisibility(false);
            }

            GameManager.Instance.gameSessionHandler.ActiveBase = false;// Base staus changed to inactive

        }
    }

    /// <summary>
    /// Waits for the given delay and then loads the named prefab from Resources/Prefabs/DevPrefabs
    /// under the selected object, placed at half the object's cell width and 13 units up. After 0.3
    /// s more it adds a RewardText popup 5 units to the left, at z -6 and three times its normal
    /// scale. The selected object must have a CustomDragHandler, and the prefab must have an
    /// IntelPoints child with a MoveObjectController.
    /// </summary>
    IEnumerator generatedIntelAnim(string prefebName, float delay, GameObject destination, ObjectAnimType animType, string rewardString)
    {
        yield return new WaitForSeconds(delay);
        string objPath = "Prefabs/DevPrefabs/" + prefebName;
        GameObject objAnim = Instantiate(Resources.Load(objPath), currentSelectedObject.transform) as GameObject;
        CustomDragHandler drag = currentSelectedObject.GetComponent<CustomDragHandler>();
        float _xpos = drag.numberOfXcell * drag.CELL_SIZE_X / 2;
        Vector3 pos = new Vector3(_xpos, 13f, 00f);
        objAnim.transform.localPosition = pos;
        objAnim.transform.Find("IntelPoints").GetComponent<MoveObjectController>().AnimateInit(objAnim, animType);
        yield return new WaitForSeconds(0.3f);
        objPath = "Prefabs/DevPrefabs/RewardText";
        GameObject obj = Instantiate(Resources.Load(objPath)) as GameObject;
        obj.transform.SetParent(currentSelectedObject.transform);
        obj.transform.localPosition = new Vector3(_xpos - 5f, 13, -6);
        obj.GetComponent<RewardTextPopUp>().updateRewardText(rewardString, 4f, 65);
        obj.transform.localScale = 3 * Vector3.one;

    }

    /// <summary>
    /// Re-fetches the UI handler and the tutorial controller on every click. In a tutorial, the
    /// repair happens right away when the session holds enough intel: the damaged flag is cleared,
    /// the model is saved, the object is repaired and the cost is deducted. The Turret-Repair step
    /// then closes the tutorial and the upgrade panel. Outside a tutorial, this opens the
    /// RepairScreen with this panel's GameObject and the GridItem's own cost entry.
    /// </summary>
    public void RepairButtonClick()
    {

        baseBuilderUIhandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
        base_builder_tutorial_controller = baseBuilderUIhandler.tutorialController;
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            if (GameManager.Instance.gameSessionHandler.intel >= currentSelectedObject.GetComponent<GridItem>().currentObjectUpgradeModal.repairCost.intel)
            {
                currentSelectedObject.GetComponent<GridItem>().gridItemModel.isDamaged = false;
                currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(currentSelectedObject.GetComponent<GridItem>().gridItemModel);
                currentSelectedObject.GetComponent<GridItem>().RepairObject(true);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -currentSelectedObject.GetComponent<GridItem>().currentObjectUpgradeModal.repairCost.intel, 0, 0, false);
            }
            if (base_builder_tutorial_controller.isTutorialShowing)
            {
                string location = base_builder_tutorial_controller.currentTutorialStep.location;
                if (location.Equals("Turret-Repair"))
                {
                    base_builder_tutorial_controller.DismissTutorialViewExternally();
                    baseBuilderUIhandler.UpgradePanelControl(false);

                }
            }
            return;
        }

        GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/RepairScreen", false);
        screen.transform.SetAsLastSibling();
        screen.GetComponent<RepairScreen>().Init(currentSelectedObject.GetComponent<GridItem>().gridItemModel, gameObject, currentSelectedObject.GetComponent<GridItem>().currentObjectUpgradeModal, null);

    }

    /// <summary>
    /// Opens the info view. Objects coded o1 use the security-room screen and all others use the
    /// resource screen; either one is moved to the last sibling so it draws on top, then switched
    /// to info mode.
    /// </summary>
    public void ObjectInfoClick()
    {
        if (OnOptionButtonClicked != null)
            OnOptionButtonClicked(ObjectActions.Info);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        if (currentGridItemModel.objectCode == "o1")
        {
            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/SecurityRoomUpdateScreen", false);
            screen.transform.SetAsLastSibling();
            screen.GetComponent<UpgradeSecurityScreen>().Init(currentGridItemModel, currentSelectedObject);
            screen.GetComponent<UpgradeSecurityScreen>().SetViewForInfo();
        }
        else
        {

            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/ResourceUpdateScreen", false);
            screen.transform.SetAsLastSibling();
            screen.GetComponent<UpgradeScreen>().Init(currentGridItemModel, currentSelectedObject);
            screen.GetComponent<UpgradeScreen>().SetViewForInfo();
        }

    }

    /// <summary>
    /// Opens the same two screens as ObjectInfoClick, choosing between them the same way. It leaves
    /// them in their default upgrade view.
    /// </summary>
    public void ObjectUpgradeClick()
    {
        if (OnOptionButtonClicked != null)
            OnOptionButtonClicked(ObjectActions.Upgrade);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        if (currentGridItemModel.objectCode == "o1")
        {
            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/SecurityRoomUpdateScreen", false);
            screen.transform.SetAsLastSibling();
            screen.GetComponent<UpgradeSecurityScreen>().Init(currentGridItemModel, currentSelectedObject);

        }
        else
        {

            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/ResourceUpdateScreen", false);
            screen.transform.SetAsLastSibling();
            screen.GetComponent<UpgradeScreen>().Init(currentGridItemModel, currentSelectedObject);

        }

    }

    /// <summary>
    /// Collects the selected generator's intel while there is still room in storage. Any amount
    /// above the storage cap is kept on the model as previouslyRemainedIntel. For example, with 900
    /// held, a cap of 1000 and 250 generated, 150 is kept, and UpdateScore still receives the full
    /// 250. When the session is already at or above the cap, nothing is collected, but the bar is
    /// still rebuilt.
    /// </summary>
    public void CollectIntelClick()
    {
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (OnOptionButtonClicked != null)
            OnOptionButtonClicked(ObjectActions.CollectIntel);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        if (GameManager.Instance.gameSessionHandler.intel < GameManager.Instance.gameSessionHandler.totalIntelStorage)
        {
            if (generatedIntel + GameManager.Instance.gameSessionHandler.intel > GameManager.Instance.gameSessionHandler.totalIntelStorage)
            {
                long remainedIntel = generatedIntel + GameManager.Instance.gameSessionHandler.intel - GameManager.Instance.gameSessionHandler.totalIntelStorage;
                if (remainedIntel > 0)
                {
                    currentGridItemModel.previouslyRemainedIntel = remainedIntel;
                }
                else
                {
                    currentGridItemModel.previouslyRemainedIntel = 0;
                }

            }
            else
            {
                currentGridItemModel.previouslyRemainedIntel = 0;
            }
            GameManager.Instance.gameSessionHandler.UpdateScore(0, (int)generatedIntel, 0, 0, false);
            GameManager.Instance.questManager.UpdateQuest(QuesTypes.CollectFromComputers, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
            // Saving the model with server time as its timestamp is done right after collecting,
            // together with the quest update.
            currentGridItemModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
            currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(currentGridItemModel);
        }
        // Init runs again so that generatedIntel is set back to zero and the buttons are redrawn
        // for the updated model.
        Init(currentSelectedObject, currentGridItemModel);
    }

    /// <summary>
    /// During a tutorial only the Turret-Repair step gets through. It closes the tutorial and
    /// restores the object's health through MBEnemyPlacementRules; every other tutorial step
    /// returns. If the tutorial still reports showing after that, the bar is reset. Otherwise the
    /// RepairScreen opens with this controller and the stored cost entry.
    /// </summary>
    public void RepairClick()
    {
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            string location = base_builder_tutorial_controller.currentTutorialStep.location;
            if (location.Equals("Turret-Repair"))
            {
                base_builder_tutorial_controller.DismissTutorialViewExternally();

                currentSelectedObject.GetComponent<MBEnemyPlacementRules>().HealthControl(true);

            }
            else
            {
                return;
            }
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            UIReset();
        }
        else
        {

            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/RepairScreen", false);
            screen.transform.SetAsLastSibling();
            screen.GetComponent<RepairScreen>().Init(currentGridItemModel, currentSelectedObject, currentObjectUpgradeModal, this);
        }
    }


    /// <summary>
    /// Removes the selected object and redraws the bar. The UI handler is fetched if it is missing,
    /// but the tutorial controller and the elevator controller must already be cached.
    /// </summary>
    public void ObjectRemoveClick()
    {
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (OnOptionButtonClicked != null)
            OnOptionButtonClicked(ObjectActions.RemoveObject);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        if (baseBuilderUIhandler == null)
            baseBuilderUIhandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
        baseBuilderUIhandler.DeleteObject(true);
        if (currentGridItemModel.objectCode == "o15" && elevatorStaircaseController.underConstruction_Lift != null)
        {
            behaviourType = BehaviourType.Nill;
            setUI();
        }
        else
            baseBuilderUIhandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);

        // Removing anything outside categories oc6 and oc7 marks the base inactive.
        if (!(currentGridItemModel.categoryCode.Equals("oc6") || currentGridItemModel.categoryCode.Equals("oc7")))
        {
            GameManager.Instance.gameSessionHandler.ActiveBase = false;//Base staus changed to inactive
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("assetName", currentSelectedObject.GetComponent<GridItem>().gridItemModel.objectCode);
        dic.Add("assetLevel", string.Empty + currentSelectedObject.GetComponent<GridItem>().gridItemModel.objectLevel);
        AnalyticsManager.FireAnalyticsEvent("base_asset_removed", dic);

    }

    /// <summary>
    /// Closes the options and returns to the default bar. Nothing happens while spectating, at the
    /// Turret-Repair, CancleOptionsClick or Save-Base tutorial steps, with no selected model, or
    /// while the camera reports a wrong setup.
    /// </summary>
    public void CancleOptionsClick()
    {
        if (roomLayouthandler == null)
            roomLayouthandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        if (roomLayouthandler.gestureRecogniser.spectate)
        {
            return;
        }
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            string location = base_builder_tutorial_controller.currentTutorialStep.location;
            if (location.Equals("Turret-Repair") || location.Equals("CancleOptionsClick") || location.Equals("Save-Base"))
            {
                return;
            }
        }
        if (currentGridItemModel != null)
        {
            if (cameraFollowZoom != null && cameraFollowZoom.WrongSetup())
            {
                return;
            }
        }
        else
        {
            return;
        }
        UIReset();

    }

    /// <summary>
    /// Plays the tap sound, hides the layout arrow and puts the bottom menu back to the base
    /// builder options. When the UI handler has not been cached yet, the menu is left alone.
    /// </summary>
    public void UIReset()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        BaseBuilderLoader.Instance.roomLayoutHandler.SetArrowVisibility(false);
        if (baseBuilderUIhandler != null)
        {

            baseBuilderUIhandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
        }


    }


    /// <summary>
    /// Saves the base session before the layout switches to spectate mode, then fires the
    /// save-success analytics event with campaign, player and security levels and honor points.
    /// </summary>
    public void MoveToSpectateMode()
    {
        GameManager.Instance.gameSessionHandler.SaveBaseSession();
        roomLayouthandler.MoveToSpectateMode();

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        dic.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        AnalyticsManager.FireAnalyticsEvent("base_saved_Successfull", dic);
    }

    /// <summary>
    /// Starts a campaign test play of the base. It is blocked during a tutorial, by a wrong camera
    /// setup, by overlapping, or when no valid path exists. In those failed checks the base is
    /// marked inactive and invalid-placement analytics are sent. On success the elevator system
    /// data is saved before the level selection screen opens.
    /// </summary>
    public void PlayClick()
    {
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalid").ToUpper(), LocalizationManager.Instance.GetText("invalidPosition").ToUpper(), null, LocalizationManager.Instance.GetText("adjust").ToUpper(), AlertType.NormalOkAlert);
            return;
        }

        if (overlapping || !AItest())
        {
            GameManager.Instance.gameSessionHandler.ActiveBase = false;// Base staus changed to inactive
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(), LocalizationManager.Instance.GetText("mustHaveValiConnections").ToUpper(), null, LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            AnalyticsManager.FireAnalyticsEvent("Base_InvalidPlacement", dic);
        }
        else
        {
            elevatorStaircaseController.SaveElevatorSysJSONData();
            GameManager.Instance.gamePlayType = GamePlayType.CampaignTestPlay;
            GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true);
            // The level selection screen takes the HUD's current sibling index, which places it
            // just under the HUD in draw order.
            screen.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
            screen.GetComponent<LevelScreen>().Init(null);

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            dic.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            AnalyticsManager.FireAnalyticsEvent("base_Play_start", dic);
        }
    }

    /// <summary>
    /// Closes the doors, waits 0.8 s, switches to spectate mode and then opens the doors again. The
    /// mode change therefore happens while the doors are shut.
    /// </summary>
    IEnumerator UpdateInActiveBaseToActiveBase()
    {

        BaseBuilderLoader.Instance.PlayCloseDoorAnimation();
        yield return new WaitForSeconds(0.8f);
        MoveToSpectateMode();

        BaseBuilderLoader.Instance.PlayOpenDoorAnimation();
    }

    /// <summary>
    /// Saves the base. In a tutorial, only the Save-Base and StoreTurrent-Save steps do anything,
    /// and every tutorial case returns afterward. Outside a tutorial, a valid base goes to spectate
    /// through the door coroutine. The exception is when the security level is above playTestLevel
    /// and the base is inactive; then an alert offers a test play instead.
    /// </summary>
    public void SaveClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            string location = base_builder_tutorial_controller.currentTutorialStep.location;
            if (location.Contains("Save-Base"))
            {
                if (AItest())
                {

                    elevatorStaircaseController.SaveElevatorSysJSONData();
                    base_builder_tutorial_controller.DismissTutorialViewExternally();

                    // Above playTestLevel, the tutorial save asks the player to play through an
                    // alert. ProceedWithgame is subscribed to its dismissal and unsubscribes
                    // itself when it runs.
                    if (GameManager.Instance.gameSessionHandler.FetchLevel() > GameManager.Instance.skDataHolder.masterValues.playTestLevel)
                    {
                        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(), LocalizationManager.Instance.GetText("reachSecurityRoom").ToUpper(), null, LocalizationManager.Instance.GetText("play").ToUpper(), AlertType.NormalOkAlert);

                        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
                        alertController.AlertDismissAction += ProceedWithgame;
                    }
                    else
                    {
                        StartCoroutine(UpdateInActiveBaseToActiveBase());
                    }

                }
                else
                {
                    GameManager.Instance.gameSessionHandler.ActiveBase = false;// Base staus changed to inactive
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(), LocalizationManager.Instance.GetText("mustHaveValiConnections").ToUpper(), null, LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
                }
            }
            else if (location.Contains("StoreTurrent-Save"))
            {
                elevatorStaircaseController.SaveElevatorSysJSONData();
                base_builder_tutorial_controller.DismissTutorialViewExternally();
                GameManager.Instance.gameSessionHandler.SaveBaseSession();
            }

            return;
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalid").ToUpper(), LocalizationManager.Instance.GetText("invalidPosition").ToUpper(), null, LocalizationManager.Instance.GetText("adjust").ToUpper(), AlertType.NormalOkAlert);
            return;
        }

        // The arrow is hidden before the path check, so it stays hidden even when the save is
        // refused.
        roomLayouthandler.SetArrowVisibility(false);

        if (overlapping || !AItest())
        {
            GameManager.Instance.gameSessionHandler.ActiveBase = false;// Base staus changed to inactive
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(), LocalizationManager.Instance.GetText("mustHaveValiConnections").ToUpper(), null, LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            AnalyticsManager.FireAnalyticsEvent("Base_InvalidPlacement", dic);
        }
        else
        {
            elevatorStaircaseController.SaveElevatorSysJSONData();
            // When the security level is at or below playTestLevel, the base always goes straight
            // to spectate. Above it, only an already active base does. An inactive one shows the
            // play alert and the save-start analytics event instead.
            if (GameManager.Instance.gameSessionHandler.FetchLevel() > GameManager.Instance.skDataHolder.masterValues.playTestLevel)
            {
                if (GameManager.Instance.gameSessionHandler.ActiveBase)
                {
                    StartCoroutine(UpdateInActiveBaseToActiveBase());
                }
                else
                {
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("saveBase").ToUpper(), LocalizationManager.Instance.GetText("reachSecurityRoom").ToUpper(), null, LocalizationManager.Instance.GetText("play").ToUpper(), AlertType.NormalOkAlert);

                    AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
                    alertController.AlertDismissAction += ProceedWithgame;
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
                    dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
                    dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
                    dic.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
                    AnalyticsManager.FireAnalyticsEvent("base_save_start", dic);


                }
            }
            else
            {
                StartCoroutine(UpdateInActiveBaseToActiveBase());

            }
        }

    }

    /// <summary>
    /// Only o17 and o10 items can show the rotate button, and then only when status is true. Every
    /// other item, or no model at all, hides it.
    /// </summary>
    void RotateButtonActivation(bool status)
    {

        if (currentGridItemModel != null && (currentGridItemModel.objectCode.Equals("o17") || currentGridItemModel.objectCode.Equals("o10")))
        {
            RotateProp.SetActive(status);
        }
        else
        {
            RotateProp.SetActive(false);
        }

    }

    /// <summary>
    /// Mirrors the object horizontally by negating its x scale, so repeated clicks switch between 1
    /// and -1. Y and z are always reset to 1, which drops any other scale on those axes.
    /// </summary>
    public void RotateButtonClick()
    {
        Transform tempTransform = currentSelectedObject.transform;
        currentSelectedObject.transform.localScale = new Vector3(tempTransform.localScale.x * (-1), 1, 1);
    }

    /// <summary>
    /// Shows the colour palette only for oc3 and oc4 items.
    /// </summary>
    void ColorPaletteSetting()
    {
        if (currentGridItemModel.categoryCode == "oc4" || currentGridItemModel.categoryCode == "oc3")
        {
            ColorPalette.SetActive(true);
        }
        else
        {
            ColorPalette.SetActive(false);
        }
    }
    void SetInventoryStatus()
    {
    }

    public void InventoryVisibility()
    {
    }

    /// <summary>
    /// Shows the two wall-type buttons other than the current one. An object with GlassScattering
    /// counts as a glass wall and is offered wall and door. An object on the WallwithDoor layer is
    /// offered wall and glass. Any other wall is offered door and glass.
    /// </summary>
    public void WallEditingControl()
    {

        if (currentSelectedObject.GetComponent<GlassScattering>() != null)
        {
            EnableDisableOfWall(true, true, false);
        }
        else if (currentSelectedObject.layer == LayerMask.NameToLayer("WallwithDoor"))
        {
            EnableDisableOfWall(true, false, true);
        }
        else
        {
            EnableDisableOfWall(false, true, true);
        }
    }

    void EnableDisableOfWall(bool wall, bool wall_with_door, bool wall_with_glass)
    {
        WallEdit.SetActive(wall);
        WallwithDoorEdit.SetActive(wall_with_door);
        WallwithGlassEdit.SetActive(wall_with_glass);
    }

    /// <summary>
    /// Asks the PartitionHandler two transform levels above the wall to switch its type. A value of
    /// 1 gives a plain wall, 2 a wall with a door, and any other value a wall with glass.
    /// </summary>
    public void ChangeWall(int wall_type)
    {
        if (wall_type == 1)
        {
            currentSelectedObject.transform.parent.parent.GetComponent<PartitionHandler>().WallChangerControl(currentSelectedObject.transform, WallType.Wall);
        }
        else if (wall_type == 2)
        {
            currentSelectedObject.transform.parent.parent.GetComponent<PartitionHandler>().WallChangerControl(currentSelectedObject.transform, WallType.WallwithDoor);
        }
        else
        {
            currentSelectedObject.transform.parent.parent.GetComponent<PartitionHandler>().WallChangerControl(currentSelectedObject.transform, WallType.WallwithGlass);
        }

    }
    /// <summary>
    /// Passes the path check to the PathValidatorAI on the layout handler's GameObject. Save and
    /// play require this to be true.
    /// </summary>
    bool AItest()
    {
        return roomLayouthandler.gameObject.GetComponent<PathValidatorAI>().CheckValidPath();
    }

    /// <summary>
    /// Removes itself from the alert first, so it runs once for each alert it was added to. Only
    /// the right-hand button starts the test play flow, which is the same as the one in PlayClick.
    /// </summary>
    void ProceedWithgame(bool isRightButton, bool isBack)
    {
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction -= ProceedWithgame;
        if (isRightButton)
        {
            GameManager.Instance.gamePlayType = GamePlayType.CampaignTestPlay;
            GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
            GameObject screen = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true);
            screen.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
            screen.GetComponent<LevelScreen>().Init(null);
        }
    }


    /// <summary>
    /// Last chamber theme applied through ChamberColorOptions. It starts at -1, so the first real
    /// theme always passes the repeat check.
    /// </summary>
    int prevChamberIndex = -1;
    /// <summary>
    /// Applies a chamber theme on every call, including the default -1. Only a real theme index
    /// that differs from the last one fires analytics and moves the highlight. The index counts
    /// from 1, so theme 3 reads colorCosts[2] for its cost and lights chamberGlowItems[2]. The
    /// frame image of the lit button is hidden, while the other buttons keep their frames with
    /// their glow turned off.
    /// </summary>
    public void ChamberColorOptions(int theme_index = -1)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        currentSelectedObject.GetComponent<PartitionHandler>().ChamberThemeControl(theme_index, true);

        if (theme_index != -1)
        {
            if (prevChamberIndex == theme_index)
            {
                return;
            }
            prevChamberIndex = theme_index;
            int theme_index1 = theme_index - 1;
            List<SKColorCostModal> skColorCostModals = GameManager.Instance.skDataHolder.colorCosts;
            SKColorCostModal skColorCostModal = skColorCostModals[theme_index1];
            int cost = skColorCostModal.cost;

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            dic.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            dic.Add("roomname", currentGridItemModel.objectCode);
            dic.Add("roomcolorchange", string.Empty + theme_index);
            dic.Add("roomcolorchangecost", string.Empty + cost);
            AnalyticsManager.FireAnalyticsEvent("Room_Colorchange", dic);
            for (int i = 0; i < chamberGlowItems.Length; i++)
            {
                if (i == theme_index - 1)
                {
                    chamberGlowItems[i].transform.parent.GetComponent<Image>().enabled = false;
                    chamberGlowItems[i].SetActive(true);
                }
                else
                {
                    chamberGlowItems[i].transform.parent.GetComponent<Image>().enabled = true;
                    chamberGlowItems[i].SetActive(false);
                }

            }
        }

    }


    /// <summary>
    /// A positive dismissal opens the HUD's plus-button flow for slot 1, tagged as coming from the
    /// out-of-resource alert.
    /// </summary>
    void PurchaseAlertDismissed(bool status)
    {
        if (status)
        {
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert");
        }
    }

    /// <summary>
    /// Switches between the store (1) and the inventory (2); other values do nothing. When a store
    /// tab was opened before, it is rebuilt through InventoryStoreMenuSelected, but the category
    /// list is shown instead of the items.
    /// </summary>
    public void InventoryMeuButtonAction(int index)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        if (index == 1)
        {
            //store
            Debug.Log("load store");
            Inventorymenu.SetActive(false);
            StoreMenu.SetActive(true);

            if (currentStoreType != null)
            {
                InventoryStoreMenuSelected(currentStoreType);
                storeCategoriesMenu.gameObject.SetActive(true);
                storeItemsMenu.gameObject.SetActive(false);
            }
        }
        else if (index == 2)
        {
            //inventory
            Debug.Log("loadinventory");
            Inventorymenu.SetActive(true);
            StoreMenu.SetActive(false);

        }
    }

    /// <summary>
    /// Rebuilds the item list for one store tab. The template cell is turned off first, so the loop
    /// destroys every active sibling while skipping the template. Unity defers Destroy to the end
    /// of the frame, so looping over the children is not disturbed. The template is then switched
    /// on for cloning and switched off again in each known case. Each clone is flagged as an
    /// inventory store item.
    /// </summary>
    public void InventoryStoreMenuSelected(string storeType)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        Debug.Log("store:" + storeType);
        currentStoreType = storeType;
        storeCategoriesMenu.gameObject.SetActive(false);
        storeItemsMenu.gameObject.SetActive(true);

        storeItemsTitle.text = storeType;
        storeitemCell.gameObject.SetActive(false);
        foreach (Transform t in storeitemCell.transform.parent)
        {
            if (t.gameObject != null && t.gameObject.activeInHierarchy)
            {
                Destroy(t.gameObject);
            }

        }
        storeitemCell.gameObject.SetActive(true);
        switch (storeType)
        {
            case "ROOMS":
                List<SKRoomModal> roomFactoriesInfo = GameManager.Instance.skDataHolder.sortedRoomsInfo();
                for (int i = 0; i < roomFactoriesInfo.Count; i++)
                {
                    StoreItem storeItem = Instantiate(storeitemCell, storeitemCell.transform.parent, false).GetComponent<StoreItem>();
                    storeItem.gameObject.SetActive(true);
                    storeItem.isInventoryStoreItem = true;
                    storeItem.Init(roomFactoriesInfo[i]);
                }
                storeitemCell.SetActive(false);
                break;
            case "RESOURCES":
                List<SKResourceObjModal> resourceObjects = GameManager.Instance.skDataHolder.sortedResourceObjects();
                for (int i = 0; i < resourceObjects.Count; i++)
                {
                    StoreItem storeItem = Instantiate(storeitemCell, storeitemCell.transform.parent, false).GetComponent<StoreItem>();
                    storeItem.gameObject.SetActive(true);
                    storeItem.isInventoryStoreItem = true;
                    storeItem.Init(resourceObjects[i]);
                }
                storeitemCell.SetActive(false);
                break;
            case "PORTALS":
                List<SKPortalModel> portals = GameManager.Instance.skDataHolder.sortedPortalsInfo();
                for (int i = 0; i < portals.Count; i++)
                {
                    StoreItem storeItem = Instantiate(storeitemCell, storeitemCell.transform.parent, false).GetComponent<StoreItem>();
                    storeItem.gameObject.SetActive(true);
                    storeItem.isInventoryStoreItem = true;
                    storeItem.Init(portals[i]);
                }
                storeitemCell.SetActive(false);
                break;
            case "DECORS":
                List<SKStaticObjModal> decorsObjects = GameManager.Instance.skDataHolder.sortedDecorObjects();
                for (int i = 0; i < decorsObjects.Count; i++)
                {
                    StoreItem storeItem = Instantiate(storeitemCell, storeitemCell.transform.parent, false).GetComponent<StoreItem>();
                    storeItem.gameObject.SetActive(true);
                    storeItem.isInventoryStoreItem = true;
                    storeItem.Init(decorsObjects[i]);
                }
                storeitemCell.SetActive(false);
                break;
            case "DEFENCE":
                // DEFENCE reads defenceItems in catalogue order, while the other tabs use the
                // sorted lists from the data holder.
                for (int i = 0; i < GameManager.Instance.skDataHolder.defenceItems.Count; i++)
                {
                    StoreItem storeItem = Instantiate(storeitemCell, storeitemCell.transform.parent, false).GetComponent<StoreItem>();
                    storeItem.gameObject.SetActive(true);
                    storeItem.isInventoryStoreItem = true;
                    storeItem.Init(GameManager.Instance.skDataHolder.defenceItems[i]);
                }
                storeitemCell.SetActive(false);
                break;

        }
    }


    /// <summary>
    /// Goes back from a store tab's items to the category list. The items built for that tab are
    /// kept.
    /// </summary>
    public void storeMenuBackAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        storeCategoriesMenu.gameObject.SetActive(true);
        storeItemsMenu.gameObject.SetActive(false);
    }


    /// <summary>
    /// Opens or closes the store panel. During a tutorial it works only at the four store-open
    /// steps. It is also blocked by a wrong camera setup. The close button follows status, and the
    /// UI handler's menu type is switched to match the panel.
    /// </summary>
    public void StoreOpenClose(bool status)
    {
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            string location = base_builder_tutorial_controller.currentTutorialStep.location;
            if (location == "StoreRoom-Open" || location == "StoreStairCase-Open" || location == "StoreServer-Open" || location == "StoreComputer-Open")
            {

            }
            else
            {
                return;
            }
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalid").ToUpper(), LocalizationManager.Instance.GetText("invalidPosition").ToUpper(), null, LocalizationManager.Instance.GetText("adjust").ToUpper(), AlertType.NormalOkAlert);
            return;
        }
        closeButton.SetActive(status);
        if (status)
        {
            baseBuilderUIhandler.EditModePanelSwitcher("StorePanel");
            baseBuilderUIhandler.currentMenuType = MENUTYPE.STORE;
        }
        else
        {
            baseBuilderUIhandler.EditModePanelSwitcher("MainMenu");
            baseBuilderUIhandler.currentMenuType = MENUTYPE.BASEBUILDEROPTIONS;
        }



    }


    /// <summary>
    /// Each reset entry point sets buttonIndex before the tutorial check. It then removes an item
    /// left in a wrong position and starts ButtonAction by name, which runs the layout handler call
    /// that matches the index.
    /// </summary>
    public void ResetLayout()
    {
        buttonIndex = 1;
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            RemoveWrongPositionItem();
        }
        StartCoroutine("ButtonAction");
    }
    public void ResetRooms()
    {
        buttonIndex = 2;
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            RemoveWrongPositionItem();
        }

        StartCoroutine("ButtonAction");
    }
    public void RemoveAll()
    {
        buttonIndex = 3;
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }

        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (cameraFollowZoom.WrongSetup())
        {
            RemoveWrongPositionItem();
        }
        StartCoroutine("ButtonAction");
    }
    /// <summary>
    /// Cancel asks for confirmation first when resources were added or the base is marked
    /// distorted. LoadingScene carries on only if the right-hand button is pressed. Without a
    /// prompt, it removes any wrongly placed item and goes straight to ButtonAction.
    /// </summary>
    public void Cancel()
    {
        buttonIndex = 4;
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (roomLayouthandler.CheckForResourceAddition())
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxCapAlert").ToUpper(), LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkCancelAlert);
            AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
            alertController.AlertDismissAction += LoadingScene;
        }
        else if (roomLayouthandler.baseDistorted)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("cancelMessage").ToUpper(), LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkCancelAlert);
            AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
            alertController.AlertDismissAction += LoadingScene;
        }
        else if (cameraFollowZoom.WrongSetup())
        {
            RemoveWrongPositionItem();
            StartCoroutine("ButtonAction");
        }
        else
        {
            StartCoroutine("ButtonAction");
        }
    }
    /// <summary>
    /// Finish later prompts only for added resources. Otherwise it works the same way as Cancel.
    /// </summary>
    public void FinishLater()
    {
        buttonIndex = 5;
        if (base_builder_tutorial_controller != null && base_builder_tutorial_controller.isTutorialShowing)
        {
            return;
        }
        if (cameraFollowZoom == null)
        {
            InitializeReferences();
        }
        if (roomLayouthandler.CheckForResourceAddition())
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxCapAlert").ToUpper(), LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkCancelAlert);
            AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
            alertController.AlertDismissAction += LoadingScene;
        }
        else if (cameraFollowZoom.WrongSetup())
        {

            RemoveWrongPositionItem();
            StartCoroutine("ButtonAction");
        }
        else
        {
            StartCoroutine("ButtonAction");
        }
    }



    /// <summary>
    /// Removes itself from the alert before checking the button. On the right-hand button it clears
    /// a wrongly placed item and then runs the pending action from buttonIndex.
    /// </summary>
    private void LoadingScene(bool isright, bool useless)
    {
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction -= LoadingScene;
        if (!isright)
        {
            return;
        }

        if (cameraFollowZoom.WrongSetup())
        {
            RemoveWrongPositionItem();
        }
        StartCoroutine("ButtonAction");
    }


    /// <summary>
    /// Hides the arrow and closes the doors, then waits 0.8 s before running the layout handler
    /// call chosen by buttonIndex. After that it opens the doors and clears the index. An index of
    /// 0 or any unknown value only plays the door animations.
    /// </summary>
    IEnumerator ButtonAction()
    {
        roomLayouthandler.SetArrowVisibility(false);
        BaseBuilderLoader.Instance.PlayCloseDoorAnimation();
        yield return new WaitForSeconds(0.8f);
        switch (buttonIndex)
        {
            case 1:
                roomLayouthandler.ResetLayout();
                break;
            case 2:
                roomLayouthandler.ResetRooms();
                break;
            case 3:
                roomLayouthandler.RemoveAll();
                break;
            case 4:
                roomLayouthandler.Cancel();
                break;
            case 5:
                roomLayouthandler.FinishLater();
                break;
        }
        BaseBuilderLoader.Instance.PlayOpenDoorAnimation();
        buttonIndex = 0;
    }


    /// <summary>
    /// Removes the selected object when its position is invalid. A lift or staircase first clears
    /// the elevator under construction. The grid item is then deleted by its element type, the
    /// grid's overlap flag is cleared so later checks pass, and the GameObject is destroyed.
    /// </summary>
    void RemoveWrongPositionItem()
    {
        if (currentGridItemModel.objectCode == "o15" || currentGridItemModel.objectCode == "o16")
        {
            roomLayouthandler.elevatorAndStairController.ClearUnderConstrutcionElevator();
        }
        GridItem gridItem = currentSelectedObject.GetComponent<GridItem>();
        gridItem.Delete(gridItem.element_type);
        gridItem.gridSystem.objOverlap = false;
        Destroy(gridItem.gameObject);
    }

}
