using System;
using System.Windows.Forms;

namespace iCBM3 {
	partial class SourceWindow {

		//====================================================================
		// プロパティ
		//====================================================================

		private enum SourceCommand : int {
			Download = 0,
			Set,
			Copy,
			FindNext,
			FindPrev,
			Regex
		}

		private const string STOP_MSG = "ダウンロード中止";
		private const string START_MSG = "ダウンロード開始";

		private ToolStripButton DownloadButton;
		private ToolStripTextBoxEx RegexBox;
		private ToolStripLabel StatusLabel;
		private System.Text.RegularExpressions.MatchCollection matches;
		private int selected;
		private bool reverse;

		private ToolStrip ts;
		private Sgry.Azuki.WinForms.AzukiControl azc;
		private StatusStrip ss;

		//====================================================================
		//＜初期化＞
		//--------------------------------------------------------------------
		public SourceWindow (IMacroEdit inEdit) {
			this.mEdit = inEdit;

			// setup controls
			this.InitializeComponent();
			this.SetupAppearance();

			// setup toolbar and statusbar
			var _evt = new EventHandler(this.OnCommandClick);
			this.ts.ImageList = ImageList32.IconList;
			this.ts.ImageScalingSize = ImageList32.IconList.ImageSize;

			// setup toolbar
			this.ts.Items.Add(
				this.DownloadButton = ToolStripTool.NewToolBarButton(
					SourceWindow.STOP_MSG,
					IconType.Stop,
					SourceCommand.Download,
					_evt
				)
			);
			this.ts.Items.Add(MenuTool.NewSeperator());
			this.ts.Items.Add(
				this.RegexBox = ToolStripTool.NewToolBarTextBox()
			);
			this.RegexBox.Tag = SourceCommand.Regex;
			this.RegexBox.KeyPress += this.OnRegexBoxKeyPress;
			this.RegexBox.TextBox.ContextMenuStrip = new SearchContextMenuStrip(
				this.RegexBox, MenuType.SourceWin
			);
			this.ts.Items.Add(MenuTool.NewSeperator());
			this.ts.Items.Add(
				ToolStripTool.NewToolBarButton(
					"前進検索",
					IconType.FindNext,
					SourceCommand.FindNext,
					_evt
				)
			);
			this.ts.Items.Add(
				ToolStripTool.NewToolBarButton(
					"後退検索",
					IconType.FindPrev,
					SourceCommand.FindPrev,
					_evt
				)
			);
			this.ts.Items.Add(MenuTool.NewSeperator());
			this.ts.Items.Add(
				ToolStripTool.NewToolBarButton(
					"コピー",
					IconType.Copy,
					SourceCommand.Copy,
					_evt
				)
			);
			this.ts.Items.Add(MenuTool.NewSeperator());
			this.ts.Items.Add(
				ToolStripTool.NewToolBarButton(
					"確定",
					IconType.Macro,
					SourceCommand.Set,
					_evt
				)
			);

			// setup status bar
			this.ss.Items.Add(
				this.StatusLabel = new ToolStripLabel("ソースを取得中...")
			);

			// adjust the view width of AzukiControl
			this.OnViewerResize(null, EventArgs.Empty);
			this.azc.Resize += this.OnViewerResize;

			// setup events and keyword
			this.azc.Document.SelectionChanged += this.OnViewerDocumentSelectionChanged;
			this.RegexBox.Text = Macros.GetStringU(
				mEdit.Comment, MacroKey.check, SubKey.keyword, ""
			);
		}

		//====================================================================
		//＜ビュアーの初期化＞
		//--------------------------------------------------------------------
		private void SetupAppearance () {
			// apply common appearance
			AzukiTool.Setup(this.azc, AppearanceTool.source_editor_set);
			AzukiTool.SetWordWrap(this.azc, true);

			// add some marking types
			Sgry.Azuki.Marking.Register(
				new Sgry.Azuki.MarkingInfo(1, "全体")
			);
			Sgry.Azuki.Marking.Register(
				new Sgry.Azuki.MarkingInfo(2, "グループ")
			);
			this.azc.ColorScheme.SetMarkingDecoration(
				1, new Sgry.Azuki.BgColorTextDecoration(
					AppearanceTool.source_marker_bg1
				)
			);
			this.azc.ColorScheme.SetMarkingDecoration(
				2, new Sgry.Azuki.BgColorTextDecoration(
					AppearanceTool.source_marker_bg2
				)
			);

			// apply colors of other controls
			this.ts.BackColor = this.azc.ColorScheme.LineNumberBack;

			// set flags
			this.azc.IsReadOnly = true;
		}

		//====================================================================
		// イベント処理
		//====================================================================

		// 起動時 --- ソース表示を行う
		void OnLoad (object sender, EventArgs e) {
			this.DownloadAndHighlight();
		}

		//--------------------------------------------------------------------
		// 終了時 --- ダウンロード中なら停止する
		void OnClosing (object sender, FormClosingEventArgs e) {
			if (SoxTool.IsBusy) {
				SoxTool.Stop();
			}
		}

		//--------------------------------------------------------------------
		// ビュアーの表示幅をクライアントに合わせる
		void OnViewerResize (object sender, EventArgs e) {
			this.azc.ViewWidth = this.azc.ClientSize.Width;
		}

		//--------------------------------------------------------------------
		// 文書の選択状態が変化した時
		void OnViewerDocumentSelectionChanged (object sender,
			Sgry.Azuki.SelectionChangedEventArgs e)
		{
			this.EnableControl(SoxTool.IsBusy);
		}

