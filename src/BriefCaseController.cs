/*
 * Manages up to three briefcase slots stored in the game session's briefCaseList.
 * SetUpBriefCaseList fills the slots from type templates and restores their elapsed time.
 * AddBriefCase and removeBriefCase keep the session list pointing at the same list. While
 * isTimerRunning, Update ticks once per whole second into updateBriefCaseTimers, which advances
 * unlocking cases, marks finished ones open, refreshes the menu, and stops the timer when none is
 * still counting. GetRewardBriefCase steps through a chest cycle to choose and add the next case.
 */
using System.Collections.Generic;
using UnityEngine;

public class BriefCaseController : MonoBehaviour
{
	public BriefCaseController()
	{
	}

	private void Start()
	{
		this.isTimerRunning = false;
	}

	/// <summary>
	/// briefCaseSlots becomes the session's list itself, so later adds and removes change the
	/// session data too.
	/// </summary>
	public void SetUpBriefCaseList()
	{
		this.briefCaseSlots = GameManager.Instance.gameSessionHandler.gameSession.briefCaseList;
		for (int i = 0; i < this.briefCaseSlots.Count; i++)
		{
			BriefCaseModal briefCaseModal = this.briefCaseSlots[i];
			BriefCaseModal template = this.GetBriefCaseModalforType((int)briefCaseModal.type);
			briefCaseModal.name = template.name;
			briefCaseModal.unlockTime = template.unlockTime;
			briefCaseModal.speedUpBadges = template.speedUpBadges;
			briefCaseModal.rewardsModal = template.rewardsModal;
			int elapsedSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - briefCaseModal.openTimeStamp);
			// An openTimeStamp of -1, as set by AddBriefCase, marks a case whose unlock has not
			// begun, so its elapsed time counts as 0.
			if (briefCaseModal.openTimeStamp == -1L)
			{
				elapsedSeconds = 0;
			}
			briefCaseModal.currentTime = elapsedSeconds;
			// Strictly greater here, while updateBriefCaseTimers opens a case at equality.
			if (elapsedSeconds > briefCaseModal.unlockTime)
			{
				briefCaseModal.isOpen = 1;
			}
		}
	}

	public void startUnlocking()
	{
		if (!this.isTimerRunning)
		{
			this.isTimerRunning = true;
		}
	}

	/// <summary>
	/// Restarts the timer when any slot exists; with no slots it only refreshes the menu, if one is
	/// present.
	/// </summary>
	public void refreshBreifCaseList()
	{
		if (this.briefCaseSlots.Count > 0)
		{
			if (!this.isTimerRunning)
			{
				this.isTimerRunning = true;
			}
		}
		else if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
		}
		BriefCaseModal woodenBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
		BriefCaseModal woodenCopy = new BriefCaseModal();
		BriefCaseModal template = woodenBriefCase;
		woodenCopy.type = template.type;
		woodenCopy.name = template.name;
		woodenCopy.unlockTime = template.unlockTime;
		woodenCopy.speedUpBadges = template.speedUpBadges;
		woodenCopy.currentTime = template.currentTime;
		woodenCopy.isOpen = template.isOpen;
		woodenCopy.starRating = template.starRating;
		woodenCopy.rewardsModal = template.rewardsModal;
	}

	/// <summary>
	/// At three slots the case is silently dropped; GetRewardBriefCase still returns its type.
	/// Otherwise the case is added with its unlock not started.
	/// </summary>
	public void AddBriefCase(BriefCaseModal briefCase)
	{
		if (this.briefCaseSlots.Count >= 3)
		{
			return;
		}
		this.briefCaseSlots.Add(briefCase);
		briefCase.openTimeStamp = -1L;
		briefCase.isUnlocked = 0;
		briefCase.currentTime = 0;
		GameManager.Instance.gameSessionHandler.gameSession.briefCaseList = this.briefCaseSlots;
	}

	public void removeBriefCase(BriefCaseModal briefCase)
	{
		this.briefCaseSlots.Remove(briefCase);
		GameManager.Instance.gameSessionHandler.gameSession.briefCaseList = this.briefCaseSlots;
	}

	/// <summary>
	/// secondPulse moves to the next whole second of Time.time, so timers update at most once per
	/// second. Example: at 12.3 the next tick is at 13.
	/// </summary>
	private void Update()
	{
		if (Time.time >= this.secondPulse)
		{
			this.secondPulse = Mathf.FloorToInt(Time.time) + 1f;
			if (this.isTimerRunning)
			{
				this.updateBriefCaseTimers();
			}
		}
	}

	private void updateBriefCaseTimers()
	{
		if (this.briefCaseSlots.Count == 0)
		{
			return;
		}
		bool isAnyCaseCounting = false;
		for (int i = 0; i < this.briefCaseSlots.Count; i++)
		{
			BriefCaseModal briefCaseModal = this.briefCaseSlots[i];
			// Only cases that are unlocking and not yet open are updated. currentTime is
			// recomputed from server time rather than added up, so missed ticks cause no drift.
			if (briefCaseModal != null && briefCaseModal.isOpen == 0 && briefCaseModal.isUnlocked == 1)
			{
				briefCaseModal.currentTime = (int)(ServerTimer.Instance.ServerTimeStamp - briefCaseModal.openTimeStamp);
				if (briefCaseModal.currentTime >= briefCaseModal.unlockTime)
				{
					briefCaseModal.isOpen = 1;
					if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
					{
						MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
					}
				}
				else
				{
					isAnyCaseCounting = true;
				}
			}
		}
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
		}
		// With no case left counting the timer stops until startUnlocking or refreshBreifCaseList
		// starts it again.
		if (!isAnyCaseCounting)
		{
			this.isTimerRunning = false;
		}
	}

	/// <summary>
	/// Returns null for any type outside 1–5.
	/// </summary>
	public BriefCaseModal GetBriefCaseModalforType(int type)
	{
		BriefCaseModal result = null;
		switch (type)
		{
		case 1:
			result = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
			break;
		case 2:
			result = GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
			break;
		case 3:
			result = GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
			break;
		case 4:
			result = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
			break;
		case 5:
			result = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
			break;
		}
		return result;
	}

	public BriefCaseModal GetRewardBriefCase()
	{
		// The index is incremented before it is read, so the first reward uses entry 1. Past 240
		// it wraps to 0 and is stored back. Example: 240 becomes 241, then 0.
		GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex++;
		int cycleIndex = GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex;
		if (cycleIndex > 240)
		{
			cycleIndex = 0;
			GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex = 0;
		}
		int briefCaseType = int.Parse(GameManager.Instance.skDataHolder.masterValues.chestCycleArray[cycleIndex]);
		BriefCaseModal rewardBriefCase;
		// Any cycle value outside 1–5 falls back to the wooden case.
		switch (briefCaseType)
		{
		case 1:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
			break;
		case 2:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
			break;
		case 3:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
			break;
		case 4:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
			break;
		case 5:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
			break;
		default:
			rewardBriefCase = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
			break;
		}
		// Each slot gets its own copy, so its timing fields do not change the shared template,
		// while the template itself is returned.
		BriefCaseModal slotCopy = new BriefCaseModal();
		BriefCaseModal template = rewardBriefCase;
		slotCopy.type = template.type;
		slotCopy.name = template.name;
		slotCopy.unlockTime = template.unlockTime;
		slotCopy.speedUpBadges = template.speedUpBadges;
		slotCopy.currentTime = 0;
		slotCopy.isOpen = 0;
		slotCopy.isUnlocked = 0;
		slotCopy.starRating = template.starRating;
		slotCopy.rewardsModal = template.rewardsModal;
		this.AddBriefCase(slotCopy);
		return rewardBriefCase;
	}

	/// <summary>
	/// Returns false while any case is unlocking but not yet open, so only one unlock runs at a
	/// time.
	/// </summary>
	public bool canUnlockNewBriefCase()
	{
		for (int i = 0; i < this.briefCaseSlots.Count; i++)
		{
			BriefCaseModal briefCaseModal = this.briefCaseSlots[i];
			if (briefCaseModal.isUnlocked == 1 && briefCaseModal.isOpen == 0)
			{
				return false;
			}
		}
		return true;
	}

	public List<BriefCaseModal> briefCaseSlots;

	private bool isTimerRunning;

	/// <summary>
	/// Starts at 1, so the first timer tick comes at Time.time 1.
	/// </summary>
	private float secondPulse = 1f;
}
