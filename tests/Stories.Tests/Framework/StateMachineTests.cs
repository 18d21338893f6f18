/*
 * Builds a three-state machine, loading to menu to game, with two transitions. xUnit creates a new
 * instance for each test, so every test gets a fresh machine and trace. Each state logs its enter,
 * exit and update callbacks into trace, and the menu-to-game transition logs its own action, so
 * the tests can check the exact order of calls.
 */
using System;
using System.Collections.Generic;
using GarraVel;
using Xunit;

namespace Stories.Tests.Framework
{
	public class StateMachineTests
	{
		readonly StateMachine machine = new StateMachine();
		readonly State loading, menu, game;
		readonly Transition toMenu, toGame;
		readonly List<string> trace = new List<string>();

		public StateMachineTests()
		{
			// The first state created for the machine is the one that Enter() without a name
			// starts in, as the tests expect "loading".
			loading = Traced(new State(machine, "loading"));
			menu = Traced(new State(machine, "menu"));
			game = Traced(new State(machine, "game"));
			toMenu = new Transition(loading, menu);
			toGame = new Transition(menu, game);
			toGame.onTransition = () => trace.Add("menu->game");
		}

		State Traced(State state)
		{
			state.onEnter = () => trace.Add("enter " + state.name);
			state.onExit = () => trace.Add("exit " + state.name);
			state.onUpdate = () => trace.Add("update " + state.name);
			return state;
		}

		[Fact]
		public void MachineMovesAlongItsTransitions()
		{
			int changes = 0;
			machine.onStateChanged = () => changes++;

			machine.Enter();
			toMenu.Perform();
			machine.Update();
			toGame.Perform();

			Assert.Equal("game", machine.CurrentStateName);
			// There are three changes: the initial Enter and the two transitions, and Update does
			// not count as one. The trace shows that a transition runs exit, then its own action,
			// then enter.
			Assert.Equal(3, changes);
			Assert.Equal(new[] { "enter loading", "exit loading", "enter menu", "update menu", "exit menu", "menu->game", "enter game" }, trace);
		}

		[Fact]
		public void TransitionOfAStateThatIsNotCurrentDoesNothing()
		{
			machine.Enter();
			// toGame leaves from menu while loading is current, so Perform does nothing.
			toGame.Perform();

			Assert.Equal("loading", machine.CurrentStateName);
		}

		[Fact]
		public void EnteringByNameStartsThereAndUnknownNameThrows()
		{
			// An unknown name throws before any state is entered, and the machine can still be
			// entered by a valid name afterwards.
			Assert.Throws<ArgumentException>(() => machine.Enter("credits"));

			machine.Enter("menu");

			Assert.Same(menu, machine.CurrentState);
			Assert.Same(game, machine.GetState("game"));
		}

		[Fact]
		public void ExitLeavesTheCurrentStateAndForgetsStoredValues()
		{
			machine.Enter();
			machine.StoreValue("book", "b1");
			Assert.Equal("b1", machine.GetObject<string>("book"));

			machine.Exit();

			Assert.Null(machine.CurrentState);
			Assert.Contains("exit loading", trace);
			// Exit clears the values stored on the machine as well as the current state.
			Assert.Null(machine.GetObject<string>("book"));
		}

		[Fact]
		public void SecondStateCannotEnterWhileOneIsCurrent()
		{
			machine.Enter();

			// Entering a second state directly while another is current throws, rather than
			// switching states.
			Assert.Throws<InvalidOperationException>(() => menu.Enter());
		}
	}
}
