namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Gravity values, matching Android's gravity flags.
    ///
    /// <seealso href="https://developer.android.com/reference/android/view/Gravity.html"/>
    ///
    /// </summary>
    public enum Gravity : int
    {
        /// <summary>
        /// Place object to the top of its container, not changing its size.
        /// </summary>
        TOP = 0x30,

        /// <summary>
        /// Place object to the bottom of its container, not changing its size.
        /// </summary>
        BOTTOM = 0x50,

        /// <summary>
        /// Place object to the left of its container, not changing its size.
        /// </summary>
        LEFT = 0x03,

        /// <summary>
        /// Place object to the right of its container, not changing its size.
        /// </summary>
        RIGHT = 0x05,

        /// <summary>
        /// Android uses 0x01 for CENTER_HORIZONTAL and 0x03 for LEFT, so these are Android flag
        /// values and should be combined or compared as Android does.
        /// </summary>
        CENTER_HORIZONTAL = 0x01,
    }
}
