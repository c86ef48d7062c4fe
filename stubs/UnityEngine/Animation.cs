// Stand-in for UnityEngine.Animation (Unity 3): nothing moves; it keeps which clip plays since when, so a clip
// is playing for its length on the game clock (for ever when it loops). Unknown clips do not play, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		private AnimationClip current;
		private double startTime;

		public void AddClip(AnimationClip newClip, string newName)
		{
			newClip.name = newName;
			clips[newName] = newClip;
			if ((object)clip == null)
			{
				clip = newClip;
			}
		}

		public bool Play()
		{
			if ((object)clip == null)
			{
				return false;
			}
			current = clip;
			startTime = Time.now;
			return true;
		}

		public bool Play(string animation)
		{
			AnimationClip c;
			if (!clips.TryGetValue(animation, out c))
			{
				Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			current = c;
			startTime = Time.now;
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			current = null;
		}

		public bool isPlaying
		{
			get { return (object)current != null && IsPlaying(current.name); }
		}

		public bool IsPlaying(string name)
		{
			if ((object)current == null || current.name != name)
			{
				return false;
			}
			WrapMode mode = current.wrapMode == WrapMode.Default ? wrapMode : current.wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
			{
				return true;
			}
			return Time.now - startTime < current.length;
		}

		internal override void AfterClone()
		{
			clips = new Dictionary<string, AnimationClip>(clips);
			current = null;
		}
	}
}
