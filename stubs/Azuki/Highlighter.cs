/*
 * Stand-in for the Azuki editor library's highlighters (Sgry.Azuki.Highlighter), written from the
 * program's calls. A KeywordHighlighter gives each character a CharClass from keyword sets,
 * enclosures (strings, block comments), line highlights (line comments) and regexes; digits
 * that start a word and that no rule took are numbers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Sgry.Azuki.Highlighter {

	public class KeywordHighlighter {
		class Rule {
			public string Open, Close;      // Close is null for a line highlight.
			public CharClass Klass;
			public bool Multiline, IgnoreCase;
			public char Escape;             // '\0' for none
		}

		readonly List<Rule> enclosures = new List<Rule>();
		readonly List<Rule> keywords = new List<Rule>();
		readonly List<KeyValuePair<Regex, CharClass[]>> regexes = new List<KeyValuePair<Regex, CharClass[]>>();

		public void AddKeywordSet(string[] words, CharClass klass, bool ignoreCase) {
			foreach (string w in words)
				if (w.Length > 0)
					keywords.Add(new Rule { Open = w, Klass = klass, IgnoreCase = ignoreCase });
		}

		public void AddEnclosure(string openToken, string closeToken, CharClass klass, bool multiline) {
			AddEnclosure(openToken, closeToken, klass, multiline, '\0', false);
		}

		/// <summary>An escape character makes the character after it part of the enclosure.</summary>
		public void AddEnclosure(string openToken, string closeToken, CharClass klass, bool multiline, char escapeChar, bool ignoreCase) {
			enclosures.Add(new Rule { Open = openToken, Close = closeToken, Klass = klass, Multiline = multiline, Escape = escapeChar, IgnoreCase = ignoreCase });
		}

		/// <summary>From the token to the end of its line.</summary>
		public void AddLineHighlight(string openToken, CharClass klass, bool ignoreCase) {
			enclosures.Add(new Rule { Open = openToken, Klass = klass, IgnoreCase = ignoreCase });
		}

		/// <summary>The whole match takes the class.</summary>
		public void AddRegex(Regex regex, CharClass klass) {
			regexes.Add(new KeyValuePair<Regex, CharClass[]>(regex, new CharClass[] { klass }));
		}

		/// <summary>Group n (from 1) takes the n-th class.</summary>
		public void AddRegex(Regex regex, CharClass[] groupKlasses) {
			var klasses = new CharClass[groupKlasses.Length + 1];
			klasses[0] = CharClass.Normal;
			groupKlasses.CopyTo(klasses, 1);
			regexes.Add(new KeyValuePair<Regex, CharClass[]>(regex, klasses));
		}

		/// <summary>
		/// Fills classes (one per character of text). Enclosures, line highlights and keywords
		/// are scanned from the left, the first one starting at a place winning; regexes then
		/// colour only characters still Normal, and numbers come last.
		/// </summary>
		internal void Highlight(string text, CharClass[] classes) {
			for (int i = 0; i < text.Length; ) {
				CharClass klass;
				int end = ScanAt(text, i, out klass);
				if (end < 0) { i++; continue; }
				Fill(classes, i, end, klass);
				i = Math.Max(end, i + 1);
			}
			foreach (var r in regexes)
				foreach (Match m in r.Key.Matches(text))
					for (int g = 0; g < r.Value.Length && g < m.Groups.Count; g++)
						if (r.Value[g] != CharClass.Normal && m.Groups[g].Success)
							for (int k = m.Groups[g].Index; k < m.Groups[g].Index + m.Groups[g].Length; k++)
								if (classes[k] == CharClass.Normal) classes[k] = r.Value[g];
			for (int i = 0; i < text.Length; i++) {
				if (classes[i] != CharClass.Normal || !char.IsDigit(text[i]) || (i > 0 && IsWordChar(text[i - 1]))) continue;
				int end = i;
				while (end < text.Length && (IsWordChar(text[end]) || text[end] == '.') && classes[end] == CharClass.Normal) end++;
				Fill(classes, i, end, CharClass.Number);
				i = end;
			}
		}

		// End of the token that starts at i and its class, or -1.
		int ScanAt(string text, int i, out CharClass klass) {
			klass = CharClass.Normal;
			foreach (Rule r in enclosures) {
				if (!StartsAt(text, i, r.Open, r.IgnoreCase)) continue;
				klass = r.Klass;
				int j = i + r.Open.Length;
				for (; j < text.Length; j++) {
					if (text[j] == '\r' || text[j] == '\n') {
						if (r.Close == null || !r.Multiline) return j;
					} else if (r.Escape != '\0' && text[j] == r.Escape) {
						j++;
					} else if (r.Close != null && StartsAt(text, j, r.Close, r.IgnoreCase)) {
						return j + r.Close.Length;
					}
				}
				return text.Length;
			}
			foreach (Rule r in keywords) {
				int end = i + r.Open.Length;
				if (StartsAt(text, i, r.Open, r.IgnoreCase)
					&& !(i > 0 && IsWordChar(text[i - 1]) && IsWordChar(r.Open[0]))
					&& !(end < text.Length && IsWordChar(text[end]) && IsWordChar(r.Open[r.Open.Length - 1]))) {
					klass = r.Klass;
					return end;
				}
			}
			return -1;
		}

		static bool StartsAt(string text, int i, string token, bool ignoreCase) {
			return i + token.Length <= text.Length
				&& string.Compare(text, i, token, 0, token.Length, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
		}

		static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

		static void Fill(CharClass[] classes, int begin, int end, CharClass klass) {
			for (int k = begin; k < end; k++) classes[k] = klass;
		}
	}

	/// <summary>Ready-made highlighters; each property builds a new one.</summary>
	public static class Highlighters {
		public static KeywordHighlighter Xml {
			get {
				var h = new KeywordHighlighter();
				h.AddEnclosure("<!--", "-->", CharClass.Comment, true);
				h.AddEnclosure("<![CDATA[", "]]>", CharClass.String, true);
				h.AddEnclosure("<?", "?>", CharClass.Macro, true);
				h.AddRegex(new Regex(@"</?([\w:.-]+)"), new[] { CharClass.ElementName });
				h.AddRegex(new Regex(@"([\w:.-]+)\s*=\s*(""[^""]*""|'[^']*')"), new[] { CharClass.Attribute, CharClass.AttributeValue });
				h.AddRegex(new Regex(@"&#?\w+;"), CharClass.Entity);
				return h;
			}
		}

		public static KeywordHighlighter Ini {
			get {
				var h = new KeywordHighlighter();
				h.AddLineHighlight(";", CharClass.Comment, false);
				h.AddLineHighlight("#", CharClass.Comment, false);
				h.AddRegex(new Regex(@"^[ \t]*(\[[^\]\r\n]*\])", RegexOptions.Multiline), new[] { CharClass.Heading });
				h.AddRegex(new Regex(@"^[ \t]*([^=\[\r\n][^=\r\n]*)=", RegexOptions.Multiline), new[] { CharClass.Property });
				return h;
			}
		}

		public static KeywordHighlighter Cpp {
			get {
				return CLike("#", "auto bool break case catch char class const continue default delete do double else enum extern false float for friend goto if inline int long namespace new nullptr operator private protected public return short signed sizeof static struct switch template this throw true try typedef typename union unsigned using virtual void volatile while");
			}
		}

		public static KeywordHighlighter CSharp {
			get {
				var h = CLike("#", "abstract as base bool break byte case catch char checked class const continue decimal default delegate do double else enum event explicit extern false finally fixed float for foreach get goto if implicit in int interface internal is lock long namespace new null object out override params private protected public readonly ref return sbyte sealed set short sizeof static string struct switch this throw true try typeof uint ulong unchecked unsafe ushort using var virtual void volatile while");
				h.AddEnclosure("@\"", "\"", CharClass.String, true);
				return h;
			}
		}

		public static KeywordHighlighter Java {
			get {
				return CLike(null, "abstract assert boolean break byte case catch char class const continue default do double else enum extends false final finally float for goto if implements import instanceof int interface long native new null package private protected public return short static super switch synchronized this throw throws transient true try void volatile while");
			}
		}

		public static KeywordHighlighter JavaScript {
			get {
				var h = CLike(null, "async await break case catch class const continue debugger default delete do else export extends false finally for function if import in instanceof let new null return super switch this throw true try typeof undefined var void while with yield");
				h.AddEnclosure("`", "`", CharClass.String, true, '\\', false);
				return h;
			}
		}

		public static KeywordHighlighter Ruby {
			get {
				var h = new KeywordHighlighter();
				h.AddEnclosure("=begin", "=end", CharClass.Comment, true);
				h.AddLineHighlight("#", CharClass.Comment, false);
				Strings(h);
				h.AddKeywordSet(Words("alias and begin break case class def defined? do else elsif end ensure false for if in module next nil not or redo require rescue retry return self super then true undef unless until when while yield"), CharClass.Keyword, false);
				return h;
			}
		}

		public static KeywordHighlighter Python {
			get {
				var h = new KeywordHighlighter();
				h.AddEnclosure("\"\"\"", "\"\"\"", CharClass.String, true, '\\', false);
				h.AddEnclosure("'''", "'''", CharClass.String, true, '\\', false);
				h.AddLineHighlight("#", CharClass.Comment, false);
				Strings(h);
				h.AddKeywordSet(Words("False None True and as assert async await break class continue def del elif else except finally for from global if import in is lambda nonlocal not or pass raise return try while with yield"), CharClass.Keyword, false);
				return h;
			}
		}

		// Comments, strings and characters of the C family; macro is the preprocessor line token.
		static KeywordHighlighter CLike(string macro, string words) {
			var h = new KeywordHighlighter();
			h.AddEnclosure("/*", "*/", CharClass.Comment, true);
			h.AddLineHighlight("//", CharClass.Comment, false);
			if (macro != null) h.AddLineHighlight(macro, CharClass.Macro, false);
			h.AddEnclosure("\"", "\"", CharClass.String, false, '\\', false);
			h.AddEnclosure("'", "'", CharClass.Character, false, '\\', false);
			h.AddKeywordSet(Words(words), CharClass.Keyword, false);
			return h;
		}

		static void Strings(KeywordHighlighter h) {
			h.AddEnclosure("\"", "\"", CharClass.String, false, '\\', false);
			h.AddEnclosure("'", "'", CharClass.String, false, '\\', false);
		}

		static string[] Words(string list) { return list.Split(' '); }
	}
}
