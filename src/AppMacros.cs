/*
 * Reads, adds, replaces and removes macros written inside free-text comments as %key[body], where
 * a body may hold semicolon-separated sub=value pairs. Patterns built from MacroKey and SubKey
 * names locate them, and Find underlies every lookup, test and edit; edits return a new string and
 * leave the input alone. A backslash protects the delimiter characters, so values go through
 * Escape or EscapeA before being stored and Unescape after being read. Typed getters turn a found
 * value into an int, bool, hour span, Encoding or Regex, or return the caller's default. Feed
 * parsers build IncludeSet and ReplaceSet lists, and Compare with CheckPostAction decides which
 * follow-up work a changed comment needs.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace iCBM3
{
    //========================================================================================
	// Favorite/Memo/URL æ‹¡å¼µãƒ‡ãƒ¼ã‚¿ç®¡ç† Macros

    public class Macros
    {
        #region [Fields]

        /// <summary>
        /// IgnoreCase lets key names match in any case, and Singleline lets a body span line
        /// breaks. Only the macro and escape-key patterns and the Find family use these options.
        /// </summary>
        private static RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// Group 1 is the key name and group 2 is the body up to the first ']' with no backslash
        /// before it, so "%tags[a\]b]" yields body "a\]b".
        /// </summary>
        private static Regex rex_macro = new Regex(@"%(\w+?)\[(.*?)(?<!\\)\]", options);
        /// <summary>
        /// Splits on ';' not preceded by a backslash, with group 1 as each piece; the '$' branch
        /// catches the last piece and can also give an empty match at the end, which GetTags drops.
        /// </summary>
        private static Regex rex_tags  = new Regex(@"(.*?)(?<!\\)(;|$)");
        private static Regex rex_escape = new Regex(@"([\[\]=/;])");
        private static Regex rex_escapeA = new Regex(@"(type|keyword|path|tree|url|xml)(=)", options);
        /// <summary>
        /// Undoes both escape forms and also accepts an escaped '%', which Escape itself never
        /// produces.
        /// </summary>
        private static Regex rex_unescape = new Regex(@"\\([\[\]=/;%])");
        /// <summary>
        /// Each run of digits and dots is one number candidate for GetSpan; a sign is not captured
        /// here.
        /// </summary>
        private static Regex rex_span = new Regex(@"[0-9.]+");

        #endregion

        #region [Pattern and Template]

        /// <summary>
        /// Group 1 is the body; the lazy match stops at the first unescaped ']'.
        /// </summary>
        public static string MacroPattern(MacroKey inKey)
        {
            return string.Format(@"%{0}\[(.*?)(?<!\\)\]", inKey.ToString());
        }

        public static string MacroTemplate(MacroKey inKey, string inValue)
        {
            return string.Format("%{0}[{1}]", inKey.ToString(), inValue);
        }

        /// <summary>
        /// Group 1 is the text between "sub=" and the next unescaped ';', and the empty branch
        /// matches "sub=;" as an empty value. A terminating ';' is required, so callers append one.
        /// </summary>
        public static string SubPattern(SubKey inSub)
        {
            return string.Format(@"{0}=(|.*?[^\\]);", inSub.ToString());
        }

        public static string SubTemplate(MacroKey inKey, SubKey inSub, string inValue)
        {
            // Builds a complete new macro holding a single pair, for example "%check[url=x]".
            return string.Format("%{0}[{1}={2}]", inKey.ToString(), inSub.ToString(), inValue);
        }

        public static string SubTemplate(SubKey inSub, string inValue)
        {
            // Produces ";sub=value" for insertion at the end of an existing macro body.
            return string.Format(";{0}={1}", inSub.ToString(), inValue);
        }

        #endregion

        #region [Escape/Unescape]

        /// <summary>
        /// Puts a backslash before each of [ ] = / ;, so "a=b;c" becomes "a\=b\;c". Null is
        /// returned unchanged.
        /// </summary>
        public static string Escape(string inText)
        {
            if (inText == null)
            {
                return inText;
            }
            return rex_escape.Replace(inText, @"\$1");
        }

        /// <summary>
        /// A lighter escape: only an '=' that follows one of the listed sub names is escaped, plus
        /// every ';'. For example "url=x;y" becomes "url\=x\;y", while brackets and slashes stay as
        /// they are.
        /// </summary>
        public static string EscapeA(string inText)
        {
            if (inText == null)
            {
                return inText;
            }
            return rex_escapeA.Replace(inText, @"$1\$2").Replace(";", @"\;");
        }

        public static string Unescape(string inText)
        {
            if (inText == null)
            {
                return inText;
            }
            return rex_unescape.Replace(inText, @"$1");
        }

        #endregion

        #region [Find]

        /// <summary>
        /// Never returns null; callers must check Success.
        /// </summary>
        public static Match Find(string inText, string inPattern)
        {
            return Regex.Match(inText, inPattern, options);
        }

        public static Match Find(string inText, MacroKey inKey)
        {
            return Find(inText, MacroPattern(inKey));
        }

        public static Match Find(string inText, SubKey inSub)
        {
            // The added ';' lets the last pair, which has no semicolon of its own, match. Match
            // indexes still line up with inText because the semicolon is appended at the end.
            return Find(inText + ";", SubPattern(inSub));
        }

        #endregion

        #region [Append/Replace/Remove]

        /// <summary>
        /// Walks the inKey macros from last to first and returns the absolute index just after the
        /// last inSub value in the latest macro that has one, setting both. In
        /// "%check[url=a;keyword=b]" with url, the body starts at 7 and the value sits at body
        /// offset 4 with length 1, so the result is 12. With no such pair the result is the body
        /// end of the first macro, or -1 when there is no macro at all.
        /// </summary>
        public static int FindLast(string inText, MacroKey inKey, SubKey inSub, out bool both)
        {
            int si = -1;
            both = false;

            MatchCollection mc1 = Regex.Matches(inText, MacroPattern(inKey), options);
            if (mc1.Count > 0)
            {
                MatchCollection mc2;
                for (int i = mc1.Count - 1; i >= 0; i--)
                {
                    si = mc1[i].Groups[1].Index;
                    mc2 = Regex.Matches(mc1[i].Groups[1].Value + ";", SubPattern(inSub), options);
                    if (mc2.Count > 0)
                    {
                        both = true;
                        si += mc2[mc2.Count - 1].Groups[1].Index + mc2[mc2.Count - 1].Groups[1].Length;
                        break;
                    }
                    si += mc1[i].Groups[1].Length;
                }
            }
            return si;
        }

        public static string Append(string inComment, string inText)
        {
            string str = inComment;
            // An empty comment gets the text with no separator; otherwise a CRLF is added unless
            // one is already there.
            if (str.Length > 0 && !str.EndsWith("\r\n"))
            {
                str += "\r\n";
            }
            return str + inText;
        }

        public static string Append(string inComment, MacroKey inKey, string inValue)
        {
            return Append(inComment, MacroTemplate(inKey, inValue));
        }

        public static string Append(string inComment, MacroKey inKey, SubKey inSub, string inValue)
        {
            // The pair is added to the first macro of inKey even if that sub is already present,
            // so a repeat can appear; Replace is the method that overwrites.
            Match res = Find(inComment, inKey);
            if (res.Success)
            {
                return inComment.Insert(res.Groups[1].Index + res.Groups[1].Length, SubTemplate(inSub, inValue));
            }
            else
            {
                return Append(inComment, SubTemplate(inKey, inSub, inValue));
            }
        }

        public static string Replace(string inComment, MacroKey inKey, string inValue)
        {
            // Only the first macro's body is swapped, and inValue is inserted as given, so the
            // caller must escape it.
            Match res = Find(inComment, inKey);
            if (res.Success)
            {
                return inComment.Remove(res.Groups[1].Index, res.Groups[1].Length)
                                .Insert(res.Groups[1].Index, inValue);
            }
            else
            {
                return Append(inComment, inKey, inValue);
            }
        }

        public static string Replace(string inComment, MacroKey inKey, SubKey inSub, string inValue)
        {
            int ch1;
            // Macros are scanned in order, and only the first one holding inSub is changed. Its
            // absolute offset is the body index plus the value index inside the body. When none
            // holds it, the pair is appended to the first macro or to a new one.
            for (Match res1 = Find(inComment, inKey); res1.Success; res1 = res1.NextMatch())
            {
                Match res2 = Find(res1.Groups[1].Value, inSub);
                if (res2.Success)
                {
                    ch1 = res1.Groups[1].Index + res2.Groups[1].Index;
                    return inComment.Remove(ch1, res2.Groups[1].Length).Insert(ch1, inValue);
                }
            }
            return Append(inComment, inKey, inSub, inValue);
        }

        public static string Remove(string inComment, MacroKey inKey)
        {
            // Trim only removes whitespace at the ends; line breaks that separated removed macros
            // from other text remain inside.
            return Regex.Replace(inComment, MacroPattern(inKey), "", options).Trim();
        }

        public static string RemoveAll(string inComment)
        {
            return rex_macro.Replace(inComment, "").Trim();
        }

        public static string RemoveExcept(string inComment, string inKeys)
        {
            // inKeys is a regular expression tried against each macro's key name, unanchored and
            // case-insensitive. With "tags|feed", %tags[...] and %feed[...] are kept and all other
            // macros are dropped; text outside macros is kept.
            Regex rex = new Regex(inKeys, RegexOptions.IgnoreCase);
            return rex_macro.Replace(
                        inComment,
                        new MatchEvaluator(
                            delegate(Match m)
                            {
                                return (rex.IsMatch(m.Groups[1].Value) ? m.Value : "");
                            })).Trim();
        }

        #endregion

        #region [Exists]

        public static bool Exists(string inComment, MacroKey inKey)
        {
            return Find(inComment, inKey).Success;
        }

        public static bool Exists(string inComment, MacroKey inKey, SubKey inSub)
        {
            // True when any inKey macro, not only the first, contains inSub.
            for (Match m = Find(inComment, inKey); m.Success; m = m.NextMatch())
            {
                if (Find(m.Groups[1].Value, inSub).Success)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool Exists(string inText, SubKey inSub)
        {
            return Find(inText, inSub).Success;
        }

        #endregion
        
        #region [GetString]

        public static string GetString(string inComment, MacroKey inKey, string initial)
        {
            Match m = Find(inComment, inKey);
            if (!m.Success)
            {
                return initial;
            }
            // The body is returned raw, with escapes still in place.
            return m.Groups[1].Value;
        }

        public static string GetString(string inComment, MacroKey inKey, SubKey inSub, string initial)
        {
            // Returns the first inSub value found, searching macros in order.
            for (Match m = Find(inComment, inKey); m.Success; m = m.NextMatch())
            {
                Match m2 = Find(m.Groups[1].Value, inSub);
                if (m2.Success)
                {
                    return m2.Groups[1].Value;
                }
            }
            return initial;
        }

        public static string GetString(string inText, SubKey inSub, string initial)
        {
            Match m = Find(inText, inSub);
            if (!m.Success)
            {
                return initial;
            }
            return m.Groups[1].Value;
        }

        public static string GetStringU(string inComment, MacroKey inKey, string initial)
        {
            return Unescape(GetString(inComment, inKey, initial));
        }

        public static string GetStringU(string inComment, MacroKey inKey, SubKey inSub, string initial)
        {
            return Unescape(GetString(inComment, inKey, inSub, initial));
        }

        public static string GetStringU(string inText, SubKey inSub, string initial)
        {
            return Unescape(GetString(inText, inSub, initial));
        }

        public static string[] GetStrings(string inComment, MacroKey inKey)
        {
            System.Collections.Generic.List<string> arr = new System.Collections.Generic.List<string>();
            // Collects every body in order, giving an empty array when there is none.
            for (Match m = Find(inComment, inKey); m.Success; m = m.NextMatch())
            {
                arr.Add(m.Groups[1].Value);
            }
            return arr.ToArray();
        }

        public static string[] GetStrings(string inComment, MacroKey inKey, SubKey inSub)
        {
            System.Collections.Generic.List<string> arr = new System.Collections.Generic.List<string>();
            for (Match m1 = Find(inComment, inKey); m1.Success; m1 = m1.NextMatch())
            {
                // Collects every inSub value from every macro, including repeats inside one body.
                for (Match m2 = Find(m1.Groups[1].Value, inSub); m2.Success; m2 = m2.NextMatch())
                {
                    arr.Add(m2.Groups[1].Value);
                }
            }
            return arr.ToArray();
        }

        public static string[] GetStringsU(string inComment, MacroKey inKey, SubKey inSub)
        {
            string[] s = GetStrings(inComment, inKey, inSub);
            for (int i = 0; i < s.Length; i++)
            {
                s[i] = Unescape(s[i]);
            }
            return s;
        }

        #endregion

        #region [GetInt32/Boolean/Span]

        public static int GetInt32(string inComment, MacroKey inKey, int initial)
        {
            string s;
            int p;
            // Parsing uses the current culture. A missing macro and a non-numeric value both give
            // initial.
            if ((s = GetString(inComment, inKey, null)) != null &&
                Int32.TryParse(s, out p))
            {
                return p;
            }
            return initial;
        }

        public static int GetInt32(string inComment, MacroKey inKey, SubKey inSub, int initial)
        {
            string s;
            int p;
            if ((s = GetString(inComment, inKey, inSub, null)) != null &&
                Int32.TryParse(s, out p))
            {
                return p;
            }
            return initial;
        }

        public static bool GetBoolean(string inComment, MacroKey inKey, SubKey inSub, bool initial)
        {
            string s;
            bool p;
            // Boolean.TryParse accepts "true" or "false" in any case; anything else gives initial.
            if ((s = GetString(inComment, inKey, inSub, null)) != null && 
                Boolean.TryParse(s, out p))
            {
                return p;
            }
            return initial;
        }

        /// <summary>
        /// Adds up every number as hours, choosing the unit from the character right after it: m or
        /// M divides by 60, d or D multiplies by 24, and h, H or the end of the text counts as
        /// hours. Numbers followed by anything else are ignored. "1d12h30m" gives 24+12+0.5=36.5,
        /// and a leading '-' negates the total.
        /// </summary>
        private static double GetSpan(string inText)
        {
            double d = 0;
            double p;
			int len = inText.Length;
            for (Match m = rex_span.Match(inText); m.Success; m = m.NextMatch())
			{
				if (Double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out p))
				{
					switch (m.Index + m.Length >= len ? 'h' : inText[m.Index + m.Length])
					{
						case 'M':
						case 'm':
							p /= 60;
							break;

						case 'd':
						case 'D':
							p *= 24;
							break;

						case 'h':
						case 'H':
							break;

						default:
							continue;
					}
					d += p;
				}
			}
			if (inText.StartsWith("-"))
			{
				d = -d;
			}
			return d;
		}
		
        public static double GetSpan(string inComment, MacroKey inKey, double initial)
        {
            string s;
            // initial is used only when the macro is missing; a macro without numbers yields 0.
            if ((s = GetString(inComment, inKey, null)) != null)
            {
                return GetSpan(s);
            }
            return initial;
        }

        public static double GetSpan(string inComment, MacroKey inKey, SubKey inSub, double initial)
        {
            string s;
            if ((s = GetString(inComment, inKey, inSub, null)) != null)
            {
                return GetSpan(s);
            }
            return initial;
        }

        #endregion

        #region [GetEncoding/Regex]

        public static Encoding GetEncoding(string inComment, MacroKey inKey, SubKey inSub, Encoding initial)
        {
            try
            {
                string s;
                if ((s = GetString(inComment, inKey, inSub, null)) != null)
                {
                    // The raw value is used as an encoding name. A name that Encoding.GetEncoding
                    // rejects throws, which the empty catch turns into initial.
                    return Encoding.GetEncoding(s);
                }
            }
            catch { }
            return initial;
        }

        public static Regex GetRegex(string inComment, MacroKey inKey, SubKey inSub, Regex initial)
        {
            string s;
            Regex r;
            // The value is unescaped before compiling; a null result from AutoOptionRegex falls
            // back to initial.
            if ((s = GetStringU(inComment, inKey, inSub, null)) != null && 
                (r = RegexTool.AutoOptionRegex(s)) != null)
            {
                return r;
            }
            return initial;   
        }

        #endregion

        #region [GetClipSets/IncludeSets/ReplaceSets/Tags]

        /// <summary>
        /// Splits macro strings in the Clipboard Function,
        /// unescaping the "/" elements still escaped.
        /// </summary>
        private static string[] SplitKeyArgs(string inText)
        {
            // Escaped slashes are hidden as NUL before splitting and restored as plain '/', so
            // "a\/b/c" gives "a/b" and "c". A NUL already present in the text also comes back as
            // '/'.
            string[] split = inText.Replace(@"\/", "\0").Split(new char[] { '/' });
            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Replace("\0", "/");
            }
            return split;
        }

        public static ReplaceSet[] GetClipSets(string inComment)
        {
            System.Collections.Generic.List<ReplaceSet> list = new System.Collections.Generic.List<ReplaceSet>();
            ReplaceSet r;
            Regex rex;
            string[] split;
            // Each clip value is "pattern" or "pattern/replacement", and the replacement defaults
            // to "@cf $1". Values with more parts, and patterns that fail to compile, are skipped.
            foreach (string value in GetStrings(inComment, MacroKey.feed, SubKey.clip))
            {
                split = SplitKeyArgs(value);
                r = new ReplaceSet();
                if (split.Length == 1 || split.Length == 2)
                {
                    if ((rex = RegexTool.AutoOptionRegex(Unescape(split[0]))) != null)
                    {
                        r.rex = rex;
                        r.replace = (split.Length == 2 ? Unescape(split[1]) : "@cf $1");
                        RegexTool.ParseReplaceText(ref r.replace, out r.mode, out r.first);
                        // ParseReplaceText may rewrite replace and set first, but mode is forced
                        // off for clip sets.
                        r.mode = false;
                        list.Add(r);
                    }
                }
            }
            return list.ToArray();
        }

        public static IncludeSet[] GetIncludeSets(string inComment, SubKey inSub)
        {
            System.Collections.Generic.List<IncludeSet> list = new System.Collections.Generic.List<IncludeSet>();
            IncludeSet r;
            Regex rex;
            string[] split;
            foreach (string value in GetStrings(inComment, MacroKey.feed, inSub))
            {
                split = SplitKeyArgs(value);
                r = new IncludeSet();
                // "element/pattern" keeps the element still escaped; a bare "pattern" uses element
                // "all"; three or more parts are skipped.
                if (split.Length == 2)
                {
                    r.element = split[0];
                    split[0] = Unescape(split[1]);
                }
                else if (split.Length == 1)
                {
                    r.element = "all";
                    split[0] = Unescape(split[0]);
                }
                else
                {
                    continue;
                }
                if ((rex = RegexTool.AutoOptionRegex(split[0])) != null)
                {
                    r.rex = rex;
                    list.Add(r);
                }
            }
            return list.ToArray();
        }

        public static ReplaceSet[] GetReplaceSets(string inComment)
        {
            System.Collections.Generic.List<ReplaceSet> list = new System.Collections.Generic.List<ReplaceSet>();
            ReplaceSet r;
            Regex rex;
            string[] split;
            foreach (string value in GetStrings(inComment, MacroKey.feed, SubKey.replace))
            {
                split = SplitKeyArgs(value);
                r = new ReplaceSet();
                // Only the exact "element/pattern/replacement" form is used, and it keeps the mode
                // that ParseReplaceText sets.
                if (split.Length == 3)
                {
                    if ((rex = RegexTool.AutoOptionRegex(Unescape(split[1]))) != null)
				    {
					    r.element = split[0];
					    r.rex = rex;
					    r.replace = Unescape(split[2]);
                        RegexTool.ParseReplaceText(ref r.replace, out r.mode, out r.first);
					    list.Add(r);
				    }
                }
            }
            return list.ToArray();
        }

        public static System.Collections.Generic.List<string> GetTags(string inComment)
        {
            System.Collections.Generic.List<string> alstr = new System.Collections.Generic.List<string>();
            // Tags from all tags macros go into one list, so duplicates across macros are merged.
            foreach (string value in GetStrings(inComment, MacroKey.tags))
            {
                GetTags(alstr, value);
            }
            return alstr;
        }

        public static void GetTags(System.Collections.Generic.List<string> inList, string inText)
        {
            string s;
            for (Match m = rex_tags.Match(inText); m.Success; m = m.NextMatch())
            {
                // Each piece is unescaped, trimmed and lowercased with the current culture. Empty
                // pieces and pieces already listed are skipped, so "Foo; bar;foo" adds "foo" and
                // "bar" in first-seen order.
                s = Unescape(m.Groups[1].Value).Trim().ToLower();
                if (s.Length > 0 && !inList.Contains(s))
                {
                    inList.Add(s);
                }
            }
        }

        #endregion

        #region [Comparison]

        /// <summary>
        /// Returns true when the two comments differ for inKey: the first bodies differ, or only
        /// one comment has the macro. It returns false when both lack it.
        /// </summary>
        public static bool Compare(string inComment1, string inComment2, MacroKey inKey)
        {
            Match r1 = Find(inComment1, inKey);
            Match r2 = Find(inComment2, inKey);
            bool f = false;

            if (r1.Success && r2.Success)
            {
                if (r1.Groups[1].Value != r2.Groups[1].Value)
                {
                    f = true;
                }
            }
            else if (r1.Success || r2.Success)
            {
                f = true;
            }
            return f;
        }

        public static bool Compare(string inComment1, string inComment2, MacroKey inKey, SubKey inSub)
        {
            // Compares the raw first inSub values, so escaping differences count as changes.
            string s1 = GetString(inComment1, inKey, inSub, null);
            string s2 = GetString(inComment2, inKey, inSub, null);
            bool f = false;

            if (s1 != null && s2 != null)
            {
                if (s1 != s2)
                {
                    f = true;
                }
            }
            else if (s1 != null || s2 != null)
            {
                f = true;
            }
            return f;
        }

        public static PostAction CheckPostAction(FavNode inNode, bool newEntry, string newComment)
        {
            // inNode.comment is the old text, compared against newComment. A tag change always
            // requests a tag-cloud update, and a url or keyword change in check starts a check
            // only for a new Item entry.
            PostAction res = PostAction.None;

            if (Compare(inNode.comment, newComment, MacroKey.tags))
            {
                res |= PostAction.UpdateTagCloud;
            }
            if (newEntry && inNode.type == FavType.Item)
            {
                if (Compare(inNode.comment, newComment, MacroKey.check, SubKey.url) ||
                    Compare(inNode.comment, newComment, MacroKey.check, SubKey.keyword))
                {
                    res |= PostAction.StartCheck;
                }
            }
            // Once StartCheck is set, changes to cycle or news add nothing more.
            bool f = !HasPostAction(res, PostAction.StartCheck);
            if (f && Compare(inNode.comment, newComment, MacroKey.cycle))
            {
                res |= PostAction.RestartTimer;
            }
            if (f && Compare(inNode.comment, newComment, MacroKey.news))
            {
                res |= PostAction.RestartNews;
            }
            return res;
        }

        #endregion

        #region [Utils]

        public static bool HasPostAction(PostAction a, PostAction b)
        {
            // True when a and b share any bit, so a multi-flag b needs only one of its flags
            // present.
            return ((a & b) != 0);
        }

        #endregion
    }

    #region [Supportive Classes]

    /// <summary>
    /// An element name, or "all", paired with the pattern to test on it.
    /// </summary>
    public class IncludeSet
    {
        public string element = null;
        public Regex rex = null;
    }

    /// <summary>
    /// Built by GetReplaceSets and GetClipSets, with mode and first filled in by
    /// RegexTool.ParseReplaceText. Clip sets leave element null and mode false.
    /// </summary>
    public class ReplaceSet
    {
        public string element = null;
        public Regex rex = null;
        public string replace = null;
        public bool mode = false;
        public bool first = false;
    }

    #endregion
}
