using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml;

using LitJson;

namespace iCBM3 {
	//ブックマーク出力
	public class FavWriter {
		#region フィールドデータ
		/// <summary>
		/// When true, PackedNode sorts top-level nodes into the format's special folders (toolbar,
		/// menu, trash and so on); when false, every node goes under one default container.
		/// </summary>
		private static bool flag_classify;		//出力フォルダ
		/// <summary>
		/// Passed as the alias argument by the FavNode[] overloads: when true, Alias nodes are
		/// resolved with FavTool.SolveAlias and the target is written in their place, and the
		/// recursion then passes false so resolution goes only one level deep.
		/// </summary>
		private static bool flag_alias;			//プロキシ
		/// <summary>
		/// When true, PackedNode drops any node whose special folder type FavTool.IsTrashFolder
		/// reports as trash.
		/// </summary>
		private static bool flag_exclude_trash;	//ゴミ箱を除外
		/// <summary>
		/// Read by EnableFeed: 0 keeps every feed, 1 keeps only feeds with Entry set, and any other
		/// value drops all feeds.
		/// </summary>
		private static int flag_feed;			//フィード
		/// <summary>
		/// Read by EnableSeperator: separators are written only while this is 0.
		/// </summary>
		private static int flag_seperator;		//仕切り
		/// <summary>
		/// Read by GetComment: 0 strips temp macros, 1 keeps only the tags macro, 2 strips all
		/// macros, and any other value drops the comment.
		/// </summary>
		private static int flag_comment;		//コメント

		/// <summary>
		/// Collects error text from every worker during one SaveFav run; it is null outside a
		/// StartStoreError/EndStoreError pair.
		/// </summary>
		private static StringBuilder sberr;		//エラー内容

		/// <summary>
		/// Guards appends to sberr, because StringBuilder does not synchronize appends from several
		/// worker threads; Setup creates it.
		/// </summary>
		private static object mObj1;			//ロックオブジェクト
		#endregion

		//セットアップ
		public static void Setup() {
			// Must run before the first LockStoreError call, because lock on a null reference
			// throws ArgumentNullException.
			mObj1 = new object();
		}

		//フラグデータ
		public static void SetFlag(bool b1, bool b2, bool b3, int n1, int n2, int n3) {
			// Arguments map by position: b1 to classify, b2 to alias, b3 to exclude trash, n1 to
			// feed, n2 to separator and n3 to comment.
			flag_classify = b1;
			flag_alias = b2;
			flag_exclude_trash = b3;
			flag_feed = n1;
			flag_seperator = n2;
			flag_comment = n3;
		}

		//ブックマーク保存済みデータ
		public static async Task<(int write, int error, int busy)> SaveFav(FavNode[] inNodes) {
			// Workers change write and error with Interlocked.Increment, so the counts stay exact
			// while several tasks run at once.
			int busy = 0, error = 0, write = 0;
			// The blocking queue lets several workers take files from one list without two workers
			// ever getting the same file.
			BlockingCollection<BookmarkFile> queue = new BlockingCollection<BookmarkFile>();

			// A file qualifies only if it is marked Edited and its root node did not load with
			// FavResult.Error; with a selection, it must also own one of the selected nodes,
			// matched by BookmarkInfo reference.
			foreach (BookmarkFile theInfo in PrefTool.bookmarks) {
				if (theInfo.Edited && theInfo.node.result != FavResult.Error) {
					if (inNodes == null || Array.Exists<FavNode>(inNodes, (FavNode x) => (x.BookmarkInfo == theInfo))) {
						// A file whose browser process is running is counted as busy and never
						// queued, so it is not overwritten while that program has it open.
						if (BrowserIsBusy(theInfo.type)) {
							busy++;
						} else {
							queue.Add(theInfo);
						}
					}
				}
			}
			// CompleteAdding lets GetConsumingEnumerable finish once the queue is empty, instead
			// of blocking each worker while it waits for more files.
			queue.CompleteAdding();

			// 保存対象が対象アプリでファイルが開かれていたらエラー
			if (inNodes == null && busy > 0) {
				// With no selection, a single busy file cancels the whole run: nothing is written
				// and the result is (0, 0, busy). With a selection, busy files are skipped and the
				// others are still saved.
				return (write, error, busy);
			}
			// 保存対象が存在したら保存
			if (queue.Count > 0) {
				// バックグラウンドとして並列実行したい処理を定義する
				Action SaveBookmarks = () => {
					// Each worker runs this loop until the shared queue is empty; SaveFav2 returns
					// true on failure, so a true result counts as an error.
					foreach (BookmarkFile theInfo in queue.GetConsumingEnumerable()) {
						// ブックマーク保存処理
						if (SaveFav2(theInfo)) {
							Interlocked.Increment(ref error);
						} else {
							Interlocked.Increment(ref write);
						}
					}
				};

				// The error buffer has to exist before any worker starts, because a failing writer
				// appends to it straight away.
				StartStoreError();
				var tasks = new List<Task>();
				// One worker per queued file, capped by the setting. For example, 5 queued files
				// with bookmark_max_write 3 start 3 tasks that share the 5 files, while 2 files
				// with a cap of 3 start 2 tasks.
				int capacity = Math.Min(PrefTool.bookmark_max_write, queue.Count);
				for (int n = 0; n < capacity; n++) {
					// Every task runs the same draining lambda, so work is split by whichever task
					// takes the next file.
					tasks.Add(Task.Run(() => {
						SaveBookmarks();
					}));
				}
				// 処理の完了を待たずに戻す場合
				if (inNodes != null) {
					// With a selection the method awaits asynchronously; with none, Task.WaitAll
					// blocks the calling thread until every worker has finished.
					await Task.WhenAll(tasks);
				} else {
					Task.WaitAll(tasks.ToArray());
				}
				// The report is written only when at least one file failed; either way the buffer
				// is cleared and released.
				EndStoreError(error > 0);
			}
			// busy here counts only files skipped because their browser was running, not files
			// that failed.
			return (write, error, busy);
		}

		// ブラウザビジー状態
		public static bool BrowserIsBusy(BookmarkType inType) {
			// ブラウザのプロセスが起動しているか否かを調べる
			bool r = false;
			// Maps each browser type to the process name that FileTool.IsBrowserActive checks; the
			// variants of one browser share a name, and types with no case (Trash, Default, Scrap)
			// are never busy.
			switch (inType) {
				case BookmarkType.IExplorer:
					r = FileTool.IsBrowserActive("iexplore");
					break;
				case BookmarkType.Sleipnir:
				case BookmarkType.Sleipnir2:
				case BookmarkType.Sleipnir3:
					r = FileTool.IsBrowserActive("sleipnir");
					break;
				case BookmarkType.Firefox_Html:
				case BookmarkType.Firefox_SQLite:
				case BookmarkType.Firefox_Json:
					r = FileTool.IsBrowserActive("firefox");
					break;
				case BookmarkType.OperaB:
				case BookmarkType.Opera25B:
					r = FileTool.IsBrowserActive("opera");
					break;
				case BookmarkType.Vivaldi:
					r = FileTool.IsBrowserActive("vivaldi");
					break;
				case BookmarkType.Brave:
					r = FileTool.IsBrowserActive("brave");
					break;
				case BookmarkType.Edge:
					r = FileTool.IsBrowserActive("msedge");
					break;
				case BookmarkType.Chrome:
					r = FileTool.IsBrowserActive("chrome");
					break;
			}
			return r;
		}

