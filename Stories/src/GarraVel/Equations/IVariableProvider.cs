namespace GarraVel.Equations
{
    /// <summary>
    /// Looks up the variables an EquationSolver works on.
    /// </summary>
    public interface IVariableProvider
    {
        /// <summary> The variable of that name, or null when there is none. </summary>
        IVariable GetVariable(string name);
    }
}
