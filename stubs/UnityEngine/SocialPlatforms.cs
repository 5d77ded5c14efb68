// Stand-in for the Unity engine's UnityEngine.SocialPlatforms namespace, which Common.cs names in
// a using directive and calls nothing of.
namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform {
	}
}
