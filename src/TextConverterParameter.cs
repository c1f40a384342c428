/*
 * One single text conversion rule. The input text, with its placeholders filled from the node, or
 * the current value of the output field when bind is set, goes through the search/replace and
 * then through the format codes of function. Prepare checks the rule and resets the counter
 * before a run; Convert returns the new value of the field that output names.
 */
using System.Text.RegularExpressions;

namespace iCBM3 {
  public class TextConverterParameter {

    private static Regex rex_element = new Regex(@"\[(タイトル|コメント|url|rss|作成日時|更新日時|訪問日時|num:(\d+))\]");
    private static Regex rex_function = new Regex(@"^\s*(?:(?<関数>[pPhHuUbnNdwqerRstcC]|\((?<開始>\d*),(?<終了>\d*)\)|//(?<検索>.+?)(?<!\\)/(?<置換>.+?)(?<!\\)/)\s*)*$");

    public string name;
    public bool bind;
    public int output;      // 0:タイトル, 1:コメント, 2:URL, 3:RSS
    public string input;
    public string search;
    public string replace;
    public string function;

    private ReplaceSet replaceSet;
    private Match functions;
    private int count;

    public TextConverterParameter(string name) : this(name, false, 0, "", "", "", "") {
    }

    public TextConverterParameter(string name, bool bind, int output, string input, string search, string replace, string function) {
      this.name = name;
      this.bind = bind;
      this.output = output;
      this.input = input;
      this.search = search;
      this.replace = replace;
      this.function = function;
    }

    public TextConverterParameter Copy() {
      return new TextConverterParameter(name, bind, output, input, search, replace, function);
    }

    /// <summary>
    /// Builds the search regex and reads the format codes; false when either is invalid.
    /// </summary>
    public bool Prepare() {
      count = 0;
      replaceSet = null;
      functions = null;
      if (search.Length > 0) {
        replaceSet = new ReplaceSet() { rex = RegexTool.AutoOptionRegex(search), replace = replace };
        if (replaceSet.rex == null) { return false; }
        RegexTool.ParseReplaceText(ref replaceSet.replace, out replaceSet.mode, out replaceSet.first);
      }
      if (function.Trim().Length > 0) {
        functions = rex_function.Match(function);
        if (!functions.Success) { return false; }
      }
      return true;
    }

    public string Convert(FavNode inNode) {
      string text = bind ? GetField(inNode, output) : rex_element.Replace(input, m => GetElement(inNode, m));
      if (replaceSet != null) { text = RegexTool.Replace(text, replaceSet); }
      if (functions != null) { text = HtmlTool.ConvertFunction(text, functions); }
      count++;
      return text;
    }

    private string GetElement(FavNode inNode, Match m) {
      switch (m.Groups[1].Value) {
        case "タイトル": return GetField(inNode, 0);
        case "コメント": return GetField(inNode, 1);
        case "url": return GetField(inNode, 2);
        case "rss": return GetField(inNode, 3);
        case "作成日時": return inNode.added;
        case "更新日時": return inNode.modified;
        case "訪問日時": return inNode.visited;
      }
      // [num:001] counts up from 1 for each converted node, zero-padded to the digits given.
      string digits = m.Groups[2].Value;
      return (long.Parse(digits) + count).ToString(new string('0', digits.Length));
    }

    private static string GetField(FavNode inNode, int index) {
      string[] fields = { inNode.title, inNode.comment, inNode.url, inNode.rss };
      return fields[index] ?? "";
    }
  }
}
