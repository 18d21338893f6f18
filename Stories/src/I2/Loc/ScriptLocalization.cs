/*
 * Exposes fixed localization keys as static string properties. Each read calls
 * LocalizationManager.GetTranslation with its key, and nothing is cached here, so every access
 * asks the manager again.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>
        /// Each property's name matches its key string exactly. Renaming a property does not change
        /// the key that is looked up.
        /// </summary>
        public static string BOOKVIEWER_MYBOOK { get { return LocalizationManager.GetTranslation("BOOKVIEWER_MYBOOK"); } }
        public static string GAMEPLAY_CUSTOMIZATION_CATEGORY_CLOTHES { get { return LocalizationManager.GetTranslation("GAMEPLAY_CUSTOMIZATION_CATEGORY_CLOTHES"); } }
        public static string GAMEPLAY_CUSTOMIZATION_CATEGORY_HAIR { get { return LocalizationManager.GetTranslation("GAMEPLAY_CUSTOMIZATION_CATEGORY_HAIR"); } }
        public static string GAMEPLAY_CUSTOMIZATION_CATEGORY_HEAD { get { return LocalizationManager.GetTranslation("GAMEPLAY_CUSTOMIZATION_CATEGORY_HEAD"); } }
        public static string GAMEPLAY_CUSTOMIZATION_CONFIRM_MESSAGE { get { return LocalizationManager.GetTranslation("GAMEPLAY_CUSTOMIZATION_CONFIRM_MESSAGE"); } }
        public static string BOOKVIEWER_UPDATEDBOOK { get { return LocalizationManager.GetTranslation("BOOKVIEWER_UPDATEDBOOK"); } }
    }
}
