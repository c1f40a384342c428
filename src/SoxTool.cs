using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using LitJson;

namespace iCBM3
{
	/// <summary>
	/// Network engine: update checks of watched pages and feeds, and the fetches the other parts
	/// of the program ask for. Every event is raised on the thread of the window given to Setup.
	/// </summary>
	public static class SoxTool
	{
		public enum CheckedBy { Timer, Reload }

		public static event FavNodeEventHandler DispItem;
		public static event FavNodeEventHandler UpdateInfo;
		public static event StringEventHandler DispMessage;
		public static event StringEventHandler DispError;
		public static event StringEventHandler DispResult;
		public static event StringEventHandler SetNotifyToolTip;
		public static event NoArgsEventHandler OpenNotifyWindow;
		public static event NoArgsEventHandler CloseNotifyWindow;
		public static event NoArgsEventHandler RestartNews;
		public static event NoArgsEventHandler StopNews;
		public static event NoArgsEventHandler ClearCurrentNewsParameter;
		public static event BooleanEventHandler EnableControls;
		public static event IntegerEventHandler DispRecentCheckItemsCount;
		public static event NoArgsEventHandler RefreshFolder;

		private const string DATE_FORMAT = "yyyy/MM/dd HH:mm:ss";
		private static Form owner;
		private static System.Windows.Forms.Timer timer;
		private static HttpClient client;
		private static Encoding client_encoding;
		private static string hatena_api_url;
		private static int hatena_tag_max;
		private static readonly object sync = new object();
		private static readonly List<CheckData> queue = new List<CheckData>();
		private static CancellationTokenSource cts;
		private static int busy, done, errors;
		private static bool running, start_checked, found, stopped;