		//ブックマーク保存済みデータ
		public static bool SaveFav2(BookmarkFile inInfo) {
			// Because these fields are static, zeroing them changes every later writer until
			// SetFlag runs again: all feeds and separators are kept, and GetComment strips only
			// temp macros.
			FavWriter.flag_seperator = FavWriter.flag_comment = FavWriter.flag_feed = 0; //FormFavの設定にかかわらず出力
			bool rs = false;
			// Each case backs up the target with FileTool.CreateBackup before overwriting it,
			// except IExplorer, whose writer clears and rebuilds a folder. Firefox_SQLite and
			// Chrome pass false as the second backup argument.
			switch(inInfo.type) {
				case BookmarkType.Trash:
				case BookmarkType.Default:
				case BookmarkType.Scrap:
					FileTool.CreateBackup(inInfo.FullPath, true);
					// The program's own stores are written as extended OPML (export false, extend
					// true, alias false), which keeps app, memo, alias and separator nodes plus
					// icon and date attributes.
					rs = SaveOPML(inInfo.FullPath, inInfo.node, false, true, false);
					break;
				case BookmarkType.IExplorer:
					rs = SaveIE(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Sleipnir:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveSleipnir(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Sleipnir2:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveSleipnir2(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Sleipnir3:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveSleipnir3(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Firefox_Html:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveFirefoxHtml(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Firefox_Json:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveFirefoxJson(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Firefox_SQLite:
					FileTool.CreateBackup(inInfo.FullPath, false);
					rs = SaveFirefoxSQLite(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.OperaB:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveOpera(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Opera25B:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveOpera25(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Vivaldi:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveVivaldi(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Brave:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveBrave(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Edge:
					FileTool.CreateBackup(inInfo.FullPath, true);
					rs = SaveEdge(inInfo.FullPath, inInfo.node, false);
					break;
				case BookmarkType.Chrome:
					FileTool.CreateBackup(inInfo.FullPath, false);
					rs = SaveChrome(inInfo.FullPath, inInfo.node, false);
					break;
			}
			// A successful write clears Edited so the next SaveFav skips the file; after a failure
			// the flag stays set and a later SaveFav picks the file up again.
			if (!rs) inInfo.Edited = false;
			return rs;
		}

		// エラーレポート開始
		public static void StartStoreError() {
			// Any earlier buffer is replaced, so text not yet flushed by EndStoreError is
			// discarded.
			FavWriter.sberr = new StringBuilder();
		}

		//エラーレポート出力
		public static void EndStoreError(bool error) {
			// FileTool.OutputError gets all collected messages as one string only when the caller
			// reports a failure.
			if (error) FileTool.OutputError(FavWriter.sberr.ToString());
			FavWriter.sberr.Clear();
			FavWriter.sberr = null;
		}

		//エラー項目を保存
		private static void LockStoreError(Exception e, string path) {
			// Several workers can fail at the same moment, so each append is done under mObj1.
			lock (FavWriter.mObj1) {
				FavWriter.sberr.Append(FileTool.CreateErrorMessage(e, "出力=" + path));
			}
		}

		//エラー項目を保存
		private static void LockStoreError(BookmarkType type, string path) {
			// Logged when a template cannot be loaded or no template path is defined for the type,
			// as opposed to an exception.
			lock (FavWriter.mObj1) {
				FavWriter.sberr.Append(string.Format("入力={0}\n{1}形式のテンプレートが見つかりません\n------------------------\n", path, type));
			}
		}

		#region OPML出力
		//OPML出力
		public static bool SaveOPML(string inPath, FavNode[] inNodes, bool extend) {
			// The called overload takes (export, extend, alias), so this public entry exports with
			// export true, the caller's extend and the global alias flag.
			return FavWriter.SaveOPML(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Scrap),true,extend,FavWriter.flag_alias);
		}

		//OPML出力
		public static bool SaveOPML(string inPath, FavNode inNode, bool export, bool extend, bool alias) {
			// rs starts as failure and turns false only after the document is finished, so any
			// exception leaves true.
			bool rs=true;
			try {
				// The using block closes the file before the method returns, including when an
				// exception reaches the catch.
				using (XmlTextWriter xw = new XmlTextWriter(inPath, Encoding.UTF8)) {
					xw.Formatting=Formatting.Indented;
					xw.WriteStartDocument();
					xw.WriteStartElement("opml");
					xw.WriteAttributeString("version","1.0");

					xw.WriteStartElement("head");
					xw.WriteStartElement("title");
					xw.WriteString(inNode.title);
					xw.WriteEndElement();
					xw.WriteStartElement("dateModified");
					// The modified date is the local time of the export, not a date taken from the
					// nodes.
					xw.WriteString(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
					xw.WriteEndElement();
					xw.WriteStartElement("ownerName");
					xw.WriteString(Environment.UserName);
					xw.WriteEndElement();
					xw.WriteEndElement();

					xw.WriteStartElement("body");
					// The root node supplies only the head title; its children become the
					// top-level outlines in body.
					foreach (FavNode node in inNode.child) {
						FavWriter.SaveOPML(xw,node,alias,export,extend);
					}
					// WriteFullEndElement writes an explicit </body> even when the root has no
					// children, instead of a self-closing tag.
					xw.WriteFullEndElement();

					xw.WriteFullEndElement();
					xw.WriteEndDocument();
					rs=false;
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//OPML出力
		private static void SaveOPML(XmlTextWriter inXW, FavNode inNode, bool alias, bool export, bool extend) {
			// Each case either writes one complete outline and returns, or breaks and falls
			// through to the folder check below; nodes whose type has no case also reach that
			// check.
			switch (inNode.type) {
				case FavType.Feed:
					// Disabled feeds break instead of returning, so they still reach the folder
					// check after the switch.
					if (!FavWriter.EnableFeed(inNode)) break;
					SaveOPML1(inXW, inNode, "rss");
					inXW.WriteAttributeString("xmlUrl",inNode.rss);
					inXW.WriteAttributeString("htmlUrl",inNode.url);
					if (extend) SaveOPML4(inXW,inNode);
					FavWriter.SaveOPML2(inXW,inNode,extend);
					inXW.WriteEndElement();
					return;
				case FavType.Item:
					if (FavWriter.IsSpecialItem(inNode,2)) break;
					// An item is typed "check" only in an extended export with Entry set; every
					// other item becomes "link".
					SaveOPML1(inXW, inNode, (export && extend && inNode.Entry) ? "check" : "link");
					inXW.WriteAttributeString("url",inNode.url);
					if (extend) {
						FavWriter.SaveOPML4(inXW, inNode);
						if (inNode.Entry) {
							// Entry is also stored as a fixed description marker, so an extended
							// file keeps it even when the type attribute is "link".
							inXW.WriteAttributeString("description","%check[]");
						}
					}
					FavWriter.SaveOPML2(inXW,inNode,extend);
					inXW.WriteEndElement();
					return;
				case FavType.App:
					// App and Memo nodes exist only in extended output; a plain OPML export drops
					// them.
					if (!extend) break;
					SaveOPML1(inXW, inNode, "app");
					inXW.WriteAttributeString("path",inNode.url);
					FavWriter.SaveOPML3(inXW,inNode);
					FavWriter.SaveOPML2(inXW,inNode,extend);
					inXW.WriteEndElement();
					return;
				case FavType.Memo:
					if (!extend) break;
					SaveOPML1(inXW, inNode, "memo");
					FavWriter.SaveOPML4(inXW,inNode);
					FavWriter.SaveOPML2(inXW,inNode,extend);
					inXW.WriteEndElement();
					return;
				// Extended output keeps the alias itself with its target path. Plain output, when
				// alias is true, writes the resolved target with alias false, so an alias that
				// points to another alias is not followed further.
				case FavType.Alias:
					if (extend) {
						SaveOPML1(inXW, inNode, "alias");
						inXW.WriteAttributeString("path",inNode.url);
						FavWriter.SaveOPML4(inXW, inNode);
						FavWriter.SaveOPML2(inXW,inNode,extend);
						inXW.WriteEndElement();
					}
					else if (alias) {
						// An alias whose target cannot be resolved writes nothing.
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveOPML(inXW, theNode, false, export, extend);
					}
					return;
				case FavType.Seperator:
					if (!extend) break;
					if (!FavWriter.EnableSeperator) break;
					// A null node makes SaveOPML1 skip the text attribute, so a separator has only
					// type="seperator".
					FavWriter.SaveOPML1(inXW, null, "seperator");
					inXW.WriteEndElement();
					return;
			}
			// In plain output a folder carries only text and an empty type; icon, dates and
			// comment are added only when extend is true.
			if (inNode.IsFolder) {
				SaveOPML1(inXW, inNode, "");
				if (extend) {
					FavWriter.SaveOPML4(inXW,inNode);
					FavWriter.SaveOPML2(inXW,inNode,extend);
				}
				foreach (FavNode node in inNode.child) {
					FavWriter.SaveOPML(inXW,node,alias,export,extend);
				}
				// Empty folders still get an explicit close tag, so a reader sees an outline with
				// no children rather than a leaf.
				inXW.WriteFullEndElement();
			}
		}

		//属性：アウトプット開始
		private static void SaveOPML1(XmlTextWriter inXW, FavNode inNode, string type) {
			// Opens the outline element and leaves it open; every caller writes its own attributes
			// and then closes the element.
			inXW.WriteStartElement("outline");
			if (inNode!=null) inXW.WriteAttributeString("text", inNode.title);
			inXW.WriteAttributeString("type", type);
		}

		//属性：コメント
		private static void SaveOPML2(XmlTextWriter inXW, FavNode inNode, bool extend) {
			// Extended output writes the raw comment as escaped CDATA, wrapped in a d element for
			// folders. Plain output writes the filtered comment as a description attribute.
			// Callers call this after all other attributes, because XmlTextWriter cannot add
			// attributes once content has been written.
			if (inNode.comment.Length>0) {
				if (extend) {
					if (inNode.type==FavType.Folder) inXW.WriteStartElement("d");
					inXW.WriteCData(PrefTool.EscapeCData(inNode.comment));
					if (inNode.type==FavType.Folder) inXW.WriteEndElement();
				}
				else {
					inXW.WriteAttributeString("description", FavWriter.GetComment(inNode.comment));
				}
			}
		}

		//属性：訪問、編集、作成
		private static void SaveOPML3(XmlTextWriter inXW, FavNode inNode) {
			// A "-" value means no date, and that attribute is left out.
			if (inNode.visited!="-") inXW.WriteAttributeString("visited", inNode.visited);
			if (inNode.modified!="-") inXW.WriteAttributeString("modified", inNode.modified);
			if (inNode.added!="-") inXW.WriteAttributeString("added", inNode.added);
		}

		//属性：アイコン
		private static void SaveOPML4(XmlTextWriter inXW, FavNode inNode) {
			FavWriter.SaveOPML3(inXW, inNode);
			// The date attributes come first through SaveOPML3, then icon is written as its
			// ToString text.
			inXW.WriteAttributeString("icon",inNode.icon.ToString());
		}
		#endregion

		#region IE出力
		//IE出力
		public static bool SaveIE(string inPath, FavNode[] inNodes) {
			// Packs the selection with IExplorer folders (a links folder under the root) before
			// writing it as a shortcut tree.
			return FavWriter.SaveIE(inPath, FavWriter.PackedNode(inNodes,BookmarkType.IExplorer),FavWriter.flag_alias);
		}

		//IE出力
		public static bool SaveIE(string inPath, FavNode inNode, bool alias) {
			// inPath is a directory, not a file: the existing favorites there are deleted first,
			// then each root child becomes a .url file or a subfolder.
			bool rs=true;
			try {
				// Clearing first makes bookmarks removed from the tree disappear from disk, since
				// the writer only ever adds entries.
				FavWriter.ClearFavoritesFolder(inPath);
				FavTool.SetNow();
				foreach (FavNode node in inNode.child) {
					FavWriter.SaveIE2(inPath,node,alias);
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//IE出力
		private static void SaveIE2(string inPath, FavNode inNode, bool alias) {
			// Computed before the switch; it is null for types other than Feed, Item and folders,
			// so the Alias branch works from inPath instead.
			string ntPath=DuplicateCheckedPath(inPath,inNode);
			switch (inNode.type) {
				case FavType.Item:
					// Only the firefox_smart marker (mode 0) excludes an item here, so
					// ie_slice_feed items are kept and SaveInternetShortcutFile can write their
					// feed URL.
					if (inNode.url.Length>0 && !FavWriter.IsSpecialItem(inNode,0)) {
						FavWriter.SaveInternetShortcutFile(ntPath, inNode);
						// The added date is applied to the new file after writing, so writing the
						// file does not replace it.
						FavTool.DateTimeToIEF(inNode.added, ntPath);
					}
					return;
				case FavType.Feed:
					// An enabled feed is written exactly like an item, using its url and not its
					// rss address.
					if (FavWriter.EnableFeed(inNode)) goto case FavType.Item;
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) SaveIE2(inPath,theNode,false);
					}
					return;
				default:
					if (inNode.IsFolder) {
						// DuplicateCheckedPath already chose a name that is not in use, so this
						// normally creates a new folder for the node.
						if (!Directory.Exists(ntPath)) Directory.CreateDirectory(ntPath);
						FavTool.DateTimeToIED(inNode.added, ntPath);
						foreach (FavNode node in inNode.child) {
							SaveIE2(ntPath,node,alias);
						}
					}
					return;
			}
		}

		//フォルダ内のサブフォルダとurlファイルを削除
		private static void ClearFavoritesFolder(string inPath) {
			// Recurses into folders that contain desktop.ini, emptying them but keeping them, and
			// deletes every other subfolder with its contents. At each level it deletes only *.url
			// files and leaves other files in place.
			foreach (string folderName in System.IO.Directory.GetDirectories(inPath)) {
				if (File.Exists(Path.Combine(folderName,"desktop.ini"))) {
					//Favoritesフォルダの場合、フォルダを削除しない
					ClearFavoritesFolder(folderName);
				}
				else {
					System.IO.Directory.Delete(folderName, true);
				}
			}
			foreach (string fileName in System.IO.Directory.GetFiles(inPath, "*.url")) {
				File.Delete(fileName);
			}
		}

		//ファイルパスと重複チェック
		private static string DuplicateCheckedPath(string inPath, FavNode inNode) {
			string tempTitle;
			// For folders, an ie_actual_name value in the comment's temp macro takes the place of
			// the title; an empty title falls back to a fixed default name.
			if (inNode.type!=FavType.Folder || (tempTitle = Macros.GetString(inNode.comment, MacroKey.temp, SubKey.ie_actual_name, "")).Length==0) tempTitle=inNode.title;
			if (tempTitle.Length==0) tempTitle="名称未設定";
			// The name is cut to 55 characters before FileTool.ConvertSafeFileName, so a
			// 70-character title keeps its first 55 characters.
			string CleanedName = FileTool.ConvertSafeFileName(tempTitle.Substring(0, Math.Min(tempTitle.Length, 55)));
			string rightPath=null;
			int wid = 0;
			switch (inNode.type) {
				case FavType.Feed:
				case FavType.Item:
					// Adds a counter until the name is free: if "News.url" exists the node becomes
					// "News_1.url", then "News_2.url", and so on. Folders are checked against
					// directories, not files.
					rightPath=Path.Combine(inPath,string.Format("{0}.url",CleanedName));
					while (File.Exists(rightPath)) {
						rightPath=Path.Combine(inPath,string.Format("{0}_{1}.url",CleanedName,++wid));
					}
					break;
				default:
					// Types that are neither items, feeds nor folders get a null path.
					if (inNode.IsFolder) {
						rightPath = Path.Combine(inPath,CleanedName);
						while (Directory.Exists(rightPath)) {
							rightPath = Path.Combine(inPath,string.Format("{0}_{1}",CleanedName,++wid));
						}
					}
					break;
			}
			return rightPath;
		}

		// インターネットショートカット作成
		private static void SaveInternetShortcutFile(string filePath, FavNode inNode) {
			// An internet shortcut is an ini-format file, so each key is written with
			// WinAPI.WriteIniString, which creates the file if needed.
			WinAPI.WriteIniString("InternetShortcut","URL",inNode.url,filePath);
			// スライスはFeedURLを出力
			string strFeed = Macros.GetStringU(inNode.comment, MacroKey.temp, SubKey.ie_slice_feed, "");
			if (strFeed.Length > 0) {
				// A MonitoredItem section is added only when the comment carries an ie_slice_feed
				// value.
				WinAPI.WriteIniString("MonitoredItem","FeedUrl",strFeed,filePath);
				WinAPI.WriteIniString("MonitoredItem","IsLivePreview","false",filePath);
			}
		}
		#endregion

		#region Sleipnir出力
		//Sleipnir出力
		public static bool SaveSleipnir(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveSleipnir(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Sleipnir),FavWriter.flag_alias);
		}

		//Sleipnir出力
		public static bool SaveSleipnir(string inPath, FavNode inNode, bool alias) {
			// Writes a Shift-JIS binary file: a header string, a 2-byte value of 101, then for
			// each root child a group record (title, filtered comment, 60 zero bytes) followed by
			// that child's entries. Root children are written as groups whatever their type.
			bool rs=true;
			try {
				FileInfo objFI = new FileInfo(inPath);
				// FileInfo.Create creates or truncates the file, so a write that fails partway
				// leaves a shortened file and the backup made by SaveFav2 is the only full copy.
				using (BinaryWriter outData = new BinaryWriter(objFI.Create(), Constants.ENCODE_SJIS)) {
					outData.Write(Constants.ENCODE_SJIS.GetBytes("SFV-FORMAT\u001A"));
					// The short cast makes BinaryWriter write exactly 2 bytes here.
					outData.Write((short)101);

					// Every root child becomes a group even if it is an item, and its own children
					// are then listed as that group's entries.
					foreach (FavNode theNode in inNode.child) {
						WriteStringToBW(outData, theNode.title);
						WriteStringToBW(outData, FavWriter.GetComment(theNode.comment));
						WriteSkipsToBW(outData, 60);
						FavWriter.SaveSleipnir(outData, theNode, alias);
					}
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Sleipnir出力
		private static void SaveSleipnir(BinaryWriter inBW, FavNode inNode, bool alias) {
			// The entry count is written before the entries, so ListupItemsSleipnir must already
			// have dropped every node the loop below would skip.
			List<FavNode> stockList=FavWriter.ListupItemsSleipnir(inNode,alias,1);
			inBW.Write(stockList.Count);
			foreach (FavNode node in stockList) {
				switch(node.type){
					case FavType.Feed:
					case FavType.Item:
						// In this format, items and feeds are both entry records of type 1 that
						// use the page url; a feed's rss address is not written.
						FavWriter.SaveSleipnir(inBW, 1, node.title, node.comment);
						FavWriter.SaveSleipnir(inBW, node.url);
						break;
					case FavType.Alias:
						FavNode theNode=FavTool.SolveAlias(node.url);
						// The resolved alias target is written as a folder record (type 2) with
						// its own children, and alias passed as false.
						if (theNode!=null) FavWriter.SaveSleipnirF(inBW,theNode,false);
						break;
					case FavType.Seperator:
						// A separator is an ordinary entry titled "-" with an empty URL.
						FavWriter.SaveSleipnir(inBW, 1, "-", "");
						FavWriter.SaveSleipnir(inBW, "");
						break;
					default:
						if (node.IsFolder) FavWriter.SaveSleipnirF(inBW,node,alias);
						break;
				}
			}
		}

		//Sleipnir出力
		private static void SaveSleipnirF(BinaryWriter inBW, FavNode inNode, bool alias) {
			// A folder record is the entry header with type 2, then the icon value, then the entry
			// list built from its children.
			FavWriter.SaveSleipnir(inBW, 2, inNode.title, inNode.comment);
			inBW.Write(inNode.icon);
			FavWriter.SaveSleipnir(inBW, inNode, alias);
		}

		//Sleipnir出力
		private static void SaveSleipnir(BinaryWriter inBW, int type, string title, string comment) {
			// The type is a single byte here, followed by the length-prefixed title and filtered
			// comment and 56 zero bytes.
			inBW.Write((byte)type);
			WriteStringToBW(inBW,title);
			WriteStringToBW(inBW,FavWriter.GetComment(comment));
			WriteSkipsToBW(inBW,56);
		}

		//Sleipnir出力：URL
		private static void SaveSleipnir(BinaryWriter inBW, string url) {
			// A URL block is the length-prefixed string followed by 4 zero bytes.
			WriteStringToBW(inBW,url);
			WriteSkipsToBW(inBW,4);
		}

		//文字列→バイナリ出力変換
		private static void WriteStringToBW(BinaryWriter inBW, string inText) {
			// Writes a 4-byte little-endian byte count, then the Shift-JIS bytes; "abc" becomes 03
			// 00 00 00 61 62 63. An empty string writes only the zero count.
			if (inText.Length>0) {
				byte[] arByte=Constants.ENCODE_SJIS.GetBytes(inText);
				inBW.Write(arByte.Length);
				inBW.Write(arByte);
			}
			else {
				inBW.Write(0);
			}
		}

		//スキップ出力
		private static void WriteSkipsToBW(BinaryWriter inBW, int count) {
			// Writes count zero bytes, one at a time.
			for (int w=0;w<count;w++) {
				inBW.Write((byte)0);
			}
		}

		//アイテムリストアップ
		private static List<FavNode> ListupItemsSleipnir(FavNode inNode, bool alias, int version) {
			// Keeps, in order, the children the binary writers can express: items with a URL and
			// no special marker, enabled feeds, resolvable aliases when alias is true, separators
			// when enabled, and container types. App and Memo nodes are always dropped. Version 1
			// filters feeds like items; version 2 requires an rss address.
			List<FavNode> stockList=new List<FavNode>();
			foreach (FavNode node in inNode.child) {
				switch(node.type){
					case FavType.Item:
						if (FavWriter.IsSpecialItem(node,2) || node.url.Length<=0) break;
						stockList.Add(node);
						break;
					case FavType.Feed:
						if (!FavWriter.EnableFeed(node)) break;
						//バージョン2はRSSアドレスを持たないアイテムを除去
						if (version==1) goto case FavType.Item;
						if (node.rss.Length<=0) break;
						stockList.Add(node);
						break;
					case FavType.Alias:
						if (alias && FavTool.SolveAlias(node.url)!=null) {
							stockList.Add(node);
						}
						break;
					case FavType.Seperator:
						if (FavWriter.EnableSeperator) stockList.Add(node);
						break;
					case FavType.Scrap:
					case FavType.Bookmark:
					case FavType.Trash:
					case FavType.Folder:
					case FavType.Unknown:
						stockList.Add(node);
						break;
				}
			}
			return stockList;
		}
		#endregion

		#region Sleipnir2出力
		//Sleipnir2出力
		public static bool SaveSleipnir2(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveSleipnir2(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Sleipnir2),FavWriter.flag_alias);
		}

		//Sleipnir2出力
		public static bool SaveSleipnir2(string inPath, FavNode inNode, bool alias) {
			// The BinaryWriter uses its default encoding, but every string goes through
			// WriteUStringToBW as UTF-16, and the header bytes are encoded with Shift-JIS. Unlike
			// version 1, the whole root is written as one nested entry list, not one group per
			// root child.
			bool rs=true;
			try {
				FileInfo objFI = new FileInfo(inPath);
				using (BinaryWriter outData = new BinaryWriter(objFI.Create())) {
					outData.Write(Constants.ENCODE_SJIS.GetBytes("FenrirBookmark File\u001A"));
					// These int overloads write 4 bytes each, unlike the 2-byte version number of
					// the first format.
					outData.Write(102);
					outData.Write(2);
					WriteUStringToBW(outData, "お気に入り");
					WriteUStringToBW(outData, "");
					WriteSkipsToBW(outData,41);

					FavWriter.SaveSleipnir2(outData, inNode, alias);
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Sleipnir出力
		private static void SaveSleipnir2(BinaryWriter inBW, FavNode inNode, bool alias) {
			// As in version 1, the count comes first, so the same filtering has to be applied up
			// front.
			List<FavNode> stockList=FavWriter.ListupItemsSleipnir(inNode,alias,2);
			inBW.Write(stockList.Count);
			foreach (FavNode node in stockList) {
				switch(node.type){
					case FavType.Item:
						// Item record: header with type 1, 8 zero bytes, the visited time as an
						// unsigned 4-byte value from FavTool.DateTimeToSleipnir, 14 zero bytes,
						// the fixed note block and then the URL block.
						FavWriter.SaveSleipnir2(inBW, 1, node.title, node.comment);
						WriteSkipsToBW(inBW,8);
						inBW.Write((uint)FavTool.DateTimeToSleipnir(node.visited));
						WriteSkipsToBW(inBW,14);
						FavWriter.SaveSleipnir2(inBW);
						FavWriter.SaveSleipnir2(inBW, node.url);
						break;
					case FavType.Feed:
						FavWriter.SaveSleipnir2(inBW, 1, node.title, node.comment);
						WriteSkipsToBW(inBW,41);
						// A feed is stored by its rss address with ".feed" appended, so "feed.xml"
						// is written as "feed.xml.feed".
						FavWriter.SaveSleipnir2(inBW, node.rss+".feed");
						break;
					case FavType.Alias:
						FavNode theNode=FavTool.SolveAlias(node.url);
						if (theNode!=null) {
							FavWriter.SaveSleipnir2F(inBW,theNode,false);
						}
						break;
					case FavType.Seperator:
						// A separator is an item-type record titled "-" with 41 zero bytes and "-"
						// as its URL.
						FavWriter.SaveSleipnir2(inBW, 1, "-", "");
						WriteSkipsToBW(inBW,41);
						FavWriter.SaveSleipnir2(inBW,"-");
						break;
					default:
						if (node.IsFolder) FavWriter.SaveSleipnir2F(inBW,node,alias);
						break;
				}
			}
		}

		//Sleipnir出力
		private static void SaveSleipnir2F(BinaryWriter inBW, FavNode inNode, bool alias) {
			// Folder record: header with type 2, 16 zero bytes, icon, 6 zero bytes, the fixed note
			// block, then the nested count and entries of its children.
			FavWriter.SaveSleipnir2(inBW, 2, inNode.title, inNode.comment);
			WriteSkipsToBW(inBW,16);
			inBW.Write(inNode.icon);
			WriteSkipsToBW(inBW,6);
			FavWriter.SaveSleipnir2(inBW);
			FavWriter.SaveSleipnir2(inBW, inNode, alias);
		}

		//Sleipnir出力
		private static void SaveSleipnir2(BinaryWriter inBW, int type, string title, string comment) {
			// The record type is a 4-byte int in this format, not the single byte that version 1
			// uses.
			inBW.Write(type);
			WriteUStringToBW(inBW,title);
			WriteUStringToBW(inBW,FavWriter.GetComment(comment));
		}

		//Sleipnir出力：URL
		private static void SaveSleipnir2(BinaryWriter inBW, string url) {
			// A URL block is the UTF-16 string followed by 6 zero bytes.
			WriteUStringToBW(inBW,url);
			WriteSkipsToBW(inBW,6);
		}

		//Sleipnir出力：ノートショートカット
		private static void SaveSleipnir2(BinaryWriter inBW) {
			// The same two fixed strings and 11 zero bytes are written for every item and folder
			// record.
			WriteUStringToBW(inBW,"default");
			WriteUStringToBW(inBW,"auto");
			WriteSkipsToBW(inBW,11);
		}

		//文字列→バイナリ出力変換
		private static void WriteUStringToBW(BinaryWriter inBW, string inText) {
			// Writes a 2-byte count of UTF-16 code units, then the UTF-16LE bytes: "ab" becomes 02
			// 00 61 00 62 00. Lengths above 32767 do not fit the short cast and come out negative.
			inBW.Write((short)inText.Length);
			if (inText.Length>0) {
				inBW.Write(Encoding.Unicode.GetBytes(inText));
			}
		}
		#endregion

		#region Sleipnir3出力
		//Sleipnir3出力
		public static bool SaveSleipnir3(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveSleipnir3(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Sleipnir3),FavWriter.flag_alias);
		}

		//Sleipnir3出力
		public static bool SaveSleipnir3(string inPath, FavNode inNode, bool alias) {
			bool rs=true;
			try {
				// Loads a JSON template and fills it in place; if the template cannot be loaded, a
				// template error is logged and true is returned without writing anything. The
				// template has to provide Items and two TreeStructures entries.
				JsonData root=JsonTool.LoadObject(PrefTool.GetDefinedPath("export_template_sleipnir3"));
				if (root!=null) {
					//ルートデータ
					JsonData iTemp=root["Items"];		//アイテムの実体データ
					JsonData cTemp=root["TreeStructures"][0];	//ブックマークツリー
					JsonData dTemp=root["TreeStructures"][1];	//ラベルツリー
					//すでに作成したラベル
					Dictionary<string,string> nnTemp=new Dictionary<string,string>();
					// Maps tag names to label ids across the whole export, so every use of one tag
					// shares one label; "worktray" starts out with a fixed id, so that tag never
					// creates a new label.
					nnTemp.Add("worktray","{00000000-0000-0000-3000-000000000002}");
					FavTool.SetNow();
					// Fills the items map, the bookmark tree and the label tree inside the loaded
					// template, then saves the whole object to inPath.
					SaveSleipnir3(iTemp, cTemp, dTemp, nnTemp, inNode, alias);
					JsonTool.SaveJson(inPath, root);
					rs=false;
				}
				else {
					FavWriter.LockStoreError(BookmarkType.Sleipnir3, inPath);
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Sleipnir3出力
		private static void SaveSleipnir3(JsonData items, JsonData tree1, JsonData tree2, Dictionary<string,string> labels, FavNode inNode, bool alias) {
			//アイテムデータ
			JsonData inner;
			//個々の識別子
			string iid;
			// Each written child gets a new GUID, an entry under that GUID in items, and a
			// reference in tree1, which is the array of the folder currently being filled.
			foreach (FavNode node in inNode.child) {
				switch(node.type){
					case FavType.Item:
						//アイテム追加
						if (node.url.Length>0 && !FavWriter.IsSpecialItem(node,2)) {
							iid=FavWriter.GetSleipnir3Guid();
							inner=FavWriter.SaveSleipnir3Items(items,iid,node.title,node.added,0,"item");
							FavWriter.SaveSleipnir3Labels(items,inner,tree2,labels,node);
							inner["uri"]=node.url;
							tree1.Add(iid);
						}
						break;
					case FavType.Feed:
						//アイテム追加
						if (FavWriter.EnableFeed(node) && node.rss.Length>0) {
							iid=FavWriter.GetSleipnir3Guid();
							inner=FavWriter.SaveSleipnir3Items(items,iid,node.title,node.added,0,"item");
							inner["feed"]=1;
							FavWriter.SaveSleipnir3Labels(items,inner,tree2,labels,node);
							if (node.url.Length>0) {
								inner["uri"]=node.url;
								inner["feeduri"]=node.rss;
							}
							else {
								inner["uri"]=node.rss;
							}
							tree1.Add(iid);
						}
						break;
					case FavType.Alias:
						if (alias) {
							FavNode theNode=FavTool.SolveAlias(node.url);
							if (theNode!=null) FavWriter.SaveSleipnir3F(items,tree1,tree2,labels,theNode,false);
						}
						break;
					case FavType.Seperator:
						// A separator is an item named "-" with an empty uri.
						if (FavWriter.EnableSeperator) {
							iid=FavWriter.GetSleipnir3Guid();
							inner=FavWriter.SaveSleipnir3Items(items,iid,"-",node.added,0,"item");
							inner["uri"]="";
							tree1.Add(iid);
						}
						break;
					default:
						if (node.IsFolder) SaveSleipnir3F(items,tree1,tree2,labels,node,alias);
						break;
				}
			}
		}

		//Sleipnir出力
		private static void SaveSleipnir3F(JsonData items, JsonData tree1, JsonData tree2, Dictionary<string,string> labels, FavNode inNode, bool alias) {
			//フォルダ追加
			string iid;
			string comment;
			// The two special folder types reuse fixed ids and get no new items entry; every other
			// folder gets a new GUID, a folder item and, if present, its filtered comment.
			switch (FavTool.GetSpecialFolderType(inNode)) {
				case SpecialFolderType.Sleipnir_Link:
					iid="{00000000-0000-0000-1000-000000000004}";
					break;
				case SpecialFolderType.Sleipnir3_Unclassified:
					iid="{00000000-0000-0000-1000-000000000003}";
					break;
				default:
					iid=FavWriter.GetSleipnir3Guid();
					var tt=FavWriter.SaveSleipnir3Items(items,iid,inNode.title,inNode.added,0,"folder");
					if ((comment=FavWriter.GetComment(inNode.comment)).Length>0) tt["comment"]=comment;
					break;
			}
			// The tree node is an object mapping the folder id to an array; it goes into the
			// parent array first, and the recursive call then fills the new array.
			JsonData nodeItem=new JsonData();
			tree1.Add(nodeItem);
			JsonData aa=new JsonData();
			aa.SetJsonType(JsonType.Array);
			nodeItem[iid]=aa;
			//中身追加
			SaveSleipnir3(items,aa,tree2,labels,inNode,alias);
		}

		//Sleipnir出力
		private static JsonData SaveSleipnir3Items(JsonData items, string guid, string name, string addtime, int perm, string type) {
			JsonData tempObj;
			// Creates or replaces items[guid] with the fields every item shares and returns it, so
			// the caller can add uri, feed, label or comment.
			items[guid]=tempObj=new JsonData();
			tempObj["addtime"] = FavTool.DateTimeToSleipnir(addtime);
			tempObj["lastupdatetime"] = 0;
			tempObj["name"] = name;
			tempObj["permanent"] = perm;
			tempObj["type"] = type;
			return tempObj;
		}

		//ラベルセット
		private static void SaveSleipnir3Labels(JsonData items, JsonData member, JsonData tree2, Dictionary<string,string> labels, FavNode inNode) {
			// Turns the tags macro in the filtered comment into labels: a known tag reuses its id,
			// and a new tag gets a GUID, a label entry and a place in tree2. The tags macro is
			// then removed and the rest of the comment is stored.
			string comment=FavWriter.GetComment(inNode.comment);
			if (comment.Length>0) {
				//コメント内のタグ記述をラベルに変換する。
				IList<string> tags=Macros.GetTags(comment);
				if (tags!=null && tags.Count>0) {
					// The label array is created only when at least one tag was found.
					JsonData lblObj=member["label"]=new JsonData();
					lblObj.SetJsonType(JsonType.Array);
					string stLbl;
					foreach (string nn in tags) {
						if (labels.ContainsKey(nn)) {
							stLbl=labels[nn];
						}
						else {
							stLbl=FavWriter.GetSleipnir3Guid();
							labels.Add(nn,stLbl);
							// color is the label count after adding, so the first new tag after
							// worktray gets 1 and the next gets 2; a "-" time is the same no-date
							// value used elsewhere.
							FavWriter.SaveSleipnir3Items(items,stLbl,nn,"-",0,"label")["color"]=labels.Count-1;
							tree2.Add(stLbl);
						}
						lblObj.Add(stLbl);
					}
					comment=Macros.Remove(comment,MacroKey.tags);
				}
				//タグ除去した残りのコメント
				if (comment.Length>0) {
					member["comment"]=comment;
				}
			}
		}

		//GUID生成
		private static string GetSleipnir3Guid() {
			// Guid.ToString gives the hyphenated form, which is wrapped in braces here.
			return "{"+Guid.NewGuid().ToString()+"}";
		}
		#endregion

		#region Firefox_Html出力
		//Firefox出力
		public static bool SaveFirefoxHtml(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveFirefoxHtml(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Firefox_Html),FavWriter.flag_alias);
		}

		//Firefox出力
		public static bool SaveFirefoxHtml(string inPath, FavNode inNode, bool alias) {
			// Writes an HTML bookmark list: a fixed doctype and UTF-8 meta line, the HTML-encoded
			// root title as TITLE and H1, then every root child inside one DL list.
			bool rs=true;
			try {
				// StreamWriter(path) overwrites the file in UTF-8 without a byte order mark, which
				// matches the charset in the meta line.
				using (StreamWriter sw = new StreamWriter(inPath)) {
					sw.WriteLine("<!DOCTYPE NETSCAPE-Bookmark-file-1>");
					sw.WriteLine("<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">");
					string title=HttpUtility.HtmlEncode(inNode.title);
					sw.WriteLine("<TITLE>"+title+"</TITLE>");
					sw.WriteLine("<H1>"+title+"</H1>");
					sw.WriteLine("<DL><p>");
					FavTool.SetNow();
					foreach (FavNode node in inNode.child) {
						FavWriter.SaveFirefoxHtml(sw,node,alias);
					}
					sw.WriteLine("</DL><p>");
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Firefox出力
		private static void SaveFirefoxHtml(StreamWriter inSW, FavNode inNode, bool alias) {

			// An item becomes a DT line with an A tag carrying HREF, ADD_DATE and, when a date
			// exists, LAST_VISIT, then the encoded title and an optional DD comment.
			switch (inNode.type) {
				case FavType.Item:
					if (inNode.url.Length<=0 || FavWriter.IsSpecialItem(inNode,2)) break;
					inSW.Write("<DT><A");
					FavWriter.SaveFirefoxHtml(inSW, "HREF", inNode.url);
					FavWriter.SaveFirefoxHtml(inSW, inNode.added);
					// "-" has length 1, so this test skips items that have no visit date.
					if (inNode.visited.Length>1) FavWriter.SaveFirefoxHtml(inSW, "LAST_VISIT", FavTool.DateTimeToFirefox(inNode.visited));
					FavWriter.SaveFirefoxHtml(inSW, inNode,"</A>");
					return;
				case FavType.Feed:
					// Feeds also need an rss address, which goes into a FEEDURL attribute beside
					// HREF.
					if (!FavWriter.EnableFeed(inNode) || inNode.rss.Length<=0) break;
					inSW.Write("<DT><A");
					FavWriter.SaveFirefoxHtml(inSW, "HREF", inNode.url);
					FavWriter.SaveFirefoxHtml(inSW, "FEEDURL", inNode.rss);
					FavWriter.SaveFirefoxHtml(inSW, inNode.added);
					FavWriter.SaveFirefoxHtml(inSW, inNode,"</A>");
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveFirefoxHtmlF(inSW,theNode,false);
					}
					return;
				case FavType.Seperator:
					if (!FavWriter.EnableSeperator) break;
					// A separator is a bare HR line; disabled separators break to the folder check
					// and write nothing.
					inSW.WriteLine("<HR>");
					return;
			}
			//フォルダ出力
			if (inNode.IsFolder) FavWriter.SaveFirefoxHtmlF(inSW,inNode,alias);
		}

		//Firefox出力
		private static void SaveFirefoxHtmlF(StreamWriter inSW, FavNode inNode, bool alias) {
			inSW.Write("<DT><H3");
			// The folder packed as Firefox_ToolBar is marked with PERSONAL_TOOLBAR_FOLDER so it is
			// read back as the toolbar.
			if (FavTool.GetSpecialFolderType(inNode)==SpecialFolderType.Firefox_ToolBar) {
				FavWriter.SaveFirefoxHtml(inSW, "PERSONAL_TOOLBAR_FOLDER", "true");
			}
			FavWriter.SaveFirefoxHtml(inSW, inNode.added);
			FavWriter.SaveFirefoxHtml(inSW, inNode,"</H3> ");
			inSW.WriteLine("<DL><p>");
			foreach (FavNode node in inNode.child) {
				FavWriter.SaveFirefoxHtml(inSW,node,alias);
			}
			inSW.WriteLine("</DL><p>");
		}

		//Firefox出力
		private static void SaveFirefoxHtml(StreamWriter inSW, string inAttr, string inVal) {
			// Writes one attribute as a leading space, the name, and the value in double quotes,
			// exactly as given.
			inSW.Write(string.Format(" {0}=\"{1}\"",inAttr,inVal));
		}

		//Firefox出力
		private static void SaveFirefoxHtml(StreamWriter inSW, string inAdd) {
			FavWriter.SaveFirefoxHtml(inSW,"ADD_DATE",FavTool.DateTimeToFirefox(inAdd));
		}

		//Firefox出力
		private static void SaveFirefoxHtml(StreamWriter inSW, FavNode inNode, string inTag) {
			// Closes the open A or H3 tag, writes the HTML-encoded title and the closing tag, and
			// adds a DD line only when the filtered comment is not empty.
			inSW.Write(">");
			inSW.Write(HttpUtility.HtmlEncode(inNode.title));
			inSW.WriteLine(inTag);
			string comment=GetComment(inNode.comment);
			if (comment.Length>0) {
				inSW.Write("<DD>");
				inSW.WriteLine(HttpUtility.HtmlEncode(comment));
			}
		}
		#endregion

		#region Firefox_SQLite出力
		//Firefox出力
		public static bool SaveFirefoxSQLite(string inPath, FavNode[] inNodes) {
			// The first path from SearchTool.GetHistoryPath is the database the output starts
			// from; if no path is found, a template error is logged and true is returned.
			string[] temp = SearchTool.GetHistoryPath(BookmarkType.Firefox_SQLite);
			if (temp != null) {
				// The source database is copied over inPath unless they are the same file, so the
				// writer edits that copy.
				if (inPath != temp[0]) File.Copy(temp[0], inPath, true);
				return FavWriter.SaveFirefoxSQLite(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Firefox_SQLite),FavWriter.flag_alias);
			}
			FavWriter.LockStoreError(BookmarkType.Firefox_SQLite,inPath);
			return true;
		}

		//Firefox出力
		public static bool SaveFirefoxSQLite(string inPath, FavNode inNode, bool alias) {
			// Inside one transaction: reads the tags root id, deletes every URL bookmark's place,
			// keyword, favicon and visit rows, empties the annotation tables and removes bookmarks
			// whose parent is above 1, reinserts six annotation names, and then inserts the packed
			// tree under the root folders found by guid.
			bool rs=true;
			try {
				FavTool.SetNow();
				using (SQLiteConnection con = new SQLiteConnection("Data Source="+inPath)) {
					con.Open();
					//トランザクション開始
					SQLiteTransaction objTSN=con.BeginTransaction();

					//タグデータのID
					int tags_id = SQLiteTool.ReadInt32(con, string.Format("SELECT id FROM moz_bookmarks WHERE guid='{0}'", "tags________"));

					string q;
					//データ消去
					q="DELETE FROM ";
					using (SQLiteCommand cmd = con.CreateCommand()) {
						// Reads every URL bookmark (type 1) and deletes its place with the rows
						// that hang off it, before the bookmark rows themselves are cleared.
						cmd.CommandText = "SELECT fk,keyword_id FROM moz_bookmarks WHERE type=1";
						using (SQLiteDataReader reader = cmd.ExecuteReader()) {
							while (reader.Read()) {
								int fk = reader.GetInt32(0);
								int nn;
								//URLのキーワード
								if ((nn=SQLiteTool.GetInt32(reader,1,-1))>0) {
									SQLiteTool.ExecuteNonQuery(con,q+string.Format("moz_keywords WHERE id={0}",nn));
								}
								//URLのファビコン
								if ((nn=SQLiteTool.ReadInt32(con,string.Format("SELECT favicon_id FROM moz_places WHERE id={0}",fk)))>0) {
									SQLiteTool.ExecuteNonQuery(con,q+string.Format("moz_favicons WHERE id={0}",nn));
								}
								SQLiteTool.ExecuteNonQuery(con,q+string.Format("moz_historyvisits WHERE place_id={0}",fk));
								SQLiteTool.ExecuteNonQuery(con,q+string.Format("moz_places WHERE id={0}",fk));
							}
						}
					}
					// Bookmark rows with parent 0 or 1 survive the delete; the guid lookups below
					// find the root folders among them.
					SQLiteTool.ExecuteNonQuery(con,q+"moz_anno_attributes");
					SQLiteTool.ExecuteNonQuery(con,q+"moz_items_annos");
					SQLiteTool.ExecuteNonQuery(con,q+"moz_bookmarks WHERE parent>1");

					//アノテーションコードの追加
					q="INSERT INTO moz_anno_attributes VALUES ({0},'{1}')";
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,1,"Places/SmartBookmark"));
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,2,"bookmarkProperties/description"));
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,3,"placesInternal/READ_ONLY"));
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,4,"livemark/feedURI"));
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,5,"livemark/siteURI"));
					SQLiteTool.ExecuteNonQuery(con, string.Format(q,6,"livemark/expiration"));

					//既定のルートと再チェック
					int parent;
					q="SELECT id FROM moz_bookmarks WHERE guid='{0}'";
					foreach (FavNode node in inNode.child) {
						// Only the four special folders that PackedNode creates get a parent id;
						// any other root child keeps 0 and is skipped. Without classification
						// everything was packed into the Firefox3_Unfiled folder.
						parent = 0;
						switch (FavTool.GetSpecialFolderType(node)) {
							case SpecialFolderType.Firefox3_Menu:
								parent=SQLiteTool.ReadInt32(con,string.Format(q,"menu________"));
								break;
							case SpecialFolderType.Firefox3_ToolBar:
								parent=SQLiteTool.ReadInt32(con,string.Format(q,"toolbar_____"));
								break;
							case SpecialFolderType.Firefox3_Unfiled:
								parent=SQLiteTool.ReadInt32(con,string.Format(q,"unfiled_____"));
								break;
							case SpecialFolderType.Firefox3_Mobile:
								parent=SQLiteTool.ReadInt32(con,string.Format(q,"mobile______"));
								break;
						}
						if (parent!=0) {
							int position=0;
							foreach (FavNode node2 in node.child) {
								// Position advances only when a child actually wrote a row, so
								// positions stay contiguous: an item, a disabled feed and a folder
								// get 0 and 1.
								if (FavWriter.SaveFirefoxSQLite(con,parent,position,tags_id,node2,alias)) {
									position++;
								}
							}
						}
					}
					//トランザクションコミット
					objTSN.Commit();
					objTSN.Dispose();

					con.Close();
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Firefox出力
		private static bool SaveFirefoxSQLite(SQLiteConnection inDB, int parent, int position, int tags_id, FavNode inNode, bool alias) {
			// Returns true when the node produced a bookmark row, which tells the caller to
			// advance position. The bookmark id and annotation id come from SQLiteTool.ReadMaxID
			// when the method starts, and the annotation id is advanced locally for each
			// annotation written.
			bool rs=false;
			//各種出力用SQL
			const string forAnno="INSERT INTO moz_items_annos (id,item_id,anno_attribute_id,content,flags,expiration,type,dateAdded,lastModified) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8})";
			const string forPlace="INSERT INTO moz_places (id,url,title,rev_host,visit_count,hidden,typed,favicon_id,frecency,last_visit_date,foreign_count)VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10})";
			// Read again on every call, so ids written by earlier calls, including tag folders,
			// are already counted.
			int item_id=SQLiteTool.ReadMaxID(inDB,"SELECT MAX(id) FROM moz_bookmarks");
			int anno_id=SQLiteTool.ReadMaxID(inDB,"SELECT MAX(id) FROM moz_items_annos");
			string dateAdded=FavTool.DateTimeToFirefox3(inNode.added);

			switch (inNode.type) {
				case FavType.Feed:
					// A feed is stored as a folder row (type 2) with annotations: description (2)
					// only when there is a comment, READ_ONLY (3), feedURI (4), siteURI (5) with
					// the modified time as lastModified, and expiration (6).
					if (FavWriter.EnableFeed(inNode) && inNode.rss.Length>0) {
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(
							"INSERT INTO moz_bookmarks (id,type,parent,position,title,dateAdded) VALUES ({0},{1},{2},{3},{4},{5})",
							item_id,2,parent,position,SQLiteTool.EscapeString(inNode.title),dateAdded));
						string t=FavWriter.GetComment(inNode.comment);
						if (t.Length>0) SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id++,item_id,2,SQLiteTool.EscapeString(t),0,4,3,dateAdded,0));
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id++,item_id,3,1,0,4,1,dateAdded,0));
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id++,item_id,4,SQLiteTool.EscapeString(inNode.rss),0,4,3,dateAdded,0));
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id++,item_id,5,SQLiteTool.EscapeString(inNode.url),0,4,3,dateAdded,FavTool.DateTimeToFirefox3(inNode.modified)));
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id++,item_id,6,0,0,4,2,dateAdded,0));
						rs=true;
					}
					break;
				case FavType.Item:
					if (inNode.url.Length<=0 || FavWriter.IsSpecialItem(inNode,1)) break;
					{
						//アイテムの属性を出力
						bool new_item = false;
						int fk;
						// An existing place row with the same URL is reused; a negative result
						// means there is none, so a new id is taken and the place row is inserted
						// further down.
						if ((fk=SQLiteTool.ReadInt32(inDB,string.Format("SELECT id FROM moz_places WHERE url={0}",SQLiteTool.EscapeString(inNode.url))))<0) {
							new_item = true;
							fk=SQLiteTool.ReadMaxID(inDB,"SELECT MAX(id) FROM moz_places");
						}
						int visit_count=0;
						// A real visit date adds a history row and sets visit_count to 1; "-"
						// leaves the count at 0.
						if (inNode.visited.Length>1) {
							visit_count=1;
							//訪問履歴も出力する
							int visit_id=SQLiteTool.ReadMaxID(inDB,"SELECT MAX(id) FROM moz_historyvisits");
							SQLiteTool.ExecuteNonQuery(inDB,string.Format(
								"INSERT INTO moz_historyvisits (id,from_visit,place_id,visit_date,visit_type,session) VALUES ({0},{1},{2},{3},{4},{5})",
								visit_id,0,fk,FavTool.DateTimeToFirefox3(inNode.visited),3,0));
						}
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(
							"INSERT INTO moz_bookmarks (id,type,fk,parent,position,title,dateAdded) VALUES ({0},{1},{2},{3},{4},{5},{6})",
							item_id,1,fk,parent,position,SQLiteTool.EscapeString(inNode.title),dateAdded));
						// The description annotation leaves out the tags macro, because tags are
						// written as tag folders instead, and IsArticle nodes get no description.
						if (!inNode.IsArticle) {
							string tt=Macros.Remove(FavWriter.GetComment(inNode.comment),MacroKey.tags);
							// The description uses anno_id as it is; the smart-bookmark branch
							// increments it first, so the two annotation rows get different ids.
							if (tt.Length>0) SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
								anno_id,item_id,2,SQLiteTool.EscapeString(tt),0,4,3,dateAdded,0));
						}
						// Smart bookmarks get the SmartBookmark annotation and a hidden place row,
						// and skip host parsing and tags.
						if (Macros.Exists(inNode.comment,MacroKey.temp,SubKey.firefox_smart)) {
							//キーワード検索は別処理
							anno_id++;
							SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
								anno_id,item_id,1,"'SmartBookmark'",0,4,3,dateAdded,0));
							// The place title drops the first 6 characters of the URL, so
							// "abcdefXYZ" gets the title "XYZ".
							if (new_item) SQLiteTool.ExecuteNonQuery(inDB,string.Format(forPlace,
								fk,SQLiteTool.EscapeString(inNode.url),SQLiteTool.EscapeString(inNode.url.Substring(6)),"''",visit_count,1,0,0,-1,0,0));
						}
						else {
							if (new_item) {
								// The Uri constructor throws on a relative or malformed URL; that
								// exception ends the whole save in the outer catch, before Commit.
								Uri tmpUri = new Uri(inNode.url);
								SQLiteTool.ExecuteNonQuery(inDB,string.Format(forPlace,
									fk,SQLiteTool.EscapeString(inNode.url),SQLiteTool.EscapeString(inNode.title),SQLiteTool.EscapeString(FavTool.ReverseString(tmpUri.Host)+"."),visit_count,0,0,0,-1,0,0));
							}
							// Tag folders are written for every non-smart item, including items
							// whose place row already existed.
							SaveFirefoxSQLiteTag(inDB,fk,dateAdded,tags_id,inNode);
						}
						rs=true;
					}
					break;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) {
							// The alias target is inserted at the alias's position with alias
							// false; true is returned even if the target itself wrote nothing.
							SaveFirefoxSQLite(inDB,parent,position,tags_id,theNode,false);
							rs = true;
						}
					}
					break;
				case FavType.Seperator:
					if (!FavWriter.EnableSeperator) break;
					// A separator is a type 3 row with no title and no place.
					SQLiteTool.ExecuteNonQuery(inDB,string.Format(
						"INSERT INTO moz_bookmarks (id,type,parent,position,dateAdded) VALUES ({0},{1},{2},{3},{4})",
						item_id,3,parent,position,dateAdded));
					rs = true;
					break;
				default:
					// A folder row is written first, so its item_id can be the parent of its
					// children, whose positions start again at 0.
					if (inNode.IsFolder) {
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(
							"INSERT INTO moz_bookmarks (id,type,parent,position,title,dateAdded) VALUES ({0},{1},{2},{3},{4},{5})",
							item_id,2,parent,position,SQLiteTool.EscapeString(inNode.title),dateAdded));
						string tt=Macros.Remove(FavWriter.GetComment(inNode.comment),MacroKey.tags);
						if (tt.Length>0) SQLiteTool.ExecuteNonQuery(inDB,string.Format(forAnno,
							anno_id,item_id,2,SQLiteTool.EscapeString(tt),0,4,3,dateAdded,0));

