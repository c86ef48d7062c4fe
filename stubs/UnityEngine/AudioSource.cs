// Stand-in for UnityEngine.AudioSource (Unity 3): no sound is made; it keeps its clip, volume and playing state.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float maxVolume = 1f;
		private bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
