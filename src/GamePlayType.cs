/// <summary>
/// Game modes, with None as value 0, the default of an unset field.
/// </summary>
public enum GamePlayType
{
    None,
    Campaign,
    PVP,
    CampaignTestPlay
}
