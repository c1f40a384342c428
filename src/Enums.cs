/*
 * Declares the value sets the program uses for node kinds, bookmark sources, commands, icons,
 * search options and editor actions. None of this code runs or holds state. What matters is the
 * number each member carries. Most enums number their members from 0 in declaration order. Some
 * pin explicit values instead, and PostAction and SearchElement use bit values meant to be
 * combined.
 */
using System;

namespace iCBM3;
public enum FavResult { Busy, Success, Error, None }
/// <summary>
/// None = Read gives None the value 0, the same as Read. Any comparison against either name matches
/// both, and ToString on that value may print either name.
/// </summary>
public enum FavStatus { Read, Unread, New, Recent, Reset, Visit, Move, Copy, Remove, None = Read }
/// <summary>
/// Members are powers of two so they can be ORed together: UpdateTagCloud | StartCheck is 1 + 8 =
/// 9, and HasFlag tests each bit. The byte base holds eight bits, and these five use values up to
/// 31.
/// </summary>
[Flags]
public enum PostAction : byte { None = 0, UpdateTagCloud = 1, RestartNews = 2, RestartTimer = 4, StartCheck = 8, ResetItem = 16 }

public enum MenuType { SearchBar, SourceWin, EditorBar, ConvSearch, Replace }
public enum EditorCommand { Switch, Fix, Save, Copy, Cut, Paste, SelectAll, Undo, Redo, Macro, Find, FindNext, FindPrev, ResetFind, SearchBookmark, SearchHistory, SendToSearchBar, WordWrap }
public enum EditorInputs { Config, Source, Schedule }

public enum ColumnName { Title, Modified, Visited, Url, Added, RecentArticle }

public enum BrowserType { Firefox, Chrome, Opera, Opera15, Vivaldi, Brave, Edge, IExplorer, Lunascape, Sleipnir, Script, Unknown }

public enum CheckType { CheckFeed, CheckItem, GetHatenaTag, ClipText, Common }

/// <summary>
/// Each member carries an explicit number, so reordering the list keeps every value stable. Root is
/// 0, which makes it the value of an uninitialised FavType field.
/// </summary>
public enum FavType
{
	Root = 0,
	Scrap = 1,
	Bookmark = 2,
	Trash = 3,
	Folder = 4,
	Feed = 5,
	Feed_ON = 6,
	Feed_OFF = 7,
	Item = 8,
	Check = 9,
	Article = 10,
	Podcast = 11,
	App = 12,
	Memo = 13,
	Alias = 14,
	Seperator = 15,
	Unknown = 16,
	OPML = 17,
	System = 18,
}

/// <summary>
/// Trash is 0, so a default BookmarkType is Trash rather than Default or Unknown.
/// </summary>
public enum BookmarkType
{
	Trash = 0,
	Default = 1,
	Scrap = 2,
	IExplorer = 3,
	Sleipnir = 4,
	Sleipnir2 = 5,
	Sleipnir3 = 6,
	Lunascape = 7,
	Firefox_Html = 8,
	Firefox_SQLite = 9,
	Firefox_Json = 10,
	OperaB = 11,
	OperaN = 12,
	Opera25B = 13,
	Vivaldi = 14,
	Brave = 15,
	Edge = 16,
	Edge_Collection = 17,
	Chrome = 18,
	Unknown = 19,
}

public enum NCT_STATUS { OTHER, UNDEFINED, NEXT }

public enum DropType { feed, link, extract, application, launch, search }

public enum FileDialogFilter { AllFiles, Bookmarks, OPMLFiles, ExecuteFiles, ImageFiles, XmlFiles }
public enum FileDialogFolder { None, UserFolder, ProgramFolder, FavoritesFolder, AppDataFolder }

/// <summary>
/// App is pinned to 0 and each later member takes the previous value plus one. Inserting a name
/// therefore shifts the numbers of all members that follow it.
/// </summary>
public enum IconType
{
	App = 0,
	Browser,
	Connect,
	Copy,
	CreateFolder,
	CreateItem,
	Cut,
	Drop,
	Edit,
	EnumErrorItems,
	EnumNewItems,
	EnumRecentItems,
	EnumUnreadItems,
	Entries,
	Export,
	FindNext,
	FindPrev,
	GoBack,
	GoForward,
	GoHome,
	History,
	InsertLine,
	Layout,
	Macro,
	Navigate,
	Notify,
	OffFeed,
	Option,
	Paste,
	Pin,
	Read,
	Recent,
	Redo,
	Refresh,
	SearchItemAll,
	Select,
	Stop,
	Tags,
	ToParent,
	Trash,
	Tree,
	Undo,
	Unread,
	WordWrap,
}

/// <summary>
/// No values are pinned, so members are numbered from 0 in declaration order. The blank lines only
/// group names for reading and do not affect numbering.
/// </summary>
public enum CommandType
{
	AllAliasItems,
	AllAppItems,
	AllEntryItems,
	AllHibernateFeeds,
	AllMemoItems,
	AllNextCheckTimes,
	AllSpecialItems,

