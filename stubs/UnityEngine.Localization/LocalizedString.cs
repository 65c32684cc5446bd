// Stand-in for the Localization package (UnityEngine.Localization): a localized string names an
// entry (a term) of the game's term table and is read in the current language through I2.Loc's
// LocalizationManager, which holds that table.
using System;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] string m_TableEntryReference;

        public string GetLocalizedString()
        {
            return I2.Loc.LocalizationManager.GetTermTranslation(m_TableEntryReference);
        }
    }
}
