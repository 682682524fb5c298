using UnityEngine;

namespace I2.Loc {
    /// <summary>
    /// Script that exposes a simple and easy interface to  you so you can localize your game from code.
    /// Example: 
    ///   using I2.Loc;
    ///   
    ///   // If you want to have the terms as constant, then copy them from the inspector (to avoid typos)
    ///   const string TERM_HELLO = "Hello";   
    /// 
    ///   // to localize use
    ///   string text = ScriptLocalization.Get( TERM_HELLO );
    /// 
    ///   // To specify that a term is to be used on the GUI (so it is fixed to work on Arabic, Hebrew, and other RTL languages
    ///   string fixedTerm = ScriptLocalization.Get( TERM_HELLO, true );
    /// 
    /// </summary>
    public static class ScriptLocalization {
        /// <summary>
        /// Shortest form: no right-to-left fixing and a line length of 0.
        /// </summary>
        public static string Get (string Term) {
            return Get(Term, false, 0);
        }

        public static string Get (string Term, bool FixForRTL) {
            return Get(Term, FixForRTL, 0);
        }

        /// <summary>
        /// All overloads end here; FixForRTL set to true asks for the text prepared for GUI display
        /// in right-to-left languages.
        /// </summary>
        public static string Get (string Term, bool FixForRTL, int maxLineLengthForRTL) {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
        }
    }
}
