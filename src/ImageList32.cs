/*
 * Loads item icon images from the "items" image folder into one shared ImageList, grouped by item
 * kind, and turns node kinds, node states and search commands into list indexes or Image objects.
 * Setup must run before any other member, because every method reads the static iconList and range
 * table that it fills. Each group is a contiguous run of list indexes, and range records where
 * each run starts and how many images it holds. GetIconIndex picks a group from a type, and
 * ReduceIndex folds a node's stored icon number into that group's size.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3
{
	public class ImageList32
	{
		/// <summary>
		/// Shared list handed in by Setup; null until Setup runs.
		/// </summary>
		static ImageList iconList	= null;
		/// <summary>
		/// Total image count once all ten groups are loaded, including any images the list already
		/// held.
		/// </summary>
		static int       iconLimit  = 0;
		/// <summary>
		/// One row per group, numbered in Setup's load order; column 0 is the group's first list
		/// index and column 1 its image count.
		/// </summary>
		static int[,]    range      = null;

		/*
         * アイコンの読み込み
         * */
		public static void Setup(ImageList inList) {
			iconList = inList;
			range = new int[10, 2];
			// Call order fixes the group numbers (Scrap 0 through Podcast 9) that IconRange and
			// GetIconIndex use, so reordering these calls moves every group.
			LoadItemIcon(0, "Scrap");
			LoadItemIcon(1, "Bookmark");
			LoadItemIcon(2, "Folder");
			LoadItemIcon(3, "Feed");
			LoadItemIcon(4, "Item");
			LoadItemIcon(5, "Check");
			LoadItemIcon(6, "Memo");
			LoadItemIcon(7, "Article");
			LoadItemIcon(8, "Alias");
			LoadItemIcon(9, "Podcast");
			iconLimit = iconList.Images.Count;
		}

		public static ImageList IconList {
			get { return iconList; }
		}

        public static void DrawIcon(Graphics g, int index, int x, int y) {
			// Draws at the list's configured image size, whatever size the source file had.
			iconList.Draw(g, x, y, iconList.ImageSize.Width, iconList.ImageSize.Height, index);
		}

		public static Image LoadImage(string inName) {
			string iPath = PrefTool.GetImagePath(inName);
			// A missing file gives a 1×1 bitmap instead of null, so callers always get an Image.
			if (File.Exists(iPath) == false) return new Bitmap(1, 1);
			return Image.FromFile(iPath.Replace('\\', Path.DirectorySeparatorChar));
		}

		public static Image LoadImageOrIcon(string inName) {
			Image rc = null;
			// An empty name gives null. A dot after the first character means a file: .ico names
			// are read from the favicons subfolder at 16×16, and other names from the image
			// folder. A missing file also gives null. A name with no dot, or one that starts with
			// a dot, is parsed as an IconType member. An unknown member makes Enum.Parse throw,
			// the catch swallows it, and the result is null.
			if (inName.Length > 0) {
				if (inName.IndexOf('.') > 0) {
					bool isIcon = inName.EndsWith(".ico", StringComparison.CurrentCultureIgnoreCase);
					string iPath = PrefTool.GetImagePath(isIcon ? string.Format("favicons\\{0}", inName) : inName);
					if (File.Exists(iPath)) {
						if (isIcon) rc = new Icon(iPath, 16, 16).ToBitmap();
						else rc = Image.FromFile(iPath.Replace('\\', Path.DirectorySeparatorChar));
					}
				} else {
					try {
						rc = GetImage((IconType)Enum.Parse(typeof(IconType), inName));
					} catch {}
				}
			}
			return rc;
		}
		/*
         * プライマリ・アイコンの読み込み
         * */
		static void LoadItemIcon(int index, string inPattern) {
			// The group's start is recorded before its files are appended, so it equals the list
			// count at this point.
			range[index, 0] = iconList.Images.Count;
			// Matches "<pattern>_*.*" in the items folder; a group with no matching files gets a
			// count of 0.
			string[] pathes = Directory.GetFiles(PrefTool.GetImagePath("items"), string.Format("{0}_*.*", inPattern));
			foreach (string iPath in pathes) {
				iconList.Images.Add(Image.FromFile(iPath.Replace('\\', Path.DirectorySeparatorChar)));
			}
			range[index, 1] = iconList.Images.Count - range[index, 0];
		}
		/*
         * アイコン取得
         * */
		public static Image GetImage(IconType inType) {
			return GetImage((int)inType);
		}
		/*
         * アイコン取得
         * */
		public static Image GetImage(int index) {
			try {
				// A negative index means no icon and gives null. An index past the end throws, and
				// the exception goes with the index to FileTool.RecordErrorAndExit.
				return (index < 0 ? null : iconList.Images[index]);
			} catch (Exception ex) {
				FileTool.RecordErrorAndExit(ex, string.Format("追加情報 index = {0}", index));
				return null;
			}
		}
		/*
         * アイコンの使用する範囲(プライマリ boss - アイコン参照用 icon)
         * */
		public static int[] IconRange(FavType type) {
			// Types not listed keep group 0, the Scrap group. Feed_OFF shares the feed group here,
			// although GetIconIndex gives it a fixed index.
			int boss = 0;
			switch (type) {
				case FavType.Scrap:                      boss = 0; break;
				case FavType.Bookmark:                   boss = 1; break;
				case FavType.Folder: case FavType.OPML:  boss = 2; break;
				case FavType.Feed:      case FavType.Feed_ON: case FavType.Feed_OFF: boss = 3; break;
				case FavType.Item:                       boss = 4; break;
				case FavType.Check:                      boss = 5; break;
				case FavType.Memo:                       boss = 6; break;
				case FavType.Article:                    boss = 7; break;
				case FavType.Alias:                      boss = 8; break;
				case FavType.Podcast:                    boss = 9; break;
			}
			// Returns {start, end}, where end is exclusive. Example: a Bookmark group starting at
			// 5 with 3 images gives {5, 8}.
			int[] rc = new int[] { range[boss, 0], (range[boss, 0] + range[boss, 1]) };
			return rc;
		}
		/*
         * アイコンのインデックス正規化 index = boss icon = id
         * */
		public static int ReduceIndex(int index, int icon) {
			// An empty group returns 0, which avoids a modulo by zero. Example: a count of 3 and
			// an icon of 7 give 1. A negative icon gives a remainder of zero or below, because C#
			// % keeps the dividend's sign.
			if (range[index, 1] <= 0) return 0;
			return (icon % range[index, 1]);
		}
		/*
         * 種別に対応したアイコンのインデックスを返す
         * */
		public static int GetIconIndex(FavType type, int icon) {
			// -1 is returned for types not listed below.
			int rc = -1; //アイコンなし
			switch (type) {
				// Example: a group that starts at 0 and holds 4 images maps icon 6 to 0 + 2 = 2.
				case FavType.Scrap:                            rc = range[0, 0] + ReduceIndex(0, icon);   break; //スクラップ
				case FavType.Bookmark:                         rc = range[1, 0] + ReduceIndex(1, icon);   break; //ブックマーク
				case FavType.Folder:        case FavType.OPML: rc = range[2, 0] + ReduceIndex(2, icon);   break; //フォルダ
				case FavType.Feed: case FavType.Feed_ON:       rc = range[3, 0] + ReduceIndex(3, icon);   break; //フィード
				case FavType.Item:                             rc = range[4, 0] + ReduceIndex(4, icon);   break; //フィード項目未チェック
				case FavType.Check:                            rc = range[5, 0] + ReduceIndex(5, icon);   break; //フィード項目チェック済
				case FavType.Memo:                             rc = range[6, 0] + ReduceIndex(6, icon);   break; //メモ
				case FavType.Article:                          rc = range[7, 0] + ReduceIndex(7, icon);   break; //画像
				case FavType.Alias:                            rc = range[8, 0] + ReduceIndex(8, icon);   break; //エイリアス
				case FavType.Podcast:                          rc = range[9, 0] + ReduceIndex(9, icon);   break; //Podcast
				// These four types return fixed list positions and do not use a group.
				case FavType.App:                              rc = 0;   break; //App:
				case FavType.Unknown:                          rc = 12;  break; //不明
				case FavType.Trash:                            rc = 39;  break; //ゴミ箱
				case FavType.Feed_OFF:                         rc = 26;  break; //フィード休止中
			}
			return rc;
		}
		/*
         * ノードからアイコンインデックスを取得
         * */
		public static int GetIconIndex(FavNode inNode) {
			int rc = -1;
			// Error and Busy results get fixed indexes; any other result value gives -1.
			switch (inNode.result) {
				case FavResult.Success:
					switch (inNode.type) {
						case FavType.Item:
							// Entry is checked first, so a flagged item uses the Check group even
							// when it is a podcast or article. An item with no parent gets fixed
							// index 20.
							if (inNode.Entry) rc = GetIconIndex(FavType.Check, inNode.icon);
							else if (inNode.parent == null) rc = 20;
							else if (inNode.IsPodcast) rc = GetIconIndex(FavType.Podcast, inNode.icon);
							else if (inNode.IsArticle) rc = GetIconIndex(FavType.Article, inNode.icon);
							else rc = GetIconIndex(FavType.Item, inNode.icon);
							break;
						case FavType.Feed:
							// Only an Entry feed uses the feed group; any other feed gets
							// Feed_OFF's fixed index 26.
							if (inNode.Entry) rc = GetIconIndex(FavType.Feed_ON, inNode.icon);
							else rc = GetIconIndex(FavType.Feed_OFF, inNode.icon);
							break;
						case FavType.App:
							// App nodes look up an image whose key equals the node URL; a missing
							// key falls back to index 0.
							int key = iconList.Images.IndexOfKey(inNode.url);
							rc = (key < 0 ? 0 : key);
							break;
						default:
							rc = GetIconIndex(inNode.type, inNode.icon);
							break;
					}
					break;
				case FavResult.Error: rc = 36; /* エラー */ break;
				case FavResult.Busy: rc = 2; /* 処理中 */ break;
			}
			return rc;
		}
		/*
         * 検索のアイコンを返します
         * */
		public static Image GetSearchIcon(SearchParameter inPar) {
			Image rc = null;
			// A null parameter, or a command not listed below, gives null. Web mode uses the named
			// engine's icon instead of the command.
			if (inPar != null) {
				if (inPar.mode == SearchMode.Web) {
					SearchEngine engine = SearchTool.GetSearchEngine(inPar.EngineName);
					if (engine != null) rc = engine.icon;
				} else {
					switch (inPar.Command) {
						case CommandType.SearchBookmark:        rc = GetImage(IconType.SearchItemAll);             break; //あの時見たものリスト
						case CommandType.HistoryAll:
						case CommandType.SearchHistory:         rc = GetImage(IconType.History);                   break; //すべての閲覧先リスト
						case CommandType.RecentVisitItems:      rc = GetImage(IconType.Recent);                    break; //今日戻る先リスト
						case CommandType.SearchTagByList: rc = GetImage(IconType.Tags); break; //タグ

						case CommandType.HistoryFirefox:        rc = GetBrowserIcon(BrowserType.Firefox);          break; //Firefox
						// Opera15's icon comes first, and the older Opera entry is used only when
						// that is null.
						case CommandType.HistoryOpera:          rc = GetBrowserIcon(BrowserType.Opera15) ?? GetBrowserIcon(BrowserType.Opera); break; //Opera
						case CommandType.HistoryVivaldi:        rc = GetBrowserIcon(BrowserType.Vivaldi);          break; //Vivaldi
						case CommandType.HistoryBrave:          rc = GetBrowserIcon(BrowserType.Brave);            break; //Brave
						case CommandType.HistoryEdge:           rc = GetBrowserIcon(BrowserType.Edge);             break; //Microsoft Edge
						case CommandType.HistoryChrome:         rc = GetBrowserIcon(BrowserType.Chrome);           break; //Chrome
						case CommandType.HistoryLunascape:      rc = GetBrowserIcon(BrowserType.Lunascape);        break; //Lunascape
						case CommandType.HistorySleipnir3:      rc = GetBrowserIcon(BrowserType.Sleipnir);         break; //Sleipnir3
						case CommandType.AllEntryItems:         rc = GetImage(IconType.Entries);                   break; //未読の項目リスト
						case CommandType.EnumNewItems: case CommandType.FlattenNewItems:     rc = GetImage(IconType.EnumNewItems);     break; //最新の項目リスト
						case CommandType.EnumRecentItems: case CommandType.FlattenRecentItems:   rc = GetImage(IconType.EnumRecentItems);  break; //最近訪れた項目リスト
						case CommandType.EnumUnreadItems: case CommandType.FlattenUnreadItems:   rc = GetImage(IconType.EnumUnreadItems);  break; //手を付けていない項目リスト
						case CommandType.EnumErrorItems:        rc = GetImage(IconType.EnumErrorItems);            break; //エラーのあるフィードリスト
						case CommandType.AllHibernateFeeds: rc = GetImage(IconType.OffFeed); break; //フィード休止中
						case CommandType.AllAppItems:           rc = GetImage(IconType.App);                       break; //Appリスト
						// Uses the first image of the group (icon 0).
						case CommandType.AllMemoItems:          rc = GetImage(GetIconIndex(FavType.Memo, 0));      break; //メモのリスト
						case CommandType.AllAliasItems:         rc = GetImage(GetIconIndex(FavType.Alias, 0));     break; //エイリアス
						case CommandType.AllSpecialItems:       rc = GetImage(GetIconIndex(FavType.Folder, 0));    break; //Appフォルダー
					}
				}
			}
			return rc;
		}
		/*
         * ブラウザ用アイコンを返します
         * */
		public static Image GetBrowserIcon(BrowserType inType) {
			BrowserFile file = BrowserFile.GetBrowserInfo(inType);
			// Null when no browser info exists for the type.
			return (file == null ? null : file.icon);
		}
	}
}
