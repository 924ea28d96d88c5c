/*
 * Places an enemy grid item inside a chamber and animates it. In Start it links to the parent
 * chamber (unless the drag handler is free_flow), picks a spawn cell, sets up the health bar and
 * arrows, then either walks or idles. CheckPosition, BalconyCheck and BigBalconyClamps clamp a
 * dragged cell to the grid and snap it to the ground or a balcony floor, keeping last_X_pos,
 * last_Y_pos and current_floor_number between calls. While walking, Update paces between leftBound
 * and rightBound, and a TimeManager timer switches walk and idle every 4 to 7 seconds.
 * SetParentData must run before CheckPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(GridItem))]
public class MBEnemyPlacementRules : MonoBehaviour {

    /// <summary>
    /// Set from xCell in Start and from the x side of the chamber in BalconyCheck.
    /// </summary>
    public Direction current_direction;

    /// <summary>
    /// Found two levels up the hierarchy in SetParentData. Supplies the Y floor count and the
    /// per-floor balcony arrays.
    /// </summary>
    [HideInInspector] public PartitionHandler parentChamberPartitionHandler;

    [HideInInspector] public GridItem gridItemRef;

    #region Enemy animation managment

	private enum AnimationState { Idle, Walk, Upgradation, UpgradeComplete }

	private Transform thisEnemyTransform;
    private Transform skeleton;
    private Animator animator;

    private int hashCode_Idle;
    private int hashCode_Walk;
    private int hashCode_Upgrading;
    private int hashCode_UpgradeComplete;

    private bool isLocomotion = false;
    private AnimationState currentAnimState = AnimationState.Idle;

    /// <summary>
    /// Health bar x scale for one life: the initial scale divided by lifes (2). A bar scaled 2.4
    /// gives 1.2 per life.
    /// </summary>
    private float healthProgressOffset = 0f;

    /// <summary>
    /// Patrol limits in local x. LocomotionBoundSetter replaces these defaults before walking
    /// starts.
    /// </summary>
    [SerializeField]
    private float leftBound = 2f;
    [SerializeField]
    private float rightBound = 28f;
    private bool moveLeftDirection = true;
    /// <summary>
    /// HealthControl only ever sets this to 1 or 2.
    /// </summary>
    private int lifes = 2;
    /// <summary>
    /// Local units moved per second while walking.
    /// </summary>
    private float locomotionSpeed = 5f;

    #endregion

    /// <summary>
    /// Added to x when snapping onto a balcony: the full value on the right, value minus 5 on the
    /// left. Start raises it to 15 for object code o101.
    /// </summary>
    public int collider_offset = 11;
    /// <summary>
    /// last_X_pos, last_Y_pos and current_floor_number remember the last snap. BalconyCheck falls
    /// back to them when the target side has no balcony.
    /// </summary>
    public float last_Y_pos = 1;
    public float last_X_pos = 1;
    public int current_floor_number = -1;

    /// <summary>
    /// Cell margin kept from the grid edges when building bottomLeft and topRight.
    /// </summary>
    int x_offset = 1;
    int y_offset = 1;

    int big_balcony_lower_floor_offset = 5;

    /// <summary>
    /// Clamp rectangle in cells. For a 60 by 90 grid with 1-cell margins it spans (1,1) to (59,89).
    /// </summary>
    private Vector2 bottomLeft, topRight;

    private enum ClampDirection { Horizontal, Vertical } // move only horizontally or vertically in Room

    private GameObject arrowsPrefab;

    private GameObject health_bar_parent;
    private Transform health_bar;
    private TextMesh lives_textMesh;
    private float healAnimLength;

    /// <summary>
    /// Cells per chamber floor, computed by integer division: 90 cells over 3 floors gives 30.
    /// </summary>
    private int valueOfSnapPos = 0;
    /// <summary>
    /// Holds the width of whichever balcony, big or small, was checked last.
    /// </summary>
    private int widthOfBigFloor = 0;

    private GridSystem gridSystem;
    private CustomDragHandler customDragHandler;
    private BaseBuilderTutorialController tutorial_controller;

    private Transform healPanel;
    private GameObject healButton;
    private GameObject healAnimation;

    public TimeManager timeManger;

    /// <summary>
    /// Caches child objects by name. The HealthBarParent, HealthBar, Lives, Skeleton and
    /// FX_Repairing children must exist, or the chained lookups throw.
    /// </summary>
    void Awake()
    {
        thisEnemyTransform = transform;
        gridItemRef = GetComponent<GridItem>();
        customDragHandler = GetComponent<CustomDragHandler>();
        health_bar_parent = transform.Find("HealthBarParent").gameObject;
        health_bar = health_bar_parent.transform.Find("HealthBar");
        health_bar.GetComponent<SpriteRenderer>().color = Color.green;
        lives_textMesh = health_bar_parent.transform.Find("Lives").GetComponent<TextMesh>();



        timeManger = GameManager.Instance.timeManager;
		skeleton = thisEnemyTransform.Find("Skeleton");
        animator = skeleton.GetComponent<Animator>();
        hashCode_Idle = Animator.StringToHash("Idle");
        hashCode_Walk = Animator.StringToHash("Walk");

        hashCode_Upgrading = Animator.StringToHash("Upgradation");
        hashCode_UpgradeComplete = Animator.StringToHash("Upgraded");

        healAnimation = transform.Find("FX_Repairing").gameObject;
        healAnimLength = 6f;
        healAnimation.SetActive(false);

        // Must come after health_bar is found and while lifes is still 2.
        healthProgressOffset = health_bar.transform.localScale.x / lifes;
    }

    void Start()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler)
        {
            tutorial_controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
        }

        // Free-flow items skip parent linking and placement entirely.
        if (!customDragHandler.free_flow)
        {
            SetParentData();

            if (tutorial_controller != null && tutorial_controller.isTutorialShowing)
            {
                string _location = tutorial_controller.currentTutorialStep.location;

                // These two tutorial steps spawn the enemy at cell 45; other tutorial steps spawn
                // it at cell 6.
                if (_location == "StoreTurrent-Confirm" || _location == "Agent-Aware-0")
                {
                    gridItemRef.UpdateGridPosition(new Vector2(45f, 1f));
                }
                else
                {
                    gridItemRef.UpdateGridPosition(new Vector2(6f, 1f));
                }
            }
            else
            {
                if (customDragHandler.newSpawned)
                {
                    gridItemRef.UpdateGridPosition(new Vector2(2f, 1f));
                }
                else
                {
                    #region x position
                    // A cell of 1 means the left edge. Any other cell is treated as the right
                    // side.
                    if (gridItemRef.xCell == 1)
                    {
                        current_direction = Direction.Left;
                    }
                    else
                    {
                        current_direction = Direction.Right;
                    }


                    #endregion
                    #region y position
                    // Integer division by a fixed 30, not valueOfSnapPos: yCell 29 gives floor 0
                    // and yCell 31 gives floor 1.
                    current_floor_number = gridItemRef.yCell / 30;
                    
                    print("current_floor_number " + current_floor_number);
                    #endregion


                }
                HealButtonControl(true);
            }


            gridItemRef.UpdateSavedModel(null);
        }

        // During the tutorial the bar shows both lives at full scale; otherwise the bar is hidden.
        if (tutorial_controller != null && tutorial_controller.isTutorialShowing)
        {
            health_bar_parent.SetActive(true);
            health_bar.localScale = new Vector3(2.4f, 1f, 1f);
            lives_textMesh.text = "2";
        }
		else
			health_bar_parent.SetActive(false);
    	    

        if (gridItemRef.gridItemModel.objectCode == "o101")
        {
			collider_offset = 15;
        }
        StartCoroutine("CreateArrows", 0.05f);


        // During the tutorial neither branch runs, so no walk or idle trigger is set and no random
        // timer starts.
        if (tutorial_controller == null || !tutorial_controller.isTutorialShowing)
        {
            // Walks only while spectating, on the ground row (y 1) and with no upgrade pending.
            if (customDragHandler.roomLayoutHandler.gestureRecogniser.spectate && gridItemRef.gridItemModel.gridPosition.y == 1 && gridItemRef.gridItemModel.upgradeTimeStamp <= 0)
            {
                #region Walk
				print(name+" is in walking state");
                LocomotionStatus(true);
                LocomotionBoundSetter();
                SetAnimationState(AnimationState.Walk);
                #endregion
            }
            else
            {
				print(name + " is in IDLE state");
                #region Idle
                LocomotionStatus(false);
                SetAnimationState(AnimationState.Idle);
                #endregion
            }

        }


    }

    void Update()
    {
        if (isLocomotion)
        {
            EnemyLocomoteController();
        }
    }

    /// <summary>
    /// Removes this object's timers first, so RandomEnemyStateChange cannot fire after destruction.
    /// </summary>
    public void DestroyEnemy()
    {
        timeManger.RemoveAllTimers(this.gameObject);
        gridItemRef.Delete(ElementType.Enemy);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Returns the ID of the second-to-last enemy, or 0 when the list holds exactly one. An empty
    /// list gives index -1, and the list indexer throws.
    /// </summary>
    long HighestEnemyID()
    {
        List<EnemyModel> enemies = BaseBuilderLoader.Instance.GameSession.inactiveMissionBase.enemies;
        if (enemies.Count == 1)
            return 0;

        return (enemies[enemies.Count - 2].ID);
    }

    /// <summary>
    /// Needs a PartitionHandler two parents up and an EnemyModel as the grid model; the cast throws
    /// for any other type. Sets the snap spacing and clamp rectangle that CheckPosition relies on.
    /// </summary>
    public void SetParentData()
    {
        gridSystem = gridItemRef.gridSystem;
        parentChamberPartitionHandler = transform.parent.parent.GetComponent<PartitionHandler>();
        valueOfSnapPos = gridSystem.numCellsY / parentChamberPartitionHandler.numberOfYCells;

        bottomLeft = new Vector2(x_offset, y_offset);
        topRight = new Vector2(gridSystem.numCellsX - x_offset, gridSystem.numCellsY - y_offset);


        last_Y_pos = 1;

        EnemyModel enemyModel = (EnemyModel)gridItemRef.gridItemModel;

        // Records which chamber holds the enemy before the model is saved.
        enemyModel.parentGridPosition = parentChamberPartitionHandler.gridItem_Chamber.gridItemModel.position;

        gridItemRef.UpdateSavedModel(enemyModel);
    }

    /// <summary>
    /// Instantiates the arrows prefab as a child at local origin and gives it to the drag handler.
    /// Top and Bottom are hidden, leaving only sideways arrows, and Left and Right get fixed
    /// offsets.
    /// </summary>
    void CreateArrows()
    {
        arrowsPrefab = Resources.Load("Prefabs/BaseBuilder/Arrows") as GameObject;

        GameObject go = Instantiate<GameObject>(arrowsPrefab, this.transform);
        GetComponent<CustomDragHandler>().SetmobilityArrows(go);

        Transform arrowObj_Transform = go.transform;
        arrowObj_Transform.localPosition = Vector2.zero;

        ArrowDirectionSetter(ClampDirection.Horizontal, arrowObj_Transform);

        Transform temp_arrowObj;

        temp_arrowObj = arrowObj_Transform.Find("Left");
        temp_arrowObj.localPosition = new Vector2(-5.5f, 5);

        temp_arrowObj = arrowObj_Transform.Find("Right");
        temp_arrowObj.localPosition = new Vector2(10, 5);
    }

    void ArrowDirectionSetter(ClampDirection _cd, Transform arrowParentTrans)
    {
        if (_cd == ClampDirection.Horizontal)
        {
            arrowParentTrans.Find("Top").gameObject.SetActive(false);
            arrowParentTrans.Find("Bottom").gameObject.SetActive(false);
        }
        else if (_cd == ClampDirection.Vertical)
        {

            arrowParentTrans.Find("Left").gameObject.SetActive(false);
            arrowParentTrans.Find("Right").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clamps the cell into the rectangle, then snaps y to the nearest floor boundary. With 30
    /// cells per floor over 3 floors, y 40 lies in 30 to 60 below the midpoint 45 and snaps to 30.
    /// y 50 snaps to 60, and y 10 snaps to 0, which is the ground. The loop does not break, but a
    /// boundary value such as 30 matches two floors that both snap to 30.
    /// </summary>
    public Vector2 CheckPosition(int xpos, int ypos)
    {
        //x serialization
        if (xpos < bottomLeft.x)
        {
            xpos = (int)bottomLeft.x;
        }
        else if (xpos > topRight.x)
        {
            xpos = (int)topRight.x;
        }
        //y serialization

        if (ypos < bottomLeft.y)      // limiting y POS ( lower bound )
        {
            ypos = (int)bottomLeft.y;
        }
        else if (ypos > topRight.y)   // limiting y POS ( Upper bound )
        {
            ypos = (int)topRight.y;
        }

        int snapPositionFactor = 0;

        for (int i = 0; i < parentChamberPartitionHandler.numberOfYCells; i++) // to snap the y position to the rooms
        {
            int lowerBoundOfBalcony = valueOfSnapPos * i;
            int upperBoundOfBalcony = valueOfSnapPos * (i + 1);

            if (lowerBoundOfBalcony <= ypos && ypos <= upperBoundOfBalcony)
            {
                if (ypos <= (lowerBoundOfBalcony + upperBoundOfBalcony) / 2)  // to check if in lower half or upper half
                { // lower half
                    snapPositionFactor = lowerBoundOfBalcony;
                }
                else
                { // upper half
                    snapPositionFactor = upperBoundOfBalcony;
                }
            }
        }


        // A snap value of 0 means the ground floor. The item returns to the ground row at its x.
        if (snapPositionFactor == 0)
        { // in the ground floor
            current_floor_number = 0;
            last_Y_pos = 1;
            last_X_pos = xpos;
            return new Vector2(xpos, bottomLeft.y);
        }
        else
        { // in the air, goes into balcony check
            return BalconyCheck(xpos, snapPositionFactor);
        }
    }

    /// <summary>
    /// The floor index is y divided by the snap spacing: 30 over 30 gives 1. A top snap of 90 gives
    /// 3, which is pulled back to the last floor, 2. The balcony arrays must hold at least
    /// numberOfYCells entries.
    /// </summary>
    Vector2 BalconyCheck(int x_pos, int y_pos)
    {
        int indexOfBalconyScript = (y_pos / valueOfSnapPos);

        if (indexOfBalconyScript > parentChamberPartitionHandler.numberOfYCells - 1)
        {
            indexOfBalconyScript--;
        }


        Direction temp_current_direction = Direction.None;

        // The side is chosen against a threshold 15 cells left of centre. With 60 columns, x below
        // 15 is the left side.
        if (x_pos < ((gridSystem.numCellsX / 2) - 15))
        {
            temp_current_direction = Direction.Left;
        }
        else
        {
            temp_current_direction = Direction.Right;
        }

        current_direction = temp_current_direction;

        if (temp_current_direction == Direction.Left)
        {
            if (parentChamberPartitionHandler.left_BalconyScript[indexOfBalconyScript] != null)
            {
                // With the default offset of 11, a left-side x moves 6 cells right.
                x_pos += (collider_offset - 5);

                Balcony tempBalconyModel = parentChamberPartitionHandler.left_BalconyScript[indexOfBalconyScript];

                if (tempBalconyModel.balconyType == BalconyType.Big)
                { // for balcony big

                    widthOfBigFloor = (int)tempBalconyModel.gridItemBalcony.Size.x;
                    int _floorLength = tempBalconyModel.balconyFloorLong;

                    float lowerBoundOfFloor_y = ((indexOfBalconyScript) * valueOfSnapPos) - big_balcony_lower_floor_offset;

                    current_floor_number = indexOfBalconyScript;

                    // The big balcony floor sits 5 cells below the floor boundary: floor 1 gives
                    // 30 - 5 = 25. The width passed is reduced by 8 on the left side only.
                    return BigBalconyClamps(x_pos, lowerBoundOfFloor_y, _floorLength, widthOfBigFloor - 8, Direction.Left, indexOfBalconyScript);
                }
                else
                { // for balcony small

                    widthOfBigFloor = (int)tempBalconyModel.gridItemBalcony.Size.x;

                    // Strictly inside the small balcony's width, the item snaps to the left edge
                    // one cell above the floor line. Otherwise it drops to the ground at its x.
                    if ((bottomLeft.x < x_pos) && (x_pos < bottomLeft.x + widthOfBigFloor))
                    {
                        current_floor_number = indexOfBalconyScript;
                        last_Y_pos = indexOfBalconyScript * valueOfSnapPos + 1;
                        last_X_pos = bottomLeft.x;
                        return new Vector2(last_X_pos, last_Y_pos);
                    }
                    else
                    {
                        current_floor_number = 0;
                        last_Y_pos = bottomLeft.y;
                        return new Vector2(x_pos, bottomLeft.y);
                    }
                }
            }
            else
            { // left balcony does not exist

                // If the item is on floor 1 or 2 and that floor has no balcony on this side, it
                // drops to the ground. Otherwise it keeps its remembered y.
                if ((current_floor_number == 1 && parentChamberPartitionHandler.left_BalconyScript[1] == null) || (current_floor_number == 2 && parentChamberPartitionHandler.left_BalconyScript[2] == null))
                {
                    return new Vector2(x_pos, bottomLeft.y);
                }
                else
                {
                    if (indexOfBalconyScript == 1)
                    {

                        // Moving toward floor 1 while on floor 2 keeps both remembered
                        // coordinates, so the item stays put.
                        if (current_floor_number == 2)
                        {
                            return new Vector2(last_X_pos, last_Y_pos);
                        }
                        else
                        {
                            return new Vector2(x_pos, last_Y_pos);
                        }
                    }
                    else
                    {
                        return new Vector2(x_pos, last_Y_pos);
                    }
                }
            }
        }
        else
        { // RIGHT BALCONY
            if (parentChamberPartitionHandler.right_BalconyScript[indexOfBalconyScript] != null)
            { // balcony exists

                x_pos += collider_offset;

                Balcony tempBalconyModel = parentChamberPartitionHandler.right_BalconyScript[indexOfBalconyScript];

                if (tempBalconyModel.balconyType == BalconyType.Big)
                { // for balcony big

                    widthOfBigFloor = (int)tempBalconyModel.gridItemBalcony.Size.x;

                    int _floorLength = tempBalconyModel.balconyFloorLong;
                    float lowerBoundOfFloor_y = ((indexOfBalconyScript) * valueOfSnapPos) - big_balcony_lower_floor_offset;

                    current_floor_number = indexOfBalconyScript;

                    return BigBalconyClamps(x_pos, lowerBoundOfFloor_y, _floorLength, widthOfBigFloor, Direction.Right, indexOfBalconyScript);
                }
                else
                { // for balcony small
                    widthOfBigFloor = (int)tempBalconyModel.gridItemBalcony.Size.x;

                    // The small right balcony spans from 4 cells inside its width to one margin
                    // short of the right edge. Snapping subtracts the item's own cell width from
                    // the right bound, so the item sits flush against that edge.
                    if (topRight.x - widthOfBigFloor + 4f < x_pos && x_pos < topRight.x - x_offset)
                    {
                        current_floor_number = indexOfBalconyScript;
                        last_Y_pos = indexOfBalconyScript * valueOfSnapPos + 1;
                        last_X_pos = topRight.x - gridItemRef.numCellsX;
                        return new Vector2(last_X_pos, last_Y_pos);
                    }
                    else
                    {
                        current_floor_number = 0;
                        last_Y_pos = bottomLeft.y;
                        return new Vector2(x_pos, bottomLeft.y);
                    }
                }
            }
            else
            { // right balcony does not exist
                // Mirrors the left-side fallback: missing balcony on the current floor drops to
                // the ground, otherwise the remembered y is kept.
                if ((current_floor_number == 1 && parentChamberPartitionHandler.right_BalconyScript[1] == null) || (current_floor_number == 2 && parentChamberPartitionHandler.right_BalconyScript[2] == null))
                {
                    return new Vector2(x_pos, bottomLeft.y);
                }
                else
                {
                    if (indexOfBalconyScript == 1)
                    {

                        if (current_floor_number == 2)
                        {
                            return new Vector2(last_X_pos, last_Y_pos);
                        }
                        else
                        {
                            return new Vector2(x_pos, last_Y_pos);
                        }
                    }
                    else
                    {
                        return new Vector2(x_pos, last_Y_pos);
                    }
                }

            }
        }
    }


    /// <summary>
    /// remainingFloor is the part of the balcony width not covered by floor. Left example:
    /// bottomLeft.x 1, width 20, floor 12 gives remainingFloor 8. An x inside (9,21) snaps to 15,
    /// an x inside (1,9) snaps to 9, and any other x drops to the ground. Bounds are strict, so an
    /// x exactly on an edge drops.
    /// </summary>
    Vector2 BigBalconyClamps(int xVal, float yVal, int floorLength, int balconyWidth, Direction _direction, int floorNum)
    {
        int remainingFloor = balconyWidth - floorLength;

        if (_direction == Direction.Left)
        {

            float minVal_LF_IN_width = bottomLeft.x + remainingFloor;
            float maxVal_LF_IN_width = bottomLeft.x + balconyWidth;

            if (minVal_LF_IN_width < xVal && xVal < maxVal_LF_IN_width)
            {
                last_Y_pos = yVal;
                // The stored X is the middle of the floor span.
                last_X_pos = minVal_LF_IN_width + (maxVal_LF_IN_width - minVal_LF_IN_width) / 2;
                return new Vector2(last_X_pos, yVal);
            }
            else if ((bottomLeft.x < xVal) && (xVal < bottomLeft.x + remainingFloor))
            {
                last_Y_pos = yVal;
                last_X_pos = bottomLeft.x + remainingFloor;
                return new Vector2(bottomLeft.x + remainingFloor, yVal);
            }
            else
            { // down to next floor
                current_floor_number = 0;
                last_Y_pos = bottomLeft.y;
                last_X_pos = xVal;
                return new Vector2(xVal, bottomLeft.y);
            }
        }
        else
        { // right BALCONY
            // On the right, both in-range spans snap x to the fixed column 49.
            if (xVal < topRight.x - remainingFloor && (xVal > topRight.x - balconyWidth))
            {
                last_Y_pos = yVal;
                last_X_pos = 49;
                return new Vector2(49, yVal);
            }
            else if ((topRight.x - remainingFloor < xVal) && (xVal < topRight.x))
            {
                last_Y_pos = yVal;
                last_X_pos = 49;
                return new Vector2(49, yVal);
            }
            else
            {
                current_floor_number = 0;
                last_Y_pos = bottomLeft.y;
                // The ground case returns the given x but still stores 49 as the remembered x.
                last_X_pos = 49;
                return new Vector2(xVal, bottomLeft.y);
            }

        }

    }

    /// <summary>
    /// Sets lives to 2 or 1 and scales the bar to lives times the per-life offset: 1 life with 1.2
    /// per life gives 1.2.
    /// </summary>
    public void HealthControl(bool increase)
    {
        if (!increase)
        {
			lifes = 1;
        }
        else
        {
            lifes = 2;
        }

        lives_textMesh.text = string.Empty + lifes;

        Vector3 temp_localscale = health_bar.transform.localScale;
        temp_localscale.x = lifes * healthProgressOffset;
        health_bar.localScale = temp_localscale;
    }


    /// <summary>
    /// Needs tutorial_controller, which Start assigns only when MainCanvas has a
    /// baseBuilderUiHandler. In the tutorial, a repair costing no more than current intel is
    /// applied at once and its intel cost is deducted. The Turret-Repair step is then dismissed
    /// even if the repair was unaffordable. Outside the tutorial, a repair screen opens and the bar
    /// shows full health immediately.
    /// </summary>
    public void RepairButtonClick(GameObject go)
    {
        if (tutorial_controller.isTutorialShowing)
        {
            if (GameManager.Instance.gameSessionHandler.intel >= gridItemRef.currentObjectUpgradeModal.repairCost.intel)
            {
                gridItemRef.gridItemModel.isDamaged = false;
                gridItemRef.UpdateSavedModel(gridItemRef.gridItemModel);
                gridItemRef.RepairObject(true);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -gridItemRef.currentObjectUpgradeModal.repairCost.intel, 0, 0);
            }

            if (tutorial_controller.isTutorialShowing)
            {
                string _step = tutorial_controller.currentTutorialStep.location;
                if (_step.Equals("Turret-Repair"))
                {
                    tutorial_controller.DismissTutorialViewExternally();
                }
            }
        }
        else
        {
            GameObject _screen = GameManager.Instance.uiManager.CreateScreen("Upgarde/RepairScreen", false, string.Empty, true);
            _screen.transform.SetAsLastSibling();
            _screen.GetComponent<RepairScreen>().Init(gridItemRef.gridItemModel, this.gameObject, gridItemRef.currentObjectUpgradeModal);
            HealthControl(true);
            HealButtonControl(false);
        }
    }

    public void HealButtonControl(bool status)
    {
    }

    /// <summary>
    /// A completed repair plays the effect and restores health when it ends; otherwise
    /// HealButtonControl runs with true.
    /// </summary>
    public void EnableHealAnim(bool repaired)
    {
        if (repaired)
        {
            StartCoroutine("PlayHealAnim");
        }
        else
        {
            HealButtonControl(true);
        }
    }

    /// <summary>
    /// Waits one frame end, shows the repair effect for healAnimLength (6 seconds), hides it, then
    /// sets both lives.
    /// </summary>
    IEnumerator PlayHealAnim()
    {
        yield return new WaitForEndOfFrame();
        healAnimation.SetActive(true);
        yield return new WaitForSeconds(healAnimLength);
        healAnimation.SetActive(false);

        HealthControl(true);
    }


    #region ANIMATION RELATED

    /// <summary>
    /// Passing false for changeAnimation stops or starts movement without replacing the current
    /// trigger, which the upgrade animations rely on.
    /// </summary>
    public void LocomotionStatus(bool status, bool changeAnimation = true)
    {
        isLocomotion = status;

        if (changeAnimation)
        {
            if (status)
            {
                SetAnimationState(AnimationState.Walk);
            }
            else
            {
                SetAnimationState(AnimationState.Idle);
            }
        }
    }

    /// <summary>
    /// Bounds come from the room grid width and CheckForlasers. With no matching items and a
    /// 60-cell room, left is -9 and right is 60 - 17 = 43. An item in the left half starts moving
    /// right, and the random walk/idle timer starts.
    /// </summary>
    void LocomotionBoundSetter()
    {
        Vector2 v2 = CheckForlasers();
        leftBound = -9 + v2.x;
		rightBound = parentChamberPartitionHandler.gridSystem_RoomBase.numCellsX - 17 - v2.y;
        if (gridItemRef.xCell < (parentChamberPartitionHandler.gridSystem_RoomBase.numCellsX / 2))
        {
            moveLeftDirection = false;
        }
        else
        {
            moveLeftDirection = true;
        }

        RandomEnemyBehaviour();
    }

    /// <summary>
    /// Scans the room's items with the listed object codes. min takes the largest matching x below
    /// this enemy, but gains 40 or 10 after every match. One o195 at x 20 with the enemy at 30
    /// gives min 20 + 40 = 60. max starts at 0 and moves only for an x above this enemy and below
    /// the current max.
    /// </summary>
    Vector2 CheckForlasers()
    {
		List<GridItem> items = parentChamberPartitionHandler.gridSystem_RoomBase.items;

        float min = 0;
        float max = 0;

        float thisPos = gridItemRef.gridItemModel.gridPosition.x;
        foreach (GridItem gridItem in items)
        {
            if (gridItem.gridItemModel.objectCode == "o195" || gridItem.gridItemModel.objectCode == "o197" || gridItem.gridItemModel.objectCode == "o11")
            {

                float xvalue = gridItem.gridItemModel.gridPosition.x;

                if (xvalue < thisPos && xvalue > min)
                {
                    min = xvalue;
                }

                if (xvalue > thisPos && xvalue < max)
                {
                    max = xvalue;
                }

                min += 40;
            }
            else if (gridItem.gridItemModel.objectCode == "o196")
            {
                float xvalue = gridItem.gridItemModel.gridPosition.x;

                if (xvalue < thisPos && xvalue > min)
                {
                    min = xvalue;
                }

                if (xvalue > thisPos && xvalue < max)
                {
                    max = xvalue;
                }

                min += 10;
            }

        }

        return new Vector2(min, max);
    }

    void EnemyLocomoteController()
    {
        Vector3 _pos = thisEnemyTransform.localPosition;

        // Turning 1.5 units before each bound lets the direction flip before Locomoter clamps the
        // position.
        if (_pos.x < leftBound + 1.5f)
        {
            moveLeftDirection = false;
        }
        else if (thisEnemyTransform.localPosition.x > rightBound - 1.5f)
        {
            moveLeftDirection = true;
        }

        if (moveLeftDirection)
        {
            Locomoter(-1);
            EnemyFacingDirection(true);
        }
        else
        {
            Locomoter(1);
            EnemyFacingDirection(false);
        }
    }

    void Locomoter(int direction) // -1 for left, 1 for right
    {

        // Moves by elapsed time times speed: 5 units per second at 60 frames per second is about
        // 0.083 per frame. The result is then clamped to the bounds.
        thisEnemyTransform.localPosition = new Vector3((thisEnemyTransform.localPosition.x + (Time.deltaTime * direction * locomotionSpeed)), thisEnemyTransform.localPosition.y, thisEnemyTransform.localPosition.z);

        Vector3 _pos = thisEnemyTransform.localPosition;

        if (_pos.x < leftBound)
        {
            thisEnemyTransform.localPosition = new Vector3(leftBound, thisEnemyTransform.localPosition.y, thisEnemyTransform.localPosition.z);
        }
        else if (_pos.x > rightBound)
        {
            thisEnemyTransform.localPosition = new Vector3(rightBound, thisEnemyTransform.localPosition.y, thisEnemyTransform.localPosition.z);
        }
    }

    void EnemyFacingDirection(bool isLeft)
    {
		if(isLeft)
		{
			// Facing left is a 180-degree turn of the skeleton around Y.
			skeleton.localEulerAngles = new Vector3(0f,180f,0f);
		}
		else
		{
			skeleton.localEulerAngles = Vector3.zero;
		}
    }

    void OnDestroy()
    {
        // A new delegate over the same instance method compares equal to the one given to
        // AddTimer.
        timeManger.RemoveTimer(new OnCompletion(this.RandomEnemyStateChange));
    }

    public void RandomEnemyBehaviour()
    {
        // The integer Range excludes its upper value, so the delay is 4 to 7 seconds.
        int randTime = UnityEngine.Random.Range(4, 8);
        timeManger.AddTimer(randTime, new OnCompletion(this.RandomEnemyStateChange),this.gameObject);
    }

    /// <summary>
    /// Drops its own timer, then picks walk or idle with equal odds. Going idle also gets a 50
    /// percent chance to flip direction. It always reschedules itself, so the cycle runs until the
    /// timers are removed.
    /// </summary>
    public void RandomEnemyStateChange()
    {
        timeManger.RemoveTimer(new OnCompletion(this.RandomEnemyStateChange));

        int r_anim = UnityEngine.Random.Range(0, 2);
        if (r_anim == 0)
        {
            if (currentAnimState != AnimationState.Walk)
            {
                SetAnimationState(AnimationState.Walk);
                LocomotionStatus(true);
            }
        }
        else
        {
            if (currentAnimState != AnimationState.Idle)
            {
                SetAnimationState(AnimationState.Idle);
                LocomotionStatus(false);
            }
            RandomDirectionChange();
        }

        RandomEnemyBehaviour();
    }

    public void RandomDirectionChange()
    {
        int r_anim = UnityEngine.Random.Range(0, 2);
        if (r_anim == 0)
        {
            moveLeftDirection = !moveLeftDirection;
        }
    }

	/// <summary>
	/// Sets only the idle trigger and leaves isLocomotion as it was.
	/// </summary>
	void EditModeAnimationStart()
	{
		SetAnimationState(AnimationState.Idle);
	}

    /// <summary>
    /// Clears the previous state's trigger first, so a stale trigger cannot fire a later
    /// transition.
    /// </summary>
    private void SetAnimationState(AnimationState state)
    {
        ResetAnimationState();
        currentAnimState = state;

        switch (state)
        {
            case AnimationState.Idle:
                if (animator != null)
                    animator.SetTrigger(hashCode_Idle);
                break;
            case AnimationState.Walk:
                if (animator != null)
                    animator.SetTrigger(hashCode_Walk);
                break;
            case AnimationState.Upgradation:
                if (animator != null)
                    animator.SetTrigger(hashCode_Upgrading);
                break;
            case AnimationState.UpgradeComplete:
                if (animator != null)
                    animator.SetTrigger(hashCode_UpgradeComplete);
                break;
        }
    }

    /// <summary>
    /// Unlike SetAnimationState, this uses animator without a null check, so the Skeleton must
    /// carry an Animator.
    /// </summary>
    private void ResetAnimationState()
    {
        switch (currentAnimState)
        {
            case AnimationState.Idle:
                animator.ResetTrigger(hashCode_Idle);
                break;
            case AnimationState.Walk:
                animator.ResetTrigger(hashCode_Walk);
                break;
            case AnimationState.Upgradation:
                animator.ResetTrigger(hashCode_Upgrading);
                break;
            case AnimationState.UpgradeComplete:
                animator.ResetTrigger(hashCode_UpgradeComplete);
                break;
        }
    }

    /// <summary>
    /// Each effect is created once and named, so these Find checks skip it on later calls.
    /// </summary>
    public void UpgradationSetup()
    {
        if (thisEnemyTransform.Find("FX_Upgrade") == null)
        {
            GameObject _upgradeSmoke = Instantiate(Resources.Load("Prefabs/BaseBuilder/Props/UpgradeMesh/Enemy/FX_Upgrade"), thisEnemyTransform) as GameObject;
            _upgradeSmoke.name = "FX_Upgrade";
        }

        if (thisEnemyTransform.Find("FX_UpgradeProcess") == null)
        {
            GameObject _upgradeProcess = Instantiate(Resources.Load("Prefabs/BaseBuilder/Props/UpgradeMesh/Enemy/FX_UpgradeProcess"), thisEnemyTransform) as GameObject;
            _upgradeProcess.name = "FX_UpgradeProcess";
        }
    }

    /// <summary>
    /// Movement stops but the upgrade trigger stays. On completion, Invoke calls UpgradeComplete by
    /// name after 1 second.
    /// </summary>
    public void SetEnemyUpgradationAnim(bool upgradeComplete)
    {
        if (upgradeComplete)
        {
            LocomotionStatus(false, false);
            SetAnimationState(AnimationState.UpgradeComplete);
            Invoke("UpgradeComplete", 1f);
        }
        else
        {
            LocomotionStatus(false, false);
            SetAnimationState(AnimationState.Upgradation);
        }
    }

    /// <summary>
    /// Returns to idle animation. A pending random timer may start walking again later.
    /// </summary>
    void UpgradeComplete()
    {
        LocomotionStatus(false);
    }

    #endregion


}
