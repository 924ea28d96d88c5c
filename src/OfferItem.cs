/*
 * Shows one reward offer in the UI and lets the player claim or dismiss it. SetUi copies the
 * offer's texts and reward amounts into the labels, keeps the offer for ClaimAction, and starts a
 * download of its HD image when a URL is present. Claiming records the offer code as redeemed,
 * adds the intel and badge rewards to the score and closes the view; dismissing only closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class OfferItem : MonoBehaviour {

    public Text offerName;
    public Text offerDescription;
    public Text offerEndDate;
    public Text intelIncome;
    public Text bagesIncome;
    public string offerType;
    public string offerCode;
    public Image offerImage;
    /// <summary>
    /// Timer coroutine started with the image request and stopped once the request returns; it only
    /// waits and logs.
    /// </summary>
    Coroutine timeOutCoroutine;
    OfferModal rewardOffer;

    // Use this for initialization
    void Start () {
		
	}

    public void SetUi(OfferModal offerItem)
    {
        Debug.Log("modal" + offerItem);
        rewardOffer = offerItem;
        offerName.text = offerItem.offerName;
        offerDescription.text = offerItem.offerDescription;
        offerEndDate.text = offerItem.toDate;

        intelIncome.text = offerItem.reward.intel.ToString();
        bagesIncome.text = offerItem.reward.badges.ToString();

        // URLs of three characters or fewer are ignored, so no download starts.
        if (offerItem.hdImageUrl != null && offerItem.hdImageUrl.Length > 3)
        {
            StartCoroutine(UpdateImageFromServer());
        }
    }

    IEnumerator UpdateImageFromServer()
    {
        string url = rewardOffer.hdImageUrl;

        using (WWW www = new WWW(url))
        {
            timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www));
            yield return www;

            if (www != null)
            {
                if (timeOutCoroutine != null)
                {
                    StopCoroutine(timeOutCoroutine);
                    timeOutCoroutine = null;
                }

                if (www.texture != null)
                {
                    offerImage.gameObject.SetActive(true);
                    // The sprite covers the whole downloaded texture, with its pivot at the
                    // bottom-left corner.
                    offerImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                }
            }
        }
    }

    IEnumerator SetTimeOutForRequest(WWW www)
    {
        yield return new WaitForSeconds(GameConstants.REQUEST_TIMEOUT);
        Debug.Log("GONE WITH :::::");
    }



    public void ClaimAction()
    {

        // Does nothing unless SetUi has stored an offer.
        if(rewardOffer != null)
        {
            // add the offer code to already claimed offers string list
            GameManager.Instance.gameSessionHandler.gameSession.AddOfferRedeemed(rewardOffer.offerCode);
            // update Intel account balance and badges also
            GameManager.Instance.gameSessionHandler.UpdateScore(0, rewardOffer.reward.intel, rewardOffer.reward.badges, 0,true);
            GameManager.Instance.uiManager.BackClick();
        }

    }

    public void dismissAction()
    {
        GameManager.Instance.uiManager.BackClick();
    }

   
}
