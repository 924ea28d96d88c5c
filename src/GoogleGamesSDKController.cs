/*
 * Holds an achievement id constant and an authentication status enum whose values start at 1.
 */
using UnityEngine;

public static class GPGSIds
{
    public const string achievement_finish_level = "YOUR_ACHIEVEMENT_ID";
}

public enum GCStatus
{
    /// <summary>
    /// NONE is 1, so AUTH_SUCCESS is 2, AUTH_FAILED is 3, and 0 names no member.
    /// </summary>
    NONE = 1,
    AUTH_SUCCESS,
    AUTH_FAILED
}
