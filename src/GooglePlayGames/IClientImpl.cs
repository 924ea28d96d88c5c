namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Native.PInvoke;

#if UNITY_ANDROID
    using GooglePlayGames.Native;
#endif

    /// <summary>
    /// Describes the contract for a Play Games client implementation object.
    /// </summary>
    internal interface IClientImpl
    {
#if UNITY_ANDROID
        /// <summary>
        /// Creates the platform configuration which passes the configuration of
        /// the client to the platform.
        /// </summary>
        /// <returns>The platform configuration.</returns>
        PlatformConfiguration CreatePlatformConfiguration(
            PlayGamesClientConfiguration clientConfig);
#endif

        /// <summary>
        /// Creates the token client.
        /// </summary>
        /// <returns>The token client.</returns>
        /// <param name="reset">If set to <c>true</c> reset.</param>
        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Gets the player stats.
        /// </summary>
        /// <param name="apiClientPtr">API client.</param>
        /// <param name="callback">Callback.</param>
        void GetPlayerStats(IntPtr apiClientPtr,
                            Action<CommonStatusCodes, PlayerStats> callback);

#if UNITY_ANDROID
        /// <summary>
        /// Sets the gravity for popups.
        /// </summary>
        /// <param name="apiClient">API client.</param>
        /// <param name="gravity">Gravity.</param>
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
#endif
    }
}
