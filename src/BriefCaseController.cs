using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds up to three reward briefcases, tracks their server-time unlock timers, and refreshes the
/// briefcase menu once a second while any timer runs.
/// </summary>
public class BriefCaseController : MonoBehaviour
{
	public BriefCaseController()
	{
	}

	private void Start()
	{
		this.isTimerRunning = false;
	}

	public void SetUpBriefCaseList()
	{
		// This is the session's list itself, so changes here change the saved session state
		// directly.
		this.briefCaseSlots = GameManager.Instance.gameSessionHandler.gameSession.briefCaseList;
		for (int i = 0; i < this.briefCaseSlots.Count; i++)
		{
			BriefCaseModal briefCaseModal = this.briefCaseSlots[i];
			BriefCaseModal briefCaseModalforType = this.GetBriefCaseModalforType((int)briefCaseModal.type);
			briefCaseModal.name = briefCaseModalforType.name;
			briefCaseModal.unlockTime = briefCaseModalforType.unlockTime;
			briefCaseModal.speedUpBadges = briefCaseModalforType.speedUpBadges;
			briefCaseModal.rewardsModal = briefCaseModalforType.rewardsModal;
			long serverTimeStamp = ServerTimer.Instance.ServerTimeStamp;
			int num = (int)(serverTimeStamp - briefCaseModal.openTimeStamp);
			// -1 marks a case whose timer has not started, so it shows zero elapsed time.
			if (briefCaseModal.openTimeStamp == -1L)
			{
				num = 0;
			}
			briefCaseModal.currentTime = num;
			// A strict greater-than here, while the live timer opens at >=, so a case loaded
			// exactly on its unlock second opens one tick later.
			if (num > briefCaseModal.unlockTime)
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
		BriefCaseModal briefCaseModal = new BriefCaseModal();
		BriefCaseModal briefCaseModal2 = woodenBriefCase;
		briefCaseModal.type = briefCaseModal2.type;
		briefCaseModal.name = briefCaseModal2.name;
		briefCaseModal.unlockTime = briefCaseModal2.unlockTime;
		briefCaseModal.speedUpBadges = briefCaseModal2.speedUpBadges;
		briefCaseModal.currentTime = briefCaseModal2.currentTime;
		briefCaseModal.isOpen = briefCaseModal2.isOpen;
		briefCaseModal.starRating = briefCaseModal2.starRating;
		briefCaseModal.rewardsModal = briefCaseModal2.rewardsModal;
	}

	public void AddBriefCase(BriefCaseModal briefCase)
	{
		// At most three slots; extra cases are dropped without notice and GetRewardBriefCase still
		// returns its template.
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

	private void Update()
	{
		if (Time.time >= this.secondPulse)
		{
			// Aligns the next tick to the next whole second, so timers update at most once per
			// second however fast frames run.
			this.secondPulse = (float)Mathf.FloorToInt(Time.time) + 1f;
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
		bool flag = false;
		for (int i = 0; i < this.briefCaseSlots.Count; i++)
		{
			BriefCaseModal briefCaseModal = this.briefCaseSlots[i];
			// Only a case that was started but not yet opened is counted; one waiting case keeps
			// the timer running.
			if (briefCaseModal != null && briefCaseModal.isOpen == 0 && briefCaseModal.isUnlocked == 1)
			{
				long serverTimeStamp = ServerTimer.Instance.ServerTimeStamp;
				int num = (int)(serverTimeStamp - briefCaseModal.openTimeStamp);
				briefCaseModal.currentTime = num;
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
					flag = true;
				}
			}
		}
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();
		}
		// Stops ticking once no started case is still counting down.
		if (!flag)
		{
			this.isTimerRunning = false;
		}
	}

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
		GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex++;
		int num = GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex;
		// The cycle index runs over 0..240 and wraps to 0, so chestCycleArray needs at least 241
		// entries.
		if (num > 240)
		{
			num = 0;
			GameManager.Instance.gameSessionHandler.gameSession.currentChestCycleIndex = 0;
		}
		string value = GameManager.Instance.skDataHolder.masterValues.chestCycleArray[num];
		int num2 = int.Parse(value);
		BriefCaseModal briefCaseModal;
		switch (num2)
		{
		case 1:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
			break;
		case 2:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
			break;
		case 3:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
			break;
		case 4:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
			break;
		case 5:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
			break;
		default:
			briefCaseModal = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
			break;
		}
		// A fresh copy is stored so that per-slot timer state never changes the shared template,
		// but the template itself is what gets returned.
		BriefCaseModal briefCaseModal2 = new BriefCaseModal();
		BriefCaseModal briefCaseModal3 = briefCaseModal;
		briefCaseModal2.type = briefCaseModal3.type;
		briefCaseModal2.name = briefCaseModal3.name;
		briefCaseModal2.unlockTime = briefCaseModal3.unlockTime;
		briefCaseModal2.speedUpBadges = briefCaseModal3.speedUpBadges;
		briefCaseModal2.currentTime = 0;
		briefCaseModal2.isOpen = 0;
		briefCaseModal2.isUnlocked = 0;
		briefCaseModal2.starRating = briefCaseModal3.starRating;
		briefCaseModal2.rewardsModal = briefCaseModal3.rewardsModal;
		this.AddBriefCase(briefCaseModal2);
		return briefCaseModal;
	}

	/// <summary>
	/// Only one case may count down at a time; any started but unopened case blocks a new one.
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

	private float secondPulse = 1f;
}
