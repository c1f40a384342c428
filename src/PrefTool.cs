/*
 * Holds every application setting as shared static fields, picks the per-user data folder from the
 * command line, and reads and writes those settings as one XML preference file. ParseCommandArg
 * must run first, because it sets path_sys_appdata and path_dir_user, and Setup and every
 * GetUserPath call build on them. Setup derives the other folder paths and copies default menus,
 * the style sheet and thumbnail images into the user folder. It then creates empty collections and
 * calls Load, falling back to the bundled defaults file and layering the user file over it. Save
 * writes the fields back in the element layout Load reads, and the path helpers convert between
 * absolute paths and placeholder forms such as {AppData}.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace iCBM3
	{
	/// <summary>
	/// All members are static, so every caller in the process shares one set of settings and one
	/// set of folder paths.
	/// </summary>
	public class PrefTool
		{
		// 設定データ
		public static Point win_pos;				// メインウィンドウの座標
		public static Size win_size;				// メインウィンドウのサイズ
		public static int pane_split1;				// 左右ペインの分割割合１
		public static int pane_split2;				// 左右ペインの分割割合２
		public static int pane_layout;				// ペインレイアウト
		public static int toolbar_dock;				// ツールバードッキング
		/// <summary>
		/// Stored in the listview element as one packed string made by XmlTool.IPack, and rebuilt
		/// by XmlTool.IUnpack when loading.
		/// </summary>
		public static int[] list_col_width;			// 項目リストビューのカラム幅
		public static int[] list_col_order;			// 項目リストビューのカラム順
		public static Size editwin_size;			// 項目編集ウィンドウのサイズ
		public static Point pwin_pos;				// ポケットウィンドウの座標
		public static bool pwin_show;				// ポケットウィンドウを表示するか
		public static bool pwin_topmost;			// ポケットウィンドウを最前面に表示するか
		public static int regex_timeout;			// 正規表現タイムアウト秒
		public static bool selected_lists_start;	// 前回開いたリストを起動時に開くか
		public static bool selected_lists_first;	// 前回開いたリストを再起動時も開くか
		/// <summary>
		/// Written as CDATA text; EscapeCData on save and UnescapeCData on load keep an embedded
		/// "]]&gt;" from ending the section early.
		/// </summary>
		public static string selected_lists;		// 前回開いたリスト
		public static bool selected_expands_start;	// 前回開いた展開アイテムを起動時に開くか
		public static string selected_expands;		// 前回開いた展開アイテム
		public static string selected_last;			// 前回選択したフォルダのパス
		public static string selected_home;			// 初期表示フォルダパス
		public static bool selected_home_start;		// 前回選択したフォルダを起動時に開くか
		public static int bookmark_max_read;		// ブックマークを読み込む最大同時アクセス数
		public static int bookmark_max_write;		// ブックマークに書き出す最大同時アクセス数
		/// <summary>
		/// Rebuilt by Load from the Bookmarks element; the first Default entry supplies the Scrap
		/// node and the first Trash entry supplies the Trash node.
		/// </summary>
		public static List<BookmarkFile> bookmarks;	// ブックマーク設定
		public static List<BrowserFile> browsers;	// ブラウザ設定
		/// <summary>
		/// Index into browsers. Setup resets it to the first browser that is both active and
		/// present when the stored index is out of range or unusable, and to -1 when no browser
		/// qualifies.
		/// </summary>
		public static int launch_browser_default;	// 既定のブラウザ
		public static int launch_send_max;			// 送る対象タブの上限
		public static string launch_send_folder;	// 送るフォルダ用タブの名前
		public static string launch_send_feed;		// 送るフィード用タブの名前
		public static bool launch_omit_doubleclick;	// ダブルクリックの開くを省略
		/// <summary>
		/// Each entry pairs a name attribute with the unescaped template text of one child of the
		/// Launcher element.
		/// </summary>
		public static List<CopyParameter> launch_formats;	// 起動時マージフォーマット設定
		public static int client_timeout;			// クライアント設定 : タイムアウト秒
		public static int client_max_connection;	// クライアント設定 : 最大同時接続数
		public static int client_max_retry;			// クライアント設定 : 最大再試行回数
		public static int client_retry_delay;		// クライアント設定 : 再試行までのディレイ秒
		public static string client_userAgent;		// クライアント設定 : ユーザーエージェント
		public static string client_headers;		// クライアント設定 : HTTPヘッダー
		public static string client_proxy;			// クライアント設定 : PROXYサーバー
		public static string client_encode;			// クライアント設定 : 文字エンコード方式
		public static int check_auto_mode;			// 更新確認 : 自動モード
		public static double check_auto_cycle;		// 更新確認 : 自動確認サイクル分
		public static string check_macro_feed;		// 更新確認 : フィード書き出しマクロ
		public static bool notify_show;				// シーケンサ設定 : 通知を実行するか
		public static bool notify_mode;				// 通知タイミング : 最小化中のみ
		public static bool notify_fullscr;			// 通知タイミング : フルスクリーン中は省略
		public static bool notify_close;			// 完了通知 : 操作完了時に注意喚起
		public static int notify_disp_time;			// シーケンサ設定 : 通知表示時間
		public static int notify_disp_delay;		// シーケンサ設定 : 連続通知遅延時間
		public static int notify_width;				// シーケンサ設定 : 表示領域の割合幅
		public static int notify_position;			// 表示位置 : 矩形と点の位置
		public static int notify_articles;			// シーケンサ設定 : 最大表示数
		public static string news_permit;			// シーケンサ設定 : お知らせ表示を行う？
													//   先頭の文字	anywhere, modifyonly, same, no
													//   条件を加える数値列	0 : 1/0 の次 , 分
		public static double news_expire;			// シーケンサ設定 : お知らせ表示の有効期間
		public static int news_disp_time;			// 連続通知設定 : 最小表示時間
		public static int news_disp_speed;			// 連続通知設定 : スクロール速度
		public static int news_disp_delay;			// 連続通知設定 : スクロール遅延時間
		public static bool news_disp_modified;		// 連続通知設定 : 更新した項目を表示
		public static bool news_disp_tooltip;		// 連続通知設定 : 不足分がＯＫならツールチップ表示
		public static int news_disp_length;			// 連続通知設定 : 文字数ＯＫなら不足分表示
		public static bool backup_enable;			// シーケンサ設定 : 自動バックアップを行うか
		public static double backup_cycle;			// シーケンサ設定 : 自動バックアップごとの時間
		public static bool backup_also;				// シーケンサ設定 : DLフォルダもバックアップ
		/// <summary>
		/// Never written to the preference file; SetNextBackupTime sets it to the current time plus
		/// backup_cycle hours.
		/// </summary>
		public static DateTime backup_next;			// シーケンサ設定 : 次の実行可能時刻
		public static string getlink_rexP;			// リンク取得 : 解析する正規表現
		public static string getlink_rexT;			// リンク取得 : 解析する正規表現
		/// <summary>
		/// Packed into one attribute by XmlTool.BPack and rebuilt by XmlTool.BUnpack, like
		/// getlink_options below.
		/// </summary>
		public static bool[] getlink_pickup;		// リンク取得 : 取得対象
		public static bool[] getlink_options;		// リンク取得 : オプション
		public static int getlink_trace;			// リンク取得 : 何階層まで追跡するか
		public static string cloud_tag_default;		// クラウド : 自動で付与するタグ一覧(スペース区切り)
		public static string cloud_tag_reject;		// クラウド : 不適切タグ一覧(スペース区切り)
		public static string cloud_tag_binder;		// クラウド : 結合タグ一覧(改行区切り)
		public static int cloud_disp_min;			// クラウド : 表示最小個数
		public static int cloud_disp_max;			// クラウド : 表示最大個数
		public static int cloud_disp_sort;			// クラウド : 並べ替え順番
		public static int export_input;				// エクスポート入力：０階層 １展開アイテム ２最後に開いた層
		public static bool export_classify;			// エクスポート出力：ファイル名を分類名にする
		public static bool export_alias;			// タグ書き出し：フィードも書き出し
		public static bool export_exclude_trash;	// タグ書き出し：ゴミ箱を除外
		public static int export_feed;				// タグ書き出し：フィード挿入（0:なし 1:自由 2:上部 3:下部）
		public static int export_seperator;			// タグ書き出し：タグ区切り（0:なし 1:固定 2:挿入）
		public static int export_comment;			// タグ書き出し：コメント挿入（0:なし 1:自由 2:上部 3:下部）
		public static int export_output;			// エクスポート出力：種類（0:HTML 1:CSV 2:TXT 3:UTF-8 4:TXT-SJIS 5:OPML）
		public static string export_parent;			// エクスポート出力：出力先フォルダ
		public static bool export_overwrite;		// エクスポート出力：上書きするか
		public static bool export_explorer;			// エクスポート出力：出力先フォルダを開く
		public static bool export_close_win;		// エクスポート出力：終了して編集ウィンドウを開く
		/// <summary>
		/// Loaded from the Copies2 element, one entry for each child that carries a name attribute.
		/// </summary>
		public static List<CopyParameter> copy_parameters;	// コピー置換設定
		public static bool editor_panel_fix;		// 編集ウィンドウ：パネルを表示したまま
		public static bool editor_word_wrap;		// 編集ウィンドウ：折り返し有無
		public static int editor_search_width;		// 編集ウィンドウ：検索パネルの領域．横幅．
		public static int editor_search_history;	// 編集ウィンドウ：検索履歴の保管個数
		/// <summary>
		/// Every child of the Editor element becomes one entry, kept in document order.
		/// </summary>
		public static List<string> editor_search_texts;	// 編集ウィンドウ：検索履歴
		public static int search_width;				// キーワードバー : 検索ボックスの領域．横幅．
		public static int search_history;			// キーワードバー : 検索履歴の保管個数
		public static int search_recent;			// キーワードバー : 再利用可能な履歴数
		/// <summary>
		/// Each child of the SearchBar element supplies a method name and the keyword text of one
		/// entry.
		/// </summary>
		public static List<SearchParameter> search_parameters;	// キーワードバー : 前回の検索語
		public static bool converter_close_win;		// テキスト変換 : 終了して編集ウィンドウを開く
		public static int converter_last_listview;	// テキスト変換 : そのとき選択していたリスト
		/// <summary>
		/// Null when the TextConverter element has no index1 attribute; Save then leaves the
		/// attribute out. converter_last_index2 behaves the same way.
		/// </summary>
		public static int[] converter_last_index1;	// テキスト変換 : そのとき選択されていたフォーマット
		public static int[] converter_last_index2;	// テキスト変換 : そのとき選択されていたマージフォーマット
		public static List<TextConverterParameter> single_converters;	// テキスト変換設定
		/// <summary>
		/// Each entry's template holds the members text of one batch element.
		/// </summary>
		public static List<CopyParameter> batch_converters;	// テキスト変換：複数選択時の擬似セット
		/// <summary>
		/// Raw "key = value" text as entered; SetDefinesDictionary stores it here for Save and
		/// parses it into defines_dic.
		/// </summary>
		public static string defines_str;			// 文字列置換のデータ・保存用
		/// <summary>
		/// Rebuilt from defines_str on every SetDefinesDictionary call and read through the
		/// GetDefined methods.
		/// </summary>
		public static Dictionary<string, string> defines_dic;	// 文字列置換のデータ・演算用
		public static bool webview2_clear_cache;	// 起動時にWebView2のキャッシュを削除する
		public static int webview2_clear_span;		// 最終クリアの経過日で削除する
		/// <summary>
		/// When the WebView2 element has no readable last attribute, Load sets this to span plus
		/// one days ago, so the clearing span already counts as elapsed.
		/// </summary>
		public static DateTime webview2_clear_last;	// 最終クリアの日付時刻
		
		/// <summary>
		/// Host name used to build url_file_html; Setup assigns it a fixed value instead of reading
		/// it from the preference file.
		/// </summary>
		public static string virtual_domain;		// ドキュメントエミュレートのドメイン
				
		// フォルダ・パス
		static string path_file_pref;				// 設定ファイルのパス
		public static string path_file_html;		// AM_Tool が書き出すHTMLファイルのパス
		public static string url_file_html;			// AM_Tool が書き出すHTMLファイルのＵＲＬ
		public static string path_file2_html;		// AM_Tool が書き出すHTMLファイルのパス（予備）
		public static string path_dir_user;			// ユーザーフォルダのパス
		public static string path_dir_thumbnails;	// サムネイルフォルダのパス
		/// <summary>
		/// Folder next to the executable holding the bundled defaults file, the default menu and
		/// style files and scrap.OPML.
		/// </summary>
		static string path_dir_default;				// デフォルトフォルダのパス
		/// <summary>
		/// Set by Load to the folder of the first Default bookmark file; GetBookmarkPath joins
		/// names onto it.
		/// </summary>
		static string path_dir_bookmark;			// ブックマークフォルダのパス
		static string path_dir_image;				// 画像フォルダのパス
		static string path_dir_script;				// スクリプトフォルダのパス
		static string path_dir_sound;				// 音声フォルダのパス
		/// <summary>
		/// Base folder that GetDefinedPath joins defined file names onto.
		/// </summary>
		static string path_dir_jsons;				// ＪＳＯＮフォルダのパス
		/// <summary>
		/// Set in ParseCommandArg rather than Setup, because the fallback user folder is built
		/// under it.
		/// </summary>
		public static string path_sys_appdata;		// ユーザーのアクセス可能なファイルフォルダ
		public static string path_sys_localdata;	// ユーザーのアクセス可能なファイルフォルダ
		public static string path_sys_favorites;	// ブラウザーのブックマークフォルダ
		/// <summary>
		/// On a 64-bit system this is the "(x86)" folder and path_sys_program64 is the plain one;
		/// on a 32-bit system both hold the same plain folder.
		/// </summary>
		public static string path_sys_program;		// Program Files フォルダ
		public static string path_sys_program64;	// Program Files(x64) フォルダ
		public static string path_file_errlog;		// エラーログファイルのパス
		public static string path_dir_webview2_cache;		// WebView2 キャッシュフォルダのパス
		public static string path_dir_webview2_extensions;	// WebView2 拡張機能フォルダのパス
		
		public static string Disp_IE_Links;

		public static FavNode Root;					// ルートノード
		/// <summary>
		/// Set by Load to the node of the first Default bookmark; a Bookmarks section without one
		/// makes Load fail.
		/// </summary>
		public static FavNode Scrap;				// スクラップノード
		/// <summary>
		/// Set by Load to the node of the first Trash bookmark; a Bookmarks section without one
		/// makes Load fail.
		/// </summary>
		public static FavNode Trash;				// ゴミ箱ノード
		/// <summary>
		/// Comma-terminated list of Config replace names Load does not handle itself, such as
		/// "define,"; Setup passes it to the second Load so those names can suppress sections.
		/// </summary>
		public static string config_replace;		// エクスポート時に優先的に置き換える設定の名前

		// ドロップ情報
		public static FavNode drop_parent;
		public static int drop_index;

		// タグクラウドの再描画が必要か
		public static bool cloud_changed = true;
		
		// コマンドライン引数のパース
		public static CommandArgData ParseCommandArg(string[] args)
			{
			// Collects the launch request; it is returned only when some argument supplied a
			// non-empty url.
			CommandArgData cad = new CommandArgData();
			Regex regex_root = new Regex(@"^(link|feed|extract|search|launch|title|method|browser)=(.+?)$", RegexOptions.IgnoreCase);
			Match match_root;
			// Name of the user subfolder: the signed-in account name unless a "/name" argument
			// replaces it.
			string tail = Environment.UserName;
			if (args.Length != 0)
				{
				// Arguments are handled in order, so a later one overwrites the title, type, url
				// or folder name set by an earlier one.
				foreach (string item in args)
					{
					// "/work" selects the user subfolder named "work"; the slash is dropped.
					if (item.StartsWith("/"))
						{
						tail = item.Substring(1);
						}
					else if ((match_root = regex_root.Match(item))
					.Success)
						{
						string key;
						// The key is lower-cased before both the switch and Enum.Parse, so
						// "LINK=x" behaves like "link=x", and the default branch succeeds only for
						// DropType members whose names are lower case.
						switch ((key = match_root.Groups[1].Value.ToLower()))
							{
							// Title, method and browser all fill the same title field, so
							// whichever comes last wins.
							case "title" :
							case "method" :
							case "browser" :
								cad.title = match_root.Groups[2].Value;
								break;
							default :
								try
									{
									// A key that is no DropType member makes Enum.Parse throw; the
									// empty catch then drops the argument and leaves type and url
									// as they were.
									cad.type = (DropType)Enum.Parse(typeof(DropType), key);
									cad.url = match_root.Groups[2].Value;
									}
								catch
									{
									}
								break;
							}
						}
					else
						{
						// A bare argument always becomes the url; when SoxTool.IsURL rejects it,
						// the type is also set to application, otherwise the type is left as it
						// was.
						if (!SoxTool.IsURL(item))
							cad.type = DropType.application;
						cad.url = item;
						}
					}
				}
			// Read before the folder choice below, because the last fallback is built under it.
			path_sys_appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			if (!Directory.Exists(path_dir_user = GetRootPath("single")))
				{
				// GetUserPath joins onto path_dir_user, which this condition has just set to the
				// users folder, so the call yields users\tail.
				if (Directory.Exists(path_dir_user = GetRootPath("users")))
					path_dir_user = GetUserPath(tail);
				else
					path_dir_user = Path.Combine(path_sys_appdata
						, string.Format("{0}\\{1}", "iCBM3", tail));
				}
			// The window title ends with the chosen folder's last name, for example "iCBM3::work"
			// or "iCBM3::single".
			Constants.MAINWINDOW_TITLE = string.Format("{0}::{1}"
				, "iCBM3"
				, Path.GetFileName(path_dir_user));
			if (cad.url.Length > 0)
				{
				// An explicit title argument is kept; otherwise the title comes from the drop
				// type, and every type besides launch and search gets a fixed placeholder name.
				if (cad.title.Length == 0)
					switch (cad.type)
						{
						case DropType.launch :
							cad.title = BrowserType.Edge.ToString();
							break;
						case DropType.search :
							cad.title = CommandType.SearchBookmark.ToString();
							break;
						default :
							cad.title = "名称未設定";
							break;
						}
				return cad;
				}
			// Without a url there is nothing to act on, so callers get null even when a "/name" or
			// title argument was given.
			return null;
			}

		// 初期化
		public static bool Setup()
			{
			// Relies on path_dir_user and path_sys_appdata, which ParseCommandArg has already set.
			path_sys_localdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			path_sys_favorites = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
			// Appending a separator before GetPathRoot yields the drive root of the system folder,
			// such as "C:\", which the Program Files paths are built on.
			string disk_top = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar);
			string tmp = "Program Files";
			if (Environment.Is64BitOperatingSystem)
				{
				path_sys_program = Path.Combine(disk_top, tmp + " (x86)");
				path_sys_program64 = Path.Combine(disk_top, tmp);
				}
			else
				path_sys_program = path_sys_program64 = Path.Combine(disk_top, tmp);
			// The user folder and its thumbnails and extensions subfolders are created on first
			// run so the copies and writes below have a target.
			if (!Directory.Exists(path_dir_user))
				Directory.CreateDirectory(path_dir_user);
			path_dir_thumbnails = GetUserPath("thumbnails");
			if (!Directory.Exists(path_dir_thumbnails))
				Directory.CreateDirectory(path_dir_thumbnails);
			path_file_pref = GetUserPath("iCBM3.XML");
			virtual_domain = "icbm3.base";
			// tmp is reused for the file name so path_file_html and url_file_html name the same
			// file.
			path_file_html = GetUserPath(tmp = "temp.html");
			url_file_html = "https://" + virtual_domain + "/" + tmp;
			path_file2_html = GetUserPath("temp2.html");
			path_dir_default = GetRootPath("default");
			path_dir_image = GetRootPath("parts\\images");
			path_dir_script = GetRootPath("parts\\scripts");
			path_dir_sound = GetRootPath("parts\\sounds");
			path_dir_jsons = GetRootPath("parts\\jsons");
			// The WebView2 cache lives under the system temp folder, not under the user folder.
			path_dir_webview2_cache = Path.Combine(Path.GetTempPath(), "webview2cache_icbm3");
			path_dir_webview2_extensions = GetUserPath("extensions");
			if (!Directory.Exists(path_dir_webview2_extensions))
				Directory.CreateDirectory(path_dir_webview2_extensions);
			path_file_errlog = GetUserPath("ErrorLog.txt");
			// Hands the existing error log path to FileTool.CreateBackup on every start.
			FileTool.CreateBackup(path_file_errlog, true);
			// With backup false these copies only fill in missing files, so menus and a style
			// sheet the user has edited are left as they are.
			CopyDefaultToUser("Menu_FolderTree.XML", false);
			CopyDefaultToUser("Menu_ItemList.XML", false);
			CopyDefaultToUser("Menu_TagCloud.XML", false);
			CopyDefaultToUser("Menu_Search.XML", false);
			CopyDefaultToUser("iCBM3.CSS", false);
			
			// Copies the named image from the skins image folder into the thumbnails folder when
			// it is absent there; the lambda writes the target path into the captured tmp
			// variable.
			Action<string> copy_thumbnails = new Action<string>((name) =>
				{
				tmp = Path.Combine(path_dir_thumbnails, name + ".png");
				if (!File.Exists(tmp))
					File.Copy(GetImagePath("skins\\" + name + ".png"), tmp);
				});
			copy_thumbnails("Capturing");
			copy_thumbnails("Failure");

			// The collections must exist before Load, which clears and fills them but never
			// creates them.
			bookmarks = new List<BookmarkFile>();
			browsers = new List<BrowserFile>();
			launch_formats = new List<CopyParameter>();
			copy_parameters = new List<CopyParameter>();
			editor_search_texts = new List<string>();
			search_parameters = new List<SearchParameter>();
			single_converters = new List<TextConverterParameter>();
			batch_converters = new List<CopyParameter>();
			defines_dic = new Dictionary<string, string>();
			config_replace = "";

			// Load returns false when the user file is missing or its id and version differ. The
			// bundled defaults are then read with the check, which also applies their Config
			// replace list. The user file is read again without the check so its values override
			// the defaults, and config_replace carries any "define" entry so the defaults'
			// definitions are kept.
			if (!Load(path_file_pref, "", true))
				{
				string dir;
				if (Load(dir = GetDefaultPath("default_iCBM3.XML"), "", true))
					Load(path_file_pref, config_replace, false);
				else
					{
					// Without a readable defaults file there is nothing to start from, so the
					// missing file is reported and Setup returns false.
					FileTool.RecordNotFoundErrorAndExit(dir);
					return false;
					}
				}
			// Example: with three browsers and a stored default of 5, or of 1 when browser 1 is
			// inactive, the loop picks the lowest index that is both active and present, or leaves
			// -1 if none is.
			if (launch_browser_default < 0
			|| launch_browser_default >= browsers.Count
			|| !browsers[launch_browser_default].Active
			|| !browsers[launch_browser_default].Exists)
				{
				launch_browser_default = -1;
				for (int i = 0; i < browsers.Count; i++)
					{
					BrowserFile br = browsers[i];
					if (br.Active && br.Exists)
						{
						launch_browser_default = i;
						break;
						}
					}
				}

			// The first backup deadline is set only when automatic backup is on; otherwise
			// backup_next keeps whatever value it had.
			if (backup_enable)
				SetNextBackupTime();//20110328
			return true;
			}

		// 設定ファイルの読み込み
		private static bool Load(string inPath, string replace, bool check)
			{
			// Stays false for a missing file, a failed id or version check, or any exception; it
			// becomes true only after every section has been read.
			bool flag = false;
			if (File.Exists(inPath))
				{
				try
					{
					XmlElement root = XmlTool.Load(inPath);
					// The check compares the root's id and version attributes with the values Save
					// writes and returns before any field is touched.
					if (check)
						{
						if (root.GetAttribute("id") != "iCBM3"
						|| root.GetAttribute("version") != "0.245b")
							return false;
						}
					XmlElement outE, outF;
					string outK, outL, outN;
					// Scratch variables shared by all sections below; each section resets the ones
					// it depends on before reading.
					string ss = null;
					outN = null;
					outL = null;
					outK = null;
					int outX = 0;
					bool outH, outP;
					outH = outP = false;
					//--------------------------------------------------
					if ((outE = root["Config"]) != null 
					&& XmlTool.GetString(ref outK, "replace", outE))
						{
						// Names are lower-cased and split on commas. A known name backs up the
						// user's copy of that file and replaces it with the default; any other
						// name is appended to config_replace with a trailing comma, so
						// "tree,define" replaces the tree menu and adds "define,".
						foreach (string item in outK.ToLower().Split(",".ToCharArray()))
							switch (item)
								{
								case "appearance" :		// 表示設定
									CopyDefaultToUser("default_Appearance.XML"
										, "Appearance.XML", true);
									break;
								case "tree" :			// ツリーメニュー設定
									CopyDefaultToUser("Menu_FolderTree.XML", true);
									break;
								case "list" :			// リストメニュー設定
									CopyDefaultToUser("Menu_ItemList.XML", true);
									break;
								case "tagcloud" :		// タグクラウドメニュー設定
									CopyDefaultToUser("Menu_TagCloud.XML", true);
									break;
								case "search" :			// 検索メニュー設定
									CopyDefaultToUser("Menu_Search.XML", true);
									break;
								case "css" :			// スタイルシート
									CopyDefaultToUser("iCBM3.CSS", true);
									break;
								default :				// 指定の外
									config_replace += string.Format("{0},", item);
									break;
								}
						}
					//--------------------------------------------------
					if ((outE = root["Layout"]) != null)
						{
						// Point and Size are structs held in static fields, so each part is set on
						// its own, and only when GetInt32 reports the attribute was read; a part
						// left out keeps its earlier value.
						if ((outF = outE["window"]) != null)
							{
							if (XmlTool.GetInt32(ref outX, "X", outF))
								win_pos.X = outX;
							if (XmlTool.GetInt32(ref outX, "Y", outF))
								win_pos.Y = outX;
							if (XmlTool.GetInt32(ref outX, "W", outF))
								win_size.Width = outX;
							if (XmlTool.GetInt32(ref outX, "H", outF))
								win_size.Height = outX;
							XmlTool.GetInt32(ref pane_split1, "split1", outF);
							XmlTool.GetInt32(ref pane_split2, "split2", outF);
							XmlTool.GetInt32(ref pane_layout, "layout", outF);
							XmlTool.GetInt32(ref toolbar_dock, "docking", outF);
							}
						if ((outF = outE["listview"]) != null)
							{
							// Column widths and order come back as int arrays through IUnpack,
							// matching the IPack strings Save writes.
							if (XmlTool.GetString(ref outK, "width", outF))
								list_col_width = XmlTool.IUnpack(outK);
							if (XmlTool.GetString(ref outK, "order", outF))
								list_col_order = XmlTool.IUnpack(outK);
							}
						if ((outF = outE["editwindow"]) != null)
							{
							if (XmlTool.GetInt32(ref outX, "W", outF))
								editwin_size.Width = outX;
							if (XmlTool.GetInt32(ref outX, "H", outF))
								editwin_size.Height = outX;
							}
						if ((outF = outE["pocketwindow"]) != null)
							{
							if (XmlTool.GetInt32(ref outX, "X", outF))
								pwin_pos.X = outX;
							if (XmlTool.GetInt32(ref outX, "Y", outF))
								pwin_pos.Y = outX;
							XmlTool.GetBoolean(ref pwin_show, "show", outF);
							XmlTool.GetBoolean(ref pwin_topmost, "topmost", outF);
							}
						}
					//--------------------------------------------------
					if ((outE = root["Regex"]) != null)
						XmlTool.GetInt32(ref regex_timeout, "timeout", outE);
					//--------------------------------------------------
					if ((outE = root["Selected"]) != null)
						{
						// Selected lists, expands, last and home are kept as CDATA text and
						// unescaped on the way in.
						if ((outF = outE["lists"]) != null)
							{
							XmlTool.GetBoolean(ref selected_lists_start, "start", outF);
							XmlTool.GetBoolean(ref selected_lists_first, "first", outF);
							selected_lists = UnescapeCData(outF.InnerText);
							}
						if ((outF = outE["expands"]) != null)
							{
							XmlTool.GetBoolean(ref selected_expands_start, "start", outF);
							selected_expands = UnescapeCData(outF.InnerText);
							}
						if ((outF = outE["last"]) != null)
							selected_last = UnescapeCData(outF.InnerText);
						if ((outF = outE["home"]) != null)
							{
							XmlTool.GetBoolean(ref selected_home_start, "start", outF);
							selected_home = UnescapeCData(outF.InnerText);
							}
						}
					//--------------------------------------------------
					if ((outE = root["Bookmarks"]) != null 
					|| (outE = root["BookmarkFile"]) != null)
						{
						// The element may be named Bookmarks or BookmarkFile; Save writes only
						// Bookmarks.
						XmlTool.GetInt32(ref bookmark_max_read, "max_read", outE);
						XmlTool.GetInt32(ref bookmark_max_write, "max_write", outE);
						// Clearing the list and resetting Scrap and Trash lets a later Load
						// replace the bookmarks from another file instead of appending to them.
						bookmarks.Clear();
						Scrap = null;
						Trash = null;
						foreach (XmlElement item in outE.ChildNodes)
							{
							// Per-entry defaults: not output, empty description and icon -1, so an
							// attribute left out takes these values rather than the previous
							// entry's.
							outP = false;
							ss = "";
							outX = -1;
							BookmarkType bt;
							BookmarkFile bf;
							// The output flag falls back to a "save" attribute when "output" is
							// absent.
							if (!XmlTool.GetBoolean(ref outP, "output", item))
								XmlTool.GetBoolean(ref outP, "save", item);
							XmlTool.GetString(ref ss, "description", item);
							XmlTool.GetInt32(ref outX, "icon", item);
							// An entry missing any of type, name, path or active is skipped
							// entirely.
							if (XmlTool.GetString(ref outK, "type", item)
							&& XmlTool.GetString(ref outL, "name", item)
							&& XmlTool.GetString(ref outN, "path", item)
							&& XmlTool.GetBoolean(ref outH, "active", item))
								{
								try
									{
									// An unknown type name makes Enum.Parse throw, and the catch
									// below then maps it to a known type or drops it.
									bt = (BookmarkType)Enum.Parse(typeof(BookmarkType), outK);
									bookmarks.Add(bf = new BookmarkFile(bt
										, outH, outP, outL, outN, ss, outX));
									switch (bt)
										{
										// The first Default entry becomes the Scrap node and sets
										// path_dir_bookmark, and a missing file is created from
										// scrap.OPML; every later Default entry is changed to
										// Scrap type, so only one Default remains.
										case BookmarkType.Default :
											if (Scrap == null)
												{
												Scrap = bf.node;
												outK = bf.FullPath;
												path_dir_bookmark = Path.GetDirectoryName(outK);
												if (!bf.Exists)
													File.Copy(GetDefaultPath("scrap.OPML"), outK);
												}
											else
												bf.type = BookmarkType.Scrap;
											break;
										case BookmarkType.Trash :
											// A second Trash entry is also changed to Scrap, so at
											// most one trash node exists. The first one's file is
											// created from scrap.OPML too, as a missing file would
											// leave the trash inactive and out of the tree.
											if (Trash == null && !bf.Exists)
												File.Copy(GetDefaultPath("scrap.OPML"), bf.FullPath);
											// Only the first Trash entry becomes the Trash node.
											if (Trash == null)
												Trash = bf.node;
											else
												bf.type = BookmarkType.Scrap;
											break;
										}
									}
								catch
									{
									// Three type names that do not parse are mapped to the _Html,
									// _SQLite and _Json members; any other unknown name drops the
									// entry.
									switch (outK)
										{
										case "Firefox" :
											bt = BookmarkType.Firefox_Html;
											break;
										case "Firefox3" :
											bt = BookmarkType.Firefox_SQLite;
											break;
										case "Firefox3J" :
											bt = BookmarkType.Firefox_Json;
											break;
										default :
											bt = BookmarkType.Default;
											break;
										}
									if (bt != BookmarkType.Default)
										bookmarks.Add(new BookmarkFile(bt, outH
											, outP, outL, outN, ss, outX));
									}
								}
							}
						// These throws reach the catch at the end of Load, so a Bookmarks section
						// without a Default or Trash entry makes the whole load fail.
						if (Scrap == null)
							throw new Exception("デフォルトスクラップが定義されていません");
						if (Trash == null)
							throw new Exception("ゴミ箱が定義されていません");
						}
					//--------------------------------------------------
					if ((outE = root["Browsers"]) != null 
					|| (outE = root["BrowserFile"]) != null)
						{
						// Browsers are rebuilt only when the section exists, so a file without it
						// keeps the list from the previous Load.
						browsers.Clear();
						foreach (XmlElement item in outE.ChildNodes)
							{
							// active starts as true, so a browser entry without that attribute
							// counts as active.
							outH = true;
							ss = "";
							BrowserType bt;
							XmlTool.GetBoolean(ref outH, "active", item);
							XmlTool.GetString(ref ss, "args", item);
							if (XmlTool.GetString(ref outK, "type", item)
							&& XmlTool.GetString(ref outL, "name", item)
							&& XmlTool.GetString(ref outN, "path", item))
								{
								// Every type name with this prefix is stored as the bare prefix,
								// so all such variants parse to one BrowserType member.
								if (outK.StartsWith("Sleipnir"))
									outK = "Sleipnir";
								// Type names that still fail to parse are dropped by the empty
								// catch.
								try
									{
									bt = (BrowserType)Enum.Parse(typeof(BrowserType), outK);
									browsers.Add(new BrowserFile(bt, outH, outL, outN, ss));
									}
								catch
									{
									}
								}
							}
						}
					//--------------------------------------------------
					if ((outE = root["Launcher"]) != null)
						{
						// The stored default index is not checked here; Setup range-checks it
						// against browsers after loading.
						XmlTool.GetInt32(ref launch_browser_default, "default", outE);
						XmlTool.GetInt32(ref launch_send_max, "max", outE);
						XmlTool.GetString(ref launch_send_folder, "folder", outE);
						XmlTool.GetString(ref launch_send_feed, "feed", outE);
						XmlTool.GetBoolean(ref launch_omit_doubleclick, "omit_doubleclick", outE);
						// Only children with a name attribute become formats; the template is
						// their unescaped element text.
						launch_formats.Clear();
						foreach (XmlElement item in outE.ChildNodes)
							{
							if (XmlTool.GetString(ref outK, "name", item))
								{
								outL = UnescapeCData(item.InnerText);
								launch_formats.Add(new CopyParameter(outK, outL));
								}
							}
						}
					//--------------------------------------------------
					if ((outE = root["Client"]) != null 
					|| (outE = root["Socket"]) != null)//221030
						{
						// The element may be named Client or Socket; these mixed-case attribute
						// names must stay in step with Save.
						XmlTool.GetInt32(ref client_timeout, "timeOut", outE);
						XmlTool.GetInt32(ref client_max_connection, "maxConnect", outE);
						XmlTool.GetInt32(ref client_max_retry, "maxRetry", outE);
						XmlTool.GetInt32(ref client_retry_delay, "delay", outE);
						// These texts are taken as written, without UnescapeCData, matching Save,
						// which writes them without EscapeCData.
						if ((outF = outE["userAgent"]) != null)
							client_userAgent = outF.InnerText;
						if ((outF = outE["headers"]) != null)
							client_headers = outF.InnerText;
						if ((outF = outE["proxy"]) != null)
							client_proxy = outF.InnerText;
						if ((outF = outE["encode"]) != null)
							client_encode = outF.InnerText;
						}
					//--------------------------------------------------
					if ((outE = root["Checker"]) != null)
						{
						XmlTool.GetInt32(ref check_auto_mode, "mode", outE);
						XmlTool.GetDouble(ref check_auto_cycle, "cycle", outE);
						if ((outF = outE["feed"]) != null)
							check_macro_feed = UnescapeCData(outF.InnerText);
						}
					//--------------------------------------------------
					if ((outE = root["Sequencer"]) != null)
						{
						if ((outF = outE["notify"]) != null)
							{
							XmlTool.GetBoolean(ref notify_show, "show", outF);
							XmlTool.GetBoolean(ref notify_mode, "minOnly", outF);
							XmlTool.GetBoolean(ref notify_fullscr, "fullScr", outF);
							XmlTool.GetBoolean(ref notify_close, "close", outF);
							XmlTool.GetInt32(ref notify_position, "position", outF);
							XmlTool.GetInt32(ref notify_disp_time, "time", outF);
							XmlTool.GetInt32(ref notify_width, "width", outF);
							XmlTool.GetInt32(ref notify_articles, "articles", outF);
							XmlTool.GetInt32(ref notify_disp_delay, "delayTime", outF);
							}
						if ((outF = outE["news"]) != null)
							{
							XmlTool.GetString(ref news_permit, "display", outF);
							XmlTool.GetDouble(ref news_expire, "expire", outF);
							XmlTool.GetInt32(ref news_disp_time, "time", outF);
							XmlTool.GetInt32(ref news_disp_speed, "scroll", outF);
							XmlTool.GetInt32(ref news_disp_delay, "delayTime", outF);
							XmlTool.GetBoolean(ref news_disp_modified, "modified", outF);
							XmlTool.GetBoolean(ref news_disp_tooltip, "tooltip", outF);
							XmlTool.GetInt32(ref news_disp_length, "length", outF);
							}
						if ((outF = outE["backup"]) != null)
							{
							XmlTool.GetBoolean(ref backup_enable, "enable", outF);
							XmlTool.GetDouble(ref backup_cycle, "cycle", outF);
							XmlTool.GetBoolean(ref backup_also, "also", outF);
							}
						}
					//--------------------------------------------------
					if ((outE = root["GetLink"]) != null)
						{
						// The pickup and options flags are packed boolean lists decoded by
						// BUnpack.
						if (XmlTool.GetString(ref outK, "pickup", outE))
							getlink_pickup = XmlTool.BUnpack(outK);
						if (XmlTool.GetString(ref outK, "options", outE))
							getlink_options = XmlTool.BUnpack(outK);
						XmlTool.GetInt32(ref getlink_trace, "trace", outE);
						// The two patterns are taken from the element text as is, without
						// unescaping, matching Save.
						if ((outF = outE["rexP"]) != null)
							getlink_rexP = outF.InnerText;
						if ((outF = outE["rexT"]) != null)
							getlink_rexT = outF.InnerText;
						}
					//--------------------------------------------------
					if ((outE = root["TagCloud"]) != null)
						{
						XmlTool.GetInt32(ref cloud_disp_min, "min", outE);
						XmlTool.GetInt32(ref cloud_disp_max, "max", outE);
						XmlTool.GetInt32(ref cloud_disp_sort, "sorting", outE);
						// Tag lists are CDATA text; per the field comments, default and reject are
						// space-separated and binder is line-separated.
						if ((outF = outE["default"]) != null)
							cloud_tag_default = UnescapeCData(outF.InnerText);
						if ((outF = outE["reject"]) != null)
							cloud_tag_reject = UnescapeCData(outF.InnerText);
						if ((outF = outE["binder"]) != null)
							cloud_tag_binder = UnescapeCData(outF.InnerText);
						}
					//--------------------------------------------------
					if ((outE = root["Copies2"]) != null)
						{
						// Copy settings are rebuilt from scratch, one per child carrying a name
						// attribute.
						copy_parameters.Clear();
						foreach (XmlElement item in outE.ChildNodes)
							{
							if (XmlTool.GetString(ref outL, "name", item))
								{
								outN = UnescapeCData(item.InnerText);
								copy_parameters.Add(new CopyParameter(outL, outN));
								}
							}
						}
					//--------------------------------------------------
					if ((outE = root["Export"]) != null)
						{
						// The numeric export codes follow the value tables in the field comments
						// above.
						XmlTool.GetInt32(ref export_input, "input", outE);
						XmlTool.GetBoolean(ref export_classify, "classify", outE);
						XmlTool.GetBoolean(ref export_alias, "alias", outE);
						XmlTool.GetBoolean(ref export_exclude_trash, "trash", outE);
						XmlTool.GetInt32(ref export_feed, "feed", outE);
						XmlTool.GetInt32(ref export_seperator, "seperator", outE);
						XmlTool.GetInt32(ref export_comment, "comment", outE);
						XmlTool.GetInt32(ref export_output, "output", outE);
						XmlTool.GetString(ref export_parent, "path", outE);
						XmlTool.GetBoolean(ref export_overwrite, "overwrite", outE);
						XmlTool.GetBoolean(ref export_explorer, "explorer", outE);
						XmlTool.GetBoolean(ref export_close_win, "close_win", outE);
						}
					//--------------------------------------------------
					if ((outE = root["Editor"]) != null)
						{
						XmlTool.GetBoolean(ref editor_panel_fix, "fix", outE);
						XmlTool.GetBoolean(ref editor_word_wrap, "wrap", outE);
						XmlTool.GetInt32(ref editor_search_width, "width", outE);
						XmlTool.GetInt32(ref editor_search_history, "history", outE);
						// The history list is rebuilt; every child element becomes one entry
						// whatever its name.
						editor_search_texts.Clear();
						foreach (XmlElement item in outE.ChildNodes)
							editor_search_texts.Add(UnescapeCData(item.InnerText));
						}
					//--------------------------------------------------
					if ((outE = root["SearchBar"]) != null 
					|| (outE = root["Keywords"]) != null)
						{
						// The element may be named SearchBar or Keywords; Save writes only
						// SearchBar.
						XmlTool.GetInt32(ref search_width, "width", outE);
						XmlTool.GetInt32(ref search_history, "history", outE);
						XmlTool.GetInt32(ref search_recent, "recent", outE);
						search_parameters.Clear();
						foreach (XmlElement item in outE.ChildNodes)
							{
							// Reset per entry so an entry with neither method nor verb passes an
							// empty string to GetSearchMethod instead of the previous entry's
							// value.
							outK = "";
							XmlTool.GetString(ref outK, "method", "verb", item);
							search_parameters.Add(new SearchParameter(SearchTool.GetSearchMethod(outK)
								, UnescapeCData(item.InnerText)));
							}
						}
					//--------------------------------------------------
					if ((outE = root["TextConverter"]) != null)
						{
						// Nulling the index arrays first means an absent attribute leaves them
						// null instead of keeping values from an earlier Load.
						converter_last_index1 = converter_last_index2 = null;
						single_converters.Clear();
						batch_converters.Clear();
						XmlTool.GetBoolean(ref converter_close_win, "closewin", outE);
						XmlTool.GetInt32(ref converter_last_listview, "listview", outE);
						if (XmlTool.GetString(ref outK, "index1", outE))
							converter_last_index1 = XmlTool.IUnpack(outK);
						if (XmlTool.GetString(ref outK, "index2", outE))
							converter_last_index2 = XmlTool.IUnpack(outK);
						// The converter entries themselves are parsed by the XmlElement overload
						// of Load.
						Load(outE, single_converters, batch_converters);
						}
					//--------------------------------------------------
					if ((outE = root["Defines4"]) != null 
					&& !replace.Contains("define"))
						SetDefinesDictionary(UnescapeCData(outE.InnerText));
					//--------------------------------------------------
					if ((outE = root["WebView2"]) != null)
						{
						XmlTool.GetBoolean(ref webview2_clear_cache, "clear", outE);
						XmlTool.GetInt32(ref webview2_clear_span, "span", outE);
						// Example: span 7 with no readable last attribute sets the last clear to
						// eight days before now, so the span already counts as passed.
						if (!XmlTool.GetString(ref outK, "last", outE)
						|| !DateTime.TryParse(outK, out webview2_clear_last))
							webview2_clear_last = DateTime.Now.AddDays(-webview2_clear_span - 1);
						}
					//--------------------------------------------------
					flag = true;
					}
				catch (Exception e)
					{
					// Any exception from parsing or from the Default and Trash checks ends here;
					// the error and input path go to FileTool.RecordErrorAndExit and flag stays
					// false.
					FileTool.RecordErrorAndExit(e, "入力="+inPath);
					}
				}
			return flag;
			}

		// テキスト変換情報の読み込み
		public static void Load(XmlElement inE
						, List<TextConverterParameter> singles
						, List<CopyParameter> batches)
			{
			// Parses the children of a TextConverter element into single converters and batch
			// sets, in the layout the XmlWriter overload of Save writes.
			XmlElement outE;
			int outX;
			bool outB, outG;
			string outN, outK, outL, outM, outO;
			foreach (XmlElement item in inE.ChildNodes)
				{
				// Reset per child so values from one entry never carry into the next.
				outG = false;
				outN = outK = "";
				if ((outE = item["name"]) != null)
					outN = UnescapeCData(outE.InnerText);
				// && binds tighter than ||, so a child is a batch when it is named "batch", or
				// when its batch attribute was read and is true.
				if (item.Name == "batch" || XmlTool.GetBoolean(ref outG, "batch", item)
				&& outG)
					{
					if ((outE = item["members"]) != null)
						outK = UnescapeCData(outE.InnerText);
					// Without a members element the batch gets an empty members string.
					batches.Add(new CopyParameter(outN, outK));
					}
				else
					{
					outX = 0;
					outB = false;
					outL = outM = outO = "";
					if ((outE = item["output"]) != null)
						{
						XmlTool.GetBoolean(ref outB, "bind", outE);
						// Non-numeric output text makes TryParse leave outX at 0.
						Int32.TryParse(outE.InnerText, out outX);
						}
					// A bound converter has no input text; Save skips writing it under the same
					// flag, so outK stays empty here.
					if (!outB)
						{
						if ((outE = item["input"]) != null)
							outK = UnescapeCData(outE.InnerText);
						}
					if ((outE = item["search"]) != null)
						outL = UnescapeCData(outE.InnerText);
					if ((outE = item["replace"]) != null)
						outM = UnescapeCData(outE.InnerText);
					if ((outE = item["function"]) != null)
						outO = UnescapeCData(outE.InnerText);
					singles.Add(new TextConverterParameter(outN, outB, outX
						, outK, outL, outM, outO));
					}
				}
			}

		// 設定ファイルの保存
		public static void Save()
			{
			// Rewrites the whole preference file at the path Setup chose.
			XmlTextWriter stream = new XmlTextWriter(path_file_pref, System.Text.Encoding.UTF8);
			stream.Formatting = Formatting.Indented;
			stream.WriteStartDocument();
			// The id and version written here are the values Load's check demands when this file
			// is read back.
			stream.WriteStartElement("pref");
			stream.WriteAttributeString("id", "iCBM3");
			stream.WriteAttributeString("version", "0.245b");
			//--------------------------------------------------
			stream.WriteStartElement("Layout");
			// No Config element is written, so replace requests come only from the defaults file
			// or a hand-edited user file.
			stream.WriteStartElement("window");
			stream.WriteAttributeString("X", win_pos.X.ToString());
			stream.WriteAttributeString("Y", win_pos.Y.ToString());
			stream.WriteAttributeString("W", win_size.Width.ToString());
			stream.WriteAttributeString("H", win_size.Height.ToString());
			stream.WriteAttributeString("split1", pane_split1.ToString());
			stream.WriteAttributeString("split2", pane_split2.ToString());
			stream.WriteAttributeString("layout", pane_layout.ToString());
			stream.WriteAttributeString("docking", toolbar_dock.ToString());
			stream.WriteEndElement();
			stream.WriteStartElement("listview");
			// Arrays are packed into single attributes with IPack, which Load reverses with
			// IUnpack.
			stream.WriteAttributeString("width", XmlTool.IPack(list_col_width));
			stream.WriteAttributeString("order", XmlTool.IPack(list_col_order));
			stream.WriteEndElement();
			stream.WriteStartElement("editwindow");
			stream.WriteAttributeString("W", editwin_size.Width.ToString());
			stream.WriteAttributeString("H", editwin_size.Height.ToString());
			stream.WriteEndElement();
			stream.WriteStartElement("pocketwindow");
			stream.WriteAttributeString("X", pwin_pos.X.ToString());
			stream.WriteAttributeString("Y", pwin_pos.Y.ToString());
			stream.WriteAttributeString("show", pwin_show.ToString());
			stream.WriteAttributeString("topmost", pwin_topmost.ToString());
			stream.WriteEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Regex");
			stream.WriteAttributeString("timeout", regex_timeout.ToString());
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Selected");
			stream.WriteStartElement("lists");
			stream.WriteAttributeString("start", selected_lists_start.ToString());
			stream.WriteAttributeString("first", selected_lists_first.ToString());
			// Each EscapeCData here is undone by UnescapeCData in Load.
			stream.WriteCData(EscapeCData(selected_lists));
			stream.WriteEndElement();
			stream.WriteStartElement("expands");
			stream.WriteAttributeString("start", selected_expands_start.ToString());
			stream.WriteCData(EscapeCData(selected_expands));
			stream.WriteEndElement();
			stream.WriteStartElement("last");
			stream.WriteCData(EscapeCData(selected_last));
			stream.WriteEndElement();
			stream.WriteStartElement("home");
			stream.WriteAttributeString("start", selected_home_start.ToString());
			stream.WriteCData(EscapeCData(selected_home));
			stream.WriteEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Bookmarks");
			stream.WriteAttributeString("max_read", bookmark_max_read.ToString());
			stream.WriteAttributeString("max_write", bookmark_max_write.ToString());
			// Each bookmark stores its SimplePath rather than its full path, plus the flags and
			// fields Load requires.
			foreach (BookmarkFile item in bookmarks)
				{
				stream.WriteStartElement("bookmark");
				stream.WriteAttributeString("type", item.type.ToString());
				stream.WriteAttributeString("active", item.Active.ToString());
				stream.WriteAttributeString("output", item.Output.ToString());
				stream.WriteAttributeString("name", item.Name);
				stream.WriteAttributeString("path", item.SimplePath);
				stream.WriteAttributeString("description", item.Comment);
				stream.WriteAttributeString("icon", item.Icon.ToString());
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Browsers");
			foreach (BrowserFile item in browsers)
				{
				stream.WriteStartElement("browser");
				stream.WriteAttributeString("type", item.type.ToString());
				stream.WriteAttributeString("active", item.Active.ToString());
				stream.WriteAttributeString("name", item.Name);
				stream.WriteAttributeString("path", item.SimplePath);
				stream.WriteAttributeString("args", item.args);
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Launcher");
			stream.WriteAttributeString("default", launch_browser_default.ToString());
			stream.WriteAttributeString("max", launch_send_max.ToString());
			stream.WriteAttributeString("folder", launch_send_folder);
			stream.WriteAttributeString("feed", launch_send_feed);
			stream.WriteAttributeString("omit_doubleclick", launch_omit_doubleclick.ToString());
			// Launch formats go out as "format" elements; Load takes any child with a name
			// attribute.
			foreach (CopyParameter item in launch_formats)
				{
				stream.WriteStartElement("format");
				stream.WriteAttributeString("name", item.name);
				stream.WriteCData(EscapeCData(item.template));
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Client");
			stream.WriteAttributeString("timeOut", client_timeout.ToString());
			stream.WriteAttributeString("maxConnect", client_max_connection.ToString());
			stream.WriteAttributeString("maxRetry", client_max_retry.ToString());
			stream.WriteAttributeString("delay", client_retry_delay.ToString());
			stream.WriteStartElement("userAgent");
			// userAgent and headers go into CDATA without EscapeCData, matching Load, while proxy
			// and encode are plain element text escaped by the writer.
			stream.WriteCData(client_userAgent);
			stream.WriteEndElement();
			stream.WriteStartElement("headers");
			stream.WriteCData(client_headers);
			stream.WriteEndElement();
			stream.WriteElementString("proxy", client_proxy);
			stream.WriteElementString("encode", client_encode);
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Checker");
			stream.WriteAttributeString("mode", check_auto_mode.ToString());
			stream.WriteAttributeString("cycle", check_auto_cycle.ToString());
			stream.WriteStartElement("feed");
			stream.WriteCData(EscapeCData(check_macro_feed));
			stream.WriteEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Sequencer");
			stream.WriteStartElement("notify");
			stream.WriteAttributeString("show", notify_show.ToString());
			stream.WriteAttributeString("minOnly", notify_mode.ToString());
			stream.WriteAttributeString("fullScr", notify_fullscr.ToString());
			stream.WriteAttributeString("close", notify_close.ToString());
			stream.WriteAttributeString("position", notify_position.ToString());
			stream.WriteAttributeString("time", notify_disp_time.ToString());
			stream.WriteAttributeString("width", notify_width.ToString());
			stream.WriteAttributeString("articles", notify_articles.ToString());
			stream.WriteAttributeString("delayTime", notify_disp_delay.ToString());
			stream.WriteEndElement();
			stream.WriteStartElement("news");
			stream.WriteAttributeString("display", news_permit.ToString());
			stream.WriteAttributeString("expire", news_expire.ToString());
			stream.WriteAttributeString("time", news_disp_time.ToString());
			stream.WriteAttributeString("scroll", news_disp_speed.ToString());
			stream.WriteAttributeString("delayTime", news_disp_delay.ToString());
			stream.WriteAttributeString("modified", news_disp_modified.ToString());
			stream.WriteAttributeString("tooltip", news_disp_tooltip.ToString());
			stream.WriteAttributeString("length", news_disp_length.ToString());
			stream.WriteEndElement();
			stream.WriteStartElement("backup");
			stream.WriteAttributeString("enable", backup_enable.ToString());
			stream.WriteAttributeString("cycle", backup_cycle.ToString());
			stream.WriteAttributeString("also", backup_also.ToString());
			stream.WriteEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("GetLink");
			stream.WriteAttributeString("pickup", XmlTool.BPack(getlink_pickup));
			stream.WriteAttributeString("options", XmlTool.BPack(getlink_options));
			stream.WriteAttributeString("trace", getlink_trace.ToString());
			stream.WriteStartElement("rexP");
			stream.WriteCData(getlink_rexP);
			// WriteFullEndElement always writes a separate closing tag.
			stream.WriteFullEndElement();
			stream.WriteStartElement("rexT");
			stream.WriteCData(getlink_rexT);
			stream.WriteFullEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("TagCloud");
			stream.WriteAttributeString("min", cloud_disp_min.ToString());
			stream.WriteAttributeString("max", cloud_disp_max.ToString());
			stream.WriteAttributeString("sorting", cloud_disp_sort.ToString());
			stream.WriteStartElement("default");
			stream.WriteCData(EscapeCData(cloud_tag_default));
			stream.WriteFullEndElement();
			stream.WriteStartElement("reject");
			stream.WriteCData(EscapeCData(cloud_tag_reject));
			stream.WriteFullEndElement();
			stream.WriteStartElement("binder");
			stream.WriteCData(EscapeCData(cloud_tag_binder));
			stream.WriteFullEndElement();
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Copies2");
			foreach (CopyParameter item in copy_parameters)
				{
				stream.WriteStartElement("copy");
				stream.WriteAttributeString("name", item.name);
				stream.WriteCData(EscapeCData(item.template));
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Export");
			stream.WriteAttributeString("input", export_input.ToString());
			stream.WriteAttributeString("classify", export_classify.ToString());
			stream.WriteAttributeString("alias", export_alias.ToString());
			stream.WriteAttributeString("trash", export_exclude_trash.ToString());
			stream.WriteAttributeString("feed", export_feed.ToString());
			stream.WriteAttributeString("seperator", export_seperator.ToString());
			stream.WriteAttributeString("comment", export_comment.ToString());
			stream.WriteAttributeString("output", export_output.ToString());
			stream.WriteAttributeString("path", export_parent);
			stream.WriteAttributeString("overwrite", export_overwrite.ToString());
			stream.WriteAttributeString("explorer", export_explorer.ToString());
			stream.WriteAttributeString("close_win", export_close_win.ToString());
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("Editor");
			stream.WriteAttributeString("fix", editor_panel_fix.ToString());
			stream.WriteAttributeString("wrap", editor_word_wrap.ToString());
			stream.WriteAttributeString("width", editor_search_width.ToString());
			stream.WriteAttributeString("history", editor_search_history.ToString());
			foreach (string item in editor_search_texts)
				{
				stream.WriteStartElement("param");
				stream.WriteCData(EscapeCData(item));
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("SearchBar");
			stream.WriteAttributeString("width", search_width.ToString());
			stream.WriteAttributeString("history", search_history.ToString());
			stream.WriteAttributeString("recent", search_recent.ToString());
			foreach (SearchParameter item in search_parameters)
				{
				stream.WriteStartElement("param");
				stream.WriteAttributeString("method", SearchTool.SetSearchMethod(item));
				stream.WriteCData(EscapeCData(item.keyword));
				stream.WriteEndElement();
				}
			stream.WriteEndElement();
			//--------------------------------------------------
			Save(stream, single_converters, batch_converters, true);
			//--------------------------------------------------
			stream.WriteStartElement("Defines4");
			// Only the raw defines text is saved; the dictionary is rebuilt from it on the next
			// load.
			stream.WriteCData(EscapeCData(defines_str));
			stream.WriteFullEndElement();
			//--------------------------------------------------
			stream.WriteStartElement("WebView2");
			stream.WriteAttributeString("clear", webview2_clear_cache.ToString());
			stream.WriteAttributeString("span", webview2_clear_span.ToString());
			// Fixed date format that DateTime.TryParse in Load reads back.
			stream.WriteAttributeString("last", webview2_clear_last.ToString("yyyy/MM/dd HH:mm:ss"));
			stream.WriteEndElement();
			//--------------------------------------------------
			stream.WriteFullEndElement();
			// The full end element above closes the pref root before the document ends.
			stream.WriteEndDocument();
			// Closing flushes the writer and releases the file.
			stream.Close();
			}

		// テキスト変換設定を書き込む
		public static void Save(XmlWriter inXW
								, List<TextConverterParameter> singles
								, List<CopyParameter> batches
								, bool with)
			{
			// Writes one TextConverter element. The main Save passes with as true to add the
			// last-selection attributes; with false gives only the converter lists.
			inXW.WriteStartElement("TextConverter");
			if (with)
				{
				inXW.WriteAttributeString("closewin", converter_close_win.ToString());
				inXW.WriteAttributeString("listview", converter_last_listview.ToString());
				// Null index arrays are left out, which Load reads back as null.
				if (converter_last_index1 != null)
					inXW.WriteAttributeString("index1", XmlTool.IPack(converter_last_index1));
				if (converter_last_index2 != null)
					inXW.WriteAttributeString("index2", XmlTool.IPack(converter_last_index2));
				}
			foreach (TextConverterParameter data in singles)
				{
				inXW.WriteStartElement("single");
				inXW.WriteStartElement("name");
				inXW.WriteCData(EscapeCData(data.name));
				inXW.WriteEndElement();
				// The output element carries the bind flag as an attribute and the output number
				// as text, the two values Load pulls from it.
				inXW.WriteStartElement("output");
				inXW.WriteAttributeString("bind", data.bind.ToString());
				inXW.WriteString(data.output.ToString());
				inXW.WriteEndElement();
				// Input is written only for unbound converters, matching Load, which reads it only
				// when bind is false.
				if (!data.bind)
					{
					inXW.WriteStartElement("input");
					inXW.WriteCData(EscapeCData(data.input));
					inXW.WriteEndElement();
					}
				inXW.WriteStartElement("search");
				inXW.WriteCData(EscapeCData(data.search));
				inXW.WriteEndElement();
				inXW.WriteStartElement("replace");
				inXW.WriteCData(EscapeCData(data.replace));
				inXW.WriteEndElement();
				inXW.WriteStartElement("function");
				inXW.WriteCData(EscapeCData(data.function));
				inXW.WriteEndElement();
				inXW.WriteEndElement();
				}
			// Batches follow the singles; Load tells them apart by the element name "batch".
			foreach (CopyParameter data in batches)
				{
				inXW.WriteStartElement("batch");
				inXW.WriteStartElement("name");
				inXW.WriteCData(EscapeCData(data.name));
				inXW.WriteEndElement();
				inXW.WriteStartElement("members");
				inXW.WriteCData(EscapeCData(data.template));
				inXW.WriteEndElement();
				inXW.WriteEndElement();
				}
			inXW.WriteFullEndElement();
			}

		// 文字列からCDATAを表現する文字列に変換
		public static string EscapeCData(string inText)
			{
			// Example: "a]]>b" becomes "a]]\>b", so the text cannot end its CDATA section early.
			return inText.Replace("]]>", @"]]\>");
			}

		// CDATAを表現する文字列から文字列に変換
		public static string UnescapeCData(string inText)
			{
			// Reverses EscapeCData by turning every "]]\>" back into "]]>".
			return inText.Replace("]]"+"\\"+">", "]]"+">");
			}

		// デフォルト標準ファイルをユーザーフォルダにコピーする
		private static void CopyDefaultToUser(string nameS, bool backup)
			{
			// Uses the same file name for source and target.
			CopyDefaultToUser(nameS, nameS, backup);
			}
		/// <summary>
		/// Copies a default file into the user folder as nameD. With backup false an existing user
		/// file is left alone; with backup true it is first passed to FileTool.CreateBackup and the
		/// default is then copied.
		/// </summary>
		private static void CopyDefaultToUser(string nameS, string nameD, bool backup)
			{
			string inPath = GetDefaultPath(nameS);
			// A missing default file is reported through FileTool.RecordNotFoundErrorAndExit.
			if (!File.Exists(inPath))
				FileTool.RecordNotFoundErrorAndExit(inPath);
			string outPath = GetUserPath(nameD);
			bool exists = File.Exists(outPath);
			if (backup)
				{
				if (exists)
					FileTool.CreateBackup(outPath, true);
				}
			else
				{
				if (exists)
					return;
				}
			File.Copy(inPath, outPath);
			}

		// パスが親フォルダのパスを含んでいれば、含んでいる部分を削除する
		private static string InDirName(string inPath, string inParent)
			{
			// Example: parent "D:\app\parts\scripts" and path "D:\app\parts\scripts\a\b.js" give
			// "a\b.js", and a path outside the parent comes back unchanged. The added backslash
			// keeps a sibling such as "scripts2" from matching.
			string dirName = inParent + "\\";
			if (!inPath.StartsWith(dirName))
				return inPath;
			return inPath.Substring(dirName.Length);
			}

		// フォルダのパスを決定する
		public static string GetRootPath(string inName)
			{
			// Folders under the executable's folder, shared by all users.
			return Path.Combine(Application.StartupPath, inName);
			}
		/// <summary>
		/// Joins onto path_dir_user, so the result depends on the folder ParseCommandArg chose.
		/// </summary>
		public static string GetUserPath(string inName)
			{
			return Path.Combine(path_dir_user, inName);
			}

		// アプリケーションフォルダのデータ・ファイルのパスをルートフォルダ名付きにして返す
		public static string InUserDirName(string inPath)
			{
			// Returns the path relative to the user folder, or unchanged when it lies outside.
			return InDirName(inPath, path_dir_user);
			}
		/// <summary>
		/// Joins onto path_dir_default, which Setup sets.
		/// </summary>
		public static string GetDefaultPath(string inName)
			{
			return Path.Combine(path_dir_default, inName);
			}
		public static string GetBookmarkPath(string inName)
			{
			// Joins onto path_dir_bookmark, which Load sets only when it sees a Default bookmark.
			return Path.Combine(path_dir_bookmark, inName);
			}
		public static string GetScriptPath(string inName)
			{
			return Path.Combine(path_dir_script, inName);
			}
		public static string InScriptDirName(string inPath)
			{
			return InDirName(inPath, path_dir_script);
			}
		public static string GetImagePath(string inName)
			{
			return Path.Combine(path_dir_image, inName);
			}
		public static string InImageDirName(string inPath)
			{
			return InDirName(inPath, path_dir_image);
			}
		public static string GetSoundsPath(string inName)
			{
			return Path.Combine(path_dir_sound, inName);
			}

		// 次にバックアップを実行可能な時刻を決める
		public static void SetNextBackupTime()
			{
			// The cycle counts hours: 1.5 at 10:00 gives 11:30.
			backup_next = DateTime.Now.AddHours(backup_cycle);
			}

		// 文字列置換設定を設定・保存用と演算用に分割する
		public static void SetDefinesDictionary(string inText)
			{
			// Keeps the raw text for Save and rebuilds the dictionary from scratch, so keys
			// removed from the text disappear. Example: "width = 300" stores key "width" with
			// value "300".
			defines_str = inText;
			defines_dic.Clear();
			Regex regex = new Regex(@"^(\w+)[^\S\r\n]*=[^\S\r\n]*(.+?)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			// Multiline makes ^ and $ match at each line, so every "key = value" line becomes one
			// entry. Value lines with CR endings keep the CR until Trim removes it. A key that
			// appears twice keeps its last value.
			for (Match match = regex.Match(defines_str); match.Success; match = match.NextMatch())
				defines_dic[match.Groups[1].Value] = match.Groups[2].Value.Trim();
			}

		// 置換文字自由変数の値を文字列で返す
		public static string GetDefinedString(string key)
			{
			// A missing key yields an empty string, which the typed getters below treat as unset.
			if (!defines_dic.ContainsKey(key))
				return "";
			return defines_dic[key];
			}

		// 置換文字自由変数の値を整数で返す
		public static int GetDefinedInteger(string key)
			{
			// A missing key returns -1, but a value that is not an integer returns 0, because
			// TryParse sets its output to 0 on failure; "abc" gives 0 and an absent key gives -1.
			int att = -1;
			string att_s;
			if ((att_s = GetDefinedString(key)) != "")
				Int32.TryParse(att_s, out att);
			return att;
			}

		// 置換文字自由変数の値を論理値で返す
		public static bool GetDefinedBoolean(string key)
			{
			// Both a missing key and an unparsable value give false, since TryParse also writes
			// false on failure.
			bool att = false;
			string att_s;
			if ((att_s = GetDefinedString(key)) != "")
				Boolean.TryParse(att_s, out att);
			return att;
			}

		// 置換文字自由変数の値をファイル名として返す
		public static string GetDefinedPath(string key)
			{
			string att = "";
			// A set value is joined with the JSON folder. A missing key yields an empty string.
			if ((att = GetDefinedString(key)) != "")
				att = Path.Combine(path_dir_jsons, att);
			return att;
			}

		// フルパスの登録をする
		public static string SimplifyPath(string inPath)
			{
			// Only the first matching folder branch applies, and afterwards every occurrence of
			// the account name is replaced as well.
			string temp = inPath;
			// Favorites is tested only when non-empty, since an empty string is contained in every
			// path and would always match.
			if (path_sys_favorites.Length > 0 && temp.Contains(path_sys_favorites))
				temp = temp.Replace(path_sys_favorites, "{Favorites}");
			else if (temp.Contains(path_sys_localdata))
				temp = temp.Replace(path_sys_localdata, "{LocalData}");
			else if (temp.Contains(path_sys_appdata))
				{
				// A profile folder of the form ...\Profiles\x1y2.work\ becomes {MozData:work}\,
				// and the AppData prefix in front of it is removed, so
				// "<AppData>\...\Profiles\x1y2.work\file" ends up as "{MozData:work}\file".
				Regex regex = new Regex(@"\\Mozilla\\Firefox\\Profiles\\[^.]+\.(.+?)\\");
				if (regex.Match(temp).Success)
					temp = regex.Replace(temp, @"{MozData:$1}\").Replace(path_sys_appdata, "");
				else
					temp = temp.Replace(path_sys_appdata, "{AppData}");
				}
			else if (Environment.Is64BitOperatingSystem)
				{
				// The "(x86)" folder is tested first because its path contains the plain Program
				// Files path; the other order would turn "C:\Program Files (x86)\x" into
				// "{ProgramFiles64} (x86)\x".
				if (temp.Contains(path_sys_program))
					temp = temp.Replace(path_sys_program, "{ProgramFiles}");
				else if (temp.Contains(path_sys_program64))
					temp = temp.Replace(path_sys_program64, "{ProgramFiles64}");
				}
			else
				{
				if (temp.Contains(path_sys_program))
					temp = temp.Replace(path_sys_program, "{ProgramFiles}");
				}
			if (temp.Contains(Environment.UserName))
				temp = temp.Replace(Environment.UserName, "{UserName}");
			return temp;
			}

		// フルパスの置換をする
		public static string AbsolutePath(string inPath)
			{
			// Reverses SimplifyPath: each known {name} becomes its folder, and unknown names keep
			// their braces. Then every "?" becomes the drive letter of the startup folder, so
			// "?:\tools\a.exe" on a program run from D: gives "D:\tools\a.exe".
			return Regex.Replace(inPath, @"\{(.+?)\}"
				, new MatchEvaluator
				(
				(Match m) =>
					{
					string name;
					switch (name = m.Groups[1].Value)
						{
						case "Favorites" :
							return PrefTool.path_sys_favorites;
						case "LocalData" :
							return PrefTool.path_sys_localdata;
						case "AppData" :
							return PrefTool.path_sys_appdata;
						case "ProgramFiles" :
							return PrefTool.path_sys_program;
						case "ProgramFiles64" :
							return PrefTool.path_sys_program64;
						case "UserName" :
							return Environment.UserName;
						default :
							// "MozData:" is 8 characters; the rest is the profile name, and
							// "{MozData:}" passes an empty name, which selects the install default
							// profile.
							if (name.StartsWith("MozData:"))
								return GetMozData(name.Substring(8));
							break;
						}
					return m.Value;
					}
				)
				).Replace("?", Application.StartupPath.Substring(0, 1));
			}

		// MozillaのProfileの置換をする
		private static string GetMozData(string inName)
			{
			IniFileTool theIni;
			// The profile list is read from profiles.ini under a fixed AppData subfolder; when
			// that file is missing the result is an empty string.
			string root = Path.Combine(path_sys_appdata, @"Mozilla\Firefox");
			string path = Path.Combine(root, "profiles.ini");
			if (File.Exists(path))
				{
				theIni = new IniFileTool(path);
				string[] sections = theIni.GetSections();
				string match;
				string dir;
				// An empty name takes the Default key of the first section whose name starts with
				// "Install". Any other name takes the Path key of the first "Profile" section
				// whose Name equals it.
				if (inName.Length == 0)
					{
					match = Array.Find<string>(sections
					, delegate(string x)
						{
						return x.StartsWith("Install");
						});
					dir = theIni.ReadString(match, "Default");
					}
				else
					{
					match = Array.Find<string>(
						Array.FindAll<string>(sections
						, delegate(string x)
							{
							return x.StartsWith("Profile");
							})
						, delegate(string x)
							{
							return (theIni.ReadString(x, "Name") == inName);
							});
					dir = theIni.ReadString(match, "Path");
					}
				// The ini file uses forward slashes, so they are converted before the path is
				// joined onto the folder holding the ini file.
				return Path.Combine(root, dir.Replace("/", "\\"));
				}
			return "";
			}

		// タグクラウドを再描画させる
		public static void ChangeTagCloud()
			{
			// Only raises the shared flag; the redraw itself happens wherever cloud_changed is
			// read.
			cloud_changed = true;
			}
		}
	}
