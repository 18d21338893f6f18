/*
 * Runs a group of states with at most one of them current. Enter starts the machine in its first
 * or named state, Update passes each tick to the current state, and Exit leaves that state and
 * clears the machine's data. States report their own entry and exit through StateDidEnter and
 * StateWillExit, which keep track of the current state and reject a second entry. A keyed value
 * cache lets states pass data to each other while the machine is active. A reflection helper picks
 * the public constructor with the most parameters.
 */
#define ENABLE_INTEGRITY_TESTS

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GarraVel
{
	public class StateMachine : StatObject
	{
		public delegate void Delegate();
		private TaggedGameLog log;
		private List<State> states = new List<State>(2);
		/// <summary>
		/// Holds only named states, and Dictionary.Add throws if two states share a name.
		/// </summary>
		private Dictionary<string, State> statesByNames = new Dictionary<string, State>();
		/// <summary>
		/// Shared by the states until Exit clears it.
		/// </summary>
		private Dictionary<object, object> cache = new Dictionary<object, object>();
		private bool active;
		private State current;
		public StateMachine.Delegate onEnter;
		public StateMachine.Delegate onExit;
		public StateMachine.Delegate onUpdate;
		public StateMachine.Delegate onStateChanged;
		private string _name;
		private bool wasChecked;
		
		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				if (!string.Equals(_name, value)) {
					_name = value;
				}
			}
		}

		public string CurrentStateName
		{
			get
			{
				return (current != null) ? current.name : string.Empty;
			}
		}

		public State CurrentState
		{
			get
			{
				return current;
			}
		}

		public void StoreValue(object key, object value)
		{
			if (cache.ContainsKey(key)) {
				cache[key] = value;
			} else {
				cache.Add(key, value);
			}
		}

		public void CleanValue(object key)
		{
			if (cache.ContainsKey(key)) {
				cache.Remove(key);
			}
		}

		/// <summary>
		/// Returns null if the key is missing or the stored value isn't a T, and removes a present
		/// entry in both cases; for example, a string stored under "k" and popped as a List gives
		/// null and the entry is gone.
		/// </summary>
		public T PopObject<T>(object key) where T : class
		{
			if (cache.ContainsKey(key)) {
				T result = cache[key] as T;
				CleanValue(key);
				return result;
			}
			return (T)((object)null);
		}

		/// <summary>
		/// Uses a direct cast, which throws InvalidCastException when the stored value isn't a T; a
		/// missing key gives default(T).
		/// </summary>
		public T PopStruct<T>(object key)
		{
			if (cache.ContainsKey(key)) {
				T result = (T)cache[key];
				CleanValue(key);
				return result;
			}
			return default(T);
		}

		public T GetObject<T>(object key) where T : class
		{
			if (cache.ContainsKey(key)) {
				return cache[key] as T;
			}
			return (T)((object)null);
		}

		public T GetStruct<T>(object key)
		{
			if (cache.ContainsKey(key)) {
				return (T)cache[key];
			}
			return default(T);
		}

		/// <summary>
		/// The first state added becomes the start state for Enter() without a name.
		/// </summary>
		public void Add(State state)
		{
			states.Add(state);
			state.parent = this;
			if (!string.IsNullOrEmpty(state.name)) {
				statesByNames.Add(state.name, state);
			}
		}

		public State GetState(string name)
		{
			State result = null;
			statesByNames.TryGetValue(name, out result);
			return result;
		}

		/// <summary>
		/// Needs at least one state. Integrity checks run before onEnter, and active is set before
		/// the state enters so the state's transitions start in a running machine.
		/// </summary>
		public void Enter()
		{
			if (!active) {
				PerformIntegrityTests();
				if (onEnter != null) {
					onEnter();
				}
				active = true;
				states[0].Enter();
			}
		}

		/// <summary>
		/// Matches names by ordinal comparison in add order and throws ArgumentException if no
		/// state has that name.
		/// </summary>
		public void Enter(string initialStateName)
		{
			if (!active) {
				if (string.IsNullOrEmpty(initialStateName)) {
					throw new ArgumentNullException("Missing state name.");
				}
				State state = null;
				int i = 0;
				int count = states.Count;
				while (i < count) {
					if (string.Equals(states[i].name, initialStateName, StringComparison.Ordinal)) {
						state = states[i];
						break;
					}
					i++;
				}
				if (state == null) {
					throw new ArgumentException("Invalid state name.");
				}
				if (onEnter != null) {
					onEnter();
				}
				active = true;
				state.Enter();
			}
		}

		public void Exit()
		{
			if (active) {
				// Cleared first so that nested Exit calls do nothing; a state must be current at
				// this point.
				active = false;
				current.Exit();
				if (onExit != null) {
					onExit();
				}
				// Cleared after onExit, so that hook can still read stored values.
				cache.Clear();
			}
		}

		public void Update()
		{
			if (active) {
				if (onUpdate != null) {
					onUpdate();
				}
				current.Update();
			}
		}

		public void StateDidEnter(State state)
		{
			if (state == null) {
				throw new ArgumentNullException("state");
			}
			// A transition exits its source before it enters its target, so current is null by the
			// time the target reports its entry.
			if (current == null) {
				current = state;
				if (onStateChanged != null) {
					onStateChanged();
				}
			} else {
				throw new InvalidOperationException(string.Format("Can't enter state '{0}'. Other state ('{1}') is currently active.", state.name, current.name));
			}
		}

		public void StateWillExit(State state)
		{
			if (state == null) {
				throw new ArgumentNullException("state");
			}
			// Compares references so that exiting a state that isn't current leaves current
			// unchanged.
			if (object.ReferenceEquals(current, state)) {
				current = null;
			}
		}

		/// <summary>
		/// Compiled only when ENABLE_INTEGRITY_TESTS is defined, as it is at the top of this file.
		/// It runs once per machine, and each state checks itself only while inactive.
		/// </summary>
		[Conditional("ENABLE_INTEGRITY_TESTS")]
		private void PerformIntegrityTests()
		{
			if (wasChecked) {
				return;
			}
			int i = 0;
			int count = states.Count;
			while (i < count) {
				states[i].CheckIntegrity();
				i++;
			}
			wasChecked = true;
		}

		#region GarraVelLogging
		[Conditional("GF_GAME_LOG")]
		private void InitializeLog()
		{
			if (!string.IsNullOrEmpty(_name)) {
				log = new TaggedGameLog(LogPriority.Debug, new string[]
				{
				"gf",
				"StateMachine",
				_name
				});
			} else {
				log = new TaggedGameLog(LogPriority.Debug, new string[]
				{
				"gf",
				"StateMachine"
				});
			}
		}

		[Conditional("GF_GAME_LOG")]
		private void Log(string message)
		{
		}

		[Conditional("GF_GAME_LOG")]
		private void Log(string format, params object[] args)
		{
		}

		[Conditional("GF_GAME_LOG")]
		public void LogError(string message)
		{
		}

		[Conditional("GF_GAME_LOG")]
		public void LogError(string format, params object[] args)
		{
		}

		#endregion
		public override string ToString()
		{
			return string.Format("[StateMachine: name='{0}' CurrentStateName='{1}']", _name, CurrentStateName);
		}

		/// <summary>
		/// Returns the public instance constructor with the most parameters, and the first one wins
		/// a tie: for constructors with 0, 2 and 2 parameters, the first 2-parameter constructor is
		/// returned. A type whose only constructor has no parameters gives null, with _params left
		/// null.
		/// </summary>
		public static ConstructorInfo GetSupremeConstructor(string className, out ParameterInfo[] _params)
		{
			_params = null;
			if (string.IsNullOrEmpty(className)) {
				return null;
			}

			Type type = ReflectionUtils.FindType(className);
			if (type != null) {
				ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
				if (constructors != null && constructors.Length > 0) {
					int num = 0;
					ConstructorInfo result = null;
					foreach (ConstructorInfo constructorInfo in constructors) {
						ParameterInfo[] parameters = constructorInfo.GetParameters();
						if (parameters.Length > num) {
							num = parameters.Length;
							result = constructorInfo;
							_params = parameters;
						}
					}
					return result;
				}
				// Logged only when the type is found but has no public instance constructors.
				Debug.LogError(("No constructors found in " + className));
			}
			return null;
		}
	}
}
