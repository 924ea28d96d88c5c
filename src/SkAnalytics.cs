using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using System;
using System.IO;

/// <summary>
/// saves analytics data to xml file and sends to server in frequent intervals.
/// </summary>
public class SKAnalytics
{
    //Instance
    private static SKAnalytics _instance;
    
    //to hold the number of enteries to saved xml to upload.
    private const int maxSavedEventsList = 10;
    private string totalEventsData = string.Empty;
    private string tempEventsData = string.Empty;
    private string analyticsDataPath;
    private string xmlDataPath;
    private string xmlDataPathTemp;
    private string sessionDetailsPath;

    //to save the coroutine.
    private Coroutine timeOutCoroutine;


    //public enum for status of data upload.
    public enum SERVER_REQUEST_RESPONSE
    {
        Success = 0x00000001,
        Failed = 0x00000002
    };

    //constructor.
    public SKAnalytics()
    {
        analyticsDataPath = Utility.DataPathWithDirectory("AnalyticsData");
        xmlDataPath = analyticsDataPath+"/data.xml";
        xmlDataPathTemp = analyticsDataPath+"/dataTemp.xml";
        sessionDetailsPath = analyticsDataPath+"/sessionDetails.plist";
    }

    public static SKAnalytics Instance
    {
        get 
        { 
            if(_instance == null) 
            {
                _instance = new SKAnalytics();
            }
            return _instance; 
        }
    }

    //To log sesssion start.
    public void onSessionStart(int gameLevel)
    {
        bool lastSessionWasStartedProperly = true;
        //check for the existance of session plist if exist player didnt close game properly.
        if (File.Exists(sessionDetailsPath))
        {
            //Call session end
            lastSessionWasStartedProperly = onSessionEnd();
        }
        //Checking for pending events to upload
        else if (File.Exists(xmlDataPath))
             sendEventDetailsToServer();

        //Unixtimestamp of session start
        string startTimeStamp;

        long s = ServerTimer.Instance.TimeStamp;
        startTimeStamp = s.ToString();
        Hashtable sessionDetails = new Hashtable();
        sessionDetails["sessionTimeStamp"] = startTimeStamp;


        sessionDetails = null;

        //To Save country information at the time of session start
        string countryName = "India";
        string advertisingId=string.Empty;
        CultureInfo ci  = CultureInfo.CurrentCulture;
        RegionInfo ri = RegionInfo.CurrentRegion;
        countryName = ri.DisplayName;
        ci = null;
        ri = null;

#if UNITY_ANDROID
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass jc2 = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
        AndroidJavaObject info = jc2.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
        advertisingId = info.Call<string>("getId").ToString();
#endif
        string udid = GameManager.Instance.skApiHandler.Username;
        string appVersion = GameManager.Instance.currentGameVersion;
        string version = SystemInfo.operatingSystem.ToString();
        string deviceType = SystemInfo.deviceType.ToString();

        //do for only android devices at this moment...
#if UNITY_ANDROID
        {
            string timeStamp = startTimeStamp;
            string sessionEventString = "<url><![CDATA[sessions/start?deviceOs="
                + version
                + "&appVersion="
                + appVersion
                + "&deviceType=" + deviceType + "&udid=" + GameManager.Instance.skApiHandler.Username
                + "&ts=" + timeStamp
                + "&lat=&idfa=" + WWW.EscapeURL(advertisingId)
                + "&longi=&countryName=" + countryName
                + "&segment=&level=" + gameLevel.ToString()
                + "&jailBroken=0&deviceToken=&idfa="+advertisingId
                + "]]></url>";
            totalEventsData += sessionEventString;
        }
#endif
    }