						int position2=0;
						foreach (FavNode node in inNode.child) {
							if (FavWriter.SaveFirefoxSQLite(inDB,item_id,position2,tags_id,node,alias)) {
								position2++;
							}
						}
						rs = true;
					}
					break;
			}

			return rs;
		}

		//Firefox出力
		private static void SaveFirefoxSQLiteTag(SQLiteConnection inDB, int fk, string inAdd, int tags_id, FavNode inNode) {
			// For each tag, finds or creates a folder with that title under tags_id, then adds a
			// type 1 row pointing to the place, with an empty title. For a new tag, the folder
			// takes item_id at the end of the tags root, and the link row takes item_id+1 at
			// position 0; for an existing folder, the link row goes after its highest position.
			string comment=FavWriter.GetComment(inNode.comment);
			IList<string> tags=Macros.GetTags(comment);
			if (tags!=null && tags.Count>0) {
				int item_id;
				int parent_id;
				int position;
				const string forTitle="INSERT INTO moz_bookmarks (id,type,parent,position,title,dateAdded) VALUES ({0},{1},{2},{3},{4},{5})";
				const string forRelation="INSERT INTO moz_bookmarks (id,type,fk,parent,position,title,dateAdded) VALUES ({0},{1},{2},{3},{4},{5},{6})";
				foreach (string tt in tags) {
					// The trimmed, escaped tag is used as the SQL literal in both the lookup and
					// the insert.
					string tag=SQLiteTool.EscapeString(tt.Trim());
					if (tag.Length==0) continue;
					item_id = SQLiteTool.ReadMaxID(inDB, "SELECT MAX(id) FROM moz_bookmarks");
					// The lookup matches on title and on the parent being the tags root, so
					// folders elsewhere with the same title are not reused.
					if ((parent_id = SQLiteTool.ReadInt32(inDB,string.Format(
						"SELECT id FROM moz_bookmarks WHERE title={0} AND parent={1}",tag,tags_id)))>0) {
						position=SQLiteTool.ReadInt32(inDB,string.Format("SELECT MAX(position) FROM moz_bookmarks WHERE parent={0}",parent_id)) + 1;
					}
					else {
						//親フォルダ作成
						position=SQLiteTool.ReadInt32(inDB,string.Format("SELECT MAX(position) FROM moz_bookmarks WHERE parent={0}",tags_id)) + 1;
						// item_id is used by the new folder and then incremented, so the link row
						// below gets the next id.
						SQLiteTool.ExecuteNonQuery(inDB,string.Format(forTitle,item_id,2,tags_id,position,tag,inAdd));
						parent_id=item_id++;
						position=0;
					}
					// The link row ties the place id fk to the tag folder at the position chosen
					// above.
					SQLiteTool.ExecuteNonQuery(inDB,string.Format(forRelation,item_id,1,fk,parent_id,position,"''",inAdd));
				}
			}
		}
		#endregion

		#region Firefox_Json出力
		//Firefox出力
		public static bool SaveFirefoxJson(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveFirefoxJson(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Firefox_Json), FavWriter.flag_alias);
		}

		//Firefox出力
		public static bool SaveFirefoxJson(string inPath, FavNode inNode, bool alias) {
			// Fills the children of the template's root folders in memory and saves the whole
			// object; ids start at 50 and are shared through the whole tree by reference, while
			// each parent numbers its own children's index from 0.
			bool rs=true;
			try {
				JsonData root=JsonTool.LoadObject(PrefTool.GetDefinedPath("export_template_firefox_json"));
				if (root!=null) {
					FavTool.SetNow();
					//既定のルートと再チェック
					JsonData myData = root["children"];
					// Every item written gets the next number from here, whatever its depth.
					int index=50;
					JsonData target;
					foreach (FavNode node in inNode.child) {
						target=null;
						switch (FavTool.GetSpecialFolderType(node)) {
							case SpecialFolderType.Firefox3_Menu:
								target=FavWriter.SaveFilefoxJsonFindData(myData,"bookmarksMenuFolder");
								break;
							case SpecialFolderType.Firefox3_ToolBar:
								target=FavWriter.SaveFilefoxJsonFindData(myData,"toolbarFolder");
								break;
							case SpecialFolderType.Firefox3_Unfiled:
								target=FavWriter.SaveFilefoxJsonFindData(myData,"unfiledBookmarksFolder");
								break;
						}
						if (target!=null) {
							int order=0;
							foreach (FavNode node2 in node.child) {
								// order advances for every child, including those that write
								// nothing, so index values can skip numbers, unlike the positions
								// in SaveFirefoxSQLite.
								FavWriter.SaveFirefoxJson(target["children"],node2,order++,ref index,alias);
							}
						}
					}
					JsonTool.SaveJson(inPath, root);
					rs=false;
				}
				else {
					FavWriter.LockStoreError(BookmarkType.Firefox_Json,inPath);
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Firefox出力
		private static JsonData SaveFilefoxJsonFindData(JsonData children, string key) {
			// Returns the first template child whose "root" string equals key, or null, in which
			// case that folder's content is skipped.
			foreach (JsonData theData in children) {
				if (JsonTool.GetString(theData,"root")==key) return theData;
			}
			return null;
		}

		//Firefox出力
		private static void SaveFirefoxJson(JsonData children, FavNode inNode, int index, ref int id, bool alias) {
			// Only items with a URL and no ie_slice_feed marker, enabled feeds with an rss
			// address, enabled separators, resolved aliases and folders produce output; any other
			// node adds nothing to children.
			JsonData child, grand;
			switch (inNode.type) {
				case FavType.Item:
					if (inNode.url.Length>0 && !FavWriter.IsSpecialItem(inNode,1)) {
						children.Add(child=FavWriter.SaveFirefoxJsonItem(inNode,index,ref id,"text/x-moz-place"));
						child["uri"]=inNode.url;
					}
					return;
				case FavType.Feed:
					if (FavWriter.EnableFeed(inNode) && inNode.rss.Length>0) {
						// A feed becomes a container with no children array; its addresses travel
						// in the livemark annotations that SaveFirefoxJsonItem adds.
						children.Add(FavWriter.SaveFirefoxJsonItem(inNode,index,ref id,"text/x-moz-place-container"));
					}
					return;
				case FavType.Seperator:
					if (FavWriter.EnableSeperator) {
						children.Add(FavWriter.SaveFirefoxJsonItem(inNode,index,ref id,"text/x-moz-place-separator"));
					}
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveFirefoxJson(children,theNode,index,ref id,false);
					}
					return;
				default:
					if (inNode.IsFolder) {
						children.Add(child=FavWriter.SaveFirefoxJsonItem(inNode,index,ref id,"text/x-moz-place-container"));
						// The children array is created before the recursion and filled as it
						// goes.
						grand=child["children"]=JsonTool.CreateArray();
						int order=0;
						foreach (FavNode node in inNode.child) {
							FavWriter.SaveFirefoxJson(grand,node,order++,ref id,alias);
						}
					}
					return;
			}
		}

		//情報出力
		private static JsonData SaveFirefoxJsonItem(FavNode inNode, int index, ref int id, string type) {
			// Builds the fields shared by every type: title except for separators, index,
			// dateAdded, id (taken, then incremented through the reference), and type. For items
			// with a tags macro and no smart marker it adds a comma-joined tags field and removes
			// the macro from the description; annos appear only when there is a description or the
			// node is a feed.
			JsonData theItem=new JsonData();
			if(inNode.type!=FavType.Seperator) theItem["title"]=inNode.title;
			theItem["index"]=index;
			theItem["dateAdded"] =new JsonData(FavTool.DateTimeToFirefox3L(inNode.added));
			// lastModified is 0 except for feeds with Entry set, which use their modified time.
			theItem["lastModified"] =new JsonData(inNode.type==FavType.Feed && inNode.Entry ? FavTool.DateTimeToFirefox3L(inNode.modified): 0L);
			theItem["id"] =id++;
			if (inNode.type!=FavType.Seperator) {
				string comment=FavWriter.GetComment(inNode.comment);
				if (inNode.type==FavType.Item && Macros.Exists(comment,MacroKey.tags) && !Macros.Exists(inNode.comment,MacroKey.temp,SubKey.firefox_smart)) {
					// Tags "a" and "b" are stored as "a,b".
					theItem["tags"]=string.Join(",",Macros.GetTags(comment).ToArray());
					comment=Macros.Remove(comment,MacroKey.tags);
				}
				if (comment.Length>0 || inNode.type==FavType.Feed) {
					JsonData arr=theItem["annos"]=JsonTool.CreateArray();
					if (comment.Length>0) arr.Add(FavWriter.SaveFilefoxJsonAnno("bookmarkProperties/description",comment));
					if (inNode.type==FavType.Feed) {
						arr.Add(FavWriter.SaveFilefoxJsonAnno("livemark/feedURI",inNode.rss));
						arr.Add(FavWriter.SaveFilefoxJsonAnno("livemark/siteURI",inNode.url));
					}
				}
			}
			theItem["type"]=type;
			return theItem;
		}

		//Annoデータ
		private static JsonData SaveFilefoxJsonAnno(string name, string val) {
			// Every annotation gets the same fixed flags and expires values; only name and value
			// differ.
			JsonData child=new JsonData();
			child["name"]=name;
			child["flags"]=0;
			child["expires"]=4;
			child["value"]=val;
			return child;
		}
		#endregion

		#region Opera出力
		//Opera出力
		public static bool SaveOpera(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveOpera(inPath, FavWriter.PackedNode(inNodes,BookmarkType.OperaB),FavWriter.flag_alias);
		}

		//Opera出力
		public static bool SaveOpera(string inPath, FavNode inNode, bool alias) {
			// Writes a line-based text file with a fixed two-line header. Children of the
			// IExplorer_Link folder are moved up to the top level with personal bar positions
			// counting from 1000; other root children get index -1 and are written whole.
			bool rs=true;
			try {
				using (StreamWriter sw = new StreamWriter(inPath)) {
					sw.WriteLine("Opera Hotlist version 2.0");
					sw.WriteLine("Options: encoding = utf8, version=3");
					sw.WriteLine();
					FavTool.SetNow();
					// order advances for every child of the link folder, even children that write
					// nothing, so bar positions can skip numbers.
					int order=1000;
					foreach (FavNode node in inNode.child) {
						// The links folder itself is not written; only its children are.
						if (FavTool.GetSpecialFolderType(node)==SpecialFolderType.IExplorer_Link) {
							//リンクフォルダからブックマークバーへ
							foreach (FavNode node2 in node.child) {
								FavWriter.SaveOpera(sw,node2,order++,alias);
							}
						}
						else {
							FavWriter.SaveOpera(sw,node,-1,alias);
						}
					}
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Opera出力
		private static void SaveOpera(StreamWriter inSW, FavNode inNode, int index, bool alias) {
			// Each record is a marker line followed by tab-indented KEY=value lines and a blank
			// line; a folder's records sit between its marker and a "-" line.
			switch (inNode.type) {
				case FavType.Item:
					if (inNode.url.Length>0 && !FavWriter.IsSpecialItem(inNode,2)) {
						inSW.WriteLine("#URL");
						inSW.WriteLine("\tURL="+inNode.url);
						// The VISITED line is written only for a real date, since "-" has length
						// 1.
						if (inNode.visited.Length>1) inSW.WriteLine("\tVISITED="+FavTool.DateTimeToFirefox(inNode.visited));
						FavWriter.SaveOpera(inSW,inNode,index);
					}
					return;
				case FavType.Feed:
					if (FavWriter.EnableFeed(inNode)) goto case FavType.Item;
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveOpera(inSW,theNode,-1,false);
					}
					return;
				case FavType.Seperator:
					if (FavWriter.EnableSeperator) {
						// The separator marker is written with this exact spelling.
						inSW.WriteLine("#SEPERATOR");
						inSW.WriteLine();
					}
					return;
				default:
					if (inNode.IsFolder) {
						inSW.WriteLine("#FOLDER");
						FavWriter.SaveOpera(inSW,inNode,index);
						foreach (FavNode node in inNode.child) {
							FavWriter.SaveOpera(inSW,node,-1,alias);
						}
						// The "-" line ends the most recently opened folder.
						inSW.WriteLine("-");
						inSW.WriteLine();
					}
					return;
			}
		}

		//Opera出力
		private static void SaveOpera(StreamWriter inSW, FavNode inNode, int index) {
			inSW.WriteLine("\tNAME="+inNode.title);
			// CR LF pairs become two \x02 characters, so a multi-line comment stays on one
			// DESCRIPTION line.
			inSW.WriteLine("\tDESCRIPTION="+FavWriter.GetComment(inNode.comment).Replace("\r\n","\x02\x02"));
			//配列が指定されていればツールバーにする
			if (index>0 || (index=Macros.GetInt32(inNode.comment,MacroKey.temp,SubKey.opera_bar_pos,-1))>=0) {
				inSW.WriteLine("\tON PERSONALBAR=YES");
				inSW.WriteLine(string.Format("\tPERSONALBAR_POS={0}", index));
			}
			// The trash folder is flagged instead of getting a CREATED date.
			if (FavTool.GetSpecialFolderType(inNode)==SpecialFolderType.Opera_Trash) {
				inSW.WriteLine("\tTRASH FOLDER=YES");
			}
			else {
				inSW.WriteLine("\tCREATED="+FavTool.DateTimeToFirefox(inNode.added));
			}
			inSW.WriteLine();
		}
		#endregion

		#region Opera25出力
		//Opera出力
		public static bool SaveOpera25(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveOpera25(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Opera25B),FavWriter.flag_alias);
		}

		//Opera出力
		public static bool SaveOpera25(string inPath, FavNode inNode, bool alias) {
			bool rs=true;
			try {
				// Fills a loaded JSON template: four special folder types map to places under
				// roots, and their children are written with SaveChrome2 as Opera25B, which adds
				// no meta_info. Root children of any other type are skipped.
				JsonData root=JsonTool.LoadObject(PrefTool.GetDefinedPath("export_template_opera25"));
				if (root!=null) {
					JsonData roots=root["roots"];
					FavTool.SetNow();
					//データの流し込み
					JsonData target;
					foreach (FavNode node in inNode.child) {
						target=null;
						// Without classification, PackedNode put everything into the
						// Chrome_ToolBar folder, so it all lands in bookmark_bar.
						switch (FavTool.GetSpecialFolderType(node)) {
							case SpecialFolderType.Chrome_ToolBar:
								target=roots["bookmark_bar"];
								break;
							case SpecialFolderType.Opera25_SpeedDial:
								target=roots["custom_root"]["speedDial"];
								break;
							case SpecialFolderType.Opera25_Trash:
								target=roots["custom_root"]["trash"];
								break;
							case SpecialFolderType.Opera25_UserRoot:
								target=roots["custom_root"]["userRoot"];
								break;
						}
						if (target!=null) {
							target=target["children"];
							foreach (FavNode node2 in node.child) {
								FavWriter.SaveChrome2(node2,target,alias,BookmarkType.Opera25B);
							}
						}
					}
					JsonTool.SaveJson(inPath, root);
					rs=false;
				}
				else {
					FavWriter.LockStoreError(BookmarkType.Opera25B,inPath);
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}
		#endregion

		#region Vivaldi出力
		//Vivaldi出力
		public static bool SaveVivaldi(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveVivaldi(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Vivaldi),FavWriter.flag_alias);
		}

		//Vivaldi出力
		public static bool SaveVivaldi(string inPath, FavNode inNode, bool alias) {
			bool rs=true;
			try {
				// The Vivaldi_Trash folder's children go into roots.trash; every other root child
				// is written whole, as a node, into bookmark_bar.
				JsonData root=JsonTool.LoadObject(PrefTool.GetDefinedPath("export_template_vivaldi"));
				if (root!=null) {
					JsonData roots=root["roots"];
					FavTool.SetNow();
					//ブックマークバーとごみ箱へ流し込み
					JsonData trash;
					foreach (FavNode node in inNode.child) {
						// Toolbar and speed dial folders stay ordinary folders here; SaveChrome4
						// marks them through meta_info keys.
						if (FavTool.GetSpecialFolderType(node)==SpecialFolderType.Vivaldi_Trash) {
							trash=roots["trash"]["children"];
							foreach (FavNode node2 in node.child) {
								FavWriter.SaveChrome2(node2,trash,alias,BookmarkType.Vivaldi);
							}
						}
						else {
							FavWriter.SaveChrome2(node,roots["bookmark_bar"]["children"],alias,BookmarkType.Vivaldi);
						}
					}
					JsonTool.SaveJson(inPath, root);
					rs=false;
				}
				else {
					FavWriter.LockStoreError(BookmarkType.Vivaldi,inPath);
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}
		#endregion

		#region Edge出力
		//Edge出力
		public static bool SaveEdge(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveEdge(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Edge),FavWriter.flag_alias);
		}

		//Edge出力
		public static bool SaveEdge(string inPath, FavNode inNode, bool alias) {
			// Uses the shared JSON writer with the Edge type, which picks the Edge template and
			// adds no meta_info.
			return FavWriter.SaveChrome(inPath, inNode, alias, BookmarkType.Edge);
		}
		#endregion

		#region Brave出力
		//Brave出力
		public static bool SaveBrave(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveBrave(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Brave),FavWriter.flag_alias);
		}

		//Brave出力
		public static bool SaveBrave(string inPath, FavNode inNode, bool alias) {
			return FavWriter.SaveChrome(inPath, inNode, alias, BookmarkType.Brave);
		}
		#endregion

		#region Chrome出力
		//Chrome出力
		public static bool SaveChrome(string inPath, FavNode[] inNodes) {
			return FavWriter.SaveChrome(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Chrome),FavWriter.flag_alias);
		}

		//Chrome出力
		public static bool SaveChrome(string inPath, FavNode inNode, bool alias) {
			return FavWriter.SaveChrome(inPath, inNode, alias, BookmarkType.Chrome);
		}

		//Chrome出力
		public static bool SaveChrome(string inPath, FavNode inNode, bool alias, BookmarkType bmType) {
			// Chooses a template key by type; any other type, or a key for which GetDefinedPath
			// returns an empty string, logs a template error and returns true before anything is
			// loaded.
			bool rs=true;
			try {
				string jPath = string.Empty;

				// Only Chrome, Edge and Brave have keys here; Opera25B and Vivaldi use their own
				// writers.
				switch (bmType) {
					case BookmarkType.Chrome:
						jPath = "export_template_chrome";
						break;
					case BookmarkType.Edge:
						jPath = "export_template_edge";
						break;
					case BookmarkType.Brave:
						jPath = "export_template_brave";
						break;
				}
				if (jPath.Length > 0) jPath = PrefTool.GetDefinedPath(jPath);
				// An empty path returns true from inside the try, so the value of rs is never used
				// for this case.
				if (jPath.Length == 0) {
					FavWriter.LockStoreError(bmType,inPath);
					return true;
				}
				JsonData root=JsonTool.LoadObject(jPath);
				if (root!=null) {
					JsonData roots=root["roots"];
					FavTool.SetNow();
					//データの流し込み
					JsonData target;
					// Only the Chrome_ToolBar and Chrome_Other folders are written; without
					// classification PackedNode put everything into Chrome_Other, so all content
					// lands in roots.other.
					foreach (FavNode node in inNode.child) {
						target=null;
						switch (FavTool.GetSpecialFolderType(node)) {
							case SpecialFolderType.Chrome_ToolBar:
								target=roots["bookmark_bar"];
								break;
							case SpecialFolderType.Chrome_Other:
								target=roots["other"];
								break;
						}
						if (target!=null) {
							target=target["children"];
							foreach (FavNode node2 in node.child) {
								FavWriter.SaveChrome2(node2,target,alias,bmType);
							}
						}
					}
					JsonTool.SaveJson(inPath, root);
					rs=false;
				}
				else {
					FavWriter.LockStoreError(bmType,inPath);
				}
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Chrome出力
		private static void SaveChrome2(FavNode inNode, JsonData inData, bool alias, BookmarkType bmType) {
			// Adds the JSON node for one tree node to inData, recursing into folders; a resolved
			// alias is written in place of the alias with alias false.
			switch (inNode.type) {
				case FavType.Item:
					if (inNode.url.Length>0 && !FavWriter.IsSpecialItem(inNode,2)) {
						inData.Add(FavWriter.SaveChrome3(inNode,bmType));
					}
					return;
				case FavType.Feed:
					if (FavWriter.EnableFeed(inNode)) goto case FavType.Item;
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveChrome2(theNode,inData,false,bmType);
					}
					return;
				case FavType.Seperator:
					// Only the Vivaldi type gets a separator: an Item node built from fixed
					// strings, carrying the separator's added date. For other types the break
					// leaves the switch and nothing is written.
					if (bmType==BookmarkType.Vivaldi) {
						FavNode theNode = new FavNode(FavType.Item, "---", "separator", "http://bookmark.placeholder.url/");
						theNode.added = inNode.added;
						inData.Add(FavWriter.SaveChrome3(theNode, bmType));
						return;
					}
					break;
				default:
					if (inNode.IsFolder) {
						JsonData child;
						inData.Add(child=FavWriter.SaveChrome3(inNode,bmType));
						JsonData grand=child["children"];
						foreach (FavNode node in inNode.child) {
							SaveChrome2(node,grand,alias,bmType);
						}
					}
					return;
			}
		}

		//Chrome出力
		private static JsonData SaveChrome3(FavNode inNode, BookmarkType bmType) {
			// Items and feeds become "url" nodes with their page URL; everything else becomes a
			// "folder" node with an empty children array that SaveChrome2 fills.
			JsonData child=new JsonData();
			if (inNode.type==FavType.Item || inNode.type==FavType.Feed) {
				child["date_added"]=FavTool.DateTimeToChrome(inNode.added);
				child["name"]=inNode.title;
				child["type"]="url";
				child["url"]=inNode.url;
			}
			else {
				child["children"]=JsonTool.CreateArray();
				// Special folders get date_added "0" instead of their converted date.
				child["date_added"]=FavTool.IsSpecialFolder(inNode)?"0":FavTool.DateTimeToChrome(inNode.added);
				child["date_modified"]="0";
				child["name"]=inNode.title;
				child["type"]="folder";
			}
			SaveChrome4(child,inNode,bmType);
			return child;
		}

		//Chrome出力
		private static void SaveChrome4(JsonData inData, FavNode inNode, BookmarkType bmType) {
			// Opera25B and Edge get no meta_info. Brave reaches the default case but sets no key,
			// so it gets none either; only Vivaldi and Chrome can add meta_info.
			switch (bmType) {
				case BookmarkType.Opera25B:
					break;
				case BookmarkType.Edge:
					break;
				default:
					JsonData metaObj=new JsonData();
					bool flag=false;
					string comment=FavWriter.GetComment(inNode.comment);
					if (bmType==BookmarkType.Vivaldi) {
						if (comment.Length>0) {
							metaObj["Description"]=comment;
							flag=true;
						}
						string kw;
						if ((kw=Macros.GetString(inNode.comment,MacroKey.temp,SubKey.firefox_keyword,null))!=null) {
							metaObj["Nickname"]=kw;
							flag=true;
						}
						if (FavTool.GetSpecialFolderType(inNode)==SpecialFolderType.Vivaldi_ToolBar) {
							metaObj["Bookmarkbar"]="true";
							flag=true;
						}
						if (FavTool.GetSpecialFolderType(inNode)==SpecialFolderType.Vivaldi_SpeedDial) {
							metaObj["Speeddial"]="true";
							flag=true;
						}
					}
					else if (bmType==BookmarkType.Chrome) {
						if (comment.Length>0) {
							// Chrome stores the comment under stars.description for folders and
							// stars.note for items.
							metaObj["stars."+(inNode.IsFolder ? "description" : "note")]=comment;
							flag=true;
						}
					}
					// meta_info is attached only when at least one key was set, so nodes without
					// extra data have no empty object.
					if (flag) inData["meta_info"]=metaObj;
					break;
			}
		}
		#endregion

		#region HTML出力
		//Scrap出力
		public static bool SaveHTML(string inPath, FavNode[] inNodes) {
			return SaveHTML(inPath, FavWriter.PackedNode(inNodes,BookmarkType.Scrap),FavWriter.flag_alias);
		}

		//Scrap HTML出力
		public static bool SaveHTML(string inPath, FavNode inNode, bool alias) {
			// Writes a nested ul list: each item is a linked li and each folder an li followed by
			// its own ul. Separators, App and Memo nodes write nothing; the li markup comes from
			// template placeholders that HtmlTool.CreateHtml fills from the node.
			bool rs=true;
			try {
				using (StreamWriter sw = new StreamWriter(inPath)) {
					sw.WriteLine("<html><head>");
					sw.WriteLine("<title>"+HttpUtility.HtmlEncode(inNode.title)+"</title>");
					sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\">");
					sw.WriteLine("</head><body><ul>");
					foreach (FavNode node in inNode.child) {
						FavWriter.SaveHTML(sw,node,alias);
					}
					sw.WriteLine("</ul></body></html>");
				}
				rs=false;
			}
			catch (Exception e) {
				FavWriter.LockStoreError(e, inPath);
			}
			return rs;
		}

		//Scrap出力
		private static void SaveHTML(StreamWriter inSW, FavNode inNode, bool alias) {
			// An enabled feed is written like an item, and a resolved alias writes its target with
			// alias false.
			switch(inNode.type) {
				case FavType.Item:
					if (inNode.url.Length>0 && !FavWriter.IsSpecialItem(inNode,2)) {
						inSW.WriteLine(HtmlTool.CreateHtml("<li><a href=\"$u$\">$th$</a></li>",inNode));
					}
					return;
				case FavType.Feed:
					if (FavWriter.EnableFeed(inNode)) goto case FavType.Item;
					return;
				case FavType.Alias:
					if (alias) {
						FavNode theNode=FavTool.SolveAlias(inNode.url);
						if (theNode!=null) FavWriter.SaveHTML(inSW,theNode,false);
					}
					return;
				default:
					if (inNode.IsFolder) {
						inSW.WriteLine(HtmlTool.CreateHtml("<li>$th$</li>",inNode));
						inSW.WriteLine("<ul>");
						foreach (FavNode node in inNode.child) {
							SaveHTML(inSW,node,alias);
						}
						inSW.WriteLine("</ul>");
					}
					return;
			}
		}
		#endregion

		#region ユーティリティ
		/// <summary>
		/// Mode 0 checks only the firefox_smart marker, mode 1 only ie_slice_feed, any other value
		/// either of them. Writers pass the mode of the marker they cannot represent: SaveIE uses 0
		/// so slice-feed items survive, and the Firefox_SQLite and Firefox_Json writers use 1 so
		/// smart bookmarks survive.
		/// </summary>
		private static bool IsSpecialItem(FavNode inNode, int type) {
			switch(type) {
				case 0:
					return Macros.Exists(inNode.comment,MacroKey.temp,SubKey.firefox_smart);
				case 1:
					return Macros.Exists(inNode.comment,MacroKey.temp,SubKey.ie_slice_feed);
				default:
					return (Macros.Exists(inNode.comment,MacroKey.temp,SubKey.firefox_smart) || Macros.Exists(inNode.comment,MacroKey.temp,SubKey.ie_slice_feed));
			}
		}

		private static bool EnableFeed(FavNode inNode) {
			// EnableFeed works only on flag_feed and the node's Entry flag; rss and url are
			// checked by the callers.
			switch (FavWriter.flag_feed) {
				case 0:
					return true;
				case 1:
					return (inNode.Entry);
				default:
					return false;
			}
		}
		private static bool EnableSeperator {
			// Any non-zero flag_seperator hides separators in every writer.
			get { return (FavWriter.flag_seperator==0); }
		}

		//コメント部分の置換処理
		private static string GetComment(string inComment) {
			// Mode 0 removes only temp macros, mode 1 removes all macros except tags, mode 2
			// removes all macros, and any other mode returns an empty string, which every writer
			// treats as no comment.
			switch (FavWriter.flag_comment) {
				case 0:
					return Macros.Remove(inComment,MacroKey.temp);
				case 1:
					return Macros.RemoveExcept(inComment,MacroKey.tags.ToString());
				case 2:
					return Macros.RemoveAll(inComment);
				default:
					return "";
			}
		}

		//データのパック
		private static FavNode PackedNode(FavNode[] inNodes, BookmarkType inType) {
			// A single selected bookmark node of the target type is returned as it is: no special
			// folders are built, and trash is not excluded.
			if (inNodes!=null && inNodes.Length==1 && inNodes[0].IsBookmark && ((BookmarkFile)inNodes[0].store).type==inType) {
				return inNodes[0];
			}
			//指定がない場合はルート以下を取得
			if (inNodes==null) inNodes=PrefTool.Root.child.ToArray();
			//ブックマークファイルのチェック
			List<FavNode> stockList=new List<FavNode>();
			// Bookmark nodes contribute their children instead of themselves; other nodes are kept
			// whole. Trash filtering is applied to each node that is kept.
			foreach (FavNode node in inNodes) {
				//ブックマークの場合はChildNodesを参照する
				if (node.IsBookmark) {
					foreach (FavNode node2 in node.child) {
						// The trash test runs only when exclusion is on, so with the flag off
						// every child is kept.
						if (!FavWriter.flag_exclude_trash || !FavTool.IsTrashFolder(FavTool.GetSpecialFolderType(node2))) {
							stockList.Add(node2);
						}
					}
				}
				else {
					if (!FavWriter.flag_exclude_trash || !FavTool.IsTrashFolder(FavTool.GetSpecialFolderType(node))) {
						stockList.Add(node);
					}
				}
			}
			// The packed root is Unknown-typed, and its title carries the current short date.
			FavNode rootNode = new FavNode(FavType.Unknown, "iCBM3 エクスポート : "+DateTime.Now.ToShortDateString());
			FavNode[] rootNodes = null;
			int kind;
			switch (inType) {
				case BookmarkType.IExplorer:
					//お気に入りとリンクフォルダを作成
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Folder, PrefTool.Disp_IE_Links)};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.IExplorer_Link);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							// IsToolBarItem returns 0 for a node that is not a toolbar node,
							// otherwise the PackInto mode: 1 moves the node's children, 2 adds the
							// node itself.
							if ((kind=FavTool.IsToolBarItem(node,FavTool.GetSpecialFolderType(node)))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Sleipnir:
					//お気に入りとリンクバーを作成
					rootNodes = new FavNode[]{new FavNode(FavType.Folder, "お気に入り"),new FavNode(FavType.Folder, "リンクバー")};
					FavTool.SetSpecialFolderType(rootNodes[0],SpecialFolderType.Sleipnir_Favorites);
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Sleipnir_Link);
					rootNode.child.Add(rootNodes[1]);
					rootNode.child.Add(rootNodes[0]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if ((kind=FavTool.IsToolBarItem(node,sft))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else {
								// A node that is already a Sleipnir_Favorites folder is unwrapped
								// into the new favorites folder; any other node is nested under it
								// whole.
								PackInto(node,rootNodes[0],sft==SpecialFolderType.Sleipnir_Favorites ? 1 : 2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Sleipnir2:
					//お気に入りとリンクバーを作成
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Folder, "リンク")};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.IExplorer_Link);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							if ((kind=FavTool.IsToolBarItem(node,FavTool.GetSpecialFolderType(node)))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Sleipnir3:
					//お気に入りとリンクバーを作成
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Folder, ""),new FavNode(FavType.Folder, "")};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Sleipnir_Link);
					FavTool.SetSpecialFolderType(rootNodes[2],SpecialFolderType.Sleipnir3_Unclassified);
					rootNodes[0].child.Add(rootNodes[2]);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if ((kind=FavTool.IsToolBarItem(node,sft))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else if (FavTool.IsUnfiledFolder(sft)) {
								// An unfiled folder of the same type is unwrapped, and one from
								// another format is nested whole.
								PackInto(node,rootNodes[2],sft==SpecialFolderType.Sleipnir3_Unclassified ? 1 : 2);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Firefox_Html:
					//ブックマークツールバーを作成
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Folder, "ブックマークツールバー")};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Firefox_ToolBar);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							if ((kind=FavTool.IsToolBarItem(node,FavTool.GetSpecialFolderType(node)))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Firefox_SQLite:
				case BookmarkType.Firefox_Json:
					//メニュー、ツールバー、未分類、モバイルを作成
					rootNodes = new FavNode[]{new FavNode(FavType.Folder, ""), new FavNode(FavType.Folder, ""),new FavNode(FavType.Folder, ""),new FavNode(FavType.Folder, "")};
					FavTool.SetSpecialFolderType(rootNodes[2],SpecialFolderType.Firefox3_Menu);
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Firefox3_ToolBar);
					FavTool.SetSpecialFolderType(rootNodes[0],SpecialFolderType.Firefox3_Unfiled);
					FavTool.SetSpecialFolderType(rootNodes[3],SpecialFolderType.Firefox3_Mobile);
					rootNode.child.Add(rootNodes[2]);
					rootNode.child.Add(rootNodes[1]);
					rootNode.child.Add(rootNodes[0]);
					rootNode.child.Add(rootNodes[3]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if ((kind=FavTool.IsToolBarItem(node,sft))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else if (FavTool.IsMenuFolder(sft)) {
								PackInto(node,rootNodes[2],(sft==SpecialFolderType.Firefox3_Menu) ? 1 : 2);
							}
							else if (sft==SpecialFolderType.Firefox3_Mobile) {
								PackInto(node,rootNodes[3],1);
							}
							else {
								// Folders already of the matching Firefox3 type are unwrapped into
								// their counterpart; others are nested whole.
								PackInto(node,rootNodes[0],sft==SpecialFolderType.Firefox3_Unfiled ? 1 : 2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.OperaB:
					//リンクとごみ箱を作成
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Folder, ""), new FavNode(FavType.Unknown,"ごみ箱")};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.IExplorer_Link);
					FavTool.SetSpecialFolderType(rootNodes[2],SpecialFolderType.Opera_Trash);
					rootNodes[0].child.Add(rootNodes[2]);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							// Only kind 1 counts as a toolbar node here, and it is unwrapped into
							// the links folder; nodes of other kinds go on to the trash and
							// default checks.
							if (FavTool.IsToolBarItem(node,sft)==1) {
								PackInto(node,rootNodes[1],1);
							}
							else if (sft==SpecialFolderType.Opera_Trash) {
								// The trash folder's comment is merged onto the new trash node
								// before its children are moved there.
								rootNodes[2].AppendComment(node.comment);
								PackInto(node,rootNodes[2],1);
							}
							else if (FavTool.IsTrashFolder(sft)) {
								PackInto(node,rootNodes[2],2);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Opera25B:
					//ブックマークバー、ユーザールート、ごみ箱、スピードダイヤル
					rootNodes = new FavNode[]{new FavNode(FavType.Folder, ""), new FavNode(FavType.Folder, ""), new FavNode(FavType.Folder,"ごみ箱"), new FavNode(FavType.Folder,""), null};
					FavTool.SetSpecialFolderType(rootNodes[0],SpecialFolderType.Chrome_ToolBar);
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Opera25_UserRoot);
					FavTool.SetSpecialFolderType(rootNodes[2],SpecialFolderType.Opera25_Trash);
					FavTool.SetSpecialFolderType(rootNodes[3],SpecialFolderType.Opera25_SpeedDial);
					rootNode.child.Add(rootNodes[0]);
					rootNode.child.Add(rootNodes[1]);
					rootNode.child.Add(rootNodes[2]);
					rootNode.child.Add(rootNodes[3]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if ((kind=FavTool.IsToolBarItem(node,sft))!=0) {
								PackInto(node,rootNodes[0],kind);
							}
							else if (FavTool.IsTrashFolder(sft)) {
								PackInto(node,rootNodes[2],(sft==SpecialFolderType.Opera25_Trash) ? 1 : 2);
							}
							else if (FavTool.IsSpeeddialFolder(sft)) {
								PackInto(node,rootNodes[3],(sft==SpecialFolderType.Opera25_SpeedDial) ? 1 : 2);
							}
							else {
								// Anything that is not toolbar, trash or speed dial ends up in the
								// user root folder.
								PackInto(node,rootNodes[1],sft==SpecialFolderType.Opera25_UserRoot ? 1 : 2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Vivaldi:
					// rootNodes[0] is the root itself, and the trash node is its first child.
					rootNodes = new FavNode[]{rootNode, new FavNode(FavType.Unknown,"")};
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Vivaldi_Trash);
					rootNodes[0].child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach (FavNode node in stockList) {
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if (FavTool.IsToolBarItem(node,sft)==1) {
								if (sft==SpecialFolderType.Vivaldi_ToolBar) {
									PackInto(node,rootNodes[0],2);
								}
								else {
									// A toolbar folder from another format gets a new folder with
									// the same title, marked Vivaldi_ToolBar, which takes its
									// children; a folder titled "Links" becomes a marked "Links"
									// folder holding the same items.
									FavNode child=new FavNode(FavType.Folder, node.title);
									FavTool.SetSpecialFolderType(child, SpecialFolderType.Vivaldi_ToolBar);
									PackInto(node, child, 1);
									PackInto(child, rootNodes[0], 2);
								}
							}
							else if (FavTool.IsSpeeddialFolder(sft)) {
								if (sft==SpecialFolderType.Vivaldi_SpeedDial) {
									PackInto(node,rootNodes[0],2);
								}
								else {
									FavNode child=new FavNode(FavType.Folder, node.title);
									FavTool.SetSpecialFolderType(child, SpecialFolderType.Vivaldi_SpeedDial);
									PackInto(node, child, 1);
									PackInto(child, rootNodes[0], 2);
								}
							}
							else if (FavTool.IsTrashFolder(sft)) {
								PackInto(node,rootNodes[1],sft==SpecialFolderType.Vivaldi_Trash ? 1: 2);
							}
							else {
								PackInto(node,rootNodes[0],2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Brave:
				case BookmarkType.Edge:
				case BookmarkType.Chrome:
					//その他のブックマークとブックマークバーを作成
					rootNodes = new FavNode[]{new FavNode(FavType.Folder, ""), new FavNode(FavType.Folder, "")};
					FavTool.SetSpecialFolderType(rootNodes[0],SpecialFolderType.Chrome_Other);
					FavTool.SetSpecialFolderType(rootNodes[1],SpecialFolderType.Chrome_ToolBar);
					rootNode.child.Add(rootNodes[0]);
					rootNode.child.Add(rootNodes[1]);
					if(flag_classify) {
						foreach(FavNode node in stockList){
							SpecialFolderType sft = FavTool.GetSpecialFolderType(node);
							if ((kind=FavTool.IsToolBarItem(node,sft))!=0) {
								PackInto(node,rootNodes[1],kind);
							}
							else {
								PackInto(node,rootNodes[0],sft==SpecialFolderType.Chrome_Other ? 1 : 2);
							}
						}
						return rootNode;
					}
					break;
				case BookmarkType.Scrap:
					// Scrap has no special folders, so every node goes directly under the root.
					rootNodes = new FavNode[]{rootNode};
					break;
				case BookmarkType.Trash:
					// Trash leaves rootNodes null, so the fallback below is skipped and an empty
					// root is returned.
					break;
				default:
					rootNodes = null;
					break;
			}
			// Reached when classification is off or for Scrap: each collected node is nested whole
			// under the type's default container.
			if (rootNodes != null) {
				foreach (FavNode node in stockList) {
					PackInto(node,rootNodes[0],2);
				}
			}
			return rootNode;
		}

		//パッキング（引数：解除対象、格納先、解除か保持か）
		private static void PackInto(FavNode src, FavNode dst, int type) {
			// Mode 1 appends src's children to dst and drops src itself; mode 2 appends src. Both
			// add the same node references, and any other mode does nothing.
			switch (type) {
				case 1:
					foreach (FavNode added in src.child) {
						dst.child.Add(added);
					}
					break;
				case 2:
					dst.child.Add(src);
					break;
			}
		}

		#endregion
	}
}
