/*
 * Keeps a static list of checked bookmark entries and moves it between disk and memory. Load reads
 * on a worker thread from the first store that exists: an XML file, then a newer SQLite file, then
 * an older one. Save rewrites the XML only when the list was marked edited or the file is missing.
 * Entries are tied to bookmark nodes through their parent field. Bind, Entry2 and EnableEntry
 * reuse an unlinked entry with the same address before making a new one, while Unbind and
 * RemoveUncoupledEntry break or drop those links. Setup creates the list, so it must run before
 * Load or any member that reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace iCBM3
{
	public class Database
	{
		/// <summary>
		/// Dirty flag. Edit sets it, and Setup and a finished XML write clear it. SaveXml writes
		/// nothing while it is false and the file already exists.
		/// </summary>
		private static bool edited;
		/// <summary>
		/// One timestamp shared by a whole SetStatus batch, so every node visited in that batch
		/// gets the same visit time.
		/// </summary>
		private static string visited;
		/// <summary>
		/// A loader's catch block sets this on the worker thread, and Load checks it after the
		/// await; a non-null value ends the program.
		/// </summary>
		private static string errMsg;
		public static List<FavNode> database;

		/// <summary>
		/// SetStatus, Entry2 and RemoveUncoupledEntry raise these events without a null check, so
		/// handlers must be attached before those calls run.
		/// </summary>
		public static event NoArgsEventHandler EnableAll;
		public static event StringEventHandler DispError;
		public static event IntegerEventHandler DispRecentCheckItemsCount;

		public static void Setup()
		{
			Database.database = new List<FavNode>();
			Database.edited = false;
		}

		public static async Task Load()
		{
			// Cleared first so that a message left by an earlier call does not end this one.
			errMsg = null;
			await Task.Run(() =>
			{
				string path;

				// XMLファイルから読み込む
				path = PrefTool.GetBookmarkPath("database");
				// Only the first existing store is read, so once the XML file exists the SQLite
				// files are ignored.
				if (File.Exists(path))
				{
					Database.LoadXml(path);
					return;
				}

				// 互換性維持のために SQLite ファイルから読み込む
				path = PrefTool.GetBookmarkPath("updates.DB3");
				if (File.Exists(path))
				{
					// true selects the column layout of the newer articles table.
					Database.LoadSQLite(path, true);
					return;
				}

				// 互換性維持のために DB ファイルから読み込む
				path = PrefTool.GetBookmarkPath("updates.DB");
				if (File.Exists(path))
				{
					Database.LoadSQLite(path, false);
				}
			});

			// Checked after the await because both loaders catch their own exceptions and only
			// leave a message behind.
			if (errMsg != null)
			{
				// 致命的なエラー
				FileTool.RecordErrorAndExit(errMsg);
			}
		}

		/// <summary>
		/// Reads the flat layout SaveXml writes. Each d element becomes a top-level entry: with
		/// f="2" it is a feed whose x is the RSS address, otherwise an item whose x is its URL.
		/// Each a element becomes an article under the most recent d, and a CDATA section becomes
		/// the comment of the most recent a.
		/// </summary>
		static void LoadXml(string inPath)
		{
			using (XmlTextReader xmlTextReader = new XmlTextReader(inPath))
			{
				// DTDs are ignored and no resolver is set, so no DTD or external entity is fetched
				// while reading.
				xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
				xmlTextReader.XmlResolver = null;
				try
				{
					FavNode favNode = null;
					FavNode favNode2 = null;
					while (xmlTextReader.Read())
					{
						string name;
						switch (xmlTextReader.NodeType)
						{
							case XmlNodeType.Element:
								name = xmlTextReader.Name;
								if (name == "a")
								{
									favNode2 = new FavNode(FavType.Item);
									favNode2.title = xmlTextReader.GetAttribute("t");
									XmlTool.GetString(ref favNode2.url, "u", xmlTextReader);
									XmlTool.GetString(ref favNode2.rss, "r", xmlTextReader);
									// Only one date, m, is stored per article, so it fills both
									// added and modified.
									favNode2.added = (favNode2.modified = xmlTextReader.GetAttribute("m"));
									favNode2.visited = xmlTextReader.GetAttribute("v");
									XmlTool.GetInt32(ref favNode2.icon, "i", xmlTextReader);
									favNode2.IsUnread = xmlTextReader.GetAttribute("b") == "1";
									// Attaches the article to the entry built from the most recent
									// d element, the element SaveXml writes around its a elements.
									favNode.AddNode(favNode2);
									// continue skips the shared entry handling below, so an
									// article never lands in the top-level list.
									continue;
								}
								else if (name == "d" && xmlTextReader.GetAttribute("f") == "2")
								{
									favNode = new FavNode(FavType.Feed);
									favNode.rss = xmlTextReader.GetAttribute("x");
								}
								else
								{
									// Any other element, such as pref or database, is passed over.
									if (!(name == "d"))
									{
										continue;
									}
									favNode = new FavNode(FavType.Item);
									favNode.url = xmlTextReader.GetAttribute("x");
								}

								// Shared by both kinds of d: dates, hash and unread flag are read,
								// then the entry joins the list.
								favNode.modified = xmlTextReader.GetAttribute("m");
								favNode.lastcheck = xmlTextReader.GetAttribute("l");
								favNode.hash = xmlTextReader.GetAttribute("h");
								favNode.IsUnread = xmlTextReader.GetAttribute("b") == "1";
								Database.database.Add(favNode);
								break;
							case XmlNodeType.CDATA:
								favNode2.comment = xmlTextReader.Value;
								break;
						}
					}
				}
				catch (Exception exc)
				{
					// The error is recorded for Load instead of thrown; entries read before the
					// failure stay in the list.
					Database.errMsg = FileTool.CreateErrorMessage(exc, "入力=" + inPath);
				}
			}
		}

		/// <summary>
		/// Imports the SQLite stores. Each row of entries becomes a top-level node: column 1 equal
		/// to 1 means an item with its URL in column 2, and any other value a feed with its RSS
		/// address there. For a feed, the articles whose parent equals the entry's column 0 are
		/// read as its children. newVer picks the article layout; the older layout is shifted by
		/// one column and keeps its unread flag in column 10.
		/// </summary>
		static void LoadSQLite(string inPath, bool newVer)
		{
			try
			{
				using (SQLiteConnection sqlConn = new SQLiteConnection("Data Source=" + inPath))
				{
					sqlConn.Open();
					using (SQLiteCommand sqlCmd = sqlConn.CreateCommand())
					{
						sqlCmd.CommandText = "SELECT * FROM entries";
						using (SQLiteDataReader dr = sqlCmd.ExecuteReader())
						{
							FavNode favNode = null;
							while (dr.Read())
							{
								int num = dr.GetInt32(0);
								if (dr.GetInt32(1) == 1)
								{
									favNode = new FavNode(FavType.Item, null, "", "", dr.GetString(2), "");
								}
								else
								{
									favNode = new FavNode(FavType.Feed, null, "", "", "", dr.GetString(2));
									using (SQLiteCommand sqlCmd2 = sqlConn.CreateCommand())
									{
										sqlCmd2.CommandText = string.Format("SELECT * FROM articles WHERE parent={0}", num);
										using (SQLiteDataReader dr2 = sqlCmd2.ExecuteReader())
										{
											if (newVer)
											{
												while (dr2.Read())
												{
													FavNode favNode2 = new FavNode(FavType.Item, null, dr2.GetString(1), dr2.GetString(4), dr2.GetString(2), dr2.GetString(3));
													favNode2.added = (favNode2.modified = dr2.GetString(5));
													favNode2.visited = dr2.GetString(6);
													favNode2.icon = dr2.GetInt32(7);
													favNode2.IsUnread = dr2.GetBoolean(8);
													favNode.AddNode(favNode2);
												}
											}
											else
											{
												while (dr2.Read())
												{
													FavNode favNode2 = new FavNode(FavType.Item, null, dr2.GetString(2), dr2.GetString(5), dr2.GetString(3), dr2.GetString(4));
													favNode2.added = (favNode2.modified = dr2.GetString(6));
													favNode2.visited = dr2.GetString(7);
													favNode2.icon = dr2.GetInt32(8);
													favNode2.IsUnread = dr2.GetBoolean(10);
													favNode.AddNode(favNode2);
												}
											}
										}
									}
								}
								// Columns common to both kinds of entry: 3 modified, 4 last check,
								// 6 hash, 7 unread.
								favNode.modified = dr.GetString(3);
								favNode.lastcheck = dr.GetString(4);
								favNode.hash = dr.GetString(6);
								favNode.IsUnread = dr.GetBoolean(7);
								Database.database.Add(favNode);
							}
						}
					}
					sqlConn.Close();
				}
			}
			catch (Exception exc)
			{
				Database.errMsg = FileTool.CreateErrorMessage(exc, "入力=" + inPath);
			}
		}

		public static void Save()
		{
			SaveXml(PrefTool.GetBookmarkPath("database"));
		}

		/// <summary>
		/// Writes one d element per entry and, for feeds, one a element per child. Entries whose
		/// parent is null are not written, so entries with no bookmark link are dropped on save.
		/// The file is written only when edited is set or the file is missing.
		/// </summary>
		private static void SaveXml(string inPath)
		{
			Boolean hash = File.Exists(inPath);
			if (Database.edited || !hash)
			{
				XmlTextWriter xmlTextWriter = new XmlTextWriter(inPath, Encoding.UTF8);
				xmlTextWriter.Formatting = Formatting.None;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement("pref");
				xmlTextWriter.WriteAttributeString("id", "iCBM3");
				xmlTextWriter.WriteAttributeString("version", "0.234b");
				xmlTextWriter.WriteStartElement("database");
				foreach (FavNode current in Database.database)
				{
					if (current.parent != null)
					{
						xmlTextWriter.WriteStartElement("d");
						xmlTextWriter.WriteAttributeString("f", (current.type == FavType.Feed) ? "2" : "1");
						xmlTextWriter.WriteAttributeString("x", (current.type == FavType.Feed) ? current.rss : current.url);
						xmlTextWriter.WriteAttributeString("m", current.modified);
						xmlTextWriter.WriteAttributeString("l", current.lastcheck);
						xmlTextWriter.WriteAttributeString("h", current.hash);
						xmlTextWriter.WriteAttributeString("b", SQLiteTool.BoolString(current.IsUnread));
						if (current.type == FavType.Feed)
						{
							foreach (FavNode current2 in current.child)
							{
								xmlTextWriter.WriteStartElement("a");
								xmlTextWriter.WriteAttributeString("t", current2.title);
								// u and r are written only when they are not empty.
								if (current2.url.Length > 0)
								{
									xmlTextWriter.WriteAttributeString("u", current2.url);
								}
								if (current2.rss.Length > 0)
								{
									xmlTextWriter.WriteAttributeString("r", current2.rss);
								}
								xmlTextWriter.WriteAttributeString("m", current2.modified);
								xmlTextWriter.WriteAttributeString("v", current2.visited);
								xmlTextWriter.WriteAttributeString("i", current2.icon.ToString());
								xmlTextWriter.WriteAttributeString("b", SQLiteTool.BoolString(current2.IsUnread));
								// The comment goes in a CDATA section after PrefTool.EscapeCData,
								// and LoadXml reads it back into comment.
								xmlTextWriter.WriteCData(PrefTool.EscapeCData(current2.comment));
								xmlTextWriter.WriteEndElement();
							}
						}
						xmlTextWriter.WriteEndElement();
					}
				}
				// Full end tags close database and pref even when no entry was written.
				xmlTextWriter.WriteFullEndElement();
				xmlTextWriter.WriteFullEndElement();
				xmlTextWriter.WriteEndDocument();
				xmlTextWriter.Close();
				Database.edited = false;
			}
		}

		/// <summary>
		/// Builds a text report with one line per entry that has a next check time: next check
		/// time, cycle in hours, last modified time and title. Lines are sorted as text, and a
		/// dashed rule starts each group of lines that share their first 14 characters.
		/// </summary>
		public static string GetAllNextCheckTimes()
		{
			string txt1, txt2;
			double span;
			DateTime dt = DateTime.Now;
			var lines = new List<string>();

			// エントリー
			foreach (FavNode favNode in Database.database)
			{
				// Only nodes flagged Entry for which SoxTool.GetNextCheckTime returns 0 are
				// listed; that call fills dt with the next check time.
				if (favNode.Entry && SoxTool.GetNextCheckTime(favNode, ref dt) == 0)
				{
					span = Math.Abs(Macros.GetSpan(favNode.comment, MacroKey.cycle, PrefTool.check_auto_cycle));
					txt1 = string.Format("({0:#0.#}h)", span);
					// Pads the cycle text to 10 characters. For example, a span of 1.5 formats to
					// "(1.5h)", which is 6 characters, so 4 spaces are added.
					txt2 = new string(' ', 10 - txt1.Length);
					lines.Add(FavTool.GetShortDateTime(dt.ToString("yyyy/MM/dd HH:mm:ss")) + "\t" + txt1 + txt2 + "\t" + FavTool.GetShortDateTime(favNode.modified) + "\t" + favNode.LabelTitle);
				}
			}
			// A string sort orders the lines by their leading next-check text.
			lines.Sort();

			// 整形
			var builder = new StringBuilder();
			{
				builder.Append("作成日時：");
				dt = DateTime.Now;
				builder.AppendLine(dt.ToString("yyyy/MM/dd HH:mm:ss"));

				builder.AppendLine();

				builder.AppendLine("次回予定\t\t\t\t間隔\t\t\t最終更新日時\t\t\tタイトル");

				string cl, hr;
				// Each time a line's first 14 characters differ from the previous line's, a rule
				// is printed; the starting value of cl makes the first line open a group.
				cl = "XXX";
				hr = new string('-', 80);

				foreach (string line in lines)
				{
					if (!line.StartsWith(cl))
					{
						builder.AppendLine(hr);
					}
					builder.AppendLine(line);
					cl = line.Substring(0, 14);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Only marks the list dirty; nothing reaches disk until Save.
		/// </summary>
		public static void Edit()
		{
			Database.edited = true;
		}

		public static void Sort()
		{
			// Orders the list by FavNodeComparer key 1, descending, and marks it dirty because the
			// saved order changes.
			Database.database.Sort(new FavNodeComparer(1, SortOrder.Descending));
			Database.Edit();
		}

		/// <summary>
		/// Non-item nodes match any entry with an equal rss, and items match only item entries with
		/// an equal url. Returns the first match or null.
		/// </summary>
		private static FavNode SearchEntry(FavNode inNode)
		{
			FavNode favNode;
			if (inNode.type != FavType.Item)
			{
				favNode = Database.database.Find((FavNode theNode) => inNode.rss == theNode.rss);
			}
			else
			{
				favNode = Database.database.Find((FavNode theNode) => theNode.type == FavType.Item && inNode.url == theNode.url);
			}
			return favNode;
		}

		/// <summary>
		/// Flags the node, appends it and dirties the list. A new plain item with no check macro
		/// gets an empty one added to its comment, then is redrawn and marked edited.
		/// </summary>
		private static void NewEntry(FavNode inNode)
		{
			Database.Entry(inNode);
			Database.database.Add(inNode);
			Database.Edit();

			if (inNode.type == FavType.Item)
			{
				if (!Macros.Exists(inNode.comment, MacroKey.check))
				{
					inNode.comment = Macros.Append(inNode.comment, MacroKey.check, "");
					inNode.Display();
					inNode.UpdateInfo();
					inNode.Edit();
				}
			}
		}

		private static void RemoveEntry(int index)
		{
			Database.database.RemoveAt(index);
			Database.Edit();
		}

		/// <summary>
		/// Removes a flagged item or any feed by reference and ignores nodes that are not in the
		/// list. For a folder it recurses into the children, so every nested entry is removed.
		/// </summary>
		private static void RemoveEntry(FavNode inNode)
		{
			int num;
			if ((inNode.type == FavType.Item && inNode.Entry) || inNode.type == FavType.Feed)
			{
				if ((num = Database.database.IndexOf(inNode)) >= 0)
				{
					Database.RemoveEntry(num);
				}
			}
			else if (inNode.IsFolder)
			{
				foreach (FavNode inNode2 in inNode.child)
				{
					Database.RemoveEntry(inNode2);
				}
			}
		}

		public static void RemoveUncoupledEntry()
		{
			// Drops every entry not linked to a bookmark node, and reports once if any were
			// dropped.
			if (Database.database.RemoveAll((FavNode theNode) => theNode.parent == null) > 0)
			{
				Database.DispError("ブックマークとカップリングのないエントリーを削除しました");
			}
		}

		/// <summary>
		/// Sets the flag and dirties the list only when the flag changes, so repeated calls do not
		/// force a save.
		/// </summary>
		private static void Entry(FavNode inNode)
		{
			if (!inNode.Entry)
			{
				inNode.Entry = true;
				Database.Edit();
			}
		}

		/// <summary>
		/// Passes a copy of the reference to Entry2, so the caller never sees a swapped-in node.
		/// </summary>
		public static bool Entry(FavNode inNode, bool disp)
		{
			FavNode inNode2 = inNode;
			return Database.Entry2(ref inNode2, disp);
		}

		/// <summary>
		/// Registers inNode and may swap it for an existing entry. The same object only gets
		/// flagged. A match still linked elsewhere is refused with false. An unlinked match takes
		/// icon, title, url and comment (plus rss for feeds) and comes back through inNode. With no
		/// match, inNode is added as a new entry.
		/// </summary>
		public static bool Entry2(ref FavNode inNode, bool disp)
		{
			FavNode se;
			if ((se = Database.SearchEntry(inNode)) != null)
			{
				if (inNode == se)
				{
					Database.Entry(inNode);
					return true;
				}
				if (se.parent != null)
				{
					if (disp)
					{
						string text = (se.parent != null) ? se.parent.FullPath : "ヌル";
						Database.DispError("同一アドレスが [" + text + "] に存在します");
					}
					return false;
				}
				se.icon = inNode.icon;
				se.title = inNode.title;
				se.url = inNode.url;
				se.comment = inNode.comment;
				if (se.type == FavType.Feed)
				{
					se.rss = inNode.rss;
				}
				inNode = se;
				Database.Entry(inNode);
				return true;
			}
			else
			{
				Database.NewEntry(inNode);
				return true;
			}
		}

		/// <summary>
		/// Works like Entry2 but never adds or flags. A linked match returns false and hands back
		/// the existing node only when it is a feed. An unlinked match takes inNode's fields and
		/// replaces it. No match returns true with inNode unchanged.
		/// </summary>
		public static bool EnableEntry(ref FavNode inNode)
		{
			FavNode se;
			if ((se = Database.SearchEntry(inNode)) != null)
			{
				if (se.parent != null)
				{
					if (se.type == FavType.Feed)
					{
						inNode = se;
					}
					return false;
				}
				se.icon = inNode.icon;
				se.title = inNode.title;
				se.url = inNode.url;
				se.comment = inNode.comment;
				if (se.type == FavType.Feed)
				{
					se.rss = inNode.rss;
				}
				inNode = se;
			}
			return true;
		}

		/// <summary>
		/// Links a feed bookmark by its RSS address. An unlinked entry with that rss takes the
		/// title, comment and URL and is returned. A linked one yields an Alias built from
		/// FavTool.CreateFolderPath of that entry. With no match, a new feed is created and
		/// registered.
		/// </summary>
		public static FavNode Bind(string inTitle, string inComment, string inURL, string inRSS)
		{
			FavNode favNode;
			foreach (FavNode current in Database.database)
			{
				if (current.type == FavType.Feed && inRSS == current.rss)
				{
					if (current.parent == null)
					{
						current.title = inTitle;
						current.comment = inComment;
						current.url = inURL;
						return current;
					}
					return new FavNode(FavType.Alias, inTitle, "", FavTool.CreateFolderPath(current));
				}
			}
			favNode = new FavNode(FavType.Feed, null, inTitle, inComment, inURL, inRSS);
			Database.NewEntry(favNode);
			return favNode;
		}

		/// <summary>
		/// An item can rejoin an entry only when its comment holds the check macro. The first item
		/// entry with the same URL is reused if it is unlinked; otherwise a new item is returned
		/// that has not been added to the list.
		/// </summary>
		public static FavNode Bind(string inTitle, string inComment, string inURL)
		{
			if (Macros.Exists(inComment, MacroKey.check))
			{
				foreach (FavNode current in Database.database)
				{
					if (current.type == FavType.Item && inURL == current.url)
					{
						if (current.parent == null)
						{
							current.title = inTitle;
							current.comment = inComment;
							return current;
						}
						break;
					}
				}
			}
			return new FavNode(FavType.Item, null, inTitle, inComment, inURL, "");
		}

		/// <summary>
		/// For an active bookmark file being reloaded, unlinks every entry under its root node. The
		/// entries stay in the list, and Bind and Entry2 can reuse them because they are now
		/// unlinked.
		/// </summary>
		public static void Unbind(BookmarkFile inInfo)
		{
			if (inInfo.Reload && inInfo.Active)
			{
				foreach (FavNode current in Database.database)
				{
					if (current.parent != null)
					{
						if (current.IsChildOf(inInfo.node))
						{
							current.parent = null;
							Database.Edit();
						}
					}
				}
			}
		}

		/// <summary>
		/// Recounted on every read by scanning the whole list.
		/// </summary>
		public static int RecentItemsCount
		{
			get
			{
				int num = 0;
				foreach (FavNode current in Database.database)
				{
					if (current.IsRecent)
					{
						num++;
					}
				}
				return num;
			}
		}

		/// <summary>
		/// Applies stat to each node and collects the parent feed of each changed article once. The
		/// feeds are recomputed only after all nodes are handled, so each feed sums up its final
		/// child states. Ends by raising the count and enable events.
		/// </summary>
		public static void SetStatus(FavNode[] inNodes, FavStatus stat)
		{
			var feedList = new List<FavNode>();
			if (stat == FavStatus.Visit)
			{
				// One timestamp for the whole batch, read by SetItemStatus for Visit.
				Database.visited = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			}
			foreach (FavNode node in inNodes)
			{
				Database.SetStatus(node, stat, feedList);
			}
			if (feedList.Count > 0)
			{
				foreach (FavNode inNode in feedList)
				{
					Database.SetFeedStatus(inNode);
				}
			}
			feedList.Clear();
			DispRecentCheckItemsCount(Database.RecentItemsCount);
			EnableAll();
		}

		public static void SetStatus(FavNode inNode, FavStatus stat)
		{
			Database.SetStatus(new FavNode[]
			{
				inNode
			}, stat);
		}

		/// <summary>
		/// Routes by type. Articles change and queue their parent feed, except on Copy. Plain items
		/// change only when flagged Entry or on Visit. Feeds ignore Visit and Move and otherwise
		/// change themselves and, except on Remove, their children. App, Memo and Alias react only
		/// to Visit. Folders recurse.
		/// </summary>
		private static void SetStatus(FavNode inNode, FavStatus stat, List<FavNode> inList)
		{
			FavType a = inNode.type;
			switch (a)
			{
				case FavType.Item:
					if (inNode.IsArticle)
					{
						Database.SetItemStatus(inNode, stat);
						if (stat != FavStatus.Copy)
						{
							if (inList != null && !inList.Contains(inNode.parent))
							{
								inList.Add(inNode.parent);
							}
						}
					}
					else if (inNode.Entry || stat == FavStatus.Visit)
					{
						Database.SetItemStatus(inNode, stat);
					}
					break;
				case FavType.Feed:
					if (stat != FavStatus.Visit && stat != FavStatus.Move)
					{
						// On Remove only the feed itself is handled, and its articles stay in its
						// child list.
						if (stat != FavStatus.Remove)
						{
							foreach (FavNode inNode2 in inNode.child)
							{
								Database.SetItemStatus(inNode2, stat);
							}
						}
						Database.SetItemStatus(inNode, stat);
					}
					break;
				case FavType.App:
				case FavType.Memo:
				case FavType.Alias:
					if (stat == FavStatus.Visit)
					{
						Database.SetItemStatus(inNode, stat);
					}
					break;
				default:
					if (inNode.IsFolder)
					{
						foreach (FavNode inNode2 in inNode.child)
						{
							Database.SetStatus(inNode2, stat, inList);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Sums up a feed from its children. Status becomes the highest child status by enum value,
		/// starting from Read. modified and visited become the greatest child strings by CompareTo,
		/// or "-" when there are no children.
		/// </summary>
		internal static void SetFeedStatus(FavNode inNode)
		{
			FavStatus favStatus = FavStatus.Read;
			string amin, vmin;
			amin = vmin = "-";
			foreach (FavNode favNode in inNode.child)
			{
				if ((int)favNode.status > (int)favStatus)
				{
					favStatus = favNode.status;
				}
				// 日付を調べる
				if (favNode.modified.CompareTo(amin) > 0)
				{
					amin = favNode.modified;
				}
				if (favNode.visited.CompareTo(vmin) > 0)
				{
					vmin = favNode.visited;
				}
			}
			// A change of status or modified dirties the list, while a change of visited only
			// marks the node edited; the node is redrawn either way.
			if (inNode.status != favStatus || inNode.modified != amin)
			{
				Database.Edit();
			}
			inNode.status = favStatus;
			inNode.modified = amin;
			if (inNode.visited != vmin)
			{
				inNode.Edit();
			}
			inNode.visited = vmin;
			inNode.Display();
		}

		// ステータスの変更
		private static void SetItemStatus(FavNode inNode, FavStatus stat)
		{
			// busy forces a redraw even when the status itself did not change.
			Boolean busy = false;
			FavStatus oldStatus = inNode.status;
			switch (stat)
			{
				case FavStatus.Read:
					inNode.status = FavStatus.Read;
					break;
				case FavStatus.Reset:
					// リセット
					Database.ResetItem(inNode, ref busy);
					break;
				case FavStatus.Unread:
					// An article set back to unread also loses its selection in the item list.
					if (inNode.IsArticle && inNode.list != null)
					{
						inNode.list.Selected = false;
					}
					inNode.status = FavStatus.Unread;
					break;
				case FavStatus.Visit:
					// Uses the batch timestamp set by the public SetStatus.
					inNode.visited = Database.visited;
					inNode.Edit();
					busy = true;
					inNode.status = FavStatus.Read;
					break;
				case FavStatus.Move:
				case FavStatus.Copy:
					// 移動あるいはコピー
					if (inNode.IsArticle)
					{
						// A moved or copied article loses its modified date and goes through
						// ResetItem; podcast articles also lose their rss.
						inNode.modified = "-";
						if (inNode.IsPodcast)
						{
							inNode.rss = "";
						}
						inNode.Edit();
						Database.ResetItem(inNode, ref busy);
					}
					else if (stat == FavStatus.Copy)
					{
						Database.ResetItem(inNode, ref busy);
					}
					break;
				case FavStatus.Remove:
					if (inNode.type == FavType.Feed || inNode.Entry)
					{
						Database.RemoveEntry(inNode);
					}
					break;
			}
			// Any status change dirties the list. A change or busy triggers a redraw, and Reset
			// also refreshes the titles.
			if (inNode.status != oldStatus)
			{
				Database.Edit();
			}
			if (busy || inNode.status != oldStatus)
			{
				FavTool.Display(inNode);
				if (stat == FavStatus.Reset)
				{
					// 記帳を更新する
					FavTool.UpdateTitles(inNode);
				}
			}
		}

		/// <summary>
		/// Sets the node to Read. If it was flagged, it is unflagged, busy is set and the list is
		/// dirtied, and a plain item is also removed from the list with modified set to "-". Feeds
		/// stay in the list.
		/// </summary>
		private static void ResetItem(FavNode inNode, ref Boolean busy)
		{
			if (inNode.Entry)
			{
				if (inNode.type == FavType.Item)
				{
					Database.RemoveEntry(inNode);
					// 再見逃し対策
					inNode.modified = "-";
				}
				inNode.Entry = false;

				busy = true;
				Database.Edit();
			}
			inNode.status = FavStatus.Read;
		}
	}
}