    //To log sesssion end.
    public bool onSessionEnd()
    {
        string sessionTimestamp = string.Empty;
        //read the session timestamp
        if (File.Exists(sessionDetailsPath))
        {
            Hashtable sessionDetails = new Hashtable();
            sessionTimestamp = (string)sessionDetails["sessionTimeStamp"];
        }
        else
        {
            return false;
        }
        //to save unix time stamp for session end.
        string endTimeStamp;

        long e = ServerTimer.Instance.TimeStamp;
        endTimeStamp = e.ToString();

        //to save country name for the event.
        string countryName = "India";
        System.Globalization.CultureInfo ci  = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.RegionInfo ri = System.Globalization.RegionInfo.CurrentRegion;
        countryName = ri.DisplayName;
        ci = null;
        ri = null;

        string udid = GameManager.Instance.skApiHandler.Username;
        string version = SystemInfo.operatingSystem.ToString();
        string deviceType = SystemInfo.deviceType.ToString();

#if UNITY_ANDROID
        string sessionEventString = "<url><![CDATA[sessions/end?deviceOs="
            + version
            + "&deviceType=" + deviceType + "&udid=" + GameManager.Instance.skApiHandler.Username
            + "&ts=" + endTimeStamp
            + "&sessionStartTs=" + sessionTimestamp
            + "&lat=&longi=&countryName=" + countryName
            + "]]></url>";
        totalEventsData += sessionEventString;

		sendEventDetailsToServer();
        return true;
        
#else
        return false;
#endif
        
    }

    //To log Events.
    /// <summary>
    /// Logs the event.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="eventInfo">Event info.</param>
    public void onLogEvent(string eventName, Hashtable eventInfo)
    {
        string sessionTimestamp = string.Empty;
        //reading session timestamp.
        if (File.Exists(sessionDetailsPath))
        {
            Hashtable sessionDetails = new Hashtable();
            sessionTimestamp = (string)sessionDetails["sessionTimeStamp"];
        }

        //to save unix time stamp for session end.
        float eventTime = ServerTimer.Instance.TimeStamp;
        string eventTimeStamp = ((int)eventTime).ToString();

        ////to save country name for the event.
        string countryName = "India";
        System.Globalization.CultureInfo ci  = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.RegionInfo ri = System.Globalization.RegionInfo.CurrentRegion;
        countryName = ri.DisplayName;
        ci = null;
        ri = null;
        
        string udid = GameManager.Instance.skApiHandler.Username;
        string appVersion = GameManager.Instance.currentGameVersion;
        string version = SystemInfo.operatingSystem.ToString();
        string deviceType = SystemInfo.deviceType.ToString();
        
        string analyticsEventString = "<url><![CDATA[events/add?name=" + eventName
            + "&deviceOs=" + version
            + "&appVersion=" + appVersion
            + "&deviceType=" + deviceType
            + "&udid=" + GameManager.Instance.skApiHandler.Username
            + "&userName=" + udid
            + "&ts=" + eventTimeStamp
            + "&sessionStartTs=" + sessionTimestamp
            + "&lat=&longi=&countryName=" + countryName;

        string analyticsEventUpdateString = string.Empty;
        if (eventInfo != null)
        {
            foreach (DictionaryEntry DE in eventInfo)
            {
                analyticsEventUpdateString = analyticsEventUpdateString + "&" + DE.Key + "=" + DE.Value;
            }
        }
        analyticsEventString = analyticsEventString + analyticsEventUpdateString + "]]></url>";
        totalEventsData += analyticsEventString;

        //if more events are there in storage , send the data to server.
        if (getNumberOfEntriesAvailableInFile() >= maxSavedEventsList)
            sendEventDetailsToServer();
    }

    //Event to send event data to server.
    /// <summary>
    /// Sends the event details to server.
    /// </summary>
    private void sendEventDetailsToServer()
    {
        //returns if no events to send.
        if (string.IsNullOrEmpty(totalEventsData))
        {
            return;
        }
        //initialize temporary events data with the events currently saved.
        tempEventsData = totalEventsData;
        //remove all the events from total events file
        totalEventsData = string.Empty;
        //To upload data to server
        string urlString = "<root>" + tempEventsData + "</root>";
        uploadAnalyticsDataToSK(System.Text.Encoding.UTF8.GetBytes(urlString), this);
    }

