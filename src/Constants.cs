/// <summary>
/// Holds shared string codes for object categories ("oc" prefix) and objects ("o" prefix), which
/// other code compares with objectCode and categoryCode fields, plus range and timing values and ad
/// and store identifiers. Bootstrap, for example, checks prop codes against PREMIUM_COMPUTER and
/// PREMIUM_SERVER. The codes are const, so their values are compiled into each caller, while the
/// float values and the store key are static fields that can change at run time. Some names share
/// one code: ENEMY and NORMAL1 are both "o17", SENTRY_GUN and SENTRYGUN_CODE are "o10", and CAMERA
/// and CAMERA_CODE are "o9".
/// </summary>
public class Constants
{
	/// <summary>
	/// Every member is const or static, so nothing needs an instance.
	/// </summary>
	public Constants()
	{

	}

	public const string ROOMS = "oc4";

	public const string ROOM_ACID_CHAMBER_OBJ = "o244";

	public const string ROOM_GAS_CHAMBER_OBJ = "o243";

	/// <summary>
	/// PLAYER_SHOOT_RANGE equals SECONDARY_SCOPE_RANGE (22), and both exceed PRIMARY_SCOPE_RANGE
	/// (15).
	/// </summary>
	public static float PRIMARY_SCOPE_RANGE = 15.0f;
	public static float SECONDARY_SCOPE_RANGE = 22.0f;
	public static float PLAYER_SHOOT_RANGE = 22.0f;

	public static float HACK_PROGRESS_DURATION = 2.0f;
	public static float CAMERA_MOVE_DURATION = 1.0f;

	/// <summary>
	/// Category codes are matched by value, so gaps or ordering in the numbering don't matter.
	/// </summary>
	public const string SPECIAL_ROOMS_CATEGORY = "oc23";
	public const string SECURITY_ROOM_CATEGORY = "oc3";
	public const string DEFENCE_CATEGORY = "oc5";
	public const string PORTALS_CATEGORY = "oc8";
	public const string GUARDS_CATEGORY = "oc9";
	public const string WEAPONS_CATEGORY = "oc10";
	public const string PVP_CATEGORY = "oc11";
	public const string BRIEFCASE_CATEGORY = "oc12";
	public const string LEAGUES_CATEGORY = "oc15";
	public const string QUESTS_CATEGORY = "oc14";
	public const string SPECIAL_PACKS_CATEGORY = "oc16";
	public const string TIMELY_REWARDS_CATEGORY = "oc27";
	public const string SPINWHEEL_REWARDS_CATEGORY = "oc28";
	public const string PURCHASE_PACK_CATEGORY = "oc18";
    public const string SUBSCRIPTIONS_CATEGORY = "oc29";
    public const string GENERIC_QUESTS_CATEGORY = "oc30";
    public const string INGAME_QUESTS_CATEGORY = "oc31";

    /// <summary>
    /// Object codes that sit alongside the PvP category code.
    /// </summary>
    public const string PVP_COMPUTERS = "o63";
	public const string PVP_SERVERS = "o64";
	public const string PVP_SECURITYROOM = "o72";
	public const string PVP_PENALTY_SECURITYROOM = "o65";

	public const string WOODEN_BRIEFCASE = "o68";
	public const string LEATHER_BRIEFCASE = "o69";
	public const string SILVER_BRIEFCASE = "o70";
	public const string GOLD_BRIEFCASE = "o71";
	public const string EPIC_BRIEFCASE = "o73";


	public const string SEARCH_COST_CODE = "o66";
	public const string DEATH_BONUS_CODE = "o67";


	public const string RESOURCE_CATEGORY = "oc6";
	public const string SECURITY_ROOM = "o1";
	public const string LIFT = "o15";
	public const string BALCONY =  "o24";
	public const string BALCONYWL =  "o25";
	public const string BALCONYBIG =  "o26";
	public const string STAIRCASE = "o16";
	public const string ENEMY = "o17";
	public const string SENTRY_GUN = "o10";
	public const string COMPUTER = "o13";
	public const string SERVER = "o14";

