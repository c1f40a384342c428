/*
 * Static helpers over the FavNode bookmark tree: tooltip and label text, special-folder
 * classification, path building and alias resolution, subtree copying, clipboard copying, and
 * conversion between numeric timestamps and the "yyyy/MM/dd HH:mm:ss" strings stored on nodes.
 * Many helpers read or write macros inside node.comment through Macros, so the special-folder tag,
 * the bar position and other temp data share that one string. Title and info refreshes are raised
 * through three static events, which need handlers attached before UpdateTitles or UpdateInfo
 * runs. DateTimeTo falls back to a shared time captured by SetNow, so SetNow should run before "-"
 * dates are converted back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace iCBM3
{
	public class FavTool
	{
		/// <summary>
		/// Raised by UpdateTitles together with UpdateBoxTitle; UpdateBoxInfo is raised alone by
		/// UpdateInfo.
		/// </summary>
		public static event FavNodeEventHandler UpdateMainTitle;
		public static event FavNodeEventHandler UpdateBoxTitle;
		public static event FavNodeEventHandler UpdateBoxInfo;

		/// <summary>
		/// Lines are added in a fixed order: parent path and title (only when withTitle),
		/// next-check line for entry nodes, error text, then the popup macro. Separators and nodes
		/// that produce no lines both return null, so callers must treat null as "no tooltip".
		/// </summary>
		public static ToolTipExContent[] GetToolTipContents(FavNode inNode, bool withTitle)
		{
			string str;
			List<ToolTipExContent> tips = new List<ToolTipExContent>();

			if (inNode.type == FavType.Seperator) return null;

			if (withTitle) {
				// Only nodes with a parent get the bracketed parent path above their own title.
				if (inNode.parent != null)
					tips.Add(new ToolTipExContent(ToolTipExContentType.Title, string.Format("[{0}]", inNode.parent.FullPath)));
				tips.Add(new ToolTipExContent(ToolTipExContentType.Title, inNode.title));
			}
			
			if (inNode.Entry) {
				str = "次回/";
				// nct starts at the current time and is passed by ref, so GetNextCheckTime can
				// replace it with the scheduled time that the OTHER branch prints.
				DateTime nct = DateTime.Now;
				switch (SoxTool.GetNextCheckTime(inNode, ref nct)) {
					case NCT_STATUS.UNDEFINED: str += "未定"; break;
					case NCT_STATUS.NEXT : str += "まもなく"; break;
					// The hour figure is the absolute cycle span from the comment's cycle macro,
					// defaulting to PrefTool.check_auto_cycle; "#0.#" prints 1.5 as "1.5" and 2 as
					// "2". The date is shortened from "yyyy/MM/dd HH:mm:ss" to "yy/MM/dd HH:mm".
					case NCT_STATUS.OTHER: str += string.Format("{0:#0.#}h: {1}", System.Math.Abs(Macros.GetSpan(inNode.comment, MacroKey.cycle, PrefTool.check_auto_cycle)), GetShortDateTime(nct.ToString("yyyy/MM/dd HH:mm:ss"))); break;
				}
				tips.Add(new ToolTipExContent(ToolTipExContentType.News, str));
			}
			
			if (inNode.result == FavResult.Error)
				tips.Add(new ToolTipExContent(ToolTipExContentType.Error, "<Error> " + inNode.error));
				
			// An empty default means nodes without a popup macro add no popup line.
			str = Macros.GetStringU(inNode.comment, MacroKey.popup, "");
			if (str.Length > 0)
				tips.Add(new ToolTipExContent(ToolTipExContentType.Popup, str));

			return tips.Count > 0 ? tips.ToArray() : null;
		}

		/// <summary>
		/// Types not listed in the switch, such as Root, map to an empty string.
		/// </summary>
		public static string GetTypeName(FavType inType)
		{
			string str = "";
			
			switch (inType) {
			case FavType.Trash   : str = "ゴミ箱"; break;
			case FavType.Scrap   : str = "スクラップ"; break;
			case FavType.Bookmark: str = "ブックマーク"; break;
			case FavType.Folder  : str = "フォルダ"; break;
			case FavType.Feed    : str = "Feed"; break;
			case FavType.Feed_ON : str = "Feed 活動"; break;
			case FavType.Feed_OFF: str = "Feed 休止"; break;
			case FavType.Item    : str = "一般アイテム"; break;
			case FavType.Check   : str = "チェックアイテム"; break;
			case FavType.Article : str = "記事アイテム"; break;
			case FavType.Podcast : str = "Podcastアイテム"; break;
			case FavType.App     : str = "実行ファイル"; break;
			case FavType.Memo    : str = "メモアイテム"; break;
			case FavType.Alias   : str = "エイリアス"; break;
			case FavType.Seperator: str = "セパレータ"; break;
			case FavType.Unknown :	str = "複数アイテム"; break;
			case FavType.OPML    :	str = "OPML(フォルダ)"; break;
			}
			return str;
		}
		/// <summary>
		/// Feeds and items are refined by node state before the lookup. Feeds become Feed_ON or
		/// Feed_OFF by Entry; items are tested in the order Entry, IsPodcast, IsArticle, so an
		/// entry that is also a podcast is named as a check item.
		/// </summary>
		public static string _GetTypeName(FavNode inNode)
		{
			FavType type = inNode.type;
			switch (type)
			{
				case FavType.Feed:
					type = (inNode.Entry) ? FavType.Feed_ON : FavType.Feed_OFF;
					break;
				case FavType.Item:
					if (inNode.Entry)
						type = FavType.Check;
					else if (inNode.IsPodcast)
						type = FavType.Podcast;
					else if (inNode.IsArticle)
						type = FavType.Article;
					break;
			}
			return GetTypeName(type);
		}
		public static string GetTypeName(FavNode inNode)
		{
			// Wraps the refined type name in angle brackets; Display shows this in the Url column
			// for every type other than Item.
			return string.Concat("<", _GetTypeName(inNode), ">");
		}
		

		public static string GetShortDateTime(string inDate)
		{
			// Expects the "yyyy/MM/dd HH:mm:ss" form and keeps the 14 characters starting at index
			// 2, giving "yy/MM/dd HH:mm". Strings of length 0 or 1, such as the "-" placeholder,
			// are returned as they are.
			return (inDate.Length > 1) ? inDate.Substring(2, 14) : inDate;
		}

		public static void UpdateTitles(FavNode inNode)
		{
			UpdateMainTitle(inNode);
			UpdateBoxTitle(inNode);
		}

		public static void UpdateInfo(FavNode inNode)
		{
			UpdateBoxInfo(inNode);
		}


		// Sepcial Folders

		public static FavNode GetGrandParent(FavNode inNode)
		{
			// Climbs parent links until the parent is null or Root and returns the last node below
			// that point, the top-level ancestor. A node directly under Root returns itself.
			return (inNode.parent != null && inNode.parent.type != FavType.Root) ? GetGrandParent(inNode.parent) : inNode;
		}

		public static bool IsChildOf(FavNode cNode, FavNode pNode)
		{
			// 親が見つからない場合はfalseを、一致した場合はtrueを返す
			
			FavNode parent = cNode;
			// The walk starts at cNode itself, so a node counts as a child of itself.
			while (parent != null) {
				// The Root check comes before the comparison, so passing the Root as pNode always
				// yields false.
				if (parent.type == FavType.Root) {
					break;
				}
				if (parent == pNode)
					return true;
				parent = parent.parent;
			}
			
			return false;
		}

		public static SpecialFolderType BelongsTo(FavNode inNode)
		{
			// The node's own tag is checked before its ancestors, and the nearest tagged ancestor
			// wins. A node without a parent returns None without its own tag being read.
			if (inNode.parent != null) {
				SpecialFolderType sft;
				if ((sft = GetSpecialFolderType(inNode)) != SpecialFolderType.None) {
					return sft;
				}
				return BelongsTo(inNode.parent);
			}
			return SpecialFolderType.None;
		}

		public static bool IsSpecialFolder(FavNode inNode)
		{
			// Checks presence only; GetSpecialFolderType can still return None when the stored
			// name does not parse.
			return Macros.Exists(inNode.comment, MacroKey.temp, SubKey.special_folder);
		}

		public static int IsToolBarItem(FavNode inNode, SpecialFolderType sft)
		{
			// The listed toolbar and link folders return 1. For any other type, a node with the
			// opera_bar_pos temp sub-key returns 2, and everything else returns 0.
			switch (sft) {
				case SpecialFolderType.Chrome_ToolBar:
				case SpecialFolderType.Firefox_ToolBar:
				case SpecialFolderType.Firefox3_ToolBar:
				case SpecialFolderType.IExplorer_Link:
				case SpecialFolderType.Sleipnir_Link:
				case SpecialFolderType.Vivaldi_ToolBar:
					return 1;
				default:
					if (Macros.Exists(inNode.comment, MacroKey.temp, SubKey.opera_bar_pos))
						return 2;
					return 0;
			}
		}

		public static bool IsMenuFolder(SpecialFolderType sft)
		{
			return sft == SpecialFolderType.Firefox3_Menu ||
				   sft == SpecialFolderType.Sleipnir_Favorites ||
				   sft == SpecialFolderType.Opera25_UserRoot ||
				   sft == SpecialFolderType.Chrome_Other;
		}


		public static bool IsUnfiledFolder(SpecialFolderType sft)
		{
			return sft == SpecialFolderType.Firefox3_Unfiled ||
				   sft == SpecialFolderType.Sleipnir3_Unclassified;
		}

		public static bool IsTrashFolder(SpecialFolderType sft)
		{
			return sft == SpecialFolderType.Opera_Trash ||
			       sft == SpecialFolderType.Opera25_Trash ||
			       sft == SpecialFolderType.Vivaldi_Trash;
		}

		public static bool IsSpeeddialFolder(SpecialFolderType sft)
		{
			return sft == SpecialFolderType.Opera25_SpeedDial ||
			       sft == SpecialFolderType.Vivaldi_SpeedDial;
		}

		public static SpecialFolderType GetSpecialFolderType(FavNode inNode)
		{
			string str;
			// Reads back the enum name written by SetSpecialFolderType. Enum.Parse throws on
			// unknown names; that is swallowed here, so bad tags read as None.
			if ((str = Macros.GetString(inNode.comment, MacroKey.temp, SubKey.special_folder, null)) != null) {
				try {
					return (SpecialFolderType)Enum.Parse(typeof(SpecialFolderType), str);
				} catch { }
			}
			return SpecialFolderType.None;
		}
		
		public static void SetSpecialFolderType(FavNode inNode, SpecialFolderType sft)
		{
			// None is never written, so clearing a tag relies on removing the temp macro, as
			// RemoveTempTag does.
			if (sft != SpecialFolderType.None) {
				inNode.comment = Macros.Append(inNode.comment, MacroKey.temp, SubKey.special_folder, sft.ToString());
			}
		}

		
		// Path
		
		public static string GetFullPath(FavNode inNode)
		{
			// Prepends each ancestor title with a backslash until the Root, which is excluded. For
			// example, node "B" in folder "A" under Root gives "A\B". A node with no parent gives
			// just its title.
			string path = inNode.title;
			FavNode parent = inNode.parent;
			while (parent != null && parent.type != FavType.Root) {
				path = parent.title + "\\" + path;
				parent = parent.parent;
			}
			return path;
		}
		

		// Coping

		public static FavNode Copy(FavNode inNode)
		{
			// Copies the node's fields and keeps the same parent reference, but not its children.
			// The two-argument Copy adds the children by recursion.
			return new FavNode(inNode.type, inNode.parent, inNode.title, inNode.comment, inNode.url, inNode.rss)
						{ icon = inNode.icon, added = inNode.added, modified = inNode.modified, visited = inNode.visited };
		}
	

		public static void Copy(FavNode dstNode, FavNode srcNode)
		{
			FavNode nNode;
			// Copies src's children, not src itself, into dst in their original order. Folders
			// recurse into the node returned by AddNode, so the copied subtree hangs under the new
			// copy.
			foreach (FavNode tNode in srcNode.child) {
				nNode = dstNode.AddNode(FavTool.Copy(tNode));
				if (tNode.IsFolder)
					Copy(nNode, tNode);
			}
		}

		public static bool ContainEnableReset(FavNode inNode)
		{
			// True if the node or any node below it through folders is an entry. Exists stops at
			// the first match.
			return inNode.Entry ? true : (inNode.IsFolder ? inNode.child.Exists(delegate(FavNode theNode) { return ContainEnableReset(theNode); }) : false);
		}

		public static bool ContainSetRead(FavNode inNode)
		{
			// Same walk as ContainEnableReset, testing IsUnread instead of Entry.
			return inNode.IsUnread ? true : (inNode.IsFolder ? inNode.child.Exists(delegate(FavNode theNode) { return ContainSetRead(theNode); }) : false);
		}

		public static void RemoveTempTag(FavNode inNode)
		{
			// Removes the whole temp macro, including any special-folder tag and bar position,
			// from every node in the subtree.
			if (Macros.Exists(inNode.comment, MacroKey.temp))
				inNode.comment = Macros.Remove(inNode.comment, MacroKey.temp);
			if (inNode.IsFolder) {
				foreach (FavNode iNode in inNode.child) {
					RemoveTempTag(iNode);
				}
			}
		}
		
		public static void ChangeIcons(FavNode[] inNodes, int icon)
		{
			foreach (FavNode node in inNodes) {
				// App and separator nodes keep their icons, and Update runs only for nodes whose
				// icon actually changed.
				if (icon != node.icon && node.type != FavType.App && node.type != FavType.Seperator) { 
					node.icon = icon;
					node.Update();
				}
			}
		}

		// Display

		public static void Display(FavNode inNode)
		{
			// Pushes node state into its list row and, for folders, its tree node. Text, font and
			// color are refreshed only when result is not None, but the icon is always synced.
			// Each property is assigned only when it differs, to avoid redundant control updates.
			// Any exception is logged and shown instead of being thrown.
			try {
				string title = inNode.LabelTitle;
				int icon = ImageList32.GetIconIndex(inNode);
				Font font = AppearanceTool.GetFont(inNode);
				Color color = AppearanceTool.GetColor(inNode);
				ListViewItem theItem = inNode.list;
				if (theItem != null) {
					if (inNode.result != FavResult.None) {
						Action<ColumnName, string> a = delegate(ColumnName name, string text) {
							// Sub-items are indexed by casting ColumnName to int, so the enum
							// order must match the list view's column order.
							ListViewItem.ListViewSubItem lvsItem = theItem.SubItems[(int)name];
							if (lvsItem.Text != text) { lvsItem.Text = text; };
						};
						a(ColumnName.Title		, title);
						a(ColumnName.Visited	, GetShortDateTime(inNode.visited));
						a(ColumnName.Modified	, GetShortDateTime(inNode.modified));
						a(ColumnName.Added		, GetShortDateTime(inNode.added));
						// Only plain items show their URL; every other type shows its bracketed
						// type name.
						a(ColumnName.Url		, (inNode.type == FavType.Item ? inNode.url : GetTypeName(inNode)));
						if (theItem.Font != font)			{ theItem.Font = font; }
						if (theItem.ForeColor != color)	{ theItem.ForeColor = color; }
					}
					if (theItem.ImageIndex != icon)	{ theItem.ImageIndex = icon; }
				}
				if (inNode.tree != null && inNode.IsFolder) {
					if (inNode.result != FavResult.None) {
						if (inNode.tree.Text != title) { inNode.tree.Text = title; }
						if (inNode.tree.NodeFont != font) { inNode.tree.NodeFont = font; }
						if (inNode.tree.ForeColor != color) { inNode.tree.ForeColor = color; }
					}
					if (inNode.tree.ImageIndex != icon) { inNode.tree.ImageIndex = icon; }
				}
			} catch (Exception e) {
				FileTool.RecordAndDispError(e);
			}
		}

		public static string GetLabelTitle(FavNode inNode)
		{
			if (inNode.type == FavType.Feed) {
				// Counts only direct children. For example, a feed with one new and two unread
				// items shows "[1/2] title"; a child that is both new and unread counts in both
				// figures.
				int newcount = 0, unreadcount = 0;
				foreach (FavNode iNode in inNode.child) {
					if (iNode.IsNew)	newcount++;
					if (iNode.IsUnread) unreadcount++;
				}
				return string.Format("[{0}/{1}] {2}", newcount, unreadcount, inNode.title);
			} else
				return inNode.title;
		}

		// Alias

		public static FavNode SolveAlias(string inAlias)
		{
			FavNode tree = null;
			string command;
			
			// An alias with a type sub-key is run as a search; without one, it is treated as a
			// folder path. An unknown command name makes Enum.Parse throw, which is logged and
			// yields null.
			if ((command = Macros.GetString(inAlias, SubKey.type, null)) != null)
			{
				try {
					CommandType type = (CommandType)Enum.Parse(typeof(CommandType), command);
					SearchParameter param;
					// SearchTagByList always receives a keyword argument, null if absent. Other
					// commands get one only when the keyword sub-key exists.
					if (type == CommandType.SearchTagByList)
					{
						param = new SearchParameter(CommandType.SearchTagByList, Macros.GetStringU(inAlias, SubKey.keyword, null));
					}
					else if (Macros.Exists(inAlias, SubKey.keyword))
					{
						param = new SearchParameter(type, Macros.GetStringU(inAlias, SubKey.keyword, null));
					}
					else
					{
						param = new SearchParameter(type);
					}
					
					tree = SearchTool.Start(param);
				} catch (Exception e) {
					FileTool.RecordAndDispError(e);
				}
			} else {
				tree = ParseFolderPath(inAlias);
			}
			return tree;
		}

		public static FavNode ParseFolderPath(string inAlias)
		{
			string path, ldata;

			// An empty tree sub-key stands for the Root, matching what CreateFolderPath writes for
			// it. A non-empty tree also needs a path sub-key equal to the SimplePath of an active
			// bookmark file. Otherwise the result is null.
			if ((path = Macros.GetStringU(inAlias, SubKey.tree, null)) != null) {
				// フォルダエイリアスを保存するブックマークがルートの場合
				if (path.Length > 0) {
					BookmarkFile bmfile;
					if ((ldata = Macros.GetStringU(inAlias, SubKey.path, null)) != null && ldata.Length > 0 &&
						(bmfile = PrefTool.bookmarks.Find(delegate(BookmarkFile inInfo) {
							return (inInfo.Active && inInfo.SimplePath == ldata);
						})) != null) {
						// Matching starts at index 0 against the bookmark file's own node, so the
						// first path segment must equal that node's title.
						return ParseFolderPath(0, TextTool.Split(path, "\\"), bmfile.node);
					}
				} else {
					return PrefTool.Root;
				}
			}
			
			return null;
		}

		private static FavNode ParseFolderPath(int n, string[] inNames, FavNode inNode)
		{
			FavNode tree = null;
			// Depth-first match, where each level's title must equal inNames[n]. At the last name
			// the node itself is returned; otherwise its folder children are searched, and the
			// first match wins among duplicate titles. For example, {"A","B"} returns folder child
			// "B" of node "A".
			if (inNode.title == inNames[n]) {
				if (n < inNames.Length - 1) {
					foreach (FavNode iNode in inNode.child) {
						if (iNode.IsFolder) {
							if ((tree = ParseFolderPath(n + 1, inNames, iNode)) != null) break;
						}
					}
				} else {
					tree = inNode;
				}
			}
			return tree;
		}


		public static string CreateFolderPath(FavNode inNode)
		{
			string path = "";

			// Builds the alias string that SolveAlias reads back. Unknown-type nodes use their
			// SearchParameter store, or an empty string without one. The Root writes an empty
			// tree. Other nodes write their bookmark file path, when known, followed by their
			// escaped FullPath.
			if (inNode.type == FavType.Unknown) {
				if (inNode.store != null) {
					path = SearchTool.GetAliasPath((SearchParameter)inNode.store);
				}
			} else {
				if (inNode.type == FavType.Root) {
					// リアルパスの固定値を変更する場合はLoad.AfterReadで
					path = Macros.SubTemplate(SubKey.tree, "");
				} else {
					BookmarkFile bmfile;
					if ((bmfile = inNode.BookmarkInfo) != null) {
						path += (Macros.SubTemplate(SubKey.path, Macros.EscapeA(bmfile.SimplePath)));
					}
					path += Macros.SubTemplate(SubKey.tree, Macros.EscapeA(inNode.FullPath));
				}
				// Trims the first character of the concatenated templates; only the non-Unknown
				// branch does this.
				path = path.Substring(1);
			}
			
			return path;
		}
		
		public static string CreateListPath(FavNode inNode)
		{
			// Appends ";Type" to the folder path, then a key that tells siblings apart.
			string path = CreateFolderPath(inNode) + 
						  string.Format(";{0}", inNode.type);
			
			switch (inNode.type) {
				case FavType.Feed:
					path += Macros.SubTemplate(SubKey.xml, Macros.EscapeA(inNode.rss));
					break;
				case FavType.Item:
					// Podcast items fall through to the Feed case and record their rss address
					// instead of the url.
					if (!inNode.IsPodcast) {
						path += Macros.SubTemplate(SubKey.url, Macros.EscapeA(inNode.url));
						break;
					}
					goto case FavType.Feed;
				case FavType.App:	goto case FavType.Alias;
				case FavType.Alias:
					path += Macros.SubTemplate(SubKey.url, Macros.EscapeA(inNode.url));
					break;
				case FavType.Seperator:
					// Separators carry no other data, so their position among the parent's
					// children identifies them; this requires a non-null parent.
					path += string.Format(";index={0}", inNode.parent.child.IndexOf(inNode));
					break;
			}
			return path;
		}


		public static bool IsCheckedItems(CommandType inType)
		{
			// Covers only the three recent, new and unread enumerations, in both their Enum and
			// Flatten forms.
			return (
				inType == iCBM3.CommandType.EnumRecentItems		||
				inType == iCBM3.CommandType.EnumNewItems		 ||
				inType == iCBM3.CommandType.EnumUnreadItems		||
				inType == iCBM3.CommandType.FlattenRecentItems	 ||
				inType == iCBM3.CommandType.FlattenNewItems		||
				inType == iCBM3.CommandType.FlattenUnreadItems);
		}

		public static bool SameAs(FavNode inNode1, FavNode inNode2)
		{
			bool isSame = false;
			// Null nodes or differing types are never the same. Unknown-type search nodes compare
			// by Command and, when sp1 has a keyword, by keyword; if sp1's keyword is null, sp2's
			// is ignored. All other types compare by reference.
			if (inNode1 != null && inNode2 != null && inNode1.type == inNode2.type) {
				if (inNode1.type == FavType.Unknown) {
					if (inNode1.store != null && inNode2.store != null) {
						SearchParameter sp1 = ((SearchParameter)inNode1.store);
						SearchParameter sp2 = ((SearchParameter)inNode2.store);
						if ((isSame = (sp1.Command == sp2.Command))) {	// 残りは コマンドによる
							if (sp1.keyword != null) isSame &= (sp1.keyword == sp2.keyword);
						}
					}
				} else {
					isSame = (inNode1 == inNode2);
				}
			}
			return isSame;
		}


		// DateTime conversion



		static DateTime SleipnirDateTimeOrigin	= new DateTime(1970, 1, 1, 0, 0, 0);
		/// <summary>
		/// These and the field above are the bases for the From/To converters. Their Kind is
		/// Unspecified, which ToLocalTime treats as UTC, so counts are read as UTC offsets.
		/// </summary>
		static DateTime ChromeDateTimeOrigin	= new DateTime(1601, 1, 1, 0, 0, 0);
		static DateTime SafariDateTimeOrigin	= new DateTime(2001, 1, 1, 0, 0, 0);

		public static string DateTimeFromAny(double inDate, DateTime origin)
		{
			string date = "-";
			try {
				// Adds inDate seconds to origin, shifts the result to local time and formats it. A
				// result out of DateTime's range is logged and gives "-".
				DateTime _date = origin.AddSeconds(inDate);
				_date = _date.ToLocalTime();
				date = _date.ToString("yyyy/MM/dd HH:mm:ss");
			} catch (Exception e) {
				FileTool.RecordAndDispError(e);
			}
			return date;
		}

		public static string DateTimeFromFirefox(string inDate)
		{
			// The seconds string goes through long.Parse, so a non-numeric string throws to the
			// caller.
			return DateTimeFromSleipnir(long.Parse(inDate));
		}
		/// <summary>
		/// Converts microsecond counts to seconds here, and seconds back to microseconds in the To
		/// converters.
		/// </summary>
		private const double MICROSEC = 1000000;
		public static string DateTimeFromFirefox3(long inDate)
		{
			// For example, 1,500,000 becomes 1.5 seconds after the origin. Zero or negative counts
			// give "-".
			return (inDate > 0) ? DateTimeFromAny(inDate / MICROSEC, SleipnirDateTimeOrigin) : "-";
		}
		public static string DateTimeFromSafari(string inDate)
		{
			try {
				// Any parse failure, including null input, yields "-".
				return DateTimeFromAny(double.Parse(inDate), SafariDateTimeOrigin);
			} catch {
				return "-";
			}
		}
		public static string DateTimeFromChrome(long inDate)
		{
			return (inDate > 0) ? DateTimeFromAny(inDate / MICROSEC, ChromeDateTimeOrigin) : "-"; 
		}
		public static string DateTimeFromEdgeCollection(double inDate)
		{
			// Millisecond counts: 2500 becomes 2.5 seconds after the origin.
			return (inDate > 0) ? DateTimeFromAny(inDate / 1000.0, SleipnirDateTimeOrigin) : "-"; 
		}
		public static string DateTimeFromSleipnir(long inDate)
		{
			return DateTimeFromAny(inDate, SleipnirDateTimeOrigin);
		}
		public static string DateTimeFromLunascape(string inDate)
		{
			string date = "-";
			try {
				// Empty input stays "-". A form containing '-' is cut at the first '+' and parsed
				// without any zone shift, so the offset is dropped. The compact form is treated as
				// UTC and shifted to local time.
				if (inDate.Length > 0) {
					if (inDate.IndexOf('-') > 0) {
						int n = inDate.IndexOf('+');
						DateTime _date = DateTime.ParseExact(inDate.Substring(0, n), "yyyy'-'MM'-'dd'T'HH':'mm':'ss", null);
						date = _date.ToString("yyyy/MM/dd HH:mm:ss");
					} else {
						DateTime _date = DateTime.ParseExact(inDate, "yyyyMMdd'T'HHmmss", null);
						_date = _date.ToLocalTime();
						date = _date.ToString("yyyy/MM/dd HH:mm:ss");
					}
				}
			} catch (Exception e) {
				FileTool.RecordAndDispError(e);
			}
			return date;
		}

		public static string DateTimeFromIE(string inPath)
		{
			// Uses the file's creation time as the date, already in local time.
			return System.IO.File.GetCreationTime(inPath).ToString("yyyy/MM/dd HH:mm:ss");
		}

		/// <summary>
		/// Fallback for "-" dates in DateTimeTo; it holds default(DateTime) until SetNow runs.
		/// </summary>
		static DateTime now_time;
		
		public static void SetNow()
		{
			now_time = DateTime.Now;
		}

		public static DateTime DateTimeTo(string inDate)
		{
			// "-" marks a missing date. Any other string is parsed with DateTime.Parse under the
			// current culture.
			return (inDate != "-") ? DateTime.Parse(inDate) : now_time;
		}
		
		public static double DateTimeToAny(string inDate, DateTime origin)
		{
			try {
				// Converts the local time to UTC and takes the seconds since origin. A parse
				// failure is logged and returns 0.
				return (DateTimeTo(inDate).ToUniversalTime() - origin).TotalSeconds;
			} catch (Exception e) {
				FileTool.RecordAndDispError(e);
			}
			return 0;
		}

		public static string DateTimeToFirefox(string inDate)
		{
			return DateTimeToSleipnir(inDate).ToString();
		}
		public static string DateTimeToFirefox3(string inDate)
		{
			return DateTimeToFirefox3L(inDate).ToString();
		}
		public static long DateTimeToFirefox3L(string inDate)
		{
			// For example, 1.5 seconds after the origin becomes 1,500,000; the cast truncates any
			// fraction.
			return (long)(DateTimeToAny(inDate, SleipnirDateTimeOrigin) * MICROSEC);
		}
		public static string DateTimeToChrome(string inDate)
		{
			return ((long)(DateTimeToAny(inDate, ChromeDateTimeOrigin) * MICROSEC)).ToString();
		}
		public static long DateTimeToSleipnir(string inDate)
		{
			// The cast truncates fractional seconds toward zero.
			return (long)(DateTimeToAny(inDate, SleipnirDateTimeOrigin));
		}
		public static void DateTimeToIEF(string inDate, string inPath)
		{
			// File version; DateTimeToIED does the same for a directory.
			System.IO.File.SetCreationTime(inPath, DateTimeTo(inDate));
		}
		public static void DateTimeToIED(string inDate, string inPath)
		{
			System.IO.Directory.SetCreationTime(inPath, DateTimeTo(inDate));
		}

		// Others

		public static string ReverseString(string inText)
		{
			StringBuilder sbText = new StringBuilder();
			// Walks from the last char down to index 0, so "abc" gives "cba". Each step reverses
			// one UTF-16 char.
			for (int n = inText.Length - 1; n >= 0; ) {
				sbText.Append(inText.Substring(n--, 1));
			}
			return sbText.ToString();
		}
		
		public static bool IsFeedAddress(string inURL)
		{
			// Compares the extension only, without case, so "A.XML" counts; other feed extensions
			// do not.
			string lowerURL = inURL.ToLower();
			return lowerURL.EndsWith(".rdf") || lowerURL.EndsWith(".xml");
		}


		public static void CopyItems(object inType, FavNode[] inNodes)
		{
			if (inNodes != null) {
				CommandType type;
				CopyParameter param = null;
				// A CommandType value selects the field to copy. Any other object is cast to
				// CopyParameter and rendered through its template.
				if (inType.GetType() == typeof(CommandType)) {
					type = (CommandType)inType;
				} else {
					type = CommandType.CopyTemplate;
					param = (CopyParameter)inType;
				}
				
				List<string> texts = new List<string>();
				foreach (FavNode iNode in inNodes) {
					if (iNode.type == FavType.Seperator) continue;
					switch (type) {
						case CommandType.CopyURL:		texts.Add(iNode.url);			break;
						case CommandType.CopyRSS:		texts.Add(iNode.rss);			break;
						case CommandType.CopyTitle:		texts.Add(iNode.title);		break;
						case CommandType.CopyComment:	texts.Add(iNode.comment);		break;
						case CommandType.CopyTemplate:	texts.Add(HtmlTool.CreateHtml(param.template, iNode));	break;
					}
					// Every non-separator node is checked, so copying can mark items visited even
					// when the command adds no text.
					if (IsVisitStat(iNode))
						Database.SetStatus(iNode, FavStatus.Visit);
				}
				
				if (texts.Count > 0) {
					string[] array = texts.ToArray();
					// CapsLock ON なら Reverse
					if (array.Length > 1 && Control.IsKeyLocked(Keys.Capital)) {
						Array.Reverse(array);
					}
					Clipboard.SetDataObject(string.Join("\r\n", array));
				}
			}
		}
		

		private static bool IsVisitStat(FavNode inNode)
		{
			// "copy" means copying counts as a visit. Articles read the setting from the parent
			// feed's comment, falling back to the default feed macro built from
			// PrefTool.check_macro_feed. Entries read it from their own check macro.
			if (inNode.type == FavType.Item) {
				if (inNode.IsArticle) {
					return Macros.GetString(inNode.parent.comment, MacroKey.feed, SubKey.read,
						   Macros.GetString(Macros.MacroTemplate(MacroKey.feed, PrefTool.check_macro_feed), MacroKey.feed, SubKey.read, 
						   		"")) == "copy";
				} else if (inNode.Entry) {
					return Macros.GetString(inNode.comment, MacroKey.check, SubKey.read, "") == "copy";
				}
			}
			return false;
		}


		public static void SetupBrowserMenu(ContextMenuStrip inMenu, EventHandler inHandler, bool clearItems, bool withMoveMenu)
		{
			ToolStripItemCollection items = inMenu.Items;
			if (clearItems) {
				items.Clear();
			}
			
			if (withMoveMenu) {
				items.Add(MenuTool.NewMenuItem(CommandType.MoveToItem, inHandler, false));
				items.Add(MenuTool.NewSeperator());
			}

			// bn counts every browser, including skipped ones, so the index given to each item is
			// its position in PrefTool.browsers.
			int bn = 0;
			foreach (BrowserFile binfo in PrefTool.browsers) {
				if (binfo.Active && binfo.Exists)
					items.Add(MenuTool.NewMenuItem(binfo.Name, binfo.icon, bn, inHandler));
				bn++;
			}
		}
	}
}
