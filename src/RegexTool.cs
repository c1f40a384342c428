/*
 * Builds regexes from search text that may hold option codes after an @, and applies replacements.
 * Without r the text is escaped and matched literally; w turns * into a lazy gap and q turns
 * double quotes into word boundaries. The codes i, s, m and b map to RegexOptions. Replace text
 * has its own codes: c builds output only from the matches, and f stops after the first one.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace iCBM3 {

  public class RegexTool {

    /// <summary>
    /// Group 1 is a run of search codes or a run of replace codes; the two sets never mix in one
    /// token.
    /// </summary>
    public static Regex rex_sopt = new Regex(@"@([rnwqismb]+|[cf]+)", RegexOptions.IgnoreCase);
    private static Regex rex_meta = new Regex(@"\$(\d+|&)");

    /// <summary>
    /// Lower-cased codes of the last @ token read by CreateRegex; static and overwritten on each
    /// call.
    /// </summary>
    public static string prev_options;

    /// <summary>
    /// Values for the bmode argument of CreateRegex.
    /// </summary>
    public static class Switch {
      public const int Forward = 1;
      public const int Backward = 2;
    }

    public static Regex AutoOptionRegex(string inText) {
      string text = inText;
      if (!rex_sopt.IsMatch(text)) {
        // Text with no codes defaults to regex and ignore case, with multiline if it is anchored
        // at either end and singleline otherwise; "^abc" becomes "@rim ^abc".
        string op = "@ri"; op += (text.StartsWith("^") || text.EndsWith("$")) ? "m" : "s";
        text = string.Format("{0} {1}", op, text);
      }
      return CreateRegex(text, 0);
    }

    public static Regex CreateRegex(string inText, string inOpt, int bmode) {
      return CreateRegex(AppendOptions(inText, inOpt), bmode);
    }
    public static Regex CreateRegex(string inText, string inOpt) {
      return CreateRegex(AppendOptions(inText, inOpt), 0);
    }
    public static Regex CreateRegex(string inText, int bmode) {
      string expression = inText;
      prev_options = "";
      bool singlelize = false;
      bool worddist = false;
      bool quoting = false;
      RegexOptions options = RegexOptions.None;
      for (var match = rex_sopt.Match(expression); match.Success; match = match.NextMatch()) {
        prev_options = match.Groups[1].Value.ToLower();
        // r without n turns on regex mode, which then stays on for later tokens.
        if (!singlelize && prev_options.Contains("r") && !prev_options.Contains("n"))
          singlelize = true;
        foreach (char c in prev_options) {
          switch (c) {
            case 'i': options |= RegexOptions.IgnoreCase; break;
            // s and m count only once r has been seen in this or an earlier token, so "@s @r" gets
            // no Singleline.
            case 's': if (singlelize) options |= RegexOptions.Singleline; break;
            case 'm': if (singlelize) options |= RegexOptions.Multiline; break;
            case 'b': options |= RegexOptions.RightToLeft; break;
            case 'w': worddist = true; break;
            case 'q': quoting = true; break;
          }
        }
      }
      // bmode 1 forces left-to-right, 2 forces right-to-left, and any other value keeps the b
      // code.
      switch (bmode) {
        case 1: options &= ~RegexOptions.RightToLeft; break;
        case 2: options |= RegexOptions.RightToLeft; break;
      }
      // All @ tokens are removed from the pattern before it is used.
      expression = rex_sopt.Replace(expression, "").Trim();
      if (!singlelize) {
        // Word Distance search
        if (worddist)
          expression = Regex.Replace(expression, @"(?<=[^*\n])\*+", "\0");
        expression = Regex.Escape(expression);
        // Re-substitute escaped wildcard and quotation
        if (worddist)
          expression = expression.Replace("\0", ".+?");
        if (quoting)
          expression = expression.Replace("\"", @"\b");
      }
      // An invalid pattern returns null; the timeout is taken from preferences in seconds.
      try { return new Regex(expression, options, System.TimeSpan.FromSeconds((double)PrefTool.regex_timeout)); } catch { }
      return null;
    }

    private static string AppendOptions(string inText, string inOpt) {
      // The options are prefixed only when non-empty and when the text has no codes of its own.
      return (inOpt.Length <= 0 || rex_sopt.IsMatch(inText))
        ? inText : string.Format("@{0} {1}", inOpt, inText);
    }

    /// <summary>
    /// Defaults to a normal replace of every match; the codes are removed from the replace text in
    /// place.
    /// </summary>
    public static void ParseReplaceText(ref string replace, out bool mode, out bool first) {
      mode = true;
      first = false;
      for (var match = rex_sopt.Match(replace); match.Success; match = match.NextMatch()) {
        foreach (char c in match.Groups[1].Value.ToLower()) {
          switch (c) {
            case 'c': mode = false; break;  // Change
            case 'f': first = true; break;  // First
          }
        }
      }
      replace = rex_sopt.Replace(replace, "").Trim();
    }

    public static string Replace(string input, Regex rex, string replace, bool mode, bool first) {
      if (mode) {
        // A count of 1 replaces only the first match, and -1 replaces all.
        return rex.Replace(input, replace, first ? 1 : -1);
      } else {
        // Change mode keeps only the expanded replacement of each match and drops the text between
        // matches. $& is the whole match, $n is group n, and an out-of-range n gives the whole
        // match. Input "a1 b2" with (\w)(\d) and "$2" yields "12".
        StringBuilder result = new StringBuilder();
        for (var m1 = rex.Match(input); m1.Success; m1 = m1.NextMatch()) {
          result.Append(rex_meta.Replace(replace, m2 => {
            if (m2.Groups[1].Value == "&") return m1.Value;
            int i = int.Parse(m2.Groups[1].Value);
            return (i >= 0 && i < m1.Groups.Count) ? m1.Groups[i].Value : m1.Value;
          }));
          if (first) break;
        }
        return result.ToString();
      }
    }
    public static string Replace(string input, ReplaceSet inSet) {
      return Replace(input, inSet.rex, inSet.replace, inSet.mode, inSet.first);
    }
  }
}
