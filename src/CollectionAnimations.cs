/*
 * Plays the fly-to-player animation for collected rewards. UpdateAnimationObjects anchors this
 * object at a viewport point, fills one slot per reward with an icon and amount, and starts a
 * coroutine. After one second the coroutine disables the parent Animator and sends each active
 * slot, 0.2 s apart, toward the player's screen position. An Ammo or BluePrint slot goes through
 * the weapon selector instead. The coroutine then turns the player's glow off, refreshes lockables
 * with the stored flag, and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionAnimations : MonoBehaviour
{
	public GameObject Parent;
	public GameObject[] slots;
	public Image[] images;
	public Text[] textComponents;
	/// <summary>
	/// Passed to refreshLockables when the coroutine ends.
	/// </summary>
	bool lockbaleObject;

	void Start()
	{
	}

	public void UpdateAnimationObjects(List<string> rewardNames, List<long> rewards, Vector3 startPosition,  bool lockable = false)
	{
		lockbaleObject = lockable;
		gameObject.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		gameObject.GetComponent<RectTransform>().anchorMax = startPosition;
		gameObject.GetComponent<RectTransform>().anchorMin = startPosition;
		gameObject.transform.localScale = Vector3.one;

		// slots.Length means there is no weapon slot; the loop replaces it with the index of the
		// last Ammo or BluePrint reward.
		int ammoIndex = slots.Length;
		string weaponCode = null;

		// rewardNames, rewards, slots, images and textComponents share one index, so each needs at
		// least rewardNames.Count entries.
		for (int i = 0; i < rewardNames.Count; i++)
		{
			slots[i].SetActive(true);
			// For example, "Ammo-o61" splits into Ammo and o61, which selects the ShoeKnife icon.
			string[] rewardNameBreakup = rewardNames[i].Split('-');
			if (rewardNameBreakup != null && rewardNameBreakup.Length > 0)
			{
				// Intel slots keep whatever text they already had.
				if (rewardNameBreakup[0] != "Intel")
				{
					 textComponents[i].text = " + " + rewards[i];
				}

				if (rewardNameBreakup[0].Equals("Ammo"))
				{
					images[i].sprite =  Resources.Load<Sprite>("Sprites/CollectionAnimationIcons/" + GetWeaponImage(rewardNameBreakup[1]));
					ammoIndex = i;
					weaponCode = rewardNameBreakup[1];
				}

				else if (rewardNameBreakup[0].Equals("BluePrint"))
				{
					// BluePrint always uses the icon named BluePrint, but like Ammo it is sent to
					// the weapon selector.
					images[i].sprite =  Resources.Load<Sprite>("Sprites/CollectionAnimationIcons/" + rewardNameBreakup[0]);
					ammoIndex = i;
					weaponCode = rewardNameBreakup[1];
				}
				else
				{
					// Any other name is used whole as the icon name.
					images[i].sprite =  Resources.Load<Sprite>("Sprites/CollectionAnimationIcons/" + rewardNames[i]);
				}
			}
			else
			{
				images[i].sprite =  Resources.Load<Sprite>("Sprites/CollectionAnimationIcons/" + rewardNames[i]);
			}
		}
		StartCoroutine(StartRewardObjectsAnimation(ammoIndex, weaponCode));
	}

	IEnumerator StartRewardObjectsAnimation(int ammoIndex, string weaponCode)
	{
		yield return new WaitForSeconds(1.0f);
		Parent.GetComponent<Animator>().enabled = false;

		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].activeInHierarchy)
			{
				// The weapon match is cleared once used, so at most one slot takes the weapon
				// path.
				if ( (ammoIndex < slots.Length) && (weaponCode != null) && ammoIndex == i)
				{
					AnimateRewardObject(slots[i], true, weaponCode);
					ammoIndex = slots.Length;
					weaponCode = null;
				}
				else
				{
					AnimateRewardObject(slots[i], false, null);
				}
				// The glow turns on when slot 0 is sent and turns off only after every slot has
				// gone.
				if (i == 0)
				{
					LevelManager.Instance.playerController.EnableSoftGlow(true);
				}
				yield return new WaitForSeconds(0.2f);
			}
		}
		yield return new WaitForSeconds(0.1f);
		LevelManager.Instance.playerController.EnableSoftGlow(false);
		LevelManager.Instance.mainDriver.refreshLockables(lockbaleObject);
		Destroy(gameObject);
	}

	void AnimateRewardObject(GameObject animObject, bool isWeapon, string weaponCode)
	{
		Vector2 origAnchoredPos = animObject.GetComponent<RectTransform>().anchoredPosition;
		// The centre of the player's collider, in viewport coordinates, is the target anchor for
		// non-weapon slots.
		Vector3 playerPosition = LevelManager.Instance.mainDriver.arCamera.WorldToViewportPoint(LevelManager.Instance.playerController.PlayerBoxCollider.bounds.center);
		// Moves the slot under the main canvas; its anchors and position are set again below.
		animObject.transform.SetParent(LevelManager.Instance.mainDriver.canvas.transform, false);

		if (isWeapon)
		{
			StartCoroutine(LevelManager.Instance.mainDriver.weaponSelectionScript.UpdateCollectedAmmoWeapon(weaponCode));
			animObject.GetComponent<RectTransform>().anchoredPosition = LevelManager.Instance.mainDriver.weaponSelectionScript.GetSelectedWeaponPositon();
			animObject.GetComponent<RectTransform>().anchorMax = gameObject.GetComponent<RectTransform>().anchorMax;
			animObject.GetComponent<RectTransform>().anchorMin = gameObject.GetComponent<RectTransform>().anchorMin;
			// Weapon slots fly to the viewport's bottom-right corner (1, 0) instead of to the
			// player.
			playerPosition = new Vector3(1, 0, 0);
			// anchorMax and anchorMin are tweened separately over the same 0.4 s; only the second
			// tween hides the slot and destroys itself when it completes.
			GoTween tween = Go.to( animObject.transform, 0.4f, new GoTweenConfig().anchorMax(playerPosition) );
			tween.autoRemoveOnComplete = true;

			GoTween tween2 = Go.to( animObject.transform, 0.4f, new GoTweenConfig().anchorMin(playerPosition) );
			tween2.setOnCompleteHandler( (c) =>
			{
				animObject.SetActive(false);
				tween2.destroy();
			} );
		}
		else
		{
			animObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			animObject.GetComponent<RectTransform>().anchorMax = gameObject.GetComponent<RectTransform>().anchorMax;
			animObject.GetComponent<RectTransform>().anchorMin = gameObject.GetComponent<RectTransform>().anchorMin;

			GoTween tween = Go.to( animObject.transform, 0.4f, new GoTweenConfig().anchorMax(playerPosition) );
			tween.autoRemoveOnComplete = true;

			GoTween tween2 = Go.to( animObject.transform, 0.4f, new GoTweenConfig().anchorMin(playerPosition) );
			tween2.setOnCompleteHandler( (c) =>
			{
				animObject.SetActive(false);
				tween2.destroy();
			} );
		}
	}

	string GetWeaponImage(string weaponCode)
	{
		// Any code not listed falls back to the Ammo icon.
		string returnString = "Ammo";
		switch (weaponCode)
		{
			case "o88":
			case "o90":
			case "o89":
			returnString = "Ammo";
			break;

			case "o61":
			returnString = "ShoeKnife";
			break;

			case "o91":
			returnString = "Lasso";
			break;

			case "o93":
			returnString = "Poisondart";
			break;

			case "o92":
			returnString = "CufflinkMine";
			break;
		}

		return returnString;
	}
}
