/*
 * Builds a rotating wheel of weapon icons from the session's selected armories and lets the player
 * turn it by dragging or by tapping an icon. Start fills the slot objects with icons, repeating
 * the weapon list until every slot holds one, then selects the icon in slot 2 as the default. A
 * drag or tap calls UpdateSelectedWeaponSlot, which turns the wheel one step through a chain of
 * tweens and then selects whichever icon crosses a probe line at the centre object's collider. The
 * rotationFinished flag blocks new turns from the start of a turn until half a second after it
 * settles.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 
using UnityEngine.EventSystems; 
using System; 
public class CircularWeaponScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Base tween time in seconds; the main turn takes three times this, and the settle steps take
	/// a half, a quarter and a sixth of it.
	/// </summary>
	public float duration = 0.1f; 
	/// <summary>
	/// Parent objects for the icons; when more than one weapon is owned, an icon's position in
	/// weaponsList equals the index of the slot it was placed under.
	/// </summary>
	public List<GameObject> slots; 
	private List<GameObject> weaponsList; 
	public GameObject CircularView; 
	public GameObject centerObject; 
	private Vector2 prevTouchPosition; 
	public float scrollSensitivity; 
	/// <summary>
	/// Reused by every step of the tween chain to hold that step's target.
	/// </summary>
	private Quaternion _targetRotation = Quaternion.identity; 
	/// <summary>
	/// Degrees per step, multiplied by scrollSensitivity to get the turn applied for one drag or
	/// tap.
	/// </summary>
	public float angle; 
	public float angleOffset; 
	/// <summary>
	/// Cleared when a turn starts and set again by RotationFinished 0.5 s after the last tween;
	/// drags and taps are ignored while it is false.
	/// </summary>
	private bool rotationFinished = true; 
	public Vector2 minBounds; 
	public Vector2 maxBounds; 
	public Transform hMinBoundary;
	public Transform hMaxBoundary;
	public Transform vMinBoundary;
	public Transform vMaxBoundary;
	public Transform CenterBoundary;
	/// <summary>
	/// Position in weaponsList of the icon selected last, which OnClickedWeapon compares against to
	/// pick the turn direction.
	/// </summary>
	private int selectedIndex; 
	Rect centerRect; 
	void Start()
	{
		centerRect = centerObject.GetComponent<RectTransform>().rect; 
		List<ArmoryModel> playerWeapons = GameManager.Instance.gameSessionHandler.selectedArmories; 
		if (playerWeapons != null && playerWeapons.Count > 0)
		{
			// The matching entry is removed from the same list object as selectedArmories, so the
			// session's list loses it too, not just this local view.
			ArmoryModel hiddenWeapon = GameManager.Instance.gameSessionHandler.selectedArmories.Find(item => item.objectCode == "o94"); 
			if(hiddenWeapon != null)
			{
				playerWeapons.Remove(hiddenWeapon); 
			}
			weaponsList = new List<GameObject>(); 
			// Several weapons fill slots 0..n-1 first, and the loop below keeps appending copies
			// from the start of the list until every slot is filled; e.g. 3 weapons and 8 slots
			// give the order 0,1,2,0,1,2,0,1.
			if (playerWeapons.Count > 1)
			{
				for (int index = 0; index < playerWeapons.Count; index++)
				{
					CreateWeaponOnScrollView(playerWeapons[index].objectCode, index); 
				}
				int repeateCheck = 0; 
				while (weaponsList.Count < slots.Count)
				{
					int lastIndex = weaponsList.Count; 
					for (int repeatIndex = 0; repeatIndex < playerWeapons.Count && weaponsList.Count < slots.Count; repeatIndex++)
					{
						CreateWeaponOnScrollView(playerWeapons[repeatIndex].objectCode, lastIndex + repeatIndex); 
					}
					repeateCheck++; 
				}
			}
			else if (playerWeapons.Count == 1)
			{
				// A single weapon is put in slot 2 and given to the player directly, since
				// SelectDefaultWeapon only acts on lists of two or more.
				CreateWeaponOnScrollView(playerWeapons[0].objectCode, 2); 
				LevelManager.Instance.playerController.UpdateSelectedWeapon(playerWeapons[0].objectCode); 
			}
		}
		SelectDefaultWeapon(); 

	}

	private void CreateWeaponOnScrollView(string objectCode, int index)
	{
		GameObject weapon = new GameObject(); 
		weapon.AddComponent<Image>(); 
		weapon.AddComponent<WeaponItem>(); 
		weapon.AddComponent<Button>(); 
		// The lambda captures this icon, so a tap reports which copy was pressed even when one
		// weapon appears in several slots.
		weapon.GetComponent<Button>().onClick.AddListener(()=>OnClickedWeapon(weapon)); 
		Sprite weaponSprite = Resources.Load<Sprite>("Sprites/icons/WeaponSelectionIcons/" + objectCode + "_UI_1"); 
		weapon.GetComponent<Image>().sprite = weaponSprite; 
		weapon.GetComponent<Image>().color = new Color(219 / 255f, 235 / 255f, 131 / 255f); 
		// Parenting with worldPositionStays false keeps the new object's default local values, so
		// it sits at the slot's origin.
		weapon.transform.SetParent(slots[index].transform, false);
		weapon.name = objectCode;  
		weapon.GetComponent<WeaponItem>().UpdateParameters(objectCode); 
		// SetNativeSize runs before the half scale, so icons appear at half their sprite's pixel
		// size.
		weapon.GetComponent<Image>().SetNativeSize(); 
		weapon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f); 
		weaponsList.Add(weapon); 
	}
	private void OnDisable()
	{

	}
	void Update()
	{
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Only records the start point while no turn is running; OnDrag overwrites it on every
		// event anyway.
		if (this.rotationFinished)
		{
			prevTouchPosition = eventData.position;
		}

	}
	public void OnEndDrag(PointerEventData eventData)
	{

	}
	public void UpdateSelectedWeaponSlot(Vector2 direction)
	{
		// Any turn dismisses the tutorial when it is showing the SelectWeapon step.
		if (LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("SelectWeapon"))
		{
			LevelManager.Instance.tutorialController.DismissTutorialView();
		}

		float MagDirection = direction.magnitude;
		rotationFinished = false;
		float currentAngle = 0; 
		float jerkAngle = 0; 
		float midAngle1 = 0;
		float midAngle2 = 0; 
		// A nonzero vertical component decides the direction, and the horizontal one is used only
		// when y is exactly 0. Positive y, or positive x, turns by minus angle*scrollSensitivity;
		// e.g. z 90, angle 45 and sensitivity 1 give a target of 45, an overshoot of 48 and a mid
		// point of 46.
		if (Mathf.Abs(direction.y) > 0)
		{
			if (direction.y > 0)
			{
				Vector3 currentRotation = CircularView.transform.localEulerAngles;
				currentAngle = Math.Abs(currentRotation.z) - (angle * scrollSensitivity);
                // After the main turn the wheel overshoots by 3 degrees, then settles through +1
                // and back onto the step target.
                jerkAngle = currentAngle + 3;
				midAngle1 = currentAngle + 1;
				midAngle2 = currentAngle + 2;
			}
			else
			{
				Vector3 currentRotation = CircularView.transform.localEulerAngles;
				currentAngle = Math.Abs(currentRotation.z) + (angle * scrollSensitivity);
				// The other direction mirrors this, overshooting below the target by 3 degrees and
				// then 1.
				jerkAngle = currentAngle - 3;
				midAngle1 = currentAngle - 1;
				midAngle2 = currentAngle - 2;
			}

		}
		else
		{
			if (direction.x > 0)
			{
				Vector3 currentRotation = CircularView.transform.localEulerAngles;
				currentAngle = Math.Abs(currentRotation.z) - (angle * scrollSensitivity);
                jerkAngle = currentAngle + 3;
                midAngle1 = currentAngle + 1;
				midAngle2 = currentAngle + 2;
			}
			else
			{
				Vector3 currentRotation = CircularView.transform.localEulerAngles;
				currentAngle = Math.Abs(currentRotation.z) + (angle * scrollSensitivity);
                jerkAngle = currentAngle - 3;
                midAngle1 = currentAngle - 1;
				midAngle2 = currentAngle - 2;
			}
		}


		_targetRotation = Quaternion.Euler(new Vector3(CircularView.transform.localEulerAngles.x, CircularView.transform.localEulerAngles.y, currentAngle));
		// Each later step starts from inside the previous tween's completion handler, which then
		// destroys that finished tween; the last step returns to currentAngle.
		GoTween tween = Go.to(CircularView.transform, 3 * duration, new GoTweenConfig().localRotation(_targetRotation, false));
		tween.easeType = GoEaseType.BounceInOut; 
        tween.setOnCompleteHandler((e) =>
        {
			_targetRotation = Quaternion.Euler(new Vector3(CircularView.transform.localEulerAngles.x, CircularView.transform.localEulerAngles.y,jerkAngle));
			GoTween tween1 = Go.to(CircularView.transform, duration / 2, new GoTweenConfig().localRotation(_targetRotation, false));
			tween1.easeType = GoEaseType.BounceInOut; 
            tween1.setOnCompleteHandler((v) =>
            {
				_targetRotation = Quaternion.Euler(new Vector3(CircularView.transform.localEulerAngles.x, CircularView.transform.localEulerAngles.y, midAngle1));
				GoTween tween2 = Go.to(CircularView.transform, duration / 4, new GoTweenConfig().localRotation(_targetRotation, false));
				tween2.easeType = GoEaseType.BounceInOut; 
                tween2.setOnCompleteHandler((h) =>
                {
                    _targetRotation = Quaternion.Euler(new Vector3(CircularView.transform.localEulerAngles.x, CircularView.transform.localEulerAngles.y, currentAngle));
                    GoTween tween3 = Go.to(CircularView.transform, duration / 6, new GoTweenConfig().localRotation(_targetRotation, false));
					tween3.easeType = GoEaseType.BounceInOut; 
                    tween3.setOnCompleteHandler((k) =>
                    {
                        // The probe is a two-unit horizontal line centred on the lower-left corner
                        // of the centre object's collider, tested only against the Weapon layer;
                        // the first icon it crosses is selected.
                        Vector3 leftOffset = centerObject.GetComponent<BoxCollider2D>().bounds.min + Vector3.left;
                        Vector3 rightOffset = centerObject.GetComponent<BoxCollider2D>().bounds.min + Vector3.right;
                        RaycastHit2D hit2D = Physics2D.Linecast(leftOffset, rightOffset, 1 << LayerMask.NameToLayer("Weapon"));
                        if (hit2D == true && hit2D.collider != null && hit2D.collider.gameObject.GetComponentInChildren<WeaponItem>() != null)
                        {
                            hit2D.collider.gameObject.GetComponentInChildren<WeaponItem>().OnClickedButtonAction();
							selectedIndex = GetWeaponIndex(hit2D.collider.gameObject.GetComponentInChildren<WeaponItem>().gameObject); 
                        }
                        // Input is unlocked half a second after the settle, and this still runs
                        // when the probe hits nothing.
                        Invoke("RotationFinished", 0.5f);
                        tween3.destroy();
                    });
					tween2.destroy(); 
                });
				tween1.destroy(); 
            });
			tween.destroy(); 
        });

	}

	/// <summary>
	/// Finds the icon by reference, so copies of one weapon keep their own positions; it returns 0
	/// when the list holds fewer than two items or when the object is not found.
	/// </summary>
	private int GetWeaponIndex(GameObject weaponObject)
	{
		int index = 0; 
		if (weaponsList.Count < 2)// if fewer than two weapons in scroll list 
		{
			return index; 
		}
		for (int j = 0; j < weaponsList.Count; j++)
		{
			if (weaponsList[j] == weaponObject)
			{
				index = j; 
				break; 
			}
		}
		return index; 
	}

	private void RotationFinished()
	{
		rotationFinished = true;
	}

	public void OnDrag(PointerEventData data)
	{
        if (weaponsList != null && weaponsList.Count == 1 || weaponsList == null) // if owns only one weapon
        {
			return; 
        }
		// Direction is the movement since the previous drag event, recorded even while a turn
		// runs, so a move of more than 2.5 pixels starts at most one step at a time.
		Vector2 direction = data.position - prevTouchPosition;
		prevTouchPosition = data.position;
		if (direction.magnitude > 2.5f)
		{
			if (rotationFinished)
			{
				UpdateSelectedWeaponSlot(direction);
			}
		}
	}

	public void OnClickedWeapon(GameObject weaponObject)
	{
		Debug.Log(weaponObject.name); 
		int weaponIndex = GetWeaponIndex(weaponObject);
		// Only the sign of this difference matters, passed as the y component: e.g. selected 2 and
		// tapped 4 give -2, which turns one step in the adding direction whatever the distance.
		float directionIndex = selectedIndex - weaponIndex;  
		if (directionIndex != 0 && rotationFinished)
		{
			UpdateSelectedWeaponSlot(new Vector2(1, directionIndex));

		}
		Debug.Log(directionIndex); 
	}

    public void SelectDefaultWeapon()
    {
        if (weaponsList != null && weaponsList.Count > 1)
        {
          // Uses the icon created for slot 2, which relies on padding having filled at least three
          // entries.
          weaponsList[2].GetComponent<WeaponItem>().OnClickedButtonAction();
          selectedIndex = GetWeaponIndex(weaponsList[2]); 
        }
    }
}
