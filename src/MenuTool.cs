/*
 * Builds Windows Forms menus: it fills tool strip collections from an XML menu file found under
 * the user's preference path, creates command items whose icon and shortcut depend on their
 * CommandType, and expands preference lists into nested submenus. Every clickable item carries a
 * Tag (a CommandType, a browser index, a search engine or its name, a CopyParameter, a drag
 * effect, a MacroKey or a SubKey), so one shared EventHandler can tell which item fired. The macro
 * menu needs a set call order: SetupMacroMenu stores the IMacroEdit in a static field, and only
 * then can the shared click handler turn a clicked item's place in the MacroKey, SubKey and value
 * tree into Replace or Append calls. Items that NewMenuItem creates with a click handler are
 * ContextMenuItem instances, whose shortcut keys fire only while the focus is inside the control
 * that owns their context menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace iCBM3
{
    /// <summary>
    /// All members are static; the only state is mEdit, which SetupMacroMenu writes and
    /// OnMacroMenuClick reads.
    /// </summary>
    public class MenuTool
    {
        /// <summary>
        /// Target of macro menu clicks; null until SetupMacroMenu runs, and replaced on each call,
        /// so a click on a menu built earlier still goes to the most recently set editor.
        /// </summary>
        private static IMacroEdit mEdit;

        /// <summary>
        /// Passes no search engine list, so search engine entries in this menu get their
        /// SearchEngine object as Tag.
        /// </summary>
        public static void Load(String inName, ContextMenuStrip inMenu, EventHandler inHandler)
        {
            Load(inName, inMenu.Items, inHandler, null);
        }

        /// <summary>
        /// Resolves inName through PrefTool.GetUserPath, loads the XML, and builds one entry per
        /// child of the root's Menu element. When inList is non-null, each search engine found is
        /// also added to it and its item is tagged with the engine's name instead of the engine.
        /// </summary>
        public static void Load(String inName, ToolStripItemCollection inItems, EventHandler inHandler, List<SearchEngine> inList)
        {
            try
            {
                String path = PrefTool.GetUserPath(inName);
                XmlElement root = XmlTool.Load(path);
                // Existing items are dropped before the rebuild, so a second Load replaces the
                // menu rather than appending to it.
                inItems.Clear();
                foreach (XmlElement xe in root["Menu"].ChildNodes) Load(xe, inItems, inHandler, inList);
            }
            catch (Exception ex)
            {
                // Any failure while loading or building ends up here, including a root without a
                // Menu element (the XmlElement indexer then returns null and the foreach throws);
                // the error is recorded and shown, then the process exits with code 1.
                FileTool.RecordAndDispError(ex);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Turns one XML element into menu entries and recurses for nested parents; elements with
        /// any name other than parent or menuItem add nothing.
        /// </summary>
        private static void Load(XmlElement inXE, ToolStripItemCollection inItems, EventHandler inHandler, List<SearchEngine> inList)
        {
            String name;
            switch (inXE.Name)
            {
                // A parent becomes a submenu holding its children; name and icon default to empty
                // strings when GetString finds nothing, and the icon text goes through
                // ImageList32.LoadImageOrIcon.
                case "parent":
                    name = "";
                    String icon = "";
                    XmlTool.GetString(ref name, "name", inXE);
                    XmlTool.GetString(ref icon, "icon", inXE);
                    ToolStripMenuItem parent;
                    inItems.Add((parent = MenuTool.NewParent(name, icon)));
                    foreach (XmlElement xeChild in inXE.ChildNodes)
                    {
                        MenuTool.Load(xeChild, parent.DropDownItems, inHandler, inList);
                    }
                    break;
                // Attributes are tried in order: command, else name (a search engine), else the
                // element becomes a separator. Example: a bare menuItem element with neither
                // attribute yields one separator.
                case "menuItem":
                    name = "";
                    if (XmlTool.GetString(ref name, "command", inXE))
                    {
                        try
                        {
                            // Enum.Parse throws on text that names no CommandType; the empty catch
                            // swallows that and anything NewMenuItem throws, so such an entry is
                            // dropped and loading continues.
                            CommandType type = (CommandType)Enum.Parse(typeof(CommandType), name);
                            // These two commands expand into several sibling items (the copy
                            // template list, or Back plus Forward) added straight into inItems
                            // instead of one item.
                            if (type == CommandType.CopyTemplate || type == CommandType.GoBF)
                                AppendToolStripMenuItems(inItems, type, inHandler, true);
                            else
                                inItems.Add(MenuTool.NewMenuItem(type, inHandler, true));
                        }
                        catch { }
                    }
                    else if (XmlTool.GetString(ref name, "name", inXE))
                    {
                        // url, encode and icon stay empty when their attributes are absent.
                        String url = String.Empty, encode = String.Empty;
                        icon = String.Empty;
                        XmlTool.GetString(ref url, "url", inXE);
                        XmlTool.GetString(ref encode, "encode", inXE);
                        XmlTool.GetString(ref icon, "icon", inXE);
                        SearchEngine se = new SearchEngine(name, url, encode, icon);
                        // With a list the handler receives only the name in Tag and has to find
                        // the engine in the list; without one the Tag is the engine itself.
                        if (inList != null)
                        {
                            inList.Add(se);
                            inItems.Add(MenuTool.NewMenuItem(se.name, se.icon, se.name, inHandler));
                        }
                        else inItems.Add(NewMenuItem(se.name, se.icon, se, inHandler));
                    }
                    else
                        inItems.Add(MenuTool.NewSeperator());
                    break;
            }
        }

        /// <summary>
        /// Maps a digit to the numeric keypad key by enum name: 3 gives "NumPad3", then
        /// Keys.NumPad3. Values outside 0 to 9 make a name Enum.Parse rejects; the only caller
        /// keeps count below 10.
        /// </summary>
        private static Keys GetNumericKeys(int num)
        {
            return (Keys)Enum.Parse(typeof(Keys), "NumPad" + num.ToString());
        }

        /// <summary>
        /// History and OpenUrlWith become submenus with no click handler of their own; every other
        /// command becomes a ContextMenuItem tagged with its CommandType. When shortcut is false
        /// the key and display text are still chosen but never applied to the item.
        /// </summary>
        public static ToolStripMenuItem NewMenuItem(CommandType inType, EventHandler inHandler, bool shortcut)
        {
            ToolStripMenuItem item;
            if (inType == CommandType.History)
            {
                item = MenuTool.NewParent(Constants.GetMenuTitle(inType));
                // The history submenu is filled by SearchTool with true passed through, whatever
                // this call's shortcut argument is.
                SearchTool.SetupEnumHistoryMenu(item.DropDownItems, inHandler, true);
            }
            else if (inType == CommandType.OpenUrlWith)
            {
                item = MenuTool.NewParent(Constants.GetMenuTitle(inType));
                // count is the browser's position in PrefTool.browsers and rises for every entry,
                // skipped ones too, so each Tag is that position, not the row in the submenu.
                // Example: browsers missing, active, active give tags 1 and 2.
                int count = 0;
                foreach (BrowserFile bf in PrefTool.browsers)
                {
                    if (bf.Exists && bf.Active)
                    {
                        ToolStripMenuItem et;
                        item.DropDownItems.Add(et = MenuTool.NewMenuItem(bf.Name, bf.icon, count, inHandler));
                        // The default browser is matched by that same position and drawn bold.
                        if (count == PrefTool.launch_browser_default)
                            et.Font = new Font(et.Font, FontStyle.Bold);
                    }
                    count++;
                }
                // The podcast play and download items always get their shortcuts, since true is
                // passed here.
                item.DropDownItems.AddRange(new ToolStripItem[] {
                    NewSeperator(),
                    NewMenuItem(CommandType.PlayPodcast, inHandler, true),
                    NewMenuItem(CommandType.DownloadPodcast, inHandler, true)
                });
            }
            else
            {
                // icon holds either an IconType, resolved below through ImageList32, or a ready
                // Image; Keys.None and an empty shortText mean nothing is applied.
                Object icon = null;
                Keys shortKeys = Keys.None;
                String shortText = String.Empty;
                switch (inType)
                {
                    case CommandType.AllAliasItems: icon = ImageList32.GetImage(ImageList32.GetIconIndex(FavType.Alias, 0)); break;
                    case CommandType.AllAppItems: icon = IconType.App; break;
                    case CommandType.AllEntryItems: icon = IconType.Entries; shortKeys = Keys.Control | Keys.L; break;
                    case CommandType.AllHibernateFeeds: icon = IconType.OffFeed; break;
                    case CommandType.AllMemoItems: icon = ImageList32.GetImage(ImageList32.GetIconIndex(FavType.Memo, 0)); break;
                    case CommandType.AllSpecialItems: icon = ImageList32.GetImage(ImageList32.GetIconIndex(FavType.Folder, 0)); break;
                    case CommandType.ChangeLayout: icon = IconType.Layout; break;
                    case CommandType.ChangeLayoutRev: shortKeys = Keys.Shift | Keys.F12; break;
                    case CommandType.CollapseLowerTree: shortKeys = Keys.Control | Keys.Shift | Keys.W; break;
                    case CommandType.CollapseOtherTree: shortKeys = Keys.Control | Keys.W; break;
                    case CommandType.CopyComment: shortKeys = Keys.Alt | Keys.Control | Keys.Shift | Keys.C; break;
                    case CommandType.CopyRSS: shortKeys = Keys.Alt | Keys.Control | Keys.C; break;
                    case CommandType.CopyTag: icon = IconType.Copy; break;
                    case CommandType.CopyTitle: shortKeys = Keys.Control | Keys.Shift | Keys.C; break;
                    case CommandType.CopyURL: icon = IconType.Copy; shortKeys = Keys.Control | Keys.C; break;
                    case CommandType.CreateAlias: shortKeys = Keys.Control | Keys.M; break;
                    case CommandType.CreateClone: shortKeys = Keys.Alt | Keys.Control | Keys.M; break;
                    case CommandType.CreateFolder: icon = IconType.CreateFolder; shortKeys = Keys.Alt | Keys.Control | Keys.N; break;
                    case CommandType.CreateItem: icon = IconType.CreateItem; shortKeys = Keys.Control | Keys.N; break;
                    case CommandType.DownloadPodcast: shortKeys = Keys.Alt | Keys.Control | Keys.P; break;
                    case CommandType.Edit: icon = IconType.Edit; shortKeys = Keys.Control | Keys.E; break;
                    case CommandType.EnumErrorItems: icon = IconType.EnumErrorItems; break;
                    case CommandType.EnumNewItems: shortKeys = Keys.Alt | Keys.Control | Keys.L; icon = IconType.EnumNewItems; break;
                    case CommandType.EnumRecentItems: icon = IconType.EnumRecentItems; break;
                    case CommandType.EnumUnreadItems: shortKeys = Keys.Control | Keys.Shift | Keys.L; icon = IconType.EnumUnreadItems; break;
                    case CommandType.ExpandAllTree: icon = IconType.Tree; shortKeys = Keys.Control | Keys.O; break;
                    case CommandType.ExpandLowerTree: shortKeys = Keys.Control | Keys.Shift | Keys.O; break;
                    case CommandType.Export: shortKeys = Keys.Control | Keys.S; icon = IconType.Export; break;
                    case CommandType.FlattenNewItems: shortKeys = Keys.Alt | Keys.Control | Keys.J; icon = IconType.EnumNewItems; break;
                    case CommandType.FlattenRecentItems: icon = IconType.EnumRecentItems; break;
                    case CommandType.FlattenUnreadItems: shortKeys = Keys.Control | Keys.Shift | Keys.J; icon = IconType.EnumUnreadItems; break;
                    // For the three navigation commands shortText replaces the text Windows Forms
                    // would otherwise show beside the item for shortKeys.
                    case CommandType.GoBack: icon = IconType.GoBack; shortText = "Ctrl+<"; shortKeys = Keys.Control | Keys.Back | Keys.ShiftKey | Keys.MButton | Keys.F17 | Keys.Space; break;
                    case CommandType.GoForward: icon = IconType.GoForward; shortText = "Ctrl+>"; shortKeys = Keys.Control | Keys.Back | Keys.ShiftKey | Keys.MButton | Keys.RButton | Keys.F17 | Keys.Space; break;
                    case CommandType.GoHome: icon = IconType.GoHome; shortText = "Ctrl+?"; shortKeys = Keys.Control | Keys.Back | Keys.ShiftKey | Keys.MButton | Keys.RButton | Keys.LButton | Keys.F17 | Keys.Space; break;
                    case CommandType.HistoryAll: shortKeys = Keys.Control | Keys.H; icon = IconType.History; break;
                    case CommandType.HistoryChrome: icon = ImageList32.GetBrowserIcon(BrowserType.Chrome); break;
                    case CommandType.HistoryFirefox: icon = ImageList32.GetBrowserIcon(BrowserType.Firefox); break;
                    case CommandType.HistoryLunascape: icon = ImageList32.GetBrowserIcon(BrowserType.Lunascape); break;
                    // Falls back to the Opera icon when none is found for Opera15.
                    case CommandType.HistoryOpera: icon = ImageList32.GetBrowserIcon(BrowserType.Opera15);
                        if (icon == null) icon = ImageList32.GetBrowserIcon(BrowserType.Opera); break;
                    case CommandType.HistoryVivaldi: icon = ImageList32.GetBrowserIcon(BrowserType.Vivaldi); break;
                    case CommandType.HistoryBrave: icon = ImageList32.GetBrowserIcon(BrowserType.Brave); break;
                    case CommandType.HistoryEdge: icon = ImageList32.GetBrowserIcon(BrowserType.Edge); break;
                    case CommandType.HistorySleipnir3: icon = ImageList32.GetBrowserIcon(BrowserType.Sleipnir); break;
                    case CommandType.InlineEdit: shortKeys = Keys.F2; break;
                    case CommandType.InsertLine: icon = IconType.InsertLine; shortKeys = Keys.Control | Keys.Shift | Keys.N; break;
                    case CommandType.MoveToItem: icon = IconType.Navigate; break;
                    case CommandType.MoveToParent: icon = IconType.ToParent; break;
                    case CommandType.MoveToTrash: icon = IconType.Trash; break;
                    case CommandType.Option: icon = IconType.Option; break;
                    case CommandType.Paste: icon = IconType.Paste; shortKeys = Keys.Control | Keys.V; break;
                    case CommandType.PlayPodcast: icon = ImageList32.GetImage(ImageList32.GetIconIndex(FavType.Podcast, 0)); shortKeys = Keys.Control | Keys.P; break;
                    case CommandType.Read: icon = IconType.Read; shortKeys = Keys.Control | Keys.R; break;
                    case CommandType.RecentVisitItems: icon = IconType.Recent; shortKeys = Keys.Control | Keys.I; break;
                    case CommandType.RefreshTagCloud: icon = IconType.Tags; break;
                    case CommandType.Remove: shortKeys = Keys.Delete; break;
                    case CommandType.Reset: icon = IconType.OffFeed; shortKeys = Keys.Control | Keys.Q; break;
                    case CommandType.SearchBookmark: icon = IconType.SearchItemAll; break;
                    case CommandType.SearchHistory: icon = IconType.History; break;
                    case CommandType.SelectAll: shortKeys = Keys.Control | Keys.A; break;
                    case CommandType.SelectNone: shortKeys = Keys.Control | Keys.Shift | Keys.A; break;
                    case CommandType.ShowNotify: icon = IconType.Notify; break;
                    case CommandType.ShowPocket: icon = IconType.Drop; break;
                    case CommandType.StartSelect: icon = IconType.Connect; break;
                    case CommandType.Stop: icon = IconType.Stop; break;
                    case CommandType.SynchroSelect: icon = IconType.Refresh; break;
                    case CommandType.TextConverter: shortKeys = Keys.Control | Keys.Shift | Keys.E; break;
                    case CommandType.Unread: icon = IconType.Unread; shortKeys = Keys.Control | Keys.U; break;
                }
                // ContextMenuItem rather than a plain item, so the shortcut set below is bound to
                // focus in the owning control.
                item = new ContextMenuItem();
                item.Text = Constants.GetMenuTitle(inType);
                if (shortcut)
                {
                    if (shortKeys != Keys.None)
                        item.ShortcutKeys = shortKeys;
                    if (shortText.Length != 0)
                        item.ShortcutKeyDisplayString = shortText;
                }
                if (icon != null)
                {
                    // An exact type test: a boxed IconType is looked up in ImageList32, anything
                    // else is cast to Image; the null check above keeps a missing browser icon out
                    // of this cast.
                    if (icon.GetType() == typeof(IconType))
                        item.Image = ImageList32.GetImage((IconType)icon);
                    else item.Image = (Image)icon;
                }
                // The handler reads Tag to tell which command was clicked, since many items share
                // one handler.
                item.Tag = inType;
                item.Click += inHandler;
            }
            return item;
        }

        /// <summary>
        /// The public overloads fill in image index -1 and Keys.None as needed and all end in the
        /// private builder below.
        /// </summary>
        public static ToolStripMenuItem NewMenuItem(String inText, object inType, EventHandler inHandler)
        {
            return NewMenuItem(inText, -1, inType, inHandler);
        }

        /// <summary>
        /// The IconType is passed on as its integer value and used as an image index.
        /// </summary>
        public static ToolStripMenuItem NewMenuItem(String inText, IconType inIcon, Keys inKey, object inType, EventHandler inHandler)
        {
            return NewMenuItem(inText, (int)inIcon, inKey, inType, inHandler);
        }

        public static ToolStripMenuItem NewMenuItem(String inText, int inIndex, object inType, EventHandler inHandler)
        {
            return NewMenuItem(inText, inIndex, Keys.None, inType, inHandler);
        }

        public static ToolStripMenuItem NewMenuItem(String inText, int inIndex, Keys inKey, object inType, EventHandler inHandler)
        {
            return NewMenuItem(inText, ImageList32.GetImage(inIndex), inKey, inType, inHandler);
        }

        public static ToolStripMenuItem NewMenuItem(String inText, Image inIcon, object inType, EventHandler inHandler)
        {
            return NewMenuItem(inText, inIcon, Keys.None, inType, inHandler);
        }

        /// <summary>
        /// Unlike the CommandType builder, ShortcutKeys is assigned even when it is Keys.None, and
        /// a null handler gives an item whose clicks raise nothing.
        /// </summary>
        private static ToolStripMenuItem NewMenuItem(String inText, Image inIcon, Keys inKey, object inType, EventHandler inHandler)
        {
            ToolStripMenuItem item = new ContextMenuItem();
            item.Text = inText;
            item.Image = inIcon;
            item.ShortcutKeys = inKey;
            item.Tag = inType;
            if (inHandler != null) item.Click += inHandler;
            return item;
        }

        /// <summary>
        /// An item of a context menu takes its shortcut key only while the control holding that
        /// menu, or a control inside it, has the focus, as Windows Forms does on Windows. Mono
        /// offers the key to every menu item first. Items of other strips keep their keys.
        /// </summary>
        private class ContextMenuItem : ToolStripMenuItem
        {
            /// <summary>
            /// Walks OwnerItem up to the top-level item; if that item's strip is a
            /// ContextMenuStrip, the key goes through only when the control that received the
            /// message, or an ancestor of it, has that menu as its ContextMenuStrip. Returning
            /// false leaves the key unhandled for others; items on other strips go straight to the
            /// base.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message m, Keys keyData)
            {
                ToolStripItem top = this;
                while (top.OwnerItem != null) top = top.OwnerItem;
                if (top.Owner is ContextMenuStrip menu)
                {
                    // FromChildHandle also maps the handle of an inner child window to its nearest
                    // control, so focus deep inside the owner still matches.
                    Control c = Control.FromChildHandle(m.HWnd);
                    while (c != null && c.ContextMenuStrip != menu) c = c.Parent;
                    if (c == null) return false;
                }
                return base.ProcessCmdKey(ref m, keyData);
            }
        }

        /// <summary>
        /// Separators carry no Tag and no handler.
        /// </summary>
        public static ToolStripSeparator NewSeperator()
        {
            return new ToolStripSeparator();
        }

        /// <summary>
        /// Parents have no click handler; the String overload hands the icon text to
        /// ImageList32.LoadImageOrIcon, the IconType overload looks the image up by enum.
        /// </summary>
        public static ToolStripMenuItem NewParent(String inText)
        {
            return NewParent(inText, (Image)null);
        }

        public static ToolStripMenuItem NewParent(String inText, IconType inIcon)
        {
            return NewParent(inText, ImageList32.GetImage(inIcon));
        }

        public static ToolStripMenuItem NewParent(String inText, String inIcon)
        {
            return NewParent(inText, ImageList32.LoadImageOrIcon(inIcon));
        }

        private static ToolStripMenuItem NewParent(String inText, Image inImage)
        {
            return new ToolStripMenuItem() { Text = inText, Image = inImage };
        }

        /// <summary>
        /// Entry names in the preference list encode structure: "-" is a separator, a name starting
        /// with "&lt;&lt;" opens a submenu titled with the rest trimmed, "&gt;&gt;" returns to the
        /// enclosing collection, anything else is a leaf tagged with its CopyParameter. Example
        /// with shortcut: "A", "&lt;&lt; Grp", "B", "&gt;&gt;", "C" gives A (Ctrl+NumPad0), Grp
        /// holding B (Ctrl+NumPad1), then C (Ctrl+NumPad2). OpenUrlWith reads launch_formats
        /// instead of copy_parameters.
        /// </summary>
        public static void AppendToolStripMenuItems(ToolStripItemCollection inItems, CommandType inType, EventHandler inHandler, bool shortcut)
        {
            switch (inType)
            {
                case CommandType.CopyTemplate:
                case CommandType.OpenUrlWith:
                    int count = 0;
                    ToolStripMenuItem o;
                    ToolStripItemCollection items = inItems;
                    // colStack keeps one enclosing collection per open group; items is the
                    // collection being filled now.
                    Stack<ToolStripItemCollection> colStack = new Stack<ToolStripItemCollection>();
                    foreach (CopyParameter cp in inType == CommandType.CopyTemplate ? PrefTool.copy_parameters : PrefTool.launch_formats)
                    {
                        if (cp.name == "-") items.Add(MenuTool.NewSeperator());
                        else if (cp.name.StartsWith("<<"))
                        {
                            colStack.Push(items);
                            items.Add(o = new ToolStripMenuItem(cp.name.Substring(2).Trim()));
                            items = o.DropDownItems;
                        }
                        else if (cp.name == ">>")
                        {
                            // A ">>" with no open group ends the whole expansion, so later entries
                            // are not added; an unclosed "<<" leaves the following entries inside
                            // that group.
                            if (colStack.Count <= 0) return;
                            items = colStack.Pop();
                        }
                        else
                        {
                            items.Add(o = MenuTool.NewMenuItem(cp.name, cp, inHandler));
                            // Only the first ten leaves, counted across all groups, get Ctrl plus
                            // NumPad0 to NumPad9; separators and group titles use no number.
                            if (shortcut && count < 10)
                                o.ShortcutKeys = (Keys.Control | GetNumericKeys(count++));
                        }
                    }
                    break;
                // Back and Forward are added as two separate command items, passing shortcut
                // through.
                case CommandType.GoBF:
                    inItems.Add(NewMenuItem(CommandType.GoBack, inHandler, shortcut));
                    inItems.Add(NewMenuItem(CommandType.GoForward, inHandler, shortcut));
                    break;
            }
        }

        /// <summary>
        /// Adds a separator and a parent with a fixed label, then returns that parent's drop-down
        /// list so the caller keeps adding there; Count - 1 is the parent just added.
        /// </summary>
        public static ToolStripItemCollection ContinueMenu(ToolStripItemCollection inMenu)
        {
            inMenu.Add(NewSeperator());
            inMenu.Add(NewParent("【メニューの続き】"));
            return ((ToolStripMenuItem)inMenu[inMenu.Count - 1]).DropDownItems;
        }

        /// <summary>
        /// Shortens, then escapes. Example with menu_length 5: "abcdefgh" becomes "abcde...", and
        /// "abcde" also becomes "abcde..." because the test is &gt;=. TrimEnd with an empty array
        /// trims whitespace, so spaces before the dots are dropped; then "A&amp;B" becomes
        /// "A&amp;&amp;B" so Windows Forms shows a literal ampersand instead of a mnemonic
        /// underline.
        /// </summary>
        public static String ReduceMenuTitle(String inText)
        {
            String title = inText;
            if (title.Length >= AppearanceTool.menu_length)
                title = title.Substring(0, AppearanceTool.menu_length).TrimEnd(new Char[0]) + "...";
            return title.Trim().Replace("&", "&&");
        }

        /// <summary>
        /// The handler reads Tag: DragDropEffects.Copy for the first item, DragDropEffects.Move for
        /// the second, null for the last; the first uses image index 3, the second the -1 default.
        /// </summary>
        public static ContextMenuStrip NewDragMenu(EventHandler inHandler)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.AddRange(new ToolStripItem[] {
                NewMenuItem("コピー", 3, DragDropEffects.Copy, inHandler),
                NewMenuItem("移動", DragDropEffects.Move, inHandler),
                NewSeperator(),
                NewMenuItem("キャンセル", null, inHandler)
            });
            return menu;
        }

        /// <summary>
        /// Clears inMenu, records inEdit as the click target, then adds the macro keys allowed for
        /// inType. The number given to display picks its sub items: 2 keeps child and css, 1 keeps
        /// me and url, 0 keeps all four.
        /// </summary>
        public static void SetupMacroMenu(ToolStripItemCollection inMenu, FavType inType, IMacroEdit inEdit)
        {
            inMenu.Clear();
            mEdit = inEdit;
            switch (inType)
            {
                case FavType.Bookmark:
                case FavType.Folder:
                case FavType.Scrap:
                case FavType.Trash:
                    inMenu.Add(NewMacroMenuItem(MacroKey.display, 2));
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.select));
                    inMenu.Add(NewMacroMenuItem(MacroKey.send));
                    inMenu.Add(NewMacroMenuItem(MacroKey.sort));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                case FavType.Feed:
                case FavType.Feed_OFF:
                case FavType.Feed_ON:
                    inMenu.Add(NewMacroMenuItem(MacroKey.cycle));
                    inMenu.Add(NewMacroMenuItem(MacroKey.display, 0));
                    inMenu.Add(NewMacroMenuItem(MacroKey.feed));
                    inMenu.Add(NewMacroMenuItem(MacroKey.news));
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.select));
                    inMenu.Add(NewMacroMenuItem(MacroKey.send));
                    inMenu.Add(NewMacroMenuItem(MacroKey.sort));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                case FavType.Article:
                case FavType.Item:
                case FavType.Podcast:
                    inMenu.Add(NewMacroMenuItem(MacroKey.display, 1));
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                case FavType.Check:
                    inMenu.Add(NewMacroMenuItem(MacroKey.check));
                    inMenu.Add(NewMacroMenuItem(MacroKey.cycle));
                    inMenu.Add(NewMacroMenuItem(MacroKey.display, 1));
                    inMenu.Add(NewMacroMenuItem(MacroKey.news));
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                case FavType.App:
                    inMenu.Add(NewMacroMenuItem(MacroKey.args));
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                case FavType.Alias:
                case FavType.Memo:
                    inMenu.Add(NewMacroMenuItem(MacroKey.popup));
                    inMenu.Add(NewMacroMenuItem(MacroKey.tags));
                    break;
                // Unknown lists every MacroKey with type -1, so display shows all four sub items,
                // then falls into the Seperator case, which adds nothing; FavType values not
                // listed also leave the menu empty.
                case FavType.Unknown:
                    foreach (MacroKey mk in Enum.GetValues(typeof(MacroKey)))
                        inMenu.Add(NewMacroMenuItem(mk));
                    goto case FavType.Seperator;
                case FavType.Seperator:
                    break;
            }
        }

        /// <summary>
        /// -1 applies no display restriction, since it equals neither 1 nor 2.
        /// </summary>
        private static ToolStripMenuItem NewMacroMenuItem(MacroKey inKey)
        {
            return NewMacroMenuItem(inKey, -1);
        }

        /// <summary>
        /// Tags each level so OnMacroMenuClick can work out what was picked: the parent holds the
        /// MacroKey, SubMenuItem leaves hold a SubKey, ValMenuItem parents hold a SubKey over
        /// untagged value leaves. Keys without sub items become a single leaf tagged with the
        /// MacroKey; only leaves get the handler.
        /// </summary>
        private static ToolStripMenuItem NewMacroMenuItem(MacroKey inKey, int type)
        {
            // One delegate instance is shared by every leaf built in this call.
            EventHandler handler = new EventHandler(OnMacroMenuClick);
            ToolStripMenuItem mi = null;
            String name = inKey.ToString();
            switch (inKey)
            {
                case MacroKey.check:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    mi.DropDownItems.Add(SubMenuItem(SubKey.comment, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.encode, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.ignore, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.keyword, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.popup, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.read, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.reset, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.title, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.url, handler));
                    // Untagged empty leaf directly under check: when check sits at the top of the
                    // menu, a click yields check, SubKey.NULL and an empty value, which the
                    // handler sends to its two-argument calls.
                    mi.DropDownItems.Add(NewMenuItem("", null, handler));
                    break;
                case MacroKey.display:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    if (type != 1)
                    {
                        mi.DropDownItems.Add(ValMenuItem(SubKey.child, handler));
                        mi.DropDownItems.Add(SubMenuItem(SubKey.css, handler));
                    }
                    if (type != 2)
                    {
                        mi.DropDownItems.Add(ValMenuItem(SubKey.me, handler));
                        mi.DropDownItems.Add(SubMenuItem(SubKey.url, handler));
                    }
                    break;
                case MacroKey.feed:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    mi.DropDownItems.Add(SubMenuItem(SubKey.clip, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.comment, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.exclude, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.format, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.icon, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.ignore, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.include, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.modified, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.overwrite, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.pages, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.podcast, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.read, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.replace, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.reset, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.title, handler));
                    mi.DropDownItems.Add(SubMenuItem(SubKey.url, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.watch, handler));
                    break;
                case MacroKey.news:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    mi.DropDownItems.Add(SubMenuItem(SubKey.expire, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.permit, handler));
                    break;
                case MacroKey.send:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    mi.DropDownItems.Add(SubMenuItem(SubKey.max, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.permit, handler));
                    break;
                case MacroKey.sort:
                    mi = NewParent(name);
                    mi.Tag = inKey;
                    mi.DropDownItems.Add(ValMenuItem(SubKey.modified, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.title, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.url, handler));
                    mi.DropDownItems.Add(ValMenuItem(SubKey.visited, handler));
                    break;
                default:
                    mi = NewMenuItem(name, inKey, handler);
                    break;
            }
            return mi;
        }

        /// <summary>
        /// Named and tagged by its SubKey; a click passes that SubKey with an empty value.
        /// </summary>
        private static ToolStripMenuItem SubMenuItem(SubKey inSub, EventHandler inHandler)
        {
            return NewMenuItem(inSub.ToString(), inSub, inHandler);
        }

        /// <summary>
        /// Parent for a SubKey that takes fixed values: its leaves are untagged and their text
        /// becomes the value. The default case serves the sort keys modified, title, url and
        /// visited with two fixed labels.
        /// </summary>
        private static ToolStripMenuItem ValMenuItem(SubKey inSub, EventHandler inHandler)
        {
            ToolStripMenuItem sub = NewParent(inSub.ToString());
            sub.Tag = inSub;
            switch (inSub)
            {
                case SubKey.me:
                case SubKey.child:
                    sub.DropDownItems.Add(NewMenuItem(">", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("", null, inHandler));
                    break;
                case SubKey.permit:
                    sub.DropDownItems.Add(NewMenuItem("なし", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("最新", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("新着", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("未読", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("全部", null, inHandler));
                    break;
                case SubKey.ignore:
                    sub.DropDownItems.Add(NewMenuItem("title", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("url", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("podcast", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("future", null, inHandler));
                    break;
                case SubKey.watch:
                case SubKey.exclude:
                case SubKey.include:
                case SubKey.replace:
                    sub.DropDownItems.Add(NewMenuItem("title/", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("comment/", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("url/", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("podcast/", null, inHandler));
                    // replace gets the four field prefixes but no "all/" entry.
                    if (inSub != SubKey.replace)
                        sub.DropDownItems.Add(NewMenuItem("all/", null, inHandler));
                    break;
                case SubKey.overwrite:
                    sub.DropDownItems.Add(NewMenuItem("true", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("false", null, inHandler));
                    break;
                case SubKey.read:
                    sub.DropDownItems.Add(NewMenuItem("auto", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("browser", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("infobox", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("copy", null, inHandler));
                    break;
                case SubKey.reset:
                    sub.DropDownItems.Add(NewMenuItem("read", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("unread", null, inHandler));
                    break;
                default:
                    sub.DropDownItems.Add(NewMenuItem("昇順", null, inHandler));
                    sub.DropDownItems.Add(NewMenuItem("降順", null, inHandler));
                    break;
            }
            return sub;
        }

        /// <summary>
        /// Works out the click from the leaf's Tag. Null means a value leaf: its text is the value,
        /// and if a grandparent exists the path is MacroKey, SubKey, value; otherwise MacroKey,
        /// value. A SubKey tag means a SubMenuItem leaf whose parent holds the MacroKey; any other
        /// tag is the MacroKey itself.
        /// </summary>
        private static void OnMacroMenuClick(Object sender, EventArgs e)
        {
            // BeginEdit here and EndEdit at the end bracket all changes made by one click.
            mEdit.BeginEdit();
            // Replace mode needs Ctrl alone; with Ctrl plus Shift the equality fails and the click
            // appends.
            bool repl = Control.ModifierKeys == Keys.Control;
            ToolStripMenuItem sub = (ToolStripMenuItem)sender;
            MacroKey mkey;
            SubKey skey;
            String val;
            if (sub.Tag == null)
            {
                if (sub.OwnerItem.OwnerItem != null)
                {
                    mkey = (MacroKey)sub.OwnerItem.OwnerItem.Tag;
                    skey = (SubKey)sub.OwnerItem.Tag;
                }
                else
                {
                    mkey = (MacroKey)sub.OwnerItem.Tag;
                    skey = SubKey.NULL;
                }
                val = sub.Text;
            }
            else if (sub.Tag.GetType() == typeof(SubKey))
            {
                mkey = (MacroKey)sub.OwnerItem.Tag;
                skey = (SubKey)sub.Tag;
                val = "";
            }
            else
            {
                mkey = (MacroKey)sub.Tag;
                skey = SubKey.NULL;
                val = "";
            }
            switch (mkey)
            {
                case MacroKey.check:
                case MacroKey.display:
                case MacroKey.feed:
                case MacroKey.news:
                case MacroKey.send:
                case MacroKey.sort:
                    // The keyword item opens SourceWindow modally over the editor's window and
                    // writes nothing here; the owner is cleared before the window is disposed.
                    if (mkey == MacroKey.check && skey == SubKey.keyword)
                    {
                        SourceWindow w = new SourceWindow(mEdit);
                        w.Owner = mEdit.Window;
                        w.ShowDialog();
                        w.Owner = null;
                        w.Dispose();
                        break;
                    }
                    // check with no SubKey (its empty leaf) takes the two-argument path.
                    if (mkey == MacroKey.check && skey == SubKey.NULL) goto default;
                    // For these feed keys the entry is always appended with the flag set and Ctrl
                    // is ignored. Example: Ctrl-click on feed, include, "title/" calls
                    // Append(feed, include, "title/", true), while Ctrl-click on a sort, title
                    // value calls Replace(sort, title, value text).
                    bool zero = (mkey == MacroKey.feed) &&
                        (skey == SubKey.clip || skey == SubKey.exclude || skey == SubKey.ignore ||
                        skey == SubKey.include || skey == SubKey.replace || skey == SubKey.watch);
                    if (repl && !zero)
                        mEdit.Replace(mkey, skey, val);
                    else
                        mEdit.Append(mkey, skey, val, zero);
                    break;
                // popup, select, tags, args, cycle and a bare check land here, with an empty value
                // when the leaf was tagged by its MacroKey.
                default:
                    if (repl)
                        mEdit.Replace(mkey, val);
                    else
                        mEdit.Append(mkey, val);
                    break;
            }
            mEdit.EndEdit();
        }
    }
}