	AppendTag,
	ChangeLayout,
	ChangeLayout0,
	ChangeLayout1,
	ChangeLayout2,
	ChangeLayout3,
	ChangeLayoutRev,
	CollapseLowerTree,
	CollapseOtherTree,

	CommonID,
	CopyComment,
	CopyRSS,
	CopyTag,
	CopyTemplate,
	CopyTitle,
	CopyURL,

	CreateAlias,
	CreateClone,
	CreateFolder,
	CreateItem,
	DisplayHistory,
	DownloadPodcast,

	Edit,
	EditAppearance,
	EditMenuFolderTree,
	EditMenuItemList,
	EditMenuSearchBar,
	EditMenuTagCloud,

	EmptyTrash,

	EnumErrorItems,
	EnumNewItems,
	EnumRecentItems,
	EnumUnreadItems,

	ExpandAllTree,
	ExpandLowerTree,
	Export,

	FlattenNewItems,
	FlattenRecentItems,
	FlattenUnreadItems,

	GoBack,
	GoBF,
	GoForward,
	GoHome,

	History,
	HistoryAll,
	HistoryChrome,
	HistoryFirefox,
	HistoryLunascape,
	HistoryOpera,
	HistorySleipnir3,
	HistoryVivaldi,
	HistoryBrave,
	HistoryEdge,

	InlineEdit,
	InsertLine,

	MoveToItem,
	MoveToParent,
	MoveToTrash,

	OpenUrlWith,
	Option,

	Paste,
	PlayPodcast,

	Read,

	RecentVisitItems,
	RefreshTagCloud,
	Remove,
	RemoveUncoupledEntry,
	Reset,

	SearchBookmark,
	SearchHistory,
	SearchTagByList,
	SearchTagByUser,
	SelectAll,
	SelectNone,
	ShowErrorLog,
	ShowNotify,
	ShowPocket,
	Start,
	StartAll,
	StartSelect,
	Stop,
	SynchroAll,
	SynchroSelect,
	TextConverter,
	Unread,
}

/// <summary>
/// Numbered 0 to 11 in the order listed, from args to temp.
/// </summary>
public enum MacroKey { args, check, cycle, display, feed, news, popup, select, send, sort, tags, temp }

/// <summary>
/// Explicit values 0 to 8 keep each kind's number fixed regardless of member order.
/// </summary>
public enum NotifyDataType
{
	Header = 0,
	Footer = 1,
	Entry = 2,
	Article = 3,
	Text = 4,
	Icon = 5,
	GoBack = 6,
	GoForward = 7,
	Close = 8,
}

public enum PrefEdit
{
	Synchro,
	Bookmark,
	Browser,
	Send,
	NewsCondition,
	ToolBar,
	TagCloud,
	TagBinder,
	Menu_Tree,
	Menu_Cloud,
	Menu_List,
	Menu_Search,
	Menu_News,
	Copy,
	Backup,
	Client,
	Defines,
}

/// <summary>
/// Bit values on a ushort: title, url, rss and comment are 1, 2, 4 and 8, so all is 0xF and covers
/// only those four. icon, added, modified and visited, at 0x10 to 0x80, lie outside all and must be
/// ORed in separately. Without the Flags attribute, ToString on a combined value that matches no
/// member prints the number.
/// </summary>
public enum SearchElement : ushort
{
	none = 0,
	title = 1,
	url = 2,
	rss = 4,
	comment = 8,
	all = 0xF,
	icon = 0x10,
	added = 0x20,
	modified = 0x40,
	visited = 0x80,
}

public enum SearchMode
{
	None,
	Web,
	EnumEntry,
	EnumItems,
	ScanItems1,
	ScanItems2,
	EnumHistory,
	ScanHistory,
	ScanTag,
}

public enum SearchOperator { NONE, REGEX, EQ, GT, LT, GE, LE }

public enum SearchWhereOptions { Flat, Top, None }

/// <summary>
/// None is 0 and the rest follow in sequence, so Chrome_Other, the last, is 18.
/// </summary>
public enum SpecialFolderType
{
	None = 0,
	IExplorer_Link,
	Sleipnir_Favorites,
	Sleipnir_Link,
	Sleipnir3_Unclassified,
	Firefox_ToolBar,
	Firefox3_ToolBar,
	Firefox3_Menu,
	Firefox3_Unfiled,
	Firefox3_Mobile,
	Opera_Trash,
	Opera25_Trash,
	Opera25_UserRoot,
	Opera25_SpeedDial,
	Vivaldi_ToolBar,
	Vivaldi_SpeedDial,
	Vivaldi_Trash,
	Chrome_ToolBar,
	Chrome_Other,
}

/// <summary>
/// Numbered from 0 in the order listed, so child is 0 and NULL, the last member, is 37.
/// </summary>
public enum SubKey
{
	child, clip, comment, css, encode, exclude, expire,
	firefox_keyword, firefox_smart, format,
	icon, ie_actual_name, ie_slice_feed, ignore, include,
	keyword, max, me, modified, opera_bar_pos, overwrite,
	pages, path, permit, podcast, popup, read, replace, reset,
	special_folder, title, tree, type, url, visited,
	watch, xml, NULL,
}

public enum ToolTipExContentType { Title, Text, Popup, Error, News }
