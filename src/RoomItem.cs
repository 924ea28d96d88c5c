/*
 * Shows a room store entry, picking the room's unlock info that matches the current session level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RoomItem : StoreItem
{
	private void Start()
	{
	}

	public void Init(SKBaseModal data)
	{
		InitBase(data);
		setUI();
	}

	protected void setUI()
	{
		SKRoomModal Room = (SKRoomModal)skModel;
		int levelId = GameManager.Instance.gameSessionHandler.FetchLevel();
		// Level is taken as 1-based, so level 3 reads unlockInfo[2].
		UnlockInfoModal info = Room.unlockInfo[levelId - 1];
		SetBasicUiWithUnlockInfo(info);
	}
}
