namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Universal ad positions.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Each position anchors a banner to the top or the bottom of the screen.
        /// </summary>
        Top, Bottom
    }
}
