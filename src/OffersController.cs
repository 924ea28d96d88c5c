/*
 * Loads the offers listed in the announcements file of the GameInfo data directory into allOffers,
 * then hands over to the session handler to decide which ones to show. The file is parsed with
 * MiniJSON into nested dictionaries and lists, and every offer inside every announcement becomes
 * one OfferModal with its dates, image URLs and reward.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.IO;

public class OffersController : MonoBehaviour {

    public List<OfferModal> allOffers;

	// Use this for initialization
	void Start () {
       
    }

    public void ReadAllOffers()
    {
        Dictionary<string, object> dict = null;

        // With no file, allOffers keeps its previous value, but the delayed check below still
        // runs.
        if (File.Exists(Utility.DataPathWithDirectory("GameInfo") + "/announcements.json"))
        {
            string f = File.ReadAllText(Utility.DataPathWithDirectory("GameInfo") + "/announcements.json");
            dict = Json.Deserialize(f) as Dictionary<string, object>;
        }
           
        if (dict != null)
        {
            List<object> AllAnnouncements = dict["announcements"] as List<object>;

            // Read all offers
            allOffers = new List<OfferModal>();
            foreach (object offObj in AllAnnouncements)
            {
                Dictionary<string, object> offerDict = offObj as Dictionary<string, object>;

                List<object> offers = offerDict["offers"] as List<object>;

                foreach (object offer in offers)
                {
                    Dictionary<string, object> offDict = offer as Dictionary<string, object>;

                    OfferModal obj = new OfferModal();
                    obj.offerCode = offDict["id"] as string;
                    obj.offerName = offDict["offerTitle"] as string;
                    obj.offerType = offDict["alertType"] as string;

                    // offerDescription is first set from fromDate and then replaced by description
                    // a few lines down.
                    obj.offerDescription = offDict["fromDate"] as string;
                    obj.fromDate = offDict["fromDate"] as string;
                    obj.toDate = offDict["toDate"] as string;
                    obj.offerDescription = offDict["description"] as string;
                    string visibleFlag = offDict["displayFlag"] as string;

                    // displayFlag arrives as a string and is parsed as an integer; a non-numeric
                    // value makes int.Parse throw.
                    int vCount = int.Parse(visibleFlag);
                    obj.visibilityCount = vCount;

                    // Only the first URL of each image list is kept: the ipod list gives the
                    // low-detail URL and the ipad list gives the HD one that OfferItem downloads.
                    List<object> ldimage = offDict["ipodImage"] as List<object>;
                    List<object> hdimage = offDict["ipadImage"] as List<object>;
                    if (ldimage.Count > 0)
                    {
                        obj.ldImageUrl = ldimage[0] as string;
                    }
                    if (hdimage.Count > 0)
                    {
                        obj.hdImageUrl = hdimage[0] as string;
                    }

                    Dictionary<string, object> income = offDict["income"] as Dictionary<string, object>;

                    // Reward amounts are strings in the file and are parsed into integers.
                    string points = income["points"] as string;
                    string intel = income["intel"] as string;
                    string badges = income["badges"] as string;

                    obj.reward = new Cost();
                    obj.reward.points = int.Parse(points);
                    obj.reward.intel = int.Parse(intel);
                    obj.reward.badges = int.Parse(badges);
                    allOffers.Add(obj);
                }
            
            }
        }
        // Invoked by method name after three seconds, so renaming CheckandShowOffersOnDelay breaks
        // the call without a compile error.
        Invoke("CheckandShowOffersOnDelay", 3.0f);
    }

    void CheckandShowOffersOnDelay()
    {
        GameManager.Instance.gameSessionHandler.CheckAndShowOffers();
    }


}
