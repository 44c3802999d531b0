// Stand-in for UnityEngine.AudioClip and AudioSource (Unity engine): no sound, only the player's state.
namespace UnityEngine
{
	public class AudioClip : Object {}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		public float volume = 1f, time;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) {}
	}
}
