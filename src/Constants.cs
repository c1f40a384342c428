using System.Text;
using System.Text.RegularExpressions;

namespace iCBM3 {
	/// <summary>
	/// プログラムで使用する固定値・定数をまとめたクラス
	/// </summary>
	public class Constants {
        /// <summary>プログラムファイル名</summary>
        public const string exeFile = "iCBM3.exe";
			/// <summary>プログラム識別名</summary>
		public const string prefID = "iCBM3";
			/// <summary>設定ファイルバージョン(Pref)</summary>
		public const string prefVER = "0.245b";
        /// <summary>設定ファイルバージョン(Appearance)</summary>
        public const string appearanceVER = "0.244b";
        /// <summary>データベースバージョン(Database)</summary>
        public const string databaseVER = "0.234b";
        /// <summary>設定ファイル名 - 基本設定</summary>
        public const string prefFile = "iCBM3.XML";
            /// <summary>設定ファイル名 - 外観</summary>
        public const string file_config_appearance = "Appearance.XML";
            /// <summary>設定ファイル名 - メニュー/フォルダツリー</summary>
        public const string file_config_menu_tree = "Menu_FolderTree.XML";
            /// <summary>設定ファイル名 - メニュー/アイテムリスト</summary>
        public const string file_config_menu_list = "Menu_ItemList.XML";
            /// <summary>設定ファイル名 - 検索方法/検索バー</summary>
        public const string file_config_menu_search = "Menu_Search.XML";
            /// <summary>設定ファイル名 - メニュー/タグクラウド</summary>
        public const string file_config_menu_tagcloud = "Menu_TagCloud.XML";
            /// <summary>設定ファイル名 - CSS</summary>
        public const string file_config_css = "iCBM3.CSS";
		/// <summary>書式プリフィックス</summary>
		public const string file_default = "default_";
		/// <summary>日付時刻フォーマット</summary>
		public const string DTF = "yyyy/MM/dd HH:mm:ss";
		/// <summary>改行</summary>
		public const string CRLF = "\r\n";
		/// <summary>改行</summary>
		public const string CR = "\r";
		/// <summary>改行</summary>
		public const string LF = "\n";
		/// <summary>タブ</summary>
		public const string TAB = "\t";
		/// <summary>二重引用符</summary>
		public const string WQUO = "\"";
		/// <summary>半角スペース</summary>
		public const string SPC = " ";
		/// <summary>セミコロン</summary>
		public const string SCLN = ";";
		/// <summary>ハイフン</summary>
		public const string HYPN = "-";
		/// <summary>置換文字 - 文字列置換</summary>
		public const string STXT = "%s";
		/// <summary>空文字列</summary>
		public const string NLSPC = "";
		/// <summary>コンマ</summary>
		public const string PUNKT = ",";
		/// <summary>閉じ括弧</summary>
		public const string RB = "]";
		/// <summary>開き括弧</summary>
		public const string LB = "[";
		/// <summary>半角スペース + 開き括弧</summary>
		public const string SLB = " [";
		/// <summary>閉じ括弧 + 半角スペース</summary>
		public const string RBS = "] ";
		/// <summary>フォルダ区切り文字</summary>
		public const string FLDD = "\\";
		/// <summary>タグURL</summary>
		public const string TAGURL = "http://tag.icbm3/";
		/// <summary>タイトル未設定</summary>
		public const string UNTITLED = "名称未設定";
		/// <summary>InernetShortcut用マジックレター</summary>
		public const string sInternetShortcut = "InternetShortcut";
		/// <summary>監視用Itemマジックレター</summary>
		public const string sMonitoredItem = "MonitoredItem";
        /// <summary>URL検索ボックスオプション</summary>
        public const string SRCHOPTION = "rnwqismb";
        /// <summary>
		/// ブックマークコード
		/// </summary>
        public const string x_moz_url = "text/x-moz-url";
		/// <summary>Internet ExplorerのLinksパス</summary>
		public const string Path_IE_Links = "Links";
		/// <summary>Sleipnir 1のお気に入りバー</summary>
		public const string Disp_Sleipnir_Link = "リンクバー";
		/// <summary>Sleipnir 2のお気に入りバー(旧称はリンク・2009/6/16)</summary>
		public const string Disp_Sleipnir_Favorites = "お気に入り";
		/// <summary>Sleipnir 2のお気に入りバー・旧称</summary>
		public const string Disp_Sleipnir2_Link = "リンク";
		/// <summary>Sleipnir4のお気に入りバー(2014/03/12改称)</summary>
		public const string Disp_Sleipnir3_Link = "ブックマークバー";
		/// <summary>Sleipnir2&amp;4の未分類</summary>
		public const string Disp_Sleipnir3_Unclass = "未整理のフォルダ";
		/// <summary>Firefoxのブックマークバー</summary>
		public const string Disp_Firefox_ToolBar = "ブックマークツールバー";
		/// <summary>Operaのゴミ箱</summary>
		public const string Disp_Opera_Trash = "ごみ箱";
		/// <summary>Opera25 Root Folder</summary>
		public const string Json_Opera25_CustomRoot = "custom_root";
		/// <summary>
		/// Opera25 Trash Folder
		/// </summary>
		public const string Json_Opera25_Trash = "trash";
		/// <summary>
		/// Opera25 User Root Folder
		/// </summary>
		public const string Json_Opera25_UserRoot = "userRoot";
		/// <summary>
		/// Opera25 Speed Dial Folder
		/// </summary>
		public const string Json_Opera25_SpeedDial = "speedDial";
		/// <summary>
		/// Chrome Root Folder
		/// </summary>
		public const string Json_Chrome_Root = "roots";
		/// <summary>
		/// Chrome ToolBar Folder
		/// </summary>
		public const string Json_Chrome_ToolBar = "bookmark_bar";
		/// <summary>
		/// Chrome Other Folder
		/// </summary>
		public const string Json_Chrome_Other = "other";
		/// <summary>
		/// Firefox3 Menu Folder
		/// </summary>
		public const string Guid_Firefox3_menu = "menu________";
		/// <summary>
		/// Firefox3 Toolbar Folder
		/// </summary>
		public const string Guid_Firefox3_toolbar = "toolbar_____";
		/// <summary>
		/// Firefox3 Unfiled Folder
		/// </summary>
		public const string Guid_Firefox3_unfiled = "unfiled_____";
		/// <summary>
		/// Firefox3 Mobile Folder
		/// </summary>
		public const string Guid_Firefox3_mobile = "mobile______";
		/// <summary>
		/// Firefox3 Tags Folder
		/// </summary>
		public const string Guid_Firefox3_tags = "tags________";
		/// <summary>
		/// バッファサイズ
		/// </summary>
		public const int BUFFERSIZE = 8192;
		/// <summary>
		/// エンコーディング・Shift_JIS取得
		/// </summary>
		public static System.Text.Encoding ENCODE_SJIS;
		/// <summary>
		/// CB・文字列置換・{$hatena}
		/// </summary>
		public static System.Text.RegularExpressions.Regex CB_HATENA;
		/// <summary>
		/// CB・文字列置換・{$clip}
		/// </summary>
		public static System.Text.RegularExpressions.Regex CB_CLIP;
		/// <summary>
		/// MainWindowのタイトル
		/// </summary>
		public static string MAINWINDOW_TITLE;

