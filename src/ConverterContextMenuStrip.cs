/*
 * Builds a context menu whose items each carry a text snippet in their Tag, and inserts a clicked
 * item's snippet into the given text box at the caret.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class ConverterContextMenuStrip : ContextMenuStrip {

    private TextBox InputBox;

    public ConverterContextMenuStrip(TextBox inBox, string[] titles, string[] data) {
      InputBox = inBox;
      System.EventHandler e = new System.EventHandler(OnMenuClick);
      // Titles and data are paired by index, so data needs at least as many entries as titles.
      for(int i = 0; i < titles.Length; i++)
        this.Items.Add(MenuTool.NewMenuItem(titles[i], data[i], e));
    }

    private void OnMenuClick(object sender, System.EventArgs e) {
      ToolStripMenuItem menu = (ToolStripMenuItem)sender;
      if (menu.Tag != null)
        InsertText((string)menu.Tag);
    }

    private void InsertText(string text) {
      int seltop = InputBox.SelectionStart;
      InputBox.Text = InputBox.Text.Insert(seltop, text);
      InputBox.SelectionLength = 0;
      // Puts the caret after the inserted text; caret at 3 with "ab" ends at 5.
      InputBox.SelectionStart = seltop + text.Length;
    }

  }
}
