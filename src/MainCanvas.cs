/*
 * Holds the scene canvas's references behind a static instance set in Awake, and plays the collect
 * effect. ShowIntelAnimationOnMainCanvas credits intel and badges to the session straight away.
 * Its coroutine then spawns eight icons at a world position, one after another, and flies each to
 * the HUD's intel or badge icon, lighting that icon's glow and animator as they land and switching
 * both off at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's main UI canvas; its references are set on the scene object.
/// </summary>
public class MainCanvas : MonoBehaviour
{
	public static MainCanvas MainCanvasInstance;

	public BaseBuilderUIHandler baseBuilderUiHandler;
	public GameObject hudView;
	public CampaignLevelsManager campaignLevelsManager;
	public GameObject subscriptionButton;
	public GameObject blockingPanel;
	public GameObject Anim_GunObj;
	public GameObject Anim_UmbrellaObj;
	public GameObject Anim_ShoeKnifeObj;
	public bool canTapButton = true;

	void Awake()
	{
		// Each Awake overwrites the static, so MainCanvasInstance points to whichever canvas woke
		// last.
		MainCanvasInstance = this;
	}

	/// <summary>
	/// Credits the collected intel and badges, then flies intel or badge icons from worldPos to the
	/// matching HUD icon.
	/// </summary>
	public void ShowIntelAnimationOnMainCanvas(string type, long intel, long badges, Vector3 worldPos)
	{
		// The score is credited before any icon moves. Stopping the coroutine, for example by
		// destroying the canvas, therefore leaves the totals correct.
		GameManager.Instance.gameSessionHandler.UpdateScore(0, intel, (int)badges, 0);
		StartCoroutine(StartIntelAnimation(type, worldPos));
	}

	IEnumerator StartIntelAnimation(string type, Vector3 worldPos)
	{
		HudView hud = hudView.GetComponent<HudView>();
		// Only a type equal to the Intel enum name flies to the intel icon; any other type flies
		// to the badge icon.
		bool isIntel = (type == StoreModel.StoreType.Intel.ToString());
		Sprite animSprite = Resources.Load<Sprite>("Sprites/UIIcons/" + type);
		Vector3 pos = isIntel ? hud.intelIcon.transform.position : hud.badgeIcon.transform.position;
		Animator animator = (isIntel ? hud.intelAnim : hud.badgeAnim).GetComponent<Animator>();
		GameObject animGlow = isIntel ? hud.intelGlow : hud.badgeGlow;
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_collect_intel", false, false, 1f);
		// Icons spawn 0.2 s apart, and each waits its own 0.2 s before a 0.4 s flight. The first
		// lands at 0.6 s and the eighth, spawned at 1.4 s, lands at 2.0 s.
		for (int i = 0; i < 8; i++)
		{
			GameObject intelObj = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
			intelObj.transform.Find("Frame/Icon").GetComponent<Image>().sprite = animSprite;
			intelObj.transform.SetParent(transform, false);
			intelObj.transform.position = worldPos;
			yield return new WaitForSeconds(0.2f);
			// A random offset of up to 10 units sideways and 10 below the icon keeps the icons
			// from landing on one spot.
			Vector3 targetPos = pos + new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 0f), 0);
			var tween = Go.to(intelObj.transform, 0.4f, new GoTweenConfig().position(targetPos));
			tween.setOnCompleteHandler((e) => {
				if (animator != null)
					animator.enabled = true;
				if (animGlow != null)
					animGlow.SetActive(true);
				Destroy(intelObj);
			});
		}
		// The loop ends at 1.6 s and the last flight lands at 2.0 s, so this wait lets it land
		// before the glow and animator go off at 2.1 s.
		yield return new WaitForSeconds(0.5f);
		if (animGlow != null)
			animGlow.SetActive(false);
		if (animator != null)
			animator.enabled = false;
	}
}
