using System.Collections;

/// <summary>
/// Records game events through SKAnalytics. The parameters are a dictionary of values, or a single
/// value stored under "value".
/// </summary>
public class AnalyticsManager
{
    public static void FireAnalyticsEvent(string eventName, object parameters = null)
    {
        Hashtable eventInfo = null;
        if (parameters is IDictionary)
        {
            eventInfo = new Hashtable((IDictionary)parameters);
        }
        else if (parameters != null)
        {
            eventInfo = new Hashtable();
            eventInfo["value"] = parameters;
        }
        SKAnalytics.Instance.onLogEvent(eventName, eventInfo);
    }
}
