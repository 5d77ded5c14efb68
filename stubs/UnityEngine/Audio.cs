// Stand-in for the Unity engine's audio: there is no sound device here, so a clip that plays is
// logged by name.
namespace UnityEngine {
	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip != null;
			if (isPlaying) Debug.Log("Play " + (loop ? "loop " : string.Empty) + clip.name + " volume " + volume);
		}
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) {
			if (oneShot != null) Debug.Log("PlayOneShot " + oneShot.name + " volume " + volume * volumeScale);
		}
	}
}
