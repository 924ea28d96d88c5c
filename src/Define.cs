/*
 * Gathers shared declarations outside any namespace: small interfaces, callback delegate types,
 * and many enumerations for animation, menus, weapons, store screens, characters, level panels,
 * missions, enemies, level loading and quests. None of these declarations has behaviour; each enum
 * only fixes the integer that each of its names converts to. Most enums take implicit values from
 * zero in declaration order. A few set explicit values, such as negative None sentinels, Count
 * members and numeric quest codes.
 */
using UnityEngine.UI;

#region Generic

/// <summary>
/// Returns the current language and build identifiers as strings, and plays a video identified by a
/// name string that ReleaseVideoPlayer later takes to release that player.
/// </summary>
public interface INative
{
		string GetCurrentLanguage ();
		string GetCurrentBuildVersion ();
		string GetCurrentBuildBundleVersion ();

		void PlayVideo (string name, string title, string url, bool showSkip);

		void ReleaseVideoPlayer (string name);
}

public interface ILocalizable
{
		void Refresh ();
}


/// <summary>
/// Every delegate type below takes no arguments, except this one, which takes a string, and
/// OnSyncCompletion, which takes a bool named sessionDownloaded.
/// </summary>
public delegate void MonoParameterDelegate(string message);

public delegate void OnBootStrapOperationsDidComplete();

public delegate void OnCompletion();

public delegate void OnGameDidLaunched();

public delegate void OnSkPvpOperationsCompletion();

public delegate void OnSkUserSessionOperationsCompletion();

public delegate void OnSplashAnimationDidComplete();

public delegate void OnSyncCompletion(bool sessionDownloaded);

#endregion



#region Animation

/// <summary>
/// Implicit values run from Walk = 0 to MeleeJump = 25, so inserting a member renumbers every
/// member after it.
/// </summary>
public enum AnimationState
{
	Walk,
	FallDown,
	StandBack,
	FastWalk,
	PatrolIdle,
	IdleWithGun,
	Shoot,
	Die,
	GunDeath,
	ShoeKnifeDeath,
	AttackFromBack,
	Kick,
	SuspiciousIdle,
	BulletImpact,
	KnifeDeath,
	LiftPose,
	Collapse,
	Bark,
	StandToSit,
	IdleSit,
	Attack,
	Jump,
	Run,
	Idle,
	JumpAndAttack,
    MeleeJump
}

#endregion

#region Napn
public enum AlertType
{
		NormalOkAlert,
		OnlyMessageAlert,
		NormalOkCancelAlert,
}

public enum ViewType
{
		None,
		/// <summary>
		/// Panel is 2 and Dailouge is 1 even though Dailouge is listed last, so a cast to int gives
		/// these numbers and not the declaration position.
		/// </summary>
		Panel = 2,
		Dailouge = 1
}


public enum EScreenState
{
		/// <summary>
		/// None is -1, so MainMenu is 0 and Count is 1, which equals the number of members between
		/// them.
		/// </summary>
		None = -1,
		MainMenu,
		Count,
}

public enum MENUTYPE
{
		NONE,
		MAINMENU,
		BASEBUILDEROPTIONS,
		STORE,
}

#endregion

#region Weapon

public enum WeaponType
{
		None,
		Knife,
		Gun,
		ShoeKnife,
		UmbrellaGun,
		Lasso,
		AutomaticRiffle,
		PoisonDart,
		CufflinkMine,
		HandAction,
		Granade,
	
}


/// <summary>
/// Members are numbered from 1, so default(WeaponAmmoType), which is 0, matches no named member.
/// </summary>
public enum WeaponAmmoType
{
		#region General Ammo Counter

		// General Ammo Counter
		knife = 1,
		pistol = 2,
		umbrellaGun = 3,
		rifle = 4,
		electriLasso = 5,
		cufflinkMine = 6,
		poisonDart = 7,
		shoeKnife = 8,
		#endregion
}

/// <summary>
/// This order differs from WeaponType (Gun is 1 here but 2 there), so casting one to the other
/// through int does not pair matching names.
/// </summary>
public enum ButtonType
{
		ShoeKnife,
		Gun,
		UmbrellaGun,
		Knife,
		AutomaticRiffle,
		CufflinkMine,
		Lasso,
		PoisonDart,
		Ar,
}

#endregion

#region StoreBase

public enum StoreCurrentScreenType
{
		kNone,
		kRooms,
		kResources,
		kPortals,
		kGuards,
		kDecors,
		kOffers,
        kDefence,
}

#endregion

#region Store

public enum PackType
{
		/// <summary>
		/// Because None is -1, an unset PackType field is 0, which is StoreOffer and not None.
		/// </summary>
		None = -1,
		StoreOffer = 0,
		StarterPack = 1,
		SpecialPack = 2,
		Subscription = 3,
}

#endregion

#region LevelManager

