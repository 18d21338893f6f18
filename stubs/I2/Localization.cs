// Stand-in for the I2 Localization plug-in (I2.Loc): LocalizationManager, Localize and LocalizationParamsManager.
// No translation tables ship with the game, so a term translates to itself; "{[NAME]}" parameters are filled in
// from the LocalizationParamsManager on the localized object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>The translation of Term; the term itself when there is none.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string translation = Term;
            if (applyParameters && translation != null && localParametersRoot != null)
            {
                var parameters = localParametersRoot.GetComponent<LocalizationParamsManager>();
                if (parameters != null) translation = parameters.Apply(translation);
            }
            return translation;
        }
    }

    /// <summary>Shows the translation of its term in the Text on the same object.</summary>
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = string.Empty;

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize()
        {
            var text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(mTerm))
            {
                text.text = LocalizationManager.GetTranslation(mTerm, applyParameters: true, localParametersRoot: gameObject);
            }
        }
    }

    /// <summary>Named values substituted for "{[NAME]}" in the translations of its object.</summary>
    public class LocalizationParamsManager : MonoBehaviour
    {
        readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            parameters[ParamName] = ParamValue;
            if (localize)
            {
                var target = GetComponent<Localize>();
                if (target != null) target.OnLocalize();
            }
        }

        internal string Apply(string text)
        {
            foreach (var pair in parameters) text = text.Replace("{[" + pair.Key + "]}", pair.Value);
            return text;
        }
    }
}
