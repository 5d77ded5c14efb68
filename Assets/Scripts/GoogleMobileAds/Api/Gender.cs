namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender values.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is the first value and therefore the default.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