public enum ELanguage
{
		None = -1,
		English = 0,
		French = 1,
		/// <summary>
		/// Count = 2 equals the number of languages listed before it, and None = -1 stays outside
		/// the 0 to Count-1 range.
		/// </summary>
		Count = 2,
}


public enum EScreenAnimation
{
		None = -1,
		/// <summary>
		/// Each direction has an even value and its Reverse the next odd value (Top = 4, TopReverse
		/// = 5), so flipping the lowest bit switches between the two.
		/// </summary>
		Right = 0,
		RightReverse = 1,
		Left = 2,
		LeftReverse = 3,
		Top = 4,
		TopReverse = 5,
		Bottom = 6,
		BottomReverse = 7,
}

#endregion

#region CharacterMechanics

public enum CharacterType
{
		kNone,
		kHero,
		kEnemy,
		kSentryGun
}

public enum ClickableType
{
		kActionNone,
		kActionDoor,
		kActionStairCase,

		/// <summary>
		/// Explicit values resume at 1 &lt;&lt; 2 = 4, so 3 is not assigned; each later member adds
		/// an offset to it, for example kActionCameraHack = 4 + 16 = 20.
		/// </summary>
		kActionElevator = (1 << 2),
		kActionLadder = (1 << 2) + 1,
		kActionHider = (1 << 2) + 2,
		kActionEnemyStab = (1 << 2) + 3,
		kActionEnemyShoot = (1 << 2) + 4,
		kActionEnemyKnife = (1 << 2) + 5,
		kActionEnemyMelee = (1 << 2) + 6,
		kActionCollectSafe = ((1 << 2) + 7),
		kActionHackSystem = ((1 << 2) + 8),
		kActionEnemyShoeKnife = (1 << 2) + 9,
		kActionEnemyLasso = (1 << 2) + 10,
		kActionEnemyPoisonDart = (1 << 2) + 11,

		kActionEnemyHandActionIcon = (1 << 2) + 12,

		kActionCameraShoot = ((1 << 2) + 13),
		kActionSentryGunShoot = ((1 << 2) + 14),
		kActionBarrelGunShoot = ((1 << 2) + 15),
    kActionCameraHack = (1 << 2) + 16
}

#endregion

#region PanelMechanics
public enum WallType
{
		Wall,
		WallwithDoor,
		WallwithGlass,
}

public enum ElementType
{
		None,
		Room,
		Prop,
		Balcony,
		Lift,
		Staircase,
		Enemy,
}

public enum TypeOfClamp
{
		Prop,
		Balcony,
		CCTV,
		Enemy,
}

public enum BalconyType
{
		None,
		Small,
		Big,
}

/// <summary>
/// Internal, so this type is visible only inside its own assembly, unlike the public enums around
/// it.
/// </summary>
internal enum CurrentActionType
{
		kEmpty,
		kEnemyKill,
		kOpenDoor,
		kOpenStairCase,
		kCollectSafe,
		kClimbLadder,
		kHider,
		kHackSystem,
}

public enum EffectType
{
		kTwoSpilt,
		kBarrelExplosion,
		kBladeShoesKill,
		kBloodSpill,
		kDash,
		kDropDownKill,
		kGun,
		KMachineGun,
		kHealth,
		kHeadBlownOff,
		kHitBlood,
		kMeleeKill,
		kMultipleSplit,
		kSlash,
		KStab,
		kBHead,
		kGunDeath,
		kBloodPool,
		kBloodStream,
		kBloodSlash
}

public enum ActionType
{
		None,
		Death,
		Escape,
		SpawnDog,
}
#endregion

#region MissionDetails

public enum DifficultyType
{
		None,
		Easy,
		Medium,
		Hard
}

public enum BattleStatus
{
		Lost,
		Win,
		Draw
}

public enum ObjectiveType
{
		KillEnemy,
		ExitLevel,
		HackMainSystem,
		MissionSelfExplossion,
		IntelReceived,
		ExitBase,
		ExitBaseWithoutdamage,
    	StealthKill,
        RetrieveDocuments,
        CollectAllSafes,
        HackSentryGun,
        ExitUndetected,
        KillUseingUmbrellaGun,
        KillUsingSentryGun,
        KillUsingShoeKnife,
        DonotTriggerAlarm,
        DestroyCamera,
		ReachSpecificPlace,
		KillUsingBarrelExplosion,
		CollectSecretSafe,
		kNone
}

public enum QuesTypes
{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches no named member.
		/// </summary>
		KillEnemyUseingUmbrellaGun = 1,
		KillEnemyInStealth = 2,
		InstallComputer = 3,
		UpgradeServer = 4,
		UpgradeSecurityRoom = 5,
		SecureBaseByAppointingEnemies = 6,
		SuccessfullAttackInPvp = 7,
		OpenBriefCase = 8,
		ShootCamera = 9,
		UseARToHack = 10,
		FinishLevelInTime = 11,
		ModifyBaseAndSave = 12,
		CollectFromComputers = 13,
		RaidBase = 14,
		UpgradeKnife = 15,
}

