/// <summary>
/// Groups five BriefCaseModal entries, one per named briefcase kind, as serializable fields.
/// </summary>
[System.Serializable]
public class SKBriefCaseModal {
	public BriefCaseModal woodenBriefCase;
	public BriefCaseModal leatherBriefCase;
	public BriefCaseModal silverBriefCase;
	public BriefCaseModal goldBriefCase;
	public BriefCaseModal epicBriefCase;
}