	public const string DECORS = "oc7";
	public const string ROOM_1x3 = "o4";
	public const string ROOM_2x2 = "o5";
	public const string CAMERA = "o9";


	/// <summary>
	/// Props with these two codes get no inventory credit when Bootstrap clears a base.
	/// </summary>
	public const string PREMIUM_COMPUTER = "o143";
	public const string PREMIUM_SERVER = "o144";


	/// <summary>
	/// These repeat SENTRY_GUN and CAMERA; changing one value without its twin would make
	/// comparisons disagree.
	/// </summary>
	public const string SENTRYGUN_CODE = "o10";
	public const string CAMERA_CODE = "o9";
	public const string WALLTURRET_CODE = "o199";

	public const string DAILYREWARDS_7 = "o148";
	public const string DAILYREWARDS_30 = "o176";

	public const  string LASER_TRAP = "o11";
	public const string LASER_GROUND = "o195";
	public const string LASER_CROSS = "o196";
	public const string LASER_MOVING = "o197";

	public const string KNIFE = "o59";
    public const string SHOE_KNIFE = "o61";
	public const string GUN = "o88";
	public const string UMBRELLAGUN = "o89";
	public const string AUTOMATIC_RIFFLE = "o90";
	public const string ELECTRIC_LASSO = "o91";
	public const string CUFFLINK_MINE = "o92";
	public const string POISON_DART = "o93";
	public const string AR_GLASSES = "o94";
	public const string HAND_ACTIONS = "o60";
	public const string GRENADE = "o198";
    public const string ARMOR = "o242";
   	/// <summary>
   	/// Same code as ENEMY, so code that checks either name matches the same objects.
   	/// </summary>
   	public const string NORMAL1 = "o17";
	public const string BERNEL = "o99";
	public const string VINCENTINUS = "o101";
	public const string BARTOLO = "o100";
	public const string DAVE = "o102";
	public const string GAZELLE = "o103";
	public const string CHARLIE = "o104";
	public const string ROBOTDOGS = "o105";
	public const string NORMAL2 = "o116";
	public const string NORMAL3 = "o117";
	public const string NORMAL4 = "o118";
	public const string DOGS = "o205";
	public const string MATT = "o245";
	public const string BEN = "o119";

	/// <summary>
	/// Per-platform ad identifiers; because they are const, changing them needs a rebuild of every
	/// caller.
	/// </summary>
	public const string ADCOLONY_IOS_APP_ID = "YOUR_ADCOLONY_IOS_APP_ID";
    public const string ADCOLONY_IOS_ZONE_ID = "YOUR_ADCOLONY_IOS_ZONE_ID";
    public const string ADCOLONY_ANDROID_APP_ID = "YOUR_ADCOLONY_ANDROID_APP_ID";
    public const string ADCOLONY_ANDROID_ZONE_ID = "YOUR_ADCOLONY_ANDROID_ZONE_ID";

    public const string MVSDKAppIDForiOS  = "YOUR_MVSDK_IOS_APP_ID";
    public const string MVSDKApiKeyForiOS = "YOUR_MVSDK_IOS_API_KEY";

    public const string MVSDKAppIDForAndroid = "YOUR_MVSDK_ANDROID_APP_ID";
    public const string MVSDKApiKeyForAndroid = "YOUR_MVSDK_ANDROID_API_KEY";

    public const string MVSDKApplicationIdForAndroid = "";

    public const string KMVRewardUnitIDForAndroid = "YOUR_ANDROID_REWARD_UNIT_ID";
    public const string KMVRewardIDForAndroid = "YOUR_ANDROID_REWARD_ID";

    public const string KMVRewardUnitIDForiOS  = "YOUR_IOS_REWARD_UNIT_ID";
    public const string KMVRewardIDForiOS  = "YOUR_IOS_REWARD_ID";

    /// <summary>
    /// Static rather than const, so it can be reassigned at run time.
    /// </summary>
    public static string GOOGLE_PLAYSTORE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
}
