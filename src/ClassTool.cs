/*
 * Provides a search toolbar, two ToolStrip hosts for a combo box and a numeric up-down, a
 * highlighter built from user pattern rules, and SQLite reading helpers. SearchBarClass takes a
 * keyword and a method picked from a menu loaded from Menu_Search.XML. A string method tag names a
 * web engine whose URL opens in a panel or browser; other tags go to SearchTool.Start, and a found
 * node is passed on through SelectTree. Past searches live in PrefTool.search_parameters, kept
 * index-aligned with the combo items, and block_select tells the selection handler when a change
 * comes from code.
 */
using Sgry.Azuki;
using Sgry.Azuki.Highlighter;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace iCBM3
{
    /// <summary>
    /// Toolbar holding the method drop-down and the keyword combo. Stretch is set so the combo can
    /// take the width left over.
    /// </summary>
    public class SearchBarClass : ToolStrip
    {
        /// <summary>
        /// These events are raised directly without a null check, so the owning form must subscribe
        /// to each one before Setup or any search runs.
        /// </summary>
        public event BooleanEventHandler SetAutoFocus;
        public event RetBooleanEventHandler EnableAutoFocus;
        public event StringEventHandler DispError;
        public event RetFavNodesEventHandler CurrentItems;
        public event StringEventHandler FindEditor;
        public event FavNode2EventHandler SelectTree;
        public event OpenURLWith2EventHandler OpenURLWith;
        public event DispBrowserPanelEventHandler DisplayBrowserPanel;
        public ToolStripDropDownButton MethodButton;
        public ToolStripImageCombo Keyword;
        private ToolStripMenuItem SelectedMethod;
        /// <summary>
        /// Controls how OnKeywordSelectedIndexChanged reacts. At 0 a keyword selection triggers a
        /// search. At 1 it only switches the displayed method. At 2 the handler returns at once;
        /// this is used while history and combo items are being inserted or removed and their
        /// indices may not line up.
        /// </summary>
        private int block_select;
        /// <summary>
        /// Set by OnKeyPress when Enter is typed and consumed by OnKeyUp. The search therefore runs
        /// at key-up, where the held modifiers can be read from KeyEventArgs.
        /// </summary>
        private bool enter_key;
        private System.ComponentModel.IContainer components;

        public SearchBarClass()
        {
            InitializeComponent();
            Stretch = true;
        }

        /// <summary>
        /// Must run once after construction and before SetupAppearance, because that sets
        /// Keyword.Font and Keyword is created here.
        /// </summary>
        public void Setup()
        {
            ImageList = ImageList32.IconList;
            ImageScalingSize = ImageList32.IconList.ImageSize;

            // search method
            Items.Add(MethodButton = ToolStripTool.NewToolBarDropDownButton("検索方法", null));
            MethodButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            MethodButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            // Runs before the combo is filled, because choosing history entry 0 below calls
            // SelectSearchMethod, which walks these menu items.
            SetupSearchMethodMenu();

            // search keyword
            Items.Add(Keyword = ToolStripTool.NewToolBarComboBox("キーワード検索", null));
            Keyword.MaxWidth = PrefTool.search_width;
            Keyword.SelectedIndexChangedEx += OnKeywordSelectedIndexChanged;
            Keyword.KeyPressEx += OnKeyPress;
            Keyword.KeyUpEx += OnKeyUp;
            Keyword.GotFocusEx += OnGotFocus;
            Keyword.ContextMenuStripEx = new SearchContextMenuStrip(Keyword.ImageCombo, MenuType.SearchBar);
            ((SearchContextMenuStrip)Keyword.ContextMenuStripEx).RemoveKeyword += RemoveKeyword;

            // With history present, selecting entry 0 under block_select 1 restores the method
            // used last without starting a search. With none, SelectSearchMethod(null) picks the
            // first tagged leaf in the menu.
            if (PrefTool.search_parameters.Count > 0)
            {
                // BeginUpdate and EndUpdate suppress repainting while every history entry is
                // added.
                Keyword.ImageCombo.BeginUpdate();
                foreach (SearchParameter par in PrefTool.search_parameters)
                {
                    Keyword.ImageCombo.Items.Add(NewImageComboItem(par));
                }
                block_select = 1;
                Keyword.SelectedIndex = 0;
                block_select = 0;
                Keyword.ImageCombo.EndUpdate();
            }
            else
            {
                SelectSearchMethod(null);
            }

            enter_key = false;
        }

        /// <summary>
        /// Gives SearchTool.engines a new empty list and passes it, with the drop-down items and
        /// OnMenuClick as the click handler, to MenuTool.Load.
        /// </summary>
        public void SetupSearchMethodMenu()
        {
            SearchTool.engines = new List<SearchEngine>();
            MenuTool.Load("Menu_Search.XML", MethodButton.DropDownItems, OnMenuClick, SearchTool.engines);
        }

        public void SetupAppearance()
        {
            ForeColor = AppearanceTool.toolbar_caption_fg;
            BackColor = AppearanceTool.skin_bg;
            BackgroundImageLayout = AppearanceTool.skin_layout;
            BackgroundImage = AppearanceTool.skin_image;
            Keyword.Font = new Font(AppearanceTool.GetFontName(AppearanceTool.toolbar_font_name), AppearanceTool.GetFontSize(AppearanceTool.toolbar_font_size));
        }

        private ImageComboItem NewImageComboItem(SearchParameter inPar)
        {
            return new ImageComboItem(inPar.keyword, ImageList32.GetSearchIcon(inPar));
        }

        /// <summary>
        /// Tag of the chosen menu item: a string naming a web engine, a value compared as
        /// CommandType, or null when nothing is chosen.
        /// </summary>
        private object MethodObject
        {
            get
            {
                if (SelectedMethod == null)
                {
                    return null;
                }
                return SelectedMethod.Tag;
            }
        }

        /// <summary>
        /// True when the chosen method's tag is a string, that is, a web engine name. It calls
        /// GetType on MethodObject, so a method must already be selected.
        /// </summary>
        private bool IsWebMode
        {
            get { return MethodObject.GetType() == typeof(string); }
        }
        
        /// <summary>
        /// Fired both by the user and by code setting SelectedIndex; block_select decides how far
        /// it goes. Holding Shift while choosing a history entry restores its keyword and method
        /// but does not search.
        /// </summary>
        private void OnKeywordSelectedIndexChanged(object sender, EventArgs e)
        {
            // Mode 2 returns before indexing search_parameters, since mid-update the list and the
            // combo items may differ.
            if (block_select == 2)
            {
                return;
            }
            // History and combo items share indices, so the selected index picks the matching
            // SearchParameter.
            SearchParameter par = PrefTool.search_parameters[Keyword.SelectedIndex];
            SelectSearchMethod(par.method);
            if (block_select == 1)
            {
                return;
            }
            SetAutoFocus(false);
            if (Control.ModifierKeys == Keys.Shift)
            {
                return;
            }
            // Passes record=true, so a successful scan search moves this entry to the top of the
            // history through UpdateKeyword.
            Search(true);
        }

        private void OnMenuClick(object sender, EventArgs e)
        {
            SelectedMethod = (ToolStripMenuItem)sender;
            DispSearchMethod();
            SetAutoFocus(false);
        }

        /// <summary>
        /// Char codes 10 and 13 are line feed and carriage return. Marking them Handled keeps Enter
        /// out of the combo's text, and the search waits for OnKeyUp.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            int c = e.KeyChar;
            if (c == 10 || c == 13)
            {
                e.Handled = true;
                enter_key = true;
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (enter_key)
            {
                enter_key = false;
                // The modifier tests are exact comparisons. Alt+Enter hands the text to
                // FindEditor, Ctrl+Enter searches without recording history, and any other
                // combination, such as plain Enter or Shift+Enter, searches and records.
                if (e.Modifiers == Keys.Alt)
                {
                    FindEditor(Keyword.Text);
                    return;
                }
                bool no_search = e.Modifiers == Keys.Control;
                Search(!no_search);
            }
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            SetAutoFocus(false);
        }

        /// <summary>
        /// Keeps the current MethodButton look when no method is chosen, and returns focus to the
        /// keyword box either way.
        /// </summary>
        private void DispSearchMethod()
        {
            if (SelectedMethod != null)
            {
                MethodButton.Image = SelectedMethod.Image;
                MethodButton.Text = SelectedMethod.Text;
            }
            Keyword.Focus();
        }

        /// <summary>
        /// Finds the menu item whose tag equals inMethod. When none matches, SelectedMethod keeps
        /// its earlier value, or becomes the first tagged leaf if it was null.
        /// </summary>
        private void SelectSearchMethod(object inMethod)
        {
            SelectSearchMethod(MethodButton.DropDownItems, inMethod);
            DispSearchMethod();
        }

        /// <summary>
        /// Depth-first walk over the menu items and nested drop-downs that stops at the first
        /// match. Items that are not ToolStripMenuItem are skipped, and only leaves with a Tag can
        /// match.
        /// </summary>
        private bool SelectSearchMethod(object inItem, object inMethod)
        {
            bool selected = false;
            if (inItem.GetType() == typeof(ToolStripItemCollection))
            {
                foreach (ToolStripItem item in (ToolStripItemCollection)inItem)
                {
                    if (SelectSearchMethod(item, inMethod))
                    {
                        selected = true;
                        break;
                    }
                }
            }
            else if (inItem is ToolStripMenuItem)
            {
                ToolStripMenuItem item = (ToolStripMenuItem)inItem;
                if (item.HasDropDownItems)
                {
                    selected = SelectSearchMethod(item.DropDownItems, inMethod);
                }
                else if (item.Tag != null)
                {
                    if (inMethod != null)
                    {
                        // Tags match only when both have the same runtime type. Strings are
                        // compared by text; anything else is compared after casting both sides to
                        // CommandType.
                        if (inMethod.GetType() == item.Tag.GetType())
                        {
                            if (inMethod.GetType() == typeof(string))
                            {
                                if ((string)inMethod == (string)item.Tag)
                                {
                                    selected = true;
                                }
                            }
                            else if ((CommandType)inMethod == (CommandType)item.Tag)
                            {
                                selected = true;
                            }
                        }
                    }
                    else
                    {
                        // A null inMethod accepts the first tagged leaf found.
                        selected = true;
                    }
                    // Fallback: even without a match, the first tagged leaf visited becomes the
                    // method if none was chosen. SelectedMethod is therefore set whenever at least
                    // one tagged leaf exists.
                    if (selected || SelectedMethod == null)
                    {
                        SelectedMethod = item;
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Puts inPar at the top of both the history and the combo, drops older entries with the
        /// same keyword, then trims to PrefTool.search_history. Example: history [a, b, c] with
        /// limit 3 and a new b gives [b, a, b, c], and the loop removes index 2 to leave [b, a, c].
        /// A new distinct d instead gives four entries, and the trim removes index 3.
        /// </summary>
        public void UpdateKeyword(SearchParameter inPar)
        {
            // Mode 2 while the lists change, so SelectedIndexChanged from the insert or removals
            // is ignored. Mode 1 while re-selecting index 0, so only the method display updates.
            // Then back to 0.
            block_select = 2;
            PrefTool.search_parameters.Insert(0, inPar);
            Keyword.ImageCombo.Items.Insert(0, NewImageComboItem(inPar));
            int i = 1;
            string word = inPar.keyword;
            while (i < PrefTool.search_parameters.Count)
            {
                // Compares keywords only, so an older entry with the same text but a different
                // method is removed too.
                if (PrefTool.search_parameters[i].keyword == word)
                {
                    PrefTool.search_parameters.RemoveAt(i);
                    Keyword.ImageCombo.Items.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
            while (PrefTool.search_parameters.Count > PrefTool.search_history)
            {
                PrefTool.search_parameters.RemoveAt(PrefTool.search_history);
                Keyword.ImageCombo.Items.RemoveAt(PrefTool.search_history);
            }
            block_select = 1;
            Keyword.SelectedIndex = 0;
            block_select = 0;
        }

        /// <summary>
        /// Removes the selected history entry from both lists and selects the entry now at its
        /// index, or the last entry when the removed one was last. Example: removing index 2 of 3
        /// selects min(2, 1) = 1. Nothing is selected when the list becomes empty.
        /// </summary>
        private void RemoveKeyword()
        {
            block_select = 2;
            int n;
            if ((n = Keyword.SelectedIndex) >= 0)
            {
                PrefTool.search_parameters.RemoveAt(n);
                Keyword.ImageCombo.Items.RemoveAt(n);
                if (Keyword.ImageCombo.Items.Count > 0)
                {
                    block_select = 1;
                    Keyword.SelectedIndex = Math.Min(n, Keyword.ImageCombo.Items.Count - 1);
                }
            }
            block_select = 0;
        }

        public void SetKeyword(string inKey)
        {
            Keyword.Text = inKey;
        }

        private void Search(bool record)
        {
            // Replaces a trailing "here" after "where", "where hit", "where flat" or "where top"
            // with the escaped last selected item. "x where flat here" keeps "where flat " and
            // swaps only "here".
            SetKeyword(Regex.Replace(Keyword.Text, @"(\s+where\s+((hit|flat|top)\s+)?)here", @"$1" + SearchTool.Escape(PrefTool.selected_last), RegexOptions.IgnoreCase));
            // Searches the text as rewritten above; auto-focus is turned back on only on success.
            if (Search(Keyword.Text, record))
            {
                SetAutoFocus(true);
            }
        }

        /// <summary>
        /// Entry point for callers that supply their own method. An empty key returns false without
        /// an error message. A null method falls back to the toolbar's chosen method, including web
        /// mode, through the private overload.
        /// </summary>
        public bool Search(object inMethod, string inKey)
        {
            if (inKey.Length > 0)
            {
                if (inMethod == null)
                {
                    return Search(inKey, true);
                }
                return Search(new SearchParameter(inMethod, inKey), true);
            }
            return false;
        }

        /// <summary>
        /// With a web engine chosen, writes the key into the box and opens the engine through
        /// Search(-1), which shows the browser panel. Otherwise it runs a local search with the
        /// chosen method. An empty key shows an error message and returns false.
        /// </summary>
        private bool Search(string inKey, bool record)
        {
            if (inKey.Length > 0)
            {
                if (IsWebMode)
                {
                    SetKeyword(inKey);
                    return Search(-1);
                }
                return Search(new SearchParameter(MethodObject, inKey), record);
            }
            DispError("キーワードが入力されていません");
            return false;
        }

        /// <summary>
        /// Succeeds only when SearchTool.Start returns a node whose LastIndex is at least 0; the
        /// node and the items from CurrentItems then go to SelectTree. History is written only when
        /// record is set and the mode is ScanItems1 or ScanHistory, so other modes never enter the
        /// keyword list.
        /// </summary>
        public bool Search(SearchParameter inPar, bool record)
        {
            FavNode node = SearchTool.Start(inPar);
            if (node != null && node.LastIndex >= 0)
            {
                if (record && (inPar.mode == SearchMode.ScanItems1 || inPar.mode == SearchMode.ScanHistory))
                {
                    UpdateKeyword(inPar);
                }
                SelectTree(node, CurrentItems());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Web search using the box text and the chosen engine name. Returns false when the box is
        /// empty or SearchTool has no engine of that name; otherwise the search is always recorded
        /// in the history.
        /// </summary>
        public bool Search(int index)
        {
            if (Keyword.Text.Length > 0)
            {
                SearchParameter par = new SearchParameter(MethodObject, Keyword.Text, index);
                SearchEngine engine = SearchTool.GetSearchEngine(par.EngineName);
                if (engine != null)
                {
                    Search(par.keyword, engine, par.index);
                    UpdateKeyword(par);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces every "%s" in the engine URL with the keyword. With a non-empty encode name,
        /// the key is converted to bytes in that encoding and URL-encoded; with an empty one it
        /// goes in unchanged. An index below 0 opens the browser panel, and any other value goes to
        /// OpenURLWith.
        /// </summary>
        public void Search(string inKey, SearchEngine inEngine, int index)
        {
            string url = inEngine.url.Replace("%s", inEngine.encode.Length > 0 ? HttpUtility.UrlEncode(Encoding.GetEncoding(inEngine.encode).GetBytes(inKey)) : inKey);
            if (index < 0)
            {
                DisplayBrowserPanel(inEngine.icon, url);
            }
            else
            {
                OpenURLWith(index, url);
            }
        }

        /// <summary>
        /// True only when auto-focus is off, the chosen method is a web engine, and the browser at
        /// index is not a Script browser. The index must be valid for PrefTool.browsers.
        /// </summary>
        public bool IsWebSearchCondition(int index)
        {
            return (!EnableAutoFocus() && IsWebMode && PrefTool.browsers[index].type != BrowserType.Script);
        }

        /// <summary>
        /// Runs the command given by inType with no keyword and never records it in the history.
        /// </summary>
        public bool Enumerate(CommandType inType)
        {
            SearchParameter par = new SearchParameter(inType);
            return Search(par, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }

    /// <summary>
    /// One search request, where method is a web engine name string or a CommandType value. Each
    /// constructor stores its arguments before calling SearchTool.SetupSearchParameter, so that
    /// call can read them.
    /// </summary>
    public class SearchParameter
    {
        public SearchMode mode;
        public object method;
        public string keyword;
        /// <summary>
        /// Browser index for web searches; below 0 means the browser panel. The constructors that
        /// do not take it leave it at 0.
        /// </summary>
        public int index;

        public SearchParameter(object inMethod, string inKeyword)
        {
            method = inMethod;
            keyword = inKeyword;
            SearchTool.SetupSearchParameter(this);
        }

        public SearchParameter(object inMethod)
        {
            method = inMethod;
            SearchTool.SetupSearchParameter(this);
        }

        public SearchParameter(object inMethod, string inKeyword, int inBrowser)
        {
            method = inMethod;
            keyword = inKeyword;
            index = inBrowser;
            SearchTool.SetupSearchParameter(this);
        }

        /// <summary>
        /// Valid only when method holds a CommandType; any other content makes the cast throw.
        /// </summary>
        public CommandType Command
        {
            get { return (CommandType)method; }
        }

        /// <summary>
        /// Valid only when method holds a string or null.
        /// </summary>
        public string EngineName
        {
            get { return (string)method; }
        }
    }

    /// <summary>
    /// Hosts an ImageCombo on a ToolStrip. It exposes a few of the combo's properties and re-raises
    /// its key, focus and selection events with the host as sender.
    /// </summary>
    public class ToolStripImageCombo : ToolStripControlHost
    {
        public event KeyPressEventHandler KeyPressEx;
        public event KeyEventHandler KeyUpEx;
        public event EventHandler GotFocusEx;
        public event EventHandler SelectedIndexChangedEx;
        private int maxWidth;
        public ToolStripImageCombo() : base(new ImageCombo())
        {
        }
        public ImageCombo ImageCombo
        {
            get { return (ImageCombo)Control; }
        }
        public ContextMenuStrip ContextMenuStripEx
        {
            get { return ImageCombo.ContextMenuStrip; }
            set { ImageCombo.ContextMenuStrip = value; }
        }
        public ComboBoxStyle DropDownStyle
        {
            set { ImageCombo.DropDownStyle = value; }
        }
        public int SelectedIndex
        {
            get { return ImageCombo.SelectedIndex; }
            set { ImageCombo.SelectedIndex = value; }
        }
        public int MaxDropDownItems
        {
            set { ImageCombo.MaxDropDownItems = value; }
        }
        public int MaxWidth
        {
            // Upper bound on the width from GetPreferredSize; 0 or less means no cap.
            set { maxWidth = value; }
        }

        /// <summary>
        /// Vertical or overflowed placement gets DefaultSize. Otherwise it subtracts the overflow
        /// button and each non-overflow item's width plus margin. Auto-sized image combos, itself
        /// included, count only their margins and then share the rest equally. Example: 600 px with
        /// no overflow button, one 100 px button with a 6 px margin and two combos with 6 px
        /// margins gives 600 - 106 - 12 = 482, halved to 241, then capped at maxWidth 200 if set.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            if (IsOnOverflow || Owner.Orientation == Orientation.Vertical)
            {
                return DefaultSize;
            }
            int width = Owner.DisplayRectangle.Width;
            if (Owner.OverflowButton.Visible)
            {
                width -= Owner.OverflowButton.Width + Owner.OverflowButton.Margin.Horizontal;
            }
            int n = 0;
            foreach (ToolStripItem item in Owner.Items)
            {
                if (!item.IsOnOverflow)
                {
                    if (item is ToolStripImageCombo && item.AutoSize)
                    {
                        ++n;
                        width -= item.Margin.Horizontal;
                    }
                    else
                    {
                        width -= item.Width + item.Margin.Horizontal;
                    }
                }
            }
            if (n > 1)
            {
                width /= n;
            }
            if (maxWidth > 0)
            {
                width = Math.Min(width, maxWidth);
            }
            Size size = base.GetPreferredSize(constrainingSize);
            size.Width = width;
            return size;
        }
        /// <summary>
        /// Wires the hosted combo's events when ToolStripControlHost attaches it; the unsubscribe
        /// override removes the same four handlers.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            ImageCombo ic = (ImageCombo)control;
            ic.KeyPress += OnKeyPress;
            ic.KeyUp += OnKeyUp;
            ic.GotFocus += OnGotFocus;
            ic.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            ImageCombo ic = (ImageCombo)control;
            ic.KeyPress -= OnKeyPress;
            ic.KeyUp -= OnKeyUp;
            ic.GotFocus -= OnGotFocus;
            ic.SelectedIndexChanged -= OnSelectedIndexChanged;
        }
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (KeyPressEx != null)
            {
                KeyPressEx(this, e);
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (KeyUpEx != null)
            {
                KeyUpEx(this, e);
            }
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            if (GotFocusEx != null)
            {
                GotFocusEx(this, e);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedIndexChangedEx != null)
            {
                SelectedIndexChangedEx(this, e);
            }
        }
    }

    /// <summary>
    /// Hosts a NumericUpDown on a ToolStrip. It exposes Value, Maximum and Minimum and re-raises
    /// ValueChanged with the host as sender.
    /// </summary>
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        public event EventHandler ValueChanged;

        public ToolStripNumericUpDown() : base(new NumericUpDown())
        {
            // Subscribed once in the constructor rather than in OnSubscribeControlEvents, so it is
            // not removed when the control is unsubscribed.
            NumericUpDown.KeyDown += OnNumKeyDown;
        }

        public NumericUpDown NumericUpDown
        {
            get { return (NumericUpDown)Control; }
        }

        public decimal Value
        {
            get { return NumericUpDown.Value; }
            set { NumericUpDown.Value = value; }
        }

        public decimal Maximum
        {
            set { NumericUpDown.Maximum = value; }
        }

        public decimal Minimum
        {
            set { NumericUpDown.Minimum = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            ((NumericUpDown)control).ValueChanged += OnValueChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            ((NumericUpDown)control).ValueChanged -= OnValueChanged;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// SuppressKeyPress on Return keeps the Enter press from producing a KeyPress on the
        /// control.
        /// </summary>
        private void OnNumKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }
    }

    /// <summary>
    /// Builds an Azuki keyword highlighter from user rules. Each pattern starts with #keyword,
    /// #enclosure, #line, #regex or #number plus an optional comma; anything else is treated as a
    /// regex. Arguments are comma-separated, so a keyword, token or delimiter cannot itself contain
    /// a comma.
    /// </summary>
    public class UserHighlighter : KeywordHighlighter
    {
        /// <summary>
        /// Custom character classes are numbered upward from base_klass + 1; base_klass itself is
        /// never assigned.
        /// </summary>
        const byte base_klass = 32;

        public UserHighlighter(List<HighlightParameter> inPars, ColorScheme inCS)
        {
            Regex re_key = new Regex("^#(keyword|enclosure|line|regex|number),?", RegexOptions.IgnoreCase);
            Regex re_mi = new Regex("^[mi]+$", RegexOptions.IgnoreCase);
            Match mc;
            byte n_klass = base_klass;
            CharClass cc;
            List<CharClass> ccs = new List<CharClass>();
            string type, pattern, enclosure, mode;
            string[] words;
            string toks;
            bool ignore, multiline;
            Regex re;
            char[] delimiter = ",".ToCharArray();

            // Every parameter receives the color scheme, even one with an empty pattern that is
            // then skipped.
            foreach (HighlightParameter par in inPars)
            {
                par.colorScheme = inCS;
                if (par.pattern.Length == 0)
                {
                    continue;
                }
                mc = re_key.Match(par.pattern);
                if (mc.Success)
                {
                    type = mc.Groups[1].Value.ToLower();
                    // Drops the matched prefix and its comma: "#line,//,i" leaves "//,i".
                    pattern = par.pattern.Substring(mc.Length);
                }
                else
                {
                    type = "regex";
                    pattern = par.pattern;
                }
                switch (type)
                {
                    // "#keyword,word,i" adds one word, and an "i" second argument ignores case.
                    // Only the first word is added; arguments after the flag are unused.
                    case "keyword":
                        if (pattern.Length <= 0)
                        {
                            continue;
                        }
                        words = pattern.Split(delimiter);
                        cc = SetColor(inCS, ref n_klass, par.ForeColor, par.BackColor);
                        ignore = (words.Length > 1) ? words[1].ToLower() == "i" : false;
                        AddKeywordSet(new string[] { words[0] }, cc, ignore);
                        break;
                    case "enclosure":
                        words = pattern.Split(delimiter);
                        if (words.Length <= 1)
                        {
                            continue;
                        }
                        cc = SetColor(inCS, ref n_klass, par.ForeColor, par.BackColor);
                        enclosure = mode = "";
                        if (words.Length > 2)
                        {
                            for (int i = 2; i < words.Length; ++i)
                            {
                                words[i] = words[i].Trim();
                                if (re_mi.IsMatch(words[i]))
                                {
                                    mode = words[i];
                                }
                                else
                                {
                                    enclosure = words[i];
                                }
                            }
                        }
                        multiline = mode.ToLower().Contains("m");
                        if (enclosure.Length > 0)
                        {
                            ignore = mode.ToLower().Contains("i");
                            AddEnclosure(words[0], words[1], cc, multiline, enclosure[0], ignore);
                        }
                        else
                        {
                            AddEnclosure(words[0], words[1], cc, multiline);
                        }
                        break;
                    // "#line,token,i" passes the token to AddLineHighlight, and an "i" second
                    // argument ignores case.
                    case "line":
                        if (pattern.Length <= 0)
                        {
                            continue;
                        }
                        words = pattern.Split(delimiter);
                        toks = words[0];
                        cc = SetColor(inCS, ref n_klass, par.ForeColor, par.BackColor);
                        ignore = (words.Length > 1) ? words[1].ToLower() == "i" : false;
                        AddLineHighlight(toks, cc, ignore);
                        break;
                    // A pattern that RegexTool.CreateRegex cannot build is skipped. The whole
                    // match is colored only when the first foreground or background color is set.
                    // When GroupCount exceeds 1, groups 1 to GroupCount - 1 each get their own
                    // class from the group colors.
                    case "regex":
                        if (pattern.Length <= 0)
                        {
                            continue;
                        }
                        re = RegexTool.CreateRegex(pattern, "ri");
                        if (re == null)
                        {
                            continue;
                        }
                        if (par.fgs[0] != Color.Empty || par.bgs[0] != Color.Empty)
                        {
                            AddRegex(re, SetColor(inCS, ref n_klass, par.ForeColor, par.BackColor));
                        }
                        if (par.GroupCount > 1)
                        {
                            ccs.Clear();
                            for (int i = 1; i < par.GroupCount; ++i)
                            {
                                ccs.Add(SetColor(inCS, ref n_klass, par.GroupForeColor(i), par.GroupBackColor(i)));
                            }
                            AddRegex(re, ccs.ToArray());
                        }
                        break;
                    // Recolors the built-in Number class directly, so it uses no custom class
                    // number and ignores any text after the prefix.
                    case "number":
                        inCS.SetColor(CharClass.Number, par.ForeColor, par.BackColor);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a custom class that already holds this exact foreground and background pair,
        /// searching down from index to base_klass + 1; otherwise it claims index + 1 and stores
        /// the pair. Example: with index 32, the first pair gets class 33; the same pair again
        /// finds 33 and leaves index at 33; a new pair gets 34.
        /// </summary>
        private CharClass SetColor(ColorScheme inCS, ref byte index, Color inFG, Color inBG)
        {
            CharClass cc;
            Color fg, bg;
            for (byte n = index; n > base_klass; --n)
            {
                cc = (CharClass)n;
                inCS.GetColor(cc, out fg, out bg);
                if (fg == inFG && bg == inBG)
                {
                    return cc;
                }
            }
            cc = (CharClass)(++index);
            inCS.SetColor(cc, inFG, inBG);
            return cc;
        }
    }

    /// <summary>
    /// Static helpers for reading SQLiteDataReader columns and running single SQL statements given
    /// as raw text. EscapeString and BoolString format values as SQL literals for such text.
    /// </summary>
    public class SQLiteTool
    {
        /// <summary>
        /// Each Get helper returns initial when the column is NULL, instead of calling the typed
        /// getter.
        /// </summary>
        public static int GetInt32(SQLiteDataReader inSQR, int index, int initial)
        {
            if (inSQR.IsDBNull(index))
            {
                return initial;
            }
            return inSQR.GetInt32(index);
        }
        public static long GetInt64(SQLiteDataReader inSQR, int index, long initial)
        {
            if (inSQR.IsDBNull(index))
            {
                return initial;
            }
            return inSQR.GetInt64(index);
        }
        public static string GetString(SQLiteDataReader inSQR, int index, string initial)
        {
            if (inSQR.IsDBNull(index))
            {
                return initial;
            }
            return inSQR.GetString(index);
        }
        public static bool GetBoolean(SQLiteDataReader inSQR, int index, bool initial)
        {
            if (inSQR.IsDBNull(index))
            {
                return initial;
            }
            return inSQR.GetBoolean(index);
        }

        /// <summary>
        /// Returns the first column of the first row, or -1 when there is no row or the value is
        /// NULL. The using blocks dispose the reader and command even when an exception is thrown.
        /// </summary>
        public static int ReadInt32(SQLiteConnection inDB, string inCommand)
        {
            int result = -1;
            using (SQLiteCommand com = inDB.CreateCommand())
            {
                com.CommandText = inCommand;
                using (SQLiteDataReader sqr = com.ExecuteReader())
                {
                    if (sqr.Read())
                    {
                        result = GetInt32(sqr, 0, result);
                    }
                }
            }
            return result;
        }

        public static long ReadInt64(SQLiteConnection inDB, string inCommand)
        {
            long result = -1;
            using (SQLiteCommand com = inDB.CreateCommand())
            {
                com.CommandText = inCommand;
                using (SQLiteDataReader sqr = com.ExecuteReader())
                {
                    if (sqr.Read())
                    {
                        result = GetInt64(sqr, 0, result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Next free id from a MAX-style query: 7 gives 8, and -1 from no row or a NULL (which MAX
        /// returns on an empty table) gives 1. Any negative result gives 1.
        /// </summary>
        public static int ReadMaxID(SQLiteConnection inDB, string inCommand)
        {
            int n = ReadInt32(inDB, inCommand);
            return (n >= 0) ? n + 1 : 1;
        }
    
        /// <summary>
        /// Returns "" when there is no row or the value is NULL.
        /// </summary>
        public static string ReadString(SQLiteConnection inDB, string inCommand)
        {
            string result = "";
            using (SQLiteCommand com = inDB.CreateCommand())
            {
                com.CommandText = inCommand;
                using (SQLiteDataReader sqr = com.ExecuteReader())
                {
                    if (sqr.Read())
                    {
                        result = GetString(sqr, 0, result);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Reads the first length columns of the first row, with NULLs as "", or returns null when
        /// the query yields no row. length must not exceed the column count.
        /// </summary>
        public static string[] ReadStrings(SQLiteConnection inDB, string inCommand, int length)
        {
            using (SQLiteCommand com = inDB.CreateCommand())
            {
                com.CommandText = inCommand;
                using (SQLiteDataReader sqr = com.ExecuteReader())
                {
                    if (sqr.Read())
                    {
                        string[] result = new string[length];
                        for (int i = 0; i < result.Length; ++i)
                        {
                            result[i] = GetString(sqr, i, "");
                        }
                        return result;
                    }
                }
            }
            return null;
        }

        public static void ExecuteNonQuery(SQLiteConnection inDB, string inCommand)
        {
            using (SQLiteCommand com = inDB.CreateCommand())
            {
                com.CommandText = inCommand;
                com.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Wraps text as a quoted SQL string literal, doubling each single quote: it's becomes
        /// 'it''s'.
        /// </summary>
        public static string EscapeString(string inText)
        {
            return string.Format("'{0}'", inText.Replace("'", "''"));
        }

        /// <summary>
        /// Writes true and false into SQL text as 1 and 0.
        /// </summary>
        public static string BoolString(bool inB)
        {
            return inB ? "1" : "0";
        }
    }
}
