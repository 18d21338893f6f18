/*
 * Exercises EventDispatcher and EvInt by recording each listener call as text in the shared calls
 * list. Each test then compares that list with the expected order. The cases cover unregistering,
 * priority order, cancelling, changes made during a dispatch, events held open by handlers,
 * priority keys, and subject-keyed EvInt events. xUnit creates a new instance for each test, so
 * each test starts with a fresh dispatcher and an empty list.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using Xunit;

namespace Stories.Tests.Framework
{
	public class EventDispatcherTests
	{
		readonly EventDispatcher dispatcher = new EventDispatcher("app");
		readonly List<string> calls = new List<string>();

		Action<Event> Listener(string name)
		{
			// Recording "name:event" lets one assertion check both the call order and which event
			// reached each listener.
			return e => calls.Add(name + ":" + e.name);
		}

		[Fact]
		public void EventReachesRegisteredHandlersOnly()
		{
			var stay = Listener("stay");
			var gone = Listener("gone");
			dispatcher.Register("KEYS_ADDED", stay);
			dispatcher.Register("KEYS_ADDED", gone);
			dispatcher.Register("DIAMONDS_ADDED", Listener("other"));
			dispatcher.Unregister("KEYS_ADDED", gone);

			dispatcher.Dispatch("KEYS_ADDED");

			Assert.Equal(new[] { "stay:KEYS_ADDED" }, calls);
		}

		[Fact]
		public void LowerPriorityRunsFirstAndEqualOnesKeepOrder()
		{
			// The listeners without a priority are expected between -1 and 5, and the two of them
			// run in the order they were registered.
			dispatcher.Register("E", Listener("late"), 5);
			dispatcher.Register("E", Listener("a"));
			dispatcher.Register("E", Listener("early"), -1);
			dispatcher.Register("E", Listener("b"));

			dispatcher.Dispatch("E");

			Assert.Equal(new[] { "early:E", "a:E", "b:E", "late:E" }, calls);
		}

		[Fact]
		public void CancelledEventStopsLaterListenersAndPlainEventCannotCancel()
		{
			dispatcher.Register("E", e => e.Cancel());
			dispatcher.Register("E", Listener("after"));

			dispatcher.Dispatch(new Event("E", true));

			Assert.Empty(calls);
			// An Event built without the cancellable flag is expected to throw when a listener
			// cancels it, and the exception comes out of Dispatch.
			Assert.Throws<InvalidOperationException>(() => dispatcher.Dispatch(new Event("E")));
		}

		[Fact]
		public void ChangesDuringADispatchApplyFromTheNextOne()
		{
			var second = Listener("second");
			dispatcher.Register("E", e =>
			{
				calls.Add("first");
				dispatcher.Unregister("E", second);
				dispatcher.Register("E", Listener("added"));
			});
			dispatcher.Register("E", second);
			dispatcher.Register("E", Listener("third"));

			dispatcher.Dispatch("E");

			// The expected list shows that the listener removed during the dispatch is already
			// skipped, while the one added during it is not called until a later dispatch.
			Assert.Equal(new[] { "first", "third:E" }, calls);
		}

		[Fact]
		public void EventIsHandledOnceEveryHeldHandlerLetsGo()
		{
			bool handled = false;
			Event held = null;
			// The handler calls HandleEnter and keeps the event, so the completion callback must
			// wait until the matching HandleExit below.
			dispatcher.Register("E", e => { e.HandleEnter(); held = e; });

			dispatcher.Dispatch(new Event("E", e => handled = true));
			Assert.False(handled);

			held.HandleExit();
			Assert.True(handled);
		}

		[Fact]
		public void RegisteringByAnUnknownPriorityKeyThrows()
		{
			var key = new object();
			// A key with no priority registered is rejected. After RegisterPriority maps the key
			// to -3, the keyed listener runs before the one at the default priority.
			Assert.Throws<ArgumentNullException>(() => dispatcher.Register("E", Listener("x"), key));

			dispatcher.RegisterPriority("E", -3, key);
			dispatcher.Register("E", Listener("plain"));
			dispatcher.Register("E", Listener("keyed"), key);
			dispatcher.Dispatch("E");

			Assert.Equal(new[] { "keyed:E", "plain:E" }, calls);
		}

		[Fact]
		public void SubjectEventReachesTheListenersOfThatEventAndSubjectOnly()
		{
			const uint opened = 0x7010, closed = 0x7011;
			object door = 0x01;
			// The key puts the event id in the upper 32 bits and subject 1 in the lower 32. Only
			// Notify(opened, door) is expected to build that key. The other event, and subject 0,
			// miss it.
			EvInt.Register((ulong)opened << 32 | 0x01, () => calls.Add("door opened"));

			EvInt.Notify(opened, door);
			EvInt.Notify(closed, door);
			EvInt.Notify(opened, 0x00);

			Assert.Equal(new[] { "door opened" }, calls);
		}
	}
}