		//--------------------------------------------------------------------
		// 検索テキストボックスでのキー入力
		void OnRegexBoxKeyPress (object sender, KeyPressEventArgs e) {
			if (e.KeyChar == '\r') {
				e.Handled = true;
				this.SetHighlight();
			}
		}

		//====================================================================
		// コントロール
		//====================================================================

		// コマンド処理
		void OnCommandClick (object sender, EventArgs e) {
			var _item = (ToolStripItem)sender;
			if (_item.Tag != null) {
				switch ((SourceCommand)_item.Tag) {
				case SourceCommand.Download:
					if (SoxTool.IsBusy) {
						SoxTool.Stop();
					} else {
						this.DownloadAndHighlight();
					}
					break;
				case SourceCommand.Set:
					this.mEdit.Replace(
						MacroKey.check,
						SubKey.keyword,
						Macros.Escape(this.RegexBox.Text)
					);
					this.Close();
					break;
				case SourceCommand.Copy:
					int _start, _end;
					this.azc.Document.GetSelection(out _start, out _end);
					this.RegexBox.AppendText(
						this.azc.Document.GetTextInRange(_start, _end)
					);
					break;
				case SourceCommand.FindNext:
					this.Find(this.reverse ? selected-1 : selected+1);
					break;
				case SourceCommand.FindPrev:
					this.Find(this.reverse ? selected+1 : selected-1);
					break;
				}
			}
		}

		//--------------------------------------------------------------------
		// ダイアログデータの使用可能状態を制御する
		void EnableControl (bool busy) {
			foreach (ToolStripItem _item in this.ts.Items) {
				if (_item.Tag != null) {
					switch ((SourceCommand)_item.Tag) {
					case SourceCommand.Copy:
						int _start, _end;
						this.azc.Document.GetSelection(out _start, out _end);
						_item.Enabled = !busy && (_start != _end);
						break;
					case SourceCommand.FindNext:
					case SourceCommand.FindPrev:
						_item.Enabled
							= !busy && this.matches != null && this.matches.Count > 1;
						break;
					case SourceCommand.Set:
					case SourceCommand.Regex:
						_item.Enabled = !busy;
						break;
					}
				}
			}
		}

		//--------------------------------------------------------------------
		// ステータスバーにメッセージを表示
		void DispMessage (string s) {
			this.StatusLabel.Text = s;
		}

		//--------------------------------------------------------------------
		// ステータスバーにエラーメッセージを表示
		void DispError (string s) {
			WinAPI.PlayError();
			this.DispMessage(s);
		}

		//====================================================================
		// リソース
		//====================================================================

		//--------------------------------------------------------------------
		// リソースの後始末
		protected override void Dispose (bool disposing) {
			base.Dispose(disposing);
		}

		//--------------------------------------------------------------------
		// コントロールの配置
		private void InitializeComponent () {
			var _fontInfo = new Sgry.Azuki.FontInfo();
			this.ts = new ToolStrip();
			this.azc = new Sgry.Azuki.WinForms.AzukiControl();
			this.ss = new StatusStrip();
			this.SuspendLayout();
			//
			// ts
			//
			this.ts.AutoSize = false;
			this.ts.CanOverflow = false;
			this.ts.Location = new System.Drawing.Point(0, 0);
			this.ts.Name = "ts";
			this.ts.Size = new System.Drawing.Size(592, 30);
			this.ts.TabIndex = 0;
			//
			// azc
			//
			this.azc.BackColor = System.Drawing.Color.FromArgb(255, 250, 240);
			this.azc.BorderStyle = BorderStyle.None;
			this.azc.Cursor = Cursors.IBeam;
			this.azc.Dock = DockStyle.Fill;
			this.azc.DrawingOption = (Sgry.Azuki.DrawingOption)572;
			this.azc.DrawsFullWidthSpace = false;
			this.azc.FirstVisibleLine = 0;
			this.azc.Font = new System.Drawing.Font("MS UI Gothic", 9F);
			_fontInfo.Name = "MS UI Gothic";
			_fontInfo.Size = 9;
			_fontInfo.Style = System.Drawing.FontStyle.Regular;
			this.azc.FontInfo = _fontInfo;
			this.azc.ForeColor = System.Drawing.Color.Black;
			this.azc.Location = new System.Drawing.Point(0, 30);
			this.azc.Name = "azc";
			this.azc.ScrollPos = new System.Drawing.Point(0, 0);
			this.azc.ShowsDirtBar = false;
			this.azc.ShowsHScrollBar = false;
			this.azc.Size = new System.Drawing.Size(592, 321);
			this.azc.TabIndex = 1;
			this.azc.TabWidth = 2;
			this.azc.ViewType = Sgry.Azuki.ViewType.WrappedProportional;
			this.azc.ViewWidth = 592;
			//
			// ss
			//
			this.ss.Location = new System.Drawing.Point(0, 351);
			this.ss.Name = "ss";
			this.ss.Size = new System.Drawing.Size(592, 22);
			this.ss.TabIndex = 2;
			//
			// SourceWindow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(592, 373);
			this.Controls.Add(this.azc);
			this.Controls.Add(this.ss);
			this.Controls.Add(this.ts);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "SourceWindow";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormClosing += new FormClosingEventHandler(this.OnClosing);
			this.Load += new EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