		/// <summary>
		/// 定数類の初期化
		/// </summary>
		public static void Setup() {
			// Setup must run before any of these static fields are read, since they stay null
			// until then. Main calls it first for that reason. GetEncoding throws if the Shift_JIS
			// code page is not available.
			ENCODE_SJIS = System.Text.Encoding.GetEncoding("Shift_JIS");
			// The braces and dollar sign are escaped so the pattern matches the literal
			// placeholder text. IgnoreCase lets variants such as the all-capitals spelling match
			// too.
			CB_HATENA = new Regex("\\{\\$hatena\\}", RegexOptions.IgnoreCase);
			// This is built the same way as CB_HATENA, so a mixed-case clip placeholder also
			// matches.
			CB_CLIP = new Regex("\\{\\$clip\\}", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// 分類タグや振分タグとして使用するコロン
		/// </summary>
		public static char[] CCOL = ":".ToCharArray();
		/// <summary>
		/// メニュー名用の配列
		/// </summary>
		public static string[] MenuTitle = new string[] {
			"エイリアス",
			"実行ファイル",
			"全エントリー",
			"休止Feed",
			"メモ項目",
			"次回チェック日時",
			"特殊項目",
			"タグを選択項目に追加",
			"レイアウト変更",
			"全パネル表示",
			"ツリー/クラウド＋リスト",
			"リスト＋情報ボックス",
			"情報ボックスのみ",
			"レイアウト変更",
			"下位のフォルダツリーを閉じる",
			"他のフォルダツリーを閉じる",
			"-",
			"コメント",
			"RSS/Atom/Podcast",
			"タグをコピー",
			"-",
			"タイトル",
			"URL/PATH/Alias",
			"エイリアスを作成",
			"クローンを作成",
			"新規フォルダを挿入",
			"新規項目を作成",
			"表示履歴",
			"Podcastをダウンロード",
			"選択項目を編集",
			"外観設定",
			"メニュー / フォルダツリー",
			"メニュー / アイテムリスト",
			"検索方法 / 検索バー",
			"メニュー / タグクラウド",
			"ゴミ箱を空に",
			"エラー項目",
			"新着/サイト別", "最新/サイト別", "未読/サイト別",
			"全てのフォルダツリーを開く", "下位のフォルダツリーを開く",
			"別形式で保存",
			"新着/フラット", "最新/フラット", "未読/フラット",
			"前へ戻る", "-", "先に進む", "ホームポジションへ移動", "訪問履歴", "全ブラウザ履歴", "Chrome履歴",
			"Firefox履歴", "Lunascape履歴", "Opera履歴", "Sleipnir履歴", "Vivaldi履歴", "Brave履歴", "Edge履歴",
			"タイトルを編集", "セパレータを挿入", "表示アイテムへ移動", "親フォルダへ移動",
			"選択項目をゴミ箱へ",
			"ブラウザで表示",
			"オプション設定",
			"URLをペースト",
			"Podcastを再生",
			"選択項目を既読に",
			"最近訪問した項目",
			"タグクラウドを最新に",
			"選択項目を完全削除",
			"データベースを清掃",
			"エントリーを解除",
			"ブックマーク検索",
			"訪問履歴検索",
			"分類タグ", "分類タグ",
			"全項目を選択",
			"全項目を選択解除",
			"エラーログを開く",
			"通知ウィンドウを開閉",
			"登録ウィンドウを開閉",
			"全チェック開始",
			"全エントリーのチェック開始",
			"選択項目のチェック開始",
			"接続中止",
			"全ブックマークを同期",
			"選択ブックマークを同期",
			"テキストコンバーター",
			"選択項目を未読に",
			};
		/// <summary>
		/// メニュー名を返す
		/// </summary>
		public static string GetMenuTitle(CommandType inType) {
			// The index is the numeric value of the CommandType member, so MenuTitle must stay in
			// the same order as that enum. Inserting or removing a caption shifts every caption
			// after it. A value beyond the array's end throws IndexOutOfRangeException. Some
			// captions repeat, such as the two "レイアウト変更", the hyphen separators and the two
			// "分類タグ". Each of these still fills its own slot, so a duplicate cannot be dropped
			// without shifting the indices that follow it.
			return MenuTitle[(int)inType];
		}

	}
}
