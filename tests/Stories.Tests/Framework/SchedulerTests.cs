/*
 * Exercises the shared Scheduler singleton and the AsyncRequest types. The scheduler tests queue
 * callbacks, step the engine a set number of frames with EngineHost.Run, and then check how often
 * each callback ran. The request tests step no frames: a notification reaches its waiting
 * callbacks as soon as it is made. Scheduler.Instance is shared, so the final PendingTasksCount
 * check expects every task to be finished or removed.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Framework
{
	public class SchedulerTests : EngineTest
	{
		[Fact]
		public void DelayedAndRepeatingCallbacksRunOnFrameTime()
		{
			int once = 0, repeated = 0, every = 0;
			Action everyFrame = () => every++;
			Scheduler.Instance.Schedule(() => once++, 0.1f);
			// The test expects this callback to run 3 times, so the count of 2 means repeats after
			// the first run, not total runs.
			Scheduler.Instance.Schedule(() => repeated++, 0.05f, 2);
			Scheduler.Instance.Schedule(everyFrame);

			// Five frames are too few for the 0.1 s delay, so the one-shot callback has not run
			// yet.
			EngineHost.Run(5);
			Assert.Equal(0, once);

			EngineHost.Run(55);
			// The same delegate instance that was scheduled is passed back here, which is why it
			// is kept in a local. By now it has run once per frame for the 5 + 55 frames, and the
			// last 10 frames add nothing, so the count is 60.
			Scheduler.Instance.Unschedule(everyFrame);
			EngineHost.Run(10);

			Assert.Equal(1, once);
			Assert.Equal(3, repeated);
			Assert.Equal(60, every);
			// The one-shot and the two-repeat task have completed and the per-frame task was
			// removed, so nothing is left pending.
			Assert.Equal(0, Scheduler.Instance.PendingTasksCount);
		}

		[Fact]
		public void RepeatingTaskThatThrowsIsCancelledAndOthersKeepRunning()
		{
			int failures = 0, tags = 0;
			var tag = new object();
			// This task throws on its first run. The expected failure count of 1 shows that a
			// throwing task is dropped even when it repeats infinitely, while the other task keeps
			// running.
			Scheduler.Instance.Schedule(() => { failures++; throw new InvalidOperationException("boom"); }, 0f, Scheduler.REPEATS_INFINITELY);
			Scheduler.Instance.Schedule(() => tags++, 0f, Scheduler.REPEATS_INFINITELY, tag);

			EngineHost.Run(3);
			// With a delay of 0 the tagged task runs once per frame, giving 3 runs. After removal
			// by tag the next 3 frames add none.
			Scheduler.Instance.UnscheduleAllForTag(tag);
			EngineHost.Run(3);

			Assert.Equal(1, failures);
			Assert.Equal(3, tags);
		}

		[Fact]
		public void OneShotTaskThatThrowsIsLogged()
		{
			var logged = new List<string>();
			// Only Exception-type log messages are collected. The expected text is the exception's
			// type name, a colon and its message.
			Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) logged.Add(message); };
			Application.logMessageReceived += log;
			try
			{
				Scheduler.Instance.Schedule(() => { throw new InvalidOperationException("once"); }, 0f);
				EngineHost.Run(2);
			}
			finally
			{
				// The handler is removed in finally so that later tests do not write into this
				// list.
				Application.logMessageReceived -= log;
			}

			Assert.Equal(new[] { "InvalidOperationException: once" }, logged);
		}

		[Fact]
		public void PreciseTaskFiresOnceItsWallClockTimeHasCome()
		{
			var fired = new List<string>();
			// The past time fires within the first frames. A time an hour ahead never fires during
			// the three frames run here.
			Scheduler.Instance.PreciseSchedule(() => fired.Add("past"), DateTime.UtcNow.AddSeconds(-1));
			Scheduler.Instance.PreciseSchedule(() => fired.Add("future"), DateTime.UtcNow.AddHours(1));

			EngineHost.Run(3);

			Assert.Equal(new[] { "past" }, fired);
		}

		[Fact]
		public void RequestCompletesOnceAndPassesItsOutcomeOn()
		{
			var source = new AsyncRequest();
			var target = new AsyncRequest();
			var seen = new List<string>();
			// Redirect passes source's outcome to target, so the waiter registered on target sees
			// the failure of source.
			source.Redirect(target);
			target.Wait(r => seen.Add(r.IsFailed + ":" + r.FailDescription));

			// A null description becomes "Some error occur.", as the expected entry shows. The
			// NotifySucceed that follows is ignored because the request has already completed:
			// there is one entry and IsSucceed stays false.
			source.NotifyFailed(null);
			source.NotifySucceed();

			Assert.Equal(new[] { "True:Some error occur." }, seen);
			Assert.False(source.IsSucceed);
			// Waiting on a request that has already completed calls the callback at once, with no
			// frame stepped.
			source.Wait(r => seen.Add("late"));
			Assert.Equal("late", seen[1]);
		}

		/// <summary>
		/// With requireAll true, one failed request fails the batch. With false, one success is
		/// enough. In both cases the batch completes only after both requests have reported.
		/// </summary>
		[Theory]
		[InlineData(true, "failed")]
		[InlineData(false, "succeed")]
		public void BatchCompletesWhenEveryRequestHas(bool requireAll, string expected)
		{
			var first = new AsyncRequest();
			var second = new AsyncRequest();
			var batch = new AsyncRequestBatch(new[] { first, second }, requireAll);
			bool done = false;
			batch.Wait(() => done = true);

			first.NotifySucceed();
			Assert.False(done);
			second.NotifyFailed("down");

			Assert.True(done);
			Assert.Equal(expected, batch.IsFailed ? "failed" : batch.IsSucceed ? "succeed" : "disposed");
		}
	}
}
