// Stands in for the Facebook SDK's Facebook.MiniJSON: a small JSON reader giving Dictionary<string, object>, List<object>, string, long, double, bool or null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			int i = 0;
			return json == null ? null : Read(json, ref i);
		}

		static object Read(string s, ref int i)
		{
			Skip(s, ref i);
			if (i >= s.Length)
				return null;
			if (s[i] == '{')
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				i++;
				Skip(s, ref i);
				if (s[i] == '}') { i++; return dict; }
				while (true)
				{
					string key = (string)Read(s, ref i);
					Skip(s, ref i);
					i++;
					dict[key] = Read(s, ref i);
					Skip(s, ref i);
					if (s[i++] == '}') return dict;
				}
			}
			if (s[i] == '[')
			{
				List<object> list = new List<object>();
				i++;
				Skip(s, ref i);
				if (s[i] == ']') { i++; return list; }
				while (true)
				{
					list.Add(Read(s, ref i));
					Skip(s, ref i);
					if (s[i++] == ']') return list;
				}
			}
			if (s[i] == '"')
			{
				StringBuilder b = new StringBuilder();
				while (s[++i] != '"')
				{
					if (s[i] != '\\') { b.Append(s[i]); continue; }
					char e = s[++i];
					if (e == 'u') { b.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
					else b.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
				}
				i++;
				return b.ToString();
			}
			int start = i;
			while (i < s.Length && ",]} \t\r\n".IndexOf(s[i]) < 0)
				i++;
			string word = s.Substring(start, i - start);
			if (word == "true") return true;
			if (word == "false") return false;
			if (word == "null") return null;
			long n;
			// A word with an exponent but no point, such as 1e5, fails the long parse and becomes
			// the double 100000 here, while the SDK's reader picks long or double by whether a
			// point is present and gives 0 for it.
			if (long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
			return double.Parse(word, CultureInfo.InvariantCulture);
		}

		static void Skip(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}
	}
}