    /// <summary>
    /// Sets time out for data upload.
    /// </summary>
    /// <returns>The time out for data upload.</returns>
    /// <param name="callback">Callback.</param>
    private IEnumerator SetTimeOutForDataUpload(System.Action callback)
    {
        yield return new WaitForSeconds (GameConstants.REQUEST_TIMEOUT);
        if (callback != null)
        {
            callback();
        }
    }

    //Function to make a call to the server to upload analytic data.
    public void uploadAnalyticsDataToSK(byte[] data, SKAnalytics skAnalyticInstanse)
    {
        //Post Request...
        GameManager.Instance.StartCoroutine(uploadAnalyticsData(string.Empty, data, skAnalyticInstanse));
    }

    /// <summary>
    /// Uploads the analytics data.
    /// </summary>
    /// <returns>The analytics data.</returns>
    /// <param name="url">URL.</param>
    /// <param name="data">Data.</param>
    /// <param name="skAnalyticInstanse">Sk analytic instanse.</param>
    IEnumerator uploadAnalyticsData(string url, byte[] data, SKAnalytics skAnalyticInstanse)
    {
        WWW www = new WWW(url, data);
        timeOutCoroutine = GameManager.Instance.StartCoroutine(SetTimeOutForDataUpload(delegate
        {
            if (www != null)
            {
                www.Dispose();
                www = null;

                AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);

            }
        }));
        yield return www;
        if (www == null)
            yield break;
        if (timeOutCoroutine != null)
        {
            GameManager.Instance.StopCoroutine(timeOutCoroutine);
        }
        timeOutCoroutine = null;
        //if completed without error
        if (www.error == null)
        {
            if(SKApiHandler.IsAPISuccess(www.text))
            {
                AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Success);
            }
            else
            {
                AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);
            }
        }
        else
        {
            AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE.Failed);
        }
        www.Dispose();
        www = null;
    }

    //callback for the data upload.
    /// <summary>
    /// Analyticses the data upload status call back.
    /// </summary>
    /// <param name="status">Status.</param>
    public void AnalyticsDataUploadStatusCallBack(SERVER_REQUEST_RESPONSE status)
    {
        if (status == SERVER_REQUEST_RESPONSE.Success)
        {
            tempEventsData = string.Empty;
        }
        else
        {
            totalEventsData = tempEventsData + totalEventsData;
            tempEventsData = string.Empty;
        }
    }

    //public function to call to save all the local data to file...(in case of application terminate)
    public void movePendingDataToMainFile()
    {
        //Check if total data has pending data to avoid duplicate events since the file has already been appened with new events
        if (File.Exists(xmlDataPath))
            totalEventsData += File.ReadAllText(xmlDataPath);

        //To delete and make a new file
        if (totalEventsData.Length >= 1)
        {
            File.Delete(xmlDataPath);
            File.WriteAllText(xmlDataPath, totalEventsData);
        }
    }

    //call to get all pending events which were not sent
    public void GetPendingEventDataFromFile()
    {
        if (File.Exists(xmlDataPath))
        {
            totalEventsData = File.ReadAllText(xmlDataPath);
            File.Delete(xmlDataPath);
        }
    }

    //To get the number of xml enteries.
    private int getNumberOfEntriesAvailableInFile()
    {
        //To check the number of "plist versions saved"
        string sourceWhere = totalEventsData;
        string fineStuff = "<url>";
        int substrCount = 0;
        int index = sourceWhere.IndexOf(fineStuff, 0);
        while (index != -1)
        {
            index = sourceWhere.IndexOf(fineStuff, index + fineStuff.Length);
            substrCount++;
        }
        return substrCount;
    }
}
