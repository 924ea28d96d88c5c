namespace GooglePlayGames
{
    using System;

    /// <summary>
    /// Report progress delegate.  Defined here to save numerous ifdefs
    /// in the test utilities.
    /// </summary>
    internal delegate void ReportProgress(
        string id, double progress, Action<bool> callback);
}
