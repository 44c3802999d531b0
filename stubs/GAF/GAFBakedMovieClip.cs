// Stand-in for the GAF Unity player (GAF Media): a baked movie clip that plays for a fixed game time, as nothing is drawn.
// Namespaces GAF and GAF.Assets are imported by the game without using a type from them.
using System;
using UnityEngine;

namespace GAFInternal.Core
{
	public interface IGAFMovieClip
	{
		void gotoAndPlay(uint frameNumber);
		void play();
		void stop();
	}
}

namespace GAF.Core
{
	// Plays from Start (as a clip set to play on start) or gotoAndPlay; a non-looping play ends after `length`
	// seconds of game time and fires on_stop_play.
	public class GAFBakedMovieClip : MonoBehaviour, GAFInternal.Core.IGAFMovieClip
	{
		public bool playOnStart = true;
		public bool loop;
		public float length = 1f;

		public event Action<GAFInternal.Core.IGAFMovieClip> on_stop_play;

		bool mPlaying;
		float mTime;

		void Start() { if (playOnStart) play(); }

		public void gotoAndPlay(uint frameNumber)
		{
			mTime = 0f;
			play();
		}

		public void play() { mPlaying = true; }

		public void stop() { mPlaying = false; }

		void Update()
		{
			if (!mPlaying) return;
			mTime += Time.deltaTime;
			if (mTime < length) return;
			mTime = 0f;
			if (loop) return;
			mPlaying = false;
			if (on_stop_play != null) on_stop_play(this);
		}
	}
}

namespace GAF
{
	public static class GAFNamespace {}
}

namespace GAF.Assets
{
	public static class GAFAssetsNamespace {}
}
