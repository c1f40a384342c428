/*
 * The context menu of a search or regex box. Its items insert, at the caret of the box, the
 * syntax that the box takes: the search syntax of SearchTool for the search bar, the @ option
 * codes of RegexTool for every regex box, regex elements for the regex boxes and the replace codes
 * of RegexTool.ParseReplaceText for the replace box. The boxes with a keyword history also get an
 * item that raises RemoveKeyword.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class SearchContextMenuStrip : ContextMenuStrip {

    public event NoArgsEventHandler RemoveKeyword;

    private object target;

    private static string[,] search_clauses = {
      { "where　検索場所を指定", " where " }, { "where flat　フォルダを平坦化して検索", " where flat " }, { "where top　最上位だけを検索", " where top " },
      { "where all　すべてを検索", " where all" }, { "where scrap　スクラップを検索", " where scrap" }, { "where bookmark　ブックマークを検索", " where bookmark" },
      { "what　本文の検索パターン", " what " },
    };
    private static string[,] search_fields = {
      { "title　タイトル", "title" }, { "url　URL, Path", "url" }, { "rss　RSS, Atom", "rss" }, { "comment　コメント", "comment" }, { "icon　アイコン", "icon" },
      { "added　作成日時", "added" }, { "modified　更新日時", "modified" }, { "visited　訪問日時", "visited" },
    };
    private static string[,] search_operators = {
      { "//　正規表現に一致", "//" }, { "=　等しい", "=" }, { ">　より大きい", ">" }, { "<　より小さい", "<" }, { ">=　以上", ">=" }, { "<=　以下", "<=" },
      { "and　かつ", " and " }, { "or　または", " or " }, { "not　否定", "not " },
    };
    private static string[,] regex_options = {
      { "@r　正規表現", "@r " }, { "@n　正規表現を使わない", "@n " }, { "@i　大文字小文字を区別しない", "@i " }, { "@s　単一行モード", "@s " },
      { "@m　複数行モード", "@m " }, { "@b　後方から検索", "@b " }, { "@w　* を任意の文字列にする", "@w " }, { "@q　\" を単語の区切りにする", "@q " },
    };
    private static string[,] regex_elements = {
      { ".　任意の１文字", "." }, { "\\d　数字", @"\d" }, { "\\w　単語文字", @"\w" }, { "\\s　空白", @"\s" }, { "^　行頭", "^" }, { "$　行末", "$" },
      { "*　0回以上の繰り返し", "*" }, { "+　1回以上の繰り返し", "+" }, { "?　0回か1回", "?" }, { "*?　最短一致", "*?" },
      { "(...)　グループ", "()" }, { "[...]　文字クラス", "[]" }, { "|　または", "|" },
    };
    private static string[,] replace_codes = {
      { "$1　1番目のグループ", "$1" }, { "$&　一致した文字列全体", "$&" },
      { "@c　一致した部分だけを置換結果にする", "@c " }, { "@f　最初の一致だけを置換", "@f " },
    };

    /// <param name="target">an ImageCombo, a ToolStripTextBox or a TextBox</param>
    public SearchContextMenuStrip(object target, MenuType type) {
      this.target = target;
      switch (type) {
        case MenuType.SearchBar:
          AddParent("検索句", search_clauses);
          AddParent("要素", search_fields);
          AddParent("演算子", search_operators);
          AddParent("検索オプション", regex_options);
          break;
        case MenuType.Replace:
          AddItems(Items, replace_codes);
          break;
        default:
          AddParent("検索オプション", regex_options);
          AddItems(Items, regex_elements);
          break;
      }
      if (type == MenuType.SearchBar || type == MenuType.EditorBar) {
        Items.Add(MenuTool.NewSeperator());
        Items.Add(MenuTool.NewMenuItem("このキーワードを履歴から削除", null, (s, e) => { if (RemoveKeyword != null) RemoveKeyword(); }));
      }
    }

    private void AddParent(string title, string[,] data) {
      ToolStripMenuItem parent = MenuTool.NewParent(title);
      AddItems(parent.DropDownItems, data);
      Items.Add(parent);
    }

    private void AddItems(ToolStripItemCollection items, string[,] data) {
      System.EventHandler e = new System.EventHandler(OnMenuClick);
      for (int i = 0; i < data.GetLength(0); i++)
        items.Add(MenuTool.NewMenuItem(data[i, 0], data[i, 1], e));
    }

    private void OnMenuClick(object sender, System.EventArgs e) {
      ToolStripMenuItem menu = (ToolStripMenuItem)sender;
      if (menu.Tag != null)
        InsertText((string)menu.Tag);
    }

    private void InsertText(string text) {
      Control box = (target is ToolStripControlHost) ? ((ToolStripControlHost)target).Control : (Control)target;
      TextBoxBase textBox = box as TextBoxBase;
      ComboBox comboBox = box as ComboBox;
      int seltop = (textBox != null) ? textBox.SelectionStart : comboBox.SelectionStart;
      box.Text = box.Text.Insert(seltop, text);
      // Puts the caret after the inserted text.
      if (textBox != null) textBox.Select(seltop + text.Length, 0);
      else comboBox.Select(seltop + text.Length, 0);
    }

  }
}
