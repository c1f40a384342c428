/*
 * Runs a news ticker in a status strip: a label that scrolls through favourite nodes picked from
 * the database, beside an item-count label and a recent-items drop-down. Call Setup once after
 * construction, then SetupAppearance, because those two create the labels, tooltip, menu and fonts
 * that nearly every other member uses. A one-shot System.Threading.Timer drives OnTimerCallback.
 * Each tick either advances the pending NewsParameter in 50 ms steps, holds a finished item while
 * it is hovered, or picks the next valid index and schedules it. Ticks share state through `next`,
 * the `stop` flag and the current parameter kept in NEWS_LBL.Tag, and clicks report the current
 * target through NotifyClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace iCBM3 {
        public class CommandStatusClass : StatusStrip {

                // Delegate

                public event NotifyEventHandler NotifyClick;
                /// <summary>
                /// Queried by DispClear. While it returns true, the label keeps its text, and a
                /// handler must be attached before DispClear runs.
                /// </summary>
                public event RetBooleanEventHandler IsSoxBusy;

                // Components

                private ToolStripStatusLabel NEWS_LBL;
                private ToolStripStatusLabel COUNTER_LBL;
                /// <summary>
                /// Public so the owner can fill the drop-down; Setup wires its DropDownOpening to
                /// the handler passed in.
                /// </summary>
                public ToolStripDropDownButton RCNTITEM_MENU;
                private IContainer components;

                // News

                private System.Threading.Timer timer;
                /// <summary>
                /// The work for the next tick: a NewsParameter to display and scroll, a boxed int
                /// that makes the tick call Stop, or null to pick the following index.
                /// </summary>
                private object next;
                /// <summary>
                /// Set by StopTimer and Dispose. While true, StartTimer and OnTimerCallback return
                /// at once; public starters reset it before calling a tick directly.
                /// </summary>
                private bool stop;
                /// <summary>
                /// Candidates built by ListupNews and pruned in place by CheckNewsIndex as entries
                /// stop matching.
                /// </summary>
                private List<FavNode> newsList;
                private ContextMenuStrip newsMenu;
                private ToolTipEx tooltip;
                /// <summary>
                /// nFont is used for read items and plain messages, bFont (bold) for unread, iFont
                /// (bold italic) for new and recent; SetupAppearance replaces all three.
                /// </summary>
                private Font nFont;
                private Font bFont;
                private Font iFont;

                /// <summary>
                /// The timer ignores its state and passes null, so OnTimerCallback works from the
                /// `next` field rather than its argument.
                /// </summary>
                public CommandStatusClass() {
                        InitializeComponent();
                        newsList = new List<FavNode>();
                        timer = new System.Threading.Timer((s) => {
                                OnTimerCallback(null);
                        });
                }

                /// <summary>
                /// Must run once before the other members, since they dereference the label,
                /// tooltip and menu created here; inHandler lets the owner fill the recent-items
                /// menu just before it opens.
                /// </summary>
                public void Setup(EventHandler inHandler) {

                        NEWS_LBL = new ToolStripStatusLabel();
                        NEWS_LBL.MouseUp += OnNewsClick;
                        NEWS_LBL.MouseEnter += OnNewsMouseEnter;
                        NEWS_LBL.MouseLeave += OnNewsMouseLeave;
                        NEWS_LBL.MouseHover += OnNewsMouseHover;
                        NEWS_LBL.DisplayStyle = ToolStripItemDisplayStyle.Text;
                        // Spring lets the news label take all width the other two items leave,
                        // which PaddingSpace then measures.
                        NEWS_LBL.Spring = true;
                        NEWS_LBL.TextAlign = ContentAlignment.MiddleLeft;
                        NEWS_LBL.LinkBehavior = LinkBehavior.NeverUnderline;
                        NEWS_LBL.Margin = new Padding(0, 2, 0, 2);
                        COUNTER_LBL = new ToolStripStatusLabel();
                        COUNTER_LBL.BorderSides = ToolStripStatusLabelBorderSides.Left | ToolStripStatusLabelBorderSides.Right;
                        COUNTER_LBL.DisplayStyle = ToolStripItemDisplayStyle.Text;
                        COUNTER_LBL.TextAlign = ContentAlignment.MiddleCenter;
                        COUNTER_LBL.Margin = new Padding(2, 2, 2, 2);
                        COUNTER_LBL.ToolTipText = "項目数";
                        RCNTITEM_MENU = new ToolStripDropDownButton();
                        RCNTITEM_MENU.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                        RCNTITEM_MENU.Image = ImageList32.GetImage(IconType.EnumRecentItems);
                        RCNTITEM_MENU.ImageAlign = ContentAlignment.MiddleLeft;
                        RCNTITEM_MENU.TextAlign = ContentAlignment.MiddleLeft;
                        RCNTITEM_MENU.Margin = new Padding(2, 2, 2, 2);
                        this.RCNTITEM_MENU.DropDownOpening += inHandler;
                        this.Items.AddRange(new ToolStripItem[] {
                                NEWS_LBL,
                                COUNTER_LBL,
                                RCNTITEM_MENU
                        });

                        tooltip = new ToolTipEx(this);
                        newsMenu = new ContextMenuStrip();
                        newsMenu.Closed += OnNewsMenuClosed;
                        // The NewsMenuIsClosed getter unboxes newsMenu.Tag, so the flag must be
                        // stored before any handler or tick reads it.
                        NewsMenuIsClosed = true;
                        SetupNewsMenu();
                }

                /// <summary>
                /// With a skin image, the background image is used only when visual styles are
                /// supported and enabled and status_bg is set; otherwise a solid skin_bg colour is
                /// used. Fonts are rebuilt each call, so it must run before any message or
                /// PaddingSpace needs nFont or iFont.
                /// </summary>
                public void SetupAppearance() {
                        if(AppearanceTool.skin_image != null) {
                                BackColor = System.Drawing.Color.Empty;
                                if(System.Windows.Forms.VisualStyles.VisualStyleInformation.IsSupportedByOS &&
                                        System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser &&
                                        AppearanceTool.status_bg) {
                                        BackgroundImageLayout = AppearanceTool.skin_layout;
                                        BackgroundImage = AppearanceTool.skin_image;
                                } else {
                                        BackgroundImageLayout = ImageLayout.None;
                                        BackgroundImage = null;
                                }
                        } else {
                                BackColor = AppearanceTool.skin_bg;
                                BackgroundImage = null;
                        }
                        NEWS_LBL.LinkColor = AppearanceTool.status_fg;
                        NEWS_LBL.VisitedLinkColor = AppearanceTool.status_link;
                        NEWS_LBL.ActiveLinkColor = AppearanceTool.status_alink;
                        RCNTITEM_MENU.ForeColor = AppearanceTool.status_fg;
                        COUNTER_LBL.ForeColor = AppearanceTool.status_fg;
                        // The old fonts are kept so the label can be moved to the new font of the
                        // same weight; on the first call they are null and no swap happens.
                        Font oldN = nFont, oldB = bFont, oldI = iFont;
                        nFont = new Font(AppearanceTool.GetFontName(AppearanceTool.status_font_name), AppearanceTool.GetFontSize(AppearanceTool.status_font_size));
                        bFont = new Font(nFont, FontStyle.Bold);
                        iFont = new Font(nFont, FontStyle.Bold | FontStyle.Italic);
                        tooltip.Font = new Font(AppearanceTool.GetFontName(AppearanceTool.tooltip_font_name), AppearanceTool.GetFontSize(AppearanceTool.tooltip_font_size));
                        if(oldN != null) {
                                // Finds which of the old instances the label holds, so a bold
                                // unread item stays bold after a skin change.
                                if(NEWS_LBL.Font == oldB) {
                                        NEWS_LBL.Font = bFont;
                                } else if(NEWS_LBL.Font == oldI) {
                                        NEWS_LBL.Font = iFont;
                                } else if(NEWS_LBL.Font == oldN) {
                                        NEWS_LBL.Font = nFont;
                                }
                                // Disposed only after the label has been switched, so it never
                                // keeps drawing with a disposed font.
                                oldN.Dispose();
                                oldB.Dispose();
                                oldI.Dispose();
                        }
                }

                /// <summary>
                /// Rebuilds the context menu with OnNewsMenuClick as the item handler; Setup calls
                /// it once, and it is public so it can be called again later.
                /// </summary>
                public void SetupNewsMenu() {
                        FavTool.SetupBrowserMenu(newsMenu, OnNewsMenuClick, true, true);
                }

                // News

                private string ToolTipTitle => CurrentParameter != null ? CurrentParameter.RawText : "";

                /// <summary>
                /// For articles, returns the comment with macros removed, converted to plain text
                /// and passed news_disp_length. For other nodes it returns the popup macro value,
                /// or empty text when that macro is absent.
                /// </summary>
                private string ToolTipContent {
                        get {
                                string text = "";
                                if(CurrentParameter != null) {
                                        FavNode node = CurrentParameter.Target;
                                        if(node.IsArticle) {
                                                text = HtmlTool.ConvertToPlainText2(Macros.RemoveAll(node.comment), PrefTool.news_disp_length);
                                        } else if(Macros.Exists(node.comment, MacroKey.popup)) {
                                                string popup = Macros.GetStringU(node.comment, MacroKey.popup, "");
                                                text = popup;
                                        }
                                }
                                return text;
                        }
                }

                /// <summary>
                /// Counts how many full-width spaces fill half the label in the New font, for
                /// example a 400 px label with 16 px spaces gives (int)(0.5*400/16) = 12.
                /// GetNewsParameter and QuickStart pass it to each NewsParameter.
                /// </summary>
                private int PaddingSpace {
                        get {
                                Graphics g = this.CreateGraphics();
                                SizeF size = g.MeasureString("　", GetFont(FavStatus.New));
                                g.Dispose();
                                return (int)(0.5 * NEWS_LBL.Width / size.Width);
                        }
                }

                /// <summary>
                /// LinkVisited doubles as the mouse-over flag set on enter; an open context menu
                /// also counts, so the shown item is held while the menu is up.
                /// </summary>
                private bool IsHovering => NEWS_LBL.LinkVisited || !NewsMenuIsClosed;

                /// <summary>
                /// DispMessage skips unforced updates while the top-level form is minimized, and
                /// DelayStart and QuickStart do nothing then.
                /// </summary>
                private bool IsVisibleWindow => ((Form)this.TopLevelControl).WindowState != FormWindowState.Minimized;

                /// <summary>
                /// Hover effects apply only when the owning form is the active form.
                /// </summary>
                private bool IsActiveWindow => (Form)this.TopLevelControl == Form.ActiveForm;

                /// <summary>
                /// Stored in the menu's Tag. It is true at setup and after the Closed event, and
                /// false while a right-click has the menu open.
                /// </summary>
                private bool NewsMenuIsClosed {
                        get { return (bool)newsMenu.Tag; }
                        set { newsMenu.Tag = value; }
                }

                /// <summary>
                /// The item now displayed, kept in the label's Tag; null means no news is showing,
                /// and the next tick then starts from index 0.
                /// </summary>
                private NewsParameter CurrentParameter {
                        get {
                                return NEWS_LBL.Tag != null ? (NewsParameter)NEWS_LBL.Tag : null;
                        }
                        set { NEWS_LBL.Tag = value; }
                }

                public void ClearCurrentParameter() {
                        CurrentParameter = null;
                }

                /// <summary>
                /// Items whose Tag is an int pass it as an index to OpenURLWith, and any other tag
                /// moves to the item; Tag is dereferenced, so it must not be null.
                /// </summary>
                private void OnNewsMenuClick(object sender, EventArgs e) {
                        ToolStripMenuItem item = (ToolStripMenuItem)sender;
                        if(item.Tag.GetType() == typeof(int)) {
                                OpenURLWith((int)item.Tag);
                        } else {
                                MoveToItem();
                        }
                }

                /// <summary>
                /// Ends the menu's hover state: restores the link colour and clears LinkVisited so
                /// the ticker stops holding the item.
                /// </summary>
                private void OnNewsMenuClosed(object sender, ToolStripDropDownClosedEventArgs e) {
                        NewsMenuIsClosed = true;
                        NEWS_LBL.VisitedLinkColor = AppearanceTool.status_link;
                        NEWS_LBL.LinkVisited = false;
                }

                /// <summary>
                /// Acts only while the mouse is over the label and the menu is closed; wheel up
                /// (Delta 120) moves to the previous item (-1), wheel down to the next.
                /// </summary>
                protected override void OnMouseWheel(MouseEventArgs e) {
                        base.OnMouseWheel(e);
                        if(NEWS_LBL.LinkVisited && NewsMenuIsClosed) {
                                MoveNews(e.Delta > 0 ? -1 : 1);
                        }
                }

                /// <summary>
                /// GetNewsParameter wraps the index, so offset -1 from index 0 lands on the last
                /// surviving entry. StopTimer cancels the pending tick, and `stop` is reset so the
                /// direct call below is not ignored. Clearing CurrentParameter keeps the
                /// hold-while-hovering branch from catching the old item.
                /// </summary>
                public void MoveNews(int offset) {
                        if(CurrentParameter != null) {
                                NewsParameter next;
                                if((next = GetNewsParameter(CurrentParameter.Index + offset)) != null) {
                                        StopTimer();
                                        next.SetScrollEnd();
                                        ClearCurrentParameter();
                                        stop = false;
                                        // Assigns the field, not the local of the same name, so
                                        // the tick takes its `next` branch with this parameter.
                                        OnTimerCallback(this.next = next);
                                        if(NEWS_LBL.LinkVisited && NewsMenuIsClosed) {
                                                ShowToolTip();
                                        }
                                }
                        }
                }

                /// <summary>
                /// Left click moves to the item. Right click marks the menu open, colours the label
                /// as active and shows the menu at the click point.
                /// </summary>
                private void OnNewsClick(object sender, MouseEventArgs e) {
                        if(CurrentParameter != null) {
                                HideToolTip();
                                switch(e.Button) {
                                        case MouseButtons.Left:
                                                MoveToItem();
                                                break;
                                        case MouseButtons.Right:
                                                NewsMenuIsClosed = false;
                                                ((ToolStripStatusLabel)sender).VisitedLinkColor = AppearanceTool.status_alink;
                                                newsMenu.Show(this, new Point(e.X, e.Y));
                                                break;
                                }
                        }
                }

                /// <summary>
                /// Clears the hover flag only when no menu is open; otherwise OnNewsMenuClosed does
                /// it.
                /// </summary>
                private void OnNewsMouseLeave(object sender, EventArgs e) {
                        if(CurrentParameter != null) {
                                if(NEWS_LBL.IsLink && NewsMenuIsClosed) {
                                        NEWS_LBL.LinkVisited = false;
                                }
                                HideToolTip();
                        }
                }

                private void OnNewsMouseEnter(object sender, EventArgs e) {
                        if(IsActiveWindow && CurrentParameter != null) {
                                if(NEWS_LBL.IsLink) {
                                        NEWS_LBL.LinkVisited = true;
                                }
                                // Focus lets the strip receive wheel messages for OnMouseWheel.
                                this.Focus();
                        }
                }

                private void OnNewsMouseHover(object sender, EventArgs e) {
                        if(IsActiveWindow && CurrentParameter != null) {
                                if(NEWS_LBL.LinkVisited && NewsMenuIsClosed) {
                                        ShowToolTip();
                                }
                        }
                }

                /// <summary>
                /// tooltip.Tag holds the last title shown, so hovering the same item again does not
                /// reopen it. HideToolTip resets it to "", so an item with an empty title is never
                /// shown.
                /// </summary>
                private void ShowToolTip() {
                        if(PrefTool.news_disp_tooltip) {
                                string title = ToolTipTitle;
                                if(tooltip.Tag == null || title != (string)tooltip.Tag) {
                                        Point pt = this.PointToClient(Control.MousePosition);
                                        tooltip.ShowToolTip(pt, new ToolTipExContent[] { new ToolTipExContent(ToolTipExContentType.Title, title), new ToolTipExContent(ToolTipExContentType.News, ToolTipContent) });
                                        tooltip.Tag = title;
                                }
                        }
                }

                private void HideToolTip() {
                        if(PrefTool.news_disp_tooltip) {
                                tooltip.HideToolTip();
                                tooltip.Tag = "";
                        }
                }

                /// <summary>
                /// Raises NotifyClick with the chosen browser index and the current target, then
                /// redisplays that item.
                /// </summary>
                private void OpenURLWith(int index) {
                        if(CurrentParameter != null) {
                                NotifyClick(this, new NotifyEventArgs(index, CurrentParameter.Target));
                                DispNews(CurrentParameter);
                        }
                }

                private void MoveToItem() {
                        NewsParameter par;
                        if((par = CurrentParameter) != null) {
                                NotifyClick(this, new NotifyEventArgs(CommandType.MoveToItem, par.Target));
                                DispNews(par);
                        }
                }

                /// <summary>
                /// Goes through Invoke because ticks arrive on a thread-pool thread. Any exception
                /// from the call is passed to RecordAndDispError instead of escaping into that
                /// thread.
                /// </summary>
                private void DispNews(NewsParameter inPar) {
                        try {
                                this.Invoke((MethodInvoker)delegate {
                                        DispMessage(inPar);
                                });
                        } catch(Exception e) {
                                FileTool.RecordAndDispError(e);
                        }
                }

                /// <summary>
                /// With news running, the ticker is paused for the message, which is not forced and
                /// so is skipped while minimized. The current item is reset to scroll from the
                /// start after news_disp_delay seconds (5 gives 5000 ms). With no news, only the
                /// message is shown.
                /// </summary>
                public void DispBreak(string msg, Color color) {
                        NewsParameter par;
                        if((par = CurrentParameter) != null) {
                                StopTimer();
                                InvokeDispMessage(msg, color, false);
                                stop = false;
                                par.SetScrollBegin();
                                StartTimer(PrefTool.news_disp_delay * 1000, par);
                        } else {
                                InvokeDispMessage(msg, color, false);
                        }
                }

                public void DispBreak(string msg) {
                        DispBreak(msg, AppearanceTool.status_link);
                }

                /// <summary>
                /// Shows the message in the error colour, then plays the error sound.
                /// </summary>
                public void DispError(string msg) {
                        DispBreak(msg, AppearanceTool.status_error);
                        WinAPI.PlayError();
                }

                public void DispResult(string msg) {
                        DispBreak(msg, AppearanceTool.status_link);
                }

                /// <summary>
                /// Clears the label only when no news item is shown and the busy check returns
                /// false.
                /// </summary>
                public void DispClear() {
                        if(CurrentParameter == null && !IsSoxBusy()) {
                                InvokeDispMessage("");
                        }
                }

                /// <summary>
                /// InvokeDispMessage(string) forces the update, so the standby text appears even
                /// while minimized.
                /// </summary>
                private void DispStop() {
                        InvokeDispMessage("待機中");
                }

                public void DispMessage(string msg) {
                        DispMessage(msg, false, nFont, AppearanceTool.status_fg, false);
                }

                /// <summary>
                /// Shows a news item as a link in the font for its status; a null parameter shows
                /// an error message instead.
                /// </summary>
                private void DispMessage(NewsParameter inPar) {
                        try {
                                if(inPar != null) {
                                        DispMessage(inPar.NewsText, true, GetFont(inPar.Target.status), AppearanceTool.status_fg, false);
                                } else {
                                        DispError("なんやねん");
                                }
                        } catch(Exception e) {
                                FileTool.RecordAndDispError(e);
                        }
                }

                private void DispMessage(string msg, Color color, bool force) {
                        DispMessage(msg, false, nFont, color, force);
                }

                /// <summary>
                /// Uses the non-short-circuit `|`, so both operands are evaluated. Each property is
                /// assigned only when it differs, so the 50 ms scroll ticks change only the text.
                /// </summary>
                public void DispMessage(string msg, bool link, Font font, Color color, bool force) {
                        if(IsVisibleWindow | force) {
                                if(NEWS_LBL.IsLink != link) {
                                        NEWS_LBL.IsLink = link;
                                }
                                if(NEWS_LBL.Font != font) {
                                        NEWS_LBL.Font = font;
                                }
                                if(NEWS_LBL.ForeColor != color) {
                                        NEWS_LBL.ForeColor = color;
                                }
                                if(NEWS_LBL.Text != msg) {
                                        NEWS_LBL.Text = msg;
                                }
                        }
                }

                private void InvokeDispMessage(string msg) {
                        InvokeDispMessage(msg, AppearanceTool.status_fg, true);
                }

                /// <summary>
                /// Marshals to the UI thread only when called from another thread, such as the
                /// timer.
                /// </summary>
                private void InvokeDispMessage(string msg, Color color, bool force) {
                        if(InvokeRequired) {
                                this.Invoke((MethodInvoker)delegate {
                                        DispMessage(msg, color, force);
                                });
                        } else {
                                DispMessage(msg, color, force);
                        }
                }

                public void DispListCount(string msg) {
                        COUNTER_LBL.Text = msg;
                }

                /// <summary>
                /// Prefixes a space to separate the count from the icon, for example 3 becomes "
                /// 3".
                /// </summary>
                public void DispRecentCheckItemsCount(int count) {
                        RCNTITEM_MENU.Text = string.Format(" {0}", count);
                }

                public void SetRecentCheckMenuToolTip(string inText) {
                        RCNTITEM_MENU.ToolTipText = inText;
                }

                /// <summary>
                /// Status values other than the four listed fall back to the normal font.
                /// </summary>
                private Font GetFont(FavStatus inStat) {
                        Font font = nFont;
                        switch(inStat) {
                                case FavStatus.Read: font = nFont; break;
                                case FavStatus.Unread: font = bFont; break;
                                case FavStatus.New: font = iFont; break;
                                case FavStatus.Recent: font = iFont; break;
                        }
                        return font;
                }

                /// <summary>
                /// Rebuilds the list and runs a tick with nothing pending, so the first item is
                /// scheduled after news_disp_delay seconds, or news_disp_time if an item is still
                /// current.
                /// </summary>
                public void DelayStart() {
                        if(IsVisibleWindow) {
                                ListupNews();
                                stop = false;
                                OnTimerCallback(next = null);
                        }
                }

                /// <summary>
                /// Shows the first listed item right away and begins scrolling it; with an empty
                /// list it falls back to the DelayStart path.
                /// </summary>
                public void QuickStart() {
                        if(IsVisibleWindow) {
                                ListupNews();
                                stop = false;
                                if(newsList.Count > 0) {
                                        OnTimerCallback(next = new NewsParameter(newsList[0], 0, PaddingSpace));
                                } else {
                                        OnTimerCallback(next = null);
                                }
                        }
                }

                /// <summary>
                /// The timer is stopped first so no tick can overwrite the standby text; the item,
                /// tooltip and menu are then cleared.
                /// </summary>
                public void Stop() {
                        StopTimer();
                        DispStop();
                        ClearCurrentParameter();
                        HideToolTip();
                        CloseNewsMenu();
                }

                public void CloseNewsMenu() {
                        if(!NewsMenuIsClosed) {
                                newsMenu.Close();
                        }
                }

                /// <summary>
                /// Stores the work before calling Change so the tick reads it; does nothing once
                /// stopped.
                /// </summary>
                private void StartTimer(int inTime, object inPar) {
                        if(stop) { return; }
                        next = inPar;
                        timer.Change(inTime, -1);
                }

                /// <summary>
                /// Change(-1, -1) cancels the pending tick, and the flag makes a callback already
                /// running return at once.
                /// </summary>
                private void StopTimer() {
                        if(!stop && timer != null) {
                                stop = true;
                                timer.Change(-1, -1);
                        }
                }

                /// <summary>
                /// Checks three cases in order. A current item that has finished scrolling and is
                /// hovered is redisplayed and checked again after 1 s. A pending NewsParameter is
                /// shown and stepped every 50 ms, becoming current at its scroll edge; when
                /// Scroll() reports it is done, the method recurses with next null. Otherwise the
                /// next index is scheduled.
                /// </summary>
                private void OnTimerCallback(object stat) {
                        if(stop) { return; }

                        if(CurrentParameter != null && CurrentParameter.IsScrollEnd && IsHovering) {
                                DispNews(CurrentParameter);
                                StartTimer(1 * 1000, stat);
                                return;
                        }

                        if(next != null) {
                                if(next.GetType() == typeof(NewsParameter)) {
                                        NewsParameter par = (NewsParameter)next;
                                        DispNews(par);
                                        if(par.IsScrollEdge) {
                                                CurrentParameter = par;
                                        }
                                        if(par.Scroll()) {
                                                next = null;
                                                OnTimerCallback(next);
                                        } else {
                                                StartTimer(50, par);
                                        }
                                        return;
                                } else {
                                        // A non-NewsParameter value (the boxed 1 set below) means
                                        // no valid news remained, so Stop runs on the UI thread.
                                        this.Invoke((MethodInvoker)delegate {
                                                Stop();
                                        });
                                        return;
                                }
                        }

                        int nextIndex;
                        int delay;
                        // After a shown item the wait is news_disp_time seconds; from a fresh
                        // start it is news_disp_delay. For example, current index 4 in a 5-entry
                        // list with news_disp_time 10 gives index 5, which CheckNewsIndex wraps to
                        // 0, scheduled in 10000 ms.
                        if(CurrentParameter != null) {
                                nextIndex = CurrentParameter.Index + 1;
                                delay = PrefTool.news_disp_time;
                        } else {
                                nextIndex = 0;
                                delay = PrefTool.news_disp_delay;
                        }
                        NewsParameter np ;
                        delay *= 1000;
                        if((np = GetNewsParameter(nextIndex)) != null) {
                                StartTimer(delay, np);
                        } else {
                                StartTimer(delay, 1);
                        }
                }

                /// <summary>
                /// Returns null when no list entry passes the checks; the returned parameter
                /// records the resolved index, which may differ from the one asked for.
                /// </summary>
                private NewsParameter GetNewsParameter(int index) {
                        if((index = CheckNewsIndex(index)) != -1) {
                                return new NewsParameter(newsList[index], index, PaddingSpace);
                        } else {
                                return null;
                        }
                }

                /// <summary>
                /// An out-of-range index jumps to the other end: -1 becomes the last entry and
                /// Count becomes 0. A failing entry is removed and the same index retried, which
                /// now holds the following entry. For example, with A,B,C and index 3, the index
                /// wraps to 0; if A has expired it is removed, and index 0 then tests B. Each pass
                /// either returns or shrinks the list, so the loop ends.
                /// </summary>
                private int CheckNewsIndex(int index) {
                        if(PrefTool.news_permit != "なし") {
                                while(newsList.Count > 0) {
                                        if(index < 0) {
                                                index = newsList.Count - 1;
                                        } else if(index > newsList.Count - 1) {
                                                index = 0;
                                        }
                                        FavNode node = newsList[index];
                                        string state;
                                        double expire;
                                        // Articles take their rules from their parent node's
                                        // macros.
                                        state = GetNewsMacroInfo(node.IsArticle ? node.parent : node, out expire);
                                        if(IsMatch(node, state) && IsMatch(node, expire)) {
                                                return index;
                                        } else {
                                                newsList.RemoveAt(index);
                                        }
                                }
                        } else {
                                // With the news_permit preference "なし", the list is emptied and no
                                // news is shown.
                                newsList.Clear();
                        }
                        return -1;
                }

                /// <summary>
                /// Per-node macros override the preferences: expire from news_expire and the permit
                /// string from news_permit.
                /// </summary>
                private string GetNewsMacroInfo(FavNode inNode, out double expire) {
                        expire = Macros.GetSpan(inNode.comment, MacroKey.news, SubKey.expire, PrefTool.news_expire);
                        return Macros.GetString(inNode.comment, MacroKey.news, SubKey.permit, PrefTool.news_permit);
                }

                /// <summary>
                /// expire is in hours, and a negative value turns the check off. The cutoff is
                /// formatted as fixed-width text and compared with `modified` as strings, so it
                /// orders correctly only when `modified` uses the same format; for example, expire
                /// 24 keeps nodes modified within the last 24 hours.
                /// </summary>
                private bool IsMatch(FavNode inNode, double expire) {
                        if(expire >= 0) {
                                string mod = inNode.modified;
                                DateTime today = DateTime.Now;
                                today = today.AddHours(-expire);
                                string str = today.ToString("yyyy/MM/dd HH:mm:ss");
                                return mod.CompareTo(str) >= 0;
                        } else {
                                return true;
                        }
                }

                /// <summary>
                /// "全部" accepts every node; any value not listed rejects it.
                /// </summary>
                public bool IsMatch(FavNode inNode, string state) {
                        bool isMatch = true;
                        switch(state) {
                                case "最新": isMatch = inNode.IsRecent; break;
                                case "新着": isMatch = inNode.IsNew; break;
                                case "未読": isMatch = inNode.IsUnread; break;
                                case "全部": break;
                                default: isMatch = false; break;
                        }
                        return isMatch;
                }

                /// <summary>
                /// Each enabled database node must first pass its own permit. Feeds then contribute
                /// their children that pass the feed's permit and expiry, while other nodes are
                /// added themselves if not expired. The result is sorted descending with
                /// FavNodeComparer using key 1.
                /// </summary>
                private void ListupNews() {
                        newsList.Clear();
                        string permit;
                        double expire;
                        foreach(FavNode node in Database.database) {
                                if(SoxTool.EnableCheck(node)) {
                                        permit = GetNewsMacroInfo(node, out expire);
                                        if(IsMatch(node, permit)) {
                                                if(node.type == FavType.Feed) {
                                                        foreach(FavNode child in node.child) {
                                                                if(IsMatch(child, permit) && IsMatch(child, expire)) {
                                                                        newsList.Add(child);
                                                                }
                                                        }
                                                } else {
                                                        if(IsMatch(node, expire)) {
                                                                newsList.Add(node);
                                                        }
                                                }
                                        }
                                }
                        }
                        newsList.Sort(new FavNodeComparer(1, SortOrder.Descending));
                }

                /// <summary>
                /// `stop` is set before the timer is disposed, so a callback already in flight
                /// returns without touching disposed controls.
                /// </summary>
                protected override void Dispose(bool disposing) {
                        if(disposing && (components != null)) {
                                components.Dispose();
                        }
                        if(disposing && timer != null) {
                                stop = true;
                                timer.Dispose();
                        }
                        base.Dispose(disposing);
                }

                /// <summary>
                /// Creates the container that Dispose releases.
                /// </summary>
                private void InitializeComponent() {
                        this.components = new System.ComponentModel.Container();
                }
        }
}
