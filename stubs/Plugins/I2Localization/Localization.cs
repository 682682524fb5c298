// Replaces I2 Localization (I2.Loc): LocalizationManager and the Localize component, with the terms read from Resources/I2Languages.csv beside the program (header "Term,<language>,...", a row per term; an empty cell is no entry, and a term with no entry shows as itself).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static List<string> languages;
		static Dictionary<string, string[]> terms;
		static string current = "";

		static void Load()
		{
			if (languages != null) return;
			languages = new List<string>();
			terms = new Dictionary<string, string[]>();
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
			if (!File.Exists(path)) return;
			string[] lines = File.ReadAllLines(path);
			for (int i = 0; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split(',');
				if (i == 0) languages.AddRange(cells);
				else if (cells[0].Length > 0) terms[cells[0]] = cells;
			}
			if (languages.Count > 0) languages.RemoveAt(0);
			if (languages.Count > 0) current = languages[0];
		}

		// setting a language the file lacks changes nothing; a change relocalizes every enabled Localize
		public static string CurrentLanguage
		{
			get { Load(); return current; }
			set
			{
				string lang = Supported(value, true);
				if (lang == null || lang == current) return;
				current = lang;
				Localize.nowNeedsDynamic = Array.IndexOf(Localize.dynamicFontLanguages, lang) >= 0;
				Localize.LocalizeAll();
			}
		}

		// applyRules: a language also matches one of the file's that differs only by its region, "Spanish" for "Spanish (Castilian)"
		public static bool HasLanguage(string language, bool ignoreDisabled = true, bool applyRules = true)
		{
			return Supported(language, applyRules) != null;
		}
		static string Supported(string language, bool applyRules)
		{
			Load();
			if (language == null || languages.Contains(language)) return language;
			return applyRules ? languages.Find(l => Base(l) == Base(language)) : null;
		}
		static string Base(string language)
		{
			int p = language.IndexOf(" (");
			return p < 0 ? language : language.Substring(0, p);
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0)
		{
			string text;
			return TryGet(Term, out text) ? text : Term;
		}
		internal static bool TryGet(string term, out string text)
		{
			Load();
			string[] row;
			int col = languages.IndexOf(current) + 1;
			text = term != null && col > 0 && terms.TryGetValue(term, out row) && col < row.Length ? row[col] : "";
			return text.Length > 0;
		}
	}

	// shows its term's text on the tk2dTextMesh and/or TextMesh of its object
	public class Localize : MonoBehaviour
	{
		// true while the current language is written in glyphs the bitmap fonts lack
		public static bool nowNeedsDynamic;
		internal static readonly string[] dynamicFontLanguages = { "Russian", "Japanese", "Korean", "Chinese (Simplified)", "Chinese (Traditional)" };
		static readonly List<Localize> enabledOnes = new List<Localize>();
		public string Term;

		void OnEnable()
		{
			enabledOnes.Add(this);
			Apply();
		}
		void OnDisable() { enabledOnes.Remove(this); }
		internal static void LocalizeAll()
		{
			foreach (Localize l in enabledOnes.ToArray()) l.Apply();
		}

		// false when the term has no text in the current language (the term itself is shown)
		public bool SetTerm(string primary, string secondary = null)
		{
			Term = primary;
			return Apply();
		}
		public void OnLocalize(bool Force = false) { Apply(); }

		bool Apply()
		{
			if (string.IsNullOrEmpty(Term)) return false;
			string text;
			bool has = LocalizationManager.TryGet(Term, out text);
			if (!has) text = Term;
			tk2dTextMesh tk = GetComponent<tk2dTextMesh>();
			if (tk != null) tk.text = text;
			TextMesh tm = GetComponent<TextMesh>();
			if (tm != null) tm.text = text;
			return has;
		}
	}
}
