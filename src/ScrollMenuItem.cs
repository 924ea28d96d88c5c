/*
 * Drives one item of a horizontal scrolling menu: its layout size, star total, lock state and
 * detail panel. Each item owns an index. Awake derives an x anchor from it and from the parent
 * layout spacing, and Start shows the star total of the eight levels belonging to that index once
 * the campaign level exceeds index*8. UpdateLayoutElement expands the item whose index equals the
 * given current index and shrinks the rest.
 */
using UnityEngine; 
using System.Collections; 
using UnityEngine.UI;
using System;
public class ScrollMenuItem : MonoBehaviour
{
	public GameObject menuItemPanel; 
	public GameObject flickeringLines; 
	public GameObject glowRing;
	public GameObject greyImage;
	public Image menuIcon;
	public GameObject lockObject; 
	public GameObject starCountText;
	public GameObject maskObject;
	public GameObject stars; 
	public GameObject[] StarPanel; 
	public Color textgreyColor;
	private LayoutElement layOutElement; 
	public int index; 
	public float minPreferredWidth = 164; 
	public float maxPreferredWidth = 184; 
	public float minPreferredHeight = 132; 
	public float maxPreferredHeight = 170; 
	public float anchoredPositionX; 

	private void Awake()
	{
		layOutElement = GetComponent<LayoutElement>();
        // Minus the width of all earlier items at their small size and their spacing, minus half a
        // large item; e.g. index 2 with 164, 184 and spacing 10 gives -328 - 92 - 20 = -440. The
        // parent must have a HorizontalLayoutGroup.
        anchoredPositionX = -(index * minPreferredWidth) - (maxPreferredWidth/2) - (transform.parent.GetComponent<HorizontalLayoutGroup>().spacing * index); 

	}
    private void Start()
	{
        // Outside the base-builder editor, an item counts as open when CurrentCampaignLevel is
        // above index*8; otherwise nothing here changes.
        if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR && GameManager.Instance.gameSessionHandler.CurrentCampaignLevel > index*8)
		{
			starCountText.SetActive(true);
			lockObject.SetActive(false);
			int starCount = 0;
            foreach (LevelModel level in GameManager.Instance.gameSessionHandler.gameSession.episodeData[0].AllLevels)
            {
				string levelCodeNumber = level.objectCode.TrimStart('L');
                // Codes made only of L characters are skipped. Stars are summed for levels
                // index*8+1 through (index+1)*8, e.g. 9 to 16 for index 1, taken from the first
                // episode only.
                if (levelCodeNumber != string.Empty)
                {
					int levelIndex = int.Parse(levelCodeNumber);
                    if(levelIndex > index*8 && levelIndex <= (index+1)*8)
                    {
                        starCount += level.stars;
                    }
                }
            }
            starCountText.GetComponent<Text>().text = starCount + "/24";
        }
	}

	public void UpdateLayoutElement(int currentIndex)
	{
		if (layOutElement != null)
		{
			if (index == currentIndex)
			{
                SetMaxValues();
				if (menuItemPanel != null)
				{
					// The panel toggle waits until end of frame, while the size changes at once.
					StartCoroutine("EnableItemPanel", true);
				}

			}
			else
			{
                SetMinValues();

				if (menuItemPanel != null)
				{
					StartCoroutine("EnableItemPanel", false);
				}

			}
		}
	}

	IEnumerator EnableItemPanel(bool value)
	{
		yield return new WaitForEndOfFrame();
		menuItemPanel.SetActive(value);
        if (value)
        {
            bool isIphoneX = Utility.IsIphoneXResolutionScreen();
            Debug.Log("storeIndex: " + index);
            // On iPhone X resolutions, every item except index 3 shows its panel at 85% scale.
            if (isIphoneX && index != 3)
            {
                Vector3 scale = new Vector3(0.85f, 0.85f, 0.85f);
			    menuItemPanel.transform.localScale = scale;
            }
        }
	}

	public void ItemPanelControl(bool value)
	{
		// Gives the same result as UpdateLayoutElement, but at once and driven by the flag passed
		// in rather than by an index comparison.
		menuItemPanel.SetActive(value);

        if (value)
        {
            SetMaxValues();
        }
        else
        {
            SetMinValues();
		}

        if (value)
        {
            bool isIphoneX = Utility.IsIphoneXResolutionScreen();
            Debug.Log("storeIndex: " + index);
            if (isIphoneX && index != 3)
            {
                Vector3 scale = new Vector3(0.85f, 0.85f, 0.85f);
                menuItemPanel.transform.localScale = scale;
            }
        }
	}

	public void SetMinValues()
	{
		if (layOutElement != null)
		{
			layOutElement.preferredWidth = minPreferredWidth;
			layOutElement.preferredHeight = minPreferredHeight;
			// The star, mask, grey and text changes run only when stars is assigned; without a
			// LayoutElement, neither this method nor SetMaxValues does anything.
			if (stars != null)
			{
                foreach (GameObject star in StarPanel)
                {
                    star.SetActive(false);
                }
				maskObject.SetActive(false);
				GetComponent<Image>().enabled = false;
				greyImage.SetActive(true);
				starCountText.GetComponent<Text>().color = textgreyColor;
			}
            if (glowRing != null)
            {
                glowRing.SetActive(false);
            }
			
		}
	}

    public void SetMaxValues()
	{
		if (layOutElement != null)
		{
            layOutElement.preferredWidth = maxPreferredWidth;
			layOutElement.preferredHeight = maxPreferredHeight;
			if (stars != null)
			{
                foreach (GameObject star in StarPanel)
                {
                    star.SetActive(true);
                }
                starCountText.GetComponent<Text>().color = Color.yellow;
				GetComponent<Image>().enabled = true;
				greyImage.SetActive(false);
				maskObject.SetActive(true);
			}
            if (glowRing != null)
            {
                glowRing.SetActive(true);
            }
		}
    }

	private void OnDisable()
	{
        if (menuItemPanel != null)
        {
			menuItemPanel.SetActive(false);
        }
	}

	private void GenerateTransition()
	{
		GameObject transition = Instantiate(Resources.Load("Prefabs/Effects/transition")) as GameObject;
		transition.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
		// As the last sibling it draws on top of the canvas's other children.
		transition.transform.SetAsLastSibling();
	}

}
