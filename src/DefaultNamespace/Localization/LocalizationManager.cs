using UnityEngine;

namespace DefaultNamespace.Localization
{
    /// <summary>
    /// Handles language selection and persistence.
    /// </summary>
    public static class LocalizationManager
    {
        private const string PreferenceKey = "Language";

        public static bool IsEnglish => CurrentLanguage == "en_US";

        public static string CurrentLanguage
        {
            get
            {
                // With no saved choice, a Russian system language gives ru_RU; any other gives
                // en_US.
                string fallback = Application.systemLanguage == SystemLanguage.Russian ? "ru_RU" : "en_US";
                return PlayerPrefs.GetString(PreferenceKey, fallback);
            }
        }

        /// <summary>
        /// Saves selected language to PlayerPrefs.
        /// </summary>
        public static void SetLanguage(string language)
        {
            // Any value other than en_US is stored as ru_RU, so only these two codes are ever
            // saved.
            PlayerPrefs.SetString(PreferenceKey, language == "en_US" ? "en_US" : "ru_RU");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns UI text for the current language only.
        /// </summary>
        public static string Text(string russian, string english) => IsEnglish ? english : russian;
    }
}
