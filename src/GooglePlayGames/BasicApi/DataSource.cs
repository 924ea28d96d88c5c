namespace GooglePlayGames.BasicApi {

/// <summary>Where the underlying APIs will try to get the data from.</summary>
public enum DataSource {
    /// <summary>
    /// Read cached data if present, or fallback to network otherwise. Cache will be automatically
    /// updated with any new data from the network.
    /// </summary>
    ReadCacheOrNetwork,

    /// <summary>
    /// Read fresh data from the network only. Fails if network is unavailable. Cache will be
    /// automatically updated with server data.
    /// </summary>
    ReadNetworkOnly,
}
}