#endregion

#region ScriptableObject
public enum ObjectAnimType
{
		RoomIntel,
		ComputerIntel,
		SafeIntel,
		SafeObject,
		lockableObject,
}

#endregion

#region GLobal Direction Enums
public enum Direction
{
		None,
		Left,
		Right
}

#endregion

#region Player

public enum GestureState
{
		None,
		Dragging,
		Moving,
		LongTapping
}

public enum TouchState
{
		None,
		Began,
		Touching,
		Ended
}

#endregion


#region EnemyMechanics

public enum BehaviourType
{
		/// <summary>
		/// None is pinned at 0 and the following members count up implicitly to Nill = 10.
		/// </summary>
		None = 0,
		Confirm,
		Upgradable,
		Static,
		IntelGenerator,
		Elevator,
		Repair,
		Spectate,
		EditBaseBuilder,
		WallEdit,
		Nill,
}

public enum EnemyState
{
		None,
		NormalWalk,
		Patrol,
		FallDown,
		Aware,
		Alert,
		Suspected,
		Search,
		SearchAware,
		ForceAlert,
		ForceMove,
		CufflinkForceMove,
		Collapse,
		Attack,
		Jump,
		Bark
}

public enum LaserType
{
		NORMAL,
		GROUND,
		ONOFF,
		CROSS
}

public enum EnemyType
{
		kNone,
		kNormal1,
		kNormal2,
		kNormal3,
		kNormal4,
		kBernal,
		kVincentius,
		kVincentius2,
		kBartolo1,
		kBartolo2,
		kDave,
		kMeetGazelle,
		kCharlie,
		kRobotDogs,
		kDogs,
		kPoppy,
		kSceintist,
		kValentine,
}

#endregion

#region LayoutEditor
public enum LayoutEditMode
{
		None,
		Rooms,
		RoomProps,
}
#endregion

#region UpdateBaseLayout
public enum ObjectType
{
		None,
		RoomsAndProps
}

public enum ObjectActions
{
		None,
		CancleObject,
		Save,
		Upgrade,
		CollectIntel,
		Repair,
		RemoveObject,
		All,
		Info
}
#endregion

#region UtilityEnums
public enum TIMER_TYPE
{
		None,
		Normal
}



public enum HackObjectType
{
		None,
		ARCamera,
		SentryGun,
		WallTurret
}
#endregion

#region LEVEL_LOADED_TYPE

public enum LOADED_LEVEL_TYPE
{
		NONE,
		PVP,
		BASE_BUILDER_PLAY_TEST,
		CAMPAIGN_BASEBUILDER_LEVEL,
		CAMPAIGN_MANUAL_LEVEL,
		BASEB_UILDER_EDITOR,
		CAMPAIGN_TUTORIAL,
		VIEW_PROFILE,
		LEVEL_REPLAY
}

#endregion

#region TutorialMechanics

public enum TutorialScreenType
{
		None,
		StealthKill,
		GunAttack,
		CrateOpen,
		StairCaseUp,
		GlassWallBreaking
}

#endregion


public enum GenericQuestType
{
		/// <summary>
		/// Values are explicit (None = -1, the others from 206 to 239), so reordering members keeps
		/// their numbers, and 0 matches no member.
		/// </summary>
		None = -1,
		WinCampaignLevel = 206,
		WinPvpBattle = 207,
		WinConsecutiveCampaign = 209,
		WinConsecutivePvp = 210,
		CollectBluePrintsOfType = 211,
		CollectIntelInPvp = 212,
		CollectIntelInCampaign = 213,
		CollectPvpStars = 214,
		KillEnemyInPvp = 215,
		StealthKillEnemyInPvp = 216,
		KillEnemyInCampaign = 217,
		StealthKillEnemyInCampaign = 218,
		KillEnemyUsingWeaponTypeInCampaign = 219,
		KillEnemyUsingWeaponTypeInPvp = 220,
		HackComputerInCampaign = 221,
		HackComputerInPvp = 222,
		OpenTreasureChest = 223,
		PlaceObjectOfTypeInBase = 224,
		UpgradeObjectofTypeToLevel = 225,
		SpendIntel = 226,
		CompleteLevel = 227,
		UpgradeWeaponTypeToMax = 228,
		DefendSuccessInPvp = 229,
		PlayAndSaveBaseOnce = 230,
		WatchVideos = 231,
		CollectDailyRewards = 232,
		CollectBriefCase = 233,
		ReachLeagueLevel = 234,
		UpgradeSecurityRoomLevel = 235,
		DestroySentryGun = 236,
		DestroyWallTurret = 237,
		HackCamera = 238,
		HackSentryGun = 239,
}
