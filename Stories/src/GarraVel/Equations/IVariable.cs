namespace GarraVel.Equations
{
    /// <summary>
    /// A named boolean or integer variable that equations read and assign.
    /// </summary>
    public interface IVariable
    {
        /// <summary> True when both variables hold the same kind of value. </summary>
        bool CompareType(IVariable other);

        bool IsBoolean();

        bool IsInteger();

        bool GetBoolValue();

        int GetIntValue();

        void SetBoolValue(bool value);

        void SetIntValue(int value);
    }
}
