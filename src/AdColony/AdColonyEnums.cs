/*
 * Declares six AdColony enumerations with implicit values counting up from zero. They cover user
 * metadata (education, gender and marital status), ad orientation, zone kind and in-app-purchase
 * engagement placement.
 */
namespace AdColony
{
    public enum AdMetadataEducationLevelType
    {
        /// <summary>
        /// Unknown comes first, so it is the value 0 that an unset field of this type holds.
        /// </summary>
        Unknown,
        GradeSchool,
        SomeHighSchool,
        HighSchool,
        SomeCollege,
        AssociateDegree,
        BachelorDegree,
        GraduateDegree
    }

    public enum AdMetadataGenderType
    {
        Unknown,
        Male,
        Female
    }

    public enum AdMetadataMaritalStatusType
    {
        Unknown,
        Single,
        Married
    }

    public enum AdOrientationType
    {
        AdColonyOrientationPortrait,
        AdColonyOrientationLandscape,
        AdColonyOrientationAll
    }

    public enum AdZoneType
    {
        AdColonyZoneTypeInterstitial,
        AdColonyZoneTypeBanner,
        AdColonyZoneTypeNative
    }

    public enum AdsIAPEngagementType
    {
        AdColonyIAPEngagementEndCard,
        AdColonyIAPEngagementOverlay
    }
}
