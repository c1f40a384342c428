/*
 * Runs the main window of a bookmark manager that checks bookmarks for updates. It arranges a
 * folder tree or tag cloud on the left, an item list with a search bar above an info panel on the
 * right, a toolbar and a status bar. The constructor sets up the static tools and subscribes the
 * panels, the update checker (SoxTool), the launcher and the history to each other's events, so
 * most traffic between panels never passes through this class. After construction, OnWindowLoad
 * restores the saved geometry, OnWindowShown loads the database and bookmarks asynchronously and
 * starts checking, and OnWindowClosing saves everything or cancels the close. Menu and toolbar
 * clicks arrive in OnCommandClick, are dispatched by the type of the item's Tag, and typed
 * commands run in DoCommand. Button and menu enable states are recomputed by OnEnableAll from a
 * flag array indexed by ItemConditions, and they also depend on the shared fields enableEvent,
 * activeTag and the current selection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Web.WebView2.Core;

namespace iCBM3
{
	/// <summary>
	/// MainWindow のクラスの概要の説明です。
	/// </summary>
	public class MainWindow : Form
	{
		#region member variables
	    /// <summary>
	    /// Cleared by OnInlineEdit while a title is being edited in place. While it is false,
	    /// OnCommandClick ignores clicks, EnableButtons leaves the toolbar untouched, and
	    /// EnableMenuItems disables every tagged menu item.
	    /// </summary>
	    private bool enableEvent;					//!< コマンド再開フラグ
	    /// <summary>
	    /// Written by the child panels through SetAutoFocus. OnEnableAutoFocus reports true only
	    /// when this flag is set and this form is also the active form.
	    /// </summary>
	    private bool enableAutoFocus;				//!< オートフォーカス再開フラグ
	    /// <summary>
	    /// The last Normal or Maximized state seen by OnWindowResize. A minimize never overwrites
	    /// it, so RestoreWindow can return a maximized window to Maximized.
	    /// </summary>
	    private FormWindowState preWindowState;	//!< 直前のウィンドウ状態
	    /// <summary>
	    /// True only while RestoreWindow runs Show and resets WindowState. During that time
	    /// OnWindowResize ignores the Minimized state instead of hiding the window again.
	    /// </summary>
	    private bool restoring;					//!< RestoreWindow 実行中フラグ
	    /// <summary>
	    /// Set by RestoreWindow when no update check is running. ResumeNews clears it on its first
	    /// call, so the news ticker restarts only once per restore.
	    /// </summary>
	    private bool resumeNews;					//!< 復帰後にニュースを再開するフラグ
	    /// <summary>
	    /// One handler instance shared by every menu loaded through MenuTool and by the toolbar. It
	    /// routes all clicks into OnCommandClick.
	    /// </summary>
	    private EventHandler commandEvent;	//!< コマンド集積イベントハンドラ
	    /// <summary>
	    /// The tag whose context menu OnShowTagMenu opened last. It is null only until the first
	    /// tag menu opens and keeps its value after the menu closes. CopyTag, AppendTag and
	    /// SearchEngine items are enabled only while it is non-null.
	    /// </summary>
	    private string activeTag;					//!< タグメニュー対象タグ
	    /// <summary>
	    /// The folder navigation history, shared with ItemList and the toolbar. Its CanGoBack,
	    /// CanGoForward and EnableHistoryMenu drive the navigation buttons in EnableControl.
	    /// </summary>
	    private DisplayHistory history;
		private Launcher launcher;
		#endregion

		#region definitions
	    //! アイテムの操作条件
	    enum ItemConditions
	    {
	    	/// <summary>
	    	/// Each member is used as an index into the bool array built by GetEnableFlags. That
	    	/// array has 30 slots, so a member whose value reaches 30 would fall outside it. Move
	    	/// is never assigned there and always reads false.
	    	/// </summary>
	    	OfflineSox,
	    	Selected,
	    	Reset,
	    	Read,
	    	Unread,
	    	ToParent,
	    	View,
	    	Create,
	    	Edit,
	    	Move,
	    	Remove,
	    	EmptyTrash,
	    	Podcast,
	    	HasUrl,
	    	HasFeed,
	    	HasTitle,
	    	HasComment,
	    	NotRoot,
	    	TreeSelected,
	    	ListSelected,
	    	IsItem,
	    }
		#endregion

		#region private variables
	    /// <summary>
	    /// Tray icon, created once in the constructor. It is made visible only while the window is
	    /// minimized and hidden.
	    /// </summary>
	    private System.Windows.Forms.NotifyIcon notifyIcon;
	    /// <summary>
	    /// Popup listing check results. It is created lazily and set back to null by
	    /// DisposeNotifyWindow, so each later open builds a fresh instance.
	    /// </summary>
	    private NotifyWindow notifyWin;
	    /// <summary>
	    /// Always-on-top drop window. OpenClosePocketWindow replaces it with a new instance
	    /// whenever it is null or hidden.
	    /// </summary>
	    private DropPocketWindow pocketWin;
	    private TextConverterWindow convWin;
	    /// <summary>
	    /// Toolbar, created only on the first SetupToolBar call and rebuilt in place after that.
	    /// </summary>
	    private CommandBarClass CommandBar1;
	    /// <summary>
	    /// The ToolStripContainer that hosts the content panel; the toolbar can dock on any of its
	    /// four edge panels.
	    /// </summary>
	    private System.Windows.Forms.ToolStripContainer TSC;
	    /// <summary>
	    /// The edge panel that currently holds the toolbar. OnTSPanelControlAdded updates it when
	    /// the user drags the bar to another edge.
	    /// </summary>
	    private System.Windows.Forms.ToolStripPanel TSPanel;
	    /// <summary>
	    /// Context menu for tags, filled from Menu_TagCloud.XML and shown by OnShowTagMenu.
	    /// </summary>
	    private System.Windows.Forms.ContextMenuStrip tagMenu;
	    /// <summary>
	    /// Launch arguments passed to the constructor. A non-null value is dropped in as a new item
	    /// at the end of OnWindowShown.
	    /// </summary>
	    private CommandArgData argData;
	    #endregion

	    #region constants
	    /// <summary>
	    /// Standard Win32 message that carries a data block from another process. WndProc turns it
	    /// into CommandArgData.
	    /// </summary>
	    private const int WM_COPYDATA = 0x004A;
	    /// <summary>
	    /// First value of the Win32 application-defined message range. Receiving it only brings the
	    /// window to the front.
	    /// </summary>
	    private const int WM_APP1 = 0x8000;
	    #endregion
	    #region Private Members

		/// <summary>
		/// Splits the left tab control from the right-hand side. ChangeLayout collapses its Panel1
		/// to hide the tree.
		/// </summary>
		private System.Windows.Forms.SplitContainer SP1;
		/// <summary>
		/// Splits the search bar and item list above from the info panel below. ChangeLayout
		/// collapses one side or the other.
		/// </summary>
		private System.Windows.Forms.SplitContainer SP2;
		private System.Windows.Forms.ColumnHeader COL1;
		private System.Windows.Forms.ColumnHeader COL2;
		private System.Windows.Forms.ColumnHeader COL3;
		private System.Windows.Forms.ColumnHeader COL4;
		private System.Windows.Forms.ColumnHeader COL5;
		private System.Windows.Forms.TabControl TAB;
		private System.Windows.Forms.TabPage tp1;
		private System.Windows.Forms.TabPage tp2;
		/// <summary>
		/// Designer-created panels. The constructor calls their Setup methods and wires their
		/// events to each other.
		/// </summary>
		private FolderTreeClass FolderTree;
		private ItemListClass ItemList;
		private InfoPanelClass InfoPanel;
		private TagCloudPanelClass TagCloudPanel;
		private CommandStatusClass CommandStatus;
		private SearchBarClass SearchBar;
		private System.Windows.Forms.ImageList IconList;
	    /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;
	    #endregion

	    #region Event Declaration
        
        //! ステータスバーにエラーを表示するイベント
        private event StringEventHandler DispError;
        
        #endregion

	    #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow(CommandArgData inData)
        {
        	// Kept until OnWindowShown, where the data has been loaded and a dropped item has a
        	// tree to land in.
        	this.argData = inData;
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // Commands and auto focus start enabled, and the restore target defaults to Normal
            // until a resize records another state.
            enableEvent = true;
            enableAutoFocus = true;
            preWindowState = FormWindowState.Normal;
            activeTag = null;

            // 設定ファイル類
            FavReader.Setup();
            // The reader and writer are set up before any bookmark is loaded. Title changes
            // reported by FavTool refresh the window caption and the info panel.
            FavWriter.Setup();
            FavTool.UpdateMainTitle += new FavNodeEventHandler(UpdateTitle);
            FavTool.UpdateBoxTitle  += new FavNodeEventHandler(InfoPanel.UpdateTitle);
            FavTool.UpdateBoxInfo   += new FavNodeEventHandler(InfoPanel.UpdateInfo);
            
            // データベース
            Database.Setup();
            // Database changes re-evaluate the enable states through the parameterless
            // OnEnableAll, which reads the checker's busy flag itself.
            Database.EnableAll += new NoArgsEventHandler(OnEnableAll);
            Database.DispError += new StringEventHandler(CommandStatus.DispError);
            Database.DispRecentCheckItemsCount += new IntegerEventHandler(CommandStatus.DispRecentCheckItemsCount);

            // SOX
            SoxTool.Setup(this);
            // The update checker reports into the list, the info panel, the status bar, the tray
            // tooltip and the notify popup through these events. It also stops and restarts the
            // news ticker.
            SoxTool.DispItem        += new FavNodeEventHandler(ItemList.DispItem);
            SoxTool.UpdateInfo      += new FavNodeEventHandler(InfoPanel.UpdateInfo);
            SoxTool.DispMessage     += new StringEventHandler(CommandStatus.DispMessage);
            SoxTool.DispError       += new StringEventHandler(CommandStatus.DispError);
            SoxTool.DispResult      += new StringEventHandler(CommandStatus.DispResult);
            SoxTool.SetNotifyToolTip += new StringEventHandler(OnSetNotifyTooltip);
            SoxTool.OpenNotifyWindow += new NoArgsEventHandler(OpenNotifyWindow);
            SoxTool.CloseNotifyWindow += new NoArgsEventHandler(DisposeNotifyWindow);
            SoxTool.RestartNews  += new NoArgsEventHandler(CommandStatus.DelayStart);
            SoxTool.StopNews      += new NoArgsEventHandler(CommandStatus.Stop);
            SoxTool.ClearCurrentNewsParameter      += new NoArgsEventHandler(CommandStatus.ClearCurrentParameter);
            // Passes the checker's busy state straight into OnEnableAll, so Start and Stop buttons
            // flip as soon as checking starts or ends.
            SoxTool.EnableControls   += new BooleanEventHandler(OnEnableAll);
            SoxTool.DispRecentCheckItemsCount  += new IntegerEventHandler(CommandStatus.DispRecentCheckItemsCount);
            // After a check, ItemList refreshes the rows of the checked items.
            SoxTool.RefreshFolder  += new NoArgsEventHandler(ItemList.RefreshOnCheckedItem);

            // ランチャー
            launcher = new Launcher();
            // Launcher errors and messages go to the status bar. IsMatchNews lets the launcher ask
            // the status bar whether an item matches the news it shows.
            launcher.DispBreak += new StringEventHandler(CommandStatus.DispBreak);
            launcher.DispError += new StringEventHandler(CommandStatus.DispError);
            launcher.IsMatchNews += new IsMatchNewsEventHandler(CommandStatus.IsMatch);

            // ディスプレイ履歴
            history = new DisplayHistory();
            // Going back or forward in the history selects a tree node or path and then moves
            // focus back to the form 300 ms later.
            history.SelectTree += new FavNode2BEventHandler(FolderTree.SelectTree);
            history.SelectPath += new SelectPathBEventHandler(FolderTree.SelectPath);
            history.DelayFocus += new NoArgsEventHandler(DelayFocus);

            // コンテキストメニュー
            commandEvent = new EventHandler(OnCommandClick);
            // Filled by ReloadConfigFile("Menu_TagCloud.XML") below.
            tagMenu = new ContextMenuStrip();

            // UIパーツの初期化
            AppearanceTool.Setup();
            // Must run before SetupToolBar, which reads ImageList32.IconList for the toolbar
            // images.
            ImageList32.Setup(this.IconList);
            // フォルダツリー
            FolderTree.Setup(this);
            // Loads the tree's context menu through the same path that is used again when the menu
            // file is edited later.
            ReloadConfigFile("Menu_FolderTree.XML");
            FolderTree.DragEnter        += new DragEventHandler(OnDragEnter);
            FolderTree.DragDrop         += new DragEventHandler(OnDragDrop);
            FolderTree.InlineEdit       += new InlineEditEventHandler(OnInlineEdit);
            FolderTree.EnableAutoFocus  += new RetBooleanEventHandler(OnEnableAutoFocus);
            FolderTree.SetAutoFocus     += new BooleanEventHandler(SetAutoFocus);
            FolderTree.ChangeTab        += new IntegerEventHandler(OnChangeTab);
            FolderTree.ClearSelectTagCloud += new NoArgsEventHandler(TagCloudPanel.ClearSelect);
            FolderTree.BeforeDragDrop   += new BeforeDragDropEventHandler(ItemList.BeforeDragDrop);
            FolderTree.EnableDrop       += new EnableDropEventHandler(ItemList.EnableDrop);
            FolderTree.MoveItems        += new MoveItemsEventHandler(ItemList.MoveItems);
            FolderTree.DispFolder       += new DispFolderEventHandler(ItemList.DispFolder);
            FolderTree.FocusTag         += new StringEventHandler(TagCloudPanel.FocusTag2);
            // Lets the tree ask whether the window is visible rather than minimized.
            FolderTree.IsNormalWindowState += new RetBooleanEventHandler(() => (WindowState != FormWindowState.Minimized));
            FolderTree.DispError        += new StringEventHandler(CommandStatus.DispError);
            // Commands raised inside the tree go through the same dispatcher as menu clicks, but
            // without the editor save done in OnCommandClick.
            FolderTree.DoCommand        += new CommandTypeEventHandler(DoCommand);
            // タグクラウド
            TagCloudPanel.Setup();
            // The tag menu loads into the form-owned tagMenu, not into a menu of the panel.
            ReloadConfigFile("Menu_TagCloud.XML");
            TagCloudPanel.EnableAll     += new NoArgsEventHandler(OnEnableAll);
            TagCloudPanel.EnableAutoFocus += new RetBooleanEventHandler(OnEnableAutoFocus);
            TagCloudPanel.SetAutoFocus  += new BooleanEventHandler(SetAutoFocus);
            TagCloudPanel.Search        += new SearchEventHandler(SearchBar.Search);// タグクラウドから検索バーへ
            TagCloudPanel.ShowTagMenu   += new ShowTagMenuEventHandler(OnShowTagMenu);
            TagCloudPanel.HideTagMenu   += new NoArgsEventHandler(OnHideTagMenu);
            // アイテム一覧
            ItemList.Setup(this, history);
            // ItemList.Setup receives the shared history before its menu is loaded and its events
            // are subscribed.
            ReloadConfigFile("Menu_ItemList.XML");
            ItemList.DragEnter          += new DragEventHandler(OnDragEnter);
            ItemList.DragDrop           += new DragEventHandler(OnDragDrop);
            ItemList.DispTitle          += new FavNodeEventHandler(OnDispTitle);
            ItemList.DispListCount2     += new StringEventHandler(CommandStatus.DispListCount);
            ItemList.SaveInfo           += new NoArgsEventHandler(InfoPanel.SaveInfo);
            ItemList.ChangTitle         += new FavNodeEventHandler(InfoPanel.ChangeTitle);
            ItemList.ChangeInfo         += new FavNodeEventHandler(InfoPanel.ChangeInfo);
            ItemList.InlineEdit         += new InlineEditEventHandler(OnInlineEdit);
            ItemList.EnableAll          += new NoArgsEventHandler(OnEnableAll);
            ItemList.EnableAutoFocus    += new RetBooleanEventHandler(OnEnableAutoFocus);
            ItemList.SetAutoFocus       += new BooleanEventHandler(SetAutoFocus);
            // The list drives the tree: it updates nodes, selects folders or paths, and can block
            // tree selection while it works.
            ItemList.UpdateTree         += new FavNodeEventHandler(FolderTree.UpdateTree);
            ItemList.SelectTree         += new FavNode2EventHandler(FolderTree.SelectTree);
            ItemList.SelectPath         += new SelectPathEventHandler(FolderTree.SelectPath);
            ItemList.SelectPathB        += new SelectPathBEventHandler(FolderTree.SelectPath);
            ItemList.SetEnableSelect    += new BooleanEventHandler(FolderTree.SetEnableSelect);
            ItemList.DispError          += new StringEventHandler(CommandStatus.DispError);
            ItemList.DispBreak          += new StringEventHandler(CommandStatus.DispBreak);
            ItemList.Search             += new SearchEventHandler(SearchBar.Search);// 直接検索
            // アイテム一覧から起動パーツへ
            ItemList.OpenURLWith2       += new OpenURLWith2EventHandler(launcher.OpenBrowser);
            ItemList.OpenURLWith3       += new OpenURLWith3EventHandler(launcher.OpenBrowser);
            ItemList.OpenURLWith4       += new OpenURLWith4EventHandler(launcher.OpenBrowser);
            ItemList.OpenAppFile        += new FavNodeEventHandler(launcher.OpenAppFile);
            // The list can minimize the window, which then hides into the tray through
            // OnWindowResize.
            ItemList.MinimizeWindow     += new NoArgsEventHandler(()=>{this.WindowState = FormWindowState.Minimized;});
            ItemList.DoPostAction       += new DoPostActionEventHandler(DoPostAction);
            // 情報枠
            InfoPanel.Setup();
            // 情報枠のイベントをFormに渡す
            InfoPanel.EnableAutoFocus   += new RetBooleanEventHandler(OnEnableAutoFocus);
            // Info panel changes feed back into enable states, new drops, tag selection and menu
            // reloads. ReloadConfigFile is how an edited settings file takes effect.
            InfoPanel.EnableAll         += new NoArgsEventHandler(OnEnableAll);
            InfoPanel.SetAutoFocus      += new BooleanEventHandler(SetAutoFocus);
            InfoPanel.DropNewItem       += new DropNewItemEventHandler(ItemList.DropNewItem);
            InfoPanel.OpenURLWith       += new OpenURLWith2EventHandler(launcher.OpenBrowser);
            InfoPanel.SelectTag         += new StringEventHandler(TagCloudPanel.SelectTag);
            InfoPanel.ShowTagMenu       += new ShowTagMenuEventHandler(OnShowTagMenu);
            InfoPanel.ReloadConfigFile  += new StringEventHandler(ReloadConfigFile);
            InfoPanel.DispError         += new StringEventHandler(CommandStatus.DispError);
            InfoPanel.DispClear         += new NoArgsEventHandler(CommandStatus.DispClear);
            InfoPanel.SearchBookmark    += new SearchEventHandler(SearchBar.Search);// 検索バーへ
            InfoPanel.SendToSearchBar   += new StringEventHandler(SearchBar.SetKeyword);
            InfoPanel.BrowserMouseDown  += new NoArgsEventHandler(OnBrowserMouseDown);
            InfoPanel.DoPostAction      += new DoPostActionEventHandler(DoPostAction);
            // チェック時間ボタン
            InfoPanel.Cloud.AdjustCheckTime  += new NoArgsEventHandler(AdjustCheckTime);
            // 右下お知らせアイコン
            CreateNotifyIcon();
            // ツールバー
            SetupToolBar();
            // 検索バー
            SearchBar.DispError        += new StringEventHandler(CommandStatus.DispError);
            // The search bar works on the same selection rules as the commands: list selection,
            // else the current folder, else null.
            SearchBar.CurrentItems     += new RetFavNodesEventHandler(()=>SelectedNodes);// リストのアイテム
            SearchBar.SetAutoFocus     += new BooleanEventHandler(SetAutoFocus);
            SearchBar.EnableAutoFocus  += new RetBooleanEventHandler(OnEnableAutoFocus);
            SearchBar.FindEditor       += new StringEventHandler(InfoPanel.Find);// 編集ボックス内検索
            SearchBar.SelectTree       += new FavNode2EventHandler(FolderTree.SelectTree);// フォルダを開く
            SearchBar.OpenURLWith      += new OpenURLWith2EventHandler(launcher.OpenBrowser);// Webページを開く
            SearchBar.DisplayBrowserPanel  += new DispBrowserPanelEventHandler(InfoPanel.DisplayBrowserPanel);
            // Runs after all handlers are subscribed, so events raised during setup already reach
            // their targets.
            SearchBar.Setup();
			SearchTool.DispError         += new StringEventHandler(CommandStatus.DispError);
			SearchTool.SearchTagByList   += new FavNodeEventHandler(TagCloudPanel.SearchTagByList);// 直接検索
			// ステータスバー
			CommandStatus.Setup(new EventHandler(OnRecentCheckMenuPopup));
			CommandStatus.NotifyClick    += new NotifyEventHandler(OnNotifyClick);
			// Lets the status bar see whether an update check is in progress.
			CommandStatus.IsSoxBusy      += new RetBooleanEventHandler (() => SoxTool.IsBusy);

			// トップレベル
			SetupAppearance();
			// 注釈
			Sgry.Azuki.Marking.Register(new Sgry.Azuki.MarkingInfo(30, "検索強調"));
			// The form's own DispError event also writes to the status bar, for example when
			// closing is refused.
			DispError      += new StringEventHandler(CommandStatus.DispError);
			// Explicitly enables auto focus once every panel is wired.
			SetAutoFocus(true);
        }
        
        #endregion

	    #region Property Members

	    //! その時々の選択アイテムリスト
	    private FavNode[] SelectedNodes
	    {
	    	// Returns the list selection when it has any rows. Otherwise it returns the folder
	    	// shown in the list as a one-element array, unless that folder is the root or of type
	    	// Unknown. Otherwise it returns null. It never returns an empty array, so callers only
	    	// need a null check.
	    	get {
	    		FavNode[] ary = ItemList.SelectedNodes;
	    		if (ary != null && ary.Length > 0)
	    			return ary;
	    		else if (ItemList.NowNode != null && ItemList.NowNode.type != FavType.Root && ItemList.NowNode.type != FavType.Unknown)
	    			return new FavNode[]{ItemList.NowNode};
	    		return null;
	    	}
	    }

	    #endregion

	    #region setup

	    //! 設定ファイルの定義が再読込された
	    private void ReloadConfigFile(string inName)
	    {
	    	// Applies a changed settings file by name. Names not listed are ignored, and each menu
	    	// case reloads only its own menu.
	    	switch (inName) {
	    		// Appearance changes are applied selectively: the old values are saved, the file
	    		// is reloaded, and only the parts that differ are redone.
	    		case "Appearance.XML":
	    			// 古い値を記憶
	    			bool show = AppearanceTool.toolbar_btns_show;
	    			bool caption = AppearanceTool.toolbar_caption_show;
	    			string layout = AppearanceTool.toolbar_btns_layout;
	    			CoreWebView2PreferredColorScheme scheme = AppearanceTool.info_browser_colorscheme;
	    			// 再読込
	    			AppearanceTool.Load();
	    			// 新しい値と比較して変化したものは変更する
	    			if (show != AppearanceTool.toolbar_btns_show)
	    				TSPanel.Visible = AppearanceTool.toolbar_btns_show;
	    			// Rebuilds the toolbar only when the caption or button layout changed;
	    			// visibility alone is toggled directly above.
	    			if (caption != AppearanceTool.toolbar_caption_show
	    				|| layout != AppearanceTool.toolbar_btns_layout)
	    				SetupToolBar();
	    			// Pushes a new color scheme to the tag cloud's WebView2 profile only when it
	    			// differs from the previous one.
	    			if (scheme != AppearanceTool.info_browser_colorscheme)
	    				TagCloudPanel.TagCloud.CoreWebView2.Profile.PreferredColorScheme = AppearanceTool.info_browser_colorscheme;
	    			// 外観を調整
	    			SetupAppearance();
	    			// Redraws the tag cloud so the reloaded colors and skin take effect.
	    			TagCloudPanel.UpdateTagCloud();
	    			break;
	    		// Each menu file is loaded into the context menu it belongs to, with commandEvent
	    		// as its click handler.
	    		case "Menu_FolderTree.XML":
	    			MenuTool.Load(inName, FolderTree.ContextMenuStrip, commandEvent);
	    			break;
	    		case "Menu_TagCloud.XML":
	    			MenuTool.Load(inName, tagMenu, commandEvent);
	    			break;
	    		case "Menu_ItemList.XML":
	    			MenuTool.Load(inName, ItemList.ContextMenuStrip, commandEvent);
	    			break;
	    		// The search menu is rebuilt by the search bar itself.
	    		case "Menu_Search.XML":
	    			SearchBar.SetupSearchMethodMenu();
	    			break;
	    	}

	    }

	    //! UIに外観の設定を反映させる
	    private void SetupAppearance()
	    {
	    	// ツールバーのVスタイル
	    	ToolStripManager.VisualStylesEnabled = AppearanceTool.toolbar_vstyle;
	    	// キャンバスを作成
	    	AppearanceTool.LoadSkinImage();
	    	// 外観を調整
	    	AppearanceTool.SetupAppearance();
	    	// Runs after AppearanceTool has loaded the skin image, because each panel reads the
	    	// shared skin values. The pocket window is adjusted only while it exists.
	    	CommandBar1.SetupAppearance();
	    	SearchBar.SetupAppearance();
	    	if (pocketWin != null)	pocketWin.SetupAppearance();
    		FolderTree.SetupAppearance();
    		TagCloudPanel.SetupAppearance();
    		ItemList.SetupAppearance();
    		InfoPanel.SetupAppearance();
    		CommandStatus.SetupAppearance();
    		// トップレベル
    		SP1.Panel1.BackColor = AppearanceTool.skin_bg;
	    	// The left panel shows the skin image tiled over the skin background color.
	    	SP1.Panel1.BackgroundImageLayout = ImageLayout.Tile;
    		SP1.Panel1.BackgroundImage = AppearanceTool.skin_image;
	    }

	    //! ツールバーを設定
	    private void SetupToolBar()
	    {
	    	// The first call creates the toolbar, subscribes its drag and open events and docks
	    	// it. Later calls skip that and only rebuild its buttons.
	    	if (CommandBar1 == null) {
	    		// ツールバー
		        CommandBar1 = new CommandBarClass();
		        CommandBar1.DragEnter    += new DragEventHandler(OnDragEnter);
		        CommandBar1.DragDrop     += new DragEventHandler(OnDragDrop);
		        CommandBar1.OpenURLWith  += new OpenURLWithEventHandler(OpenURLWith);
		        CommandBar1.ImageList = ImageList32.IconList;
				// Scales toolbar images to the icon list's size, so icons are not resized to the
				// default.
				CommandBar1.ImageScalingSize = ImageList32.IconList.ImageSize;

		        // ツールパネルの位置調整
				TSC.TopToolStripPanel.Tag = 0;
				TSC.RightToolStripPanel.Tag = 1;
				TSC.BottomToolStripPanel.Tag = 2;
				TSC.LeftToolStripPanel.Tag = 3;
				// Picks the saved edge: 0 top, 1 right, 2 bottom, 3 left.
				switch (PrefTool.toolbar_dock) {
					case 0:
						TSPanel = TSC.TopToolStripPanel;
						break;
					case 1:
						TSPanel = TSC.RightToolStripPanel;
						break;
					case 2:
						TSPanel = TSC.BottomToolStripPanel;
						break;
					case 3:
						TSPanel = TSC.LeftToolStripPanel;
						break;
				}
				// Adding the bar raises ControlAdded on the panel, so OnTSPanelControlAdded stores
				// the same dock value again.
				TSPanel.Controls.Add(CommandBar1);
				TSPanel.Visible = AppearanceTool.toolbar_btns_show;
	    	}
	    	// ツールバー初期化
	    	CommandBar1.SetupToolBar(commandEvent, history);
	    }

	    #endregion

	    #region persistent data

	    /// <summary>
	    /// 外部から送信されたメッセージを処理する
	    /// </summary>
		protected override void WndProc(ref Message m)
		{
			// Handles the two messages other processes use to hand data to this window or to bring
			// it forward. Every message still reaches base.WndProc afterwards.
			switch (m.Msg) {
				case WM_COPYDATA:
					// A null result means the data block could not be read, and the message is
					// then ignored.
					CommandArgData arg = WinAPI.ReceiveCommandArg(m.LParam);
					if (arg != null) {
						// Only launch requests leave the window as it is; every other drop type
						// restores it first.
						if (arg.type != DropType.launch)
							RestoreWindow();
						// Queued asynchronously, so this message returns before the item is added.
						AsyncDropNewItem(this, arg.type, arg.title, arg.url);
					}
					break;
				// Another process asks only for the window to come forward; no data is sent.
				case WM_APP1:		// 外部から復帰を要求された時
					RestoreWindow();
					break;
			}
			base.WndProc (ref m);
		}

	    //! ウィンドウを開く
	    private void OnWindowLoad(object sender, System.EventArgs e)
	    {
	    	// 外部からの起動のためにウィンドウにプロパティを記録する
	    	WinAPI.SetProp(this.Handle, PrefTool.path_dir_user, (int)this.Handle);
	        // ウィンドウの位置と大きさの微調整
	        if (PrefTool.win_pos.X < 0) {
	        	// A negative saved coordinate means no position was stored. X then defaults to 10%
	        	// of the primary screen width and Y to 5% of its height, so a 1920x1080 screen
	        	// places the window at 192, 54.
	        	PrefTool.win_pos.X = (int)(Screen.PrimaryScreen.Bounds.Width * 0.1);
	        }
	        if (PrefTool.win_pos.Y < 0) {
	        	PrefTool.win_pos.Y = (int)(Screen.PrimaryScreen.Bounds.Height * 0.05);
	        }
	        this.Location = PrefTool.win_pos;
	        if (PrefTool.win_size.Width < 0) {
	        	// Negative saved sizes default to 70% of the screen width and 85% of its height,
	        	// so a 1920x1080 screen gives 1344x918.
	        	PrefTool.win_size.Width = (int)(Screen.PrimaryScreen.Bounds.Width * 0.7);
	        }
	        if (PrefTool.win_size.Height < 0) {
	        	PrefTool.win_size.Height = (int)(Screen.PrimaryScreen.Bounds.Height * 0.85);
	        }
	        this.Size = PrefTool.win_size;

	        // アイテム欄の状態を戻す
	        for (int i = 0; i < ItemList.Columns.Count; i++) {
	        	// Widths and display order come from parallel preference arrays, indexed by
	        	// column, for all five columns.
	        	ItemList.Columns[i].Width		= PrefTool.list_col_width[i];
	        	ItemList.Columns[i].DisplayIndex = PrefTool.list_col_order[i];
	        }

	        // スプリッタの状態を戻す
	        SP1.SplitterDistance = PrefTool.pane_split1;
	        SP2.SplitterDistance = PrefTool.pane_split2;

	        // アイテム表示状態
	        ChangeLayout(PrefTool.pane_layout, false);
	        // ステータスバー
	        CommandStatus.DispRecentCheckItemsCount(0);
	        // File write errors are routed to the status bar from here on.
	        FileTool.DispError += new StringEventHandler(CommandStatus.DispError);// ファイル記録エラー
	    }

		//! ウィンドウをすべて描画後
		private async void OnWindowShown(object sender, EventArgs e)
		{
			// タグクラウド初期化を自動的に始める
			await TagCloudPanel.CreateTagCloud();

			// データベースの読み込み
			await Database.Load();
			// Shown as soon as the database load completes.
			CommandStatus.DispMessage("データベース読み込み完了");

            // フォルダ木構造を作成
	        (int, int, int) stat = await FavReader.LoadFav(null);
	        // The tree is drawn only after the bookmark structure has been built.
	        FolderTree.DispRoot();

	        // ステータスバー
	        DispBookmarkStat(CommandType.Start, stat.Item1, stat.Item2, stat.Item3, 0, 0, 0);

	        // 更新チェック開始
	        await Task.Delay(500);
	        CommandStatus.DelayStart();
	        SoxTool.RestartTimer();
	        
	        // 最前面ドロップエリア窓
	        if (PrefTool.pwin_show)
	        	OpenClosePocketWindow();

	        // Launch arguments are handled last, once the tree exists.
	        if (argData != null)
	        	AsyncDropNewItem(this, argData.type, argData.title, argData.url);
		}

	    //! ウィンドウが閉じる
	    private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
	    {
	    	// Closing is refused while an update check runs, and the user sees why in the status
	    	// bar.
	    	if (SoxTool.IsBusy) {
                e.Cancel = true;
                DispError("更新チェック中なので終了できません");
                return;
            }
	    	// A busy snapshot browser either blocks closing, when the defined flag
	    	// snapshot_reject_shutdown is set, or is aborted so closing can go on.
	    	if (HtmlTool.IsSnapShotBrowserBusy) {
	    		if (PrefTool.GetDefinedBoolean("snapshot_reject_shutdown")) {
	                e.Cancel = true;
	                DispError($"スナップショット作成中なので終了できません（残り:{HtmlTool.SnapShotBrowserQueueCount}）");
	                return;
	    		} else
	    			HtmlTool.AbortSnapShotBrowser();
	    	}

            // 編集途中のエディタの内容を保存
            InfoPanel.SaveInfo();

            // データをお気に入りに反映して終了
            var stat = FavWriter.SaveFav(null).Result;
	        var busy = stat.Item3;
	        // Any busy browser cancels the close and shows the window, so the bookmarks are not
	        // lost.
	        if (busy > 0) {
                DispError($"{busy}個のブラウザが稼働中なのでブックマークを保存できずiCBM3を終了できません");
                e.Cancel = true;
                Show();
                return;
    		}
	        
	        // 終了
	        SoxTool.StopTimer();
            CommandStatus.Stop();
            SoxTool.DisposeHttpClient();
            HtmlTool.DisposeSnapShotBrowser();
            if (convWin != null)
            	convWin.Dispose();
            DisposeNotifyWindow();
            DisposeNotifyIcon();
            // Records whether the drop window is open before closing it, so OnWindowShown can
            // reopen it next time.
            PrefTool.pwin_show = pocketWin != null && pocketWin.Visible;
            if (pocketWin != null) {
            	pocketWin.Close();
            	pocketWin.Dispose();
            }
            // The database and the window preferences are written last, after all helper windows
            // are gone.
            Database.Save();
            SavePreference();
            // Deletes the two temporary HTML files, removes expired thumbnails and releases the
            // window property set in OnWindowLoad.
            File.Delete(PrefTool.path_file_html);
            File.Delete(PrefTool.path_file2_html);
            HtmlTool.RemoveExpiredThumbnails();
            WinAPI.RemoveProp(this.Handle,  PrefTool.path_dir_user);
	    }

	    //! ウィンドウ設定を記録
	    public void SavePreference()
	    {
	    	// フォルダツリー
	    	StoreLastState();
	        // スプリッタの状態
	        PrefTool.pane_split1 = SP1.SplitterDistance;
	        // Reads the same preference fields that OnWindowLoad restores from.
	        PrefTool.pane_split2 = SP2.SplitterDistance;
	        // アイテム欄の状態
	        for (int i = 0; i < ItemList.Columns.Count; i++) {
	        	// Column widths and display order go back into the same parallel arrays that
	        	// OnWindowLoad reads.
	        	PrefTool.list_col_width[i] = ItemList.Columns[i].Width;
	        	PrefTool.list_col_order[i] = ItemList.Columns[i].DisplayIndex;
	        }
	        // 保存
	      	PrefTool.Save();
	    }

	    // フォルダ展開状況・選択項目を保存
	    private void StoreLastState()
	    {
	    	// フォルダリスト
	        PrefTool.selected_lists = (PrefTool.selected_lists_start) ? ItemList.StoreLastState() : "";
	        // フォルダツリー
	    	PrefTool.selected_expands = (PrefTool.selected_expands_start) ? FolderTree.StoreLastState() : "";
	    }

	    //! ツールバーの配置が変更された時
	    private void OnTSPanelControlAdded(object sender, ControlEventArgs e)
	    {
	    	// The sender is the edge panel that just received the toolbar. TSPanel follows it, so
	    	// later visibility changes act on the right panel. A panel without a Tag leaves the
	    	// saved dock value unchanged.
	    	TSPanel = (ToolStripPanel)sender;
	    	if (TSPanel.Tag != null)
	    		PrefTool.toolbar_dock = (int)TSPanel.Tag;
	    }

	    //! ウィンドウの大きさ・位置が変更された
	    private void OnWindowResize(object sender, System.EventArgs e)
	    {
	        // Minimizing hides the window into the tray. A Normal state records the size, and
	        // Normal or Maximized become the restore target and may resume the news.
	        switch (this.WindowState)
	        {
	            // Under Mono, Show() in RestoreWindow raises Resize while still Minimized; that one
	            // must not hide the window again, so it falls to default.
	            case FormWindowState.Minimized when !restoring:
	                // 小さくされた
	            	CommandStatus.Stop();
	                ShowNotifyIcon();
	                this.Hide();
	                return;
	            case FormWindowState.Normal:
	                // リストアされた
	                PrefTool.win_size = this.Size;
	                break;
	            case FormWindowState.Maximized:
	                // 大きくされた
	                break;
	            // Covers a Minimized state seen while restoring.
	            default:
	                return;
	        }
	        preWindowState = WindowState;
	        ResumeNews();
	    }

	    //! ウィンドウがアクティブになった
	    protected override void OnActivated(EventArgs e)
	    {
	    	// Calls the base first so Activated subscribers still run.
	    	base.OnActivated(e);
	    	// Under Mono no Resize reports the restored state; it reads Normal once activated.
	    	if (WindowState != FormWindowState.Minimized)
	    		ResumeNews();
	    }

	    //! 復帰後に一度だけニュースを再開する
	    private void ResumeNews()
	    {
	    	// The flag is cleared before the restart, so a later Resize or activation does not
	    	// start the ticker again.
	    	if (resumeNews) {
	    		resumeNews = false;
	    		CommandStatus.QuickStart();
	    	}
	    }

	    //! ウィンドウの位置が変更された
	    private void OnWindowMove(object sender, System.EventArgs e)
	    {
	    	// Only a Normal window's position is saved, so the stored value is always the position
	    	// it restores to.
	    	if (WindowState == FormWindowState.Normal)
	    		PrefTool.win_pos = this.Location;
	    }

	    //! ウィンドウを前面に表示
	    private void RestoreWindow()
	    {
            // Only a minimized, hidden window is shown again; a window that is already visible is
            // only activated.
            if (WindowState == FormWindowState.Minimized) {
                HideNotifyIcon();
                restoring = true;
                // News resumes only when no update check is running, once the window no longer
                // reads Minimized (ResumeNews).
                resumeNews = !SoxTool.IsBusy;
                Show();
                // Returns to Normal or Maximized, whichever preWindowState recorded before the
                // minimize.
                WindowState = preWindowState;
                restoring = false;
            }
	    	// Runs in both cases to bring the window to the foreground.
	    	WinAPI.ForceActivateWindow(this);
	    }

	    // フォルダの全パスをタイトルに表示
	    private void OnDispTitle(FavNode inNode)
	    {
	    	// Remembers the folder path as the last selection, which CreateAlias later uses as the
	    	// alias target.
	    	PrefTool.selected_last = FavTool.CreateFolderPath(inNode);
	    	// The caption shows the folder's full tree path, then the application title.
	    	Text = $"{inNode.FullPath} / {Constants.MAINWINDOW_TITLE} Ver.0.245b ";
	    }

	    //! タイトル，情報欄の更新
	    private void UpdateTitle(FavNode inNode)
	    {
	    	// 表示中のフォルダに関係するノードが変化した
	    	FavNode curNode = ItemList.NowNode;
	    	// Refreshes the caption only when the changed node is a child of the folder shown in
	    	// the list; any other change leaves it alone.
	    	if (curNode != null && inNode.IsChildOf(curNode)) {
	    		OnDispTitle(curNode);
	    	}
	    }
	    #endregion

	    #region event

	    // ブラウザパネルがクリックされた
	    private void OnBrowserMouseDown()
	    {
	    	// ポップアップを閉じる
	    	if (CommandStatus.RCNTITEM_MENU.DropDown.Visible)
	    		CommandStatus.RCNTITEM_MENU.DropDown.Close();
	    	// Then the news menu, the tag menu, both context menus and the two search bar menus.
	    	CommandStatus.CloseNewsMenu();
	    	if (tagMenu.Visible)
	    		tagMenu.Close();
	    	if (ItemList.ContextMenuStrip.Visible)
	    		ItemList.ContextMenuStrip.Close();
	    	if (FolderTree.ContextMenuStrip.Visible)
	    		FolderTree.ContextMenuStrip.Close();
	    	if (SearchBar.MethodButton.DropDown.Visible)
	    		SearchBar.MethodButton.DropDown.Close();
	    	if (SearchBar.Keyword.ContextMenuStripEx.Visible)
	    		SearchBar.Keyword.ContextMenuStripEx.Close();
	    }

	    //! オートフォーカスの有効／無効を記録
	    private void SetAutoFocus(bool b)
	    {
	    	// Panels turn this off during work that must not move the focus and turn it back on
	    	// afterwards.
	    	this.enableAutoFocus = b;
	    }
	    //! オートフォーカスが有効か返す — 普段は常時有効だが、このフォームがアクティブ化していない時は無効にする
	    private bool OnEnableAutoFocus()
	    {
	    	// For example, with the flag set but another form active, the result is false, so
	    	// panels do not pull focus while the user works elsewhere.
	    	return enableAutoFocus && this == Form.ActiveForm;
	    }

	    //! 切替後Focusを戻す
	    private void DelayFocus()
	    {
	    	// A one-shot timer: the due time is 300 ms and a period of -1 turns off repeating. The
	    	// callback runs on a pool thread, so Invoke moves the Focus call onto the UI thread.
	    	new System.Threading.Timer(s => {this.Invoke(new MethodInvoker(()=>{this.Focus();}));}, null, 300, -1);
	    }

	    //! インライン編集の開始／終了
	    private void OnInlineEdit(Control inCont, bool enable)
	    {
	        // Starting an edit blocks commands and auto focus; ending it unblocks them. The enable
	        // states are then recomputed to match.
	        enableEvent = enable;
	        SetAutoFocus(enable);
	        OnEnableAll();
	    }

	    //! アイテムに応じてボタン等を有効／無効する
	    private void OnEnableAll()
	    {
	    	// Reads the checker's busy state and passes it to the overload below.
	    	OnEnableAll(SoxTool.IsBusy);
	    }

	    //! アイテムに応じてボタン等を有効／無効する
	    private void OnEnableAll(bool busy)
	    {
	    	// Builds the flags once and applies them to the toolbar and to the tree and list
	    	// context menus. The tag menu is updated only when it opens.
	    	bool[] b = GetEnableFlags(busy);
	        EnableButtons(b);
	        EnableMenuItems(FolderTree.ContextMenuStrip.Items, b);
	        EnableMenuItems(ItemList.ContextMenuStrip.Items, b);
	    }

	    //! アイテムによる操作可否フラグを作る
	    private bool[] GetEnableFlags(bool busy)
	    {
			// Starts every flag false, because the array has 30 slots and fewer conditions;
			// OfflineSox starts as the inverse of busy.
			bool[] b = new bool[30];
	        b[(int)ItemConditions.OfflineSox]  = !busy;
	        b[(int)ItemConditions.HasUrl]      = false;
	        b[(int)ItemConditions.HasFeed]     = false;
	        b[(int)ItemConditions.HasTitle]    = false;
	        b[(int)ItemConditions.HasComment]  = false;
	        b[(int)ItemConditions.Reset]       = false;
	        b[(int)ItemConditions.Read]        = false;
	        b[(int)ItemConditions.Unread]      = false;
	        b[(int)ItemConditions.IsItem]      = false;
	        // フォルダとアイテム共通
	        FavNode[] nodes = SelectedNodes;
	        // With a selection, View, Edit and Remove start true and are narrowed by each node;
	        // the Has and Read-related flags start false and are widened.
	        if (nodes != null) {
	            b[(int)ItemConditions.Selected] = true;
	            b[(int)ItemConditions.View]  = true;
	            b[(int)ItemConditions.Edit]  = true;
	            b[(int)ItemConditions.Remove] = true;
	            foreach (FavNode node in nodes) {
	            	// OR across the selection: one node with a URL enables CopyURL. Empty strings
	            	// count as absent.
	            	b[(int)ItemConditions.HasUrl] |= (node.url.Length > 0);
	            	b[(int)ItemConditions.HasFeed] |= (node.rss.Length > 0);
	            	b[(int)ItemConditions.HasTitle] |= (node.title.Length > 0);
	            	b[(int)ItemConditions.HasComment] |= (node.comment.Length > 0);
	            	b[(int)ItemConditions.Reset] |= node.EnableReset;
	            	b[(int)ItemConditions.Read]  |= node.EnableSetRead;
	            	b[(int)ItemConditions.Unread] |= node.EnableSetUnread;
	            	// AND across the selection: one separator among three selected nodes turns
	            	// View off for all of them.
	            	b[(int)ItemConditions.View] &= (node.type != FavType.Seperator);
	            	b[(int)ItemConditions.Edit] &= node.EnableEdit;
	            	b[(int)ItemConditions.Remove] &= node.EnableRemove;
	            }
	            // Reset, Read and Unread also need checking to be idle, so two selected unread
	            // nodes still leave Read off during a check.
	            b[(int)ItemConditions.Reset] &= b[(int)ItemConditions.OfflineSox];
	            b[(int)ItemConditions.Read]  &= b[(int)ItemConditions.OfflineSox];
	            b[(int)ItemConditions.Unread] &= b[(int)ItemConditions.OfflineSox];
	            // Only the first selected node decides IsItem, so cloning follows the first row of
	            // a mixed selection.
	            b[(int)ItemConditions.IsItem] = (nodes[0].type == FavType.Item);
	        } else {
	            b[(int)ItemConditions.Selected] = false;
	            b[(int)ItemConditions.View] = false;
	            b[(int)ItemConditions.Edit] = false;
	            b[(int)ItemConditions.Remove] = false;
	        }
	        // ポッドキャスト
	        b[(int)ItemConditions.Podcast]      = (nodes != null && nodes[0].IsPodcast);
	        // 現在のフォルダ
	        b[(int)ItemConditions.Create]      = (ItemList.NowNode != null && ItemList.NowNode.EnableCreate);
	        // ゴミ箱
	        b[(int)ItemConditions.EmptyTrash]  = (PrefTool.Trash != null && PrefTool.Trash.LastIndex >= 0);
	        // ルートフォルダでない
	        b[(int)ItemConditions.NotRoot]     = (ItemList.NowNode != null && ItemList.NowNode.type != FavType.Root);
	        // 親フォルダへ移動
	        b[(int)ItemConditions.ToParent]    = (nodes != null && nodes[0].parent != null);
	        // ツリー選択
	       	b[(int)ItemConditions.TreeSelected] = (FolderTree.SelectedNode != null);
	       	// リスト選択
	       	b[(int)ItemConditions.ListSelected] = (ItemList.SelectedItems.Count > 0);
	        return b;
	    }

	    //! ボタンを有効／無効
	    private void EnableButtons(bool[] b)
	    {
	        // During inline editing the toolbar keeps whatever state it had when the edit began.
	        if (!enableEvent)   return;

	        // システムで定めたボタン
	        foreach (ToolStripItem item in CommandBar1.Items) {
	            // Only buttons whose Tag is a CommandType are enabled or disabled; CopyURL and
	            // MoveToTrash buttons are left as they are.
	            if (item.Tag != null && item.Tag.GetType() == typeof(CommandType)) {
	            	CommandType type = (CommandType)item.Tag;
	                switch (type) {
				        // 無効化しない
				        case CommandType.CopyURL:
				        case CommandType.MoveToTrash:
				            break;
				        default:
				            item.Enabled = EnableControl(type, b);
				            break;
	                }
	            }
	            // The exact type is compared, so the dropdown items of only these two button types
	            // are updated.
	            if (item.GetType() == typeof(ToolStripDropDownButton)) {
	            	ToolStripDropDownButton button = (ToolStripDropDownButton)item;
	            	EnableMenuItems(button.DropDownItems, b);
	            } else if (item.GetType() == typeof(ToolStripSplitButton)) {
	            	ToolStripSplitButton button = (ToolStripSplitButton)item;
	            	EnableMenuItems(button.DropDown.Items, b);
	            }
	        }
	    }

        //! メニューアイテムを有効／無効する
        private void EnableMenuItems(object inItem, bool[] b)
        {
            // Takes either a collection or one item and recurses into collections and submenus.
            if (inItem.GetType() == typeof(ToolStripItemCollection)) {
                foreach (ToolStripItem item in ((ToolStripItemCollection)inItem))
                    EnableMenuItems(item, b);
            } else if (inItem is ToolStripMenuItem) {
                ToolStripMenuItem mi = (ToolStripMenuItem)inItem;
                // A submenu parent is never disabled itself; only its leaves are, so the user can
                // still open it.
                if (mi.HasDropDownItems) {
                    EnableMenuItems(mi.DropDownItems, b);
                	return;
                }
                // Untagged items are left alone. Tagged items follow enableEvent first, then the
                // kind of their Tag.
                if (mi.Tag != null) {
                    if (enableEvent) {
                        if (mi.Tag.GetType() == typeof(CommandType)) {
                            CommandType type = (CommandType)mi.Tag;
                            mi.Enabled = EnableControl(type, b);
                        } else if (mi.Tag.GetType() == typeof(CopyParameter)) {
                            // Copy-format items need a selection with no separator in it.
                            mi.Enabled = b[(int)ItemConditions.View];
                        } else if (mi.Tag.GetType() == typeof(SearchEngine)) {
                            // Search engine items need a tag from the tag menu.
                            mi.Enabled = (activeTag != null);
	                    } else if (mi.Tag.GetType() != typeof(int)) {
                            mi.Enabled = b[(int)ItemConditions.OfflineSox];
						} else
							mi.Enabled = true;
                    } else
                        mi.Enabled = false;
                }
            }
        }

        //! コマンドによって，ボタン等を有効にするか無効化するか
        private bool EnableControl(CommandType inType, bool[] b)
        {
            // Commands not listed below stay enabled.
            bool TF = true;
            switch (inType) {
                // チェック中以外有効
		        case CommandType.Start:
		        case CommandType.StartSelect:
		        case CommandType.StartAll:
		        case CommandType.SynchroAll:
		        case CommandType.SynchroSelect:
		        case CommandType.RefreshTagCloud:
		        case CommandType.ShowNotify:
		        case CommandType.ShowPocket:
		            // Starting, synchronizing, refreshing and showing the popup or drop window are
		            // all blocked during a check; Stop is the reverse.
		            TF = b[(int)ItemConditions.OfflineSox];
		            break;
		        // チェック中のみ有効
		        case CommandType.Stop:
		            TF = !b[(int)ItemConditions.OfflineSox];
		            break;
		        // オフライン時以外有効
		        case CommandType.Reset:
		            TF = b[(int)ItemConditions.Reset];
					break;
		        case CommandType.Read:
		            TF = b[(int)ItemConditions.Read];
		            break;
		        case CommandType.Unread:
		            TF = b[(int)ItemConditions.Unread];
		            break;
				// 非選択時無効
				case CommandType.CopyTag:
					// Tag commands depend on activeTag; AppendTag also needs a selection to append
					// to.
					TF = (activeTag != null);
					break;
		        case CommandType.AppendTag:
		            TF = (activeTag != null && b[(int)ItemConditions.Selected]);
		            break;
		        case CommandType.GoHome:
		            // Home is enabled only when a home path is stored.
		            TF = (PrefTool.selected_home.Length > 0);
		            break;
		        case CommandType.GoBack:
		            // The navigation buttons follow the shared DisplayHistory.
		            TF = history.CanGoBack;
		            break;
		        case CommandType.GoForward:
		            TF = history.CanGoForward;
		            break;
		        case CommandType.DisplayHistory:
		            TF = history.EnableHistoryMenu;
		            break;
		        case CommandType.MoveToParent:
		            TF = b[(int)ItemConditions.ToParent];
		            break;
		        // ルート以外
		        case CommandType.CreateAlias:
		            // An alias needs a non-root folder in the list, whose title and path become
		            // the alias.
		            TF = b[(int)ItemConditions.NotRoot];
		            break;
		        case CommandType.CreateClone:
		            // A clone needs the first selected node to be an item.
		            TF = b[(int)ItemConditions.IsItem];
		            break;
				// 作成可能時
		        case CommandType.CreateFolder:
		        case CommandType.InsertLine:
		            TF = b[(int)ItemConditions.Create];
		            break;
		        // 選択時
		        case CommandType.Edit:
		            // The Edit dialog needs the same condition as viewing: a selection without
		            // separators.
		            TF = b[(int)ItemConditions.View];
		            break;
		        case CommandType.InlineEdit:
		            // In-place editing and the text converter need every selected node to allow
		            // editing.
		            TF = b[(int)ItemConditions.Edit];
		            break;
		        case CommandType.TextConverter:
		            TF = b[(int)ItemConditions.Edit];
		            break;
		        case CommandType.CopyURL:
		            // Each copy command needs at least one selected node that has that field
		            // filled.
		            TF = b[(int)ItemConditions.HasUrl];
		            break;
		        case CommandType.CopyRSS:
		            TF = b[(int)ItemConditions.HasFeed];
		            break;
		        case CommandType.CopyTitle:
		            TF = b[(int)ItemConditions.HasTitle];
		            break;
		        case CommandType.CopyComment:
		            TF = b[(int)ItemConditions.HasComment];
		            break;
		        case CommandType.MoveToTrash:
		        case CommandType.Remove:
		            // Trash and delete need every selected node to allow removal.
		            TF = b[(int)ItemConditions.Remove];
		            break;
		        // ゴミ箱
		        case CommandType.EmptyTrash:
		            TF = b[(int)ItemConditions.EmptyTrash];
		            break;
		        case CommandType.DownloadPodcast:
		        case CommandType.PlayPodcast:
		            // Both podcast commands need the first selected node to be a podcast.
		            TF = b[(int)ItemConditions.Podcast];
		            break;
		        // チェック中以外有効
		        case CommandType.Option:
		        case CommandType.RemoveUncoupledEntry:
		            TF = b[(int)ItemConditions.OfflineSox];
		            break;
		        // 編集機能はページレイアウト時に無効
		        case CommandType.EditAppearance:
		        case CommandType.EditMenuFolderTree:
		        case CommandType.EditMenuItemList:
		        case CommandType.EditMenuSearchBar:
		        case CommandType.EditMenuTagCloud:
		            // The editors open in the info panel, which layout 1 collapses, so they are
		            // blocked in layout 1 as well as during a check.
		            TF = b[(int)ItemConditions.OfflineSox] && !(PrefTool.pane_layout == 1);
		            break;
		        // ツリー操作
		        case CommandType.ExpandLowerTree:
		        case CommandType.CollapseLowerTree:
		        	// Expanding or collapsing a subtree needs a selected tree node; clearing the
		        	// selection needs selected list rows.
		        	TF = b[(int)ItemConditions.TreeSelected];
		        	break;
		        case CommandType.SelectNone:
		        	TF = b[(int)ItemConditions.ListSelected];
		        	break;
            }
            
            return TF;
        }

        //! CommandTypeで決められたコマンドを実行
        private async void DoCommand(CommandType type)
        {
            // Runs a command by type. It is async void, so the awaits in the sync case return to
            // the caller, and any exception thrown after an await goes to the UI thread.
            switch (type) {
            	// スタート
                case CommandType.SynchroAll:
                case CommandType.SynchroSelect:
                	// SynchroAll works on every top-level bookmark tree, SynchroSelect on the
                	// selection. It saves to the browsers, reloads from them, then reports both
                	// results.
                	FavNode[] theNodes = (type == CommandType.SynchroAll) ?
                		PrefTool.Root.child.ToArray() : SelectedNodes;
                    if (theNodes != null) {
                        var stat1 = await FavWriter.SaveFav(theNodes);
                        var stat2 = await LoadCheckFav(theNodes);
                        // Combines both results: read and not-found counts come from the reload,
                        // errors from both, and written and busy counts from the save. For
                        // example, 3 save errors and 1 load error are shown as 4.
                        DispBookmarkStat(CommandType.SynchroAll, stat2.Item1, stat2.Item2, stat1.Item2 + stat2.Item3, stat1.Item1, stat1.Item3, 0);
                    }
                    break;
                case CommandType.Start:
                case CommandType.StartSelect:
                	FavNode[] nodes1;
                    // Checks the selection, or does nothing when nothing is selected.
                    if ((nodes1 = SelectedNodes) != null)
                        SoxTool.StartCheck(nodes1);
                    break;
                case CommandType.StartAll:
                    // The cast selects the array overload with null, which StartAll uses for a
                    // check of every bookmark.
                    SoxTool.StartCheck((FavNode[])null);
                    break;
                case CommandType.Stop:
                    SoxTool.Stop();
                    break;
                // お気に入りを操作
                case CommandType.Read:
				case CommandType.Reset:
				case CommandType.Unread:
                    FavNode[] nodes2;
                    if ((nodes2 = SelectedNodes) != null) {
	                    // The news ticker, the popup and the timer stop while the status changes
	                    // and restart afterwards. Both views are batched so each redraws once.
	                    CommandStatus.Stop();
                        DisposeNotifyWindow();
                        SoxTool.StopTimer();
                        ItemList.BeginUpdate();
                        FolderTree.BeginUpdate();
                        // Maps the command name onto FavStatus by its text, so Read, Reset and
                        // Unread must exist under the same names in both enums.
                        Database.SetStatus(nodes2, (FavStatus)Enum.Parse(typeof(FavStatus), type.ToString()));
                        ItemList.EndUpdate();
                        FolderTree.EndUpdate();
                        if (type == CommandType.Unread)
                        	ItemList.ChangeTitleInfoAndButton();
                        CommandStatus.QuickStart();
                        SoxTool.RestartTimer();
                    }
                    break;
                // タグを操作
                case CommandType.RefreshTagCloud:
                    TagCloudPanel.UpdateTagCloud();
                    break;
                case CommandType.CopyTag:
                    // Copies the tag from the last opened tag menu.
                    Clipboard.SetDataObject(activeTag);
                    break;
                case CommandType.AppendTag:
                    FavNode[] nodes3;
                    if ((nodes3 = SelectedNodes) != null) {
                    	foreach (FavNode node in nodes3) {
                    		// Skips nodes that already carry the tag. Each changed node is marked
                    		// edited, the tag cloud is flagged for rebuild and the info panel is
                    		// refreshed.
                    		if (!Macros.GetTags(node.comment).Contains(activeTag)) {
                    			node.comment = Macros.Append(node.comment, MacroKey.tags, Macros.Escape(activeTag));
                    			node.Edit();
                    			PrefTool.ChangeTagCloud();
                    			InfoPanel.UpdateInfo(node);
                    		}
                    	}
                    }
                    break;
                // フォルダ履歴を利用
                case CommandType.GoHome:
                    FolderTree.SelectPath(PrefTool.selected_home);
                    break;
                case CommandType.GoBack:
                    history.GoBack();
                    break;
                case CommandType.GoForward:
                    history.GoForward();
                    break;
                // フォルダツリーを操作
                case CommandType.MoveToParent:
                    // When the list shows a folder of type Unknown, the first selected node's
                    // parent is opened with the selection passed on. Otherwise the tree moves up
                    // one level.
                    if (ItemList.NowNode != null && ItemList.NowNode.type == FavType.Unknown) {
                    	FavNode[] nodes4;
                    	if ((nodes4 = SelectedNodes) != null && (nodes4[0].parent != null))
                        	FolderTree.SelectTree(nodes4[0].parent, nodes4);
                    } else
	                    FolderTree.SelectParent();
                    break;
                // アイテムを生成
                case CommandType.CreateItem:
                    // Creates a blank item with an empty URL in the current folder.
                    ItemList.CreateNewItem(FavType.Unknown, "名称未設定", "");
                    break;
                case CommandType.CreateAlias:
                    // The alias takes the current folder's title and points at the path stored by
                    // OnDispTitle.
                    ItemList.CreateNewItem(FavType.Alias, ItemList.NowNode.title, PrefTool.selected_last);
                    break;
                case CommandType.CreateClone:
                    FavNode[] nodes5;
                    if ((nodes5 = SelectedNodes) != null)
                        ItemList.CreateNewItem(FavType.Unknown, nodes5[0].title, nodes5[0]);
                    break;
                case CommandType.CreateFolder:
                    ItemList.CreateFolder();
                    break;
                case CommandType.InsertLine:
                    ItemList.InsertSeperator();
                    break;
                // アイテムを操作
                case CommandType.Edit:
                    FavNode[] nodes6;
                    if ((nodes6 = SelectedNodes) != null) {
                        // Edits only the first selected node in a modal dialog owned by this
                        // window.
                        EditItemWindow f = new EditItemWindow(nodes6[0]);
                        f.Owner = this;
                        // On OK the node is written back, any follow-up actions the dialog asks
                        // for are run, and the enable states are refreshed.
                        if (f.ShowDialog() == DialogResult.OK) {
                            f.mNode.Update();
                            f.mNode.UpdateInfo();
                            if (f.actions != PostAction.None)
                            	DoPostAction(f.actions, f.mNode);
                            OnEnableAll();
                        }
                        // The owner link is cleared before disposing, in both the OK and cancel
                        // paths.
                        f.Owner = null;
                        f.Dispose();
                    }
                    break;
                case CommandType.InlineEdit:
                    // Edits in place in whichever panel has the focus; if neither does, nothing
                    // happens.
                    if (ItemList.Focused)
                        ItemList.EditTitle();
                    else if (FolderTree.Focused)
                        FolderTree.EditTitle();
                    break;
                // テキスト処理
                case CommandType.TextConverter:
                    FavNode[] nodes7;
                    // Opens the converter with the selection, or reuses an open one.
                    if ((nodes7 = SelectedNodes) != null)
                        OpenTextConverterWindow(nodes7);
                    break;
                // 削除
                case CommandType.EmptyTrash:
                case CommandType.MoveToTrash:
                case CommandType.Remove:
                    // Permanent deletion and emptying the trash stop the news and the popup, which
                    // may show the affected items. Moving to the trash leaves them running.
                    if (type != CommandType.MoveToTrash) {
	                    CommandStatus.Stop();
                        DisposeNotifyWindow();
                    }
                    int j = 0;
                    if (type != CommandType.EmptyTrash) {
                    	FavNode[] nodes9;
                        if ((nodes9 = SelectedNodes) != null) {
                            // Counts the removed items for the message. EmptyTrash leaves the
                            // count at zero because it uses its own message.
                            j = nodes9.Length;
                            ItemList.RemoveItems(type, nodes9);
                        }
                    } else
                        ItemList.EmptyTrash();
                    // Restarts the news and reports the result only for the two permanent
                    // deletions.
                    if (type != CommandType.MoveToTrash) {
                        CommandStatus.QuickStart();
                        if (type == CommandType.Remove)
                            CommandStatus.DispBreak($"{j}項目を完全削除しました");
                        else
                            CommandStatus.DispBreak("ゴミ箱を空にしました");
                    }
                    break;
                // エクスポート
                case CommandType.Export:
                    OpenExportWindow();
                    break;
                // クリップボード
                case CommandType.CopyComment:
	            case CommandType.CopyRSS:
	            case CommandType.CopyTitle:
                case CommandType.CopyURL:
                    FavNode[] nodes10;
                    if ((nodes10 = SelectedNodes) != null) {
                        // Copies the chosen field of every selected node through FavTool.
                        FavTool.CopyItems(type, nodes10);
                    }
                    break;
                case CommandType.Paste:
                    ItemList.PasteItem();
                    break;
                // ポッドキャスト
                case CommandType.PlayPodcast:
                    PlayPodcast();
                    break;
                case CommandType.DownloadPodcast:
                    DownloadPodcast();
                    break;
                case CommandType.ShowErrorLog:
					// Opens the error log with the program the shell associates with it, or
					// reports that no log exists.
					if (File.Exists(PrefTool.path_file_errlog))
	                    System.Diagnostics.Process.Start(PrefTool.path_file_errlog);
					else
						DispError("エラーログは存在しません");
                    break;
                // 通知センター
                case CommandType.ShowNotify:
                    OpenCloseNotifyWindow();
                    break;
                case CommandType.ShowPocket:
                    OpenClosePocketWindow();
                    break;
                // プレビューパネルの配置
                case CommandType.ChangeLayout:
                    // Steps the layout forward or back. ChangeLayout wraps, so stepping forward
                    // from 3 gives 0 and stepping back from 0 gives 3.
                    ChangeLayout(PrefTool.pane_layout + 1, true);
                    break;
                case CommandType.ChangeLayoutRev:
                    ChangeLayout(PrefTool.pane_layout - 1, true);
                    break;
                case CommandType.ChangeLayout0:
                case CommandType.ChangeLayout1:
                case CommandType.ChangeLayout2:
                case CommandType.ChangeLayout3:
                    // Subtracts 9 from the command's numeric value to get the layout index, and
                    // ChangeLayout then wraps any out-of-range result.
                    ChangeLayout((int)type - 9, true);
                    break;
                // オプション設定の編集
                case CommandType.Option:
                    OpenPrefWindow();
                    break;
                // ボタン配置の再読込
                case CommandType.EditAppearance:
                    // Each editor command opens its settings file in the info panel, and saving it
                    // comes back through ReloadConfigFile.
                    InfoPanel.DisplayEditorPanel(Constants.GetMenuTitle(type), "Appearance.XML");
                    break;
                // メニュー配置の再読込
                case CommandType.EditMenuFolderTree:
                    InfoPanel.DisplayEditorPanel(Constants.GetMenuTitle(type), "Menu_FolderTree.XML");
                    break;
                case CommandType.EditMenuTagCloud:
                    InfoPanel.DisplayEditorPanel(Constants.GetMenuTitle(type), "Menu_TagCloud.XML");
                    break;
                case CommandType.EditMenuItemList:
                    InfoPanel.DisplayEditorPanel(Constants.GetMenuTitle(type), "Menu_ItemList.XML");
                    break;
                case CommandType.EditMenuSearchBar:
                    InfoPanel.DisplayEditorPanel(Constants.GetMenuTitle(type), "Menu_Search.XML");
                    break;
                case CommandType.RemoveUncoupledEntry:
	                // Cleanup runs with the news, the popup and the timer stopped, and all three
	                // restart afterwards.
	                CommandStatus.Stop();
                    DisposeNotifyWindow();
                    SoxTool.StopTimer();
                    Database.RemoveUncoupledEntry();
                    CommandStatus.QuickStart();
                    SoxTool.RestartTimer();
                    break;
                // 選択
                case CommandType.SelectAll:
                case CommandType.SelectNone:
                    // One call selects or clears all rows, depending on which command was sent.
                    ItemList.SelectAllItems(type == CommandType.SelectAll);
                    break;
                // フォルダツリー操作
                case CommandType.ExpandAllTree:
                	FolderTree.ExpandAllTree();
                	break;
                case CommandType.ExpandLowerTree:
                	FolderTree.OperateLowerTree(true);
                	break;
                case CommandType.CollapseOtherTree:
                	FolderTree.CollapseOtherTree();
                	break;
                case CommandType.CollapseLowerTree:
                	FolderTree.OperateLowerTree(false);
                	break;
                // アイテムリスト操作
                case CommandType.AllNextCheckTimes:
                	// Shows every item's next check time in the info panel's schedule editor.
                	InfoPanel.DisplayEditorPanel(EditorInputs.Schedule, Database.GetAllNextCheckTimes());
                	break;
                // 検索バー検索
                default:
                	// Any command not listed is treated as a search bar listing. Focus returns to
                	// the form 300 ms later.
                	SearchBar.Enumerate(type);
                	DelayFocus();
                	break;
            }
        }

        //! メニューアイテムを実行するイベントハンドラ
        private void OnCommandClick(object sender, EventArgs e)
        {
            // Ignored during inline editing.
            if (!enableEvent)
                return;
            // The clicked item's Tag decides what happens: a command, a copy format, a search
            // engine or a numeric index.
            ToolStripItem item = (ToolStripItem)sender;
            // 編集途中のエディタの内容を保存
            InfoPanel.SaveInfo();
            if (item.Tag.GetType() == typeof(CommandType))
                DoCommand((CommandType)item.Tag);
            else if (item.Tag.GetType() == typeof(CopyParameter)) {
            	FavNode[] nodes;
                if ((nodes = SelectedNodes) != null) {
                    // Copies the selection in the format the Tag describes.
                    FavTool.CopyItems(item.Tag, nodes);
                }
            }
            else if (item.Tag.GetType() == typeof(SearchEngine))
                SearchBar.Search(activeTag, (SearchEngine)item.Tag, -1);
            else if (item.Tag.GetType() == typeof(int)) {
            	int index = (int)item.Tag;
            	// A numeric tag is either a web search condition for the search bar or a browser
            	// index for opening the selection.
            	if (SearchBar.IsWebSearchCondition(index))
            		SearchBar.Search(index);
            	else {
            		launcher.OpenBrowser(index, SelectedNodes);
            	}
            }
        }

	    //! タグクラウドのタグメニューを開く
	    private void OnShowTagMenu(Control inCont, Point inP, string inTag)
	    {
	        // Stores the tag before the flags are computed, because the tag menu items depend on
	        // activeTag.
	        activeTag = inTag;
	        // Unlike the other menus, the tag menu is refreshed only when it opens.
	        EnableMenuItems(tagMenu.Items, GetEnableFlags(SoxTool.IsBusy));
	        tagMenu.Show(inCont, inP);
	    }
	    //! タグクラウドのタグメニューを閉じる
	    private void OnHideTagMenu()
	    {
	    	// Hides only a visible menu.
	    	if (tagMenu.Visible)	tagMenu.Hide();
	    }

	    //! 時間ボタンで選択したブックマークのチェック時間を指定
	    private void AdjustCheckTime()
	    {
	    	// Works on the selection, or does nothing when nothing is selected.
	    	FavNode[] nodes;
	    	if ((nodes = SelectedNodes) != null) {
	    		// The time picked with the info panel's time button.
	    		DateTime time = InfoPanel.Cloud.NextTime;
		        int len = 0;
		        foreach (FavNode node in nodes) {
		        	if (node.Entry) {
		        		// Backdates the last check by the item's cycle so the next check falls at
		        		// the chosen time. With 18:00 chosen and a 6-hour cycle, lastcheck becomes
		        		// 12:00. Math.Abs turns a negative span into the same positive number of
		        		// hours.
		        		node.lastcheck = time.AddHours(-Math.Abs(Macros.GetSpan(node.comment, MacroKey.cycle, PrefTool.check_auto_cycle))).ToString("yyyy/MM/dd HH:mm:ss");
		        		// Counts only bookmarks with Entry set; the others keep their times.
		        		len++;
		        	}
		        }
		        // Restarts the timer so it schedules from the new times, then marks the database
		        // changed.
		        SoxTool.RestartTimer();
		        Database.Edit();
		        // Reports the number of changed items and the new time, or an error message when
		        // no selected node had Entry set.
		        if (len > 0)
		            CommandStatus.DispResult($"{len}項目の次回チェック日時を「{FavTool.GetShortDateTime(time.ToString("yyyy/MM/dd HH:mm:ss"))}」に変更しました");
		        else
		        	DispError("うそ～～");
	    	}
	    }

	    // フォルダ欄のContextMenuで編集が終了した場合にタブを「フォルダツリー」に
	    private void OnChangeTab(int index)
	    {
	        // Switches the left tab control to the given page.
	        TAB.SelectedIndex = index;
	    }

	    //! タブを開いた時，必要に応じてタグクラウドを更新
	    private void OnTabIndexChanged(object sender, System.EventArgs e)
	    {
	    	// Index 1 is the tag cloud page, which is refreshed only when it is shown.
	    	if (TAB.SelectedIndex == 1)
	    		TagCloudPanel.RefreshTagCloud();
	    }
	    
        //! ブックマークのDnD機能が使えるか
	    public bool EnableDrag(DragEventArgs e)
        {
			// Accepts a URL dragged in the text/x-moz-url format, dropped files, or this
			// application's own node arrays.
			return e.Data.GetDataPresent("text/x-moz-url")
				|| e.Data.GetDataPresent(DataFormats.FileDrop)
				|| e.Data.GetDataPresent(typeof(FavNode[]));
        }

        //! ドロップ開始
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Allows every effect the source offers when the data is usable, and none otherwise.
            e.Effect = (EnableDrag(e))? e.AllowedEffect: DragDropEffects.None;
        }

        //! ドロップされたデータから新規アイテムを追加
        private void OnDragDrop(object sender, DragEventArgs e)
        {
        	// The target control's Tag selects the mode: a DropType says how to add the data, an
        	// int is a browser index.
        	Control control = sender as Control;
            object mode = control.Tag;
            // Only the list and the tree let the user choose the mode or have it guessed from the
            // URL.
            bool passible = (control is ItemListClass || control is FolderTreeClass);

        	// ウィンドウ復帰
            if (mode.GetType() == typeof(DropType))
                RestoreWindow();

	        // ファイルをドロップ
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !e.Data.GetDataPresent("text/x-moz-url")) {
                foreach(string path in (string[])(e.Data.GetData(DataFormats.FileDrop, true))) {
                	string url = $"file:///{path}";
                    // The extension is compared in upper case, so .url and .URL are treated alike.
                    switch (Path.GetExtension(path).ToUpper()) {
                    	case ".URL":
                    	case ".WEBSITE":
                            // Internet shortcut files are read for their title and URL and dropped
                            // with the target's mode.
                            FavNode wrk = FavReader.LoadInternetShortcutFile(path, false);
                            AsyncDropNewItem(control, mode, wrk.title, wrk.url);
                            break;
                    	case ".OPML":
                    		// An OPML file is always added as a feed, by its file path and with an
                    		// empty title.
                    		AsyncDropNewItem(control, DropType.feed, "", path);
                    		break;
                        case ".HTM":
                        case ".HTML":
                            AsyncDropNewItem(control, DropType.extract, Path.GetFileNameWithoutExtension(path), url);
                            break;
                        default:
				            // Other files become application items only on link targets; on other
				            // targets they are skipped.
				            if ((DropType)mode == DropType.link)
				            	AsyncDropNewItem(control, DropType.application, Path.GetFileNameWithoutExtension(path), path);
                            break;
                    }
                }
            } else if (e.Data.GetDataPresent(typeof(FavNode[]))) {
                // Nodes dragged within the application are opened in a browser on an int target
                // and re-added on other targets, except on link targets.
                FavNode[] inNodes = (FavNode[])(e.Data.GetData(typeof(FavNode[])));
                if (mode.GetType() == typeof(int))
                	launcher.OpenBrowser((int)mode, inNodes);
                else if ((DropType)mode != DropType.link) {
	                foreach (FavNode node in inNodes) {
	                    // Only nodes of type Item are re-added; folders and separators in the drag
	                    // are skipped.
	                    if (node.type == FavType.Item)
	                    	AsyncDropNewItem(control, mode, node.title, node.url);
	                }
				} else
					DispError("アイテムを二重登録するのは無意味です");
            } else if (e.Data.GetDataPresent("text/x-moz-url")) {
                // The data is read as UTF-16 and split on line breaks and NUL characters. The
                // result must be exactly two parts: the URL, then the title.
                using (MemoryStream stream = ((MemoryStream)(e.Data.GetData("text/x-moz-url")))) {
                    byte[] buf = new byte[stream.Length];
                    stream.Read(buf, 0, buf.Length);
                    string dat = Encoding.Unicode.GetString(buf);
                    string[] results = dat.Split(new char[] { '\n', '\r', '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    if (results.Length == 2 && results[0].Length > 0) {
                    	if (passible) {
	                    	// Bit 8 of KeyState is the Ctrl key. Holding it over the list or the
	                    	// tree shows a menu for choosing link, feed or extract at the drop
	                    	// point.
	                    	if ((e.KeyState & 8) == 8) {
	                    		EventHandler sel = (ss, ee) =>
	                    		                	{
	                    			                	ToolStripMenuItem mi = (ToolStripMenuItem)ss;
	                    			                	// Overwrites the captured mode with the chosen type
	                    			                	// before the item is added.
	                    			                	mode =	(DropType)mi.Tag;
	                         							AsyncDropNewItem(control, mode, results[1], results[0]);
	                    		                	};
		            			new ContextMenuStrip{
					            	Items = {
                            			MenuTool.NewMenuItem("Link", DropType.link, sel),
                            			MenuTool.NewMenuItem("Feed", DropType.feed, sel),
                            			MenuTool.NewMenuItem("抽出", DropType.extract, sel),
                            			MenuTool.NewSeperator(),
					            		MenuTool.NewMenuItem("中止", null, null),
					            	}
					            }.Show(e.X, e.Y);
					            // Returns here; the item is added only if the user picks a mode.
					            return;
	                    	} else if (Regex.IsMatch(results[0], "rss|feed|\\.(xml|rdf|opml)", RegexOptions.IgnoreCase))
	                    		mode = DropType.feed;
						}
						// Adds the URL in the mode that is now set.
						AsyncDropNewItem(control, mode, results[1], results[0]);
                    }
                }
            }
        }

		//! ドロップ後非同期タスクで新規アイテムを追加
		private async void AsyncDropNewItem(Control control, object mode, string inTitle, string inURL)
		{
			// The caller gets control back at the await, so the drop or message handler finishes
			// first. The item is added 100 ms later, back on the UI thread.
			await Task.Delay(100);
			ItemList.DropNewItem(control, mode, inTitle, inURL);
		}
		
		//! 新着チェック結果メニュー項目を実行するイベントハンドラ
		private void OnRecentCheckMenuClick(object sender, EventArgs e)
		{
			// Handles clicks in the recent-check menus, where an item's Tag is either a command or
			// a node.
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            if (mi.Tag.GetType() == typeof(CommandType)) {
                CommandType type = (CommandType)mi.Tag;
                // Restores the window first, except for showing the popup or the drop window,
                // which can open while the window stays in the tray.
                if (WindowState == FormWindowState.Minimized && (type != CommandType.ShowNotify && type != CommandType.ShowPocket))
                	RestoreWindow();
                // Goes through OnCommandClick, so inline editing is respected and the editor is
                // saved.
                OnCommandClick(mi, EventArgs.Empty);
            } else {
                if (WindowState == FormWindowState.Minimized)
                	RestoreWindow();
                // A node item jumps to that bookmark in the tree and the list.
                MoveToItem((FavNode)mi.Tag);
            }
        }
        
        //! 新着チェック結果メニュー項目を作成
        private void OnRecentCheckMenuPopup(object sender, EventArgs e)
        {
        	// The tray menu is a ContextMenuStrip and also gets the popup and drop window
        	// commands. The status bar button gets only the listing commands and the nodes.
        	EventHandler handler = new EventHandler(OnRecentCheckMenuClick);
			if (sender.GetType() == typeof(ContextMenuStrip))
				SetupRecentCheckMenu(((ContextMenuStrip)sender).Items, handler, true);
			else
				SetupRecentCheckMenu(((ToolStripDropDownButton)sender).DropDownItems, handler, false);
        }

        //! 新着チェック結果メニュー項目をリストにセットアップ
		private void SetupRecentCheckMenu(ToolStripItemCollection inMenu, EventHandler inHandler, bool notify)
		{
			// Cleared and rebuilt on every opening, so it always reflects the newest check
			// results.
			ToolStripItemCollection dst = inMenu;
            dst.Clear();
            if (notify)
	            dst.AddRange(new ToolStripItem[] {
	            	MenuTool.NewMenuItem(CommandType.ShowNotify, inHandler, false),
	            	MenuTool.NewMenuItem(CommandType.ShowPocket, inHandler, false),
	            	MenuTool.NewSeperator(),
	            });
	        // The three listing commands and a separator come before the recent bookmarks.
	        dst.AddRange(new ToolStripItem[] {
            	MenuTool.NewMenuItem(CommandType.EnumNewItems, inHandler, false),
            	MenuTool.NewMenuItem(CommandType.EnumUnreadItems, inHandler, false),
            	MenuTool.NewMenuItem(CommandType.EnumErrorItems, inHandler, false),
            	MenuTool.NewSeperator(),
            });
            int i = 0;
            // Adds every recent node in database order, with a shortened title and its icon.
            foreach (FavNode node in Database.database) {
                if (node.IsRecent) {
                    dst.Add(MenuTool.NewMenuItem(MenuTool.ReduceMenuTitle(node.LabelTitle), ImageList32.GetIconIndex(node), node, inHandler));
                    // After every menu_flap entries the menu continues in the collection
                    // ContinueMenu returns. With menu_flap at 20, the 21st bookmark goes into the
                    // continuation.
                    if (++i % AppearanceTool.menu_flap == 0)
                        dst = MenuTool.ContinueMenu(dst);
                }
            }
		}
		#endregion

		#region notify window

		//! 右下アイコンを作成
        private void CreateNotifyIcon()
        {
        	// 右下にNotifyIconを表示
            this.notifyIcon = new NotifyIcon();
        	// Uses the form's icon. The tray icon stays invisible until ShowNotifyIcon runs on
        	// minimize.
        	this.notifyIcon.Icon = this.Icon;
            this.notifyIcon.MouseClick += new MouseEventHandler(this.OnNotifyIconClick);
            this.notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            // Its menu is rebuilt each time it is about to open.
            this.notifyIcon.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(OnRecentCheckMenuPopup);
        }

        //! 右下アイコンを消す
        private void DisposeNotifyIcon()
        {
            if (notifyIcon != null) {
                // Disposed only when it exists.
                notifyIcon.Dispose();
            }
        }

        //! 右下アイコンを表示
        private void ShowNotifyIcon()
        {
            // Assumes the constructor has already created the icon.
            this.notifyIcon.Visible = true;
        }

        //! 右下アイコンを非表示
        private void HideNotifyIcon()
        {
            // Hides the icon only when it exists.
            if (notifyIcon != null)
                this.notifyIcon.Visible = false;
        }

        //! 右下アイコンをクリックされたら復帰
        private void OnNotifyIconClick(object sender, MouseEventArgs e)
        {
            // A left click restores the window, and a right click opens the tray menu, which
            // rebuilds itself on Opening.
            switch (e.Button) {
            	case MouseButtons.Left:
                    RestoreWindow();
                	break;
                case MouseButtons.Right:
                    this.notifyIcon.ContextMenuStrip.Show();
                	break;
            }
        }

        //! 次回チェック日時をツールチップで表示（notifyIconを指定）
        private void OnSetNotifyTooltip(string inText)
        {
            // 右下ツールチップ
            if (notifyIcon != null)
                this.notifyIcon.Text = $"{Constants.MAINWINDOW_TITLE}\r\n{inText}";
            // The tray tooltip shows the title above the next check time, and the status bar menu
            // gets the same text.
            CommandStatus.SetRecentCheckMenuToolTip(inText);
        }

        //! 最前面ドロップウィンドウを開く
        private void OpenClosePocketWindow()
        {
            // A missing or hidden drop window is replaced by a new one with the same drop handlers
            // as the main window; a visible one is closed.
            if (pocketWin == null || !pocketWin.Visible) {
                pocketWin = new DropPocketWindow();
                pocketWin.BaseDragEnter += new DragEventHandler(this.OnDragEnter);
                pocketWin.BaseDragDrop  += new DragEventHandler(this.OnDragDrop);
                pocketWin.Show();
                // Returns focus to the main window once its handle exists, because opening the
                // drop window takes the focus.
                if (Handle != IntPtr.Zero)	Focus(); // メインウィンドウを前面に
            } else
                pocketWin.Close();
        }
        
        //! チェック記録ポップアップを作成
        private void CreateNotifyWindow()
        {
            // Creates the popup only once and routes its item clicks to OnNotifyClick.
            if (notifyWin == null) {
                notifyWin = new NotifyWindow();
                notifyWin.NotifyClick += new NotifyEventHandler(OnNotifyClick);
            }
        }

		//! チェック記録ポップアップを捨てる
        private void DisposeNotifyWindow()
        {
            // Hides the popup, stops its timer and disposes it, then nulls the field so the next
            // open builds a new one.
            if (notifyWin != null) {
            	notifyWin.Hide();
            	notifyWin.DisposeTimer();
                notifyWin.Dispose();
                notifyWin = null;
            }
        }
        
        //! チェック記録ポップアップを開け閉め
        private void OpenCloseNotifyWindow()
        {
        	CreateNotifyWindow();
        	// Toggles the popup, creating it first if needed.
        	notifyWin.DoOpenClose();
        }

        //! チェック記録ポップアップを開く
        private void OpenNotifyWindow()
        {
        	// Opens the popup only if that is enabled, only when the full-screen check passes, and
        	// only when the window is minimized or notify_mode is off.
        	if (PrefTool.notify_show) {
	            // With notify_fullscr set, the popup is skipped when a full-screen application is
	            // detected. The check receives notify_position divided by 4.
	            if (!PrefTool.notify_fullscr || !WinAPI.DetectedFullscreenApp(PrefTool.notify_position / 4)) {
	                if (WindowState == FormWindowState.Minimized || !PrefTool.notify_mode) {
		                CreateNotifyWindow();
			            // The delay is stored in seconds, so 5 becomes 5000 ms.
			            notifyWin.DoOpen(PrefTool.notify_disp_delay * 1000);
	                }
	            }
            }
        }

        //! チェック記録ポップアップの項目がクリックされた
        private void OnNotifyClick(object sender, NotifyEventArgs e)
        {
            // A null argument is ignored. An int command opens the node in that browser without
            // restoring the window; other commands restore it first.
            if (e != null) {
	        	if (e.command.GetType() == typeof(int)) {
	        		launcher.OpenBrowser((int)e.command, e.node);
        		} else {
	                RestoreWindow();
	                switch ((CommandType)e.command) {
	                    case CommandType.EnumRecentItems:
	                        SearchBar.Enumerate(CommandType.EnumRecentItems);
	                        break;
	                    case CommandType.MoveToItem:
	                        MoveToItem(e.node);
	                        break;
	                }
	            }
            }
        }
        #endregion
	    #region layout

	    //! アイテムのプレビューレイアウトを変更する
	    private void ChangeLayout(int index, bool info)
	    {
	    	// Wraps the index into 0 to 3: 4 becomes 0 and -1 becomes 3.
	    	int i;
	    	if (index > 3)	i = 0;
	    	else if (index < 0) i = 3;
	    	else i = index;
	        // Interactive changes to the layout already in use do nothing.
	        if (info && i == PrefTool.pane_layout)  return;
	        switch (i) {
	            // Each case sets which of the three panes are collapsed: the tree tab, the list
	            // with its search bar, and the info panel.
	            case 0: // 常に3ペイン
	                SP1.Panel1Collapsed = false;
	                SP2.Panel1Collapsed = false;
	                SP2.Panel2Collapsed = false;
	                break;
	            case 1: // プレビューなし
	                SP1.Panel1Collapsed = false;
	                SP2.Panel1Collapsed = false;
	                SP2.Panel2Collapsed = true;
	                // Saves the editor before its panel is hidden by an interactive change.
	                if (info)	InfoPanel.SaveInfo();
	                break;
	            case 2: // ツリーなし
	                SP1.Panel1Collapsed = true;
	                SP2.Panel1Collapsed = false;
	                SP2.Panel2Collapsed = false;
	                break;
	            case 3: // 常にプレビュー
	                SP1.Panel1Collapsed = true;
	                SP2.Panel1Collapsed = true;
	                SP2.Panel2Collapsed = false;
	                break;
	        }
	        // Leaving layout 1 makes the info panel visible again. The new layout is stored first,
	        // then the panel is reset, refreshed, and the selected row is scrolled back into view.
	        if (info && PrefTool.pane_layout == 1) {
            	PrefTool.pane_layout = i;
                InfoPanel.ResetDisplayPanel();
                InfoPanel.UpdateTitle();
                InfoPanel.UpdateInfo();
                if (ItemList.SelectedItems.Count > 0)
                    ItemList.SelectedItems[0].EnsureVisible();
	        }
	        PrefTool.pane_layout = i;
	        // Checks the toolbar's layout menu item that matches the current layout.
	        if (CommandBar1.LayoutMenuItems != null) {
	            // The four layout commands follow one another from ChangeLayout0, so layout index 2
	            // is ChangeLayout2.
	            CommandType selected = CommandType.ChangeLayout0 + i;
	            foreach (ToolStripMenuItem item in CommandBar1.LayoutMenuItems)
	                item.Checked = ((CommandType)item.Tag == selected);
	        }
	        // Enable states depend on the layout, because the editor commands are blocked in
	        // layout 1.
	        if (info)
	        	OnEnableAll();
	    }
	    
	    #endregion
	    #region History

	    //! ブックマークを読み直す
	    private async Task<(int, int, int)> LoadCheckFav(FavNode[] inNodes)
	    {
	        // 編集途中のエディタの内容を保存
	        InfoPanel.SaveInfo();
	        // 終了
	        CommandStatus.Stop();
	        // The editor is saved and the news and popup stopped before the bookmarks are
	        // replaced.
	        DisposeNotifyWindow();
	        // フォルダ
            StoreLastState();
            history.Reset();
            ItemList.NowNode = null;
            // ブックマーク
	        var stat = await FavReader.LoadFav(inNodes);
	        FolderTree.DispRoot();
	        // 更新チェックもう一度始める
            SoxTool.StartCheck(SoxTool.CheckedBy.Reload);
            return stat;
	    }

	    //! ブックマーク読み書きの結果を表示
	    private void DispBookmarkStat(CommandType inType, int read, int notfound, int error, int write, int busy, int unmount)
	    {
	        // Appends a "label:count, " pair only for each positive count; the last comma and
	        // space are trimmed. For example, 120 read and 2 not found gives the prefix and two
	        // pairs.
	        var sb = new StringBuilder();
	        Action<string,int> sbappend = (head, count)=>{sb.Append($"{head}:{count}, ");};
	        sb.Append("ブックマーク  ");
	        // From the options dialog the read count is labelled as mounted; elsewhere it is
	        // labelled as read.
	        if (read > 0)	sbappend.Invoke((inType == CommandType.Option) ? "マウント" : "読み込み", read);
	        switch (inType) {
	        	case CommandType.Option:
	        	case CommandType.Start:
	        		// Unmounted trees are shown only after startup or the options dialog; write
	        		// and busy counts only after a sync.
	        		if (unmount > 0)	sbappend.Invoke("アンマウント", unmount);
	        		break;
	        	case CommandType.SynchroAll:
			        if (write > 0)     sbappend.Invoke("書き込み", write);
			        if (busy > 0)	   sbappend.Invoke("ブラウザ稼働中", busy);
			        break;
	        }
	        if (notfound > 0)  sbappend.Invoke("見つからない", notfound);
	        if (error > 0)     sbappend.Invoke("例外エラー", error);
	        CommandStatus.DispMessage(sb.ToString().TrimEnd(new char[]{',', ' '}));
	    }
	    #endregion
	    #region launcher

        //! ブラウザからページを開く
        private void OpenURLWith(int index, CopyParameter inPar)
        {
        	// Opens the current selection, which may be null, in the browser at that index with
        	// the copy parameters.
        	launcher.OpenBrowser(index, SelectedNodes, inPar);
        }

	    //! 指定アイテムへ移動
	    private void MoveToItem(FavNode inNode)
	    {
	        // An item is shown in its parent folder with itself selected; a folder is opened
	        // directly.
	        if (inNode.type == FavType.Item)
	            FolderTree.SelectTree(inNode.parent, new FavNode[]{inNode});
	        else
	            FolderTree.SelectTree(inNode, null);
	    }

	    //! 選択したアイテムをプレイヤーで開く
	    private void PlayPodcast()
	    {
	        // Plays the list's selected node, with the rss field as the media URL, and marks it
	        // visited.
	        if (ItemList.SelectedNode != null) {
	            launcher.PlayPodcast(ItemList.SelectedNode.rss);
	            Database.SetStatus(ItemList.SelectedNode, FavStatus.Visit);
	        }
	    }

	    //! 選択したアイテムをダウンロード
	    private async void DownloadPodcast()
	    {
	        // Asks where to save, proposing the file name from the URL. Cancelling returns null
	        // and nothing is downloaded.
	        if (ItemList.SelectedNode != null) {
	            string url = ItemList.SelectedNode.rss;
	            string path = FileTool.MySaveFileDialog("Podcastをダウンロード", SoxTool.GetFileName(url));
	            if (path != null) {
	                // The node is marked visited only after the download is awaited.
	                await SoxTool.AsyncDownloadBinary(url, path);
	                Database.SetStatus(ItemList.SelectedNode, FavStatus.Visit);
	            }
	        }
	    }

	    //! テキスト処理ウィンドウを開く
	    private void OpenTextConverterWindow(FavNode[] inNodes)
	    {
	        // A new converter window is opened when none is visible; otherwise the open one loads
	        // the new nodes and takes the focus.
	        if (convWin == null || !convWin.Visible) {
	            convWin = new TextConverterWindow(inNodes, this.Bounds);
	            convWin.ResetDisplayPanel	+= new NoArgsEventHandler(InfoPanel.ResetDisplayPanel);
	            convWin.DoPostAction        += new DoPostAction2EventHandler(DoPostAction);
	            convWin.RestoreMainWindow   += new NoArgsEventHandler(RestoreWindow);
	            convWin.Show();
	        } else {
	            convWin.LoadFavNodes(inNodes);
	            convWin.Focus();
	        }
	    }

	    //! エクスポートウィンドウを開く
	    private void OpenExportWindow()
	    {
	    	// Opens a modal export dialog for the selection, which may be null, and reports how
	    	// many items were saved in which format.
	    	ExportWindow win = new ExportWindow(SelectedNodes);
            win.Owner = this;
            if (win.ShowDialog() == DialogResult.OK)
                CommandStatus.DispResult($"{win.inputs.Count}項目を{win.nc5.Text}形式で保存しました");
            win.Dispose();
	    }
	    #endregion
        #region Post Action

        //! 要求された後処理に応じて，タグクラウド更新，News再開，チェック再開，ブックマーク初期化を行う
        private void DoPostAction(PostAction actions, FavNode[] inNodes)
        {
        	// 依存関係： TagCloudPanel > CommandStatus, SoxTool > CommandStatus
			for (byte b = 1; b <= 16; b <<= 1) {
				PostAction a = (PostAction)b;
				if (Macros.HasPostAction(actions, a)) {
					switch (a) {
						case PostAction.UpdateTagCloud:
			                TagCloudPanel.UpdateTagCloud();
							break;
						case PostAction.RestartNews:
				            // News and timer restarts are skipped when HasPostAction finds
				            // StartCheck and ResetItem in the request; the ResetItem branch
				            // restarts both itself.
				            if (!Macros.HasPostAction(actions, PostAction.StartCheck | PostAction.ResetItem)) {
				                CommandStatus.Stop();
					            DisposeNotifyWindow();
				                CommandStatus.QuickStart();
				            }
							break;
						case PostAction.RestartTimer:
				            if (!Macros.HasPostAction(actions, PostAction.StartCheck | PostAction.ResetItem))
				            	SoxTool.RestartTimer();
							break;
						case PostAction.StartCheck:
				            // Checks the given nodes again.
				            SoxTool.StartCheck(inNodes);
							break;
						case PostAction.ResetItem:
				            // Resets the nodes with the news and the popup stopped, then restarts
				            // the news and the timer.
				            CommandStatus.Stop();
					        DisposeNotifyWindow();
				            Database.SetStatus(inNodes, FavStatus.Reset);
				            CommandStatus.QuickStart();
				            SoxTool.RestartTimer();
			                break;
	                }
                }
            }
        }
        
        //! オーバーロード
        private void DoPostAction(PostAction pa, FavNode inNode)
        {
        	 // Wraps one node in an array so both overloads share the same logic.
        	 DoPostAction(pa, new FavNode[]{inNode});
        }
        #endregion

        #region preference

	    //! 設定ウィンドウを開く
	    private async void OpenPrefWindow()
	    {
            // Checking, the news and the popup are stopped for as long as the modal dialog is
            // open.
            SoxTool.StopTimer();
            CommandStatus.Stop();
            DisposeNotifyWindow();
            var theWin = new PrefWindow();
           	theWin.Owner = this;
           	// restart stays true unless the bookmarks are reloaded; enableAll gathers every change
           	// that needs the enable states recomputed.
           	bool restart = true;
           	bool enableAll = false;
           	if (theWin.ShowDialog() == DialogResult.OK) {
           		// A changed copy setting affects both context menus and the toolbar, so it appears
           		// in all three tests.
           		if (theWin.Edited(PrefEdit.Menu_Tree) || theWin.Edited(PrefEdit.Copy)) {
           			ReloadConfigFile("Menu_FolderTree.XML");
           			enableAll = true;
           		}
           		if (theWin.Edited(PrefEdit.Menu_List) || theWin.Edited(PrefEdit.Copy)) {
           			ReloadConfigFile("Menu_ItemList.XML");
           			enableAll = true;
           		}
           		if (theWin.Edited(PrefEdit.Bookmark) || theWin.Edited(PrefEdit.Browser) || theWin.Edited(PrefEdit.ToolBar) || theWin.Edited(PrefEdit.Send) || theWin.Edited(PrefEdit.Copy)) {
           			SetupToolBar();
           			enableAll = true;
           		}
           		// The enable states are recomputed once, after every menu and toolbar rebuild.
           		if (enableAll)
           			OnEnableAll();
           		if (theWin.Edited(PrefEdit.Menu_News)) {
           			CommandStatus.SetupNewsMenu();
           			InfoPanel.SetupMenu();
           		}
           		if (theWin.Edited(PrefEdit.TagBinder))
           			TagCloudPanel.SetupTagBinder();
           		if (theWin.Edited(PrefEdit.TagCloud))
           			TagCloudPanel.UpdateTagCloud();
           		if (theWin.Edited(PrefEdit.Backup))
           			PrefTool.SetNextBackupTime();
           		// A client setting change rebuilds the HTTP client used by the checker.
           		if (theWin.Edited(PrefEdit.Client))
           			SoxTool.CreateHttpClient();
           		if (theWin.Edited(PrefEdit.Defines)) {
           			SoxTool.SetupHatenaApiParameters();
           			HtmlTool.SetupSnapShotBrowserParameters();
           		}
           		// A bookmark change reloads everything and starts a check through LoadCheckFav, so
           		// the normal restart below is skipped.
           		if (theWin.Edited(PrefEdit.Bookmark)) {
		            var stat = await LoadCheckFav(null);
		            DispBookmarkStat(CommandType.Option, stat.Item1, stat.Item2, stat.Item3, 0, 0, theWin.unmount);
		            restart = false;
           		} else if (theWin.Edited(PrefEdit.Synchro)) {
           			ItemList.SetupAppearance();
           			FolderTree.SetupAppearance();
           		}
           	}
			// The dialog is released whether it returned OK or not.
			theWin.Owner = null;
			theWin.Dispose();
            // Restarts the timer and the news that were stopped at the top, unless the bookmark
            // reload already started a check.
            if (restart) {
            	SoxTool.RestartTimer();
            	CommandStatus.QuickStart();
            }
	    }
		#endregion
        
        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the base class disposal runs here; the helper windows are released in
            // OnWindowClosing.
            base.Dispose(disposing);
        }
        #endregion
		/// <summary>
		/// Builds the controls and attaches the form's Load, Shown, Closing, Move and Resize
		/// handlers. It also attaches OnTSPanelControlAdded to all four toolbar edge panels, so
		/// moving the bar to any edge is recorded.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
			this.TSC = new System.Windows.Forms.ToolStripContainer();
			this.SP1 = new System.Windows.Forms.SplitContainer();
			this.TAB = new System.Windows.Forms.TabControl();
			this.tp1 = new System.Windows.Forms.TabPage();
			this.FolderTree = new iCBM3.FolderTreeClass();
			this.tp2 = new System.Windows.Forms.TabPage();
			this.TagCloudPanel = new iCBM3.TagCloudPanelClass();
			this.SP2 = new System.Windows.Forms.SplitContainer();
			this.ItemList = new iCBM3.ItemListClass();
			this.COL1 = new System.Windows.Forms.ColumnHeader();
			this.COL2 = new System.Windows.Forms.ColumnHeader();
			this.COL3 = new System.Windows.Forms.ColumnHeader();
			this.COL4 = new System.Windows.Forms.ColumnHeader();
			this.COL5 = new System.Windows.Forms.ColumnHeader();
			this.SearchBar = new iCBM3.SearchBarClass();
			this.InfoPanel = new iCBM3.InfoPanelClass();
			this.IconList = new System.Windows.Forms.ImageList(this.components);
			this.CommandStatus = new iCBM3.CommandStatusClass();
			this.TSC.ContentPanel.SuspendLayout();
			this.TSC.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SP1)).BeginInit();
			this.SP1.Panel1.SuspendLayout();
			this.SP1.Panel2.SuspendLayout();
			this.SP1.SuspendLayout();
			this.TAB.SuspendLayout();
			this.tp1.SuspendLayout();
			this.tp2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SP2)).BeginInit();
			this.SP2.Panel1.SuspendLayout();
			this.SP2.Panel2.SuspendLayout();
			this.SP2.SuspendLayout();
			this.SuspendLayout();
			// 
			// TSC
			// 
			this.TSC.BottomToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnTSPanelControlAdded);
			// 
			// TSC.ContentPanel
			// 
			this.TSC.ContentPanel.AutoScroll = true;
			this.TSC.ContentPanel.Controls.Add(this.SP1);
			this.TSC.ContentPanel.Size = new System.Drawing.Size(592, 326);
			this.TSC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TSC.LeftToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnTSPanelControlAdded);
			this.TSC.Location = new System.Drawing.Point(0, 0);
			this.TSC.Name = "TSC";
			this.TSC.RightToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnTSPanelControlAdded);
			this.TSC.Size = new System.Drawing.Size(592, 351);
			this.TSC.TabIndex = 1;
			this.TSC.Text = "toolStripContainer1";
			this.TSC.TopToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnTSPanelControlAdded);
			// 
			// SP1
			// 
			this.SP1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SP1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.SP1.Location = new System.Drawing.Point(0, 0);
			this.SP1.Name = "SP1";
			// 
			// SP1.Panel1
			// 
			this.SP1.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.SP1.Panel1.Controls.Add(this.TAB);
			// 
			// SP1.Panel2
			// 
			this.SP1.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.SP1.Panel2.Controls.Add(this.SP2);
			this.SP1.Size = new System.Drawing.Size(592, 326);
			this.SP1.SplitterDistance = 197;
			this.SP1.SplitterWidth = 2;
			this.SP1.TabIndex = 3;
			this.SP1.TabStop = false;
			// 
			// TAB
			// 
			this.TAB.Controls.Add(this.tp1);
			this.TAB.Controls.Add(this.tp2);
			this.TAB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TAB.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.TAB.ItemSize = new System.Drawing.Size(101, 20);
			this.TAB.Location = new System.Drawing.Point(0, 0);
			this.TAB.Margin = new System.Windows.Forms.Padding(0);
			this.TAB.Name = "TAB";
			this.TAB.SelectedIndex = 0;
			this.TAB.Size = new System.Drawing.Size(197, 326);
			this.TAB.TabIndex = 0;
			this.TAB.TabStop = false;
			this.TAB.SelectedIndexChanged += new System.EventHandler(this.OnTabIndexChanged);
			// 
			// tp1
			// 
			this.tp1.Controls.Add(this.FolderTree);
			this.tp1.Location = new System.Drawing.Point(4, 24);
			this.tp1.Name = "tp1";
			this.tp1.Size = new System.Drawing.Size(189, 298);
			this.tp1.TabIndex = 0;
			this.tp1.Text = "フォルダツリー";
			// 
			// FolderTree
			// 
			this.FolderTree.AllowDrop = true;
			this.FolderTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FolderTree.HideSelection = false;
			this.FolderTree.Indent = 15;
			this.FolderTree.Location = new System.Drawing.Point(0, 0);
			this.FolderTree.Name = "FolderTree";
			this.FolderTree.PathSeparator = "/";
			this.FolderTree.Size = new System.Drawing.Size(189, 298);
			this.FolderTree.TabIndex = 0;
			// 
			// tp2
			// 
			this.tp2.Controls.Add(this.TagCloudPanel);
			this.tp2.Location = new System.Drawing.Point(4, 24);
			this.tp2.Name = "tp2";
			this.tp2.Size = new System.Drawing.Size(189, 298);
			this.tp2.TabIndex = 1;
			this.tp2.Text = "タグクラウド";
			// 
			// TagCloudPanel
			// 
			this.TagCloudPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TagCloudPanel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.TagCloudPanel.Location = new System.Drawing.Point(0, 0);
			this.TagCloudPanel.Name = "TagCloudPanel";
			this.TagCloudPanel.Size = new System.Drawing.Size(189, 298);
			this.TagCloudPanel.TabIndex = 0;
			// 
			// SP2
			// 
			this.SP2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SP2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.SP2.Location = new System.Drawing.Point(0, 0);
			this.SP2.Name = "SP2";
			this.SP2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// SP2.Panel1
			// 
			this.SP2.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.SP2.Panel1.Controls.Add(this.ItemList);
			this.SP2.Panel1.Controls.Add(this.SearchBar);
			// 
			// SP2.Panel2
			// 
			this.SP2.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.SP2.Panel2.Controls.Add(this.InfoPanel);
			this.SP2.Size = new System.Drawing.Size(393, 326);
			this.SP2.SplitterDistance = 150;
			this.SP2.SplitterWidth = 2;
			this.SP2.TabIndex = 1;
			this.SP2.TabStop = false;
			// 
			// ItemList
			// 
			this.ItemList.AllowColumnReorder = true;
			this.ItemList.AllowDrop = true;
			this.ItemList.AutoArrange = false;
			this.ItemList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL1,
            this.COL2,
            this.COL3,
            this.COL4,
            this.COL5});
			this.ItemList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ItemList.FullRowSelect = true;
			this.ItemList.HideSelection = false;
			this.ItemList.Location = new System.Drawing.Point(0, 25);
			this.ItemList.Name = "ItemList";
			this.ItemList.NowNode = null;
			this.ItemList.Size = new System.Drawing.Size(393, 125);
			this.ItemList.TabIndex = 1;
			this.ItemList.UseCompatibleStateImageBehavior = false;
			this.ItemList.View = System.Windows.Forms.View.Details;
			// 
			// COL1
			// 
			this.COL1.Text = "タイトル";
			// 
			// COL2
			// 
			this.COL2.Text = "更新日時";
			// 
			// COL3
			// 
			this.COL3.Text = "訪問日時";
			// 
			// COL4
			// 
			this.COL4.Text = "URL";
			// 
			// COL5
			// 
			this.COL5.Text = "作成日時";
			// 
			// SearchBar
			// 
			this.SearchBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.SearchBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.SearchBar.Location = new System.Drawing.Point(0, 0);
			this.SearchBar.Name = "SearchBar";
			this.SearchBar.Size = new System.Drawing.Size(393, 25);
			this.SearchBar.Stretch = true;
			this.SearchBar.TabIndex = 2;
			// 
			// InfoPanel
			// 
			this.InfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.InfoPanel.Location = new System.Drawing.Point(0, 0);
			this.InfoPanel.Name = "InfoPanel";
			this.InfoPanel.Size = new System.Drawing.Size(393, 174);
			this.InfoPanel.TabIndex = 0;
			// 
			// IconList
			// 
			this.IconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("IconList.ImageStream")));
			this.IconList.TransparentColor = System.Drawing.Color.Transparent;
			this.IconList.Images.SetKeyName(0, "App.gif");
			this.IconList.Images.SetKeyName(1, "browser.png");
			this.IconList.Images.SetKeyName(2, "Connect.gif");
			this.IconList.Images.SetKeyName(3, "Copy.gif");
			this.IconList.Images.SetKeyName(4, "CreateFolder.gif");
			this.IconList.Images.SetKeyName(5, "CreateItem.gif");
			this.IconList.Images.SetKeyName(6, "Cut.gif");
			this.IconList.Images.SetKeyName(7, "Drop.gif");
			this.IconList.Images.SetKeyName(8, "Edit.gif");
			this.IconList.Images.SetKeyName(9, "EnumErrorItems.gif");
			this.IconList.Images.SetKeyName(10, "EnumNewItems.gif");
			this.IconList.Images.SetKeyName(11, "EnumRecentItems.gif");
			this.IconList.Images.SetKeyName(12, "EnumUnreadItems.gif");
			this.IconList.Images.SetKeyName(13, "Entries.png");
			this.IconList.Images.SetKeyName(14, "Export.gif");
			this.IconList.Images.SetKeyName(15, "FindNext.gif");
			this.IconList.Images.SetKeyName(16, "FindPrev.gif");
			this.IconList.Images.SetKeyName(17, "GoBack.gif");
			this.IconList.Images.SetKeyName(18, "GoForward.gif");
			this.IconList.Images.SetKeyName(19, "GoHome.gif");
			this.IconList.Images.SetKeyName(20, "History.gif");
			this.IconList.Images.SetKeyName(21, "InsertLine.gif");
			this.IconList.Images.SetKeyName(22, "Layout.png");
			this.IconList.Images.SetKeyName(23, "Macro.gif");
			this.IconList.Images.SetKeyName(24, "Navigate.gif");
			this.IconList.Images.SetKeyName(25, "Notify.gif");
			this.IconList.Images.SetKeyName(26, "OffFeed.gif");
			this.IconList.Images.SetKeyName(27, "Option.gif");
			this.IconList.Images.SetKeyName(28, "Paste.gif");
			this.IconList.Images.SetKeyName(29, "Pin.png");
			this.IconList.Images.SetKeyName(30, "Read.gif");
			this.IconList.Images.SetKeyName(31, "Recent.png");
			this.IconList.Images.SetKeyName(32, "Redo.gif");
			this.IconList.Images.SetKeyName(33, "Refresh.png");
			this.IconList.Images.SetKeyName(34, "SearchItemAll.gif");
			this.IconList.Images.SetKeyName(35, "select.png");
			this.IconList.Images.SetKeyName(36, "Stop.gif");
			this.IconList.Images.SetKeyName(37, "Tags.gif");
			this.IconList.Images.SetKeyName(38, "ToParent.gif");
			this.IconList.Images.SetKeyName(39, "Trash.gif");
			this.IconList.Images.SetKeyName(40, "Tree.png");
			this.IconList.Images.SetKeyName(41, "Undo.gif");
			this.IconList.Images.SetKeyName(42, "Unread.gif");
			this.IconList.Images.SetKeyName(43, "WordWrap.png");
			// 
			// CommandStatus
			// 
			this.CommandStatus.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
			this.CommandStatus.Location = new System.Drawing.Point(0, 351);
			this.CommandStatus.Name = "CommandStatus";
			this.CommandStatus.ShowItemToolTips = true;
			this.CommandStatus.Size = new System.Drawing.Size(592, 22);
			this.CommandStatus.TabIndex = 7;
			// 
			// MainWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(592, 373);
			this.Controls.Add(this.TSC);
			this.Controls.Add(this.CommandStatus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(600, 300);
			this.Name = "MainWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnWindowClosing);
			this.Load += new System.EventHandler(this.OnWindowLoad);
			this.Shown += new System.EventHandler(this.OnWindowShown);
			this.Move += new System.EventHandler(this.OnWindowMove);
			this.Resize += new System.EventHandler(this.OnWindowResize);
			this.TSC.ContentPanel.ResumeLayout(false);
			this.TSC.ResumeLayout(false);
			this.TSC.PerformLayout();
			this.SP1.Panel1.ResumeLayout(false);
			this.SP1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.SP1)).EndInit();
			this.SP1.ResumeLayout(false);
			this.TAB.ResumeLayout(false);
			this.tp1.ResumeLayout(false);
			this.tp2.ResumeLayout(false);
			this.SP2.Panel1.ResumeLayout(false);
			this.SP2.Panel1.PerformLayout();
			this.SP2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.SP2)).EndInit();
			this.SP2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
