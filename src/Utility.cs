/*
 * Static helpers used across the game: a persistent-data folder path created on demand, a
 * coroutine that copies a file's text, a test for whether the pointer is over a UI-layer element,
 * Vector3 text round-tripping in invariant culture, and device checks by screen size and memory.
 * The connectivity check passes GetUrlForInternetValidation to GetHtmlFromUri and records the
 * result in the static internetAvialble flag and InternetValidator. FormattedString and
 * GetSpeedUpCostForRemainingTime turn a count of seconds into a short countdown label and into a
 * cost interpolated between fixed time steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Globalization;

public class Utility
{
    /// <summary>
    /// Set file path including folder
    /// </summary>
    /// <param name="dir">folder name</param>
    /// <returns></returns>
    public static string DataPathWithDirectory(string dir = null)
    {
        // Each call rebuilds the path under Application.persistentDataPath and appends dir when
        // one is given; a null dir returns the base folder.
        string filepath = Application.persistentDataPath;
        filepath += "/KingsmanDoc";

        if (dir != null && dir.Length >= 0)
        {
            filepath = filepath + "/" + dir;
        }
        // The folder is created if it is missing, so callers such as CanPlayOffline get back an
        // existing directory even when they only test for a file.
        if (!Directory.Exists(filepath))
        {
            Directory.CreateDirectory(filepath);
        }
        return filepath;
    }

    /// <summary>
    /// copy given source file at destination location
    /// </summary>
    /// <param name="source">source file path</param>
    /// <param name="dest">destination path</param>
    /// <returns></returns>
    public static IEnumerator FileCopy(string source, string dest)
    {
        // Wrapping the source in System.Uri turns a plain local path into a file URI that WWW can
        // load; this is a coroutine, so it must run through StartCoroutine and it yields until the
        // load finishes.
        WWW reader = new WWW(new System.Uri(source).ToString());
        yield return reader;
        // An empty result leaves dest untouched, so a failed or empty read does not overwrite an
        // existing file.
        if (reader.text.Length > 0) {
            File.WriteAllText(dest, reader.text);            
        }

        Debug.Log("************************* reader text " + reader.text);
    }

    /// <summary>
    /// validating UI elemnts
    /// </summary>
    /// <returns>return yes if UI element</returns>
    public static bool IsUIObject()
    {
        // While the trajectory tutorial is showing, the pointer is never reported as being over
        // UI.
        if (LevelManager.Instance!=null && LevelManager.Instance.tutorialController.IsShowingTrajectoryTutorial())
        {
            return false;
        }
 
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
		pointerData.position = Input.mousePosition;

		List<RaycastResult> results = new List<RaycastResult> ();
		
		// Raycasts from the mouse position against the current EventSystem's raycasters; the
		// results come back sorted, and only the first and closest hit is checked.
		EventSystem.current.RaycastAll (pointerData, results);

		if (results.Count > 0) {
			RaycastResult uiRayResult = results [0];
			// A hit counts only when it is on the layer named UI, so a topmost hit on any other
			// layer returns false even if UI lies beneath it.
			if (uiRayResult.gameObject.layer == LayerMask.NameToLayer("UI")) {
				if(results[0].gameObject!=null){
					return true;
				}
			}
		}
        return false;
    }

    /// <summary>
    ///  Convert to string
    /// </summary>
    /// <param name="aVector">vector 3</param>
    /// <returns>string of vector</returns>
    public static string SerializeVector3(Vector3 aVector)
    {
        var sb = new System.Text.StringBuilder();
        // Invariant culture keeps the decimal point as a dot, so the comma stays an unambiguous
        // separator; e.g. (1.5, -2, 0) becomes 1.5,-2,0 in any locale.
        sb.Append(aVector.x.ToString(CultureInfo.InvariantCulture))
          .Append(",")
          .Append(aVector.y.ToString(CultureInfo.InvariantCulture))
          .Append(",")
          .Append(aVector.z.ToString(CultureInfo.InvariantCulture));
        return sb.ToString();
    }

    /// <summary>
    /// Convert to Vector3 from given string
    /// </summary>
    /// <param name="vectorStr">vector string</param>
    /// <returns>vector of three</returns>
    public static Vector3 DeserializeVector3(string vectorStr)
    {
        string[] nums = vectorStr.Split(',');
        // Fewer than three parts logs an error and returns Vector3.zero; parts after the third are
        // ignored, and a non-numeric part makes float.Parse throw.
        if (nums.Length < 3)
        {
            Debug.LogError("component count mismatch. Expected 3 components but got " + nums.Length);
            return Vector3.zero;
        }
        return new Vector3(float.Parse(nums[0], CultureInfo.InvariantCulture), float.Parse(nums[1], CultureInfo.InvariantCulture), float.Parse(nums[2], CultureInfo.InvariantCulture));
    }


    /// <summary>
    /// To pick data from web service
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    public static string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;

        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        // Timeout is in milliseconds, so the synchronous GetResponse below can block the caller
        // for up to 9 seconds.
        req.Timeout = 9000;


        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // Only status codes 200 to 298 read the body; any other status returns an empty
                // string.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        // Reads at most 80 characters; array slots that are not read stay '\0' and
                        // are still appended, so a successful read returns 80 characters.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            // Any failure, such as a timeout or an unreachable host, returns an empty string,
            // which CheckInternetConnectivity treats as offline.
            return string.Empty;
        }
        return html;

    }

    /// <summary>
    /// To validate internet connectivity
    /// </summary>
    /// <returns>URL</returns>
    public static string GetUrlForInternetValidation()
    {
        string baseUrl = string.Empty;

        baseUrl = GameConstants.URL_PREFIX + "/ping.json";
        return baseUrl;
    }

    /// <summary>
    /// Check Internet Connectivity
    /// </summary>
    /// <returns></returns>
    public static bool CheckInternetConnectivity()
    {
        string html = GetHtmlFromUri(GetUrlForInternetValidation());
        if (!string.IsNullOrEmpty(html))
        {
            // The connection counts as online when the returned text contains a 1 or the
            // schema.org WebPage marker; only this path sets
            // InternetValidator.Instance.IsInternetAvailable.
            if (html.Contains("1") || html.Contains("schema.org/WebPage"))
            {
                InternetValidator.Instance.IsInternetAvailable = true;
                internetAvialble = true;
                return true;
            }
        }

        // An empty reply clears internetAvialble; a non-empty reply with neither marker returns
        // false but leaves both flags as they were.
        if (string.IsNullOrEmpty(html))
        {
            internetAvialble = false;
            return false;
        }

        return false;
    }

    /// <summary>
    /// Starts true, so code that reads it before any check runs assumes there is a connection.
    /// </summary>
    public static bool internetAvialble = true;

    /// <summary>
    /// Able to playable offline
    /// </summary>
    /// <returns></returns>
    public static bool CanPlayOffline()
    {
        bool isFound = false;

        // Offline play depends only on the cached refined game info JSON existing in the LocalDB
        // folder, which this call also creates.
        if (File.Exists(DataPathWithDirectory("LocalDB") + "/RefinedGameInfo.json"))
        {
            isFound = true;
        }
        return isFound;
    }

    public static bool IsSmallerDevice()
    {
        // Uses screen height alone, so a 1920x1080 landscape screen counts as smaller while a
        // 1080x1920 portrait screen does not.
        if (Screen.height <= 1080)
        {
            return true;
        }
        return false;
    }

    public static bool IsHighEndDevice()
    {
        bool isHigh = false;

        int memorySize = SystemInfo.systemMemorySize;
        int gpuMemory = SystemInfo.graphicsMemorySize;

        // SystemInfo reports both memory sizes in megabytes, and all three tests must pass; e.g.
        // 2048 MB of RAM, 512 MB of GPU memory and a 1080x2340 screen is high end, while a
        // 720-pixel shorter side is not.
        bool isGpuPassed = (memorySize >= 1024 && gpuMemory >= 128 && Mathf.Min(Screen.width, Screen.height) >= 1080);

        if (isGpuPassed)
        {
            isHigh = true;
        }
        else
        {
            isHigh = false;
        }
        return isHigh;
    }
	
	public static string FormattedString (float sec){
		// Convert Time into string format
		int seconds = (int)sec;
		// Splits the whole seconds into days, hours, minutes and seconds by repeated division;
		// e.g. 90061 gives 1, 1, 1 and 1.
		int days =  seconds/86400;
		seconds-= (days*86400);
		int hours = seconds/3600;
		seconds-= (hours*3600);
		int minutes = seconds/60;
		seconds-= (minutes*60);
	
		string _days = days.ToString("00");
		string _hours = hours.ToString("00");
		string _minutes = minutes.ToString("00");
		string _seconds = seconds.ToString("00");
		
		string tempStr = string.Empty;
		// Only the two largest units are shown, starting from the first non-zero one: 90061
		// becomes 01D :01H, 45 becomes 00M :45S, and 0 gives an empty string; fractions of a
		// second are dropped by the int cast.
		if(days>0){
			tempStr = _days+"D :"+_hours+"H";
		}
		else if(hours>0){
			tempStr = _hours+"H :"+_minutes+"M";
		}
		else if(minutes>0){
			tempStr = _minutes+"M :"+_seconds+"S";	
		}
		else if(seconds>0){
			tempStr = _minutes+"M :"+_seconds+"S";		
		}
		return tempStr;
	}
	/// <summary> 
	/// To get current speedup cost for remaining time. 
	/// </summary>
    public static int GetSpeedUpCostForRemainingTime(int remainingTime)
	{
        int speedUpCosr = 0;
        
        // Costs 1, 20, 260 and 1000 apply at exactly 1 minute, 1 hour, 1 day and 1 week; times
        // between two steps are interpolated linearly.
        int[] speedUpTimeArray = {60, 3600, 86400, 604800};
		int[] speedUpCostArray = {1, 20, 260, 1000};

		int startPos = 0;
		// Picks the step whose interval from time[i] up to but not including time[i+1] holds
		// remainingTime; e.g. 1830 lands in step 0 and 3600 lands in step 1.
		for (int i =0; i < speedUpTimeArray.Length; i++) 
		{
			if(speedUpTimeArray[i] <= remainingTime)
			{
				if(i+1 < speedUpTimeArray.Length)
				{
					if(remainingTime < speedUpTimeArray[i + 1])
					{
						startPos = i;
					}
				}
			}
		}

		// Times up to 60 seconds use step 0; for 0 to 60 the interpolated part truncates to zero,
		// so the cost is 1.
		if(remainingTime <= speedUpTimeArray[0])
		{
			startPos = 0;
		}

		// From 604800 seconds on the ratio stays 0, so the cost is a flat 1000.
		if(remainingTime >= speedUpTimeArray[speedUpTimeArray.Length - 1])
		{
			startPos = speedUpTimeArray.Length - 1;
		}

		int startSpeedUpCost = 0;
		int firstEndSpeedUpCost = 0;
		int firstStartSpeedUpTime = 0;
		int firstEndSpeedUpTime = 0;


		startSpeedUpCost = speedUpCostArray[startPos];
		
		// For the last step both ends are the same step, so the differences below are zero and no
		// interpolation takes place.
		if(startPos + 1 < speedUpCostArray.Length)
		{
			startSpeedUpCost = speedUpCostArray[startPos];
			firstEndSpeedUpCost = speedUpCostArray[startPos + 1];
			firstStartSpeedUpTime = speedUpTimeArray[startPos];
			firstEndSpeedUpTime = speedUpTimeArray[startPos + 1];
		}else{
			startSpeedUpCost = speedUpCostArray[startPos];
			firstEndSpeedUpCost = speedUpCostArray[startPos];
			firstStartSpeedUpTime = speedUpTimeArray[startPos];
			firstEndSpeedUpTime = speedUpTimeArray[startPos];
		}

		int speedUpCostDiff = firstEndSpeedUpCost - startSpeedUpCost;
		int speedUpTimeDiff = firstEndSpeedUpTime - firstStartSpeedUpTime;
		int speedUpTimeCurrentDiff = remainingTime - firstStartSpeedUpTime;
		float currentRatio = 0.0f;
		if(speedUpCostDiff > 0 && speedUpTimeDiff > 0)
		{
			currentRatio = (float)speedUpCostDiff / (float)speedUpTimeDiff;
		}

		// Worked example for 1830 seconds: the ratio 19/3540 times the 1770 seconds elapsed in the
		// step gives 9.5, which truncates to 9, plus the start cost of 1, for a cost of 10.
		float currentValue = currentRatio * speedUpTimeCurrentDiff;
		speedUpCosr = (int)currentValue + startSpeedUpCost;

		Debug.Log ("time: " + remainingTime);
		Debug.Log ("speedUpCosr: " + speedUpCosr);
        return speedUpCosr;
	}

    public static bool IsIphoneXResolutionScreen()
    {
        float width = Screen.width;
        float height = Screen.height;

        float ratio = width / height;

        // Only a width-to-height ratio above 2.1 passes; e.g. 2436x1125 gives about 2.17 and
        // passes, 1920x1080 gives 1.78 and fails, and every portrait screen fails.
        if (ratio > 2.1)
        {
            return true;
        }
        else
        { 
            return false;
        }
    }
}
