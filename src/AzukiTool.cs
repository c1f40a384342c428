/*
 * Applies an EditorSet to an Azuki control: font, display flags, margins and a new colour scheme,
 * then colours per character class and the highlighter chosen by the set's type. Word wrap is
 * switched separately. It changes the view type and resets the view width to the client width.
 */
using System.Drawing;
using System.Windows.Forms;
using Sgry.Azuki;
using Sgry.Azuki.WinForms;
using Sgry.Azuki.Highlighter;

namespace iCBM3 {

  public class AzukiTool {

    public static void Setup(AzukiControl inAzuki, EditorSet inSet) {
      // Space markers are always off, while tab, EOL and EOF markers follow the set.
      inAzuki.DrawsFullWidthSpace = inAzuki.DrawsSpace = false;
      inAzuki.Font = new Font(AppearanceTool.GetFontName(inSet.f_name), AppearanceTool.GetFontSize(inSet.f_size));
      inAzuki.HRulerIndicatorType = HRulerIndicatorType.Segment;
      inAzuki.DrawsEolCode = inSet.eol;
      inAzuki.DrawsEofMark = inSet.eof;
      inAzuki.DrawsTab = inSet.tab;
      inAzuki.HighlightsCurrentLine = inSet.ul;
      inAzuki.ShowsDirtBar = inSet.dirt;
      inAzuki.HighlightsMatchedBracket = inSet.bra;
      inAzuki.ShowsHRuler = inSet.ruler;
      inAzuki.ShowsLineNumber = inSet.lnum;
      inAzuki.LeftMargin = inSet.left;
      inAzuki.TopMargin = inSet.top;
      inAzuki.LinePadding = inSet.lpad;
      inAzuki.TabWidth = inSet.tabw;
      inAzuki.MarksUri = inSet.url;
      // indt picks the C-style auto-indent hook, otherwise the generic one.
      inAzuki.AutoIndentHook = inSet.indt ? AutoIndentHooks.CHook : AutoIndentHooks.GenericHook;
      inAzuki.ScrollsBeyondLastLine = false;
      // A fresh scheme on each call, so colours from an earlier set don't remain.
      inAzuki.ColorScheme = new ColorScheme();
      inAzuki.ColorScheme.BackColor = inSet.bg_text;
      inAzuki.ColorScheme.ForeColor = inSet.fg_text;
      inAzuki.ColorScheme.SelectionBack = inSet.bg_sel;
      inAzuki.ColorScheme.SelectionFore = inSet.fg_sel;
      inAzuki.ColorScheme.LineNumberBack = inSet.bg_line;
      inAzuki.ColorScheme.LineNumberFore = inSet.fg_line;
      inAzuki.ColorScheme.MatchedBracketBack = inSet.bg_bra;
      inAzuki.ColorScheme.MatchedBracketFore = inSet.fg_bra;
      inAzuki.ColorScheme.EolColor = inSet.fg_eol;
      inAzuki.ColorScheme.EofColor = inSet.fg_eof;
      inAzuki.ColorScheme.HighlightColor = inSet.fg_ul;
      inAzuki.ColorScheme.DirtyLineBar = inSet.fg_dirt;
      // Text carrying marking id 30 is drawn with the set's search background.
      inAzuki.ColorScheme.SetMarkingDecoration(
        30, new BgColorTextDecoration(inSet.bg_search));
      inAzuki.ColorScheme.SetMarkingDecoration(
        Marking.Uri, new UnderlineTextDecoration(LineStyle.Dashed, Color.Transparent));
      inAzuki.ColorScheme.HRulerIndicator = inSet.bg_indct;

      // Only built-in Azuki types colour character classes; each rule gets this scheme first so
      // its empty colours fall back to the scheme's text colours.
      if (inSet.type.StartsWith("Azuki_"))
        foreach(var h in inSet.highlights) {
          h.colorScheme = inAzuki.ColorScheme;
          inAzuki.ColorScheme.SetColor(h.klass, h.ForeColor, h.BackColor);
        }

      // A type name not listed here leaves the current highlighter unchanged.
      switch (inSet.type) {
        case "None":        inAzuki.Highlighter = null; break;
        case "Azuki_XML":   inAzuki.Highlighter = Highlighters.Xml; break;
        case "Azuki_INI":   inAzuki.Highlighter = Highlighters.Ini; break;
        case "Azuki_CPP":   inAzuki.Highlighter = Highlighters.Cpp; break;
        case "Azuki_CS":    inAzuki.Highlighter = Highlighters.CSharp; break;
        case "Azuki_JAVA":  inAzuki.Highlighter = Highlighters.Java; break;
        case "Azuki_JAVASCRIPT":  inAzuki.Highlighter = Highlighters.JavaScript; break;
        case "Azuki_RUBY":  inAzuki.Highlighter = Highlighters.Ruby; break;
        case "Azuki_PYTHON":  inAzuki.Highlighter = Highlighters.Python; break;
        case "User":
          // User sets hand their pattern rules and the scheme to UserHighlighter.
          inAzuki.Highlighter = new UserHighlighter(inSet.highlights, inAzuki.ColorScheme);
          break;
      }
    }

    public static void SetWordWrap(AzukiControl inAzuki, bool b) {
      // The horizontal scroll bar is shown only when not wrapping.
      inAzuki.ShowsHScrollBar = !b;
      inAzuki.ViewType = b ? ViewType.WrappedProportional : ViewType.Proportional;
      // The view width follows the current client width; the scroll range and paint are refreshed
      // so the change shows at once.
      inAzuki.ViewWidth = inAzuki.ClientSize.Width;
      inAzuki.UpdateScrollBarRange();
      inAzuki.Invalidate();
    }
  }
}
