/*
 * A WinForms control that shows the selected bookmark node in three parts: a title bar (pn1,
 * holding icon l2 and text l1), a content area pn2, and a tag cloud docked at the bottom. The
 * content area holds at most one sub-panel at a time, either a browser panel or an editor panel,
 * and each is created the first time it is needed. ChangeInfo and UpdateInfo lead to WriteInfo,
 * which chooses the panel from the node type, display macros and preferences, builds the HTML,
 * swaps the child control and starts follow-up actions. Sub-panel events are wired to this
 * control's handlers or passed out through its own events, and the fields display and nowNode hold
 * the state shared by all of these methods. When PrefTool.pane_layout is 1, the title and info are
 * not drawn and only nowNode is kept up to date.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Threading.Tasks;

namespace iCBM3
{
	public class InfoPanelClass : UserControl
	{
		public InfoPanelClass()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must run before the first WriteInfo. Setting notFirst to false makes that first
		/// WriteInfo skip the visit, tag and clip actions. Each call adds another subscription to
		/// the Cloud events.
		/// </summary>
		public void Setup()
		{
			notFirst = false;
			display = DisplayPanel.Unknown;
			nowNode = null;
			Cloud.SelectTag += new StringEventHandler(OnSelectTag);
			Cloud.ShowTagMenu += new ShowTagMenuEventHandler(OnShowTagMenu);
		}

		public void SetupAppearance()
		{
			pn1.BackColor = AppearanceTool.skin_bg;
			pn1.BackgroundImageLayout = ImageLayout.Stretch;
			pn1.BackgroundImage = AppearanceTool.skin_image;
			l1.Font = new Font(AppearanceTool.GetFontName(AppearanceTool.info_title_font_name), AppearanceTool.GetFontSize(AppearanceTool.info_title_font_size), ((AppearanceTool.info_title_font_bold) ? FontStyle.Bold : FontStyle.Regular));
			l1.ForeColor = AppearanceTool.toolbar_caption_fg;
			this.Cloud.SetupAppearance();
			// A sub-panel is restyled only if it already exists; panels not yet created are left
			// alone here.
			if (InfoBrowserPanel != null) InfoBrowserPanel.SetupAppearance();
			if (InfoEditorPanel != null) InfoEditorPanel.SetupAppearance();
		}

		public void SetupMenu()
		{
			if (InfoBrowserPanel != null) InfoBrowserPanel.SetupMenu();
		}

		/// <summary>
		/// A new width changes how the title text wraps, so the bar height is worked out again from
		/// the current text.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			AdjustTitleBarHeight(l1.Text);
		}

		private void OnSelectTag(string inTag)
		{
			SelectTag(inTag);
		}

		private void OnShowTagMenu(Control inCont, Point inP, string inTag)
		{
			ShowTagMenu(inCont, inP, inTag);
		}

		private bool OnEnableAutoFocus()
		{
			return EnableAutoFocus();
		}

		private void OnSetAutoFocus(bool b)
		{
			SetAutoFocus(b);
		}

		private void OnDropNewItem(Control control, object mode, string inTitle, object inURL)
		{
			DropNewItem(control, mode, inTitle, inURL);
		}

		private void OnOpenURLWith(int index, string inURL)
		{
			OpenURLWith(index, inURL);
		}

		private void OnDispError(string msg)
		{
			DispError(msg);
		}

		private bool OnSearchBookmark(object inMethod, string inKey)
		{
			return SearchBookmark(inMethod, inKey);
		}

		private void OnDoPostAction(PostAction aea, FavNode inNode)
		{
			DoPostAction(aea, inNode);
		}

		public FavNode DisplayNode {
			get {
				return nowNode;
			}
		}

		/// <summary>
		/// If a node is shown, this switches to the editor first. If no node is set but the editor
		/// already shows config or source text (display is Editor), the search runs in that editor.
		/// Otherwise it does nothing.
		/// </summary>
		public void Find(string inText)
		{
			if ((nowNode != null) || (display == DisplayPanel.Editor)) {
				if (display != DisplayPanel.Editor) OnSwitchPanel(DisplayPanel.Editor);
				InfoEditorPanel.Find(inText);
			}
		}

		// conmenu から

		private void OnSwitchPanel(object o)
		{
			if (nowNode != null) {
				display = (DisplayPanel)o;
				if (display == DisplayPanel.Editor && InfoEditorPanel != null && InfoEditorPanel.nowNode == nowNode) {
					UpdateTitle();
					pn2.Controls.Clear();
					pn2.Controls.Add(InfoEditorPanel);
				} else if (display == DisplayPanel.Browser && InfoBrowserPanel != null && InfoBrowserPanel.nowNode == nowNode) {
					DisplayTitle(InfoBrowserPanel.Browser.CoreWebView2.DocumentTitle);
					pn2.Controls.Clear();
					pn2.Controls.Add(InfoBrowserPanel);
				} else {
					SaveInfo();
					UpdateTitle();
					UpdateInfo();
				}
			}
		}

		// editor panel から

		private void OnSaveEditorPanel(string inText)
		{
			SaveConfigFile(configPath, inText);
			ReloadConfigFile(Path.GetFileName(configPath));
			EnableAll();
		}

		public void ResetDisplayPanel()
		{
			display = DisplayPanel.Unknown;
		}

		public bool PanelFocused {
			get {
				if (display == DisplayPanel.Browser) {
					return InfoBrowserPanel.BrowserFocused;
				} else if (display == DisplayPanel.Editor) {
					return InfoEditorPanel.EditorFocused;
				} else {
					return false;
				}
			}
		}

		/// <summary>
		/// Does nothing when the node is already shown or its type is Unknown. A null node shows
		/// the placeholder title.
		/// </summary>
		public void ChangeTitle(FavNode inNode)
		{
			if (inNode == nowNode) return;
			if (inNode != null && inNode.type == FavType.Unknown) return;
			WriteTitle(inNode);
		}

		public void UpdateTitle()
		{
			if (nowNode != null) WriteTitle(nowNode);
		}

		/// <summary>
		/// Refreshes the title only when inNode is the node currently shown.
		/// </summary>
		public void UpdateTitle(FavNode inNode)
		{
			if (inNode == nowNode) WriteTitle(inNode);
		}

		/// <summary>
		/// Null nodes and separators get no icon and a fixed label. The comparisons avoid setting
		/// the same image or text again, and DisplayTitle also resizes the bar.
		/// </summary>
		private void WriteTitle(FavNode inNode)
		{
			if (PrefTool.pane_layout != 1) {
				Image img;
				string txt;
				if (inNode != null && inNode.type != FavType.Seperator) {
					img = ImageList32.GetImage(ImageList32.GetIconIndex(inNode));
					txt = HtmlTool.RemoveLineBreaks(inNode.title);
				} else {
					img = null;
					txt = inNode == null ? "未選択" : FavTool.GetTypeName(FavType.Seperator);
				}
				if (l2.Image != img) l2.Image = img;
				if (l1.Text != txt) DisplayTitle(txt);
			}
		}

		public void SaveInfo()
		{
			// Saves only while the editor is attached to pn2, so text in a detached editor is not
			// saved here.
			if (PrefTool.pane_layout != 1 && pn2.Controls.Contains(InfoEditorPanel)) InfoEditorPanel.Save();
		}

		public void ChangeInfo(FavNode inNode)
		{
			if (inNode == nowNode) return;
			if (inNode != null && inNode.type == FavType.Unknown) return;
			// Saving comes before WriteInfo so that edits to the previous node are kept before the
			// editor is loaded with the new one.
			SaveInfo();
			WriteInfo(inNode);
		}

		private void ClearInfo()
		{
			SaveInfo();
			WriteInfo(null);
		}

		/// <summary>
		/// Clearing the sub-panels' nowNode makes the match check in OnSwitchPanel fail, so the
		/// next switch rebuilds the content through UpdateInfo.
		/// </summary>
		public void ResetNowNode()
		{
			if (InfoBrowserPanel != null) InfoBrowserPanel.nowNode = null;
			if (InfoEditorPanel != null) InfoEditorPanel.nowNode = null;
		}

		public void UpdateInfo()
		{
			if (nowNode != null) WriteInfo(nowNode);
		}

		public void UpdateInfo(FavNode inNode)
		{
			if (inNode == nowNode) {
				ResetNowNode();
				WriteInfo(inNode);
			}
		}

		/// <summary>
		/// This is async void, so callers do not wait for it. With a null node or a separator it
		/// reaches no await and finishes at once. In the browser case it can stop at
		/// SetupSnapShotBrowser or CreateInfoBrowserPanel while other calls run.
		/// </summary>
		private async void WriteInfo(FavNode inNode)
		{
			if (PrefTool.pane_layout != 1) {

				string html = "";
				DisplayPanel last;
				bool visit = false, hatena = false, clip = false;

				if (inNode != null && inNode.type != FavType.Seperator) {

					// select node
					if (inNode != nowNode) display = DisplayPanel.Unknown;

					// set display panel
					if (display == DisplayPanel.Editor || PrefTool.editor_panel_fix || !(inNode.type == FavType.Item || inNode.type == FavType.Feed)) {
						html = inNode.comment;
						display = DisplayPanel.Editor;
					} else {
						// Hatena tags and clip text are checked only on a node's first showing
						// (display Unknown), not when the user switches panels.
						if (display == DisplayPanel.Unknown && inNode.IsArticle) {
							hatena = Constants.CB_HATENA.IsMatch(Macros.GetString(inNode.comment, MacroKey.tags, ""));
							clip = Constants.CB_CLIP.IsMatch(inNode.comment);
						}
						display = DisplayPanel.Browser;
						// The template comes from the parent's display/child macro, or from the
						// history template when there is no parent. The node's own display/me
						// macro overrides it.
						string temp_name = inNode.parent != null ? Macros.GetStringU(inNode.parent.comment, MacroKey.display, SubKey.child, "") : AppearanceTool.info_browser_template_history;
						temp_name = Macros.GetStringU(inNode.comment, MacroKey.display, SubKey.me, temp_name);

						// The template ">" leaves html empty, so the browser loads the node's URL
						// further down.
						if (temp_name == ">") {
							// no action

						} else if (temp_name.Length > 0) {
							string[] css = inNode.IsArticle ? Macros.GetStringsU(inNode.parent.comment, MacroKey.display, SubKey.css) : null;
							await HtmlTool.SetupSnapShotBrowser();
							html = HtmlTool.CreateTemplate(temp_name, css, inNode);
						} else {
							string temp;
							// Without a template, the comment with its macros removed is used.
							// HTML lacking "<html" is wrapped in the default template. Text that
							// is not HTML sends the raw comment to the editor.
							html = temp = Macros.RemoveAll(inNode.comment);
							if (HtmlTool.IsHTML(temp)) {
								if (!html.Contains("<html")) html = HtmlTool.CreateTemplate(AppearanceTool.info_browser_template_default, null, inNode);
							} else {
								html = inNode.comment;
								display = DisplayPanel.Editor;
							}
						}
					}

					// set up
					nowNode = inNode;
					// Records whether showing this node counts as a visit. Visit acts on it after
					// the panel is shown, and only once notFirst is set.
					visit |= IsVisitStat(inNode);

				} else {

					// invalid node
					display = DisplayPanel.None;
					nowNode = null;
				}

				// read tags
				Cloud.Display(nowNode);

				// remove Control from display panel
				last = DisplayPanel.Unknown;
				if (pn2.Controls.Count > 0) {
					if (pn2.Controls.Contains(InfoBrowserPanel)) {
						last = DisplayPanel.Browser;
					} else if (pn2.Controls.Contains(InfoEditorPanel)) {
						last = DisplayPanel.Editor;
					}
					// The panel is cleared only when the kind of panel changes. A panel of the
					// same kind stays attached and is refreshed in place, and the Count checks
					// below then skip adding it again.
					if (display != last) pn2.Controls.Clear(); // shift panel
				}

				// display info w/ panel
				switch (display) {
					case DisplayPanel.Browser:
						if (InfoBrowserPanel == null) await CreateInfoBrowserPanel();
						if (html.Length > 0) {
							InfoBrowserPanel.DisplayHTML(nowNode, html);
						} else {
							// Empty html means the node's URL is loaded. The browser is first sent
							// to about:blank with no node attached, and then to the node's URL.
							InfoBrowserPanel.DisplayURL(null, "about:blank");
							InfoBrowserPanel.DisplayURL(nowNode, inNode.url);
						}
						if (pn2.Controls.Count == 0) pn2.Controls.Add(InfoBrowserPanel);
						break;
					case DisplayPanel.Editor:
						if (InfoEditorPanel == null) CreateInfoEditorPanel();
						InfoEditorPanel.Display(nowNode, html);
						if (pn2.Controls.Count == 0) pn2.Controls.Add(InfoEditorPanel);
						break;
					default:
						// none
						break;
				}

				// These actions are skipped on the first call after Setup. DispClear is raised
				// only for a non-null node.
				if (notFirst) {
					// ここから popup とか動かさないと T.B11 で日付数字が途切れたりする
					if (visit) Visit();
					if (hatena) SoxTool.StartGetHatenaTag(inNode);
					if (clip) SoxTool.StartClipText(inNode);
					if (inNode != null) DispClear();
				}

			} else {
				// In layout 1 only the current node is tracked; separators count as no node.
				nowNode = inNode != null && inNode.type != FavType.Seperator ? inNode : null;
			}

			notFirst = true;

		}

		public async void DisplayBrowserPanel(Image inImage, string inURL)
		{
			// ClearInfo sets display to None and empties pn2. Its WriteInfo(null) call never
			// awaits, so pn2 is already empty when the browser panel is added below.
			ClearInfo();
			l2.Image = inImage;
			display = DisplayPanel.Browser;
			if (InfoBrowserPanel == null) await CreateInfoBrowserPanel();
			InfoBrowserPanel.DisplayURL(null, inURL);
			pn2.Controls.Add(InfoBrowserPanel);
		}

		public void DisplayBrowserPanel(string inURL)
		{
			DisplayBrowserPanel(null, inURL);
		}

		public void DisplayEditorPanel(string inTitle, string inName)
		{
			// configPath is assigned even when the file does not exist; in that case nothing is
			// displayed.
			if (File.Exists(configPath = PrefTool.GetUserPath(inName))) {
				ClearInfo();
				l2.Image = ImageList32.GetImage(IconType.Option);
				DisplayTitle(inTitle);
				display = DisplayPanel.Editor;
				if (InfoEditorPanel == null) CreateInfoEditorPanel();
				InfoEditorPanel.Display(EditorInputs.Config, LoadConfigFile(configPath));
				pn2.Controls.Add(InfoEditorPanel);
			}
		}

		public void DisplayEditorPanel(EditorInputs input, string content)
		{
			ClearInfo();
			// Schedule input gets the entries icon and its own title. Any other input gets no icon
			// and the source title.
			l2.Image = (input == EditorInputs.Schedule) ? ImageList32.GetImage(IconType.Entries) : null;
			DisplayTitle((input == EditorInputs.Schedule) ? "次回チェック日時" : "ソース表示");
			display = DisplayPanel.Editor;

			if (InfoEditorPanel == null) CreateInfoEditorPanel();
			InfoEditorPanel.Display(input, content);
			pn2.Controls.Add(InfoEditorPanel);
		}

		public void DisplayTitle(string inText)
		{
			// The height is adjusted before the text is set, based on the new text.
			AdjustTitleBarHeight(inText);
			l1.Text = inText;
		}

		private void Visit()
		{
			Database.SetStatus(nowNode, FavStatus.Visit);
		}

		/// <summary>
		/// Article items use the parent's feed/read macro. If that is missing, they use the value
		/// from the feed macro template built from check_macro_feed, and then "auto". Entry items
		/// use their own check/read value, "browser" by default. "auto" and "copy" count only for
		/// articles with a non-empty comment, "infobox" always counts, and Memo nodes always count.
		/// For example, an entry with no read key gets "browser", which returns false.
		/// </summary>
		private bool IsVisitStat(FavNode inNode)
		{
			string action;
			switch (inNode.type) {
				case FavType.Item:
					if (inNode.IsArticle) {
						action = Macros.GetString(inNode.parent.comment, MacroKey.feed, SubKey.read, Macros.GetString(Macros.MacroTemplate(MacroKey.feed, PrefTool.check_macro_feed), MacroKey.feed, SubKey.read, "auto"));
					} else if (inNode.Entry) {
						action = Macros.GetString(inNode.comment, MacroKey.check, SubKey.read, "browser");
					} else {
						break;
					}
					switch (action) {
						case "auto": case "copy": return inNode.IsArticle ? inNode.comment.Length > 0 : false;
						case "infobox": return true;
					}
					return false;
				case FavType.Memo:
					return true;
			}
			return false;
		}

		// panel

		private InfoBrowserPanelClass InfoBrowserPanel = null;
		private InfoEditorPanelClass InfoEditorPanel = null;
		
		/// <summary>
		/// Events are wired before WebView2 starts. The cache is cleared only when clearing is
		/// enabled, more than webview2_clear_span days have passed and WinAPI.FindProcess(false)
		/// returns zero. For example, with a span of 7 and a last clear 8 days ago, the cache is
		/// cleared and the time is recorded.
		/// </summary>
		private async Task CreateInfoBrowserPanel()
		{
			InfoBrowserPanel = new InfoBrowserPanelClass();

			InfoBrowserPanel.EnableAll += new NoArgsEventHandler(EnableAll);
			InfoBrowserPanel.EnableAutoFocus += new RetBooleanEventHandler(OnEnableAutoFocus);
			InfoBrowserPanel.SetAutoFocus += new BooleanEventHandler(OnSetAutoFocus);
			InfoBrowserPanel.UpdateInfo += new NoArgsEventHandler(UpdateInfo);
			InfoBrowserPanel.Visit += new NoArgsEventHandler(Visit);
			InfoBrowserPanel.DisplayTitle += new StringEventHandler(DisplayTitle);
			InfoBrowserPanel.DropNewItem += new DropNewItemEventHandler(OnDropNewItem);
			InfoBrowserPanel.OpenURLWith += new OpenURLWith2EventHandler(OnOpenURLWith);
			InfoBrowserPanel.SwitchPanel += new ObjectEventHandler(OnSwitchPanel);
			InfoBrowserPanel.SearchBookmark += new SearchEventHandler(OnSearchBookmark);
			InfoBrowserPanel.SendToSearchBar += new StringEventHandler(SendToSearchBar);
			InfoBrowserPanel.BrowserMouseDown += new NoArgsEventHandler(BrowserMouseDown);
			InfoBrowserPanel.DisplayEditorPanel += s => DisplayEditorPanel(EditorInputs.Source, s); // 試験中

			await InfoBrowserPanel.InitializeWebView2Async();

			if (PrefTool.webview2_clear_cache && DateTime.Now - PrefTool.webview2_clear_last > TimeSpan.FromDays(PrefTool.webview2_clear_span) && WinAPI.FindProcess(false) == IntPtr.Zero) {
				await InfoBrowserPanel.ClearCacheAllAsync();
				PrefTool.webview2_clear_last = DateTime.Now;
			}
		}

		private void CreateInfoEditorPanel()
		{
			InfoEditorPanel = new InfoEditorPanelClass();
			// The editor is sized to pn2 before it is added. Unlike the browser panel, it is
			// created synchronously.
			InfoEditorPanel.Size = pn2.Size;

			InfoEditorPanel.EnableAll += new NoArgsEventHandler(EnableAll);
			InfoEditorPanel.EnableAutoFocus += new RetBooleanEventHandler(OnEnableAutoFocus);
			InfoEditorPanel.SetAutoFocus += new BooleanEventHandler(OnSetAutoFocus);
			InfoEditorPanel.SwitchPanel += new ObjectEventHandler(OnSwitchPanel);
			InfoEditorPanel.SaveEditorPanel += new StringEventHandler(OnSaveEditorPanel);
			InfoEditorPanel.DisplayBrowserPanel += new StringEventHandler(DisplayBrowserPanel);
			InfoEditorPanel.DispError += new StringEventHandler(OnDispError);
			InfoEditorPanel.SearchBookmark += new SearchEventHandler(OnSearchBookmark);
			InfoEditorPanel.SendToSearchBar += new StringEventHandler(SendToSearchBar);
			InfoEditorPanel.DoPostAction += new DoPostActionEventHandler(OnDoPostAction);
		}

		// events

		public event BooleanEventHandler SetAutoFocus;
		public event RetBooleanEventHandler EnableAutoFocus;
		public event NoArgsEventHandler EnableAll;
		public event DropNewItemEventHandler DropNewItem;
		public event OpenURLWith2EventHandler OpenURLWith;
		public event StringEventHandler SelectTag;
		public event ShowTagMenuEventHandler ShowTagMenu;
		public event StringEventHandler ReloadConfigFile;
		public event StringEventHandler DispError;
		public event NoArgsEventHandler DispClear;
		public event SearchEventHandler SearchBookmark;
		public event StringEventHandler SendToSearchBar;
		public event NoArgsEventHandler BrowserMouseDown;
		public event DoPostActionEventHandler DoPostAction;

		// members

		private DisplayPanel display;
		/// <summary>
		/// Stays false until the first WriteInfo finishes, which holds back that call's follow-up
		/// actions.
		/// </summary>
		public bool notFirst;
		private FavNode nowNode = null;
		/// <summary>
		/// Config file being edited; set by DisplayEditorPanel(string, string) and read by
		/// OnSaveEditorPanel.
		/// </summary>
		private string configPath = null;
		public InfoCloudClass Cloud;

		public enum DisplayPanel : int { Unknown, Browser, Editor, None }

		// tool

		private void AdjustTitleBarHeight(string inText)
		{
			Graphics g = this.CreateGraphics();
			SizeF size = g.MeasureString(inText, l1.Font, l1.Width);
			g.Dispose();
			int newTextHeight = 1 + (int)size.Height;
			int newBarHeight = Math.Max(Math.Min(newTextHeight + 10, AppearanceTool.info_title_height_max), AppearanceTool.info_title_height_min);
			if (pn1.Height != newBarHeight) pn1.Height = newBarHeight;
			if (l1.Height != newTextHeight) l1.Height = newTextHeight;
		}

		// config tool

		private string LoadConfigFile(string inPath)
		{
			string src = "";
			using (StreamReader sr = new StreamReader(inPath)) {
				src = sr.ReadToEnd();
				sr.Close();
			}
			return src;
		}

		private void SaveConfigFile(string inPath, string inText)
		{
			// The backup is made before the file is overwritten with the editor text.
			FileTool.CreateBackup(inPath, true);
			using (StreamWriter sw = new StreamWriter(inPath)) {
				sw.Write(inText);
				sw.Close();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			// The sub-panels are disposed directly because at most one of them is a child of pn2
			// at any time.
			if (InfoBrowserPanel != null) InfoBrowserPanel.Dispose();
			if (InfoEditorPanel != null) InfoEditorPanel.Dispose();
			base.Dispose( disposing );
		}

		#region Visual Designer

		private Label l1;
		private Panel pn1;
		private Panel pn2;
		private Label l2;
		private IContainer components = null;

		/// <summary>
		/// pn2 (Fill) is added before Cloud (Bottom) and pn1 (Top). WinForms docks controls in
		/// reverse order of adding, so pn2 gets the space left between the bar and the cloud.
		/// </summary>
		private void InitializeComponent()
		{
			this.pn1 = new System.Windows.Forms.Panel();
			this.l2 = new System.Windows.Forms.Label();
			this.l1 = new System.Windows.Forms.Label();
			this.pn2 = new System.Windows.Forms.Panel();
			this.Cloud = new iCBM3.InfoCloudClass();
			this.pn1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pn1
			// 
			this.pn1.AutoScroll = true;
			this.pn1.Controls.Add(this.l2);
			this.pn1.Controls.Add(this.l1);
			this.pn1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pn1.Location = new System.Drawing.Point(0, 0);
			this.pn1.Name = "pn1";
			this.pn1.Size = new System.Drawing.Size(500, 25);
			this.pn1.TabIndex = 0;
			// 
			// l2
			// 
			this.l2.BackColor = System.Drawing.Color.Transparent;
			this.l2.Location = new System.Drawing.Point(5, 5);
			this.l2.Name = "l2";
			this.l2.Size = new System.Drawing.Size(17, 20);
			this.l2.TabIndex = 2;
			// 
			// l1
			// 
			this.l1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.l1.BackColor = System.Drawing.Color.Transparent;
			this.l1.Location = new System.Drawing.Point(24, 5);
			this.l1.Name = "l1";
			this.l1.Size = new System.Drawing.Size(465, 16);
			this.l1.TabIndex = 0;
			this.l1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.l1.UseMnemonic = false;
			// 
			// pn2
			// 
			this.pn2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pn2.Location = new System.Drawing.Point(0, 25);
			this.pn2.Name = "pn2";
			this.pn2.Size = new System.Drawing.Size(500, 120);
			this.pn2.TabIndex = 4;
			// 
			// Cloud
			// 
			this.Cloud.AutoSize = true;
			this.Cloud.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Cloud.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Cloud.Location = new System.Drawing.Point(0, 145);
			this.Cloud.Margin = new System.Windows.Forms.Padding(0);
			this.Cloud.Name = "Cloud";
			this.Cloud.Padding = new System.Windows.Forms.Padding(10, 5, 10, 0);
			this.Cloud.Size = new System.Drawing.Size(500, 5);
			this.Cloud.TabIndex = 3;
			// 
			// InfoPanelClass
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.pn2);
			this.Controls.Add(this.Cloud);
			this.Controls.Add(this.pn1);
			this.Name = "InfoPanelClass";
			this.Size = new System.Drawing.Size(500, 150);
			this.pn1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
