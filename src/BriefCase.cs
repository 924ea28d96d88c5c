/*
 * Drives one briefcase slot: a tap asks to start unlocking, offers to finish early for badges, or
 * collects an opened briefcase, with the player's answers arriving through the alert controller's
 * dismiss event. Collecting rolls intel, badges and blueprints from the level's reward row into
 * rewards and credits blueprints to the armory at once. A timed chain then plays the opening: the
 * slot info hides after 1 second, the briefcase prefab and reward fly-outs appear after 2, and the
 * rewards alert follows 2 seconds later and removes the modal. The parent handler's
 * isClaimAnimationStarted flag blocks taps for the whole chain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


public class BriefCase : MonoBehaviour
{
    /// <summary>
    /// Data for the briefcase in this slot. It is null once the briefcase has been collected, which
    /// makes taps do nothing.
    /// </summary>
    public BriefCaseModal modal;
    public Text timerLabel;
    public Text speedupCost;
    public Text briefCasename;
    public Image badgesIcon;
    public  Image briefCaseImage;
    public Image briefCaseImageDummy;
    public Image tapToUnlock;
    public Text noBoxObject;
    /// <summary>
    /// Rewards from the latest collect, keyed by Intel, Badges and blueprint type names; handed to
    /// the rewards alert.
    /// </summary>
    Dictionary<string, int> rewards = new Dictionary<string, int>();
    /// <summary>
    /// Copies of the rolled intel and badge amounts, used for the fly-out animations.
    /// </summary>
    int rewardIntel;
    int rewardBadges;
    /// <summary>
    /// Briefcase prefab instance spawned after the opening animation and hidden when the rewards
    /// alert appears.
    /// </summary>
    GameObject animatingBriefcase;
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Dismiss handler for the unlock confirmation; it is also called directly in the first
    /// briefcase tutorial step. On OK it stamps the unlock with the server time, marks the modal
    /// unlocked, shows the timer and speed-up cost, and tells the controller to start unlocking. It
    /// unsubscribes itself after every dismissal. Removing a handler that was never added, as on
    /// the tutorial path, has no effect.
    /// </summary>
    void UnlockBriefCase(bool status,bool isBack)
    {


        if (status)
        {

            long openTimestamp = ServerTimer.Instance.ServerTimeStamp;
            modal.openTimeStamp = openTimestamp;
            modal.isUnlocked = 1;

            timerLabel.gameObject.SetActive(true);
            speedupCost.gameObject.SetActive(true);
            badgesIcon.gameObject.SetActive(true);

            GameManager.Instance.briefCaseController.startUnlocking();

            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
            {
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
            }



        }


        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= UnlockBriefCase;
    }

    /// <summary>
    /// Tap entry point. It ignores taps during a claim animation, during any tutorial step other
    /// than the two briefcase ones, before the PvP tutorial is done, and on an empty slot.
    /// </summary>
    public void breifCaseTapped()
    {
      if(transform.parent.GetComponent<BriefCaseUIHandler>().isClaimAnimationStarted)
        {
            return;
        }
        
        BaseBuilderTutorialController tutorialController = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && tutorialController.isTutorialShowing && !tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock1") && !tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2"))
        {
            return;
        }


        if (MainCanvas.MainCanvasInstance.campaignLevelsManager != null && !MainCanvas.MainCanvasInstance.campaignLevelsManager.IsPvpTutorialCompleted())
        {
            return;
        }

        Debug.Log("briefcase tapped");
        if (modal == null)
        {
            return;

        }
        // Only one briefcase may unlock at a time, but any briefcase already unlocked (isUnlocked
        // 1, whether open or not) bypasses that check.
        bool status = GameManager.Instance.briefCaseController.canUnlockNewBriefCase();
        if (modal.isUnlocked == 1 && modal.isOpen == 0)
            status = true;
        if (modal.isUnlocked == 1 && modal.isOpen == 1)
            status = true;


        if (!status)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("BriefCase", "Finish the current unlock before unlocking new briefcase", "OK", "OK", AlertType.NormalOkAlert);
            return;

        }


        // Locked briefcase: in the first tutorial step it unlocks at once without an alert;
        // otherwise it asks for confirmation and waits for UnlockBriefCase.
        if (modal.isUnlocked == 0)
        {

            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock1"))
            {
                UnlockBriefCase(true, false);
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
            }

            else
            {

                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("BriefCase", " Do You want to unlock?", "CANCEL", "OK", AlertType.NormalOkCancelAlert);
                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += UnlockBriefCase;


            }



            return;

        }
        // Unlocked but not yet open: offer to open now for modal.speedUpBadges, with the answer
        // handled in ButtonsTapped. Open: collect and start the opening animation, with the next
        // stage 2 seconds later.
        if (modal.isOpen == 0)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("BriefCase", " Do You want to collect now for " + modal.speedUpBadges + " Badges", "CANCEL", "OK", AlertType.NormalOkCancelAlert);
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += ButtonsTapped;


        }
        else
        {

            CollectAction();
            AnimateBriefCase();
            Invoke("ProceedAfterBriefCaseOpenAnimations", 2f);
        }


    }

    /// <summary>
    /// Rolls the rewards for this briefcase into rewards, rewardIntel and rewardBadges, and records
    /// quest progress. The reward row is the player level minus one, falling back to row 0 when out
    /// of range: level 3 uses row 2, and level 0 uses row 0.
    /// </summary>
    public void CollectAction()
    {
        GameManager.Instance.questManager.UpdateQuest(QuesTypes.OpenBriefCase, 1);
        GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectBriefCase, 1);

        rewards = new Dictionary<string, int>();
        BriefCaseRewardModal rewardModal = null;


        int levelNumber = GameManager.Instance.gameSessionHandler.FetchLevel();
        int index = levelNumber - 1;

        if (index < 0 || index >= modal.rewardsModal.Count())
        {
            index = 0;

        }
        rewardModal = modal.rewardsModal[index];


        // Second tutorial step: fixed rewards of 100 intel and 2 badges plus the tutorial
        // blueprint grant, skipping the random rolls.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2"))
        {
            rewards.Add("Intel", 100);
            rewards.Add("Badges", 2);
            rewardBadges = 2;
            rewardIntel = 100;
            AddBluePrintRewards(rewardModal);
            return;


        }
        // Ranges are text of the form min-max. Unity's integer Random.Range excludes the upper
        // bound, so 10-20 yields 10 to 19, and a range like 5-5 yields 5.
        string intelRange = rewardModal.intelRange;
        string badgesRange = rewardModal.badgesRange;


        string[] intelRanges = intelRange.Split('-');
        int intelFromRange = int.Parse(intelRanges[0]);
        int intelToRange = int.Parse(intelRanges[1]);
        int intel = Random.Range(intelFromRange, intelToRange);

        string[] badgesRanges = badgesRange.Split('-');
        int badgesFromRange = int.Parse(badgesRanges[0]);
        int badgesToRange = int.Parse(badgesRanges[1]);
        int badges = Random.Range(badgesFromRange, badgesToRange);

        rewards.Add("Intel", intel);
        rewards.Add("Badges", badges);

        rewardBadges = badges;
        rewardIntel = intel;

        AddBluePrintRewards(rewardModal);

    }

    /// <summary>
    /// Grants blueprints and mirrors them into rewards. bluePrintsRange is read as a single count
    /// of draws. bluePrints holds entries separated by semicolons, each a label and a min-max
    /// amount separated by a comma. Each draw picks an entry at random, rolls its amount and adds
    /// it to the armory right away, while per-type totals accumulate for display.
    /// </summary>
    void AddBluePrintRewards(BriefCaseRewardModal rewardModal)
    {
        string bluePrintrages = rewardModal.bluePrintsRange;
        string bluePrints = rewardModal.bluePrints;

        string[] bluePrintStrings = bluePrints.Split(';');

        int blueprintsToGenerate = int.Parse(bluePrintrages);

        Dictionary<string, int> bluePrintsRewards = new Dictionary<string, int>();
        bluePrintsRewards = new Dictionary<string, int>();


        // Second tutorial step: always grants exactly 5 pistol blueprints.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2"))
        {

            if (!bluePrintsRewards.ContainsKey(BluePrintModel.BluePrintType.pistol.ToString()))
            {

                bluePrintsRewards.Add(BluePrintModel.BluePrintType.pistol.ToString(), 5);
                rewards.Add(BluePrintModel.BluePrintType.pistol.ToString(), 5);
            }
            else
            {

                bluePrintsRewards[BluePrintModel.BluePrintType.pistol.ToString()] = 5;
                rewards[BluePrintModel.BluePrintType.pistol.ToString()] = 5;



            }
            GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(BluePrintModel.BluePrintType.pistol, 5, "Briefcase");



            return;


        }

        while (blueprintsToGenerate > 0)
        {
            blueprintsToGenerate--;

            int random = Random.Range(0, bluePrintStrings.Length);

            string bluePrint = bluePrintStrings[random];

            string[] bluePrintValues = bluePrint.Split(',');

            string colour = bluePrintValues[0];
            string range = bluePrintValues[1];

            string[] colourRange = range.Split('-');
            int colourMinRange = int.Parse(colourRange[0]);
            int colourMaxRange = int.Parse(colourRange[1]);

            int bluePrintsForColour = Random.Range(colourMinRange, colourMaxRange);


            // The type comes from GetBluePrintModalForStr, which picks from the player's armories;
            // the entry's label does not set the type.
            BluePrintModel.BluePrintType type = GetBluePrintModalForStr(colour);

            // Repeated types are summed. Draws of 3 and 4 for one type show 7 in rewards, while
            // the armory receives 3 and then 4.
            if (!bluePrintsRewards.ContainsKey(type.ToString()))
            {

                bluePrintsRewards.Add(type.ToString(), bluePrintsForColour);
                rewards.Add(type.ToString(), bluePrintsForColour);
            }
            else
            {
                int val = bluePrintsRewards[type.ToString()];
                val = val + bluePrintsForColour;
                bluePrintsRewards[type.ToString()] = val;

                rewards[type.ToString()] = val;



            }
            GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(type, bluePrintsForColour, "Briefcase");



        }
    }

    /// <summary>
    /// Picks one random armory the player owns, looks up its definition by objectCode and returns
    /// its blueprint type. A pistol or knife pick, or an empty armory list, falls back to pistol.
    /// There is a single attempt with no retry.
    /// </summary>
    BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
    {
        
        List<ArmoryModel> allarmories = GameManager.Instance.gameSessionHandler.gameSession.armoryData.allArmories;
        int count = allarmories.Count;
        if (count > 0)
        {
            int i = Random.Range(0,count);
            ArmoryModel model = allarmories[i];
            ArmoryModel armoryModel = GameManager.Instance.skDataHolder.GetArmory(model.objectCode);
            if (armoryModel.bluePrintType != BluePrintModel.BluePrintType.pistol && armoryModel.bluePrintType != BluePrintModel.BluePrintType.knife)
            {

                return armoryModel.bluePrintType;
            }

            
        }
        return BluePrintModel.BluePrintType.pistol;
    }

    /// <summary>
    /// Maps exact, case-sensitive names to blueprint types; any other string gives None.
    /// </summary>
    BluePrintModel.BluePrintType getBluePrintTypeForString(string type)
    {
        BluePrintModel.BluePrintType bluePrintType = BluePrintModel.BluePrintType.None;
        if (type == "Orange")
        {

            bluePrintType = BluePrintModel.BluePrintType.Orange;
        }
        else if (type == "Blue")
        {

            bluePrintType = BluePrintModel.BluePrintType.Blue;
        }
        else if (type == "Red")
        {

            bluePrintType = BluePrintModel.BluePrintType.Red;
        }
        else if (type == "Yellow")
        {

            bluePrintType = BluePrintModel.BluePrintType.Yellow;
        }
        else if (type == "AR")
        {
            bluePrintType = BluePrintModel.BluePrintType.AR;
        }

        else if (type == "knife")
        {
            bluePrintType = BluePrintModel.BluePrintType.knife;
        }


        else if (type == "pistol")
        {
            bluePrintType = BluePrintModel.BluePrintType.pistol;
        }

        else if (type == "shoeKnife")
        {
            bluePrintType = BluePrintModel.BluePrintType.shoeKnife;
        }
        else if (type == "umbrellaGun")
        {
            bluePrintType = BluePrintModel.BluePrintType.umbrellaGun;
        }
        else if (type == "automaticGun")
        {
            bluePrintType = BluePrintModel.BluePrintType.automaticGun;
        }
        else if (type == "sleepDart")
        {
            bluePrintType = BluePrintModel.BluePrintType.sleepDart;
        }
        else if (type == "cufflinkMine")
        {
            bluePrintType = BluePrintModel.BluePrintType.cufflinkMine;
        }
        else if (type == "grenade")
        {
            bluePrintType = BluePrintModel.BluePrintType.grenade;
        }

        return bluePrintType;
    }


    /// <summary>
    /// Dismiss handler for the speed-up alert. On OK it spends modal.speedUpBadges and runs the
    /// same collect and animation sequence as tapping an open briefcase. With too few badges it
    /// shows an alert instead.
    /// </summary>
    void ButtonsTapped(bool status, bool isBack)
    {  
        if (transform.parent.GetComponent<BriefCaseUIHandler>().isClaimAnimationStarted)
        {
            return;
        }


        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= ButtonsTapped;
        if (status)
        {
            Debug.Log("OK");

            // In the second tutorial step, a player short of badges is first credited the exact
            // speed-up cost. This uses the same third UpdateScore argument as the deduction below,
            // so the purchase always goes through.
            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null&& MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2")&& GameManager.Instance.gameSessionHandler.badges < modal.speedUpBadges)
            {
                GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, modal.speedUpBadges);

            }

            if (GameManager.Instance.gameSessionHandler.badges >= modal.speedUpBadges)
            {
               
                GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, -modal.speedUpBadges);
                CollectAction();
                AnimateBriefCase();
                Invoke("ProceedAfterBriefCaseOpenAnimations", 2f);
            }
            else
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("BriefCase", "You do not have enough badges.", "OK", "OK", AlertType.NormalOkAlert);

            }



        }
        else
        {

            Debug.Log("CANCEL");
        }



    }

    /// <summary>
    /// Locks further taps, darkens the background and plays the opening on a clone of the slot
    /// image, so the original can be hidden 1 second later. Slot index 1 uses Anim2 and index 2
    /// uses Anim3. Index 0, a higher index, or a modal not in the list uses Anim1.
    /// </summary>
    void AnimateBriefCase()
    {
        transform.parent.GetComponent<BriefCaseUIHandler>().isClaimAnimationStarted = true;
        transform.parent.GetComponent<BriefCaseUIHandler>().darkerBg.gameObject.SetActive(true);
        List<BriefCaseModal> slots = GameManager.Instance.briefCaseController.briefCaseSlots;



        int index = slots.IndexOf(modal);
        string animationString = "Anim1";
        if (index >= 0)
        {
            if (index == 1)
            {
                animationString = "Anim2";

            }
            else if (index == 2)
            {
                animationString = "Anim3";

            }
        }
        
        // SetParent with worldPositionStays false keeps the clone's copied local position and size
        // inside the same parent as the original.
        briefCaseImageDummy = Instantiate(briefCaseImage) as Image;
        briefCaseImageDummy.transform.SetParent(briefCaseImage.transform.parent, false);
        briefCaseImageDummy.GetComponent<Animator>().SetBool(animationString, true);
        Invoke("hideBriefCaseSlotInfo", 1f);
    }

    /// <summary>
    /// Switches the slot to its empty look while the clone animates.
    /// </summary>
    void hideBriefCaseSlotInfo()
    {
        briefCaseImage.gameObject.SetActive(false);
        timerLabel.gameObject.SetActive(false);
        speedupCost.gameObject.SetActive(false);
        badgesIcon.gameObject.SetActive(false);

        noBoxObject.gameObject.SetActive(true);


    }

    /// <summary>
    /// Removes the briefcase from the controller and empties this slot; it must run after anything
    /// that still reads modal.
    /// </summary>
    void ClearBriefCaseData()
    {
        GameManager.Instance.briefCaseController.removeBriefCase(modal);
        modal = null;

        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
        {
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
        }

    }



    /// <summary>
    /// Maps a type to its prefab name. The numbering does not follow the order of the checks
    /// (Silver is 03, Leather is 02). Unmatched types give an empty name.
    /// </summary>
    string GetBriefCaseNameForType(BriefCaseModal.BriefCaseType type)
    {
        string name = string.Empty;
        if (type == BriefCaseModal.BriefCaseType.Wooden)
        {
            name = "BriefCase01";

        }
        else if (type == BriefCaseModal.BriefCaseType.Silver)
        {
            name = "BriefCase03";

        }
        else if (type == BriefCaseModal.BriefCaseType.Leather)
        {
            name = "BriefCase02";

        }
        else if (type == BriefCaseModal.BriefCaseType.Gold)
        {
            name = "BriefCase04";

        }
        else if (type == BriefCaseModal.BriefCaseType.Epic)
        {
            name = "BriefCase05";

        }

        return name;


    }

    /// <summary>
    /// Second stage, 2 seconds after collection starts. It replaces the clone with this type's
    /// briefcase prefab at the clone's position and launches intel and badge fly-outs from there,
    /// each call carrying one amount and zero for the other.
    /// </summary>
    void ProceedAfterBriefCaseOpenAnimations()
    {
        List<BriefCaseModal> slots = GameManager.Instance.briefCaseController.briefCaseSlots;
        int index = slots.IndexOf(modal);
        briefCaseImageDummy.gameObject.SetActive(false);
        
        
        string path = "Prefabs/Ingame_Prefabs/UI/Briefcases/"+GetBriefCaseNameForType(modal.type);
       animatingBriefcase = Instantiate(Resources.Load(path)) as GameObject;
        animatingBriefcase.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
       
        animatingBriefcase.transform.position = briefCaseImageDummy.transform.position;

        MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel", rewardIntel, 0, animatingBriefcase.transform.position);
        MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Badge", 0, rewardBadges, animatingBriefcase.transform.position);
        // Final stage, 2 seconds later.
        Invoke("showBriefCaseRewardsAlert", 2f);
    }

    /// <summary>
    /// Shows the rewards alert with the briefcase type as an int and the rewards dictionary, then
    /// clears the slot and unblocks taps. The alert must be filled before ClearBriefCaseData sets
    /// modal to null.
    /// </summary>
    void showBriefCaseRewardsAlert()
    {
        transform.parent.GetComponent<BriefCaseUIHandler>().darkerBg.gameObject.SetActive(false);
        animatingBriefcase.gameObject.SetActive(false);
        GameObject rewardalert = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/BreifcaseRewardsAlert")) as GameObject;
        rewardalert.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
        rewardalert.GetComponent<BriefCaseRewardAlert>().UpdateUi((int)modal.type, rewards);

        ClearBriefCaseData();
        transform.parent.GetComponent<BriefCaseUIHandler>().isClaimAnimationStarted = false;
    }


}
