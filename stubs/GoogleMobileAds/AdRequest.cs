// Stand-in for the ad plugin's AdRequest: the plugin is served by no registry, and only the
// interface files name this type.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }
}
