/*
 * Switches the current localization language to _Language when clicked or when ApplyLanguage is
 * called. It does this only if the manager reports that language as available; otherwise nothing
 * changes.
 */
using UnityEngine;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage")]
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        void OnClick ()
        {
            ApplyLanguage();
        }

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language, ignoreDisabled:true, applyRules:true))
                LocalizationManager.CurrentLanguage = _Language;

        }
    }
}
