using System;

namespace Stories
{
    /// <summary>
    /// This class is used as an equivalent of the Inkle Engine Value class
    /// It doesn't contain all the values described in the Value class, we just need a few of them
    /// </summary>
    [Serializable]
    public class VariableGameStateData
    {
        /// <summary>
        /// The value is held as a string whatever the story variable's type, so readers must
        /// convert it.
        /// </summary>
        public string name;
        public string value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Stories.VariableGameStateData"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public VariableGameStateData(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
