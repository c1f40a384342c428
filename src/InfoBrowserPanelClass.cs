/*
 * Shows either a bookmark's page or HTML written to a local file inside a WebView2 control, and
 * ties toolbar and context-menu commands to that view. The host must await InitializeWebView2Async
 * before anything navigates, because every navigation goes through browser.CoreWebView2. The
 * initialization handler hooks the navigation events and injects a script that posts focus, mouse
 * and contextmenu messages back to OnWebMessageReceived. Each menu item's Tag picks the action in
 * OnCommandClick: an int tag opens a URL with an external handler, and a BrowserCommand tag runs a
 * browser action. DisplayHTML and DisplayURL set nowNode and homeURL, and browser_busy drives
 * which items are enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using LitJson;

namespace iCBM3
{
public class InfoBrowserPanelClass : UserControl
{
	/// <summary>
	/// These values are stored in ToolStripItem.Tag and cast back by OnCommandClick,
	/// UpdateToolbarButton and UpdateBrowserMenu. Create only tags the drop-down parent so that it
	/// can be enabled as one item.
	/// </summary>
	private enum BrowserCommand { Switch, Create, CreateItem, CreateFeed, ExtractLink, GoBack, GoForward, GoHome, Refresh, Navigate, SearchBookmark, SearchHistory, SendToSearchBar, DispSource, AbortSnapShotBrowser, CopyText, CopyActiveElementUrl };
	/// <summary>
	/// Null until DisplayHTML or DisplayURL is called with non-null content. It decides IsLocal,
	/// whether Switch is enabled, and which navigation counts as a visit.
	/// </summary>
	public FavNode nowNode;
	/// <summary>
	/// True from Navigate or NavigationStarting until a non-aborted NavigationCompleted or a Stop.
	/// While it is true, Refresh acts as Stop.
	/// </summary>
	private bool browser_busy = false;
	/// <summary>
	/// Navigated again when DisplayHTML or DisplayURL receives null content. It holds either the
	/// generated-file URL or the last bookmark URL.
	/// </summary>
	private string homeURL;
	private ToolStripTextBoxEx AddressBox;
	private ContextMenuStrip NavigateMenu;
	private ContextMenuStrip BrowserMenu;
	/// <summary>
	/// Set only by the injected focus and blur messages, so it follows focus inside the page, not
	/// WinForms focus.
	/// </summary>
	private bool isFocused;
	/// <summary>
	/// True after the page context menu opens and false after NavigateMenu opens. It decides
	/// whether int-tagged items act on the focused link or on the page URL.
	/// </summary>
	private bool isBrowserMenu;
	private IContainer components;
	private ToolStrip ts;
	private Panel pn;
	private Label l1;
	private WebView2 browser;

	/// <summary>
	/// Most of these events are raised without a null check, so the host has to subscribe to them.
	/// </summary>
	public event NoArgsEventHandler EnableAll;
	public event RetBooleanEventHandler EnableAutoFocus;
	public event BooleanEventHandler SetAutoFocus;
	public event NoArgsEventHandler UpdateInfo;
	public event NoArgsEventHandler Visit;
	public event StringEventHandler DisplayTitle;
	public event DropNewItemEventHandler DropNewItem;
	public event OpenURLWith2EventHandler OpenURLWith;
	public event ObjectEventHandler SwitchPanel;
	public event SearchEventHandler SearchBookmark;
	public event StringEventHandler SendToSearchBar;
	public event NoArgsEventHandler BrowserMouseDown;
	public event StringEventHandler DisplayEditorPanel;

	public InfoBrowserPanelClass ()
	{
		InitializeComponent ();
		Dock = DockStyle.Fill;

		NavigateMenu = new ContextMenuStrip ();
		NavigateMenu.Opening += OnNavigateMenuOpening;
		BrowserMenu = new ContextMenuStrip ();
		// Called only after both menus exist, because it fills them.
		SetupMenu ();

		// One shared handler serves every item, and it reads each item's Tag to pick the action.
		EventHandler ev = new EventHandler (OnCommandClick);
		ts.ImageList = ImageList32.IconList;
		ts.ImageScalingSize = ImageList32.IconList.ImageSize;
		ts.Items.Add (ToolStripTool.NewToolBarButton ("エディタへ", IconType.Edit, BrowserCommand.Switch, ev));
		ts.Items.Add (MenuTool.NewSeperator ());
		int n = ts.Items.Add (ToolStripTool.NewToolBarDropDownButton ("", "新規登録", IconType.CreateItem, new ToolStripItem[] {
			MenuTool.NewMenuItem ("Link", BrowserCommand.CreateItem, ev),
			MenuTool.NewMenuItem ("Feed", BrowserCommand.CreateFeed, ev),
			MenuTool.NewMenuItem ("抽出", BrowserCommand.ExtractLink, ev)
		}));
		// Add returned the new item's index, so the tag goes on the drop-down parent.
		ts.Items[n].Tag = BrowserCommand.Create;
		ts.Items.Add (MenuTool.NewSeperator ());
		ts.Items.Add (ToolStripTool.NewToolBarButton ("戻る", IconType.GoBack, BrowserCommand.GoBack, ev));
		ts.Items.Add (ToolStripTool.NewToolBarButton ("進む", IconType.GoForward, BrowserCommand.GoForward, ev));
		ts.Items.Add (ToolStripTool.NewToolBarButton ("起点へ移動", IconType.GoHome, BrowserCommand.GoHome, ev));
		ts.Items.Add (ToolStripTool.NewToolBarButton ("", IconType.Refresh, BrowserCommand.Refresh, ev));
		ts.Items.Add (MenuTool.NewSeperator ());
		ts.Items.Add (AddressBox = ToolStripTool.NewToolBarTextBox ());
		AddressBox.KeyPress += OnAddressBoxKeyPress;
		// The button part navigates to the address box, and its drop-down is NavigateMenu, whose
		// Opening resets isBrowserMenu.
		ts.Items.Add (ToolStripTool.NewToolBarSplitButton ("移動", IconType.Navigate, BrowserCommand.Navigate, ev, NavigateMenu));

		// Runs last because it sets AddressBox's font, and AddressBox only exists after the line
		// above.
		SetupAppearance ();
	}

	public async Task InitializeWebView2Async ()
	{
		// Subscribed before EnsureCoreWebView2Async so that the completion handler is sure to run.
		browser.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
		var environmentOptions = new CoreWebView2EnvironmentOptions (null, null, null, false);
		// Extensions are switched on only when the extension folder has at least one subfolder,
		// and the handler loads from that same test.
		if (Directory.GetDirectories (PrefTool.path_dir_webview2_extensions).Length > 0) {
			environmentOptions.AreBrowserExtensionsEnabled = true;
		}
		var environment = await CoreWebView2Environment.CreateAsync (null, PrefTool.path_dir_webview2_cache, environmentOptions);
		await browser.EnsureCoreWebView2Async (environment);
		// Maps the virtual host name onto the user folder, so pages can load files from there
		// through a URL instead of a file path.
		browser.CoreWebView2.SetVirtualHostNameToFolderMapping (PrefTool.virtual_domain, PrefTool.path_dir_user, CoreWebView2HostResourceAccessKind.Allow);
	}

	private async void OnCoreWebView2InitializationCompleted (object sender, CoreWebView2InitializationCompletedEventArgs e)
	{
		// The built-in context menu is off, so right-clicks reach BrowserMenu through the injected
		// contextmenu message instead.
		browser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
		browser.CoreWebView2.Settings.IsStatusBarEnabled = false;
		browser.CoreWebView2.Profile.PreferredColorScheme = AppearanceTool.info_browser_colorscheme;
		browser.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
		browser.CoreWebView2.NavigationStarting += OnNavigationStarting;
		browser.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
		browser.CoreWebView2.StatusBarTextChanged += OnStatusBarTextChanged;
		browser.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
		// Injected into every document as it is created. Each listener posts a plain string, and
		// contextmenu adds the client coordinates separated by commas, e.g. "contextmenu,120,45",
		// which OnWebMessageReceived splits.
		string pro = @"window.addEventListener('focus', function (event)
			{
				window.chrome.webview.postMessage('focus');
			});
			window.addEventListener('blur', function (event)
			{
				window.chrome.webview.postMessage('blur');
			});
			document.addEventListener('mousedown', function (event)
			{
				window.chrome.webview.postMessage('mousedown');
			});
			document.addEventListener('mouseup', function (event)
			{
				window.chrome.webview.postMessage('mouseup');
			});
			document.addEventListener('mouseenter', function (event)
			{
				window.chrome.webview.postMessage('mouseenter');
			});
			document.addEventListener('contextmenu', function (event)
			{
				window.chrome.webview.postMessage('contextmenu,' + event.clientX + ',' + event.clientY);
			});";
		await browser.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(pro);
		// For each extension folder, only the last subfolder GetDirectories returns is loaded. For
		// example, with ext/a/{1.0, 1.2} listed in that order, ext/a/1.2 is added.
		var ary_extension_dir = Directory.GetDirectories (PrefTool.path_dir_webview2_extensions);
		if (ary_extension_dir.Length > 0)
		{
			foreach (string ext_dir in ary_extension_dir)
			{
				var ary_sub_dir = Directory.GetDirectories (ext_dir);
				if (ary_sub_dir.Length > 0)
				{
					await browser.CoreWebView2.Profile.AddBrowserExtensionAsync (ary_sub_dir [ary_sub_dir.Length - 1]);
				}
			}
		}
	}

	/// <summary>
	/// Needs CoreWebView2, so it can only run after initialization has finished.
	/// </summary>
	public async Task ClearCacheAllAsync ()
	{
		await browser.CoreWebView2.Profile.ClearBrowsingDataAsync ();
	}

	/// <summary>
	/// Public so the skin colors, background and address font can be applied again after appearance
	/// settings change.
	/// </summary>
	public void SetupAppearance ()
	{
		ts.BackColor = AppearanceTool.skin_bg;
		ts.BackgroundImageLayout = AppearanceTool.skin_layout;
		ts.BackgroundImage = AppearanceTool.skin_image;
		pn.BackColor = AppearanceTool.info_browser_bg;
		pn.ForeColor = AppearanceTool.info_browser_fg;
		AddressBox.Font = new Font (AppearanceTool.GetFontName (AppearanceTool.toolbar_font_name), AppearanceTool.GetFontSize (AppearanceTool.toolbar_font_size));
	}

	public void SetupMenu ()
	{
		EventHandler ev = new EventHandler (OnCommandClick);
		FavTool.SetupBrowserMenu (NavigateMenu, ev, true, false);

		// Cleared first so that calling SetupMenu again does not add duplicate entries.
		BrowserMenu.Items.Clear ();
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("戻る", 17, Keys.LButton | Keys.MButton | Keys.Space | Keys.Alt, BrowserCommand.GoBack, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("進む", 18, Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Alt, BrowserCommand.GoForward, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("起点へ移動", 19, Keys.H | Keys.Alt, BrowserCommand.GoHome, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("更新", 33, Keys.R | Keys.Control, BrowserCommand.Refresh, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("すべてのスナップショット撮影を中止", BrowserCommand.AbortSnapShotBrowser, ev));
		BrowserMenu.Items.Add (MenuTool.NewSeperator ());
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("選択語句をコピー", 3, Keys.C | Keys.Control, BrowserCommand.CopyText, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("リンクをコピー", -1, Keys.C | Keys.Control | Keys.Alt, BrowserCommand.CopyActiveElementUrl, ev));
		BrowserMenu.Items.Add (MenuTool.NewSeperator ());
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("選択語句をブックマーク検索", 34, Keys.F | Keys.Control | Keys.Alt, BrowserCommand.SearchBookmark, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("選択語句を訪問履歴検索", 20, Keys.F | Keys.Shift | Keys.Control, BrowserCommand.SearchHistory, ev));
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("選択語句をメイン検索バーに送る", BrowserCommand.SendToSearchBar, ev));
		BrowserMenu.Items.Add (MenuTool.NewSeperator ());
		BrowserMenu.Items.Add (MenuTool.NewMenuItem ("ソースを表示", BrowserCommand.DispSource, ev));
		BrowserMenu.Items.Add (MenuTool.NewSeperator ());
		// FavTool adds its own entries after the fixed ones, and any of them with an int Tag go to
		// OpenURLWith.
		FavTool.SetupBrowserMenu (BrowserMenu, ev, false, false);
	}

	public WebView2 Browser { get { return browser; } }
	public FavNode DisplayNode { get { return nowNode; } }
	public bool BrowserFocused { get { return isFocused; } }
	private string URL { get { return IsLocal ? nowNode.url : AddressBox.Text; } }
	/// <summary>
	/// Requires both a "file:" address and a displayed node, so a file URL typed in with no node
	/// does not count as local.
	/// </summary>
	private bool IsLocal { get { return AddressBox.Text.StartsWith ("file:") && nowNode != null; } }

	/// <summary>
	/// async void, so exceptions from the awaited scripts are not returned to a caller. Items with
	/// a null Tag, such as separators, do nothing.
	/// </summary>
	private async void OnCommandClick (object sender, EventArgs e)
	{
		ToolStripItem ti = (ToolStripItem)sender;
		if (ti.Tag != null)
		{
			if (ti.Tag.GetType () == typeof (int))
			{
				// From the page context menu, the target is the focused link. From NavigateMenu,
				// it is the page URL.
				if (isBrowserMenu) { OpenURLWith (((int)(ti.Tag)), await GetActiveElementUriAsync ()); } else { OpenURLWith (((int)(ti.Tag)), URL); }
			}
			else
			{
				switch ((BrowserCommand)ti.Tag)
				{
					case BrowserCommand.Switch: SwitchPanel (InfoPanelClass.DisplayPanel.Editor); break;
					case BrowserCommand.CreateItem: case BrowserCommand.CreateFeed: case BrowserCommand.ExtractLink: CreateNewItem2 ((BrowserCommand)ti.Tag); break;
					case BrowserCommand.GoBack: browser.GoBack (); break;
					case BrowserCommand.GoForward: browser.GoForward (); break;
					// Does not navigate here. It raises UpdateInfo so that the host can show the
					// node again.
					case BrowserCommand.GoHome: UpdateInfo (); break;
					// While busy, the toolbar is reset here instead of waiting for
					// OnNavigationCompleted, which skips ConnectionAborted results.
					case BrowserCommand.Refresh: if (browser_busy) { browser.Stop (); UpdateToolbarButton (false); } else { browser.Reload (); } break;
					case BrowserCommand.Navigate: Navigate (); break;
					case BrowserCommand.CopyText: Clipboard.SetDataObject (await GetSelectedTextAsync ()); break;
					case BrowserCommand.CopyActiveElementUrl: Clipboard.SetDataObject (await GetActiveElementUriAsync ()); break;
					case BrowserCommand.SearchBookmark:
					case BrowserCommand.SearchHistory:
						// One handler serves both searches, and ct tells them apart.
						SearchEventHandler ev = SearchBookmark;
						CommandType ct = ((BrowserCommand)ti.Tag == BrowserCommand.SearchBookmark) ? CommandType.SearchBookmark : CommandType.SearchHistory;
						ev (ct, await GetSelectedTextAsync ());
						break;
					case BrowserCommand.SendToSearchBar: SendToSearchBar (await GetSelectedTextAsync ()); break;
					case BrowserCommand.DispSource: await DispSourceAsync (); break;
					case BrowserCommand.AbortSnapShotBrowser: HtmlTool.AbortSnapShotBrowser (); break;
				}
			}
		}
	}

	private void OnNewWindowRequested (object sender, CoreWebView2NewWindowRequestedEventArgs e)
	{
		// Handled is always set, so no new window ever opens. A popup either replaces the current
		// page or is dropped.
		e.Handled = true;
		if (AppearanceTool.info_browser_allow_popup || e.IsUserInitiated)
		{
			browser.CoreWebView2.Navigate (e.Uri);
		}
	}

	private void OnNavigationStarting (object sender, CoreWebView2NavigationStartingEventArgs e)
	{
		// Checks for a visit before marking busy, and it tests the target URI, not the final one
		// after redirects.
		ConfirmVisit (e.Uri);
		UpdateToolbarButton (true);
	}

	private void OnNavigationCompleted (object sender, CoreWebView2NavigationCompletedEventArgs e)
	{
		// Aborted navigations leave the title, address and busy state unchanged. Failed ones still
		// update all three after Stop.
		if (e.WebErrorStatus != CoreWebView2WebErrorStatus.ConnectionAborted)
		{
			if (!e.IsSuccess)
			{
				browser.Stop ();
			}
			if (DisplayTitle != null)
			{
				DisplayTitle (browser.CoreWebView2.DocumentTitle);
			}
			UpdateAddressBox ();
			UpdateToolbarButton (false);
		}
	}

	private void OnStatusBarTextChanged (object sender, object e)
	{
		// The built-in status bar is turned off, so hovered-link text goes to the bottom label
		// instead.
		l1.Text = browser.CoreWebView2.StatusBarText;
	}

	private void OnWebMessageReceived (object sender, CoreWebView2WebMessageReceivedEventArgs e)
	{
		// Only contextmenu carries extra fields. For "contextmenu,120,45", ary[1] is "120" and
		// ary[2] is "45".
		string msg;
		try { msg = e.TryGetWebMessageAsString (); } catch (ArgumentException) { return; }
		string[] ary = msg.Split (',');
		switch (ary [0])
		{
			// EnableAll lets the host re-check which commands are enabled whenever focus enters or
			// leaves the page.
			case "focus": isFocused = true; EnableAll (); break;
			case "blur": isFocused = false; EnableAll (); break;
			case "mousedown":
				// Clicks inside the page do not reach WinForms controls, so open menus are closed
				// here explicitly.
				HideMenu ();
				if (NavigateMenu.Visible) { NavigateMenu.Close (); }
				if (BrowserMouseDown != null) { BrowserMouseDown (); }
				break;
			case "mouseup": SetAutoFocus (true); break;
			case "mouseenter": DoFocus (); break;
			case "contextmenu":
				int x, y;
				if (ary.Length > 2 && int.TryParse (ary [1], out x) && int.TryParse (ary [2], out y)) { ShowBrowserMenuAsync (x, y); }
				break;
		}
	}

	private void DoFocus ()
	{
		// Focuses the browser only when the host allows auto-focus and the page is not already
		// focused, so it does not re-focus on every mouse entry.
		if (EnableAutoFocus () && !isFocused)
		{
			browser.Focus ();
		}
	}

	/// <summary>
	/// Queries the focused link and the current selection before showing the menu, so that link and
	/// text items are enabled correctly. It sets isBrowserMenu so that int-tagged items act on the
	/// link.
	/// </summary>
	private async void ShowBrowserMenuAsync (int x, int y)
	{
		var activeElenentUri = await GetActiveElementUriAsync ();
		var selectedText = await GetSelectedTextAsync ();
		UpdateBrowserMenu (activeElenentUri.Length > 0, selectedText.Length > 0);
		isBrowserMenu = true;
		BrowserMenu.Show (browser, new Point (x, y));
	}

	private void HideMenu ()
	{
		if (BrowserMenu.Visible)
		{
			BrowserMenu.Hide ();
		}
	}

	private async Task<string> GetActiveElementUriAsync ()
	{
		// ExecuteScriptAsync returns a JSON-encoded result, so a string comes back in quotes, and
		// RemoveQuote strips them. When the focused element is not an anchor, the script yields ''
		// and the result has length 0.
		return TextTool.RemoveQuote (await browser.CoreWebView2.ExecuteScriptAsync ("var elem = document.activeElement;(elem.tagName == 'A') ? elem.href:'';"));
	}

	private async Task<string> GetSelectedTextAsync ()
	{
		return TextTool.RemoveQuote (Regex.Unescape (await browser.CoreWebView2.ExecuteScriptAsync ("document.getSelection().toString();")));
	}

	private async Task DispSourceAsync ()
	{
		DisplayEditorPanel (TextTool.RemoveQuote (Regex.Unescape (await browser.CoreWebView2.ExecuteScriptAsync ("document.documentElement.outerHTML"))));
	}

	private void OnAddressBoxKeyPress (object sender, KeyPressEventArgs e)
	{
		if (e.KeyChar == '\r')
		{
			// Marked handled so that the Enter character is not processed further by the text box.
			e.Handled = true;
			Navigate ();
		}
	}

	private void OnNavigateMenuOpening (object sender, System.ComponentModel.CancelEventArgs e)
	{
		isBrowserMenu = false;
	}

	private void UpdateAddressBox ()
	{
		string s = browser.Source.AbsoluteUri;
		// Comparing while ignoring case leaves the box untouched when the new address differs only
		// in letter case.
		if (!s.Equals (AddressBox.Text, StringComparison.InvariantCultureIgnoreCase))
		{
			AddressBox.Text = s;
		}
	}

	private void CreateNewItem2 (BrowserCommand inCommand)
	{
		// Before WebView2 initialization, the method plays an error sound and does nothing else.
		// Otherwise, the type defaults to link, ExtractLink maps to extract, and CreateFeed maps
		// to feed.
		if (browser.CoreWebView2 != null)
		{
			DropType dt = DropType.link;
			switch (inCommand)
			{
				case BrowserCommand.ExtractLink: dt = DropType.extract; break;
				case BrowserCommand.CreateFeed: dt = DropType.feed; break;
			}
			DropNewItem (this, dt, browser.CoreWebView2.DocumentTitle.Trim (), AddressBox.Text);
		}
		else
		{
			WinAPI.PlayError ();
		}
	}

	private void UpdateToolbarButton (bool busy)
	{
		// Every tagged toolbar item is cast to BrowserCommand, so an int Tag on a toolbar item
		// would throw here.
		browser_busy = busy;
		foreach (ToolStripItem ti in ts.Items)
		{
			if (ti.Tag != null)
			{
				switch ((BrowserCommand)ti.Tag)
				{
					case BrowserCommand.Switch: ti.Enabled = (nowNode != null); break;
					// Turned off for local pages, because the address there is the generated file
					// and not a page worth bookmarking.
					case BrowserCommand.Create: ti.Enabled = !browser_busy && !IsLocal; break;
					case BrowserCommand.GoBack: ti.Enabled = !browser_busy && browser.CanGoBack; break;
					case BrowserCommand.GoForward: ti.Enabled = !browser_busy && browser.CanGoForward; break;
					case BrowserCommand.GoHome: ti.Enabled = !browser_busy; break;
					case BrowserCommand.Refresh:
						// Swaps the Refresh icon and tooltip to Stop while busy, which matches how
						// OnCommandClick handles Refresh.
						ti.Image = ImageList32.GetImage (busy ? IconType.Stop : IconType.Refresh);
						ti.ToolTipText = busy ? "中止" : "更新";
						break;
					case BrowserCommand.Navigate: ti.Enabled = !busy; break;
				}
			}
		}
	}

	private void UpdateBrowserMenu (bool hasUrl, bool hasText)
	{
		foreach (ToolStripItem ti in BrowserMenu.Items)
		{
			if (ti.Tag != null)
			{
				if (ti.Tag.GetType () == typeof (int))
				{
					// Int-tagged open-with entries need a focused link. The non-short-circuit &
					// gives the same result as && for bools.
					ti.Enabled = !browser_busy & hasUrl;
				}
				else
				{
					switch ((BrowserCommand)ti.Tag)
					{
						case BrowserCommand.GoBack: ti.Enabled = !browser_busy && browser.CanGoBack; break;
						case BrowserCommand.GoForward: ti.Enabled = !browser_busy && browser.CanGoForward; break;
						case BrowserCommand.Refresh: ti.Enabled = !browser_busy; break;
						case BrowserCommand.AbortSnapShotBrowser: ti.Enabled = HtmlTool.IsSnapShotBrowserBusy; break;
						case BrowserCommand.SearchBookmark: case BrowserCommand.SearchHistory: case BrowserCommand.SendToSearchBar: case BrowserCommand.CopyText: ti.Enabled = !browser_busy & hasText; break;
						case BrowserCommand.CopyActiveElementUrl: ti.Enabled = !browser_busy & hasUrl; break;
					}
				}
			}
		}
	}

	private void ConfirmVisit (string inURL)
	{
		// Uses exact, case-sensitive string equality, so a redirect or an added trailing slash
		// means Visit is not raised.
		if (nowNode != null && nowNode.url == inURL)
		{
			Visit ();
		}
	}

	private void Navigate ()
	{
		// Uses URL, so on a local page this re-navigates to the bookmark's url instead of the
		// generated file.
		Navigate (URL);
	}

	private void Navigate (string inURL)
	{
		// Marks busy before navigating, because an invalid URI throws without firing
		// NavigationStarting.
		UpdateToolbarButton (true);
		try
		{
			browser.CoreWebView2.Navigate (inURL);
		}
		catch
		{
			// A URI that Navigate rejects is shown as an inline message, with inURL inserted into
			// the markup exactly as given.
			browser.CoreWebView2.NavigateToString ("不正なURLです<br>" + inURL);
		}
	}

	private string LoadHTML ()
	{
		// Returns an empty string when the file is missing or reading fails. Errors are recorded
		// and shown, not thrown.
		string html = "";
		try
		{
			if (File.Exists (PrefTool.path_file_html))
			{
				using (var sr = new StreamReader (PrefTool.path_file_html))
				{
					html = sr.ReadToEnd ();
				}
			}
		}
		catch (Exception e)
		{
			FileTool.RecordAndDispError (e);
		}
		return html;
	}

	private void SaveHTML (string inText)
	{
		try
		{
			// Overwrites the file. A failure is only recorded, so DisplayHTML still navigates to
			// whatever the file held before.
			using (var sw = new StreamWriter (PrefTool.path_file_html))
			{
				sw.Write (inText);
			}
		}
		catch (Exception e)
		{
			FileTool.RecordAndDispError (e);
		}
	}

	public void DisplayHTML (FavNode inNode, string inHTML)
	{
		// Non-null HTML is written to the shared file, and the node and home are switched to that
		// file's URL. Null just reloads homeURL, whichever kind of page it was.
		if (inHTML != null)
		{
			SaveHTML (inHTML);
			nowNode = inNode;
			homeURL = PrefTool.url_file_html;
		}
		Navigate (homeURL);
	}

	public void DisplayURL (FavNode inNode, string inURL)
	{
		// A non-null URL replaces the node and home. Null reloads the last home, so the host can
		// refresh without knowing the URL.
		if (inURL != null)
		{
			nowNode = inNode;
			homeURL = inURL;
		}
		Navigate (homeURL);
	}

	protected override void Dispose (bool disposing)
	{
		// Frees designer-owned components, then lets the base class dispose the child controls.
		if (disposing && (components != null))
		{
			components.Dispose ();
		}
		base.Dispose (disposing);
	}

	private void InitializeComponent ()
	{
		this.ts = new System.Windows.Forms.ToolStrip();
		this.pn = new System.Windows.Forms.Panel();
		this.l1 = new System.Windows.Forms.Label();
		this.browser = new Microsoft.Web.WebView2.WinForms.WebView2();
		this.pn.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.browser)).BeginInit();
		this.SuspendLayout();
		// 
		// ts
		// 
		this.ts.CanOverflow = false;
		this.ts.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		this.ts.Location = new System.Drawing.Point(0, 0);
		this.ts.Name = "ts";
		this.ts.Size = new System.Drawing.Size(500, 25);
		this.ts.Stretch = true;
		this.ts.TabIndex = 0;
		// 
		// pn
		// 
		this.pn.Controls.Add(this.l1);
		this.pn.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.pn.Location = new System.Drawing.Point(0, 177);
		this.pn.Name = "pn";
		this.pn.Size = new System.Drawing.Size(500, 23);
		this.pn.TabIndex = 2;
		// 
		// l1
		// 
		this.l1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
		this.l1.AutoEllipsis = true;
		this.l1.Location = new System.Drawing.Point(10, 3);
		this.l1.Name = "l1";
		this.l1.Size = new System.Drawing.Size(480, 16);
		this.l1.TabIndex = 0;
		this.l1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.l1.UseMnemonic = false;
		// 
		// browser
		// 
		this.browser.AllowExternalDrop = true;
		this.browser.CreationProperties = null;
		this.browser.DefaultBackgroundColor = System.Drawing.Color.White;
		this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
		this.browser.Location = new System.Drawing.Point(0, 25);
		this.browser.Name = "browser";
		this.browser.Size = new System.Drawing.Size(500, 152);
		this.browser.TabIndex = 3;
		this.browser.ZoomFactor = 1D;
		// 
		// InfoBrowserPanelClass
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		// Adding browser first puts it at the front of the z-order, so it is docked last and Fill
		// takes only the space left by ts and pn.
		this.Controls.Add(this.browser);
		this.Controls.Add(this.ts);
		this.Controls.Add(this.pn);
		this.Name = "InfoBrowserPanelClass";
		this.Size = new System.Drawing.Size(500, 200);
		this.pn.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.browser)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
}
}
