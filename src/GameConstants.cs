/// <summary>
/// Game-wide settings and switches. The cheat and developer switches are off, as in a release build.
/// </summary>
public static class GameConstants
{
	/// <summary>
	/// Read once, when the class is first used. An empty but set variable is used as it is; only an
	/// unset one falls back to the local-machine default.
	/// </summary>
	public static readonly string URL_PREFIX = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8765";

	public const float REQUEST_TIMEOUT = 30.0f;

	/// <summary>
	/// When true, SKDataHolder.SaveToFile writes RefinedGameInfo.json encrypted, and LoadSavedData
	/// decrypts text that lacks the masterValues key.
	/// </summary>
	public const bool FILE_ENCRYPTION_ENABLED = true;
	public const bool ALLOW_OFFLINE_LAUNCH = true;

	/// <summary>
	/// These are const, so any branch on them is fixed when the game is built and cannot be
	/// switched at run time.
	/// </summary>
	public const bool INAPP_CHEAT = false;
	public const bool PURCHASE_ALL_ITEMS_IN_BASE_BUILDER = false;
	public const bool REPLAY_CHEAT = false;
	public const bool PUSH_DR_CHEAT = false;
	public const bool DEVELOPEMENT = false;
	public const bool LEVEL_EDITOR = false;
	public const bool VIDEO_RECORD = false;

	public const bool SKIP_TUTORIAL = false;
	public const bool SKIP_NARRATIVE = false;
	public const bool SKIP_INTRO = false;

	public const bool REPLAY_FASTFORWARD = true;
	public const bool ENABLE_MAP_LEVEL_LOCK_SYSTEM = true;
	public const bool UNLOCK_WEAPONS_SEQUENTIALLY = false;
	public const bool LANGUAGE_SWITCH = false;
	public const bool DOUBLE_TAP = false;

	public const float TAP_TIME = 0.3f;

	public const long DAILY_REWARDS_TIME = 86400;

	public const float AMMO_MULTIPLAYER = 1.5f;
	public const long AMMO_BUY_TIMEOUT = 3600;

	// Campaign tutorial stages, one per tutorial level ("L1" to "L3").
	public const int CT_COMPLETED_STAGEI = 1;
	public const int CT_COMPLETED_STAGEII = 2;
	/// <summary>
	/// GameManager.StartUserSession opens LevelMapScene while CurrentCampaignLevel is at most this
	/// value and the base builder stage is not StageII; otherwise it opens the base editor.
	/// </summary>
	public const int CT_COMPLETED_STAGEIII = 3;
	public const int CT_COMPLETED_STAGEIV = 4;

	// Copies of each room size charged at the base price.
	public const int ONE_ONE_ROOMS_COUNT = 1;
	public const int ONE_TWO_ROOMS_COUNT = 1;
	public const int ONE_THREE_ROOMS_COUNT = 1;
	public const int TWO_TWO_ROOMS_COUNT = 1;
	public const int TWO_THREE_ROOMS_COUNT = 1;
	public const int THREE_THREE_ROOMS_COUNT = 1;

	public const string LOCALIZATION_REFINED_FILES_PATH = "DataFiles/Localization";

	/// <summary>
	/// Locale codes; Spanish alone carries a region suffix.
	/// </summary>
	public const string ENGLISH = "en";
	public const string FRENCH = "fr";
	public const string ITALIAN = "it";
	public const string GERMAN = "de";
	public const string SPANISH = "es-es";
	public const string PORTUGUES = "pt";
	public const string RUSSIAN = "ru";
	public const string TURKISH = "tr";
	public const string CHINESE = "zh";
	public const string KOREAN = "ko";
	public const string JAPANESE = "ja";
}
