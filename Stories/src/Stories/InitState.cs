/*
 * A state that performs its onInitComplete transition as soon as it is entered.
 */
namespace Stories
{
	using GarraVel;

	public class InitState : State
	{
		public Transition onInitComplete;

		public InitState(
			StateMachine machine, 
			GameComponents gameComponents)
			: base(machine, "InitState")
		{
		}

		protected override void OnEnter()
		{
			base.OnEnter();
			onInitComplete.Perform();
		}
	}
}
