/*
 * Plays clips through SoundManager objects made by MediaScene and checks which AudioSources play,
 * and at what volume, as frames pass. The checks cover music crossfades, instance limits, pausing
 * and fade-outs. PlayingWith finds a source by clip name that is currently playing. OneCopyAtATime
 * builds a manager whose one sound may have only one copy playing, with the given policy for extra
 * copies. Frame counts assume about 60 frames per second, so a 0.5 s clip ends within 30 frames.
 */
using System.Linq;
using GarraVel;
using GarraVel.SFX;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class SoundTests : EngineTest
	{
		static AudioSource PlayingWith(SoundManager manager, string clipName)
		{
			// Requiring both a matching clip name and isPlaying means a pooled source that has
			// stopped, or now holds another clip, does not count.
			return manager.GetComponents<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == clipName && s.isPlaying);
		}

		/// <summary>A manager with one sound limited to one copy at a time, and the policy for a second copy.</summary>
		static SoundManager OneCopyAtATime(string id, float seconds, SoundManager.SoundLimitationPolicy policy)
		{
			var limited = MediaScene.Sound(id, seconds);
			limited.limitationCondition = SoundManager.SoundLimitationCondition.INSTANCE_COUNT;
			limited.limitationConditionValue = 1;
			var manager = MediaScene.Sounds(limited);
			manager.limitationPolicy = policy;
			return manager;
		}

		[Fact]
		public void SoundPlaysOnAPooledChannelUntilItsClipEnds()
		{
			var manager = MediaScene.Sounds(MediaScene.Sound("CLICK", 0.5f), MediaScene.Sound("RAIN", 0.5f));

			// Ten frames in, the click is playing on its own pooled source at 0.5. After 50 frames
			// (about 0.83 s) the 0.5 s click has ended, while the looping rain is still playing.
			PlayedSound click = manager.PlaySound("CLICK");
			PlayedSound rain = manager.PlaySound("RAIN", loop: true);
			EngineHost.Run(10);

			Assert.True(click.isPlaying);
			Assert.Equal(0.5f, click.audioSource.volume);
			Assert.NotSame(click.audioSource, rain.audioSource);

			EngineHost.Run(40);
			Assert.False(click.isPlaying);
			Assert.NotNull(PlayingWith(manager, "RAIN"));

			rain.Stop();
			Assert.Null(PlayingWith(manager, "RAIN"));
		}

		[Fact]
		public void MusicChangeFadesTheOldTrackOutAndTheNewOneIn()
		{
			var manager = MediaScene.Sounds(MediaScene.Sound("MENU", 10f), MediaScene.Sound("CHAPTER", 10f));

			// 200 frames (about 3.3 s) gives the music time to fade up to its full 0.5.
			manager.PLayMusic("MENU");
			EngineHost.Run(200);
			AudioSource menu = PlayingWith(manager, "MENU");
			Assert.Equal(0.5f, menu.volume);

			// Asking again for the track already playing is expected to leave it alone. The change
			// to CHAPTER then fades MENU to about half of 0.5 within 30 frames, and MENU has
			// stopped by 200 frames.
			manager.PLayMusic("MENU");
			manager.PLayMusic("CHAPTER");
			EngineHost.Run(30);
			Assert.InRange(menu.volume, 0.2f, 0.3f);

			EngineHost.Run(170);
			Assert.Null(PlayingWith(manager, "MENU"));
			Assert.Equal(0.5f, PlayingWith(manager, "CHAPTER").volume);

			// With no fade time, the stop takes effect at once, with no frames run.
			manager.StopMusic();
			Assert.Null(PlayingWith(manager, "CHAPTER"));
		}

		[Fact]
		public void MusicStartedWhileAStoppedTrackFadesOutKeepsPlaying()
		{
			var manager = MediaScene.Sounds(MediaScene.Sound("MENU", 10f), MediaScene.Sound("CHAPTER", 10f));

			manager.PLayMusic("MENU");
			EngineHost.Run(200);
			// MENU fades over 0.5 s while CHAPTER starts. It is still heard after 5 frames and has
			// stopped after 65 frames (about 1.08 s).
			manager.StopMusic(0.5f);
			manager.PLayMusic("CHAPTER");
			EngineHost.Run(5);
			Assert.NotNull(PlayingWith(manager, "MENU"));

			EngineHost.Run(60);
			Assert.Null(PlayingWith(manager, "MENU"));
			Assert.NotNull(PlayingWith(manager, "CHAPTER"));
		}

		[Fact]
		public void MusicAfterAnInstantStopLeavesTheCrossfadedTrackFading()
		{
			var manager = MediaScene.Sounds(MediaScene.Sound("A", 10f), MediaScene.Sound("B", 10f), MediaScene.Sound("C", 10f), MediaScene.Sound("D", 10f));

			manager.PLayMusic("A");
			manager.StopMusic(0.5f);
			manager.PLayMusic("B");
			manager.StopMusic(0.5f);
			manager.PLayMusic("C");
			EngineHost.Run(60);
			manager.PLayMusic("D");
			// D is cut instantly, but C, which D had replaced 60 frames into C's play, is expected
			// to keep fading, and A plays alongside it.
			manager.StopMusic();
			manager.PLayMusic("A");
			EngineHost.Run(5);

			Assert.NotNull(PlayingWith(manager, "C"));
			Assert.NotNull(PlayingWith(manager, "A"));
		}

		[Fact]
		public void UnknownOrLimitedSoundIsNotPlayed()
		{
			var manager = OneCopyAtATime("ONCE_AT_A_TIME", 1f, SoundManager.SoundLimitationPolicy.SKIP_PLAYING);

			// An unknown id still returns a PlayedSound, but one that is not playing. The second
			// request is skipped while the first 1 s copy plays. After 70 frames (about 1.17 s)
			// the first copy has ended, so another may start.
			Assert.False(manager.PlaySound("NO_SUCH_SOUND").isPlaying);
			Assert.True(manager.PlaySound("ONCE_AT_A_TIME").isPlaying);
			Assert.False(manager.PlaySound("ONCE_AT_A_TIME").isPlaying);

			EngineHost.Run(70);
			Assert.True(manager.PlaySound("ONCE_AT_A_TIME").isPlaying);
		}

		[Fact]
		public void SoundMutedByItsLimitBecomesAudibleOnceTheLimitAllowsIt()
		{
			var manager = OneCopyAtATime("ECHO", 0.5f, SoundManager.SoundLimitationPolicy.PLAY_MUTED);

			// The first copy ends at about frame 30. The second starts at frame 15 at volume 0,
			// and at frame 40 it should be playing at the full 0.5.
			PlayedSound first = manager.PlaySound("ECHO");
			EngineHost.Run(15);
			PlayedSound second = manager.PlaySound("ECHO");
			EngineHost.Run(10);
			Assert.Equal(0f, second.audioSource.volume);

			EngineHost.Run(15);
			Assert.False(first.isPlaying);
			Assert.True(second.isPlaying);
			Assert.Equal(0.5f, second.audioSource.volume);
		}

		[Fact]
		public void PauseHoldsARestartedLoopAndASoundWaitingOutItsDelay()
		{
			// The game's scene holds the action manager that counts start delays down.
			var actions = ActionManager.instance;
			var manager = MediaScene.Sounds(MediaScene.Sound("RAIN", 0.5f), MediaScene.Sound("THUNDER", 0.5f));

			// RAIN's 0.5 s clip has looped once by frame 40. THUNDER's fixed 1 s delay is still
			// running at that point. Neither should sound while paused. After the pause, 70
			// unpaused frames (about 1.17 s) have passed, so both are heard once it is lifted.
			manager.PlaySound("RAIN", loop: true, isPausable: true);
			manager.PlaySound("THUNDER", isPausable: true, startDelayMin: 1f, startDelayMax: 1f);
			EngineHost.Run(40);
			manager.Pause(true);
			EngineHost.Run(30);
			Assert.Null(PlayingWith(manager, "RAIN"));
			Assert.Null(PlayingWith(manager, "THUNDER"));

			manager.Pause(false);
			EngineHost.Run(30);
			Assert.NotNull(PlayingWith(manager, "RAIN"));
			Assert.NotNull(PlayingWith(manager, "THUNDER"));
		}

		[Fact]
		public void FadeOutOutlastingTheClipCompletesTheSoundWhenItEnds()
		{
			var manager = MediaScene.Sounds(MediaScene.Sound("DOOR", 0.5f));
			PlayedSound door = manager.PlaySound("DOOR");
			bool completed = false;
			door.onComplete += s => completed = true;

			EngineHost.Run(20);
			// The 1 s fade starts at frame 20 on a 0.5 s clip, which would run to about frame 80.
			// The test expects the sound still playing at frame 50, and finished with onComplete
			// raised by frame 90.
			door.FadeOut(1f);
			EngineHost.Run(30);
			Assert.True(door.isPlaying);

			EngineHost.Run(40);
			Assert.False(door.isPlaying);
			Assert.True(completed);
		}
	}
}
