/*
 * Polls a URL from Utility on a background thread every 15 seconds and keeps an availability flag,
 * raising OnInternetReachabilityChanged only when the flag flips. The component is found through
 * Instance on a GameObject named "Internet" and survives scene loads. Awake starts the polling
 * thread, and OnDestroy clears the flag the loop checks, so the loop exits after its current
 * sleep. CheckForInternet lets main-thread code wait in a coroutine until the flag is true.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using System.Collections;

public class InternetValidator : MonoBehaviour
{
    private InternetValidator()
    {
    }

    ~InternetValidator()
    {
    }

    public static InternetValidator Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.Find("Internet").GetComponent<InternetValidator>();
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance.RunInternetCheckingThread = true;
    }

    void OnDestroy()
    {
        runInternetCheckingThread = false;
    }


    private bool runInternetCheckingThread;

    /// <summary>
    /// Setting this to true starts a new background thread each time; as a background thread, it
    /// does not keep the process alive.
    /// </summary>
    private bool RunInternetCheckingThread
    {
        get
        {
            return runInternetCheckingThread;
        }

        set
        {
            runInternetCheckingThread = value;
            if (runInternetCheckingThread)
            {
                Thread thr = new Thread(CheckingInternet);
                thr.IsBackground = true;
                thr.Start();
            }
        }
    }

    private void CheckingInternet()
    {
        while (runInternetCheckingThread)
        {
            var status = string.Empty;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Utility.GetUrlForInternetValidation());
                httpWebRequest.Timeout = 15000;
                using (HttpWebResponse httpWebReponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // Status codes 200 to 298 count as a response worth reading.
                    var controlSucessful = ((int)httpWebReponse.StatusCode < 299 && (int)httpWebReponse.StatusCode >= 200);
                    if (controlSucessful)
                    {
                        using (StreamReader streamReader = new StreamReader(httpWebReponse.GetResponseStream()))
                        {
                            // Reads at most the first 80 characters of the body.
                            var buff = new char[80];
                            streamReader.Read(buff, 0, buff.Length);
                            foreach (var c in buff)
                                status += c;
                        }
                    }
                }

            }
            catch (Exception)
            {
                status = string.Empty;
            }

            if (!string.IsNullOrEmpty(status))
            {
                // Reachable only when that text contains "1" or "schema.org/WebPage"; other text,
                // an empty body, a non-2xx status or any exception counts as offline. The callback
                // runs on the polling thread, not Unity's main thread.
                if (status.Contains("1") || status.Contains("schema.org/WebPage"))
                {
                    if (!isInternetAvailable)
                    {
                        isInternetAvailable = true;
                        if (OnInternetReachabilityChanged != null)
                            OnInternetReachabilityChanged(isInternetAvailable);
                    }

                }
                else
                {
                    if (isInternetAvailable)
                    {
                        isInternetAvailable = false;
                        if (OnInternetReachabilityChanged != null)
                            OnInternetReachabilityChanged(isInternetAvailable);
                    }
                }
            }
            else
            {
                if (isInternetAvailable)
                {
                    isInternetAvailable = false;
                    if (OnInternetReachabilityChanged != null)
                        OnInternetReachabilityChanged(isInternetAvailable);
                }
            }
            Thread.Sleep(15000);
        }
    }

    /// <summary>
    /// Starts as true, so a first successful check raises no event and only a failure does.
    /// </summary>
    private bool isInternetAvailable = true;

    public bool IsInternetAvailable
    {
        get
        {
            // When offline, the getter calls Utility.CheckInternetConnectivity before returning
            // the flag.
            if (!isInternetAvailable)
                Utility.CheckInternetConnectivity();
            return isInternetAvailable;
        }
        set { isInternetAvailable = value; }
    }

    public static StatusCallback OnInternetReachabilityChanged;

    private static InternetValidator instance;

    public delegate void StatusCallback(bool success);

    public delegate void Callback();

    public void CheckForInternet(float checkInterval, Callback callback)
    {
        StartCoroutine(CheckingForInternet(checkInterval, callback));
    }

    private IEnumerator CheckingForInternet(float checkInterval, Callback callback)
    {
        // Checks once each checkInterval seconds and calls the callback once when online. If
        // already online, the callback runs straight away inside StartCoroutine.
        while (!InternetValidator.Instance.IsInternetAvailable)
            yield return new WaitForSeconds(checkInterval);
        if (callback != null)
            callback();
    }
}