		private static RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		private static Regex rex_url = new Regex(@"^(https?|ftp|file)://\S+", RegexOptions.IgnoreCase);
		private static Regex rex_absolute = new Regex(@"^(\w+:|//)");
		private static Regex rex_charset = new Regex(@"charset\s*=\s*[""']?([\w.:-]+)", RegexOptions.IgnoreCase);
		private static Regex rex_feed_type = new Regex(@"(rss|atom|rdf)\+xml", RegexOptions.IgnoreCase);
		private static Regex rex_weekday = new Regex(@"^\s*[a-z]{3},\s*", RegexOptions.IgnoreCase);
		private static Regex rex_zone = new Regex(@"\s+(GMT|UTC?|[ECMP][SD]T|JST)\s*$", RegexOptions.IgnoreCase);
		private static Regex rex_offset = new Regex(@"([+-]\d\d):?(\d\d)\s*$");
		private static Dictionary<string, string> zones = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "GMT", "+00:00" }, { "UT", "+00:00" }, { "UTC", "+00:00" }, { "JST", "+09:00" },
			{ "EST", "-05:00" }, { "EDT", "-04:00" }, { "CST", "-06:00" }, { "CDT", "-05:00" },
			{ "MST", "-07:00" }, { "MDT", "-06:00" }, { "PST", "-08:00" }, { "PDT", "-07:00" },
		};
		// 抽出するタグと属性：getlink_pickup の順
		private static string[,] pickups = new string[,]
		{
			{ "a|area", "href" }, { "img|embed", "src" }, { "i?frame", "src" }, { "link", "href" }, { "body|table", "background" },
		};

		#region [Setup/Client]

		public static void Setup(Form inOwner)
		{
			owner = inOwner;
			// Without a window there is nobody to tick for, so no timer is made.
			if (owner != null)
			{
				timer = new System.Windows.Forms.Timer();
				timer.Tick += new EventHandler(OnTimer);
			}
			CreateHttpClient();
			SetupHatenaApiParameters();
		}

		public static void CreateHttpClient()
		{
			DisposeHttpClient();
			HttpClientHandler handler = new HttpClientHandler();
			handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			if (!string.IsNullOrEmpty(PrefTool.client_proxy))
			{
				handler.Proxy = new WebProxy(PrefTool.client_proxy);
				handler.UseProxy = true;
			}
			if (PrefTool.client_max_connection > 0)
			{
				ServicePointManager.DefaultConnectionLimit = PrefTool.client_max_connection;
			}
			client = new HttpClient(handler);
			if (PrefTool.client_timeout > 0)
			{
				client.Timeout = TimeSpan.FromSeconds(PrefTool.client_timeout);
			}
			if (!string.IsNullOrEmpty(PrefTool.client_userAgent))
			{
				client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", PrefTool.client_userAgent);
			}
			// One "Name: value" header per line.
			foreach (string line in (PrefTool.client_headers ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					client.DefaultRequestHeaders.TryAddWithoutValidation(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
				}
			}
			// The encoding for pages that name none; an empty or unknown name leaves UTF-8.
			try
			{
				client_encoding = Encoding.GetEncoding(PrefTool.client_encode);
			}
			catch
			{
				client_encoding = null;
			}
		}

		public static void DisposeHttpClient()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}

		public static void SetupHatenaApiParameters()
		{
			hatena_api_url = PrefTool.GetDefinedString("hatena_api_url");
			// -1 (missing) takes every tag.
			hatena_tag_max = PrefTool.GetDefinedInteger("hatena_tag_max");
		}

		#endregion

		#region [Busy/Events]

		public static bool IsBusy
		{
			get { return busy > 0; }
		}

		/// <summary>
		/// Counts one more running job. The first one makes a new cancel source and disables the
		/// controls.
		/// </summary>
		private static CancellationToken Begin()
		{
			bool first;
			lock (sync)
			{
				if (first = (busy++ == 0))
				{
					cts = new CancellationTokenSource();
				}
			}
			if (first)
			{
				Raise(() => EnableControls?.Invoke(true));
			}
			return cts.Token;
		}

		private static void End()
		{
			bool last;
			lock (sync)
			{
				last = (--busy == 0);
			}
			if (last)
			{
				Raise(() => EnableControls?.Invoke(false));
			}
		}

		public static void Stop()
		{
			lock (sync)
			{
				queue.Clear();
				if (cts != null)
				{
					cts.Cancel();
				}
			}
			stopped = true;
		}

		private static void Raise(Action inAction)
		{
			if (owner != null && owner.IsHandleCreated && owner.InvokeRequired)
			{
				owner.Invoke(inAction);
			}
			else
			{
				inAction();
			}
		}

		#endregion

		#region [Schedule]

		/// <summary>
		/// Entries the checker, the ticker and the popup take: coupled to a bookmark outside the
		/// trash, and not hibernating.
		/// </summary>
		public static bool EnableCheck(FavNode inNode)
		{
			return inNode.Entry && inNode.EnableCheck;
		}

		/// <summary>
		/// The next check is the last one plus the %cycle span in hours (or the default cycle). A
		/// span of zero or below leaves it undefined, and an entry never checked is due now.
		/// </summary>
		public static NCT_STATUS GetNextCheckTime(FavNode inNode, ref DateTime outTime)
		{
			double span = Macros.GetSpan(inNode.comment, MacroKey.cycle, PrefTool.check_auto_cycle);
			if (span <= 0)
			{
				return NCT_STATUS.UNDEFINED;
			}
			DateTime last;
			if (!DateTime.TryParseExact(inNode.lastcheck, DATE_FORMAT, null, System.Globalization.DateTimeStyles.None, out last))
			{
				outTime = DateTime.Now;
				return NCT_STATUS.NEXT;
			}
			outTime = last.AddHours(span);
			return (outTime <= DateTime.Now) ? NCT_STATUS.NEXT : NCT_STATUS.OTHER;
		}

		// 自動チェックの可否：1 は起動時の一回だけ
		private static bool AutoCheck
		{
			get { return PrefTool.check_auto_mode == 2 || (PrefTool.check_auto_mode == 1 && !start_checked); }
		}

		public static void RestartTimer()
		{
			if (timer != null)
			{
				timer.Stop();
				// The first tick comes at once until the start check has run.
				timer.Interval = start_checked ? 60000 : 1000;
				timer.Start();
			}
			Raise(() => SetNotifyToolTip?.Invoke(GetNextCheckText()));
		}

		public static void StopTimer()
		{
			if (timer != null)
			{
				timer.Stop();
			}
		}

		private static string GetNextCheckText()
		{
			if (!AutoCheck)
			{
				return "自動チェックなし";
			}
			DateTime next = DateTime.MaxValue, dt = DateTime.Now;
			foreach (FavNode node in Database.database)
			{
				if (EnableCheck(node) && GetNextCheckTime(node, ref dt) != NCT_STATUS.UNDEFINED && dt < next)
				{
					next = dt;
				}
			}
			return "次回チェック：" + ((next == DateTime.MaxValue) ? "未定" : FavTool.GetShortDateTime(next.ToString(DATE_FORMAT)));
		}

		private static void OnTimer(object sender, EventArgs e)
		{
			timer.Interval = 60000;
			if (PrefTool.backup_enable && DateTime.Now >= PrefTool.backup_next)
			{
				Backup();
			}
			if (!running)
			{
				StartCheck(CheckedBy.Timer);
			}
		}

		/// <summary>
		/// Copies the database, the program's own bookmark files and, with backup_also, the
		/// settings file to their .BAK files.
		/// </summary>
		private static void Backup()
		{
			try
			{
				FileTool.CreateBackup(PrefTool.GetBookmarkPath("database"), false);
				foreach (BookmarkFile bf in PrefTool.bookmarks)
				{
					if (bf.type == BookmarkType.Default || bf.type == BookmarkType.Scrap || bf.type == BookmarkType.Trash)
					{
						FileTool.CreateBackup(bf.FullPath, false);
					}
				}
				if (PrefTool.backup_also)
				{
					FileTool.CreateBackup(PrefTool.GetUserPath("iCBM3.XML"), false);
				}
				Raise(() => DispMessage?.Invoke("自動バックアップを作成しました"));
			}
			catch (Exception e)
			{
				FileTool.RecordAndDispError(e);
			}
			PrefTool.SetNextBackupTime();
		}

		#endregion

		#region [Check]

		/// <summary>
		/// Checks the given nodes (null: every entry). A feed or page given directly is entered
		/// first; inside folders only the entries already made are taken.
		/// </summary>
		public static void StartCheck(FavNode[] inNodes)
		{
			List<FavNode> list = new List<FavNode>();
			if (inNodes == null)
			{
				list = Database.database.FindAll(EnableCheck);
			}
			else
			{
				foreach (FavNode node in inNodes)
				{
					CollectEntries(node, list, true);
				}
			}
			Enqueue(list);
		}

		/// <summary>
		/// Checks the entries that are due, as far as the auto mode allows. After a reload the run
		/// also takes place with nothing to check, so the ticker starts again.
		/// </summary>
		public static void StartCheck(CheckedBy inBy)
		{
			List<FavNode> list = new List<FavNode>();
			if (AutoCheck)
			{
				start_checked = true;
				DateTime dt = DateTime.Now;
				list = Database.database.FindAll(x => EnableCheck(x) && GetNextCheckTime(x, ref dt) == NCT_STATUS.NEXT);
			}
			if (list.Count > 0 || inBy == CheckedBy.Reload)
			{
				Enqueue(list);
			}
		}

		private static void CollectEntries(FavNode inNode, List<FavNode> inList, bool direct)
		{
			if (inNode.EnableCheck)
			{
				if ((direct || inNode.Entry) && Database.Entry(inNode, direct) && EnableCheck(inNode))
				{
					inList.Add(inNode);
				}
			}
			else if (inNode.IsFolder)
			{
				foreach (FavNode node in inNode.child)
				{
					CollectEntries(node, inList, false);
				}
			}
		}

		private static void Enqueue(List<FavNode> inNodes)
		{
			lock (sync)
			{
				foreach (FavNode node in inNodes)
				{
					if (!queue.Exists(x => x.target == node))
					{
						queue.Add(new CheckData(node.type == FavType.Feed ? CheckType.CheckFeed : CheckType.CheckItem, node));
					}
				}
			}
			if (!running)
			{
				RunQueue();
			}
		}

		private static async void RunQueue()
		{
			running = true;
			found = stopped = false;
			done = errors = 0;
			CancellationToken ct = Begin();
			StopTimer();
			Raise(() => { StopNews?.Invoke(); CloseNotifyWindow?.Invoke(); });
			// client_max_connection jobs run side by side.
			Task[] workers = new Task[Math.Max(1, PrefTool.client_max_connection)];
			for (int i = 0; i < workers.Length; i++)
			{
				workers[i] = Work(ct);
			}
			await Task.WhenAll(workers);
			running = false;
			Database.Edit();
			Raise(() =>
			{
				// A run after a reload with nothing due leaves the status bar to the reload's result.
				if (stopped || done > 0)
				{
					DispResult?.Invoke(stopped ? "更新チェックを中止しました" :
						string.Format("更新チェック完了：{0}件（最新 {1}件, エラー {2}件）", done, Database.RecentItemsCount, errors));
				}
				DispRecentCheckItemsCount?.Invoke(Database.RecentItemsCount);
				RefreshFolder?.Invoke();
				ClearCurrentNewsParameter?.Invoke();
				RestartNews?.Invoke();
				if (found)
				{
					OpenNotifyWindow?.Invoke();
				}
			});
			RestartTimer();
			End();
		}

		private static async Task Work(CancellationToken ct)
		{
			while (true)
			{
				CheckData job;
				lock (sync)
				{
					if (queue.Count == 0)
					{
						return;
					}
					job = queue[0];
					queue.RemoveAt(0);
				}
				Raise(() => DispMessage?.Invoke(string.Format("更新チェック中：{0}（残り {1}件）", job.target.title, queue.Count)));
				await RunJob(job, ct);
				Interlocked.Increment(ref done);
			}
		}

		/// <summary>
		/// Runs one job with the node marked busy. A check sets lastcheck unless it was stopped;
		/// an error goes to the node, and for tag and clip jobs also to the status bar.
		/// </summary>
		private static async Task RunJob(CheckData inJob, CancellationToken ct)
		{
			FavNode node = inJob.target;
			bool check = inJob.type == CheckType.CheckFeed || inJob.type == CheckType.CheckItem;
			node.Busy();
			Raise(() => DispItem?.Invoke(node));
			try
			{
				switch (inJob.type)
				{
					case CheckType.CheckFeed:
						CheckFeed(node, await Fetch(node.rss, ct));
						break;
					case CheckType.CheckItem:
						CheckItem(node, await GetText(Macros.GetStringU(node.comment, MacroKey.check, SubKey.url, node.url),
							Macros.GetEncoding(node.comment, MacroKey.check, SubKey.encode, null), ct));
						break;
					case CheckType.GetHatenaTag:
						SetHatenaTag(node, await GetText(hatena_api_url + HtmlTool.UrlEncodeHatena(node.url), Encoding.UTF8, ct));
						break;
					case CheckType.ClipText:
						SetClipText((ClipData)inJob, await GetText(node.url, null, ct));
						break;
				}
				node.Success();
			}
			catch (OperationCanceledException) when (ct.IsCancellationRequested)
			{
				node.Success();
				check = false;
			}
			catch (Exception e)
			{
				node.Error(e.Message);
				Interlocked.Increment(ref errors);
				if (!check)
				{
					Raise(() => DispError?.Invoke(node.title + "：" + e.Message));
				}
			}
			if (check)
			{
				node.lastcheck = DateTime.Now.ToString(DATE_FORMAT);
			}
			Raise(() => { DispItem?.Invoke(node); UpdateInfo?.Invoke(node); });
		}

		/// <summary>
		/// A page counts as changed when the MD5 of its text (only the %check keyword matches, if
		/// set) differs from the stored hash. The first hash after entry ("X") is only stored.
		/// </summary>
		private static void CheckItem(FavNode inNode, string inText)
		{
			Regex rex = Macros.GetRegex(inNode.comment, MacroKey.check, SubKey.keyword, null);
			if (rex != null)
			{
				StringBuilder sb = new StringBuilder();
				foreach (Match m in rex.Matches(inText))
				{
					sb.Append(m.Value);
				}
				inText = sb.ToString();
			}
			string hash = GetMD5(inText);
			lock (sync)
			{
				if (inNode.status == FavStatus.Recent)
				{
					inNode.status = FavStatus.New;
				}
				if (inNode.hash != "X" && inNode.hash != hash)
				{
					inNode.modified = DateTime.Now.ToString(DATE_FORMAT);
					inNode.status = FavStatus.Recent;
					found = true;
				}
				inNode.hash = hash;
			}
		}

		/// <summary>
		/// The %feed macro of the feed when it holds the sub key, otherwise the default one.
		/// </summary>
		private static string FeedMacro(FavNode inFeed, SubKey inSub)
		{
			return Macros.Exists(inFeed.comment, MacroKey.feed, inSub) ? inFeed.comment : Macros.MacroTemplate(MacroKey.feed, PrefTool.check_macro_feed);
		}

		/// <summary>
		/// Rebuilds the feed's articles from the fetched feed. Articles already known (same title,
		/// url and podcast, less the ignored ones) are kept with their state; new ones become
		/// Recent, or New when watch sets exist and none of them matches.
		/// </summary>
		private static void CheckFeed(FavNode inFeed, (byte[], string) inData)
		{
			FavNode parsed = ParseFeed(inData.Item1);
			IncludeSet[] includes = Macros.GetIncludeSets(FeedMacro(inFeed, SubKey.include), SubKey.include);
			IncludeSet[] excludes = Macros.GetIncludeSets(FeedMacro(inFeed, SubKey.exclude), SubKey.exclude);
			IncludeSet[] watches = Macros.GetIncludeSets(FeedMacro(inFeed, SubKey.watch), SubKey.watch);
			ReplaceSet[] replaces = Macros.GetReplaceSets(FeedMacro(inFeed, SubKey.replace));
			string[] ignores = Macros.GetStrings(FeedMacro(inFeed, SubKey.ignore), MacroKey.feed, SubKey.ignore);
			string template = Macros.GetStringU(FeedMacro(inFeed, SubKey.comment), MacroKey.feed, SubKey.comment, null);
			string now = DateTime.Now.ToString(DATE_FORMAT);
			lock (sync)
			{
				if (inFeed.title.Length == 0 || inFeed.title == Constants.UNTITLED)
				{
					inFeed.title = parsed.title;
					inFeed.Edit();
				}
				if (inFeed.url.Length == 0)
				{
					inFeed.url = parsed.url;
				}
				List<FavNode> list = new List<FavNode>();
				foreach (FavNode art in parsed.child)
				{
					foreach (ReplaceSet r in replaces)
					{
						SetElement(art, r.element, RegexTool.Replace(GetElement(art, r.element), r));
					}
					if ((includes.Length > 0 && !IsMatch(art, includes)) || IsMatch(art, excludes))
					{
						continue;
					}
					if (ignores.Contains("future") && art.modified.CompareTo(now) > 0)
					{
						art.added = art.modified = now;
					}
					string key = GetArticleKey(art, ignores);
					FavNode old = inFeed.child.Find(x => GetArticleKey(x, ignores) == key);
					if (old == null)
					{
						old = art;
						old.status = (watches.Length == 0 || IsMatch(art, watches)) ? FavStatus.Recent : FavStatus.New;
						if (template != null)
						{
							old.comment = HtmlTool.CreateHtml(template, art);
						}
						found |= old.IsRecent;
					}
					else if (old.status == FavStatus.Recent)
					{
						old.status = FavStatus.New;
					}
					if (!list.Contains(old))
					{
						list.Add(old);
					}
				}
				inFeed.Clear();
				foreach (FavNode art in list)
				{
					inFeed.AddNode(art);
				}
				Database.SetFeedStatus(inFeed);
			}
		}

		private static string GetArticleKey(FavNode inNode, string[] ignores)
		{
			return (ignores.Contains("title") ? "" : inNode.title) + "\n" + (ignores.Contains("url") ? "" : inNode.url) + "\n" + (ignores.Contains("podcast") ? "" : inNode.rss);
		}

		private static string GetElement(FavNode inNode, string inElement)
		{
			switch (inElement)
			{
				case "title": return inNode.title;
				case "url": return inNode.url;
				case "podcast": return inNode.rss;
				case "comment": return inNode.comment;
			}
			return string.Join("\n", inNode.title, inNode.url, inNode.rss, inNode.comment);
		}

		private static void SetElement(FavNode inNode, string inElement, string inText)
		{
			switch (inElement)
			{
				case "title": inNode.title = inText; break;
				case "url": inNode.url = inText; break;
				case "podcast": inNode.rss = inText; break;
				case "comment": inNode.comment = inText; break;
			}
		}

		private static bool IsMatch(FavNode inNode, IncludeSet[] inSets)
		{
			return Array.Exists(inSets, s => s.rex.IsMatch(GetElement(inNode, s.element)));
		}

		#endregion

		#region [Feed]

		/// <summary>
		/// Reads RSS 1.0, RSS 2.0 or Atom into an Unknown node holding the channel title and link,
		/// with one Item per article (enclosure in rss, dates as "yyyy/MM/dd HH:mm:ss").
		/// </summary>
		private static FavNode ParseFeed(byte[] inData)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(new MemoryStream(inData), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
			{
				doc.Load(reader);
			}
			XmlElement root = doc.DocumentElement;
			bool atom = root.LocalName == "feed";
			XmlElement channel = atom ? root : GetChild(root, "channel");
			if (channel == null)
			{
				throw new Exception("フィードではありません");
			}
			string now = DateTime.Now.ToString(DATE_FORMAT);
			FavNode feed = new FavNode(FavType.Unknown, GetText(channel, "title"));
			feed.url = atom ? GetAtomLink(channel, "alternate") : GetText(channel, "link");
			// RSS 1.0 puts its items beside the channel, not in it.
			foreach (XmlNode node in (root.LocalName == "RDF" ? root : channel).ChildNodes)
			{
				if (node.LocalName == (atom ? "entry" : "item"))
				{
					XmlElement enclosure = GetChild(node, "enclosure");
					FavNode art = new FavNode(FavType.Item, null,
						GetText(node, "title"),
						GetText(node, "description", "summary", "encoded", "content"),
						atom ? GetAtomLink(node, "alternate") : GetText(node, "link"),
						atom ? GetAtomLink(node, "enclosure") : (enclosure != null ? enclosure.GetAttribute("url") : ""));
					art.added = art.modified = ParseDate(GetText(node, "pubDate", "date", "updated", "published"), now);
					feed.AddNode(art);
				}
			}
			return feed;
		}

		private static XmlElement GetChild(XmlNode inNode, string inName)
		{
			foreach (XmlNode node in inNode.ChildNodes)
			{
				if (node.LocalName == inName && node is XmlElement)
				{
					return (XmlElement)node;
				}
			}
			return null;
		}

		/// <summary>
		/// Text of the first child found under any of the names, tried in order.
		/// </summary>
		private static string GetText(XmlNode inNode, params string[] inNames)
		{
			foreach (string name in inNames)
			{
				XmlElement e = GetChild(inNode, name);
				if (e != null)
				{
					return e.InnerText.Trim();
				}
			}
			return "";
		}

		/// <summary>
		/// An Atom link of the given rel; a link without rel counts as "alternate".
		/// </summary>
		private static string GetAtomLink(XmlNode inNode, string inRel)
		{
			foreach (XmlNode node in inNode.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				if (e != null && e.LocalName == "link" && (e.GetAttribute("rel") == inRel || (e.GetAttribute("rel") == "" && inRel == "alternate")))
				{
					return e.GetAttribute("href");
				}
			}
			return "";
		}

		/// <summary>
		/// A feed address gives that feed; a page gives the feeds its link tags announce. The
		/// list holds {name, feed url} and is empty when nothing was found.
		/// </summary>
		public static async Task<(bool, string, List<string[]>)> AsyncGetFeed(string inURL)
		{
			List<string[]> list = new List<string[]>();
			string title = "";
			CancellationToken ct = Begin();
			try
			{
				(byte[], string) data = await Fetch(inURL, ct);
				try
				{
					title = ParseFeed(data.Item1).title;
					list.Add(new string[] { title, inURL });
				}
				catch
				{
					string html = Decode(data, null);
					Match m = HtmlTool.CreateTagRegex("title").Match(html);
					title = m.Success ? HtmlTool.GetInnerText(html, m) : "";
					for (m = HtmlTool.CreateTagRegex("link").Match(html); m.Success; m = m.NextMatch())
					{
						string attr = m.Groups[2].Value;
						if (HtmlTool.GetAttribute("rel", attr).ToLower() == "alternate" && rex_feed_type.IsMatch(HtmlTool.GetAttribute("type", attr)))
						{
							list.Add(new string[] { HttpUtility.HtmlDecode(HtmlTool.GetAttribute("title", attr)), new Uri(new Uri(inURL), HttpUtility.HtmlDecode(HtmlTool.GetAttribute("href", attr))).AbsoluteUri });
						}
					}
				}
			}
			catch (Exception e)
			{
				Raise(() => DispError?.Invoke(e.Message));
			}
			finally
			{
				End();
			}
			if (list.Count == 0)
			{
				Raise(() => DispError?.Invoke("フィードが見つかりません：" + inURL));
			}
			return (list.Count > 0, title, list);
		}

		/// <summary>
		/// Reads an OPML file or address into a new folder (titled from the file), and gives back
		/// the entries in it for the check that follows.
		/// </summary>
		public static async Task<(bool, FavNode, FavNode[])> AsyncLoadOPML(string inURL)
		{
			FavNode folder = new FavNode(FavType.Folder, Constants.UNTITLED);
			List<FavNode> entries = new List<FavNode>();
			CancellationToken ct = Begin();
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(path, (await Fetch(inURL, ct)).Item1);
				FavReader.LoadOPML(path, folder);
				CollectEntries(folder, entries, false);
			}
			catch (Exception e)
			{
				folder.Error(e.Message);
			}
			finally
			{
				File.Delete(path);
				End();
			}
			if (folder.result == FavResult.Error)
			{
				Raise(() => DispError?.Invoke("OPML読み込み失敗：" + folder.error));
			}
			return (folder.result != FavResult.Error, folder, entries.ToArray());
		}

		#endregion

		#region [Links]

		/// <summary>
		/// Fills the folder with the links of the page, following those that match the trace
		/// pattern for getlink_trace more rounds. Returns false when no link was found.
		/// </summary>
		public static async Task<bool> AsyncGetLink(string inURL, FavNode inFolder)
		{
			CancellationToken ct = Begin();
			Regex keyword = RegexTool.AutoOptionRegex(PrefTool.getlink_rexP ?? "");
			Regex trace = RegexTool.AutoOptionRegex(PrefTool.getlink_rexT ?? "");
			string dir = inURL.Substring(0, inURL.LastIndexOf('/') + 1);
			HashSet<string> seen = new HashSet<string> { inURL };
			List<string> pages = new List<string> { inURL };
			try
			{
				for (int round = 0; round <= PrefTool.getlink_trace && pages.Count > 0; round++)
				{
					List<string> next = new List<string>();
					foreach (string page in pages)
					{
						string html;
						try
						{
							html = await GetText(page, null, ct);
						}
						catch (Exception e) when (!ct.IsCancellationRequested)
						{
							Raise(() => DispError?.Invoke(page + "：" + e.Message));
							continue;
						}
						for (int i = 0; i < pickups.GetLength(0); i++)
						{
							if (!PrefTool.getlink_pickup[i])
							{
								continue;
							}
							for (Match m = HtmlTool.CreateTagRegex(pickups[i, 0]).Match(html); m.Success; m = m.NextMatch())
							{
								string href = HttpUtility.HtmlDecode(HtmlTool.GetAttribute(pickups[i, 1], m.Groups[2].Value));
								Uri uri;
								// 相対アドレスのみ
								if (href.Length == 0 || (PrefTool.getlink_options[1] && rex_absolute.IsMatch(href)) || !Uri.TryCreate(new Uri(page), href, out uri))
								{
									continue;
								}
								string link = uri.AbsoluteUri;
								if (!IsURL(link) || !seen.Add(link))
								{
									continue;
								}
								if (keyword == null || keyword.IsMatch(link))
								{
									string title = (m.Groups[1].Value.ToLower() == "a") ? HtmlTool.GetInnerText(html, m) : "";
									inFolder.AddItem(title.Length > 0 ? title : link, PrefTool.getlink_options[2] ? page : "", link);
								}
								// 子リンクのみ
								if (trace != null && trace.IsMatch(link) && (!PrefTool.getlink_options[0] || link.StartsWith(dir)))
								{
									next.Add(link);
								}
							}
						}
					}
					pages = next;
				}
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				End();
			}
			if (inFolder.child.Count == 0)
			{
				Raise(() => DispError?.Invoke("リンクが見つかりません：" + inURL));
			}
			return inFolder.child.Count > 0;
		}

		#endregion

		#region [Source/Download]

		public static async Task<(bool, string)> AsyncGetSource(string inURL, Encoding inEncoding)
		{
			CancellationToken ct = Begin();
			try
			{
				return (true, await GetText(inURL, inEncoding, ct));
			}
			catch (Exception e)
			{
				return (false, e.Message);
			}
			finally
			{
				End();
			}
		}

		public static async Task<bool> AsyncDownloadBinary(string inURL, string inPath)
		{
			CancellationToken ct = Begin();
			try
			{
				Raise(() => DispMessage?.Invoke("ダウンロード中：" + inURL));
				File.WriteAllBytes(inPath, (await Fetch(inURL, ct)).Item1);
				Raise(() => DispResult?.Invoke("ダウンロード完了：" + inPath));
				return true;
			}
			catch (Exception e)
			{
				Raise(() => DispError?.Invoke("ダウンロード失敗：" + e.Message));
				return false;
			}
			finally
			{
				End();
			}
		}

		public static string GetFileName(string inURL)
		{
			Uri uri;
			return Uri.TryCreate(inURL, UriKind.Absolute, out uri) ? FileTool.ConvertSafeFileName(Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath))) : "";
		}

		/// <summary>
		/// Gets the body and the charset of the reply, trying again client_max_retry times after
		/// client_retry_delay seconds. Local files and file addresses are read from disk.
		/// </summary>
		private static async Task<(byte[], string)> Fetch(string inURL, CancellationToken ct)
		{
			Uri uri;
			if (Uri.TryCreate(inURL, UriKind.Absolute, out uri) && uri.IsFile)
			{
				return (File.ReadAllBytes(uri.LocalPath), null);
			}
			for (int retry = 0; ; retry++)
			{
				try
				{
					using (HttpResponseMessage res = await client.GetAsync(inURL, ct))
					{
						res.EnsureSuccessStatusCode();
						return (await res.Content.ReadAsByteArrayAsync(), res.Content.Headers.ContentType?.CharSet);
					}
				}
				catch (Exception) when (!ct.IsCancellationRequested && retry < PrefTool.client_max_retry)
				{
					await Task.Delay(Math.Max(0, PrefTool.client_retry_delay) * 1000, ct);
				}
			}
		}

		private static async Task<string> GetText(string inURL, Encoding inEncoding, CancellationToken ct)
		{
			return Decode(await Fetch(inURL, ct), inEncoding);
		}

		/// <summary>
		/// Decodes in the given encoding, else the charset of the reply or of the page, else the
		/// client's encoding, else UTF-8.
		/// </summary>
		private static string Decode((byte[], string) inData, Encoding inEncoding)
		{
			Encoding enc = inEncoding;
			string name = inData.Item2;
			if (enc == null && string.IsNullOrEmpty(name))
			{
				Match m = rex_charset.Match(Encoding.ASCII.GetString(inData.Item1, 0, Math.Min(inData.Item1.Length, 4096)));
				name = m.Success ? m.Groups[1].Value : null;
			}
			if (enc == null)
			{
				try
				{
					enc = Encoding.GetEncoding(name);
				}
				catch
				{
					enc = client_encoding ?? Encoding.UTF8;
				}
			}
			return enc.GetString(inData.Item1);
		}

		#endregion

		#region [Hatena/Clip]

		public static void StartGetHatenaTag(FavNode inNode)
		{
			_ = RunJob(new CheckData(CheckType.GetHatenaTag, inNode), CancellationToken.None);
		}

		public static void StartClipText(FavNode inNode)
		{
			_ = RunJob(new ClipData(inNode, Macros.GetClipSets(FeedMacro(inNode.parent, SubKey.clip)), Macros.GetReplaceSets(FeedMacro(inNode.parent, SubKey.replace))), CancellationToken.None);
		}

		/// <summary>
		/// Puts the tags of every bookmark the service holds, most used first (at most
		/// hatena_tag_max), where {$hatena} stands.
		/// </summary>
		private static void SetHatenaTag(FavNode inNode, string inJson)
		{
			Dictionary<string, int> count = new Dictionary<string, int>();
			// The service answers a bare null, which the reader refuses, for an address it holds
			// no bookmark of.
			JsonData root = (inJson.Trim() == "null") ? null : JsonMapper.ToObject(inJson);
			if (root != null && root.IsObject && root.ContainsKey("bookmarks"))
			{
				foreach (JsonData bm in root["bookmarks"])
				{
					foreach (JsonData tag in bm["tags"])
					{
						int n;
						count[(string)tag] = count.TryGetValue((string)tag, out n) ? n + 1 : 1;
					}
				}
			}
			IEnumerable<string> tags = count.OrderByDescending(p => p.Value).Select(p => Macros.Escape(p.Key));
			string text = string.Join(";", (hatena_tag_max >= 0) ? tags.Take(hatena_tag_max) : tags);
			lock (sync)
			{
				inNode.comment = Constants.CB_HATENA.Replace(inNode.comment, m => text);
				inNode.Edit();
			}
			PrefTool.ChangeTagCloud();
		}

		/// <summary>
		/// Puts what the clip sets cut out of the page, after the feed's comment replace sets,
		/// where {$clip} stands.
		/// </summary>
		private static void SetClipText(ClipData inJob, string inText)
		{
			StringBuilder sb = new StringBuilder();
			foreach (ReplaceSet r in inJob.clips)
			{
				sb.Append(RegexTool.Replace(inText, r));
			}
			string clip = sb.ToString();
			foreach (ReplaceSet r in inJob.replaces)
			{
				if (r.element == "comment")
				{
					clip = RegexTool.Replace(clip, r);
				}
			}
			if (clip.Length == 0)
			{
				throw new Exception("クリップ対象が見つかりません");
			}
			lock (sync)
			{
				inJob.target.comment = Constants.CB_CLIP.Replace(inJob.target.comment, m => clip);
				inJob.target.Edit();
			}
		}

		#endregion

		#region [Utils]

		/// <summary>
		/// A path relative to the folder of the given file.
		/// </summary>
		public static string AbsolutePath(string inPath, string inRelative)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(inPath), inRelative));
		}

		public static bool IsURL(string inText)
		{
			return rex_url.IsMatch(inText);
		}

		/// <summary>
		/// Reads RFC 822 (RSS 2.0) and W3C (RSS 1.0, Atom) dates into local "yyyy/MM/dd HH:mm:ss";
		/// anything else gives inFallback.
		/// </summary>
		public static string ParseDate(string inText, string inFallback)
		{
			string text = rex_weekday.Replace(inText, "");
			text = rex_zone.Replace(text, m => " " + zones[m.Groups[1].Value]);
			text = rex_offset.Replace(text, "$1:$2");
			DateTimeOffset dto;
			if (DateTimeOffset.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AllowWhiteSpaces | System.Globalization.DateTimeStyles.AssumeLocal, out dto))
			{
				return dto.LocalDateTime.ToString(DATE_FORMAT);
			}
			return inFallback;
		}

		public static string GetMD5(string inText)
		{
			using (MD5 md5 = MD5.Create())
			{
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(inText)).Select(b => b.ToString("x2")));
			}
		}

		#endregion
	}
}
