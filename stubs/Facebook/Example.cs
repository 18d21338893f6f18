// Stand-in for the Facebook SDK for Unity's example scenes (Facebook.Unity.Example): ConsoleBase and MenuBase,
// the immediate-mode menu base the copied example pages derive from.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        /// <summary>Text of the last answer handled.</summary>
        protected string LastResponse { get; set; }

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
            GUILayout.EndHorizontal();
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) LastResponse = "Null Response";
            else if (!string.IsNullOrEmpty(result.Error)) LastResponse = "Error Response:\n" + result.Error;
            else if (result.Cancelled) LastResponse = "Cancelled Response:\n" + result.RawResult;
            else LastResponse = "Success Response:\n" + result.RawResult;
            Debug.Log(LastResponse);
        }
    }

    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected void OnGUI()
        {
            GetGui();
        }
    }
}
