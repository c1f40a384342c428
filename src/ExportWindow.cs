/*
 * Runs a modal export dialog: it gathers bookmark nodes into `inputs` and mirrors them in `lv`,
 * lets the chosen format reset the tuning options and the default output path, checks that path
 * against the overwrite setting, and passes everything to `FavWriter`. `OnCommandExec` handles
 * every control event. The `block` flag keeps changes made from code from triggering that handler
 * again. The constructor relies on an order: setting `nc1` and `nc5` fires their
 * `SelectedIndexChanged` handlers, which build the list and the path. The saved tuning values are
 * applied after that, so they override the format defaults. `OnGoButtonClick` saves the file or
 * cancels, then writes every setting back to `PrefTool`.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace iCBM3
{
    public class ExportWindow : Form
    {
        /// <summary>
        /// The member order must match the item order of `nc5`, because `SelectedIndex` is cast
        /// straight to this enum in both handlers, and `SaveOPML` is chosen by comparing against
        /// index 13.
        /// </summary>
        private enum ExportType
        {
            IExplorer,     // 0
            Edge,          // 1
            FirefoxHTML,   // 2
            FirefoxSQLite, // 3
            FirefoxJSON,   // 4
            Chrome,        // 5
            Opera6,        // 6
            Opera25,       // 7
            Vivaldi,       // 8
            Brave,         // 9
            Sleipnir,      // 10
            Sleipnir2,     // 11
            Sleipnir3,     // 12
            標準OPML,       // 13
            拡張OPML,       // 14
            簡易HTML,       // 15
        }

        /// <summary>
        /// This may be null; it is read only when `nc1` is on index 0, and then gives an empty
        /// list.
        /// </summary>
        private FavNode[] mNodes;         // 直接入力
        /// <summary>
        /// This folder is joined with each format's default file name. A browse through `btn3`
        /// replaces it, and it is saved back to `PrefTool.export_parent`.
        /// </summary>
        private string    parent;         // 保存先のディレクトリ
        /// <summary>
        /// While this is true, `OnCommandExec` returns at once, so values set from code do not
        /// start nested handling.
        /// </summary>
        private bool      block;          // 制御を継続中はtrue

        /// <summary>
        /// Each entry is added by `NewListItem`, so this list stays parallel to `lv.Items`. The
        /// `nc1` handler clears it before rebuilding.
        /// </summary>
        public  List<FavNode>  inputs;    // 入力配列

        private System.ComponentModel.IContainer components = null;   // Required designer variable.
        private Label l4;
        private Label l5;
        private Label l6;
        private GroupBox g1;
        private GroupBox g3;
        private ComboBox nc1;
        private ListViewEx lv;
        private ColumnHeader ch1;
        private ColumnHeader ch2;
        private CheckBox cb3;
        private CheckBox cb2;
        private CheckBox cb1;
        private TextBox ed;
        private Button btn1;
        private Button btn2;
        private Button btn3;
        public ComboBox nc5;
        private CheckBox cb4;
        private CheckBox cb5;
        private GroupBox g2;
        private ComboBox nc2;
        private ComboBox nc4;
        private Label l3;
        private Label l1;
        private ComboBox nc3;
        private Label l2;
        private CheckBox cb6;

        public ExportWindow(FavNode[] inNodes)
        {
            InitializeComponent();

            btn1.Font = new Font(Font, FontStyle.Bold);
            btn2.Font = btn1.Font;

            lv.Font = new Font(AppearanceTool.GetFontName(AppearanceTool.item_font_name), 9.0f);
            lv.SmallImageList = ImageList32.IconList;
            ed.Font = new Font("ＭＳ ゴシック", 9.75f);

            mNodes = inNodes;
            inputs = new List<FavNode>();

            // 入力の候補をセット
            foreach (FavNode node in PrefTool.Root.child) {
                nc1.Items.Add(node.title);
            }

            // 前回保存先（デフォルトは「デスクトップ」）
            parent = Directory.Exists(PrefTool.export_parent) ?
                PrefTool.export_parent :
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // 値の適用
            cb3.Checked        = PrefTool.export_overwrite;
            // The saved index is clamped into range. With 5 items, a stored 9 becomes 4 and a
            // stored -2 becomes 0. Moving away from the initial -1 fires `OnCommandExec`, which
            // fills `inputs` and `lv`.
            nc1.SelectedIndex  = Math.Max(Math.Min(PrefTool.export_input,      nc1.Items.Count - 1), 0);
            // The format handler runs here and sets `cb1`, `cb2`, `nc2`–`nc4` and `ed.Text` to the
            // format's defaults. The following lines then overwrite the options with the saved
            // ones. `cb3` was set above, so the path check already sees the saved overwrite flag.
            nc5.SelectedIndex  = Math.Max(Math.Min(PrefTool.export_output,     nc5.Items.Count - 1), 0);

            cb1.Checked        = PrefTool.export_classify;
            cb2.Checked        = PrefTool.export_alias;
            cb6.Checked        = PrefTool.export_exclude_trash;
            cb4.Checked        = PrefTool.export_explorer;
            cb5.Checked        = PrefTool.export_close_win;
            nc2.SelectedIndex  = Math.Max(Math.Min(PrefTool.export_feed,      nc2.Items.Count - 1), 0);
            nc3.SelectedIndex  = Math.Max(Math.Min(PrefTool.export_seperator, nc3.Items.Count - 1), 0);
            nc4.SelectedIndex  = Math.Max(Math.Min(PrefTool.export_comment,   nc4.Items.Count - 1), 0);

            // 開始
            cb3.CheckedChanged += this.OnCommandExec;
            ed.TextChanged     += this.OnCommandExec;
        }

        /// <summary>
        /// 各コントロールの有効性を更新
        /// </summary>
        /// <remarks>イベントハンドラから誘導され、動的に変更された項目を反映</remarks>
        private void EnableControls()
        {
            // Folders count as existing too, because the Internet Explorer target is a directory
            // rather than a file.
            bool exist = (File.Exists(ed.Text) || Directory.Exists(ed.Text));

            if (!cb3.Checked && exist) {
                ed.BackColor = Color.Salmon;
                DispError("同名パスが存在します");
            }
            else {
                ed.BackColor = Color.White;
                l6.Text = "";
            }

            // Saving needs at least one input, and either overwrite permission or a path that does
            // not exist yet.
            btn1.Enabled = (inputs.Count > 0 && (cb3.Checked || !exist));
        }

        /// <summary>
        /// エラーを表示してビープ音を鳴らす
        /// </summary>
        /// <param name="msg">表示内容</param>
        private void DispError(string msg)
        {
            l6.ForeColor = Color.Red;
            l6.Text = msg;
            WinAPI.PlayError();
        }

        /// <summary>
        /// 実行結果を表示してチャイムを鳴らす
        /// </summary>
        /// <param name="msg">表示内容</param>
        private void DispResult(string msg)
        {
            l6.ForeColor = Color.Blue;
            l6.Text = msg;
            WinAPI.PlayChime();
        }

        /// <summary>
        /// 親以外のすべてのコントロールのOnCommandExec
        /// </summary>
        /// <remarks>イベントハンドラから誘導され、各コントロールの動的な動作を実装</remarks>
        private void OnCommandExec(object sender, EventArgs e)
        {
            if (block) {
                return;
            }
            
            // Every control wired to this handler is a `Control`, so the cast holds for all of
            // them.
            Control ctrl = (Control)sender;
            
            if (ctrl == nc1) {
                block = true;

                inputs.Clear();

                List<ListViewItem> list = new List<ListViewItem>();
                // Index 0 lists the nodes passed to the constructor. Index 1 lists all top-level
                // nodes, and index 2 lists them without trash folders. Index 3 or more lists the
                // children of one top folder; for example, index 4 shows the children of
                // `Root[1]`.
                switch (nc1.SelectedIndex) {
                    case 0:
                        // 選択項目
                        if (mNodes != null) {
                            foreach (FavNode node in mNodes) {
                                list.Add(NewListItem(node));
                            }
                        }
                        break;
                    case 1:
                    case 2:
                        // 全項目
                        foreach (FavNode node in PrefTool.Root.child) {
                            // Only top-level nodes of type `Trash` are dropped here. Deeper nodes
                            // are not examined at this point.
                            if (nc1.SelectedIndex == 1 || node.type != FavType.Trash) {
                                list.Add(NewListItem(node));
                            }
                        }
                        break;
                    default:
                        // ルートフィルター
                        int n = nc1.SelectedIndex - 3;
                        foreach (FavNode node in PrefTool.Root[n].child) {
                            list.Add(NewListItem(node));
                        }
                        break;
                }

                // ここからドンッ
                lv.BeginUpdate();
                lv.Items.Clear();
                lv.Items.AddRange(list.ToArray());
                lv.EndUpdate();

                // The number of inputs has changed, so whether saving is allowed has to be
                // recomputed.
                EnableControls();

                block = false;
            }
            else if (ctrl == nc5) {
                // 形式を変更したらいろいろ変化
                string name = "";
                // These defaults hold unless a case below overrides them. Each number is an index
                // into the matching combo box: `nc2` Feed, `nc3` separator, `nc4` comment.
                bool categoryFlag = true;
                bool aliasFlag = true;
                int feedFlag = 2;
                int seperatorFlag = 1;
                int commentFlag = 2;
                switch ((ExportType)nc5.SelectedIndex) {
                    case ExportType.IExplorer:
                        commentFlag = 3;
                        name = "Favorites";
                        break;
                    case ExportType.Edge:
                        commentFlag = 3;
                        name = "Bookmarks";
                        break;
                    case ExportType.FirefoxHTML:
                        feedFlag = 1;
                        seperatorFlag = 0;
                        name = "bookmarks.html";
                        break;
                    case ExportType.FirefoxSQLite:
                        feedFlag = 1;
                        seperatorFlag = 0;
                        commentFlag = 1;
                        name = "places.sqlite";
                        break;
                    case ExportType.FirefoxJSON:
                        feedFlag = 1;
                        seperatorFlag = 0;
                        commentFlag = 1;
                        // The file name includes the current date at the moment the format is
                        // picked, for example `bookmarks-2024-05-01.json`.
                        name = $"bookmarks-{DateTime.Now:yyyy-MM-dd}.json";
                        break;
                    case ExportType.Chrome:
                        name = "Bookmarks";
                        break;
                    case ExportType.Opera6:
                        seperatorFlag = 0;
                        name = "bookmarks.adr";
                        break;
                    case ExportType.Opera25:
                        commentFlag = 3;
                        name = "Bookmarks";
                        break;
                    case ExportType.Vivaldi:
                        name = "Bookmarks";
                        break;
                    case ExportType.Brave:
                        name = "Bookmarks";
                        break;
                    case ExportType.Sleipnir:
                        seperatorFlag = 0;
                        name = "Favorite.sfv";
                        break;
                    case ExportType.Sleipnir2:
                        feedFlag = 1;
                        seperatorFlag = 0;
                        name = "Favorite.ffv";
                        break;
                    case ExportType.Sleipnir3:
                        feedFlag = 1;
                        seperatorFlag = 0;
                        commentFlag = 1;
                        name = "favorite3.json";
                        break;
                    case ExportType.標準OPML:
                        categoryFlag = false;
                        feedFlag = 1;
                        name = "export.opml";
                        break;
                    case ExportType.拡張OPML:
                        categoryFlag = false;
                        aliasFlag = false;
                        feedFlag = 0;
                        seperatorFlag = 0;
                        commentFlag = 0;
                        name = "export.opml";
                        break;
                    case ExportType.簡易HTML:
                        categoryFlag = false;
                        commentFlag = 3;
                        name = "export.html";
                        break;
                }

                // `block` is set before writing `ed.Text`, because its `TextChanged` handler would
                // otherwise call `EnableControls` again midway.
                block = true;
                cb1.Checked = categoryFlag;
                cb2.Checked = aliasFlag;
                nc2.SelectedIndex = feedFlag;
                nc3.SelectedIndex = seperatorFlag;
                nc4.SelectedIndex = commentFlag;
                // For Internet Explorer the name `Favorites` is used as a folder, and the save
                // step creates it.
                ed.Text = Path.Combine(parent, name);

                EnableControls();

                // Ctrl+Altで試験的に使えるようにする
                bool[] modifierKeysPressed = WinAPI.ModifierKeysPressed;
                // Unless flags 0 and 2 of `ModifierKeysPressed` are both set, the two Firefox
                // formats below are blocked.
                if (!modifierKeysPressed[0] || !modifierKeysPressed[2]) {
                    ExportType type = (ExportType)nc5.SelectedIndex;
                    if (type == ExportType.FirefoxSQLite || type == ExportType.FirefoxJSON) {
                        // This runs after `EnableControls`, so it overrides the enabled state
                        // computed there.
                        btn1.Enabled = false;
                        DispError("現在この形式はサポートしていません");
                    }
                }

                block = false;
            }
            else if (ctrl == cb3) {
                EnableControls();
            }
            else if (ctrl == btn3) {
                string path;
                // `&&` binds tighter than `||`, so only one dialog runs. Index 0 (Internet
                // Explorer) asks for a folder; the other formats open a save dialog seeded with
                // the current file name and passed `!cb3.Checked`. A null result leaves everything
                // unchanged.
                if (nc5.SelectedIndex == 0 && (path = FileTool.MySelectFolder(parent)) != null ||
                    nc5.SelectedIndex != 0 && (path = FileTool.MySaveFileDialog("別形式で保存", Path.GetFileName(ed.Text), parent, !cb3.Checked)) != null) {
                    block = true;
                    ed.Text = path;
                    // The chosen directory becomes the new `parent`, so later format changes put
                    // their default names there.
                    parent = Path.GetDirectoryName(path);
                    EnableControls();
                    block = false;
                }
            }
            else if (ctrl == ed) {
                EnableControls();
            }
        }

        /// <summary>
        /// リストアイテム（このウィンドウ用）
        /// </summary>
        /// <param name="inNode">入力</param>
        private ListViewItem NewListItem(FavNode inNode)
        {
            // 入力項目に追加
            inputs.Add(inNode);

            ListViewItem item = new ListViewItem(new string[] {
                inNode.title,           // サブ項目[0]のテキスト（＝メイン項目のテキスト）
                FavTool.GetTypeName(inNode) // 属性（お気に入り、フォルダ、etc..）
                }, ImageList32.GetIconIndex(inNode));
            item.ForeColor = AppearanceTool.GetColor(inNode);
            // Separators get a distinct background, because their rows have little or no text.
            if (inNode.type == FavType.Seperator) {
                item.BackColor = AppearanceTool.item_sep;
            }
            return item;
        }

        /// <summary>
        /// ボタンのクリック分岐
        /// </summary>
        /// <remarks>イベントハンドラから誘導され、各ボタンのクリック動作を実装</remarks>
        private void OnGoButtonClick(object sender, EventArgs e)
        {
            bool exception;
            FavNode[] parm;

            // The branch depends on the designer `Name` strings "btn1" and "btn2"; renaming a
            // button breaks this dispatch.
            switch (((Button)sender).Name) {
                case "btn1":
                    exception = false;
                    // The timer is stopped before writing and restarted after `EndStoreError`, on
                    // both the success and the failure path.
                    SoxTool.StopTimer();
                    // FavWriter向け変数の読み込み
                    FavWriter.SetFlag(
                        cb1.Checked,                 // 自動分配
                        cb2.Checked,                 // エイリアスを展開する
                        cb6.Checked,                 // ゴミ箱を除く
                        nc2.SelectedIndex,           // Feed
                        nc3.SelectedIndex,           // セパレータ
                        nc4.SelectedIndex            // 不要なコメント
                    );
                    // `StartStoreError` and `EndStoreError` surround all the writer calls. The
                    // flag passed to `EndStoreError` is the combined result of the save.
                    FavWriter.StartStoreError();
                    parm = inputs.ToArray();
                    switch ((ExportType)nc5.SelectedIndex) {
                        case ExportType.IExplorer:
                            // The Internet Explorer export writes into a directory, so a missing
                            // one is created first. One that cannot be created makes SaveIE fail
                            // and log the path, inside the error scope.
                            if (!Directory.Exists(ed.Text)) {
                                try {
                                    Directory.CreateDirectory(ed.Text);
                                }
                                catch (Exception) {
                                }
                            }
                            exception = FavWriter.SaveIE(ed.Text, parm);
                            break;
                        case ExportType.Edge:
                            exception = FavWriter.SaveEdge(ed.Text, parm);
                            break;
                        case ExportType.FirefoxHTML:
                            exception = FavWriter.SaveFirefoxHtml(ed.Text, parm);
                            break;
                        case ExportType.FirefoxSQLite:
                            exception = FavWriter.SaveFirefoxSQLite(ed.Text, parm);
                            break;
                        case ExportType.FirefoxJSON:
                            exception = FavWriter.SaveFirefoxJson(ed.Text, parm);
                            break;
                        case ExportType.Chrome:
                            exception = FavWriter.SaveChrome(ed.Text, parm);
                            break;
                        case ExportType.Opera6:
                            exception = FavWriter.SaveOpera(ed.Text, parm);
                            break;
                        case ExportType.Opera25:
                            exception = FavWriter.SaveOpera25(ed.Text, parm);
                            break;
                        case ExportType.Vivaldi:
                            exception = FavWriter.SaveVivaldi(ed.Text, parm);
                            break;
                        case ExportType.Brave:
                            exception = FavWriter.SaveBrave(ed.Text, parm);
                            break;
                        case ExportType.Sleipnir:
                            exception = FavWriter.SaveSleipnir(ed.Text, parm);
                            break;
                        case ExportType.Sleipnir2:
                            exception = FavWriter.SaveSleipnir2(ed.Text, parm);
                            break;
                        case ExportType.Sleipnir3:
                            exception = FavWriter.SaveSleipnir3(ed.Text, parm);
                            break;
                        case ExportType.標準OPML:
                        case ExportType.拡張OPML:
                            // The third argument is false for standard OPML (index 13) and true
                            // for extended OPML (index 14).
                            exception = FavWriter.SaveOPML(ed.Text, parm, nc5.SelectedIndex != 13);
                            break;
                        case ExportType.簡易HTML:
                            exception = FavWriter.SaveHTML(ed.Text, parm);
                            break;
                    }
                    FavWriter.EndStoreError(exception);
                    SoxTool.RestartTimer();
                    // On failure the dialog stays open, and the settings are neither saved nor is
                    // the window closed.
                    if (exception) {
                        DispError("例外エラー発生（詳細はエラーログを参照）");
                        return;
                    }
                    if (cb4.Checked) {
                        // This opens the folder held in `parent`.
                        Process.Start(parent);
                    }
                    if (cb5.Checked) {
                        // The OK result then falls through to save the settings and close the
                        // window. Otherwise the dialog reports the count and stays open for
                        // another export.
                        DialogResult = DialogResult.OK;
                    }
                    else {
                        DispResult($"{inputs.Count}項目を{nc5.Text}形式で保存しました");
                        return;
                    }
                    break;
                case "btn2":
                    // Cancel also goes through the shared end, so the settings chosen so far are
                    // kept.
                    DialogResult = DialogResult.Cancel;
                    break;
            }

            // 共通の終了処理
            PrefTool.export_input     = nc1.SelectedIndex;
            PrefTool.export_classify  = cb1.Checked;
            PrefTool.export_alias     = cb2.Checked;
            PrefTool.export_exclude_trash = cb6.Checked;
            PrefTool.export_feed      = nc2.SelectedIndex;
            PrefTool.export_seperator = nc3.SelectedIndex;
            PrefTool.export_comment   = nc4.SelectedIndex;
            PrefTool.export_output    = nc5.SelectedIndex;
            PrefTool.export_parent    = parent;
            PrefTool.export_overwrite = cb3.Checked;
            PrefTool.export_explorer  = cb4.Checked;
            PrefTool.export_close_win = cb5.Checked;

            Close();
        }

        /// <summary>
        /// 使用しているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // `components` stays null unless the designer adds container-owned components, so this
            // check avoids disposing nothing.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.g1 = new System.Windows.Forms.GroupBox();
            this.lv = new iCBM3.ListViewEx();
            this.ch1 = new System.Windows.Forms.ColumnHeader();
            this.ch2 = new System.Windows.Forms.ColumnHeader();
            this.nc1 = new System.Windows.Forms.ComboBox();
            this.cb2 = new System.Windows.Forms.CheckBox();
            this.cb1 = new System.Windows.Forms.CheckBox();
            this.g3 = new System.Windows.Forms.GroupBox();
            this.cb4 = new System.Windows.Forms.CheckBox();
            this.cb3 = new System.Windows.Forms.CheckBox();
            this.btn3 = new System.Windows.Forms.Button();
            this.ed = new System.Windows.Forms.TextBox();
            this.nc5 = new System.Windows.Forms.ComboBox();
            this.l5 = new System.Windows.Forms.Label();
            this.l4 = new System.Windows.Forms.Label();
            this.btn2 = new System.Windows.Forms.Button();
            this.btn1 = new System.Windows.Forms.Button();
            this.l6 = new System.Windows.Forms.Label();
            this.cb5 = new System.Windows.Forms.CheckBox();
            this.g2 = new System.Windows.Forms.GroupBox();
            this.cb6 = new System.Windows.Forms.CheckBox();
            this.nc3 = new System.Windows.Forms.ComboBox();
            this.l2 = new System.Windows.Forms.Label();
            this.l1 = new System.Windows.Forms.Label();
            this.l3 = new System.Windows.Forms.Label();
            this.nc2 = new System.Windows.Forms.ComboBox();
            this.nc4 = new System.Windows.Forms.ComboBox();
            this.g1.SuspendLayout();
            this.g3.SuspendLayout();
            this.g2.SuspendLayout();
            this.SuspendLayout();
            // 
            // g1
            // 
            this.g1.Controls.Add(this.lv);
            this.g1.Controls.Add(this.nc1);
            this.g1.Location = new System.Drawing.Point(8, 10);
            this.g1.Name = "g1";
            this.g1.Size = new System.Drawing.Size(494, 241);
            this.g1.TabIndex = 0;
            this.g1.TabStop = false;
            this.g1.Text = "入力";
            // 
            // lv
            // 
            this.lv.AutoArrange = false;
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch1,
            this.ch2});
            this.lv.FullRowSelect = true;
            this.lv.GridLines = true;
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv.HideSelection = false;
            this.lv.Location = new System.Drawing.Point(15, 48);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(460, 178);
            this.lv.TabIndex = 1;
            this.lv.UseCompatibleStateImageBehavior = false;
            this.lv.View = System.Windows.Forms.View.Details;
            // 
            // ch1
            // 
            this.ch1.Text = "";
            this.ch1.Width = 300;
            // 
            // ch2
            // 
            this.ch2.Text = "";
            this.ch2.Width = 120;
            // 
            // nc1
            // 
            this.nc1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nc1.FormattingEnabled = true;
            this.nc1.Items.AddRange(new object[] {
            "選択項目",
            "全項目（ゴミ箱を含む）",
            "全項目（ゴミ箱を除外）"});
            this.nc1.Location = new System.Drawing.Point(15, 20);
            this.nc1.MaxDropDownItems = 20;
            this.nc1.Name = "nc1";
            this.nc1.Size = new System.Drawing.Size(250, 20);
            this.nc1.TabIndex = 0;
            this.nc1.SelectedIndexChanged += new System.EventHandler(this.OnCommandExec);
            // 
            // cb2
            // 
            this.cb2.AutoSize = true;
            this.cb2.Location = new System.Drawing.Point(183, 21);
            this.cb2.Name = "cb2";
            this.cb2.Size = new System.Drawing.Size(152, 16);
            this.cb2.TabIndex = 1;
            this.cb2.Text = "エイリアスを実体に展開する";
            this.cb2.UseVisualStyleBackColor = true;
            // 
            // cb1
            // 
            this.cb1.AutoSize = true;
            this.cb1.Location = new System.Drawing.Point(16, 21);
            this.cb1.Name = "cb1";
            this.cb1.Size = new System.Drawing.Size(161, 16);
            this.cb1.TabIndex = 0;
            this.cb1.Text = "カテゴリーごとに自動分配する";
            this.cb1.UseVisualStyleBackColor = true;
            // 
            // g3
            // 
            this.g3.Controls.Add(this.cb4);
            this.g3.Controls.Add(this.cb3);
            this.g3.Controls.Add(this.btn3);
            this.g3.Controls.Add(this.ed);
            this.g3.Controls.Add(this.nc5);
            this.g3.Controls.Add(this.l5);
            this.g3.Controls.Add(this.l4);
            this.g3.Location = new System.Drawing.Point(10, 349);
            this.g3.Name = "g3";
            this.g3.Size = new System.Drawing.Size(494, 80);
            this.g3.TabIndex = 2;
            this.g3.TabStop = false;
            this.g3.Text = "出力";
            // 
            // cb4
            // 
            this.cb4.AutoSize = true;
            this.cb4.Location = new System.Drawing.Point(334, 22);
            this.cb4.Name = "cb4";
            this.cb4.Size = new System.Drawing.Size(99, 16);
            this.cb4.TabIndex = 2;
            this.cb4.Text = "出力場所を開く";
            this.cb4.UseVisualStyleBackColor = true;
            // 
            // cb3
            // 
            this.cb3.AutoSize = true;
            this.cb3.Location = new System.Drawing.Point(214, 22);
            this.cb3.Name = "cb3";
            this.cb3.Size = new System.Drawing.Size(109, 16);
            this.cb3.TabIndex = 1;
            this.cb3.Text = "上書きを許可する";
            this.cb3.UseVisualStyleBackColor = true;
            // 
            // btn3
            // 
            this.btn3.Location = new System.Drawing.Point(433, 44);
            this.btn3.Name = "btn3";
            this.btn3.Size = new System.Drawing.Size(40, 23);
            this.btn3.TabIndex = 4;
            this.btn3.Text = "変更";
            this.btn3.UseVisualStyleBackColor = true;
            this.btn3.Click += new System.EventHandler(this.OnCommandExec);
            // 
            // ed
            // 
            this.ed.BackColor = System.Drawing.SystemColors.Window;
            this.ed.Location = new System.Drawing.Point(57, 47);
            this.ed.Name = "ed";
            this.ed.Size = new System.Drawing.Size(370, 19);
            this.ed.TabIndex = 3;
            // 
            // nc5
            // 
            this.nc5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nc5.FormattingEnabled = true;
            this.nc5.Items.AddRange(new object[] {
            "Internet Explorer",
            "Microsoft Edge",
            "Firefox（HTML）",
            "Firefox（SQLite）",
            "Firefox（JSON）",
            "Google Chrome",
            "Opera 6-12",
            "Opera 25-",
            "Vivaldi",
            "Brave",
            "Sleipnir",
            "Sleipnir 2",
            "Sleipnir 3-",
            "標準OPML",
            "拡張OPML",
            "簡易HTML"});
            this.nc5.Location = new System.Drawing.Point(57, 20);
            this.nc5.MaxDropDownItems = 20;
            this.nc5.Name = "nc5";
            this.nc5.Size = new System.Drawing.Size(120, 20);
            this.nc5.TabIndex = 0;
            this.nc5.SelectedIndexChanged += new System.EventHandler(this.OnCommandExec);
            // 
            // l5
            // 
            this.l5.AutoSize = true;
            this.l5.Location = new System.Drawing.Point(11, 51);
            this.l5.Name = "l5";
            this.l5.Size = new System.Drawing.Size(36, 12);
            this.l5.TabIndex = 6;
            this.l5.Text = "パス名";
            // 
            // l4
            // 
            this.l4.AutoSize = true;
            this.l4.Location = new System.Drawing.Point(11, 24);
            this.l4.Name = "l4";
            this.l4.Size = new System.Drawing.Size(29, 12);
            this.l4.TabIndex = 5;
            this.l4.Text = "形式";
            // 
            // btn2
            // 
            this.btn2.Location = new System.Drawing.Point(426, 438);
            this.btn2.Name = "btn2";
            this.btn2.Size = new System.Drawing.Size(75, 23);
            this.btn2.TabIndex = 5;
            this.btn2.Text = "閉じる";
            this.btn2.UseVisualStyleBackColor = true;
            this.btn2.Click += new System.EventHandler(this.OnGoButtonClick);
            // 
            // btn1
            // 
            this.btn1.Location = new System.Drawing.Point(350, 438);
            this.btn1.Name = "btn1";
            this.btn1.Size = new System.Drawing.Size(75, 23);
            this.btn1.TabIndex = 4;
            this.btn1.Text = "保存する";
            this.btn1.UseVisualStyleBackColor = true;
            this.btn1.Click += new System.EventHandler(this.OnGoButtonClick);
            // 
            // l6
            // 
            this.l6.AutoEllipsis = true;
            this.l6.Location = new System.Drawing.Point(11, 438);
            this.l6.Name = "l6";
            this.l6.Size = new System.Drawing.Size(230, 23);
            this.l6.TabIndex = 6;
            this.l6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.l6.UseMnemonic = false;
            // 
            // cb5
            // 
            this.cb5.AutoSize = true;
            this.cb5.Location = new System.Drawing.Point(248, 442);
            this.cb5.Name = "cb5";
            this.cb5.Size = new System.Drawing.Size(99, 16);
            this.cb5.TabIndex = 3;
            this.cb5.Text = "保存後に閉じる";
            this.cb5.UseVisualStyleBackColor = true;
            // 
            // g2
            // 
            this.g2.Controls.Add(this.cb6);
            this.g2.Controls.Add(this.nc3);
            this.g2.Controls.Add(this.l2);
            this.g2.Controls.Add(this.l1);
            this.g2.Controls.Add(this.l3);
            this.g2.Controls.Add(this.nc2);
            this.g2.Controls.Add(this.nc4);
            this.g2.Controls.Add(this.cb1);
            this.g2.Controls.Add(this.cb2);
            this.g2.Location = new System.Drawing.Point(8, 258);
            this.g2.Name = "g2";
            this.g2.Size = new System.Drawing.Size(494, 85);
            this.g2.TabIndex = 1;
            this.g2.TabStop = false;
            this.g2.Text = "調整";
            // 
            // cb6
            // 
            this.cb6.AutoSize = true;
            this.cb6.Location = new System.Drawing.Point(341, 21);
            this.cb6.Name = "cb6";
            this.cb6.Size = new System.Drawing.Size(143, 16);
            this.cb6.TabIndex = 2;
            this.cb6.Text = "ごみ箱フォルダを除外する";
            this.cb6.UseVisualStyleBackColor = true;
            // 
            // nc3
            // 
            this.nc3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nc3.FormattingEnabled = true;
            this.nc3.Items.AddRange(new object[] {
            "許可",
            "禁止"});
            this.nc3.Location = new System.Drawing.Point(202, 50);
            this.nc3.MaxDropDownItems = 20;
            this.nc3.Name = "nc3";
            this.nc3.Size = new System.Drawing.Size(60, 20);
            this.nc3.TabIndex = 4;
            // 
            // l2
            // 
            this.l2.AutoSize = true;
            this.l2.Location = new System.Drawing.Point(145, 54);
            this.l2.Name = "l2";
            this.l2.Size = new System.Drawing.Size(52, 12);
            this.l2.TabIndex = 7;
            this.l2.Text = "セパレータ";
            // 
            // l1
            // 
            this.l1.AutoSize = true;
            this.l1.Location = new System.Drawing.Point(13, 54);
            this.l1.Name = "l1";
            this.l1.Size = new System.Drawing.Size(30, 12);
            this.l1.TabIndex = 6;
            this.l1.Text = "Feed";
            // 
            // l3
            // 
            this.l3.AutoSize = true;
            this.l3.Location = new System.Drawing.Point(276, 54);
            this.l3.Name = "l3";
            this.l3.Size = new System.Drawing.Size(38, 12);
            this.l3.TabIndex = 8;
            this.l3.Text = "コメント";
            // 
            // nc2
            // 
            this.nc2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nc2.FormattingEnabled = true;
            this.nc2.Items.AddRange(new object[] {
            "許可",
            "活動のみ",
            "禁止"});
            this.nc2.Location = new System.Drawing.Point(49, 50);
            this.nc2.MaxDropDownItems = 20;
            this.nc2.Name = "nc2";
            this.nc2.Size = new System.Drawing.Size(80, 20);
            this.nc2.TabIndex = 3;
            // 
            // nc4
            // 
            this.nc4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nc4.FormattingEnabled = true;
            this.nc4.Items.AddRange(new object[] {
            "整形なし",
            "分類タグ以外のマクロを削除",
            "すべてのマクロを削除",
            "すべてのテキストをクリア"});
            this.nc4.Location = new System.Drawing.Point(318, 50);
            this.nc4.MaxDropDownItems = 20;
            this.nc4.Name = "nc4";
            this.nc4.Size = new System.Drawing.Size(160, 20);
            this.nc4.TabIndex = 5;
            // 
            // ExportWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(514, 472);
            this.Controls.Add(this.g2);
            this.Controls.Add(this.cb5);
            this.Controls.Add(this.l6);
            this.Controls.Add(this.btn2);
            this.Controls.Add(this.btn1);
            this.Controls.Add(this.g3);
            this.Controls.Add(this.g1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportWindow";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "別形式で保存";
            this.g1.ResumeLayout(false);
            this.g3.ResumeLayout(false);
            this.g3.PerformLayout();
            this.g2.ResumeLayout(false);
            this.g2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
