using System.Collections.Generic;
using GarraVel;

namespace AppTemplateMaxi
{
	/// <summary>
	/// Persistent object that updates every registered state machine (the app flow) once per frame.
	/// </summary>
	public class StateMachineTicker : MonoSingleton<StateMachineTicker>
	{
		private readonly List<StateMachine> _machines = new List<StateMachine>();

		public override void Init()
		{
			dontDestroyOnLoad = true;
			base.Init();
		}

		/// <summary>
		/// A null or already registered machine is ignored.
		/// </summary>
		public void Register(StateMachine machine)
		{
			if (machine == null || _machines.Contains(machine))
				return;

			_machines.Add(machine);
		}

		private void Update()
		{
			// Indexed so a machine registered during an update is ticked from the next frame on.
			for (int i = 0, count = _machines.Count; i < count; i++)
			{
				_machines[i].Update();
			}
		}
	}
}
