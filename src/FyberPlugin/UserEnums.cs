/*
 * Declares six user-profile enumerations: connection kind, education, ethnicity, gender, marital
 * status and sexual orientation. All of them use implicit values from zero.
 */
namespace FyberPlugin
{
    public enum UserConnection
    {
        wifi,
        three_g
    }

    public enum UserEducation
    {
        other,
        none,
        high_school,
        in_college,
        some_college,
        associates,
        bachelors,
        masters,
        doctorate
    }

    public enum UserEthnicity
    {
        asian,
        black,
        hispanic,
        indian,
        middle_eastern,
        native_american,
        pacific_islander,
        white,
        other
    }

    public enum UserGender
    {
        /// <summary>
        /// This type is separate from Analytics.UserGender: here male is 0, while in that type None
        /// is 0 and Male is 1.
        /// </summary>
        male,
        female,
        other
    }

    public enum UserMaritalStatus
    {
        single,
        relationship,
        married,
        divorced,
        engaged
    }

    public enum UserSexualOrientation
    {
        straight,
        bisexual,
        gay,
        unknown
    }
}
