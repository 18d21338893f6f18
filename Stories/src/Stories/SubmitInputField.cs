using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// The name-entry field of the customization box.
    /// </summary>
    public class SubmitInputField : InputField
    {
    }
}
