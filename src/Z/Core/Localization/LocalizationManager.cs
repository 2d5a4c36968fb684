using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using Z.Data;

namespace Z.Core.Localization
{
    /// <summary>
    /// Serves the texts of the Localization table (a row per id, then a column per language in the
    /// order of ELanguageType) in the current language, and tells listeners when it changes.
    /// </summary>
    public class LocalizationManager
    {
        /// <summary>
        /// The languages of the settings dropdown, in its order; each value is the table column.
        /// </summary>
        public enum ELanguageType
        {
            English = 1,
            ChineseSimplified = 2
        }

        private readonly Dictionary<uint, string[]> _texts = new Dictionary<uint, string[]>();

        public ELanguageType CurrentLanguage { get; private set; } = ELanguageType.English;

        public UnityAction<ELanguageType> OnLanguageChangeCallback;

        public void Awake()
        {
            foreach (string[] row in DataManager.Instance.GetTable("Localization"))
            {
                // The header row has no number in its first column.
                if (uint.TryParse(row[0], out uint id)) _texts[id] = row;
            }
        }

        public string GetLocalization(uint id)
        {
            if (_texts.TryGetValue(id, out string[] row) && (int)CurrentLanguage < row.Length)
            {
                return row[(int)CurrentLanguage];
            }

            Debug.LogWarning($"No {CurrentLanguage} text for id {id}");
            return string.Empty;
        }

        public void SetCurrentLanguage(ELanguageType language)
        {
            CurrentLanguage = language;
            OnLanguageChangeCallback?.Invoke(language);
        }

        /// <summary>
        /// A new game starts in the system's language when the table has it, else in English.
        /// </summary>
        public void OnSetDefultLanguage()
        {
            SetCurrentLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh"
                ? ELanguageType.ChineseSimplified
                : ELanguageType.English);
        }
    }
}
