/*
 * Parses browser bookmark files of many formats into FavNode trees under PrefTool.Root, with one
 * top node per BookmarkFile. Setup must run first: it creates Root, chooses the label that marks
 * the IE links folder, and creates the regex and lock object the loaders use. LoadFav then
 * rebuilds Root from PrefTool.bookmarks and queues the files that need parsing. Several worker
 * tasks drain the queue, and each BookmarkType is sent to its own loader. Each loader catches its
 * own exceptions through LockStoreError, which marks the node as failed and appends text to the
 * shared error buffer under a lock, so a bad file never stops the other files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SQLite;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using LitJson;

namespace iCBM3
{
	/// <summary>
	/// Holds only static members, so rex_env, sberr and mObj1 are shared by every caller and every
	/// worker task of a LoadFav run.
	/// </summary>
	public class FavReader
	{
		/// <summary>
		/// Matches "@%systemroot%" or "@%windir%" in any letter case, including the leading "@".
		/// GetIEFolderName uses it so that "@%SystemRoot%\x.dll" becomes "C:\windows\x.dll" before
		/// the module is loaded.
		/// </summary>
		static Regex rex_env;
		/// <summary>
		/// Error text collected during one LoadFav run. It is created before the workers start and
		/// set to null after they finish, and it is appended to only inside lock(mObj1).
		/// </summary>
		static StringBuilder sberr;
		/// <summary>
		/// Native module loading used by GetIEFolderName to read a localized folder name from a
		/// resource DLL. Each handle it returns is released with FreeLibrary right after use.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet=System.Runtime.InteropServices.CharSet.Unicode, SetLastError=true)]
		internal static extern IntPtr LoadLibrary(string lpFileName);
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "FreeLibrary", SetLastError=true)]
		internal static extern bool FreeLibrary(IntPtr hModule);
		/// <summary>
		/// Copies the string resource with the given id from a loaded module into lpBuffer.
		/// GetIEFolderName tests the StringBuilder length to see whether anything was copied.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "LoadString", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		internal static extern int LoadString(IntPtr hModule, uint uID, StringBuilder lpBuffer, int nBufferMax);

		/// <summary>
		/// Lock object for sberr. Setup must assign it before any loader reports an error, because
		/// lock on a null reference throws.
		/// </summary>
		static Object mObj1;

		/// <summary>読み込み処理の初期化やブラウザのリンクフォルダ名の切替を行う</summary>
		public static void Setup()
		{
			// Replaces the whole tree. LoadFav later only clears and refills this same node, so a
			// second Setup call drops anything bound to the old root.
			PrefTool.Root = new FavNode();
			// The result is only compared against 5 below. Together with the IE file version, it
			// picks the title that SetIESpecialFolder looks for.
			int winver = WinAPI.WinVersion();
			
			BrowserFile ie = BrowserFile.GetBrowserInfo(BrowserType.IExplorer);
			// The first branch needs both an IE executable of app version 7 and winver 5. Any
			// other case with winver above 5 gets "Links", and everything else falls through to
			// the same Japanese label as the first branch.
			if(ie != null && (WinAPI.AppVersion(ie.FullPath) == 7 && winver == 5)) { // IE7 on Win2000
				PrefTool.Disp_IE_Links = "リンク";
			} else if(winver > 5) { // after WinXP
				PrefTool.Disp_IE_Links = "Links";
			} else { // other
				PrefTool.Disp_IE_Links = "リンク";
			}
			
			// The replacement text in GetIEFolderName has no "@", so the pattern includes it to
			// drop the marker from the resource path.
			rex_env = new Regex(@"@%(systemroot|windir)%", RegexOptions.IgnoreCase);
			mObj1 = new Object();
		}

		/// <summary>ブックマークファイルを読み込む </summary>
		/// <returns>読み込んだファイルの数と見付からなかったファイルの数、エラーのあったファイルの数</returns>
		public static async Task<(int, int, int)> LoadFav(FavNode[] inNodes)
		{
			#region アンブレラ・ジョブ
			// When specific nodes are passed in, every bookmark file that owns one of them is
			// flagged for reload and unbound from Database first. When inNodes is null, only files
			// already flagged Reload are considered below.
			if(inNodes != null)
			{
				foreach(BookmarkFile theInfo in PrefTool.bookmarks)
				{
					// Compares references, so a node counts only if its BookmarkInfo is this exact
					// BookmarkFile instance.
					if(Array.Exists(inNodes, (x) => x.BookmarkInfo == theInfo)){
						theInfo.Reload = true;
						Database.Unbind(theInfo);
					}
				}
			}
			#endregion

			// read and error are raised with Interlocked by the worker tasks. notfound is touched
			// only on this thread, before any worker starts.
			int error = 0;
			int notfound = 0;
			int read = 0;
			string date_modified, path;
			bool exists;
			// Root is emptied and then refilled in the order of PrefTool.bookmarks. Files that are
			// not reparsed are re-added with their previous children intact, so the tree does not
			// lose unchanged bookmarks.
			PrefTool.Root.Clear();
			// All Add calls finish before CompleteAdding below, so each consumer loop ends as soon
			// as the queue is drained.
			BlockingCollection<BookmarkFile> queue = new BlockingCollection<BookmarkFile>();
			foreach(BookmarkFile bInfo in PrefTool.bookmarks)
			{
				if(bInfo.Active) {
					// Exists is read once and kept in exists. An Opera25B entry stays active even
					// when its file is missing, and then gets "-" as its timestamp.
					if((exists = bInfo.Exists) || bInfo.type == BookmarkType.Opera25B){ // opera25 doesn't support watcher
						path = bInfo.FullPath;
						// The added date is taken from the file only when the stored value is
						// shorter than two characters, for example empty or "-". Real dates
						// written earlier are kept.
						if(exists && bInfo.node.added.Length < 2){
							bInfo.node.added = FavTool.DateTimeFromIE(path);
						}
						date_modified = exists ? File.GetLastWriteTime(path).ToString("yyyy/MM/dd HH:mm:ss") : "-";
						// A file is queued only when it is flagged Reload and either it is
						// Firefox_SQLite or its timestamp text differs from the stored one. With
						// equal timestamps, the file keeps its old children and is not parsed.
						if(bInfo.Reload) {
							if(
							   bInfo.type == BookmarkType.Firefox_SQLite || // sometimes changed without the timestamp on the file
							   bInfo.node.modified != date_modified) {  // changed since last file_loading
								queue.Add(bInfo);
							}
						}
						// Stored after the comparison, so the next LoadFav compares against this
						// run's value.
						bInfo.node.modified = date_modified;
						PrefTool.Root.AddNode(bInfo.node);
					} else {
						// A missing file is counted and deactivated. Later calls skip it until
						// something sets Active again.
						++notfound;
						bInfo.Active = false;
					}
				}
				// Cleared for every bookmark, active or not, so a Reload request lasts for only
				// one LoadFav call.
				bInfo.Reload = false;
			}

			#region 非同期処理
			queue.CompleteAdding();
			// Runs on each worker task at once. GetConsumingEnumerable hands each queued
			// BookmarkFile to exactly one worker, so a node is never filled by two threads.
			Action LoadBookmarks = () => {
				foreach(BookmarkFile bInfo in queue.GetConsumingEnumerable())
				{
					// The node is emptied, marked unedited and set to Success before parsing. A
					// loader signals failure only by calling Error, which happens inside
					// LockStoreError.
					bInfo.node.Clear();
					bInfo.Edited = false;
					bInfo.node.Success();
					string filePath = bInfo.FullPath;
					switch(bInfo.type)
					{
					case BookmarkType.Trash:
					case BookmarkType.Default:
					case BookmarkType.Scrap:
						LoadOPML(filePath, bInfo.node);
						break;
					case BookmarkType.IExplorer:
						LoadIEFavs(filePath, bInfo.node);
						break;
					case BookmarkType.Sleipnir:
						LoadSleipnir(filePath, bInfo.node);
						break;
					case BookmarkType.Sleipnir2:
						LoadSleipnir2(filePath, bInfo.node);
						// The sort setting is read only after a successful parse. A failed file
						// keeps its previous sorter.
						if(bInfo.node.result == FavResult.Success) {
							bInfo.sorter = SorterSleipnir2(filePath);
						}
						break;
					case BookmarkType.Sleipnir3: // 2017/4 since Sleipnir V6.0
						LoadSleipnir3(filePath, bInfo.node);
						if (bInfo.node.result == FavResult.Success)
						{
							bInfo.sorter = SorterSleipnir3(filePath);
						}
						break;
					case BookmarkType.Lunascape:
						LoadLunascape(filePath, bInfo.node);
						break;
					case BookmarkType.Firefox_Html:
						LoadFirefoxHtml(filePath, bInfo.node);
						break;
					case BookmarkType.Firefox_SQLite:
						LoadFirefoxSQLite(filePath, bInfo.node);
						break;
					case BookmarkType.Firefox_Json:
						LoadFirefoxJson(filePath, bInfo.node);
						break;
					case BookmarkType.OperaB:
						LoadOpera(filePath, bInfo.node);
						if(bInfo.node.result == FavResult.Success) {
							bInfo.sorter = SorterOpera(filePath);
						}
						break;
					case BookmarkType.OperaN:
						LoadOperaFeed(filePath, bInfo.node);
						break;
					case BookmarkType.Opera25B: // > Opera24
						LoadOpera25(filePath, bInfo.node);
						break;
					case BookmarkType.Vivaldi: // == Chromium-based
						LoadVivaldi(filePath, bInfo.node);
						break;
					case BookmarkType.Brave: // == Chromium-based
						LoadBrave(filePath, bInfo.node);
						break;
					case BookmarkType.Edge: // > Win8.x
						LoadEdge(filePath, bInfo.node);
						break;
					case BookmarkType.Edge_Collection: // >= Win10 Insider Fast 
						LoadEdgeCollection(filePath, bInfo.node);
						break;
					case BookmarkType.Chrome:
						LoadChrome(filePath, bInfo.node);
						break;
					// This error is counted but not written to sberr, so it adds to the error
					// total without adding text to the error output.
					default:
						bInfo.node.Error("フォーマット不明");
						break;
					}
					// Every dequeued file adds exactly one to either read or error. Interlocked is
					// needed because several workers finish at the same time.
					if(bInfo.node.result == FavResult.Success)
						System.Threading.Interlocked.Increment(ref read);
					else
						System.Threading.Interlocked.Increment(ref error);
				}
			};
			#endregion

			#region 並列処理（同数タスク制御）
			// Created before any task starts, because LockStoreError appends to it from the
			// workers.
			sberr = new StringBuilder();
			List<Task> tasks = new List<Task>();
			{
				// One consumer task per allowed parallel read, but no more than there are queued
				// files. For example, a limit of 4 with 2 queued files starts 2 tasks; an empty
				// queue starts none, and WhenAll completes at once.
				int maxCount = Math.Min(PrefTool.bookmark_max_read, queue.Count);
				for(int i = 0; i < maxCount; ++i)
				{
					tasks.Add(Task.Run(() => {
					              LoadBookmarks();
					          }));
				}
			}
			// Every worker has finished when this returns, so the counters and sberr are final.
			await Task.WhenAll(tasks);
			#endregion

			// The error file is written only when at least one file failed. Its text is whatever
			// the loaders appended through LockStoreError.
			if(error > 0) {
				FileTool.OutputError(sberr.ToString());
			}
			sberr = null;

			// The tuple order is files parsed successfully, files missing, then files that failed.
			return (read, notfound, error);
		}
		
		/// <summary>
		/// Called from worker threads. Marking the node is per file, while the append to the shared
		/// sberr is done under mObj1 and tags the message with the input path.
		/// </summary>
		static void LockStoreError(FavNode inNode, Exception e, string path) {
			inNode.Error(e.Message);
			lock(mObj1) {
				sberr.Append(FileTool.CreateErrorMessage(e, "入力=" + path));
			}
		}

		#region OPML/OPAL/ATOM/RSS
		/// <summary>
		/// Streams the XML with XmlTextReader. curNode follows folder depth: a folder outline moves
		/// into the new folder, and the closing outline tag moves back to the parent. property
		/// keeps the name of the last element started, which decides where following text or CDATA
		/// goes.
		/// </summary>
		internal static void LoadOPML(string inPath, FavNode inNode)
		{
			try{
				using(XmlTextReader xr = new XmlTextReader(inPath))
				{
					string property, theTitle, theDesc, theURL, theFeed, dateVisited, dateModified, dateAdded, dateNow;
					bool theEntry, AlreadyEntry = false;
					FavNode curNode = inNode, theNode = null;
					
					property = "";
					// Used as the default added date for every outline that has no "added"
					// attribute.
					dateNow = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
					int nodeIcon;
					while (xr.Read())
					{
						switch (xr.NodeType)
						{
						case XmlNodeType.Element:
							// property is updated for every element, not only outline, so text
							// inside "title" or "d" can be routed below.
							if((property = xr.Name) == "outline")
							{
								// Each outline starts from blank fields and "-" dates, so nothing
								// carries over from the previous entry.
								theTitle = theDesc = theURL = theFeed = "";
								dateModified = dateVisited = "-";
								dateAdded = dateNow;
								theEntry = false;
								nodeIcon = 0;
								// A missing type attribute gives null, which falls to the default
								// case and makes the outline a folder.
								switch(xr.GetAttribute("type"))
								{
								case "rss": // FEED
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref theURL, "htmlUrl", xr);
									XmlTool.GetString(ref theFeed, "xmlUrl", xr);
									// The four-argument Bind creates a feed node with htmlUrl as
									// the site and xmlUrl as the feed.
									theNode = curNode.AddNode(Database.Bind(theTitle, theDesc, theURL, theFeed));
									XmlTool.GetString(ref dateVisited, "visited", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									XmlTool.GetInt32(ref nodeIcon, "icon", xr);
									theNode.visited = dateVisited;
									theNode.added = dateAdded;
									theNode.icon = nodeIcon;
									break;
								case "link": // URL
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref theURL, "url", xr);
									theNode = curNode.AddNode(Database.Bind(theTitle, theDesc, theURL));
									// theEntry is set only by the "check" case before it jumps
									// here. Plain "link" outlines leave it false.
									if(theEntry)
										Database.Entry(theNode, false);
									XmlTool.GetString(ref dateVisited, "visited", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									XmlTool.GetInt32(ref nodeIcon, "icon", xr);
									theNode.visited = dateVisited;
									theNode.added = dateAdded;
									theNode.icon = nodeIcon;
									// The modified date is read only for nodes that are not
									// entries.
									if(!theNode.Entry)
									{ // opal
										XmlTool.GetString(ref dateModified, "modified", xr);
										theNode.modified = dateModified;
									}
									break;
								case "check": // CUSTOM
									theEntry = true;
									// A "check" outline is parsed exactly like "link", with the
									// entry flag already set.
									goto case "link";
								case "app": // CUSTOM
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref theURL, "path", xr);
									XmlTool.GetString(ref dateVisited, "visited", xr);
									XmlTool.GetString(ref dateModified, "modified", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									theNode = curNode.AddApp(theTitle, theDesc, theURL, dateAdded, dateVisited, dateModified);
									break;
								case "memo": // CUSTOM
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref dateVisited, "visited", xr);
									XmlTool.GetString(ref dateModified, "modified", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									XmlTool.GetInt32(ref nodeIcon, "icon", xr);
									theNode = curNode.AddMemo(theTitle, theDesc, dateAdded, dateModified, dateVisited, nodeIcon);
									break;
								case "alias": // CUSTOM
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref theURL, "path", xr);
									// Strips the "%alias[" prefix and the last character. For
									// example, "%alias[abc]" has length 11, and Substring(7, 3)
									// gives "abc".
									if(theURL.StartsWith("%alias[")) theURL = theURL.Substring(7, theURL.Length - 8);
									XmlTool.GetString(ref dateVisited, "visited", xr);
									XmlTool.GetString(ref dateModified, "modified", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									XmlTool.GetInt32(ref nodeIcon, "icon", xr);
									theNode = curNode.AddAlias(theTitle, theDesc, theURL, dateAdded, dateVisited, dateModified, nodeIcon);
									break;
								case "seperator": // CUSTOM
									curNode.AddSeperator();
									break;
								// A folder becomes curNode, so later outlines nest under it until
								// its closing outline tag.
								default: // FOLDER
									XmlTool.GetString(ref theTitle, "text", "title", xr);
									XmlTool.GetString(ref theDesc, "description", xr);
									XmlTool.GetString(ref dateModified, "modified", xr);
									XmlTool.GetString(ref dateAdded, XmlDateType.added, "added", xr);
									XmlTool.GetInt32(ref nodeIcon, "icon", xr);
									curNode = curNode.AddFolder(theTitle, theDesc);
									curNode.modified = dateModified;
									curNode.added = dateAdded;
									curNode.icon = nodeIcon;
									break;
								}
							}
							break;
						case XmlNodeType.EndElement:
							// When the closing tag belongs to an item that held CDATA,
							// AlreadyEntry stops it from popping a folder level. The flag is then
							// cleared, so the folder's own closing tag still pops.
							if(xr.Name == "outline" && !AlreadyEntry)
								curNode = curNode.parent;
							AlreadyEntry = false;
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							// CDATA marks the current outline as having content, so its closing
							// tag is not treated as a folder end.
							if(xr.NodeType == XmlNodeType.CDATA)
								AlreadyEntry = true;
							switch(property)
							{
							case "title":
								// The document title replaces the node title only when the title
								// is empty or still the default placeholder text.
								if(inNode.title.Length == 0 || inNode.title == "名称未設定") {
									inNode.title = xr.Value;
								}
								break;
							// The text of a "d" element becomes the comment of the current folder.
							case "d": // OPAL
								curNode.comment = PrefTool.UnescapeCData(xr.Value);
								break;
							// Text directly inside an outline goes to the last node created, which
							// is the item that owns the CDATA.
							case "outline": // CUSTOM
								theNode.comment = PrefTool.UnescapeCData(xr.Value);
								break;
							}
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any parse or IO error marks this file's node as failed. Nodes already added stay
				// in the tree.
				LockStoreError(inNode, ex, inPath);
			}
		}
		#endregion

		#region Internet Explorer
		/// <summary>
		/// Wraps the recursive walk so that an exception anywhere in the directory tree fails the
		/// whole file through LockStoreError.
		/// </summary>
		static void LoadIEFavs(string inPath, FavNode inNode)
		{
			try{
				LoadIE(inPath, inNode);
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// Recursive walk of a favorites directory. Subfolders are added before the .url items of
		/// the same folder, so folders come first in each node.
		/// </summary>
		static void LoadIE(string inPath, FavNode inNode)
		{
			// Runs before GetIEFolderName, so the special-folder test sees the directory name and
			// not the localized title.
			SetIESpecialFolder(inNode);
			GetIEFolderName(inPath, inNode);
			// Each folder's added date comes from the directory itself, and each item's from its
			// .url file.
			inNode.added = FavTool.DateTimeFromIE(inPath);
			FavNode f;
			foreach(string dir in Directory.GetDirectories(inPath))
			{
				f = inNode.AddFolder(Path.GetFileName(dir));
				LoadIE(dir, f);
			}
			foreach(string fav in Directory.GetFiles(inPath, "*.url"))
			{
				f = LoadInternetShortcutFile(fav, true);
				if(f != null)
				{
					f.added = FavTool.DateTimeFromIE(fav);
					inNode.AddNode(f);
				}
			}
		}

		/// <summary>
		/// Only a direct child of a Bookmark-type node whose title equals PrefTool.Disp_IE_Links,
		/// chosen in Setup, becomes the IE link folder.
		/// </summary>
		static void SetIESpecialFolder(FavNode inNode)
		{
			if(inNode.parent != null && inNode.parent.type == FavType.Bookmark
			   && inNode.title == PrefTool.Disp_IE_Links)
			{
				FavTool.SetSpecialFolderType(inNode, SpecialFolderType.IExplorer_Link);
			}
		}

		/// <summary>
		/// For every folder except the bookmark root, reads desktop.ini's LocalizedResourceName of
		/// the form "module,-id". The named string resource is loaded, the directory name is kept
		/// as a macro in the comment, and the resource string becomes the title.
		/// </summary>
		static void GetIEFolderName(string inPath, FavNode inNode)
		{
			if(inNode.type != FavType.Bookmark)
			{
				string ini_file = Path.Combine(inPath, "desktop.ini");
				if(File.Exists(ini_file))
				{
					IniFileTool ini = new IniFileTool(ini_file);
					string name = ini.ReadString(".ShellClassInfo", "LocalizedResourceName");
					if(name.Length > 0)
					{
						// Only a value that splits into exactly two parts is used, so other forms
						// keep the directory name.
						string[] args = TextTool.Split(name, ",-");
						if(args.Length == 2)
						{
							IntPtr h = LoadLibrary(rex_env.Replace(args[0], "C:\\windows"));
							StringBuilder sb = new StringBuilder(255);
							// A non-numeric id makes uint.Parse throw, and LoadIEFavs then reports
							// the whole file as failed.
							LoadString(h, uint.Parse(args[1]), sb, sb.Capacity + 1);
							FreeLibrary(h);
							// An empty result keeps the directory name and leaves the comment
							// unchanged.
							if(sb.Length > 0) {
								inNode.comment = Macros.Append(inNode.comment, MacroKey.temp, SubKey.ie_actual_name, inNode.title);
								inNode.title = sb.ToString();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Public so other code can read a single .url file. With bind false, it builds an unbound
		/// FavNode instead of going through Database.Bind.
		/// </summary>
		public static FavNode LoadInternetShortcutFile(string inPath, bool bind)
		{
			FavNode theNode;
			string url = WinAPI.ReadIniString("InternetShortcut", "URL", inPath);
			// The feed URL is not stored as a feed; it is wrapped in a macro template and passed
			// in the description position.
			string feed = WinAPI.ReadIniString("MonitoredItem", "FeedUrl", inPath);
			if(feed.Length > 0) {
				feed = Macros.SubTemplate(MacroKey.temp, SubKey.ie_slice_feed, Macros.Escape(feed));
			}

			// The title is the file name without ".url".
			string title = Path.GetFileNameWithoutExtension(inPath);
			if(bind) {
				theNode = Database.Bind(title, feed, url);
			} else {
				theNode = new FavNode(FavType.Item, title, feed, url);
			}
			return theNode;
		}
		#endregion

		#region Sleipnir 1.X
		/// <summary>
		/// Reads the Shift-JIS binary format. After an 11-byte header and a 2-byte version, it
		/// expects exactly two top-level folder records, and marks them by position as link folder
		/// and favorites folder.
		/// </summary>
		static void LoadSleipnir(string inPath, FavNode inNode)
		{
			try{
				using(BinaryReader fr = new BinaryReader(new FileInfo(inPath).OpenRead(), Constants.ENCODE_SJIS))
				{
					// When the header does not match, nothing is added and the node still counts
					// as a successful read.
					if(ReadStringFromBR(fr, 11) == "SFV-FORMAT\u001A") // 11 bytes
					{
						int version = fr.ReadInt16(); // 2 bytes
						LoadSleipnir(fr, inNode, version);
						LoadSleipnir(fr, inNode, version);
						// inNode[0] and inNode[1] depend on the two calls above each adding one
						// folder, in this order.
						FavTool.SetSpecialFolderType(inNode[0], SpecialFolderType.Sleipnir_Link);
						FavTool.SetSpecialFolderType(inNode[1], SpecialFolderType.Sleipnir_Favorites);
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// A folder record is name, url, 56 skipped bytes, an icon only when version is 0x65, and
		/// then a child count. The url is passed as the folder's second AddFolder argument.
		/// </summary>
		static void LoadSleipnir(BinaryReader inBR, FavNode inNode, int version)
		{
			string name, url, description;
			int i, icon;
			icon = 0;
			
			name = ReadStringFromBR(inBR);
			url = ReadStringFromBR(inBR);
			inBR.ReadBytes(56);
			if (version == 0x65) {
				icon = inBR.ReadInt32();
			}
			FavNode theNode = inNode.AddFolder(name, url);
			theNode.icon = icon;
			
			int count = inBR.ReadInt32();
			for(i = 0; i < count; ++i)
			{
				// Each child starts with a type byte. 0x02 recurses into a folder record, and any
				// other value is read as an item record.
				if(inBR.ReadByte() == 0x02) { // folder
					LoadSleipnir(inBR, theNode, version);
				} else {
					name = ReadStringFromBR(inBR);
					url = ReadStringFromBR(inBR);
					inBR.ReadBytes(56);	// unknown
					description = ReadStringFromBR(inBR);
					inBR.ReadBytes(4);	// unknown
					// An item named "-" is a separator. Its url and description are still read, so
					// the stream stays aligned.
					if(name != "-") {
						theNode.AddNode(Database.Bind(name, url, description));
					} else {
						theNode.AddSeperator();
					}
				}
			}
		}

		/// <summary>
		/// The length is a 4-byte count of bytes, not characters, decoded as Shift-JIS.
		/// </summary>
		static string ReadStringFromBR(BinaryReader inBR)
		{
			return ReadStringFromBR(inBR, inBR.ReadInt32());
		}

		static string ReadStringFromBR(BinaryReader inBR, int length)
		{
			// Always decodes as Shift-JIS, whatever encoding the reader was built with. That is
			// why the 20-byte header check in LoadSleipnir2 matches its 20 ASCII characters.
			byte[] b = inBR.ReadBytes(length);
			return Constants.ENCODE_SJIS.GetString(b);
		}
		#endregion
		
		#region Sleipnir 2.X
		/// <summary>
		/// Reads the UTF-16 binary format. After the header it skips version-dependent fields, then
		/// reads the root's children with the same record layout as LoadSleipnir2(BinaryReader...).
		/// </summary>
		static void LoadSleipnir2(string inPath, FavNode inNode)
		{
			try{
				using(BinaryReader fr = new BinaryReader(new FileInfo(inPath).OpenRead(), Encoding.Unicode))
				{
					if(ReadStringFromBR(fr, 20) == "FenrirBookmark File\u001A") // 20 bytes
					{
						int version = fr.ReadInt32(); // offset 20; 4bytes
						fr.ReadInt32(); // header size?
						ReadUStringFromBR(fr);
						ReadUStringFromBR(fr);
						// The header uses the same extended layout as an item record when version
						// is 0x65 or higher, and a flat 41-byte skip otherwise. Both must match
						// the file exactly, or every following read is misaligned.
						if(version >= 0x65) {
							fr.ReadInt64(); // DateTime ver.1.7
							fr.ReadUInt32(); // ??
							fr.ReadBytes(4);
							fr.ReadUInt32(); // ??
							fr.ReadBytes(6);
							ReadUStringFromBR(fr);
							ReadUStringFromBR(fr);
							fr.ReadBytes(11);
						} else {
							fr.ReadBytes(41);
						}
						LoadSleipnir2(fr, inNode, version);
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		static void LoadSleipnir2(BinaryReader inBR, FavNode inNode, int version)
		{
			// A direct child of the bookmark root with this fixed Japanese title is marked as the
			// IE link folder.
			if(inNode.parent != null && inNode.parent.type == FavType.Bookmark && inNode.title == "リンク") {
				FavTool.SetSpecialFolderType(inNode, SpecialFolderType.IExplorer_Link);
			}

			int i, count;
			count = inBR.ReadInt32();
			for(i = 0; i < count; ++i)
			{
				int type = inBR.ReadInt32(); // 0:seperator 1:URL 2:folder
				string name, desc;
				uint theIcon;
				long visited;

				name = ReadUStringFromBR(inBR);
				desc = ReadUStringFromBR(inBR);
				theIcon = 0;
				visited = 0;
				// Only version 0x65 and later records carry a visited value and an icon. Older
				// records leave both at zero.
				if(version >= 0x65) {	// ver. 1.7
					inBR.ReadInt64(); // unknown
					visited = inBR.ReadUInt32();
					inBR.ReadBytes(4); // zero?
					theIcon = inBR.ReadUInt32();
					inBR.ReadBytes(6); // unknown
					ReadUStringFromBR(inBR); // unknown
					ReadUStringFromBR(inBR); // unknown
					inBR.ReadBytes(11); // unknown
				} else {
					inBR.ReadBytes(41); // unknown
				}
				
				// Folder records have no url field, so they recurse right after the fixed block.
				// Other records continue with a url and 6 more bytes.
				if(type == 2)
				{ // folder
					FavNode theNode = inNode.AddFolder(name, desc);
					theNode.icon = (int)theIcon;
					LoadSleipnir2(inBR, theNode, version);
					continue;
				}
				
				string url = ReadUStringFromBR(inBR);
				inBR.ReadBytes(6); // unknown
				// A "-" name still reads the url and 6 bytes above, so the next record starts at
				// the right offset.
				if(name == "-") { // seperator
					inNode.AddSeperator();
					continue;
				}
				
				FavNode theNode2;
				// Feed detection: a feed address, or a url ending in ".feed" with that suffix
				// removed, for example "x.feed" becomes "x". Either is bound as a feed with an
				// empty site URL.
				if(FavTool.IsFeedAddress(url)) { // also Sleipnir's Feed
					theNode2 = Database.Bind(name, desc, "", url);
				} else if(url.EndsWith(".feed")) {
					url = url.Substring(0, url.Length - 5);
					theNode2 = Database.Bind(name, desc, "", url);
				} else {
					theNode2 = Database.Bind(name, desc, url);
				}
				// Zero means no visit time, so the node keeps its default visited value.
				if(visited > 0) {
					theNode2.visited = FavTool.DateTimeFromSleipnir(visited);
				}
				inNode.AddNode(theNode2);
			}
		}

		/// <summary>
		/// The prefix is a 2-byte character count, and the characters are decoded with the reader's
		/// encoding. Being unsigned, it is never negative, so only zero takes the empty branch.
		/// </summary>
		static string ReadUStringFromBR(BinaryReader inBR)
		{
			int len = (int)inBR.ReadUInt16();
			if(len <= 0) return "";
			return new string(inBR.ReadChars(len));
		}

		static int SorterSleipnir2(string inPath)
		{
			int sorter = 0;
			string theFile = SoxTool.AbsolutePath(inPath, @".\setting\user.ini");
			if(File.Exists(theFile))
			{
				IniFileTool ifl = new IniFileTool(theFile);
				switch(ifl.ReadInteger("ClientSetting", "SortBookmarkSetting")){
				case 1: sorter = (-1); break;
				case 2: sorter = 1; break;
				case 3: sorter = (-4); break;
				case 4: sorter = 4; break;
				case 9: sorter = (-3); break;
				case 10: sorter = 3; break;
				}
			}
			return sorter;
		}
		#endregion
		
		#region Sleipnir 3.X
		/// <summary>
		/// The JSON keeps every item in the "Items" dictionary keyed by id, and the tree shape in
		/// "TreeStructures". Only structures whose item is named "FENRIRFOLDER" are walked, each
		/// child directly under inNode.
		/// </summary>
		static void LoadSleipnir3(string inPath, FavNode inNode)
		{
			try{
				JsonData root = JsonTool.LoadObject(inPath); // file://[Datadir]/Bookmarks/config.json
				
				if(root != null)
				{
					JsonData jItems = root["Items"];
					// Iterating a JsonData object cast to IEnumerable yields key/value pairs,
					// where the key is the item id.
					foreach(KeyValuePair<string,JsonData> entry in (IEnumerable)root["TreeStructures"])
					{
						if((string)jItems[entry.Key]["name"] == "FENRIRFOLDER")
						{
							foreach(JsonData jChild in entry.Value){
								LoadSleipnir3(inNode, jChild, jItems);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// A tree element is either an object, whose keys are folder ids and whose values hold
		/// child arrays, or a scalar id that names an item. Both are resolved through inDict.
		/// </summary>
		static void LoadSleipnir3(FavNode inNode, JsonData inData, JsonData inDict)
		{
			if(inData.IsObject) // folder/tagfolder
			{
				JsonData	jChild;
				FavNode		theNode;
				bool		isBookmarkBar;
				SpecialFolderType folder_type;
				string		name, label, comment;
				int			addtime;
				
				foreach(KeyValuePair<string,JsonData> child in (IEnumerable)inData)
				{
					jChild = inDict[child.Key];
					// Object entries that are not of type "folder" are ignored together with their
					// children.
					if(JsonTool.GetString(jChild, "type") == "folder")
					{
						// The fixed names are relabeled only for permanent folders. A
						// non-permanent "UNCLASSIFIED" or "BOOKMARKBAR" keeps its raw name and
						// gets no special type.
						isBookmarkBar = JsonTool.GetInt32(jChild, "permanent") == 1;
						folder_type = SpecialFolderType.None;
						switch(name = label = JsonTool.GetString(jChild, "name"))
						{
						case "UNCLASSIFIED":
							if(!isBookmarkBar) break;
							label = "未整理のフォルダ";
							folder_type = SpecialFolderType.Sleipnir3_Unclassified;
							break;
						case "BOOKMARKBAR":
							if(isBookmarkBar) {
								label = "ブックマークバー";
								folder_type = SpecialFolderType.Sleipnir_Link;
							}
							break;
						}
						comment = JsonTool.GetString(jChild, "comment");
						
						theNode = inNode.AddFolder(label, comment);
						if((addtime = JsonTool.GetInt32(jChild, "addtime")) > 0) {
							theNode.added = FavTool.DateTimeFromSleipnir(addtime);
						}
						FavTool.SetSpecialFolderType(theNode, folder_type);

						// Children are read only when the value is an array. Any other value gives
						// an empty folder.
						if(child.Value.IsArray)
						{
							foreach(JsonData jGrandChild in child.Value){
								LoadSleipnir3(theNode, jGrandChild, inDict);
							}
						}
					}
				}
			}
			else
			{ // item/tagitem
				// The scalar is used as a key into the item dictionary. Entries whose type is not
				// "item" are skipped.
				JsonData jTarget = inDict[inData.ToString()];
				if(JsonTool.GetString(jTarget, "type") == "item")
				{
					FavNode theNode;
					string theURL, theFeedURL, theTitle, theComment;
					int additiontime;

					theURL = JsonTool.GetString(jTarget, "uri");
					theTitle = JsonTool.GetString(jTarget, "name");
					// An item with no uri and the name "-" is a separator.
					if(theURL.Length == 0 && theTitle == "-"){
						inNode.AddSeperator();
						return;
					}
					theComment = LoadSleipnir3Labels(
						JsonTool.GetJsonData(jTarget, "label"),
						inDict,
						JsonTool.GetString(jTarget, "comment")
					);
					
					// A "feed" key makes this a feed. feeduri, when present, is the feed URL and
					// uri is the site; otherwise uri itself is the feed and the site is empty. A
					// ".feed" suffix is removed in both cases.
					if(JsonTool.Exists(jTarget, "feed"))
					{ // RSS
						theFeedURL = JsonTool.GetString(jTarget, "feeduri");
						if(theFeedURL.Length > 0)
						{	// theFeedURL is original
							if(theFeedURL.EndsWith(".feed")){
								theFeedURL = theFeedURL.Substring(0, theFeedURL.Length - 5);
							}
							theNode = inNode.AddNode(Database.Bind(theTitle, theComment, theURL, theFeedURL));
						}
						else
						{
							if(theURL.EndsWith(".feed")){
								theURL = theURL.Substring(0, theURL.Length - 5);
							}
							theNode = inNode.AddNode(Database.Bind(theTitle, theComment, "", theURL));
						}
					}
					else
					{
						theNode = inNode.AddNode(Database.Bind(theTitle, theComment, theURL));
					}
					// A zero or missing addtime leaves the default added date.
					if((additiontime = JsonTool.GetInt32(jTarget, "addtime")) > 0) {
						theNode.added = FavTool.DateTimeFromSleipnir(additiontime);
					}
				}
			}
		}

		/// <summary>
		/// Appends label names as a tags macro. For example, comment "c" with labels named "x" and
		/// "y" gives "c\r\n%tags[x;y]"; an empty comment gives "%tags[x;y]", and no labels returns
		/// the comment unchanged.
		/// </summary>
		static string LoadSleipnir3Labels(JsonData inData, JsonData inDict, string inComment)
		{
			if(inData != null && inData.IsArray && inData.Count > 0)
			{
				var list = new List<string>();
				string label;
				foreach(JsonData jChild in inData)
				{
					label = JsonTool.GetString(inDict[jChild.ToString()], "name");
					list.Add(label);
				}
				if(list.Count > 0) {
					string comment = inComment;
					if(comment.Length > 0){
						comment += "\r\n";
					}
					return string.Format("{0}%tags[{1}]", comment, string.Join(";", list.ToArray()));
				}
			}
			return inComment;
		}
		
		/// <summary>
		/// Maps FolderBookmark SortType in user.ini to 1, 4 or 3, and negates it unless
		/// SortAscending is exactly "true". For example, "uri" with "false" gives -4; an unknown
		/// type stays 0 and is never negated.
		/// </summary>
		static int SorterSleipnir3(string inPath)
		{
			int sorter = 0;
			string theFile = SoxTool.AbsolutePath(inPath, @".\user.ini");
			if(File.Exists(theFile))
			{
				IniFileTool ifl = new IniFileTool(theFile);
				switch(ifl.ReadString("FolderBookmark", "SortType"))
				{
				case "name":		sorter = 1;  break;
				case "uri":			sorter = 4;  break;
				case "visited-time":sorter = 3;  break;
				}
				if(sorter > 0 && ifl.ReadString("FolderBookmark", "SortAscending") != "true") {
					sorter *= -1;
				}
			}
			return sorter;

		}
		#endregion
		
		/// <summary>
		/// The data is a serialized object graph. LoadLunascapeDictionary first records, for each
		/// data type, where each needed field sits among its children. The top-level items are then
		/// read from a fixed path, and any other structure throws and is reported through
		/// LockStoreError.
		/// </summary>
		static void LoadLunascape(string inPath, FavNode inNode)
		{
			try{
				// Since Lunascape 5.1
				XmlElement root = XmlTool.Load(inPath);
				Dictionary<string, int[]> dic = LoadLunascapeDictionary(root);
				foreach(XmlElement e in root["d"].ChildNodes[1]["d"].ChildNodes) {
					LoadLunascape(inNode, e, dic);
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}
		
		/// <summary>
		/// Only "TreeItem" elements are read. The first "d" child holds the data element, whose "s"
		/// attribute names the type, and any later "d" children are nested tree items.
		/// </summary>
		static void LoadLunascape(FavNode inNode, XmlElement inE, Dictionary<string, int[]> inD)
		{
			// as type
			// SeparatorItemData
			// ShellLinkItemData
			// LBMPageLinkItem
			// LBMOuterLinkItemData
			// RSSDateItemData
			// SBMOuterLinkItemData (share bookmark)
			// ShellFolderItemData
			// LBMFolderItemData
			if(inE.GetAttribute("k") != "TreeItem") return;
			XmlNodeList d = inE["d"].ChildNodes;
			if(d.Count == 0) return;
			XmlElement d0 = d[0]["d"];
			string type = d0.GetAttribute("s");
			// Shell link items are dropped, together with any children.
			if(type == "ShellLinkItemData") return;
			if(type == "SeparatorItemData") {
				inNode.AddSeperator();
				return;
			}
			string title, linkURL;
			// Caption becomes the node title and Comment its description, both looked up through
			// the per-type field index.
			string comment = GetLunascapeElement(d0, inD, type, LunaElement.Caption);
			string desc = GetLunascapeElement(d0, inD, type, LunaElement.Comment);
			string dateVisited = FavTool.DateTimeFromLunascape(GetLunascapeElement(d0, inD, type, LunaElement.LastUseDate));
			string dateAdded = FavTool.DateTimeFromLunascape(GetLunascapeElement(d0, inD, type, LunaElement.CreateDate));
			int nodeIcon;
			// A missing or non-numeric icon index gives icon 0.
			if(!int.TryParse(GetLunascapeElement(d0, inD, type, LunaElement.IconIndex), out nodeIcon)) {
				nodeIcon = 0;
			}
			FavNode theNode;
			// A type name starting with "RSS" is a feed, with LinkURL as the site and SourceURI as
			// the feed address.
			if(type.StartsWith("RSS")) { // FEED
				linkURL = GetLunascapeElement(d0, inD, type, LunaElement.LinkURL);
				string visitURL = GetLunascapeElement(d0, inD, type, LunaElement.SourceURI);
				inNode.AddNode(theNode = Database.Bind(comment, desc, linkURL, visitURL));
				theNode.visited = dateVisited;
				theNode.added = dateAdded;
				theNode.icon = nodeIcon;
			}
			else if(type.EndsWith("FolderItemData") || type=="LBMOuterLinkItemData") { // FOLDER
				theNode = inNode.AddFolder(comment, desc);
				theNode.added = dateAdded;
				theNode.icon = nodeIcon;
				// The parent here is inNode, so a top-level folder with this fixed Japanese title
				// is marked as the IE link folder.
				if(theNode.parent.type == FavType.Bookmark && theNode.title == "リンク") {
					FavTool.SetSpecialFolderType(theNode, SpecialFolderType.IExplorer_Link);
				}
				// A shared-bookmark folder records its URL, built from the defined prefix and
				// SbmGuid, in the comment.
				if(type=="LBMOuterLinkItemData") { // 共有ブックマーク
					theNode.AppendComment(GetLunascapeGaiaURL(GetLunascapeElement(d0, inD, type, LunaElement.SbmGuid)));
				}
				if(d.Count > 1) {
					for(int i = 1; i < d.Count; ++i) {
						LoadLunascape(theNode, (XmlElement)d[i], inD);
					}
				}
			} else { // URL
				// For shared-bookmark items, the link is built from SbmGuid instead of LinkURL.
				if(type == "SBMOuterLinkItemData") { // 共有ブックマーク
					linkURL = GetLunascapeGaiaURL(GetLunascapeElement(d0, inD, type, LunaElement.SbmGuid));
				} else {
					linkURL = GetLunascapeElement(d0, inD, type, LunaElement.LinkURL);
				}
				inNode.AddNode(theNode = Database.Bind(comment, desc, linkURL));
				theNode.visited = dateVisited;
				theNode.added = dateAdded;
				theNode.icon = nodeIcon;
			}
		}
		
		/// <summary>
		/// Ordinals are used as indexes into the int[10] arrays built by LoadLunascapeDictionary,
		/// so the order must stay in step with those arrays.
		/// </summary>
		enum LunaElement { Caption, Comment, LinkURL, SourceURI, SbmGuid, IconIndex, LastUseDate, CreateDate }

		/// <summary>
		/// Returns the text of the child at the position recorded for this type and field. A field
		/// never listed for the type keeps its zero default and reads the first child, and a type
		/// missing from the dictionary throws.
		/// </summary>
		static string GetLunascapeElement(XmlElement inE, Dictionary<string, int[]> inD, string type, LunaElement le) {
			return inE.ChildNodes[inD[type][(int)le]].InnerText;
		}

		static string GetLunascapeGaiaURL(string inURL) {
			return string.Format("{0}{1}", PrefTool.GetDefinedString("lunascape_gaia_url"), inURL);
		}
		
		/// <summary>
		/// For each "def" whose type name ends in "Data", records the child position of each known
		/// field. For example, children k="Caption" then k="LinkURL" give ar[0]=0 and ar[2]=1. A
		/// repeated type name makes Add throw.
		/// </summary>
		static Dictionary<string, int[]> LoadLunascapeDictionary(XmlElement inE)
		{
			int[] ar;
			string type, key;
			LunaElement leKey;
			Dictionary<string, int[]> dic = new Dictionary<string, int[]>();
			foreach(XmlElement e in inE.GetElementsByTagName("def"))
			{
				type = e.GetAttribute("s");
				if(type.EndsWith("Data")) {
					ar = new int[10];
					for(int i = 0; i < e.ChildNodes.Count; ++i) {
						switch(key = ((XmlElement)e.ChildNodes[i]).GetAttribute("k")) {
						case "Caption": case "Comment": case "LinkURL": case "SbmGuid": case "SourceURI":
						case "IconIndex": case "LastUseDate": case "CreateDate":
							leKey = (LunaElement)Enum.Parse(typeof(LunaElement), key);
							ar[(int)leKey] = i;
							break;
						}
					}
					dic.Add(type, ar);
				}
			}
			return dic;
		}
		
		/// <summary>
		/// Public and without its own try block, so load or parse errors reach the caller. Each
		/// page-link entry under a history root is passed to AppendHistory as title, url and visit
		/// date.
		/// </summary>
		public static void LoadLunascapeHistory(string inPath, String3EventHandler AppendHistory)
		{
			// runtime.dat
			XmlDocument doc = new XmlDocument();
			doc.Load(inPath);
			Dictionary<string, int[]> dic = LoadLunascapeDictionary(doc.DocumentElement);
			foreach(XmlElement e1 in doc.SelectNodes("//d[@s='BrowserHistoryRootTreeItem']"))
			{
				foreach(XmlElement e2 in e1.ChildNodes)
				{
					XmlElement e3 = e2["d"];
					string type = e3.GetAttribute("s");
					if(type == "LBMPageLinkItem")
					{
						// The page-link element wraps the real data one level down under "o", and
						// that inner element's own type decides which field positions are used.
						e3 = e3["o"]["d"];
						type = e3.GetAttribute("s");
						string url = GetLunascapeElement(e3, dic, type, LunaElement.LinkURL);
						// Blank pages are skipped, and an empty caption falls back to the URL.
						if(url == "about:blank") continue;
						string title = GetLunascapeElement(e3, dic, type, LunaElement.Caption);
						if(title.Length == 0) title = url;
						string date = FavTool.DateTimeFromLunascape(GetLunascapeElement(e3, dic, type, LunaElement.LastUseDate));
						AppendHistory(title, url, date);
					}
				}
			}
		}
		
		#region Firefox HTML
		// V1.0.x:Firefox 2.0 [http://www.netscape.com/eng/mozilla/2.0/relnotes/demo/bookmark.html]
		// V1.5.x:Firefox 3.5 [http://www.netscape.com/eng/mozilla/3.0/relnotes/demo/bookmark-fmt.html]
		static void LoadFirefoxHtml(string inPath, FavNode inNode)
		{
			// Reads the file line by line, not as HTML. theNode is the current folder; folderNode
			// is the folder current at the latest DT tag; itemNode is the folder or item last
			// created, which receives DD comments. Once a DD has been seen, flag makes any later
			// line without "<" a continuation of itemNode's comment.
			try{
				using(StreamReader sr = new StreamReader(inPath))
				{
					// A first line without the doctype leaves the node empty but counted as a
					// successful read.
					if(sr.ReadLine().StartsWith("<!DOCTYPE NETSCAPE-Bookmark"))
					{
						string s, str, title, visitURL, feedURL, theDesc, dateVisited, dateAdded;
						FavNode theNode = inNode, folderNode = null, itemNode = null;
						bool flag = false;
						
						while((s = sr.ReadLine()) != null)
						{
							// Reset on every line, so an entry without ADD_DATE gets "-" and never
							// the previous entry's date.
							dateAdded = "-";
							if(s.IndexOf("<") < 0)
							{
								if(flag)
									itemNode.AppendComment(HttpUtility.HtmlDecode(s));
								continue;
							}
							int pos;
							// A folder header. pos ends past the last attribute match, so the rest
							// of the line is the folder title.
							if((pos = s.IndexOf("<DT><H3")) >= 0)
							{
								folderNode = theNode; // key of new item
								s = s.Substring(pos + 7);
								pos = 0;
								
								Match m = HtmlTool.MatchAttribute(s);
								bool blnBar = false;
								for(; m.Success; m = m.NextMatch())
								{
									switch(m.Groups[1].Value.ToUpper())
									{
									case "ADD_DATE":
										dateAdded = FavTool.DateTimeFromFirefox(m.Groups[2].Value);
										break;
									case "PERSONAL_TOOLBAR_FOLDER":
										if(m.Groups[2].Value == "true")
											blnBar = true;
										break;
									}
									// Tracks the end of the last attribute, so the text after the
									// final attribute becomes the title.
									pos = m.Index + m.Length;
								}
								str = HtmlTool.GetInnerText(s.Substring(pos));
								// The new folder becomes current and also the target for a
								// following DD comment.
								theNode = theNode.AddFolder(str);
								itemNode = theNode;
								theNode.added = dateAdded;
								if(blnBar)
									FavTool.SetSpecialFolderType(theNode, SpecialFolderType.Firefox_ToolBar);
								continue;
							}
							if(s.IndexOf("</DL") >= 0) // enf of items
							{
								// A closing list moves up one level but never above inNode, whose
								// parent is Root because LoadFav added it there.
								if(theNode.parent != PrefTool.Root)
									theNode = theNode.parent;
								continue;
							}
							if(s.IndexOf("<HR") >= 0) // dots of seperator (= Sleipnir original type)
							{
								theNode.AddSeperator();
								continue;
							}
							if((pos = s.IndexOf("<DD")) >= 0) // comment
							{
								if(folderNode != null)
								{
									// pos + 4 skips the "<DD>" tag. A DD seen before any DT is
									// ignored, because folderNode is still null.
									itemNode.comment = HttpUtility.HtmlDecode(s.Substring(pos + 4));
									flag = true;
								}
								continue;
							}
							if((pos = s.IndexOf("<DT><A")) >= 0)
							{
								// Items go into the folder current at this line.
								folderNode = theNode; // key of new item
								title = theDesc = visitURL = "";
								feedURL = "";
								dateVisited = "-";
								s = s.Substring(pos + 6);
								pos = 0;
								
								for(Match m = HtmlTool.MatchAttribute(s); m.Success; m = m.NextMatch())
								{
									switch(m.Groups[1].Value.ToUpper())
									{
									case "HREF":
										visitURL = m.Groups[2].Value;
										break;
									case "FEEDURL":
										feedURL = m.Groups[2].Value;
										break;
									case "LAST_VISIT":
										dateVisited = FavTool.DateTimeFromFirefox(m.Groups[2].Value);
										break;
									case "ADD_DATE":
										dateAdded = FavTool.DateTimeFromFirefox(m.Groups[2].Value);
										break;
									}
									pos = m.Index + m.Length;
								}
								title = HtmlTool.GetInnerText(s.Substring(pos));
								
								// A FEEDURL attribute makes the item a feed, with HREF as the
								// site.
								if(feedURL.Length > 0) { // RSS
									itemNode = folderNode.AddNode(Database.Bind(title, theDesc, visitURL, feedURL));
								}
								else {
									itemNode = folderNode.AddNode(Database.Bind(title, theDesc, visitURL));
								}
								itemNode.added = dateAdded;
								itemNode.visited = dateVisited;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}
		#endregion

		#region Firefox SQLite (3.X)
		/// <summary>
		/// The database is copied first with FileTool.CopyLockedFile. copied reports whether a copy
		/// was made, and only a copy is deleted afterwards. The id of the row with guid
		/// "tags________" is read once so the walk can leave out the tags subtree.
		/// </summary>
		static void LoadFirefoxSQLite(string inPath, FavNode inNode)
		{
			try{
				bool copied = false;
				string temp = FileTool.CopyLockedFile(inPath, "firefox", ref copied);
				using(SQLiteConnection conn = new SQLiteConnection("Data Source=" + temp))
				{
					conn.Open();
					int tags_id = SQLiteTool.ReadInt32(conn,
					                                   string.Format("SELECT id FROM moz_bookmarks WHERE guid='{0}'", "tags________")
					                                  );
					// The walk starts at row id 1, whose direct folder children are the built-in
					// roots.
					LoadFirefoxSQLite(conn, 1, tags_id, inNode);

					// bookmarks toolbar -> menu -> other bookmarks
					inNode.child.Sort((x, y) =>
					                  FavTool.GetSpecialFolderType(x) - FavTool.GetSpecialFolderType(y));

					conn.Close();
				}
				if(copied) File.Delete(temp);
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// Recursively adds the children of one row in their position order. The tags folder is
		/// never entered, so tags do not appear as folders and are read later by
		/// LoadFirefoxSQLiteTag.
		/// </summary>
		static void LoadFirefoxSQLite(SQLiteConnection inDB, int parent, int tags_id, FavNode inNode)
		{
			if(parent == tags_id) return;
			
			using(SQLiteCommand cmd = inDB.CreateCommand())
			{
				cmd.CommandText = string.Format("SELECT id,type,title,fk,dateAdded,guid FROM moz_bookmarks WHERE parent={0} ORDER BY position", parent);
				using(SQLiteDataReader dr = cmd.ExecuteReader())
				{
					while(dr.Read())
					{
						int parent_id, fk_id, type;
						FavType nType;
						SpecialFolderType folder_type;
						string temp = "";
						
						// Column 0 is the row's own id, which later serves as the parent key for
						// recursion and for annotation lookups.
						parent_id = dr.GetInt32(0);
						type = dr.GetInt32(1);

						folder_type = SpecialFolderType.None;
						// Under row 1, only the menu, toolbar and unfiled roots are kept, with
						// fixed Japanese titles. Any other root folder is skipped with its whole
						// subtree.
						if(parent == 1 && type == 2) { // special folder
							switch(SQLiteTool.GetString(dr, 5, ""))
							{
							case "menu________": // bookmarks menu
								temp = "ブックマークメニュー";
								folder_type = SpecialFolderType.Firefox3_Menu;
								break;
							case "toolbar_____": // bookmarks toolbar
								temp = "ブックマークツールバー";
								folder_type = SpecialFolderType.Firefox3_ToolBar;
								break;
							case "unfiled_____": // other bookmarks
								temp = "他のブックマーク";
								folder_type = SpecialFolderType.Firefox3_Unfiled;
								break;
							}
							if(folder_type == SpecialFolderType.None) continue; // mobile bookmarks
						}

						nType = FavType.Unknown;
						switch(type)
						{
						case 1:  nType = FavType.Item;      break; // TYPE_BOOKMARK
						case 2:  nType = FavType.Folder;    break; // TYPE_FOLDER
						case 3:  nType = FavType.Seperator; break; // TYPE_SEPARATOR
						}
						string dummy = "";
						string theURL = dummy;
						string feedURL = dummy;
						string theDesc = dummy;
						// Rows other than the built-in roots take their title from column 2, or ""
						// when it is null.
						if(temp.Length == 0) {
							temp = SQLiteTool.GetString(dr, 2, theDesc);
						}
						using(SQLiteCommand annoCmd = inDB.CreateCommand())
						{
							// Annotations can change the node kind. A smart-bookmark annotation
							// makes an Alias, and a feed annotation makes a Feed, which replaces
							// Folder, so such folders are bound as feeds and their children are
							// not read.
							annoCmd.CommandText = string.Format("SELECT anno_attribute_id,content FROM moz_items_annos WHERE item_id={0}", parent_id);
							using(SQLiteDataReader reader2 = annoCmd.ExecuteReader())
							{
								while(reader2.Read())
								{
									int anno_attribute_id = reader2.GetInt32(0);
									switch(SQLiteTool.ReadString(inDB,
									                             string.Format("SELECT name FROM moz_anno_attributes WHERE id={0}", anno_attribute_id))
									      )
									{
									case "Places/SmartBookmark":
										nType = FavType.Alias;
										break;
									case "bookmarkProperties/description":
										theDesc = reader2.GetString(1);
										break;
									case "livemark/feedURI":
										nType = FavType.Feed; // Feed status is stored in each item anno.
										feedURL = reader2.GetString(1);
										break;
									case "livemark/siteURI":
										theURL = reader2.GetString(1);
										break;
									}
								}
							}
						}

						FavNode theNode = null;
						switch(nType)
						{
						case FavType.Folder:
							theNode = inNode.AddFolder(temp, theDesc);
							FavTool.SetSpecialFolderType(theNode, folder_type);
							// Recursion uses the child's id as the next parent.
							LoadFirefoxSQLite(inDB, parent_id, tags_id, theNode);
							break;
						case FavType.Feed:
							inNode.AddNode(theNode = Database.Bind(temp, theDesc, theURL, feedURL));
							break;
						case FavType.Item:
						case FavType.Alias:// 実体はピン付きの item
							// Column 3 links to the place row that holds the URL. The same id is
							// used for the visit, keyword and tag lookups.
							fk_id = dr.GetInt32(3);
							theURL = SQLiteTool.ReadString(inDB,
							                               string.Format("SELECT url FROM moz_places WHERE id={0}",  fk_id)
							                              );
							inNode.AddNode(theNode = Database.Bind(temp, theDesc, theURL));
							// The visit query orders newest first, so its first value is the most
							// recent visit.
							theNode.visited = FavTool.DateTimeFromFirefox3(SQLiteTool.ReadInt64(inDB,
							                                             string.Format("SELECT visit_date FROM moz_historyvisits WHERE place_id={0} ORDER BY visit_date DESC", fk_id))
							                                        );
							// Smart bookmarks, marked either by annotation or by a "place:" URL,
							// get a smart marker macro in the comment.
							if(nType == FavType.Alias || theURL.StartsWith("place:")/*Smart BookmarksはURL=place:XXX*/)
							{
								theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.firefox_smart, "");
							}
							string keyword = SQLiteTool.ReadString(
								inDB,
								string.Format("SELECT keyword FROM moz_keywords WHERE place_id={0}", fk_id)
							);
							if(keyword.Length > 0) {
								theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.firefox_keyword, keyword);
							}
							
							// parent is passed so the tag lookup can ignore this bookmark row
							// itself.
							LoadFirefoxSQLiteTag(inDB, theNode, fk_id, parent, tags_id);
							break;
						case FavType.Seperator:
							inNode.AddSeperator();
							break;
						}
						// The added date comes from column 4 for every node except separators.
						if(nType != FavType.Seperator)
						{
							theNode.added = FavTool.DateTimeFromFirefox3(dr.GetInt64(4));
						}
					}
				}
			}
		}

		// Fx3.5
		static void LoadFirefoxSQLiteTag(SQLiteConnection inDB, FavNode inNode, int fk, int parent, int tags_id)
		{
			using(SQLiteCommand cmd = inDB.CreateCommand()) {
				// Finds every other row pointing at the same place. When that row's parent is a
				// child of the tags folder, the parent is a tag folder, and its title is the tag
				// name.
				cmd.CommandText = string.Format("SELECT parent FROM moz_bookmarks WHERE fk={0} AND parent<>{1}", fk, parent);
				using(SQLiteDataReader dr = cmd.ExecuteReader())
				{
					int id;
					string title;
					StringBuilder builder = new StringBuilder();
					while(dr.Read())
					{
						id = dr.GetInt32(0);
						if(SQLiteTool.ReadInt32(inDB, string.Format("SELECT parent FROM moz_bookmarks WHERE id={0}", id)) == tags_id)
						{ // Firefox Tag
							title = SQLiteTool.ReadString(inDB,
							                              string.Format("SELECT title FROM moz_bookmarks WHERE id={0}", id) );
							if(title.Length > 0)
							{
								if(builder.Length > 0) {
									builder.Append(";");
								}
								builder.Append(title);
							}
						}
					}
					// Tag names are joined with ";". For example, tags "a" and "b" give a tags
					// macro holding "a;b", appended to the comment.
					if(builder.Length > 0) {
						inNode.AppendComment(Macros.MacroTemplate(MacroKey.tags, builder.ToString()));
					}
				}
			}
		}
		#endregion

		#region Firefox Json
		/// <summary>
		/// Reads a JSON backup. Only the menu, toolbar and unfiled roots become folders, each with
		/// its JSON title and special type, and any other root is ignored.
		/// </summary>
		static void LoadFirefoxJson(string inPath, FavNode inNode)
		{
			try{
				JsonData root = JsonTool.LoadObject(inPath);
				if(root != null) {
					root = root["children"];
					SpecialFolderType folder_type;
					foreach(JsonData j1 in root) {
						folder_type = SpecialFolderType.None;
						switch(JsonTool.GetString(j1, "root")) {
						case "bookmarksMenuFolder": // bookmarks menu
							folder_type = SpecialFolderType.Firefox3_Menu;
							break;
						case "toolbarFolder": // bookmarks toolbar
							folder_type = SpecialFolderType.Firefox3_ToolBar;
							break;
						case "unfiledBookmarksFolder": // other bookmarks
							folder_type = SpecialFolderType.Firefox3_Unfiled;
							break;
						}
						if(folder_type != SpecialFolderType.None) {
							var theNode = inNode.AddFolder(JsonTool.GetString(j1, "title"));
							FavTool.SetSpecialFolderType(theNode, folder_type);
							foreach(JsonData j2 in j1["children"]) {
								LoadFirefoxJson(theNode, j2);
							}
						}
					}
				}
			} catch(Exception ex) {
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// Containers with a livemark feedURI annotation become feeds, and other containers become
		/// folders whose children are read recursively. Plain places become items, and separators
		/// are kept.
		/// </summary>
		static void LoadFirefoxJson(FavNode inNode, JsonData inData)
		{
			string theType = JsonTool.GetString(inData, "type");
			switch(theType)
			{
			case "text/x-moz-place-container":
			{
				string		theTitle, theURL, feedURL, theDesc;
				FavNode		theNode;
				theTitle = JsonTool.GetString(inData, "title");
				if(JsonTool.Exists(inData, "annos")) {
					JsonData	annos = inData["annos"];
					theDesc = LoadFirefoxJsonComment2(annos);
					feedURL = LoadFirefoxJsonAnno2(annos, "livemark/feedURI");
					theURL = LoadFirefoxJsonAnno2(annos,  "livemark/siteURI");
				} else {
					theDesc = theURL = feedURL = "";
				}
				if(feedURL.Length > 0) { // RSS
					inNode.AddNode(theNode = Database.Bind(theTitle, theDesc, theURL, feedURL));
				} else {
					theNode = inNode.AddFolder(theTitle, theDesc);
					foreach(JsonData j2 in inData["children"]) {
						LoadFirefoxJson(theNode, j2);
					}
				}
				if(JsonTool.Exists(inData, "dateAdded")) {
					// The JSON number is cast to long and converted with the same function as the
					// SQLite timestamps.
					theNode.added = FavTool.DateTimeFromFirefox3((long)inData["dateAdded"]);
				}
			}
				break;
			case "text/x-moz-place":
			{
				FavNode theNode;
				string theTitle, dummy, theDesc;
				theTitle = JsonTool.GetString(inData, "title");
				dummy = JsonTool.GetString(inData, "uri");
				theDesc = LoadFirefoxJsonComment(inData);
				inNode.AddNode(theNode = Database.Bind(theTitle, theDesc, dummy));
				// A "place:" URI gets the smart marker instead of tags. Otherwise, comma-separated
				// tags are stored with ";" as separator.
				if(dummy.StartsWith("place:")) {
					theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.firefox_smart, "");
				} else if(JsonTool.Exists(inData, "tags")) {
					theNode.AppendComment(Macros.MacroTemplate(MacroKey.tags, ((string)inData["tags"]).Replace(",", ";")));
				}
				if(JsonTool.Exists(inData, "dateAdded")) {
					theNode.added = FavTool.DateTimeFromFirefox3((long)inData["dateAdded"]);
				}
			}
				break;
			case "text/x-moz-place-separator":
				inNode.AddSeperator();
				break;
			}
		}
		
		// dateAdded unit: 1millionth second = /1000000
		private static string LoadFirefoxJsonAnno(JsonData inData, string inName) { // anno = [{ name:XXX, value:YYY, flags:ZZZ, expires:WWWW}]
			if(!JsonTool.Exists(inData, "annos")) return "";
			return LoadFirefoxJsonAnno2(inData["annos"], inName);
		}
		/// <summary>
		/// Returns the value of the first annotation with the given name, or "" when none matches.
		/// </summary>
		static string LoadFirefoxJsonAnno2(JsonData annos, string inName)
		{
			foreach(JsonData anno in annos){
				if((string)anno["name"] == inName) {
					return (string)anno["value"];
				}
			}
			return "";
		}
		static string LoadFirefoxJsonComment(JsonData inData) {
			return LoadFirefoxJsonAnno(inData, "bookmarkProperties/description");
		}
		static string LoadFirefoxJsonComment2(JsonData annos) {
			return LoadFirefoxJsonAnno2(annos, "bookmarkProperties/description");
		}
		#endregion
		
		#region Opera
		/// <summary>
		/// Parses the text hotlist as records. A "#URL", "#FOLDER" or "#SEPERATOR" line opens a
		/// record, tab-indented NAME=VALUE lines fill it, and a blank line closes it. A "-" line
		/// between records returns to the enclosing folder.
		/// </summary>
		static void LoadOpera(string inPath, FavNode inNode)
		{
			try{
				using(StreamReader sr = new StreamReader(inPath))
				{
					if(sr.ReadLine().StartsWith("Opera Hotlist"))
					{ // adr only
						FavType type = FavType.Unknown;
						bool isTrash = false;
						int barPosition = -1;
						
						// [#URL]    [NAME, URL, [DESCRIPTION], [SHORT NAME], [SHORTCUT], [XPOS], [YPOS], [CREATED], [VISITED], [PERSONALBAR_POS]
						// [#FOLDER] [NAME, [DESCRIPTION], [SHORT NAME], [XPOS], [YPOS], [CREATED], [VISITED], [PERSONALBAR_POS], TRASH FOLDER=1]
						// [#SEPERATOR] [NAME, [XPOS], [YPOS]]
						// [-] = END FOLDER
						string s, par, theTitle, thePath, dateVisited, dateCreated, theDesc;
						par = theTitle = theDesc = thePath = dateVisited = dateCreated = "";
						// The stack starts with inNode, so a "-" at top level returns to inNode.
						// An extra "-" beyond that throws and fails the file.
						FavNode theNode = inNode;
						System.Collections.Generic.Stack<FavNode> stack = new System.Collections.Generic.Stack<FavNode>();
						stack.Push(theNode);

						while((s = sr.ReadLine()) != null)
						{
							if(type == FavType.Unknown)
							{
								if(s.StartsWith("#URL")) {
									type = FavType.Item;
								} else if(s.StartsWith("#FOLDER")) {
									type = FavType.Folder;
								} else if(s.StartsWith("#SEPERATOR")) {
									type = FavType.Seperator;
								} else if(s.StartsWith("-")) {
									// Only the folder changes here. type stays Unknown, so the
									// next line is again tested as a record header.
									theNode = stack.Pop();
								}
								if(type != FavType.Unknown)
								{
									// Fields reset only when a new record opens, so every record
									// starts from "-" dates and empty text.
									dateVisited = dateCreated = "-";
									thePath = theTitle = theDesc = "";
									isTrash = false;
									barPosition = -1;
								}
							}
							else if(s.Length == 0)
							{ // Item Finish
								switch(type)
								{
								case FavType.Item:
									FavNode itemNode = theNode.AddNode(Database.Bind(theTitle, theDesc, thePath));
									itemNode.visited = dateVisited;
									itemNode.added = dateCreated;
									SetOperaBarPos(itemNode, barPosition);
									break;
								case FavType.Folder:
									// The current folder is saved before moving into the new one,
									// so the matching "-" can restore it.
									stack.Push(theNode);
									theNode = theNode.AddFolder(theTitle, theDesc);
									theNode.added = dateCreated;
									SetOperaBarPos(theNode, barPosition);
									if(isTrash) {
										FavTool.SetSpecialFolderType(theNode, SpecialFolderType.Opera_Trash);
									}
									break;
								case FavType.Seperator:
									theNode.AddSeperator();
									break;
								}
								// Resetting to Unknown makes the next line a record header again.
								type = FavType.Unknown;
							}
							else if(LoadOperaPar(ref theTitle, "NAME", s)) {
							} else if(LoadOperaPar(ref thePath, "URL", s)) {
							} else if(LoadOperaPar(ref dateVisited, "VISITED", s)) {
								dateVisited = FavTool.DateTimeFromFirefox(dateVisited);
							} else if(LoadOperaPar(ref dateCreated, "CREATED", s)) {
								dateCreated = FavTool.DateTimeFromFirefox(dateCreated);
							} else if(LoadOperaPar(ref theDesc, "DESCRIPTION", s)) {
								theDesc = theDesc.Replace("\u0002\u0002", "\r\n");
							} else if(LoadOperaPar(ref par, "PERSONALBAR_POS", s)) {
								// A value that is not a number makes int.Parse throw, and the
								// whole file is reported as failed.
								barPosition = int.Parse(par);
							} else if(LoadOperaPar(ref par, "TRASH FOLDER", s)) {
								isTrash = true;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}
		
		// >=Opera7
		static void SetOperaBarPos(FavNode inNode, int index)
		{
			if(index >= 0) {
				inNode.comment = Macros.Append(inNode.comment, MacroKey.temp, SubKey.opera_bar_pos, index.ToString());
			}
		}
		
		// "\t"+inName+"="で始まっていればtrue、始まらなければfalse
		static bool LoadOperaPar(ref string inPar, string inName, string inLine)
		{
			// Example: inName "NAME" with line "\tNAME=Foo" gives a prefix of length 6, and
			// Substring(2 + 4) returns "Foo". The 2 counts the tab and the "=".
			string theName = "\t" + inName + "=";
			if(inLine.StartsWith(theName)) {
				inPar = inLine.Substring(2 + inName.Length);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The ini file is chosen by the bookmark path. SortBy maps to 1, 4, 3 or 5, and is negated
		/// unless SortAsc is 1. For example, "2" with SortAsc 0 gives -4.
		/// </summary>
		static int SorterOpera(string inPath)
		{
			int sorter = 0;
			string theFile = SoxTool.AbsolutePath(inPath, inPath.Contains(@"bookmarks.adr") ? @".\operaprefs.ini" : @".\opera6.ini");
			if(File.Exists(theFile))
			{
				IniFileTool ifl = new IniFileTool(theFile);
				switch(ifl.ReadString("HotListWindow", "SortBy")) 
				{
				case "0":     sorter = 1; break; // TEXT
				case "2":     sorter = 4; break; // URL
				case "4":     sorter = 3; break; // visited
				case "5":     sorter = 5; break; // created
				}
				if(sorter > 0 && ifl.ReadInteger("HotListWindow", "SortAsc") != 1) {
					sorter *= -1;
				}
			}
			return sorter;
		}
		
		/// <summary>
		/// Reads an ini-style file where each "[Index ..." section, up to a blank line, is one
		/// record of name, id, parent id, type and search text. From all records, only the
		/// top-level type-2 record with the fixed Japanese name is used as the root of the tree.
		/// </summary>
		static void LoadOperaFeed(string inPath, FavNode inNode)
		{
			try{
				List<OperaFeedData> list = new List<OperaFeedData>();
				using(StreamReader sr = new StreamReader(inPath))
				{
					if(sr.ReadLine().StartsWith("Opera Preferences"))
					{
						bool startContent = false;
						string s;
						string[] ar;
						char[] sep = new char[] {'='};
						OperaFeedData data = null;
						while((s = sr.ReadLine()) != null)
						{
							// A header seen while a section is still open is not treated as a new
							// section, so sections must be separated by blank lines.
							if(!startContent && s.StartsWith("[Index "))
							{
								startContent = true;
								data = new OperaFeedData();
							}
							else if(startContent && s.Length == 0)
							{
								startContent = false;
								list.Add(data);
							}
							else if(startContent)
							{
								// Splits at the first "=" only, so values may contain "=".
								ar = s.Split(sep, 2);
								if(ar.Length == 2)
								{
									switch(ar[0])
									{
									case "Name":
										data.name = ar[1];
										break;
									case "Id":
										data.id = long.Parse(ar[1]);
										break;
									case "Parent Id":
										data.parent = long.Parse(ar[1]);
										break;
									case "Type":
										data.type = int.Parse(ar[1]);
										break;
									case "Search Text": // though Type = 5
										data.url = ar[1];
										break;
									}
								}
							}
						}
						// The last section is kept even when the file ends without a blank line.
						if(startContent) {
							list.Add(data);
						}
					
						// ピックアップ対象は標準のニュースフィードだけ
						data = list.Find(cData => cData.type == 2 && cData.parent == 0 && cData.name == "ニュースフィード");
						if(data != null)
						{
							LoadOperaFeed(data, inNode, list);
						}
					}
				}
			}
			catch(Exception ex)
			{
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// One parsed section. parent holds the id of the enclosing record, and 0 marks a top-level
		/// record.
		/// </summary>
		class OperaFeedData {
			public string name, url;
			public int type;
			public long id, parent;
		}

		/// <summary>
		/// Rebuilds the tree from parent ids. Type 2 adds its children straight into inNode, type 7
		/// becomes a folder, type 5 becomes a feed whose address is the search text, and other
		/// types are dropped.
		/// </summary>
		static void LoadOperaFeed(OperaFeedData inData, FavNode inNode, List<OperaFeedData> inDB)
		{
			switch(inData.type)
			{
			case 2: // root
				foreach(OperaFeedData cData in inDB.FindAll(cData => cData.parent == inData.id)){
					LoadOperaFeed(cData, inNode, inDB);
				}
				break;
			case 7: // folder
				FavNode theNode = inNode.AddFolder(inData.name);
				foreach(OperaFeedData cData in inDB.FindAll(cData => cData.parent == inData.id)){
					LoadOperaFeed(cData, theNode, inDB);
				}
				break;
			case 5: // feed
				inNode.AddNode(Database.Bind(inData.name, "", "", inData.url));
				break;
			}
		}
		#endregion
		
		#region Opera 25
		// http://operasoftware.github.io/specs/bookmarks.html
		static void LoadOpera25(string inPath, FavNode inNode) {
			// The built-in roots are placed first, then sorted by special folder type in
			// descending order, the reverse of LoadFirefoxSQLite.
			try{
				JsonData root = JsonTool.LoadObject(inPath);
				if(root != null) {
					LoadOpera25(inNode, root["roots"], BookmarkType.Opera25B);
					inNode.child.Sort((x, y) =>
					                  FavTool.GetSpecialFolderType(y) - FavTool.GetSpecialFolderType(x));
				}
			}
			catch(Exception ex) {
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// Each known root key is built as a folder by LoadChrome and then given its special type.
		/// "custom_root" is read recursively into the same inNode, so its roots appear at the same
		/// level. Keys not listed are ignored.
		/// </summary>
		static void LoadOpera25(FavNode inNode, JsonData json, BookmarkType bmType) {
			SpecialFolderType folder_type;
			FavNode theNode;
			foreach(KeyValuePair<string,JsonData> entry in (IEnumerable)json) {
				folder_type = SpecialFolderType.None;
				switch(entry.Key) {
				case "bookmark_bar":folder_type = SpecialFolderType.Chrome_ToolBar;break;
				case "custom_root": LoadOpera25(inNode, entry.Value, bmType); continue;
				case "speedDial":   folder_type = SpecialFolderType.Opera25_SpeedDial; break;
				case "trash":       folder_type = SpecialFolderType.Opera25_Trash; break;
				case "userRoot":    folder_type = SpecialFolderType.Opera25_UserRoot; break;
				}
				if(folder_type != SpecialFolderType.None) {
					// Passing Opera25B means LoadChrome reads no meta_info comments for these
					// nodes.
					FavTool.SetSpecialFolderType(
						(theNode = LoadChrome(inNode, entry.Value, bmType)),
						folder_type
					);
					if(folder_type == SpecialFolderType.Opera25_SpeedDial) {
						theNode.title = "スピードダイヤル";
					}
				}
			}
		}
		#endregion
		
		#region Vivaldi
		// Vivaldi File v1.4
		static void LoadVivaldi(string inPath, FavNode inNode) {
			// The bookmark bar's children are added directly under inNode with no bar folder, and
			// the trash becomes a marked folder. Other roots are ignored.
			try{
				JsonData root = JsonTool.LoadObject(inPath);
				if(root != null) {
					root = root["roots"];
					
					foreach(KeyValuePair<string,JsonData> entry in (IEnumerable)root)
					{
						switch(entry.Key)
						{
						case "bookmark_bar":
							foreach(JsonData child in entry.Value["children"]) {
								LoadChrome(inNode, child, BookmarkType.Vivaldi);
							}
							break;
						case "trash":
							FavTool.SetSpecialFolderType(LoadChrome(inNode, entry.Value, BookmarkType.Vivaldi), SpecialFolderType.Vivaldi_Trash);
							break;
						}
					}
				}
			} catch(Exception ex) {
				LockStoreError(inNode, ex, inPath);
			}
		}
		#endregion
		
		#region Brave
		static void LoadBrave(string inPath, FavNode inNode) {
			// Brave and Edge use the Chrome layout. Because neither type is handled in the
			// meta_info switch, their nodes get no comments from it.
			LoadChrome(inPath, inNode, BookmarkType.Brave);
		}
		#endregion
		
		#region Microsoft Edge
		// since Win 10.0.0+ (Edge 12.3+)
		static void LoadEdge(string inPath, FavNode inNode) {
			LoadChrome(inPath, inNode, BookmarkType.Edge);
		}
		#endregion
		
		#region Microsoft Edge - Collection
		// >= Win10 Insider Fast 
		static void LoadEdgeCollection(string inPath, FavNode inNode) {
			// Opens the database directly, without copying. Each collection becomes a folder, and
			// its items are read in relationship order through nested commands on the same
			// connection.
			try{
				using(SQLiteConnection conn = new SQLiteConnection("Data Source=" + inPath)) {
					conn.Open();
					using(SQLiteCommand cmd = conn.CreateCommand()) {
						cmd.CommandText = "SELECT id,date_modified,title FROM collections ORDER BY position";
						using(SQLiteDataReader dr = cmd.ExecuteReader())
						{
							while(dr.Read())
							{
								string id = dr.GetString(0);
								string itemId, url, theTitle, desc;
								// The collection's modified date is kept on the folder;
								// dateModified is then reused for each item.
								string dateModified = FavTool.DateTimeFromEdgeCollection(dr.GetDouble(1));
								theTitle = dr.GetString(2);
								FavNode collItem = inNode.AddFolder(theTitle);
								collItem.modified = dateModified;
								
								using(SQLiteCommand cmd2 = conn.CreateCommand()) {
									cmd2.CommandText = "SELECT item_id FROM collections_items_relationship WHERE parent_id=@parent_id ORDER BY position";
									cmd2.Parameters.AddWithValue("@parent_id", id);
									using(SQLiteDataReader dr2 = cmd2.ExecuteReader())
									{
										while(dr2.Read())
										{
											itemId = dr2.GetString(0);
											using(SQLiteCommand cmd3 = conn.CreateCommand()) {
												cmd3.CommandText = "SELECT date_modified,title,source,text_content,type FROM items WHERE id=@id";
												cmd3.Parameters.AddWithValue("@id", itemId);
												using(SQLiteDataReader dr3 = cmd3.ExecuteReader())
												{
													if(dr3.Read())
													{
														dateModified = FavTool.DateTimeFromEdgeCollection(dr3.GetDouble(0));
														desc = dr3.GetString(3);
														// An annotation item becomes a memo with a default
														// title and its text content. The continue moves on
														// to the next relationship row, and the using blocks
														// still dispose dr3 and cmd3.
														if(dr3.GetString(4) == "annotation") { // メモ
															collItem.AddMemo("名称未設定", desc, "-", dateModified, "-", 0);
															continue;
														}
														theTitle = dr3.GetString(1);
														// The source column holds JSON, and only its "url"
														// field is used.
														url = (string)JsonMapper.ToObject(dr3.GetString(2))["url"];
														
														using(SQLiteCommand cmd4 = conn.CreateCommand()) { // アイテムのメモを探す
															cmd4.CommandText = "SELECT text FROM comments WHERE id=@id";
															cmd4.Parameters.AddWithValue("@id", itemId);
															using(SQLiteDataReader dr4 = cmd4.ExecuteReader())
															{
																if(dr4.Read()) {
																	// A comment row is appended under a dashed divider.
																	// For example, "a" and "b" give
																	// "a\r\n-----------------\r\nb"; an empty
																	// description gets just the comment.
																	if(desc.Length > 0) {
																		desc = desc + "\r\n-----------------\r\n" + dr4.GetString(0);
																	} else {
																		desc = dr4.GetString(0);
																	}
																}
															}
														}
														collItem.AddItem(theTitle, desc, url).modified = dateModified;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch(Exception ex) {
				LockStoreError(inNode, ex, inPath);
			}
		}
		#endregion
		
		#region Chrome
		static void LoadChrome(string inPath, FavNode inNode) {
			LoadChrome(inPath, inNode, BookmarkType.Chrome);
		}

		/// <summary>
		/// Only the bookmark bar and "other" roots are read, each as a folder with its special
		/// type. Any other key under "roots" is ignored.
		/// </summary>
		static void LoadChrome(string inPath, FavNode inNode, BookmarkType bmType) {
			try{
				JsonData root = JsonTool.LoadObject(inPath);
				if(root != null) {
					root = root["roots"];
					SpecialFolderType folder_type;
					
					foreach(KeyValuePair<string,JsonData> entry in (IEnumerable)root)
					{
						folder_type = SpecialFolderType.None;
						switch(entry.Key)
						{
						case "bookmark_bar":
							folder_type = SpecialFolderType.Chrome_ToolBar;
							break;
						case "other":
							folder_type = SpecialFolderType.Chrome_Other;
							break;
						}
						if(folder_type != SpecialFolderType.None) {
							FavTool.SetSpecialFolderType(LoadChrome(inNode, entry.Value, bmType), folder_type);
						}
					}
				}
			} catch(Exception ex) {
				LockStoreError(inNode, ex, inPath);
			}
		}

		/// <summary>
		/// Builds one node and its subtree and returns it, so callers can set a special folder
		/// type. Every entry, including separators, must have a numeric "date_added" string, or
		/// long.Parse throws and the whole file fails.
		/// </summary>
		static FavNode LoadChrome(FavNode inNode, JsonData inData, BookmarkType bmType)
		{
			FavNode theNode;
			string title = (string)inData["name"];
			JsonData meta;
			if((string)inData["type"] == "folder")
			{ // folder
				theNode = inNode.AddFolder(title);
				foreach(JsonData curData in inData["children"]) {
					LoadChrome(theNode, curData, bmType);
				}
			} else {
				// Only the Vivaldi type treats a "---" title as a separator. For other types, it
				// is an ordinary item.
				if(bmType == BookmarkType.Vivaldi && title == "---") { // Seperator
					theNode = inNode.AddSeperator();
				} else {
					theNode = inNode.AddNode(Database.Bind(title, string.Empty, (string)inData["url"]));
				}
			}
			theNode.added = FavTool.DateTimeFromChrome(long.Parse((string)inData["date_added"]));
			
			// meta_info is read only for the Vivaldi and Chrome types.
			if((meta = JsonTool.GetJsonData(inData, "meta_info")) != null) {
				bool isFolder = theNode.IsFolder;
				switch(bmType) {
				case BookmarkType.Vivaldi:
					/*
					 1.6777:
						"meta_info":{
							"Description":"memo","Nickname":"keyword","Stack":false,"Thumbnail":"...",
							"Bookmarkbar":false, "Speeddial":true
						},
					 1.7391:
						"meta_info":{
							"Description":"DESC",
							"Nickname":"NICK",
							"Thumbnail":"...",
							"Partner":0,
							"Stack": { // false
								"Preview":false,
								"Type":"default",
								"Expanded":true
							},
							"FunctionType":{
							 "type":0,
							 "value":""
							},
							"Content":false, // false=Custom content   => Stack type
							"Bookmarkbar":false,
							"Speeddial":false
						}
					*/
					if(theNode.type != FavType.Seperator)
					{
						// For Vivaldi, the description replaces the comment, and the nickname,
						// speed-dial flag and bar flag are appended as macros. The two flags apply
						// only to folders.
						theNode.comment = JsonTool.GetString(meta, "Description");
						string nickname = JsonTool.GetString(meta, "Nickname");
						if(nickname.Length > 0) {
							theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.firefox_keyword, nickname);
						}
						if(isFolder){
							if(JsonTool.GetBoolean(meta, "Speeddial")) {
								theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.special_folder, SpecialFolderType.Vivaldi_SpeedDial.ToString());
							}
							if(JsonTool.GetBoolean(meta, "Bookmarkbar")) {
								theNode.comment = Macros.Append(theNode.comment, MacroKey.temp, SubKey.special_folder, SpecialFolderType.Vivaldi_ToolBar.ToString());
							}
						}
					}
					break;
				case BookmarkType.Chrome:
					// For Chrome, folders read "stars.description" and items read "stars.note" as
					// the comment.
					theNode.comment = JsonTool.GetString(meta, "stars." + (isFolder ? "description" : "note"));
					break;
				}
			}
			return theNode;
		}
		#endregion
	}
}
