/*
 * Drives engine objects with EngineHost.Run, which advances the given number of frames. Each test
 * checks an action, tween or helper by its effect on a transform, a canvas group alpha or a click
 * count. The frame counts and ranges assume about 60 frames per simulated second, so 15 frames is
 * about 0.25 s. Tests that start actions read ActionManager.instance first, then check its
 * amountActions or its lock and abort results.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Framework
{
	public class ActionsTests : EngineTest
	{
		[Fact]
		public void SequenceOfMoveAndFadeRunsToTheEndOverFrames()
		{
			var go = new GameObject("card");
			var group = go.AddComponent<CanvasGroup>();
			var manager = ActionManager.instance;

			// The sequence runs the 0.5 s move to x = 10 first and the 0.5 s fade to 0 second, so
			// the fade cannot start until the move ends.
			Sequence.Get(MoveTo.Get(new Vector3(10f, 0f, 0f), 0.5f), FadeTo.Get(0f, 0.5f)).Start(go);
			EngineHost.Run(15);

			// After about 0.25 s the move is halfway, so x is near 5. The fade has not started
			// yet, so alpha is still 1.
			Assert.InRange(go.transform.position.x, 4.5f, 5.5f);
			Assert.Equal(1f, group.alpha);

			// This brings the total to 65 frames, about 1.08 s, which is past the end of both 0.5
			// s steps.
			EngineHost.Run(50);

			Assert.Equal(new Vector3(10f, 0f, 0f), go.transform.position);
			Assert.Equal(0f, group.alpha);
			// Finished actions are expected to leave the manager, so its count drops back to zero.
			Assert.Equal(0, manager.amountActions);
		}

		[Fact]
		public void CanvasGroupFadeFollowsItsCurveAndCompletes()
		{
			var go = new GameObject("panel");
			var group = go.AddComponent<CanvasGroup>();
			var tween = go.AddComponent<TweenCanvasGroupAlpha>();
			tween.animationIn = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tween.inDuration = 0.5f;
			tween.startAlpha = 1f;
			tween.endAlpha = 0f;
			bool completed = false;
			tween.onComplete = () => completed = true;

			// The linear curve goes from startAlpha 1 to endAlpha 0 over 0.5 s. After 15 frames
			// (about 0.25 s), alpha should be near 0.5.
			tween.StartIn();
			EngineHost.Run(15);
			Assert.InRange(group.alpha, 0.45f, 0.55f);

			// The total is now 35 frames, about 0.58 s. That is past the duration, so alpha should
			// sit at exactly 0, with onComplete fired and the tween no longer playing.
			EngineHost.Run(20);
			Assert.Equal(0f, group.alpha);
			Assert.True(completed);
			Assert.False(tween.isPlaying);
		}

		[Fact]
		public void PingPongTweenStoppedAtItsFinishValueStaysThere()
		{
			var go = new GameObject("pulse");
			var tween = go.AddComponent<TweenScale>();
			tween.type = TweenBase.AnimationType.PING_PONG;
			tween.animationIn = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tween.animationOut = AnimationCurve.Linear(0f, 1f, 1f, 0f);
			tween.endScale = Vector3.one * 2f;
			int completed = 0;
			tween.onComplete = () => completed++;
			tween.StartIn();
			EngineHost.Run(10);

			// After 10 frames the ping-pong is still on its way in. The test expects Stop(true,
			// false) to put the scale at endScale (2, 2, 2), not fire onComplete, and stay put
			// through the next 60 frames.
			tween.Stop(true, false);
			EngineHost.Run(60);

			Assert.False(tween.isPlaying);
			Assert.Equal(Vector3.one * 2f, go.transform.localScale);
			Assert.Equal(0, completed);
		}

		/// <summary>A size tween on a rect with offsets (5, 10) and (-20, 40), both ends cached from it.</summary>
		static TweenRectTransformSize FeedSizeTween()
		{
			var go = new GameObject("feed", typeof(RectTransform));
			var rect = go.GetComponent<RectTransform>();
			rect.offsetMin = new Vector2(5f, 10f);
			rect.offsetMax = new Vector2(-20f, 40f);
			var tween = go.AddComponent<TweenRectTransformSize>();
			tween.animationIn = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tween.inDuration = 0.1f;
			// Start and finish are both cached from the same rect, so a plain StartIn should leave
			// the offsets exactly as they were set.
			tween.CacheCurrentAsStartValue();
			tween.CacheCurrentAsFinishValue();
			return tween;
		}

		[Fact]
		public void RectSizeTweenKeepsACachedRectAndAppliesTopAsSet()
		{
			var tween = FeedSizeTween();
			var rect = tween.GetComponent<RectTransform>();
			tween.StartIn();
			EngineHost.Run(10);

			Assert.Equal(new Vector2(5f, 10f), rect.offsetMin);
			Assert.Equal(new Vector2(-20f, 40f), rect.offsetMax);

			// The chirrup feed grows its top from the height it set as offsetMax.y (UIChirrup.ShowDialog).
			tween.startTop = 40f;
			// With endTop 48, 10 frames (about 0.17 s) runs past the 0.1 s duration. So
			// offsetMax.y ends at 48 while offsetMax.x stays at -20.
			tween.endTop = 48f;
			tween.StartIn();
			EngineHost.Run(10);

			Assert.Equal(new Vector2(-20f, 48f), rect.offsetMax);
		}

		[Fact]
		public void RectSizeTweenPreviewIsUndoneOnRestore()
		{
			var tween = FeedSizeTween();
			var rect = tween.GetComponent<RectTransform>();
			tween.endTop = 48f;

			// The preview cache is taken before the tween moves the top to 48. RestoreAfterPreview
			// is expected to put back both offsets as they were at that moment.
			tween.CacheForPreview();
			tween.StartIn();
			EngineHost.Run(10);
			Assert.Equal(new Vector2(-20f, 48f), rect.offsetMax);
			tween.RestoreAfterPreview();

			Assert.Equal(new Vector2(5f, 10f), rect.offsetMin);
			Assert.Equal(new Vector2(-20f, 40f), rect.offsetMax);
		}

		[Fact]
		public void FadeCanvasGroupToAbortsOnATargetWithoutCanvasGroup()
		{
			var go = new GameObject("plain");
			var manager = ActionManager.instance;
			var fade = FadeCanvasGroupTo.Get(0f, 1f);

			// No frames run. The missing CanvasGroup makes the fade abort inside Start itself.
			fade.Start(go);

			Assert.True(fade.aborted);
			Assert.False(fade.active);
		}

		[Fact]
		public void AbortingATargetStopsItsAction()
		{
			var go = new GameObject("mover");
			var manager = ActionManager.instance;
			MoveTo.Get(new Vector3(0f, 10f, 0f), 1f).Start(go);
			// Ten frames of a 1 s move to y = 10 is about 1.67, which is why the range below is 1
			// to 2. After the abort, y must not change over ten more frames.
			EngineHost.Run(10);

			ActionManager.AbortTarget(go);
			float y = go.transform.position.y;
			EngineHost.Run(10);

			Assert.InRange(y, 1f, 2f);
			Assert.Equal(y, go.transform.position.y);
		}

		[Fact]
		public void ActionOnALockedTargetIsNotRun()
		{
			var go = new GameObject("locked");
			var manager = ActionManager.instance;
			ActionManager.LockTarget(go);

			// While the target is locked, the move has no effect even after 20 frames. Once it is
			// unlocked, a new action is started, and 20 frames (about 0.33 s) is enough for its
			// 0.1 s move to finish.
			MoveTo.Get(new Vector3(5f, 0f, 0f), 0.1f).Start(go);
			EngineHost.Run(20);
			Assert.Equal(Vector3.zero, go.transform.position);

			ActionManager.UnlockTarget(go);
			MoveTo.Get(new Vector3(5f, 0f, 0f), 0.1f).Start(go);
			EngineHost.Run(20);
			Assert.Equal(new Vector3(5f, 0f, 0f), go.transform.position);
		}

		[Fact]
		public void RotationHelperTurnsByItsAngleEveryDurationAndLoops()
		{
			var go = new GameObject("wheel");
			var helper = go.AddComponent<RotationHelper>();
			helper.rotation = 90;
			helper.duration = 1f;

			// At 90 degrees per second on x, 31 frames (about 0.52 s) gives about 45 degrees.
			// Sixty more frames is one full duration, so the same angle shows the turn repeating.
			EngineHost.Run(31);
			Assert.InRange(go.transform.localEulerAngles.x, 44f, 46f);

			EngineHost.Run(60);
			Assert.InRange(go.transform.localEulerAngles.x, 44f, 46f);
		}

		[Fact]
		public void MultiClickSecuredButtonDropsATapWithinASecondOfTheLastOne()
		{
			var go = new GameObject("play");
			go.AddComponent<Image>();
			var button = go.AddComponent<MultiClickSecuredButton>();
			int clicks = 0;
			button.onClick.AddListener(() => clicks++);
			// About a second of frames passes before the first tap, so that tap arrives more than
			// a second into the run.
			EngineHost.Run(61);

			// Click returns true when a handler took the event. The second tap comes in the same
			// frame, within a second of the first, so the count stays at 1 until 61 more frames
			// have passed.
			Assert.True(ExecuteEvents.Click(go));
			ExecuteEvents.Click(go);
			Assert.Equal(1, clicks);

			EngineHost.Run(61);
			ExecuteEvents.Click(go);
			Assert.Equal(2, clicks);
		}
	}
}
