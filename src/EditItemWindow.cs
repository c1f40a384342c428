/*
 * Provides the dialog that creates a new favorites element or edits or views an existing one, and
 * serves as the IMacroEdit target for the macro menu. Each constructor calls InitializeComponent
 * and SetupCommon, fills the type combo ic1, and then selects an entry there, which raises
 * OnTypeChanged; that handler rearranges the fields, sets the entry message and rebuilds the icon
 * menu. OnWindowLoad then picks an editor set for the comment editor e4. OnGoButtonClick validates
 * the fields and builds or updates mNode, and may set cNodes and actions. Only on success does it
 * close with DialogResult.OK, so the caller reads those public fields afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Sgry.Azuki.WinForms;
using Sgry.Azuki;
using System.Text.RegularExpressions;

namespace iCBM3 {
    public partial class EditItemWindow : Form, IMacroEdit {
        /// <summary>
        /// The constructor picks the mode. Create shows the parent-folder tree and the duplicate
        /// checkbox; EditSingle hides both and widens the element group.
        /// </summary>
        public enum EditType {
            Create,
            EditSingle,
        }

        /// <summary>
        /// Set in SetupCommon and read by ChangeLayout, CreateColorMenu and OnGoButtonClick to
        /// choose between create and edit behaviour.
        /// </summary>
        EditType mode;
        /// <summary>
        /// Icon choice within the current type's icon range. It is seeded by a constructor and then
        /// follows ic2 through OnColorMenuChanged; CreateColorMenu wraps it with a modulo when the
        /// type changes.
        /// </summary>
        int iconIndex;
        /// <summary>
        /// Node handed to the create constructor. CreateTargetTree preselects it as the parent when
        /// it accepts new children.
        /// </summary>
        FavNode target;
        ToolStripMenuItem WrapMenuItem;

        /// <summary>
        /// The result node. In create mode it is built in OnGoButtonClick, except OPML, where the
        /// caller's tuple supplies it. In edit mode it is the edited node, changed in place.
        /// </summary>
        public FavNode mNode;
        /// <summary>
        /// Filled from the OPML tuple, or set to a one-element array holding mNode after
        /// Database.EnableEntry succeeds for a new feed or checked item.
        /// </summary>
        public FavNode[] cNodes;
        /// <summary>
        /// PostAction flags the caller reads after OK: tag cloud update, check start or item reset.
        /// </summary>
        public PostAction actions;

        /// <summary>
        /// Raised by the duplicate search with the parent and the existing node whose URL matched.
        /// </summary>
        public event FavNode2EventHandler SelectTree;

        // 新規作成
        public EditItemWindow(FavNode inTarget, FavType inType, string inTitle, object inURL) {
            InitializeComponent();
            // SetupCommon must follow InitializeComponent because it configures the designer
            // controls. In create mode mNode is still null here, which works only because
            // SetupCommon reads mNode in its EditSingle branch alone.
            SetupCommon(EditType.Create);
            CreateTargetTree(inTarget);

            // Defaults to the first icon; a dropped FavNode overrides it below.
            iconIndex = 0;
            e1.Text = inTitle;
            // The meaning of inURL depends on inType: a FavNode or a string for Unknown, a
            // (FavNode, FavNode[]) tuple for OPML, a List<string[]> for Feed, and a string for
            // Item, App and Alias.
            switch (inType) {
            case FavType.Unknown:	// ドラッグ＆ドロップ
                // A dragged existing element is copied field by field with its own type as the
                // only choice. The duplicate check is switched off, presumably because the element
                // already exists in the tree.
                if (inURL.GetType() == typeof(FavNode)) {
                    cb2.Checked = false;
                    FavNode fav = (FavNode)inURL;
                    e2.Text = fav.url;
                    e3.Text = fav.rss;
                    e4.Text = fav.comment;
                    iconIndex = fav.icon;
                    ic1.Items.Add(NewImageComboItem(fav.type));
                }
                else {
                    // A dropped plain string may become any of seven types. Index 2 (Item) is
                    // preselected, and the return skips the lock at the end so the user can still
                    // change the type.
                    e2.Text = (string)inURL;
                    ic1.Items.Add(NewImageComboItem(FavType.Folder));
                    ic1.Items.Add(NewImageComboItem(FavType.Feed));
                    ic1.Items.Add(NewImageComboItem(FavType.Item));
                    ic1.Items.Add(NewImageComboItem(FavType.Check));
                    ic1.Items.Add(NewImageComboItem(FavType.App));
                    ic1.Items.Add(NewImageComboItem(FavType.Memo));
                    ic1.Items.Add(NewImageComboItem(FavType.Alias));
                    ic1.SelectedIndex = 2;
                    return;
                }
                // Falls through to the common tail, which selects the single type and locks the
                // combo.
                break;
            case FavType.OPML:
                (FavNode, FavNode[]) tuple = ((FavNode, FavNode[]))inURL;
                // The caller already built the OPML node and its children. OnGoButtonClick only
                // updates its title and comment.
                mNode = tuple.Item1;
                cNodes = tuple.Item2;
                e4.Text = mNode.comment;
                ic1.Items.Add(NewImageComboItem(FavType.OPML));
                break;
            case FavType.Feed:
                // Each pair holds a title in s[0] and a feed address in s[1]. The label falls back
                // to the address when the title is empty, and the address goes in the Tag, from
                // which OnFeedChanged copies it into e3.
                foreach (string[] s in (List<string[]>)inURL) {
                    ic3.Items.Add(new ImageComboItem(s[0].Length > 0 ? s[0] : s[1], null, s[1]));
                }
                // Selecting the first feed raises OnFeedChanged and fills e3. Checking cb1 raises
                // TitleCheckChnaged, which disables the title box so an automatic title is used.
                ic3.SelectedIndex = 0;
                cb1.Checked = true;
                ic1.Items.Add(NewImageComboItem(FavType.Feed));
                break;
            case FavType.Item:
                // A URL may become a plain or a checked item. The return leaves ic1 enabled so the
                // user can switch between the two.
                e2.Text = (string)inURL;
                ic1.Items.Add(NewImageComboItem(FavType.Item));
                ic1.Items.Add(NewImageComboItem(FavType.Check));
                ic1.SelectedIndex = 0;
                return;	// ic1のeventで初期化が走るのを避ける
            case FavType.App:
                e2.Text = (string)inURL;
                ic1.Items.Add(NewImageComboItem(FavType.App));
                break;
            case FavType.Alias:
                e2.Text = (string)inURL;
                ic1.Items.Add(NewImageComboItem(FavType.Alias));
                break;
            case FavType.Memo:
            // Memo and separator need no payload and only get their own type entry.
            case FavType.Seperator:
                ic1.Items.Add(NewImageComboItem(inType));
                break;
            }
            // Every case that reaches here has exactly one entry. Selecting it raises
            // OnTypeChanged, and the combo is then locked.
            ic1.SelectedIndex = 0;
            ic1.Enabled = false;
        }

        // エレメント編集
        public EditItemWindow(FavNode inNode) {
            InitializeComponent();
            // mNode must be assigned before SetupCommon, whose EditSingle branch reads
            // mNode.EnableEdit.
            mNode = inNode;
            SetupCommon(EditType.EditSingle);

            iconIndex = mNode.icon;
            e1.Text = mNode.title;
            e2.Text = mNode.url;
            e3.Text = mNode.rss;
            e4.Text = mNode.comment;

            // Index 1 always means the checked variant (Feed_ON or Check). CheckPostAction relies
            // on this when it compares the new state with mNode.Entry.
            int sel = 0;
            switch (mNode.type) {
            case FavType.Feed:
                ic1.Items.Add(NewImageComboItem(FavType.Feed_OFF));
                ic1.Items.Add(NewImageComboItem(FavType.Feed_ON));
                if (mNode.Entry) sel = 1;
                break;
            case FavType.Item:
                // Podcast and article items get a single entry, so their selection can never be 1.
                if (mNode.IsPodcast) {
                    ic1.Items.Add(NewImageComboItem(FavType.Podcast));
                }
                else if (mNode.IsArticle) {
                    ic1.Items.Add(NewImageComboItem(FavType.Article));
                }
                else {
                    ic1.Items.Add(NewImageComboItem(FavType.Item));
                    ic1.Items.Add(NewImageComboItem(FavType.Check));
                    if (mNode.Entry) sel = 1;
                }
                break;
            default:
                ic1.Items.Add(NewImageComboItem(mNode.type));
                break;
            }
            // Preset from the node; CreateColorMenu recomputes the same state when the selection
            // below raises OnTypeChanged.
            ic2.Enabled = mNode.EnableIcon;
            ic1.SelectedIndex = sel;
            // The type stays changeable only when the node allows toggling its check.
            ic1.Enabled = mNode.EnableCheck;
        }

        // ダイアログが表示された後
        private void OnWindowLoad(object sender, EventArgs e) {
            // エディタのセットアップ
            if (AppearanceTool.info_editor_sets.Count > 0) {
                // Picks the first editor set whose Detected accepts the current comment, else the
                // set typed "None", else the first one. Setting c1.SelectedIndex applies the set
                // through its change handler.
                int index = AppearanceTool.info_editor_sets.FindIndex(s => {
                    return s.Detected((e4.Text));
                });
                if (index < 0) {
                    index = AppearanceTool.info_editor_sets.FindIndex(s => s.type == "None");
                    if (index < 0) index = 0;
                }
                c1.SelectedIndex = index;
            }
            // Clearing history keeps the text the constructor loaded from being undone into an
            // empty editor; the menu is then refreshed for the new state.
            e4.ClearHistory();
            UpdateEditorMenu();
        }

        private void OnWindowClosing(object sender, FormClosingEventArgs e) {
            // Stored so SetupCommon can restore the same size next time.
            PrefTool.editwin_size = Size;
        }

        /// <summary>
        /// Reads the FavType kept in the Tag of the selected ic1 item, so it needs an item to be
        /// selected.
        /// </summary>
        private FavType SelectedFavType {
            get {
                return (FavType)((ImageComboItem)ic1.Items[ic1.SelectedIndex]).Tag;
            }
        }

        /// <summary>
        /// Shared setup for both constructors: restores size and fonts, lists editor sets, applies
        /// the mode and builds the comment editor's context menu.
        /// </summary>
        private void SetupCommon(EditType inMode) {
            // ウインドウを前回値に変更
            Size = PrefTool.editwin_size;

            // ボタンフォント
            b3.Font = b2.Font = new Font(Font, FontStyle.Bold);

            // フォントの作成
            e1.Font = new Font("ＭＳ ゴシック", 9.75f);
            // The URL, RSS and feed controls share the title font.
            e2.Font = e1.Font;
            e3.Font = e1.Font;
            ic3.Font = e1.Font;
            tv.Font = new Font("Tahoma", 10);

            // 新規作成 or 編集 or 閲覧
            l6.Font = new Font(Font.FontFamily, 9.75f, FontStyle.Bold);
            // Image for the macro button, which opens the menu built in OnMacroClick.
            lb.Image = ImageList32.GetImage(IconType.Macro);

            // EDITORSET
            c1.BeginUpdate();
            // c1 lists the editor sets in the same order as info_editor_sets, so a combo index is
            // used directly as a list index.
            foreach (EditorSet infoEditorSet in AppearanceTool.info_editor_sets) {
                c1.Items.Add(infoEditorSet.name);
            }
            c1.EndUpdate();

            // モード
            mode = inMode;
            switch (mode) {
            case EditType.Create:
                Text = "新規アイテム作成";
                break;
            case EditType.EditSingle:
                // The element group takes over the space of the hidden target group.
                g1.Width = this.Width - 40;
                g2.Enabled = false;
                g2.Visible = false;
                cb2.Enabled = false;
                cb2.Visible = false;
                // Nodes that cannot be edited open as a viewer: the create/edit button is hidden,
                // cancel becomes a close button and macros are disabled.
                if (mNode.EnableEdit) {
                    Text = "アイテム編集";
                    b2.Text = "編集";
                }
                else {
                    Text = "アイテム閲覧";
                    b2.Enabled = false;
                    b2.Visible = false;
                    b3.Text = "閉じる";
                    lb.Enabled = false;
                }
                break;
            }

            // CONTEXT MENU
            EventHandler EditorMenuHandler = (s, e) => {
                ToolStripMenuItem item = (ToolStripMenuItem)s;
                if (item.Tag != null) {
                    switch ((EditorCommand)item.Tag) {
                    case EditorCommand.Undo: e4.Undo(); UpdateEditorMenu(); break;
                    case EditorCommand.Redo: e4.Redo(); UpdateEditorMenu(); break;
                    case EditorCommand.Copy: e4.Copy(); break;
                    case EditorCommand.Cut: e4.Cut(); UpdateEditorMenu(); break;
                    case EditorCommand.Paste: e4.Paste(); UpdateEditorMenu(); break;
                    case EditorCommand.SelectAll: e4.SelectAll(); UpdateEditorMenu(); break;
                    case EditorCommand.WordWrap: SetWordWrap(!WrapMenuItem.Checked); break;
                    }
                }
            };
            // Item order only shapes what the user sees. UpdateEditorMenu passes its flag array to
            // InfoEditorPanelClass.UpdateContorols along with these items.
            e4.ContextMenuStrip = new ContextMenuStrip();
            var items = e4.ContextMenuStrip.Items;
            items.Add(MenuTool.NewMenuItem("元に戻す", IconType.Undo, Keys.Z | Keys.Control, EditorCommand.Undo, EditorMenuHandler));
            items.Add(MenuTool.NewMenuItem("やり直す", IconType.Redo, Keys.Y | Keys.Control, EditorCommand.Redo, EditorMenuHandler));
            items.Add(MenuTool.NewSeperator());
            items.Add(MenuTool.NewMenuItem("コピー", IconType.Copy, Keys.C | Keys.Control, EditorCommand.Copy, EditorMenuHandler));
            items.Add(MenuTool.NewMenuItem("カット", IconType.Cut, Keys.X | Keys.Control, EditorCommand.Cut, EditorMenuHandler));
            items.Add(MenuTool.NewMenuItem("ペースト", IconType.Paste, Keys.V | Keys.Control, EditorCommand.Paste, EditorMenuHandler));
            items.Add(MenuTool.NewMenuItem("すべてを選択", -1, Keys.A | Keys.Control, EditorCommand.SelectAll, EditorMenuHandler));
            items.Add(MenuTool.NewSeperator());
            items.Add(WrapMenuItem = MenuTool.NewMenuItem("ワードラップ", IconType.WordWrap, Keys.T | Keys.Control, EditorCommand.WordWrap, EditorMenuHandler));

            // Keeps the undo, cut and paste enablement current after every caret move or edit.
            e4.Document.SelectionChanged += OnEditorDocumentSelectionChanged;
            e4.Document.ContentChanged += OnEditorDocumentContentChanged;
        }

        // 編集対象エレメントのツリーの作成
        private void CreateTargetTree(FavNode inTarget) {
            // The handler is attached before the tree is built, so selecting the preselected node
            // during construction already sets the button's enabled state.
            tv.AfterSelect += TargetTreeAfterSelect;
            tv.ImageList = ImageList32.IconList;
            tv.SelectedImageIndex = (int)IconType.Select;

            target = inTarget;
            // Falls back to the Scrap node when no target was given or the target cannot take
            // children.
            FavNode selected = (target != null && target.EnableCreate) ? target : PrefTool.Scrap;
            tv.BeginUpdate();
            // Root itself is not shown; each of its children becomes a top-level entry when it
            // qualifies.
            foreach (FavNode node in PrefTool.Root.child) {
                CreateTargetTree(node, tv.Nodes, selected);
            }
            tv.EndUpdate();
        }
        private void CreateTargetTree(FavNode inNode, TreeNodeCollection inTrees, FavNode inTarget) {
            // 親が編集対象外、編集対象の場合は無視
            if (inNode.IsFolder && inNode.type != FavType.Feed && inNode != PrefTool.Trash) {
                TreeNode tree = new TreeNode(inNode.title, ImageList32.GetIconIndex(inNode), -1);
                tree.ForeColor = AppearanceTool.GetColor(inNode);
                tree.Tag = inNode;
                // Mirrors the expanded state of the element's node in the main tree.
                if (inNode.tree.IsExpanded) tree.Expand();
                inTrees.Add(tree);
                foreach (FavNode child in inNode.child) {
                    CreateTargetTree(child, tree.Nodes, inTarget);
                }
                // Selection happens after the node is added, so the node already belongs to tv.
                if (inNode == inTarget) tv.SelectedNode = tree;
            }
        }

        // 編集対象エレメントのツリービューでノードが選択されたら
        private void TargetTreeAfterSelect(object sender, TreeViewEventArgs e) {
            // Expands the chosen folder and allows the create button only when that folder accepts
            // new children.
            e.Node.Expand();
            FavNode node = (FavNode)e.Node.Tag;
            b2.Enabled = node.EnableCreate;
        }

        private ImageComboItem NewImageComboItem(FavType type) {
            // The Tag holds the FavType, which SelectedFavType reads back; the icon shown is
            // variant 0 of the type.
            return new ImageComboItem(FavTool.GetTypeName(type), ImageList32.GetImage(ImageList32.GetIconIndex(type, 0)), type);
        }

        /// <summary>
        /// Rearranges the fields into one of three layouts. Container types show title and comment,
        /// with e4 at y 102 beside label l2. Feed types show URL, RSS and comment, with e4 at y
        /// 152. Other types show URL and comment, with e4 at y 127 beside label l3.
        /// </summary>
        private void ChangeLayout(FavType type) {
            switch (type) {
            case FavType.Scrap:
            case FavType.Bookmark:
            case FavType.Trash:
            case FavType.Folder:
            case FavType.Memo:
            case FavType.OPML:
                l2.Text = "コメント";
                l3.Visible = false;
                l4.Visible = false;
                e2.Visible = false;
                e2.Enabled = false;
                e3.Visible = false;
                e3.Enabled = false;
                e4.Location = new Point(e4.Location.X, 102);
                // The duplicate check compares URLs, so it is off for types without a URL field
                // and on in the default layout.
                if (mode == EditType.Create) cb2.Enabled = false;
                break;
            case FavType.Feed:
            case FavType.Feed_ON:
            case FavType.Feed_OFF:
            case FavType.Podcast:
                l2.Text = "URL";
                l3.Visible = true;
                l3.Text = (type != FavType.Podcast) ? "RSS" : "Podcast";
                l4.Visible = true;
                e2.Visible = true;
                e2.Enabled = true;
                // When a feed list was supplied, ic3 takes e3's place (both sit at y 127), and the
                // title box shrinks to leave room for cb1. With cb1 at x 411 and e1 at x 64, the
                // width becomes 342.
                if (ic3.Items.Count > 0) {
                    e1.Size = new Size(cb1.Location.X - e1.Location.X - 5, e1.Height);
                    cb1.Enabled = true;
                    cb1.Visible = true;
                    e3.Visible = false;
                    e3.Enabled = false;
                    ic3.Visible = true;
                    ic3.Enabled = true;
                }
                else {
                    e3.Visible = true;
                    e3.Enabled = true;
                }
                e4.Location = new Point(e4.Location.X, 152);
                if (mode == EditType.Create) cb2.Enabled = false;
                break;
            // App and Alias only relabel the field, then share the default layout.
            case FavType.App: l2.Text = "PATH"; goto default;
            case FavType.Alias: l2.Text = "Alias"; goto default;
            case FavType.Item:
            case FavType.Check:
            case FavType.Article:
                l2.Text = "URL";
                goto default;
            default:
                l3.Visible = true;
                l3.Text = "コメント";
                l4.Visible = false;
                e2.Visible = true;
                e2.Enabled = true;
                e3.Visible = false;
                e3.Enabled = false;
                e4.Location = new Point(e4.Location.X, 127);
                if (mode == EditType.Create) cb2.Enabled = true;
                break;
            }

            // Stretches e4 down to the group's bottom edge with a 9 px margin. With a group height
            // of 275 and e4 at y 127, the height is 139.
            e4.Size = new Size(e4.Size.Width, g1.Height - e4.Location.Y - 9);
        }

        /// <summary>
        /// Trash and App get no icon choice and leave ic2 empty. Other types list the icons from
        /// range[0] up to but not including range[1], labelled 01, 02 and so on.
        /// </summary>
        private void CreateColorMenu(FavType type) {
            ic2.Items.Clear();
            switch (type) {
            case FavType.Trash:
            case FavType.App:
                ic2.Enabled = false;
                break;
            default:
                ic2.Enabled = (mode == EditType.Create || (mode == EditType.EditSingle && mNode.EnableIcon));
                int[] range = ImageList32.IconRange(type);
                int index = 1;
                for (int i = range[0]; i < range[1]; i++) {
                    ic2.Items.Add(new ImageComboItem((index.ToString("00")), ImageList32.GetImage(i)));
                    index++;
                }
                // Wraps the stored index into the new range. With range {40, 48} and iconIndex 10,
                // there are 8 entries and 10 % 8 selects index 2 ("03"). OnColorMenuChanged then
                // sets iconIndex to 2.
                ic2.SelectedIndex = iconIndex % (range[1] - range[0]);
                break;
            }
        }

        /// <summary>
        /// Lists "無" followed by 01 to 15 without images, and selects iconIndex directly, so
        /// iconIndex must lie between 0 and 15.
        /// </summary>
        private void CreateColorMenu() {
            ic2.Items.Clear();
            ic2.Enabled = true;
            ic2.Items.Add(new ImageComboItem("無"));
            for (int i = 1; i <= 15; i++) {
                ic2.Items.Add(new ImageComboItem((i.ToString("00"))));
            }
            ic2.SelectedIndex = iconIndex;
        }

        private void SetWordWrap(bool b) {
            // Keeps the menu check mark and the editor's wrap mode in step.
            WrapMenuItem.Checked = b;
            AzukiTool.SetWordWrap(e4, b);
        }

        /// <summary>
        /// Moves the caret to a character index, syncs the view's remembered column with it and
        /// scrolls it into view.
        /// </summary>
        void ScrollToCaret(int index) {
            e4.Document.SetSelection(index, index);
            e4.View.SetDesiredColumn();
            e4.ScrollToCaret();
        }

        /// <summary>
        /// Scrolls to wherever the caret already is and repaints; used after a drop has inserted
        /// text.
        /// </summary>
        void ScrollToCaret() {
            e4.View.SetDesiredColumn();
            e4.ScrollToCaret();
            e4.Invalidate();
        }

        /// <summary>
        /// Replaces the current selection, or inserts at the caret when the selection is empty.
        /// </summary>
        void InsertText(string inText) {
            Document doc = (Document)e4.Document;
            doc.GetSelection(out int start, out int end);
            doc.Replace(inText, start, end);
        }

        private void UpdateEditorMenu() {
            // Slots 2 to 8 hold undo, redo, has-selection, cut, paste and has-text states; every
            // other slot stays false. Cut needs a selection in an editable editor: selection 3..7
            // editable gives b[5] true, read-only gives false.
            bool[] b = new bool[15];
            bool editable = !e4.IsReadOnly;
            b[2] = editable && e4.CanUndo;
            b[3] = editable && e4.CanRedo;
            e4.Document.GetSelection(out int start, out int end);
            b[4] = start != end;
            b[5] = editable ? b[4] : editable;
            b[6] = editable;
            b[8] = e4.TextLength > 0;
            InfoEditorPanelClass.UpdateContorols(e4.ContextMenuStrip.Items, b);
        }

        // 種別の変更
        private void OnTypeChanged(object sender, EventArgs e) {
            FavType sType = SelectedFavType;
            // Only Check, Feed and Feed_ON register the element with the update checker, which
            // EntryMessage announces.
            bool ok = sType == FavType.Check || sType == FavType.Feed || sType == FavType.Feed_ON;
            ChangeLayout(sType);
            EntryMessage(ok);
            CreateColorMenu(sType);
        }

        // アイコンの色が変更されたら
        private void OnColorMenuChanged(object sender, EventArgs e) {
            // Tracked so that a later type change can re-derive the icon through the modulo in
            // CreateColorMenu.
            iconIndex = ic2.SelectedIndex;
        }

        // エディタセットの変更
        private void OnEditorSetComboboxSelectedIndexChnaged(object sender, EventArgs e) {
            // The bounds test relies on c1 mirroring info_editor_sets. After applying the set, the
            // font size is forced to 10, URI marking is turned off, the scheme colours are copied
            // to the other inputs and word wrap is switched on.
            if (c1.SelectedIndex >= 0 && c1.SelectedIndex < AppearanceTool.info_editor_sets.Count) {
                AzukiTool.Setup(e4, AppearanceTool.info_editor_sets[c1.SelectedIndex]);
                e4.Font = new Font(e4.Font.FontFamily, 10f);
                e4.MarksUri = false;
                e1.ForeColor = e2.ForeColor = e3.ForeColor = ic3.ForeColor = e4.ColorScheme.ForeColor;
                e1.BackColor = e2.BackColor = e3.BackColor = ic3.BackColor = e4.ColorScheme.BackColor;
                SetWordWrap(true);
            }
        }

        private void OnEditorResize(object sender, EventArgs e) {
            // Wrapping follows the editor's current width, so text reflows on resize.
            e4.ViewWidth = e4.ClientSize.Width;
        }

        /// <summary>
        /// Document selection and content events both refresh the context menu state.
        /// </summary>
        private void OnEditorDocumentSelectionChanged(object sender, SelectionChangedEventArgs e) {
            UpdateEditorMenu();
        }

        private void OnEditorDocumentContentChanged(object sender, ContentChangedEventArgs e) {
            UpdateEditorMenu();
        }

        private void OnMacroClick(object sender, EventArgs e) {
            // A new menu is built for each click, with items that depend on the selected type and
            // on this window as the IMacroEdit. Disposal is deferred through BeginInvoke so it
            // runs after the Closed event returns.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Closed += (s, ev) => BeginInvoke(new Action(menu.Dispose));
            MenuTool.SetupMacroMenu(menu.Items, SelectedFavType, this);
            menu.Show(lb, new Point(lb.Width, 0));
        }

        private void OnDragEnter(object sender, DragEventArgs e) {
            Control con = sender as Control;
            // Dispatches on the designer names "e2" and "e4", so renaming either control stops its
            // drops.
            switch (con.Name) {
            case "e2":
                // The path field accepts file drops only when the App layout has relabelled l2 to
                // "PATH".
                e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) && l2.Text == "PATH" ? e.AllowedEffect : DragDropEffects.None;
                break;
            case "e4":
                e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent("text/x-moz-url")
                    || e.Data.GetDataPresent(DataFormats.UnicodeText)) ? e.AllowedEffect : DragDropEffects.None;
                break;
            }
        }

        private void OnDragDrop(object sender, DragEventArgs e) {
            Control con = sender as Control;
            string[] ss;
            switch (con.Name) {
            case "e2":
                ss = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                // Only the first dropped path is used; the dialog is then brought to the front.
                e2.Text = ss[0];
                WinAPI.ForceActivateWindow(this);
                break;
            case "e4":
                // 挿入
                bool ok = false;
                // The drop point arrives in screen coordinates and is turned into a character
                // index in the editor.
                int index = e4.GetIndexFromPosition(e4.PointToClient(new Point(e.X, e.Y)));
                if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                    ss = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                    // The caret is reset to the drop index before each file, so each later file
                    // lands before the earlier ones. Dropping files a and b at index 10 yields b's
                    // text followed by a's.
                    foreach (string file in ss) {
                        e4.SetSelection(index, index);
                        InsertText(FileTool.ReadAllText(file));
                        ok = true;
                    }
                }
                else if (e.Data.GetDataPresent("text/x-moz-url")) {
                    // Inserts the first entry of the dragged link data. With exactly Ctrl held and
                    // a second entry present, an EOL and that entry are inserted as well.
                    ss = InfoEditorPanelClass.GetDragDropData(e);
                    if (ss.Length > 0) {
                        e4.SetSelection(index, index);
                        InsertText(ss[0]);
                        if (ModifierKeys == Keys.Control && ss.Length > 1) {
                            InsertText(e4.Document.EolCode);
                            InsertText(ss[1]);
                        }
                        ok = true;
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.UnicodeText)) {
                    e4.SetSelection(index, index);
                    InsertText((string)e.Data.GetData(DataFormats.UnicodeText));
                    ok = true;
                }
                // Activation and scrolling happen only when something was inserted.
                if (ok) {
                    WinAPI.ForceActivateWindow(this);
                    ScrollToCaret();
                }
                break;
            }
        }

        // フィード選択
        private void OnFeedChanged(object sender, EventArgs e) {
            // Copies the address stored in the selected feed item's Tag into the RSS field.
            e3.Text = (string)((ImageComboItem)ic3.SelectedItem).Tag;
        }

        private void TitleCheckChnaged(object sender, EventArgs e) {
            // While cb1 is checked the title box is disabled, and creation uses "名称未設定" as the
            // title.
            e1.Enabled = !cb1.Checked;
        }

        private void EntryMessage(bool ok) {
            // l6 shows the registration note when ok is true and is cleared otherwise.
            l6.ForeColor = Color.Blue;
            l6.Text = (ok ? "※ 更新チェッカーにエントリーされます" : "");
        }

        void DispError(Control inCont) {
            // Marks the offending control. OnGoButtonClick resets every background at its start,
            // so old marks disappear on the next attempt.
            WinAPI.PlayError();
            inCont.BackColor = Color.Salmon;
        }

        void CheckPostAction(string inComment) {
            // Starts from Macros.CheckPostAction, then compares the old entry state with index 1.
            // Checked to unchecked adds ResetItem; unchecked to checked adds StartCheck. Staying
            // checked adds StartCheck only if the watched address changed: the RSS for feeds, the
            // URL otherwise.
            bool check = ic1.SelectedIndex == 1;
            actions = Macros.CheckPostAction(mNode, check, inComment);
            if (mNode.Entry && !check) {
                actions |= PostAction.ResetItem;
            }
            else if (!mNode.Entry & check) {
                actions |= PostAction.StartCheck;
            }
            else if (check) {
                // チェックがONの状態 URLが変わった
                if (mNode.type == FavType.Feed) {
                    if (mNode.rss != e3.Text) actions |= PostAction.StartCheck;
                }
                else if (mNode.url != e2.Text) {
                    actions |= PostAction.StartCheck;
                }
            }
        }

        // ボタンクリック
        private void OnGoButtonClick(object sender, EventArgs e) {
            // 背景を標準に戻す
            e1.BackColor = e2.BackColor = e3.BackColor = tv.BackColor = e4.BackColor;
            // Inputs take e4's background and cb2 takes l6's, clearing any earlier error marks.
            cb2.BackColor = l6.BackColor;

            // A title is required in both modes; without one, e1 is marked and the dialog stays
            // open.
            if (e1.Text.Length > 0) {
                string comment = e4.Text;
                if (mode == EditType.Create) {
                    switch (SelectedFavType) {
                    case FavType.Folder:
                        mNode = new FavNode(FavType.Folder, e1.Text, comment);
                        break;
                    case FavType.Feed:
                        // A new feed needs an RSS address. Database.EnableEntry may replace mNode
                        // through ref; on failure the method returns and the dialog stays open.
                        if (e3.Text.Length > 0) {
                            mNode = new FavNode(FavType.Feed, null,
                                (ic3.Items.Count > 0 && cb1.Checked) ? "名称未設定" : e1.Text, comment, e2.Text, e3.Text);
                            if (Database.EnableEntry(ref mNode)) {
                                // 初回追加が正常にできたら、追加したエレメントを記憶
                                cNodes = new FavNode[] { mNode };
                            }
                            else return;
                        }
                        else {
                            DispError(e3);
                            return;
                        }
                        break;
                    case FavType.Item:
                        if (e2.Text.Length > 0) {
                            if (IsDuplicateURL(e2.Text, FavType.Item)) return;
                            mNode = new FavNode(FavType.Item, e1.Text, comment, e2.Text);
                        }
                        else {
                            DispError(e2);
                            return;
                        }
                        break;
                    case FavType.Check:
                        if (e2.Text.Length > 0) {
                            // A checked item is stored as an Item, so it is compared with existing
                            // Item URLs and then registered through EnableEntry.
                            if (IsDuplicateURL(e2.Text, FavType.Item)) return;
                            mNode = new FavNode(FavType.Item, e1.Text, comment, e2.Text);
                            if (Database.EnableEntry(ref mNode)) {
                                // 初回追加が正常にできたら、追加したエレメントを記憶
                                cNodes = new FavNode[] { mNode };
                            }
                            else return;
                        }
                        else {
                            DispError(e2);
                            return;
                        }
                        break;
                    case FavType.App:
                        if (e2.Text.Length > 0) {
                            if (IsDuplicateURL(e2.Text, FavType.App)) return;
                            mNode = new FavNode(FavType.App, e1.Text, comment, e2.Text);
                        }
                        else {
                            DispError(e2);
                            return;
                        }
                        break;
                    case FavType.Memo:
                        mNode = new FavNode(FavType.Memo, e1.Text, comment);
                        break;
                    case FavType.Alias:
                        if (e2.Text.Length > 0) {
                            if (IsDuplicateURL(e2.Text, FavType.Alias)) return;
                            mNode = new FavNode(FavType.Alias, e1.Text, comment, e2.Text);
                        }
                        else {
                            DispError(e2);
                            return;
                        }
                        break;
                    case FavType.OPML:  // mNodeはArgsで渡しているのでcommentの更新のみ
                        mNode.title = e1.Text;
                        mNode.comment = comment;
                        break;
                    }
                    // 親エレメントを編集対象エレメントに
                    if (tv.SelectedNode != null && tv.SelectedNode.Tag != null) {
                        mNode.parent = (FavNode)(tv.SelectedNode.Tag);
                    }
                    else {
                        DispError(tv);
                        return;
                    }
                    if (ic2.Enabled) mNode.icon = ic2.SelectedIndex;

                    // Sets UpdateTagCloud when Macros.Compare returns true for an empty old value
                    // and the new comment under the tags key.
                    if (Macros.Compare("", comment, MacroKey.tags)) {
                        actions = PostAction.UpdateTagCloud;
                    }
                }
                else {
                    // 主に編集、閲覧
                    CheckPostAction(comment);
                    switch (mNode.type) {
                    case FavType.Feed:
                        if (e3.Text.Length > 0) {
                            // Database.Edit runs before the RSS is overwritten, and only when the
                            // address actually changed.
                            if (mNode.rss != e3.Text) Database.Edit();
                            mNode.title = e1.Text;
                            mNode.url = e2.Text;
                            mNode.rss = e3.Text;
                            mNode.comment = comment;
                        }
                        else {
                            DispError(e3);
                            return;
                        }
                        break;
                    case FavType.Item:
                        // An item needs a URL or an RSS address. An empty RSS field leaves the
                        // stored RSS unchanged.
                        if (e2.Text.Length > 0 || e3.Text.Length > 0) {
                            mNode.title = e1.Text;
                            mNode.url = e2.Text;
                            if (e3.Text.Length > 0) mNode.rss = e3.Text;
                            mNode.comment = comment;
                        }
                        else {
                            DispError(e2);
                            DispError(e3);
                            return;
                        }
                        break;
                    case FavType.App:
                    case FavType.Alias:
                        if (e2.Text.Length > 0) {
                            mNode.title = e1.Text;
                            mNode.url = e2.Text;
                            mNode.comment = comment;
                        }
                        else {
                            DispError(e2);
                            return;
                        }
                        break;
                    case FavType.Memo:
                        mNode.title = e1.Text;
                        mNode.comment = comment;
                        break;
                    default:
                        // Only folder types reach here with changes; other unlisted types keep
                        // their text as it was.
                        if (mNode.IsFolder) {
                            mNode.title = e1.Text;
                            mNode.comment = comment;
                        }
                        break;
                    }
                    if (ic2.Enabled) mNode.icon = ic2.SelectedIndex;
                }
            }
            else {
                DispError(e1);
                return;
            }
            // Reached only after all validation passed; every error path returns earlier and
            // leaves the dialog open.
            DialogResult = DialogResult.OK;
            Close();
        }

        private bool IsDuplicateURL(string inURL, FavType inType) {
            // Runs only when cb2 is checked. A hit marks cb2 so the user can uncheck it and save
            // anyway.
            if (cb2.Checked) {
                bool duplicate = IsDuplicateURL(inURL, inType, PrefTool.Root);
                if (duplicate) DispError(cb2);
                return duplicate;
            }
            return false;
        }

        private bool IsDuplicateURL(string inURL, FavType inType, FavNode inNode) {
            // Depth-first search from Root. Any node whose IsFolder is true is descended and its
            // own URL ignored; leaves match on exact type and exact URL string. The first hit
            // raises SelectTree and ends the search.
            if (inNode.IsFolder) {
                foreach (FavNode node in inNode.child) {
                    if (IsDuplicateURL(inURL, inType, node)) return true;
                }
            }
            else if (inNode.type == inType && inNode.url == inURL) {
                SelectTree(inNode.parent, new FavNode[] { inNode });
                return true;
            }
            return false;
        }
        #region IMacroEdit

        /// <summary>
        /// These properties read the live field contents rather than the stored node.
        /// </summary>
        public Form Window {
            get { return this; }
        }

        public string Title {
            get { return e1.Text; }
        }

        public string URL {
            get { return e2.Text; }
        }

        public string Comment {
            get { return e4.Text; }
        }

        public void BeginEdit() {
        }

        public void EndEdit() {
            // Hands focus back to the comment editor once a macro finishes.
            e4.Focus();
        }

        // 最端マクロ<<末尾マクロ>>配列 or #SUBキー[配列]
        public void Append(MacroKey inKey, string inValue) {
            // When the key is missing, Macros.Append rebuilds the whole comment text and the key
            // is searched again. The caret ends after the key's first group.
            Match match = Macros.Find(e4.Text, inKey);
            if (!match.Success) {
                e4.Text = Macros.Append(e4.Text, inKey, inValue);
                match = Macros.Find(e4.Text, inKey);
                if (!match.Success) return;
            }
            ScrollToCaret(match.Groups[1].Index + match.Groups[1].Length);
        }

        public void Append(MacroKey inKey, SubKey inSub, string inValue, bool always) {
            int index;
            bool found;
            // FindLast returns an insertion index, or a negative value when the key is absent, and
            // reports through found whether the sub key already exists. The template is inserted
            // when always is set or the sub key is missing.
            if ((index = Macros.FindLast(e4.Text, inKey, inSub, out found)) >= 0) {
                if (always || !found) {
                    string s = Macros.SubTemplate(inSub, inValue);
                    // A '[' just before the insertion point that is not escaped by a backslash
                    // means the template's first character would repeat it, so that character is
                    // dropped.
                    if (e4.Document[index - 1] == '[' && e4.Document[index - 2] != '\\') s = s.Substring(1); //#[SUB]を避ける
                    int e = s.Length;
                    e4.Document.Replace(s, index, index);
                    // Moves the caret past the inserted text. A 5-character template at index 20
                    // leaves it at 25.
                    index += e;
                }
            }
            else {
                // The key is absent, so the key-and-sub template goes on a new line at the end and
                // its position is searched again.
                AppendText(Macros.SubTemplate(inKey, inSub, inValue));
                index = Macros.FindLast(e4.Text, inKey, inSub, out found);
            }
            ScrollToCaret(index);
        }

        // 最端マクロ<<末尾マクロ>>配列
        public void Replace(MacroKey inKey, string inValue) {
            Match match = Macros.Find(e4.Text, inKey);
            if (match.Success) {
                // Replaces only the key's first group. Offsets shift after the edit, so the key is
                // found again before the caret is placed after the new value.
                e4.Document.Replace(inValue, match.Groups[1].Index, match.Groups[1].Index + match.Groups[1].Length);
                match = Macros.Find(e4.Text, inKey);
                if (!match.Success) return;
                ScrollToCaret(match.Groups[1].Index + match.Groups[1].Length);
            }
            else {
                // A key that is not yet present is added instead.
                Append(inKey, inValue);
            }
        }

        public void Replace(MacroKey inKey, SubKey inSub, string inValue) {
            // Searches for the sub key inside each key match's group in turn. Positions inside
            // that group are relative, so the key group's start is added: a group at 40 with the
            // sub value at 7 gives offset 47.
            for (Match match1 = Macros.Find(e4.Text, inKey); match1.Success; match1 = match1.NextMatch()) {
                Match match2 = Macros.Find(match1.Groups[1].Value, inSub);
                if (match2.Success) {
                    int index = match1.Groups[1].Index + match2.Groups[1].Index;
                    e4.Document.Replace(inValue, index, index + match2.Groups[1].Length);
                    // Offsets are stale after the replacement, so both searches are repeated to
                    // place the caret after the new value.
                    match1 = Macros.Find(e4.Text, inKey);
                    match2 = Macros.Find(match1.Groups[1].Value, inSub);
                    ScrollToCaret(match1.Groups[1].Index + match2.Groups[1].Index + match2.Groups[1].Length);
                    return;
                }
            }
            // When no key match contains the sub key, it is added, but only where it is not
            // already present.
            Append(inKey, inSub, inValue, false);
        }

        void AppendText(string inText) {
            // A non-empty document that does not end with its EOL code gets one first, so the
            // appended text starts on its own line. With CRLF, "abc" becomes "abc\r\n" before the
            // text is added.
            int e = e4.Document.Length;
            if (e > 0 && !e4.Document.Text.EndsWith(e4.Document.EolCode)) {
                e4.Document.Replace(e4.Document.EolCode, e, e);
                e = e4.Document.Length;
            }
            e4.Document.Replace(inText, e, e);
        }

        #endregion
    }
}
