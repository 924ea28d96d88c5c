/*
 * Plays a looping search animation while a PvP match is being found. Starting a PvP search shows
 * this object, sets the shared pvpSearchAnimRunning flag and plays the intro. Completion callbacks
 * then run a coroutine that moves the animated element between random target positions and
 * flickers direction indicators on the way. A "Mission" or "Abort" level load clears the flag and
 * sets sceneLoaded, so the next finished movement cycle or idle pass plays the outro, whose
 * completion hides the object again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PvPSearchAnimation : MonoBehaviour
{
	void Start ()
	{
		// Deactivating does not stop the rest of Start, so the subscriptions below still register
		// and can reactivate the object later.
		this.gameObject.SetActive(false);
		if(GameManager.Instance != null){
			GameManager.Instance.sceneSwitcher.OnLevelLoaded += OnPvPSearchEnd;
			GameManager.Instance.pvpController.OnPvPSearchStart += OnPvPSearchStart;
		}
	}

	void OnEnable(){
		// Clears the progress bar each time the object is shown.
		searchProgress.fillAmount = 0;
	}
	
	public void OnDestroy(){
		if(GameManager.Instance != null){
			GameManager.Instance.sceneSwitcher.OnLevelLoaded -= OnPvPSearchEnd;
			if(GameManager.Instance.pvpController != null){
				GameManager.Instance.pvpController.OnPvPSearchStart -= OnPvPSearchStart;
			}
		}
		
	}
	
	public void OnPvPSearchStart(){
		if(GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP) {
			return;
		}
		GameManager.Instance.pvpController.pvpSearchAnimRunning = true;
		if(GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder"){
			MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		}
		// Cleared so a load finished during an earlier search cannot end this one at once.
		sceneLoaded = false;
		this.gameObject.SetActive(true);
		anim.Play("PVP_In_anim");
	}

	public void OnPvPSearchEnd(string sceneName){
		
		if(GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP) {
			return;
		}
		if(sceneName == "Mission" || sceneName == "Abort"){
			GameManager.Instance.pvpController.pvpSearchAnimRunning = false;
			sceneLoaded = true;
		}
	}
	
	public void OnPvPSearchStartAnimCompleted(){
		StartCoroutine("StartSearch");
	}

	public void OnPvPSearchEndAnimCompleted(){
		this.gameObject.SetActive(false);
		anim.gameObject.transform.localScale = new Vector3(1f,1f,1f);
	}

	public void OnPvPSearchIdleAnimCompleted(){
		if(sceneLoaded){
			anim.Play("PVP_Out_anim");
		}
	}
	
	IEnumerator StartSearch(){
		yield return new WaitForEndOfFrame();
		// The first move of each cycle starts a 3-second fill bar, and later moves flicker and
		// wait 1 second first.
		if(searchCount > 0){
			anim.Play("Flickering");
			yield return new WaitForSeconds(1f);
		} else {
			StartCoroutine("StartFillBar",3);	
		}
		Vector2 _targetPosition = GetRandomPosition();
		HandleNavigationAnimation(_targetPosition,anim.GetComponent<RectTransform>().anchoredPosition);
		// Tween time is distance divided by 1300, so a move of 650 anchored units takes 0.5
		// seconds.
		duration = Vector2.Distance(_targetPosition, anim.GetComponent<RectTransform>().anchoredPosition);

		GoTween tween = Go.to (anim.transform, duration/1300f, new GoTweenConfig()
		                       .anchoredPosition(_targetPosition));
		
			tween.setOnCompleteHandler( e => {
				// Each cycle makes three moves (searchCount 0, 1, 2), then resets the count and
				// calls MovementFinished after 1 second, which plays the outro or starts another
				// cycle.
				if(searchCount < 2){
					++searchCount;
					StartCoroutine("StartSearch");
				} else {
					searchCount = 0;
					Invoke("MovementFinished",1);
				}
			});
	}

	/// <summary>
	/// Draws without replacement from a pool refilled from targetPositions when empty, so every
	/// target is used once before any repeats; the int Random.Range excludes its upper bound.
	/// </summary>
	Vector2 GetRandomPosition(){
		if(_dummyPositions.Count == 0) {
			foreach(Vector2 pos in targetPositions){
				_dummyPositions.Add(pos);
			}
		}
		int randomIndex = Random.Range(0,_dummyPositions.Count);
		Vector2 position = _dummyPositions[randomIndex];
		_dummyPositions.RemoveAt(randomIndex);
		return position;
	}

	void HandleNavigationAnimation(Vector2 targetPos,Vector2 currentPos){
		// A positive x change flickers the right arrow and resets the left, and zero or negative
		// does the reverse; y is handled the same way below.
		if((targetPos.x - currentPos.x) > 0){
			Nav_right.Play("PVP_Nav_Flicker");
			Nav_left.Rebind();
		} else {
			Nav_right.Rebind();
			Nav_left.Play("PVP_Nav_Flicker");
		}

		if((targetPos.y - currentPos.y) > 0){
			Nav_up.Play("PVP_Nav_Flicker");
			Nav_down.Rebind();
		} else {
			Nav_down.Play("PVP_Nav_Flicker");
			Nav_up.Rebind();
		}
	}

	public void MovementFinished(){
		if(sceneLoaded){
			anim.Play("PVP_Out_anim");
		} else {
			StartCoroutine("StartSearch");
		}
	}
	
	IEnumerator StartFillBar(int value){
		float timer = 0;
		while(timer < value){
			timer += Time.deltaTime;
			// Fill rises linearly with elapsed time, for example 1.5 seconds into a value of 3
			// gives 0.5.
			searchProgress.fillAmount = timer/value;
			yield return new WaitForEndOfFrame();
		}
	}
		
	public Animator anim;
	public List<Vector2> targetPositions;
	public GameObject map;
	public Image searchProgress;
	public Animator Nav_up;
	public Animator Nav_down;
	public Animator Nav_right;
	public Animator Nav_left;
	private List<Vector2> _dummyPositions = new List<Vector2>();
	private bool sceneLoaded;
	private int searchCount;
	private float duration = 0.4f;
}
