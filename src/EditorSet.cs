/*
 * Holds one editor setting: font, display flags, margins, colours and a list of highlight rules,
 * plus a regex that tells which text the setting applies to. Each highlight rule has either a
 * pattern with colours per group or a character class with one colour pair. A rule falls back to
 * its assigned colour scheme wherever a stored colour is empty. TagData is a name with a use count
 * that starts at one.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using Sgry.Azuki;

namespace iCBM3 {

  public class TagData {
    public string name;
    public int count;
    public TagData(string n) {
      name = n;
      count = 1;
    }
    public void Increment() { count++; }
  }

  public class HighlightParameter {
    public Color[] fgs, bgs;
    public string pattern;
    public ColorScheme colorScheme;

    public CharClass klass;
    public HighlightParameter(string inPattern, Color[] inFgs, Color[] inBgs) {
      pattern = inPattern;
      // Cloned so later changes to the caller's arrays don't alter this rule.
      fgs = (Color[])inFgs.Clone();
      bgs = (Color[])inBgs.Clone();
    }
    public HighlightParameter(string inKlass, Color inFg, Color inBg) {
      pattern = inKlass;
      // Enum.Parse throws if the name is not a CharClass member.
      klass = (CharClass)System.Enum.Parse(typeof(CharClass), inKlass);
      fgs = new Color[]{ inFg };
      bgs = new Color[]{ inBg };
    }

    /// <summary>
    /// Color.Empty means "use the scheme colour", so colorScheme must be assigned before a group
    /// colour is read.
    /// </summary>
    private Color TrueColor(Color c1, Color c2) { return (c1 != Color.Empty) ? c1 : c2; }

    public Color GroupForeColor(int index) { return TrueColor(fgs[index], colorScheme.ForeColor); }
    public Color GroupBackColor(int index) { return TrueColor(bgs[index], colorScheme.BackColor); }

    public Color ForeColor { get { return GroupForeColor(0); } }
    public Color BackColor { get { return GroupBackColor(0); } }

    /// <summary>
    /// Counted from the foreground array, so bgs needs at least as many entries.
    /// </summary>
    public int GroupCount { get { return fgs.Length; } }
  }

  public class EditorSet {

    public string type, name, version;
    public string detector;
    public Regex rex_detector;

    public string f_name;
    public float f_size;

    public bool eol, eof, tab, ul, dirt, bra, ruler, lnum, url, wrap, indt;
    public int left, top, lpad, tabw;

    public Color bg_text, bg_line, bg_indct, bg_sel, bg_bra;
    public Color fg_text, fg_line, fg_sel, fg_bra, fg_eol, fg_eof, fg_ul, fg_dirt, fg_clean;
    public Color bg_search;

    public List<HighlightParameter> highlights;

    public EditorSet(string inType) {
      type = inType;
      // For type "None" the list stays null.
      if (type != "None")
        highlights = new List<HighlightParameter>();
    }

    public bool Detected(string text) {
      // False when no detector regex was set.
      return (rex_detector != null) && rex_detector.IsMatch(text);
    }
  }
}
