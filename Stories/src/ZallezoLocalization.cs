using UnityEngine;
using UnityEngine.UI;
using BranoVex.Unity;
using Stories;

/// <summary>
/// Sets the sibling Text from the Zallezo key on Awake, falling back to the key name when
/// fallbackText is empty.
/// </summary>
public class ZallezoLocalization : MonoBehaviour 
{
    public LocalizationKeys localizationKey;
    public string fallbackText;
    public string[] localizationParameters;

    /// <summary>
    /// Needs a Text component on the same GameObject.
    /// </summary>
    Text textComponent;

    void Awake()
    {
        textComponent = GetComponent<Text>();

        Localize();
    }

    public void Localize()
    {
        // Before Zallezo initializes, the text is left as it is. Localize must be called again
        // later to apply the translation.
        if(Zallezo.Initialized)
        {
            // A parameter list with no entries uses the overloads without parameters; a null array
            // would throw here.
            if(localizationParameters.Length > 0)
            {
                if (string.IsNullOrEmpty(fallbackText))
                {
                    textComponent.text = Zallezo.GetString(localizationKey.ToString(), localizationKey.ToString(), localizationParameters as object[]);
                }
                else
                {
                    textComponent.text = Zallezo.GetString(localizationKey.ToString(), fallbackText, localizationParameters as object[]);
                }
                
            }
            else
            {
                if (string.IsNullOrEmpty(fallbackText))
                {
                    textComponent.text = Zallezo.GetString(localizationKey.ToString(), localizationKey.ToString());
                }
                else
                {
                    textComponent.text = Zallezo.GetString(localizationKey.ToString(), fallbackText);
                }
            }
        }
        else
        {
            Debug.LogWarning("Cant localize " + localizationParameters + " on object " + name + ". Zallezo not initialized!");
        }
    }
}
