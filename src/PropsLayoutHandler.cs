/*
 * Builds and restores the items inside one room: props, balconies, lifts, staircases, enemies,
 * cameras, sentry guns and wall turrets. Saved models go through ResumeProp, ResumeEnemies,
 * CreateLift or CreateStaircase. Each of these instantiates a prefab from Resources or from an
 * asset bundle, gives its GridItem cell coordinates and a model, and registers it with the
 * GridSystem on this object. Items newly placed in the editor go through CreateProp. It first
 * checks AdditionConstraints against the parent room's PartitionHandler, then builds a fresh model
 * and saves it into the parent GridItem. Upgradation swaps the level-specific mesh under an item,
 * and Awake and Start cache the grid, prefabs and parent handler that every later call relies on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects a GridSystem on the same GameObject. Unless the object is named "FreeFlow", it also
/// expects a parent carrying PartitionHandler, CustomDragHandler and GridItem.
/// </summary>
public class PropsLayoutHandler : MonoBehaviour
{
	/// <summary>
	/// Read from the parent in Start. Supplies the cell counts and the per-floor balcony and lift
	/// arrays that AdditionConstraints checks, and is handed to every lift and staircase created
	/// here.
	/// </summary>
	[HideInInspector]
	public PartitionHandler parentChamberPartitionHandler;

	/// <summary>
	/// Fetched in Awake from this GameObject. ResumeProp and ResumeEnemies parent their spawned
	/// objects to its transform, and every item is registered through AddGridItem.
	/// </summary>
	[HideInInspector]
	public GridSystem gridSystem;

	private CustomDragHandler currentEditingObject_CustomDrag;

	/// <summary>
	/// Loaded once in Awake and cloned by CreateLift.
	/// </summary>
	private GameObject liftPrefab;

	/// <summary>
	/// Loaded once in Awake and cloned by CreateStaircase.
	/// </summary>
	private GameObject staircasePrefab;

	/// <summary>
	/// Parent of the objects made by CreateProp, CreateLift and CreateStaircase; its own parent is
	/// the room that owns this handler.
	/// </summary>
	public Transform thisObjectTransform;

	/// <summary>
	/// Copied in Start from the parent's CustomDragHandler. When true, AdditionConstraints admits
	/// only category oc9 and codes o15 and o16.
	/// </summary>
	public bool securityRoom;

	/// <summary>
	/// True when this object is named "FreeFlow". It skips Start's parent lookups, the placement
	/// checks and the save into a parent GridItem.
	/// </summary>
	private bool freeFlow;

	/// <summary>
	/// Taken from BaseBuilderLoader.Instance, which may be null at Start, so CreatePropInCoroutine
	/// fetches it again before use.
	/// </summary>
	private RoomLayoutHandler room_layout_handler;

	/// <summary>
	/// Filled by BalconySetter with the balconies whose model has ladderAvailable set, and read by
	/// BalconyWithLadderextension.
	/// </summary>
	private List<KeyValuePair<Balcony, BalconyModel>> _balconyWithladderList = new List<KeyValuePair<Balcony, BalconyModel>>();

	private void Awake()
	{
		this.gridSystem = base.transform.GetComponent<GridSystem>();
		// A free-flow handler has no room parent, so Start returns before touching
		// thisObjectTransform.parent.
		if (base.name == "FreeFlow")
		{
			this.freeFlow = true;
		}
		this.liftPrefab = (Resources.Load("Prefabs/BaseBuilder/Props/CL_SZ_KB2_lift_Pillar") as GameObject);
		this.staircasePrefab = (Resources.Load("Prefabs/BaseBuilder/Props/CL_SZ_KB2_Stairs") as GameObject);
		this.thisObjectTransform = base.transform;
	}

	private void Start()
	{
		if (this.freeFlow)
		{
			return;
		}
		if (BaseBuilderLoader.Instance != null)
		{
			this.room_layout_handler = BaseBuilderLoader.Instance.roomLayoutHandler;
		}
		// Both components are read straight off the parent, so a non-free-flow handler needs a
		// parent carrying PartitionHandler and CustomDragHandler.
		this.parentChamberPartitionHandler = this.thisObjectTransform.parent.GetComponent<PartitionHandler>();
		this.securityRoom = this.thisObjectTransform.parent.GetComponent<CustomDragHandler>().securityRoom;
	}

	/// <summary>
	/// A null or empty list does nothing. Each saved prop is restored through ResumeProp, with its
	/// assetName used as the prefab id.
	/// </summary>
	public void LoadRoomElements(List<RoomPropModel> propsList)
	{
		if (propsList == null || propsList.Count <= 0)
		{
			return;
		}
		foreach (RoomPropModel roomPropModel in propsList)
		{
			this.ResumeProp(roomPropModel.assetName, roomPropModel);
		}
	}

	public void Loadbalconies(List<BalconyModel> _balconyList)
	{
		if (_balconyList == null || _balconyList.Count <= 0)
		{
			return;
		}
		foreach (BalconyModel balconyModel in _balconyList)
		{
			this.ResumeProp(balconyModel.assetName, balconyModel);
		}
		// Each BalconySetter started above waits for the end of a frame before it adds to the
		// ladder list. Delaying this call by one second lets those coroutines run first.
		base.Invoke("BalconyWithLadderextension", 1f);
	}

	public void CreateRoomElement(string roomId)
	{
		this.ResumeProp(roomId, null);
	}

	/// <summary>
	/// Spawns the prefab for a saved model, fixes its cells and level mesh, and registers it with
	/// the grid. Cameras, sentry guns and wall turrets are then linked to the LevelManager when one
	/// exists.
	/// </summary>
	public void ResumeProp(string propId, GridItemModel savedModel)
	{
		// An item with a pending upgrade timestamp is restored only in the editor level type;
		// elsewhere it is left out.
		if (savedModel.upgradeTimeStamp > 0L && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
		{
			return;
		}
		GameObject prop = null;
		// Category oc9 objects come from the bundle named propId + "_editor". No load happens
		// here, so ResumeEnemies loads that bundle before it calls this method.
		if (savedModel.categoryCode == "oc9")
		{
			string bundleName = propId + "_editor";
			GameObject bundleAsset = GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, propId) as GameObject;
			if (bundleAsset != null)
			{
				prop = UnityEngine.Object.Instantiate<GameObject>(bundleAsset, this.gridSystem.transform);
			}
		}
		else
		{
			// Other ids load from Resources by name; if no prefab exists, the method returns
			// before anything is registered.
			UnityEngine.Object original = Resources.Load("Prefabs/BaseBuilder/Props/" + propId);
			if (original == null)
			{
				return;
			}
			prop = (UnityEngine.Object.Instantiate(original, this.gridSystem.transform) as GameObject);
		}
		prop.name = propId;
		GridItem gridItem = prop.transform.GetComponent<GridItem>();
		// Balconies are flagged as reloading, and their registration in the room's per-floor
		// arrays is deferred to BalconySetter.
		if (savedModel.objectCode == "o24" || savedModel.objectCode == "o26" || savedModel.objectCode == "o25")
		{
			Balcony balcony = prop.GetComponent<Balcony>();
			balcony.RELOAD = true;
			base.StartCoroutine(this.BalconySetter((BalconyModel)savedModel, balcony));
		}
		else if (savedModel.objectCode == "o13" && savedModel.ID == -1L && savedModel.timestamp == 0L)
		{
			// An o13 model with ID -1 and timestamp 0 is stamped with the current server time.
			savedModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
		}
		// Cells are truncated from the saved floats, so a gridPosition of (3.0, 2.0) gives xCell 3
		// and yCell 2.
		gridItem.xCell = (int)savedModel.gridPosition.x;
		gridItem.yCell = (int)savedModel.gridPosition.y;
		gridItem.element_type = this.GetType(savedModel.objectCode, savedModel.categoryCode);
		// Marking the model purchased before Upgradation keeps Upgradation from replacing the
		// saved ID with the server time.
		savedModel.isPurchased = true;
		this.Upgradation(prop.transform, savedModel);
		gridItem.UpdateSavedModel(savedModel);
		// Bounds are refreshed before the item is added, and the item is positioned only after it
		// is in the grid.
		this.gridSystem.SetGridSystemBounds();
		this.gridSystem.AddGridItem(gridItem);
		gridItem.SetItemPosition();
		if (gridItem.gridItemModel.objectCode == "o9")
		{
			// Cameras, sentries and wall turrets are found with GetComponentInChildren on the
			// spawned item. That item's own component is the one that gets the ID and is
			// registered.
			prop.GetComponentInChildren<CCCameraController>().cameraId = gridItem.gridItemModel.ID;
			// The camera controller is switched on only outside the editor.
			if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
			{
				prop.GetComponentInChildren<CCCameraController>().enabled = true;
			}
			// LevelManager exists only in loaded levels; when it is missing, the item gets its ID
			// but is not added to any controller list.
			if (LevelManager.Instance != null)
			{
				LevelManager.Instance.cameraObjectsController.camerasList.Add(prop.GetComponentInChildren<CCCameraController>());
			}
		}
		if (gridItem.gridItemModel.objectCode == "o10")
		{
			prop.GetComponentInChildren<SentryGun>().sentryId = gridItem.gridItemModel.ID;
			if (LevelManager.Instance != null)
			{
				LevelManager.Instance.sentryGunObjectsController.sentryGunsList.Add(prop.GetComponentInChildren<SentryGun>());
			}
		}
		if (gridItem.gridItemModel.objectCode == "o199")
		{
			prop.GetComponentInChildren<WallTurret>().turretId = gridItem.gridItemModel.ID;
			if (LevelManager.Instance != null)
			{
				LevelManager.Instance.sentryGunObjectsController.wallTurretsList.Add(prop.GetComponentInChildren<WallTurret>());
			}
		}
	}

	/// <summary>
	/// The category wins over the object code. For example, ("o24", "oc9") gives Enemy while
	/// ("o24", null) gives Balcony, and any code not listed gives Prop.
	/// </summary>
	private ElementType GetType(string objectCode, string categoryCode = null)
	{
		ElementType result = ElementType.None;
		if (categoryCode == "oc9")
		{
			return ElementType.Enemy;
		}
		switch (objectCode)
		{
		case "o24":
		case "o26":
		case "o25":
			result = ElementType.Balcony;
			break;
		case "o15":
			result = ElementType.Lift;
			break;
		case "o16":
			result = ElementType.Staircase;
			break;
		case "o17":
			result = ElementType.Enemy;
			break;
		default:
			result = ElementType.Prop;
			break;
		}
		return result;
	}

	public void CreateProp(SKBaseModal skItemModel, Vector2 spawnPoint, bool purchased = false, int objectLevel = 1)
	{
		base.StartCoroutine(this.CreatePropInCoroutine(skItemModel, spawnPoint, purchased, objectLevel));
	}

	/// <summary>
	/// Places a new item from the catalogue at spawnPoint. It checks placement, spawns the object,
	/// builds a model of the matching type, snaps the item to the grid, saves and registers it,
	/// then opens the option controller for it.
	/// </summary>
	public IEnumerator CreatePropInCoroutine(SKBaseModal skItemModel, Vector2 spawnPoint, bool purchased = false, int objectLevel = 1)
	{
		// The first yield defers all the work by one frame.
		yield return true;
		if (this.room_layout_handler == null)
		{
			this.room_layout_handler = BaseBuilderLoader.Instance.roomLayoutHandler;
		}
		// When a rule rejects the item, the selected room is cleared and nothing is spawned;
		// free-flow handlers skip the rules.
		if (!this.freeFlow && this.AdditionConstraints(skItemModel.objectCode, skItemModel.categoryCode, skItemModel.objectName))
		{
			this.room_layout_handler.selectedRoomBase = null;
		}
		else
		{
			if (this.room_layout_handler == null && BaseBuilderLoader.Instance != null)
			{
				this.room_layout_handler = BaseBuilderLoader.Instance.roomLayoutHandler;
			}
			this.room_layout_handler.baseDistorted = true;
			GameObject gridObj = null;
			if (skItemModel.categoryCode == "oc9")
			{
				string bundleName = skItemModel.prefabName + "_editor";
				string assetName = skItemModel.prefabName;
				// Unlike ResumeProp, this loads the editor bundle on demand and waits for the load
				// to finish.
				if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
				{
					yield return base.StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(bundleName, false));
				}
				GameObject assetObj = GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, assetName) as GameObject;
				if (assetObj != null)
				{
					gridObj = UnityEngine.Object.Instantiate<GameObject>(assetObj, this.thisObjectTransform);
				}
			}
			else
			{
				gridObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/BaseBuilder/Props/" + skItemModel.prefabName), this.thisObjectTransform) as GameObject);
			}
			gridObj.name = skItemModel.prefabName;
			// Flags the object as just spawned for its drag handler.
			gridObj.GetComponent<CustomDragHandler>().newSpawned = true;
			GridItem gridItem = gridObj.transform.GetComponent<GridItem>();
			if (skItemModel.categoryCode == "oc9")
			{
				gridItem.element_type = this.GetType(skItemModel.objectCode, skItemModel.categoryCode);
			}
			else
			{
				gridItem.element_type = this.GetType(skItemModel.objectCode, null);
			}
			gridItem.is_from_inventory = purchased;
			GridItemModel gridItemModel = null;
			// Props, balconies and enemies get the server time as their ID when the item is new,
			// or the catalogue ID when it comes from inventory. Lifts and staircases get a
			// StopModel with no ID set here.
			switch (gridItem.element_type)
			{
			case ElementType.Prop:
				gridItemModel = new RoomPropModel();
				if (!purchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				else
				{
					gridItemModel.ID = skItemModel.ID;
				}
				break;
			case ElementType.Balcony:
				gridItemModel = new BalconyModel();
				if (!purchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				else
				{
					gridItemModel.ID = skItemModel.ID;
				}
				break;
			case ElementType.Lift:
			case ElementType.Staircase:
				gridItemModel = new StopModel();
				break;
			case ElementType.Enemy:
				gridItemModel = new EnemyModel();
				if (!purchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				else
				{
					gridItemModel.ID = skItemModel.ID;
				}
				break;
			default:
				gridItemModel = new RoomPropModel();
				if (!purchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				else
				{
					gridItemModel.ID = skItemModel.ID;
				}
				break;
			}
			gridItemModel.assetName = skItemModel.prefabName;
			gridItemModel.categoryCode = skItemModel.categoryCode;
			gridItemModel.objectCode = skItemModel.objectCode;
			gridItemModel.objectLevel = objectLevel;
			// Premium resources are always created at level 11, whatever objectLevel was passed.
			if (skItemModel.isPremiumResource)
			{
				gridItemModel.objectLevel = 11;
			}
			gridItemModel.isPurchased = purchased;
			// isPurchased is still false for new items here, so Upgradation stamps a fresh
			// server-time ID on upgradable codes.
			this.Upgradation(gridObj.transform, gridItemModel);
			// The spawn point is snapped to a grid cell, and the same cell is written both to the
			// GridItem and to the model's gridPosition with z set to 0.
			Vector2 snappedCell = gridItem.SnapToGridPoint(spawnPoint);
			gridItem.xCell = (int)snappedCell.x;
			gridItem.yCell = (int)snappedCell.y;
			gridItemModel.gridPosition = new Vector3(gridItem.xCell, gridItem.yCell, 0f);
			gridItem.UpdateSavedModel(gridItemModel);
			// The new model is stored in the parent room's GridItem so that it is saved with the
			// room.
			if (!this.freeFlow)
			{
				this.thisObjectTransform.parent.GetComponent<GridItem>().SaveRoomElement(gridItemModel, gridItem.element_type);
			}
			this.gridSystem.SetGridSystemBounds();
			this.gridSystem.AddGridItem(gridItem);
			gridItem.SetItemPosition();
			gridItem.ResetIntelForInventoryObject();
			// The grid layout is rebuilt only on this path; ResumeProp does not rebuild it.
			this.gridSystem.CreateGridLayout();
			if (this.room_layout_handler == null)
			{
				this.room_layout_handler = BaseBuilderLoader.Instance.roomLayoutHandler;
			}
			this.room_layout_handler.baseBuilder_optionController.Init(gridObj, gridItemModel);
			// Placing anything outside categories oc6 and oc7 sets the session's ActiveBase to
			// false.
			if (gridItem.gridItemModel.categoryCode != "oc6" && gridItem.gridItemModel.categoryCode != "oc7")
			{
				GameManager.Instance.gameSessionHandler.ActiveBase = false;
			}
			GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.PlaceObjectOfTypeInBase, 1, WeaponType.None, BluePrintModel.BluePrintType.None, skItemModel.objectCode);
		}
		yield break;
	}

	/// <summary>
	/// Adds the mesh for the model's level as a child of the item and removes the mesh for the
	/// level below it. Codes without a case are left untouched. For a level 3 computer, the child
	/// "SM_Computer_LVL2" is destroyed, ".../SM_Computer_LVL3" is instantiated and given that name
	/// so the next upgrade can find it.
	/// </summary>
	public void Upgradation(Transform upgrade_object, GridItemModel gridItemModel)
	{
		string objectCode = gridItemModel.objectCode;
		int level = gridItemModel.objectLevel;
		if (objectCode != null)
		{
			switch (objectCode)
			{
			case "o13":
			case "o143":
			{
				// At level 1 there is no lower mesh to remove.
				if (level >= 2)
				{
					Transform previousMesh = upgrade_object.Find("SM_Computer_LVL" + (level - 1));
					if (previousMesh != null)
					{
						UnityEngine.Object.Destroy(previousMesh.gameObject);
					}
				}
				string meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/Computer/Normal/SM_Computer_LVL";
				GameObject mesh = (UnityEngine.Object.Instantiate(Resources.Load(meshPath + level), upgrade_object) as GameObject);
				mesh.name = "SM_Computer_LVL" + level;
				// Unpurchased items take the current server time as their ID;
				// CreatePropInCoroutine relies on this for new items.
				if (!gridItemModel.isPurchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				break;
			}
			case "o14":
			case "o144":
			{
				if (level >= 2)
				{
					Transform previousMesh = upgrade_object.Find("SM_Server_LVL" + (level - 1));
					if (previousMesh != null)
					{
						UnityEngine.Object.Destroy(previousMesh.gameObject);
					}
				}
				string meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/Servers/Normal/SM_Server_LVL";
				GameObject mesh = (UnityEngine.Object.Instantiate(Resources.Load(meshPath + level), upgrade_object) as GameObject);
				mesh.name = "SM_Server_LVL" + level;
				if (!gridItemModel.isPurchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				break;
			}
			case "o9":
			{
				// Camera levels are capped at 8, so a saved level 12 removes LVL7 and loads LVL8.
				if (level > 8)
				{
					level = 8;
				}
				// Camera meshes live under the child named "Rotatable", which the prefab must
				// have.
				Transform rotatable = upgrade_object.Find("Rotatable");
				if (level >= 2)
				{
					Transform previousMesh = rotatable.Find("SM_Camera_LVL" + (level - 1));
					if (previousMesh != null)
					{
						UnityEngine.Object.Destroy(previousMesh.gameObject);
					}
				}
				string meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/Camera/Normal/SM_Camera_LVL";
				GameObject mesh = (UnityEngine.Object.Instantiate(Resources.Load(meshPath + level), rotatable) as GameObject);
				mesh.name = "SM_Camera_LVL" + level;
				if (!gridItemModel.isPurchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				break;
			}
			case "o10":
			{
				// Sentry levels are capped at 10. Names append the level to "LVL0", so level 3
				// uses "SM_SentryGun_LVL03" and level 10 uses "SM_SentryGun_LVL010".
				if (level > 10)
				{
					level = 10;
				}
				Transform rotatable = upgrade_object.Find("Rotatable");
				if (level >= 2)
				{
					// The damaged flag picks which mesh of the lower level is searched for, so
					// only a mesh in the same state as the model is removed.
					if (gridItemModel.isDamaged)
					{
						Transform previousMesh = rotatable.Find("SM_SentryGun_D_LVL0" + (level - 1));
						if (previousMesh != null)
						{
							UnityEngine.Object.Destroy(previousMesh.gameObject);
						}
					}
					else
					{
						Transform previousMesh = rotatable.Find("SM_SentryGun_LVL0" + (level - 1));
						if (previousMesh != null)
						{
							UnityEngine.Object.Destroy(previousMesh.gameObject);
						}
					}
				}
				string meshPath = string.Empty;
				if (gridItemModel.isDamaged)
				{
					meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/SentryGun/Destroyed/SM_SentryGun_D_LVL0";
				}
				else
				{
					meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/SentryGun/Normal/SM_SentryGun_LVL0";
				}
				GameObject mesh = (UnityEngine.Object.Instantiate(Resources.Load(meshPath + level), rotatable) as GameObject);
				if (gridItemModel.isDamaged)
				{
					mesh.name = "SM_SentryGun_D_LVL0" + level;
				}
				else
				{
					mesh.name = "SM_SentryGun_LVL0" + level;
				}
				if (!gridItemModel.isPurchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				break;
			}
			case "o199":
			{
				// Wall turrets follow the same cap of 10, "LVL0" naming and damaged or normal
				// split as sentry guns.
				if (level > 10)
				{
					level = 10;
				}
				Transform rotatable = upgrade_object.Find("Rotatable");
				if (level >= 2)
				{
					if (gridItemModel.isDamaged)
					{
						Transform previousMesh = rotatable.Find("SM_WallTurret_D_LVL0" + (level - 1));
						if (previousMesh != null)
						{
							UnityEngine.Object.Destroy(previousMesh.gameObject);
						}
					}
					else
					{
						Transform previousMesh = rotatable.Find("SM_WallTurret_LVL0" + (level - 1));
						if (previousMesh != null)
						{
							UnityEngine.Object.Destroy(previousMesh.gameObject);
						}
					}
				}
				string meshPath = string.Empty;
				if (gridItemModel.isDamaged)
				{
					meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/WallTurrets/Destroyed/SM_WallTurret_D_LVL0";
				}
				else
				{
					meshPath = "Prefabs/BaseBuilder/Props/UpgradeMesh/WallTurrets/Normal/SM_WallTurret_LVL0";
				}
				GameObject mesh = (UnityEngine.Object.Instantiate(Resources.Load(meshPath + level), rotatable) as GameObject);
				if (gridItemModel.isDamaged)
				{
					mesh.name = "SM_WallTurret_D_LVL0" + level;
				}
				else
				{
					mesh.name = "SM_WallTurret_LVL0" + level;
				}
				if (!gridItemModel.isPurchased)
				{
					gridItemModel.ID = ServerTimer.Instance.ServerTimeStamp;
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Returns true to reject a placement, after showing an alert that explains why; false lets
	/// CreatePropInCoroutine spawn the item.
	/// </summary>
	private bool AdditionConstraints(string objectCode, string categoryCode, string object_name)
	{
		if (this.securityRoom)
		{
			if (categoryCode != "oc9" && objectCode != "o15" && objectCode != "o16")
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement"), LocalizationManager.Instance.GetText("cantPlaceInSecurityRoom"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert, null);
				return true;
			}
			return false;
		}
		else
		{
			int numberOfYCells = this.parentChamberPartitionHandler.numberOfYCells;
			int numberOfXCells = this.parentChamberPartitionHandler.numberOfXCells;
			if (objectCode != null)
			{
				if (objectCode == "o24" || objectCode == "o26" || objectCode == "o25")
				{
					// A balcony needs at least 2 rows and more than 1 column in the room.
					if (numberOfYCells < 2 || numberOfXCells == 1)
					{
						GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("cantPlaceBalcony_space").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert, null);
						return true;
					}
					// Floor 0 is skipped, and any later floor with a free left or right slot
					// admits the balcony. With arrays of length 3, left[1] = Left and right[1] =
					// None, the scan stops at floor 1 and returns false.
					int i = 1;
					while (i < this.parentChamberPartitionHandler.leftBalcony_DirectionArray.Length)
					{
						if (this.parentChamberPartitionHandler.leftBalcony_DirectionArray[i] == Direction.None)
						{
							return false;
						}
						if (this.parentChamberPartitionHandler.rightBalcony_DirectionArray[i] == Direction.None)
						{
							return false;
						}
						i++;
					}
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("cantPlaceBalconies").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert, null);
					return true;
				}
				else if (objectCode == "o15")
				{
					// A lift is admitted while any slot in lift_Script is still null.
					for (int i = 0; i < this.parentChamberPartitionHandler.lift_Script.Length; i++)
					{
						if (this.parentChamberPartitionHandler.lift_Script[i] == null)
						{
							return false;
						}
					}
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("cantPlaceMoreElevators").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert, null);
					return true;
				}
				else if (objectCode == "o17")
				{
					// Objects with code o17 are always admitted in a normal room.
					return false;
				}
				else if (objectCode == "o10" && numberOfXCells == 1)
				{
					// A sentry gun is refused in a room only one column wide; the alert shows the
					// same text as title and message.
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert, null);
					return true;
				}
			}
			// Every other code, or a null code, is admitted.
			return false;
		}
	}

	/// <summary>
	/// Rebuilds a saved lift from liftPrefab and records it in the room's lift_Script at
	/// stopModel.blockNumber, which must therefore be a valid index into that array.
	/// </summary>
	public Lift CreateLift(StopModel stopModel)
	{
		GameObject liftObject = UnityEngine.Object.Instantiate<GameObject>(this.liftPrefab, this.thisObjectTransform);
		liftObject.name = stopModel.assetName;
		this.SetGridPositon(liftObject, stopModel, ElementType.Lift);
		Lift lift = liftObject.GetComponent<Lift>();
		lift.parent_chamber = this.parentChamberPartitionHandler;
		this.parentChamberPartitionHandler.lift_Script[stopModel.blockNumber] = lift;
		lift.isReload = true;
		lift.final_block_number = stopModel.blockNumber;
		lift.confirmedPlace = true;
		lift.elevator_ID = stopModel.elevatorNumber;
		lift.Lift_Unique_ID = stopModel.ID;
		return lift;
	}

	/// <summary>
	/// Rebuilds a saved staircase from staircasePrefab with the same grid placement as a lift. It
	/// is not entered into any room array here, and its object keeps the clone name.
	/// </summary>
	public StaircaseDoor CreateStaircase(StopModel stopMod)
	{
		GameObject staircaseObject = UnityEngine.Object.Instantiate<GameObject>(this.staircasePrefab, this.thisObjectTransform);
		this.SetGridPositon(staircaseObject, stopMod, ElementType.Staircase);
		StaircaseDoor staircase = staircaseObject.GetComponent<StaircaseDoor>();
		staircase.parentChamber = this.parentChamberPartitionHandler;
		staircase.RELOAD = true;
		staircase.stairFinalBlockNumber = stopMod.blockNumber;
		staircase.CONFIRMED_PLACE = true;
		staircase.elevatorNumber_Staircase = stopMod.elevatorNumber;
		staircase.staircase_Unique_ID = stopMod.ID;
		return staircase;
	}

	/// <summary>
	/// In play-test, PvP, replay and profile view, spawns a live enemy from the "_base" bundle. In
	/// the editor, loads the "_editor" bundle and passes the model to ResumeProp, and in any other
	/// level type it does nothing.
	/// </summary>
	public IEnumerator ResumeEnemies(EnemyModel enemyModel)
	{
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
		{
			// As in ResumeProp, an enemy with a pending upgrade is not spawned outside the editor.
			if (enemyModel.upgradeTimeStamp > 0L)
			{
				yield break;
			}
			string path = this.GetEnemyPathForEnemyType(enemyModel.objectCode);
			if (path == null)
			{
				yield break;
			}
			// The asset name is the path with its folder removed, so o116 gives "Agent2" and the
			// bundle "Agent2_base".
			string assetName = path.Replace("Prefabs/Lvl_Prefabs/BBEnemies/", string.Empty);
			string bundleName = assetName + "_base";
			GameObject enemy = null;
			if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
			{
				yield return base.StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(bundleName, false));
			}
			GameObject enemyAsset = GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, assetName) as GameObject;
			if (enemyAsset != null)
			{
				enemy = UnityEngine.Object.Instantiate<GameObject>(enemyAsset, this.gridSystem.transform);
			}
			// X is offset by 14 from the saved cell value, Y is used as stored, and z keeps the
			// spawned object's current world z.
			enemy.transform.localPosition = new Vector3(enemyModel.gridPosition.x + 14f, enemyModel.gridPosition.y, enemy.transform.position.z);
			EnemyPatrol enemy_patrol = enemy.GetComponent<EnemyPatrol>();
			enemy_patrol.id = enemyModel.ID;
			enemy_patrol.propertiesComponent.GetEnemyInfo();
			// LevelManager.Instance is used here without a null check, so these level types need
			// one.
			LevelManager.Instance.enemyController.enemiesList.Add(enemy_patrol);
			enemy_patrol.CalculateBounds();
			// An existing ReApplyShaders component reassigns its shaders; otherwise the component
			// is added.
			if (enemy_patrol.gameObject.GetComponent<ReApplyShaders>() != null)
			{
				enemy_patrol.gameObject.GetComponent<ReApplyShaders>().ReassignShaders();
			}
			else
			{
				enemy_patrol.gameObject.AddComponent<ReApplyShaders>();
			}
		}
		else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
		{
			string bundleName = enemyModel.assetName + "_editor";
			if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
			{
				yield return base.StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(bundleName, false));
			}
			// The bundle is loaded first because ResumeProp only reads from already loaded
			// bundles.
			this.ResumeProp(enemyModel.assetName, enemyModel);
		}
		yield break;
	}

	/// <summary>
	/// A row of 0 is raised to 1, so a gridPosition of (4, 0, 0) becomes (4, 1, 0). The object is
	/// placed at stopModel.position, not derived from the cell, and the model is assigned directly
	/// instead of through UpdateSavedModel.
	/// </summary>
	private void SetGridPositon(GameObject go, StopModel stopModel, ElementType eType)
	{
		if (stopModel.gridPosition.y == 0f)
		{
			stopModel.gridPosition = new Vector3(stopModel.gridPosition.x, 1f, stopModel.gridPosition.z);
		}
		go.transform.localPosition = stopModel.position;
		GridItem gridItem = go.GetComponent<GridItem>();
		gridItem.element_type = eType;
		gridItem.gridItemModel = stopModel;
		gridItem.gridItemModel.isPurchased = true;
		gridItem.xCell = (int)stopModel.gridPosition.x;
		gridItem.yCell = (int)stopModel.gridPosition.y;
		this.gridSystem.SetGridSystemBounds();
		this.gridSystem.AddGridItem(gridItem);
		gridItem.SetItemPosition();
	}

	/// <summary>
	/// Waits until the end of the frame, then writes the balcony into its room's per-floor arrays
	/// at floorNumber. Any direction other than Left goes to the right-hand arrays.
	/// </summary>
	private IEnumerator BalconySetter(BalconyModel _balconyModel, Balcony _balconyScriptRef)
	{
		yield return new WaitForEndOfFrame();
		int floorNum = _balconyModel.floorNumber;
		if (_balconyModel.direction == Direction.Left)
		{
			_balconyScriptRef.parentChamberPartitionHandler.leftBalcony_DirectionArray[floorNum] = Direction.Left;
			_balconyScriptRef.parentChamberPartitionHandler.left_BalconyScript[floorNum] = _balconyScriptRef;
		}
		else
		{
			_balconyScriptRef.parentChamberPartitionHandler.rightBalcony_DirectionArray[floorNum] = Direction.Right;
			_balconyScriptRef.parentChamberPartitionHandler.right_BalconyScript[floorNum] = _balconyScriptRef;
		}
		if (_balconyModel.ladderAvailable)
		{
			this._balconyWithladderList.Add(new KeyValuePair<Balcony, BalconyModel>(_balconyScriptRef, _balconyModel));
		}
		yield break;
	}

	/// <summary>
	/// Runs the ladder check for each stored balcony, passing the direction, ladder flag and floor
	/// from its saved model.
	/// </summary>
	private void BalconyWithLadderextension()
	{
		if (this._balconyWithladderList.Count == 0)
		{
			return;
		}
		foreach (KeyValuePair<Balcony, BalconyModel> balconyWithLadder in this._balconyWithladderList)
		{
			balconyWithLadder.Key.AddExtraLadderBelowCheck(balconyWithLadder.Value.direction, balconyWithLadder.Value.ladderAvailable, balconyWithLadder.Value.floorNumber);
		}
	}

	/// <summary>
	/// Codes o103, o104 and o105 map to null, which makes ResumeEnemies stop without spawning; any
	/// code not listed falls back to the Agent1 path.
	/// </summary>
	private string GetEnemyPathForEnemyType(string objectCode)
	{
		string result = null;
		switch (objectCode)
		{
		case "o17":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Agent1";
			break;
		case "o116":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Agent2";
			break;
		case "o117":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Agent3";
			break;
		case "o118":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Agent4";
			break;
		case "o99":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/BernalEnemy";
			break;
		case "o101":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/VincentniusSkin1";
			break;
		case "o100":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/BazookaSkin1";
			break;
		case "o102":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/BernalEnemy2";
			break;
		case "o104":
		case "o103":
		case "o105":
			break;
		case "o205":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Dog";
			break;
		case "o245":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/BazookaSkin2";
			break;
		case "o119":
			result = "Prefabs/Lvl_Prefabs/BBEnemies/VincentniusSkin2";
			break;
		default:
			result = "Prefabs/Lvl_Prefabs/BBEnemies/Agent1";
			break;
		}
		return result;
	}
}
