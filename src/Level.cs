/*
 * Drives one node on a level-selection map. On Start it finds the current episode and this node's
 * level in the game session, then picks a visual state: locked, completed with stars, current, or
 * in the middle of an unlock sequence. The choice compares the number parsed from levelCode with
 * the session's CurrentCampaignLevel, GameManager.recentCompletedLevel and the isRecentlyunlocked
 * flags on level models. Unlock sequences are chained with delayed Invoke calls and Animator
 * states. Nodes hand the sequence from one to the next through the static OnNextLevelUnlocked
 * event, and camera zoom requests go out as static events for other listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    // camera zoom in event occur
    public static event System.Action<Vector2> OnCameraZoomIn;

    // camera zoom out event occur
    public static event System.Action OnCameraZoomOut;

    // all chapter completed event occur
    public static event System.Action<int> OnChapterCompleted;

    // locked level ref in inspector
    public GameObject lockedLevel;

    // unlock level ref in inspector
    public GameObject currentLevel;

    // flicker lines ref in inspector
    public GameObject flickerLines;

    // glow ring ref in inspector
    public GameObject glowRing;

    //canvas transform ref in inspector
    public Transform canvasTransform;

    // star panel ref in inspector
    public GameObject starPanel;

    // unlock icon ref in inspector
    public GameObject unlockIcon;

    // current icon ref in inspector
    public GameObject currentIcon;

    // disaply alert on left side ref in inspector
    public bool displayAlertOnLeft;

    // reference to stars game object in the prefab inspector
    public Image[] stars;

    // episode code
    public string episodeCode;

    // level code
    public string levelCode;

    // reference to button to get the button reference in inspector
    public Button button;

    // reference to level number text in the inspector
    public Text levelNoText;

    // flight ref in inspector
    public GameObject flight;

    // tutorial arrow reference
    public GameObject tutorialArrow;

    // level no in integer
    private int levelNo;

    // level model instance
    private LevelModel levelModel;

    // episode model instance
    private EpisodeModel episodeModel;

	// animation already started or not
	// calling the lock animation on double click                   
	bool isAnimationStarted = false;

    // line glow component
    public GameObject lineGlow;

    /// <summary>
    /// Start is called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // With the lock system on, a level whose code has no model in the episode stays locked.
        // The else branch shows the node as unlocked whatever the session holds.
        if (GameManager.Instance.gameSessionHandler != null && GameConstants.ENABLE_MAP_LEVEL_LOCK_SYSTEM)
        {
            List<EpisodeModel> episodeData = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
            // Find returns null when no episode matches the current episode code; the node then
            // keeps whatever state its prefab starts in.
            episodeModel = episodeData.Find(delegate (EpisodeModel e) { return e.objectCode == GameManager.Instance.gameSessionHandler.currentEpisode; });

            if (episodeModel != null) {
                // The presence of a model in AllLevels is what makes a level unlocked here; a
                // missing model means locked.
                levelModel = episodeModel.AllLevels.Find(delegate (LevelModel e) { return e.objectCode == levelCode; });

                if (levelModel == null)
                {
                    //level locked
                    lockedLevel.SetActive(true);
                    currentLevel.SetActive(false);
                    starPanel.SetActive(false);
                    unlockIcon.SetActive(false);
                    button.interactable = false;
                }
                else
                {
                    // levelCode must look like "L<number>": "L7" gives 7. TrimStart strips every
                    // leading 'L', and int.Parse throws on anything that is not a plain integer.
                    levelNo = int.Parse(levelCode.TrimStart('L'));

                    //for showing zero in level number
                    if (levelNo < 10)
                    {
                        // Pads single digits to two characters, so 7 shows as "07" while 12 shows
                        // as "12".
                        levelNoText.text = "0" + levelNo.ToString();
                    }
                    else
                    {
                        levelNoText.text = levelNo.ToString();
                    }

                    // SetLevelInfo reads both levelNo and levelModel, so both must be set before
                    // this call.
                    SetLevelInfo();
                }
            }
        }
        else
        {
            List<EpisodeModel> episodeData = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
            episodeModel = episodeData.Find(delegate (EpisodeModel e) { return e.objectCode == GameManager.Instance.gameSessionHandler.currentEpisode; });
            
            // levelNo is parsed before SetLevelInfo in this branch, so SetLevelInfo sees the real
            // level number when it runs here.
            levelNo = int.Parse(levelCode.TrimStart('L'));

            if (episodeModel != null)
            {
                levelModel = episodeModel.AllLevels.Find(delegate (LevelModel e) { return e.objectCode == levelCode; });

                // Any state SetLevelInfo sets is mostly overwritten by the lines below, which
                // force the unlocked look. Animations it scheduled with Invoke still run.
                if (levelModel != null)
                {
                    SetLevelInfo();
                }
            }

            //for showing zero in level number
            if (levelNo < 10)
            {
                levelNoText.text = "0" + levelNo.ToString();
            }
            else
            {
                levelNoText.text = levelNo.ToString();
            }

            //level unlocked
            lockedLevel.SetActive(false);
            currentLevel.SetActive(true);

            // Stars appear only below the campaign level. With CurrentCampaignLevel 5, levels 1 to
            // 4 show the star panel and levels 5 and up hide it.
            if (levelNo < GameManager.Instance.gameSessionHandler.CurrentCampaignLevel)
            {
                starPanel.SetActive(true);
            }
            else
            {
                starPanel.SetActive(false);
            }

            unlockIcon.SetActive(true);
            currentIcon.SetActive(false);
            levelNoText.color = Color.black;
            if (lineGlow != null)
            {
                // A fill amount of 1 draws the connecting line image fully.
                lineGlow.GetComponent<Image>().fillAmount = 1;
            }

            button.interactable = true;
        }
    }

    /// <summary>
    /// Picks this node's state by comparing levelNo with the campaign level (the frontier) and with
    /// the most recently completed level. Only the node just behind the frontier can start an
    /// unlock chain.
    /// </summary>
    private void SetLevelInfo()
    {
        // CurrentCampaignLevel 5 gives "L5", the model whose isRecentlyunlocked tells whether the
        // frontier node has already played its unlock.
        string campaignCode = "L" + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel;
        var campaignLevelModel = episodeModel.AllLevels.Find(delegate (LevelModel e) { return e.objectCode == campaignCode; });

        // A recentCompletedLevel of 0 means no completion is pending. With campaign level 5, level
        // 4 then looks at L5: if L5 was already unlocked, level 4 shows as a normal completed
        // level; otherwise level 4 replays the unlock sequence toward L5.
        if (GameManager.Instance.recentCompletedLevel == 0)
        {
            if (levelNo == GameManager.Instance.gameSessionHandler.CurrentCampaignLevel)
            {
                SetCampaignLevel();
            }
            else if (levelNo == GameManager.Instance.gameSessionHandler.CurrentCampaignLevel - 1)
            {
                if (campaignLevelModel.isRecentlyunlocked)
                {
                    SetNoramalLevel();
                }
                else
                {
                    NextLevelUnlock();
                }
            }
            else
            {
                SetNoramalLevel();
            }
        }
        else
        {
            // A completion is pending here, so the node matching recentCompletedLevel gets the
            // completion animation.
            if (levelNo == GameManager.Instance.gameSessionHandler.CurrentCampaignLevel)
            {
                SetCampaignLevel();
            }
            else if (levelNo == GameManager.Instance.recentCompletedLevel)
            {
                //play level completed animation and unlock next level
                var nextCode = "L" + (levelNo + 1);
                // When the next level has no model or is already unlocked, only the star animation
                // plays after 1.5 s. Otherwise the full chain in NextLevelUnlock runs.
                var nextLevelModel = episodeModel.AllLevels.Find(delegate (LevelModel e) { return e.objectCode == nextCode; });
                if (nextLevelModel == null || nextLevelModel.isRecentlyunlocked)
                {
                    lockedLevel.SetActive(false);
                    currentLevel.SetActive(true);
                    currentIcon.SetActive(false);
                    levelNoText.color = Color.black;
                    starPanel.SetActive(true);
                    unlockIcon.SetActive(true);
                    Invoke("LevelCompleted", 1.5f);
                    if (lineGlow != null)
                    {
                        lineGlow.GetComponent<Image>().fillAmount = 1;
                    }
                    button.interactable = true;
                }
                else
                {
                    NextLevelUnlock();
                }

            }
            else
            {
                SetNoramalLevel();
            }
        }
    }

    /// <summary>
    /// Shows a finished level with its earned stars, taken from levelModel.stars.
    /// </summary>
    private void SetNoramalLevel()
    {
        lockedLevel.SetActive(false);
        currentLevel.SetActive(true);
        unlockIcon.SetActive(true);
        currentIcon.SetActive(false);
        levelNoText.color = Color.black;
        if (lineGlow != null)
        {
            lineGlow.GetComponent<Image>().fillAmount = 1;
        }
        starPanel.SetActive(true);
        EnableStars(levelModel.stars);
        button.interactable = true;
    }

    /// <summary>
    /// The frontier node shows the current-level look only once its unlock has played
    /// (isRecentlyunlocked). Until then it stays locked and waits for the previous node to unlock
    /// it through NextLevel.
    /// </summary>
    private void SetCampaignLevel()
    {
        if (levelModel.isRecentlyunlocked)
        {
            lockedLevel.SetActive(false);
            currentLevel.SetActive(true);
            unlockIcon.SetActive(false);
            currentIcon.SetActive(true);
            levelNoText.color = Color.white;
            starPanel.SetActive(false);
            button.interactable = true;
            Invoke("CurrentLevelAnimation", 1.0f);
        }
        else
        {
            lockedLevel.SetActive(true);
            currentLevel.SetActive(false);
            starPanel.SetActive(false);

            // Matches 1, 9, 17 and so on, the first level of each group of eight. NextLevel skips
            // the flight for these, so their unlock animation is started here instead.
            if (levelNo % 8 == 1)
            {
                Invoke("PlayUnlockAnimAfterZoomIn", 1f);
            }
        }
    }

    /// <summary>
    /// Runs the completion chain: star animation at 1.5 s, then either the chapter finale at 3.5 s
    /// or the hand-off to the next node at 2 s.
    /// </summary>
    private void NextLevelUnlock()
    {
        lockedLevel.SetActive(false);
        currentLevel.SetActive(true);
        currentIcon.SetActive(true);
        levelNoText.color = Color.white;
        starPanel.SetActive(false);
        unlockIcon.SetActive(false);
        button.interactable = true;
        Invoke("LevelCompleted", 1.5f);

        // Levels 8, 16, 24 and so on close a chapter. They open the next chapter instead of
        // raising OnNextLevelUnlocked.
        if (levelNo % 8 == 0)
        {
            Invoke("ChapterCompleted", 3.5f);
        }
        else
        {
            Invoke("UnlockNextLevel", 2);
        }
    }

    private void DisableBlockerPanel()
    {
        MainCanvas.MainCanvasInstance.blockingPanel.SetActive(false);
    }

    //Play current level glowing animation
    private void CurrentLevelAnimation()
    {
        isAnimationStarted = false;
        GetComponent<Animator>().Play("CurrentLevel");
    }

    /// <summary>
    /// Enables the stars.
    /// </summary>
    /// <param name="starCount">Star count.</param>
    private void EnableStars(int starCount)
    {
        starPanel.SetActive(true);

        for (int count = 0; count < starCount; count++)
        {
            if(levelModel.completedLevelType == DifficultyType.Hard) {
                stars[count].sprite = Resources.Load<Sprite>("Sprites/UIIcons/HardStar");
            } else {
                stars[count].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            }

            // Resizes each image to its new sprite, since the two sprites may differ in size.
            stars[count].SetNativeSize();
        }
    }

    /// <summary>
    /// Raises CurrentCampaignLevel to the highest level number found among the first episode's
    /// level codes and never lowers it. For example, codes L1, L2, L3 with campaign level 2 set it
    /// to 3. Codes that are empty after trimming are skipped.
    /// </summary>
    public void GetLockedLevelNumber() {
        List<EpisodeModel> episodeData = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
        if (episodeData.Count >= 1){
            List<LevelModel> levelData = episodeData[0].AllLevels;
            for (int levelCount = 0; levelCount < levelData.Count; levelCount++){
					string str = levelData[levelCount].objectCode;
					str = str.TrimStart('L');
					if (str != string.Empty) {
						int levelNo = int.Parse(str);
                        if(levelNo > GameManager.Instance.gameSessionHandler.CurrentCampaignLevel) {
							GameManager.Instance.gameSessionHandler.CurrentCampaignLevel = levelNo;
                        }
					}
            }
        }
    }

    /// <summary>
    /// Maps the star count to sprites and an Animator state. A count of 0 falls into the last
    /// branch and shows one filled star, like a count of 1. The stars array needs at least three
    /// entries.
    /// </summary>
    public void LevelCompleted()
    {
        starPanel.SetActive(true);

        if (levelModel.stars == 3)
        {
            stars[0].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            stars[1].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            stars[2].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            GetComponent<Animator>().Play("3Star_anim");
        }
        else if (levelModel.stars == 2)
        {
            stars[0].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            stars[1].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            stars[2].sprite = Resources.Load<Sprite>("Sprites/UIIcons/UnselectStar");
            GetComponent<Animator>().Play("2Star_anim");
        }
        else if (levelModel.stars <= 1)
        {
            stars[0].sprite = Resources.Load<Sprite>("Sprites/UIIcons/Star");
            stars[1].sprite = Resources.Load<Sprite>("Sprites/UIIcons/UnselectStar");
            stars[2].sprite = Resources.Load<Sprite>("Sprites/UIIcons/UnselectStar");
            GetComponent<Animator>().Play("1Star_anim");
        }
    }

    private void ChapterCompleted() {
        currentIcon.SetActive(false);
        unlockIcon.SetActive(true);
        levelNoText.color = Color.black;

        GameObject mainMenu = GameObject.Find("MainMenu_New");
		// Integer division picks the chapter: level 16 gives 2, which is used as an index into the
		// chapter menu items.
		int chapterNumber = levelNo / 8;
		mainMenu.GetComponent<ChapterMenuHandler>().MenuButtonClicked(mainMenu.GetComponent<ChapterMenuHandler>().menuItems[chapterNumber]);
		mainMenu.GetComponent<ChapterMenuHandler>().menuItems[chapterNumber].GetComponent<Animator>().Play("ChapterUnlock");

        // chapter completed event
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        // Every analytics value is turned into a string by concatenating it with string.Empty.
        eventParameters.Add("chapterNumber", string.Empty + chapterNumber);
        eventParameters.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        eventParameters.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        eventParameters.Add("honorpoints", string.Empty + GameManager.Instance.gameSessionHandler.gameSession.honorPoints);
        eventParameters.Add("badgeCount", string.Empty + GameManager.Instance.gameSessionHandler.gameSession.badges);

        AnalyticsManager.FireAnalyticsEvent("chapter_unlocked", eventParameters);
    }

    /// <summary>
    /// Next level event occur
    /// </summary>
    public static event System.Action<string, Vector3, GameObject> OnNextLevelUnlocked;

    /// <summary>
    /// Unlocks the next level.
    /// </summary>
    private void UnlockNextLevel()
    {
        unlockIcon.SetActive(true);
        levelNoText.color = Color.black;

        if (OnNextLevelUnlocked != null)
        {
            OnNextLevelUnlocked("L" + (levelNo + 1), gameObject.transform.position, lineGlow);
        }
    }

    /// <summary>
    /// handle the glow action for the next level
    /// </summary>
    /// <param name="levelName">initiated level</param>
    /// <param name="previousPos">initiated level position</param>
    /// <param name="line">line glow image object</param>
    private void NextLevel(string levelName, Vector3 previousPos, GameObject line)
    {
        // Every enabled node subscribes to the static event, so only the node whose code matches
        // the announced one reacts.
        if (levelName.Equals(levelCode))
        {
            if (levelNo % 8 != 1) {
                if (flight != null)
                {
                    flight.transform.position = previousPos;
                    flight.SetActive(true);
                    // Rotates the flight so it points from the previous node toward this one.
                    Vector2 direction = (Vector2)(transform.position - previousPos).normalized;
                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    flight.transform.eulerAngles = new Vector3(0, 0, angle);
                    // The duration scales with distance and the current frame time. A distance of
                    // 300 at a deltaTime of 0.016 gives 300 × 0.016 × 0.1 = 0.48 s. The duration
                    // field must be set before GlowLineFill starts, because the coroutine reads
                    // it.
                    duration = Vector3.Magnitude(previousPos - transform.position) * Time.deltaTime;
                    duration *= 0.1f;
                    GoTween tween = Go.to(flight.transform, duration, new GoTweenConfig().position(transform.position, false));
                    // animating line filling
                    this.StartCoroutine("GlowLineFill", line);
                    // When the flight arrives, it is hidden and this node plays its unlock
                    // animation.
                    tween.setOnCompleteHandler(delegate (AbstractGoTween abc) {
                        flight.SetActive(false);
                        Invoke("PlayUnlockAnimAfterZoomIn", 0.1f);
                    });
                }
            }

            // The camera zoom is scheduled whether or not a flight runs.
            Invoke("CameraZoomDelay", 0.3f);
        }
    }

    float duration;

    /// <summary>
    /// Fills the line in step with the flight by setting timer / duration on each frame. With a
    /// duration of 0, the loop never runs and the fill is left unchanged.
    /// </summary>
    private IEnumerator GlowLineFill(GameObject line)
    {
        float timer = 0;
        int count = 0;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            line.GetComponent<Image>().fillAmount = timer / (float)duration;
            yield return new WaitForEndOfFrame();
            ++count;
        }
    }

    private void CameraZoomDelay()
    {
        if (OnCameraZoomIn != null)
        {
            OnCameraZoomIn(transform.position);
        }
    }

    private void PlayUnlockAnimAfterZoomIn()
    {
        GetComponent<Animator>().Play("UnlockLevel");
    }

    /// <summary>
    /// just enable the current level after the animation completed.
    /// </summary>
    public void EnableCurrentLevel()
    {
        // Setting isRecentlyunlocked makes later SetCampaignLevel calls show this node as current
        // instead of replaying its unlock.
        levelModel.isRecentlyunlocked = true;
        lockedLevel.SetActive(false);
		currentLevel.SetActive(true);
        starPanel.SetActive(false);
        unlockIcon.SetActive(false);
        currentIcon.SetActive(true);
        levelNoText.color = Color.white;
        button.interactable = true;
    }

    /// <summary>
    /// Adds the default armories in selected.
    /// </summary>
    /// <param name="objectCode">Object code.</param>
    private void addDefaultArmoriesInSelected(string objectCode)
    {
        // Looks up the session's armory first and falls back to skDataHolder when the session has
        // none with this code.
        ArmoryModel tempArmory = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory(objectCode);

        if (tempArmory == null)
        {
            tempArmory = GameManager.Instance.skDataHolder.GetArmory(objectCode);
        }

        GameManager.Instance.gameSessionHandler.selectedArmories.Add(tempArmory);
    }

    private void OnEnable()
    {
        // The subscription is paired with the unsubscribe in OnDisable, so disabled nodes do not
        // answer the static event. OnEnable runs before Start, so on the first enable levelNo is
        // still 0 and levelModel is null, and no animation plays. Later re-enables replay the
        // glow.
        Level.OnNextLevelUnlocked += NextLevel;
        PlayCurrentLevelAnimation();
    }

    private void OnDisable()
    {
        Level.OnNextLevelUnlocked -= NextLevel;

        if (flight != null)
        {
            // kill the flight
            flight.SetActive(false);
        }
    }

    private void PlayCurrentLevelAnimation()
    {
        if (levelNo == GameManager.Instance.gameSessionHandler.CurrentCampaignLevel)
        {
            if (levelModel != null && levelModel.isRecentlyunlocked)
            {
                CurrentLevelAnimation();
            }
        }
    }

    public void LockDisabled()
    {
        // Plays a state on the child currentLevel's Animator, not on this node's own Animator.
        currentLevel.GetComponent<Animator>().Play("EnableCurrentLevel");
    }

    /// <summary>
    /// Animation completed event for unlock animation
    /// </summary>
    public void OnUnlockCompleted()
    {
        // Zooms the camera back out, then starts the current-level glow 0.1 s later.
        if (Level.OnCameraZoomOut != null)
        {
            Level.OnCameraZoomOut();
        }

        Invoke("CurrentLevelAnimation", 0.1f);
    }

    /// <summary>
    /// animation event to call outside
    /// </summary>
    public void ZoomOutAnimation()
    {
        if (OnCameraZoomOut != null)
        {
            OnCameraZoomOut();
        }
    }

    /// <summary>
    /// Star animation completation call
    /// </summary>
    public void StarAnimationCompleted()
    {
    }

	void EnableLvlButtonAction() {
		MainCanvas.MainCanvasInstance.canTapButton = true;
	}

    /// <summary>
    /// On the click of level
    /// </summary>
    public void OnLevelClick()
	{
		// canTapButton lives on the shared MainCanvas, so one tap blocks taps on every node for
		// 1.5 s.
		if (!MainCanvas.MainCanvasInstance.canTapButton) {
			return;
		}

		MainCanvas.MainCanvasInstance.canTapButton = false;
		Invoke ("EnableLvlButtonAction", 1.5f);

		// The shared gate above is closed before this per-node check, so a repeat tap during the
		// animation still restarts nothing but keeps the gate closed.
		if (isAnimationStarted) {
			return;
		}

        if(tutorialArrow != null) {
            tutorialArrow.SetActive(false);
        }

		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources [1], "sfx_button_tap");

		isAnimationStarted = true;

        GetComponent<Animator>().Play("LevelClick");
        if (OnCameraZoomIn != null)
        {
            OnCameraZoomIn(transform.position);
        }

		// The difficulty screen opens at 0.8 s, after the click animation. At 1 s the
		// current-level glow replays if this node is the frontier.
		Invoke ("HandleLevelClick", 0.8f);
		Invoke ("PlayCurrentLevelAnimation", 1f);
	}

	/// <summary>
	/// Handles the level click.
	/// </summary>
	void HandleLevelClick()
    {
		isAnimationStarted = false;
		GameManager.Instance.currentLevelCode = levelCode;
        GameObject levelSelectionScreen = GameManager.Instance.uiManager.CreateScreen("Map/DifficultySelectionScreen", true, string.Empty, true);
        // Parents the screen to this node's great-grandparent, with worldPositionStays false.
        // Zeroing both offsets makes it match that parent's rect when its anchors stretch.
        levelSelectionScreen.transform.SetParent(transform.parent.transform.parent.transform.parent, false);
        levelSelectionScreen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        levelSelectionScreen.GetComponent<RectTransform>().offsetMax = Vector2.zero;

		GameObject alertPanel = levelSelectionScreen.GetComponentInChildren<DifficultyLevelSelectionScreen>().gameObject;

		// Gives the popup this node and its model, so it can call back and read the level's data.
		alertPanel.GetComponent<DifficultyLevelSelectionScreen>().currentLevelRef = this;
		alertPanel.GetComponent<DifficultyLevelSelectionScreen>().levelModel = levelModel;

		Vector2 levelAlertPosition = alertPanel.GetComponent<RectTransform>().anchoredPosition;
		Vector2 currentLevelPos = GetComponent<RectTransform>().anchoredPosition;

		if (displayAlertOnLeft == true) {
			// Offsets the panel by 0.75 of its width. With a width of 400 at node x 100, it lands
			// at -200 on the left or 400 on the right, and the left case also flips the panel's
			// view.
			alertPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(currentLevelPos.x - 0.75f * alertPanel.GetComponent<RectTransform>().rect.width, currentLevelPos.y);
			alertPanel.GetComponent<DifficultyLevelSelectionScreen>().FlipViewToDisplayOnLeftSide();
		} else {
			alertPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(currentLevelPos.x + 0.75f * alertPanel.GetComponent<RectTransform>().rect.width, currentLevelPos.y);
		}
	}
}
