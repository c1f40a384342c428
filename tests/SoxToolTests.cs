/*
 * Drives SoxTool against a local HttpListener that serves page bodies from a dictionary. The tests
 * cover keyword page checks, the three feed formats, feed filtering, check cycles, stopping a
 * check, feed and link extraction, downloads, and Hatena tag and clip filling. The constructor
 * finds a free loopback port, starts the listener and a background serving thread, then sets
 * PrefTool values before calling Constants, Database and SoxTool setup. Tests store bodies with
 * Page and start work with Check or an async SoxTool call, then poll with WaitFor because checks
 * finish on other threads. Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace iCBM3.Tests
{
	// SoxTool, Database and PrefTool are static, so these tests run one at a time.
	[Collection("SoxTool")]
	public class SoxToolTests : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Bodies keyed by request path. Both the test thread and the request handlers use this
		/// dictionary, so every access holds its lock.
		/// </summary>
		readonly Dictionary<string, string> pages = new Dictionary<string, string>();
		readonly string host;
		/// <summary>
		/// Parent folder for the nodes each test adds. xUnit creates a new instance for every test,
		/// so each test gets its own root.
		/// </summary>
		readonly FavNode root = new FavNode(FavType.Folder, "root");

		public SoxToolTests()
		{
			// Port 0 lets the OS choose a free port. The TcpListener is stopped again so that
			// HttpListener can take that port.
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			host = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)tcp.LocalEndpoint).Port);
			tcp.Stop();
			listener.Prefixes.Add(host);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			PrefTool.regex_timeout = 5;
			PrefTool.client_timeout = 10;
			PrefTool.check_auto_cycle = 24;
			PrefTool.path_file_errlog = Path.GetTempFileName();
			PrefTool.defines_dic = new Dictionary<string, string>();
			// The Hatena API URL points at this listener's /entry/jsonlite/ path. hatena_tag_max =
			// 2 keeps two tags, so the tag test expects b;a.
			PrefTool.SetDefinesDictionary("hatena_api_url = " + host + "entry/jsonlite/?url=\nhatena_tag_max = 2");
			FavTool.UpdateMainTitle += n => { };
			FavTool.UpdateBoxTitle += n => { };
			FileTool.DispError += m => { };
			Constants.Setup();
			Database.Setup();
			SoxTool.Setup(null);
		}

		public void Dispose()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				// GetContext throws once the listener is closed, and returning then ends the
				// thread.
				try { c = listener.GetContext(); } catch { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					string path = c.Request.Url.AbsolutePath, body;
					// The three-second delay keeps a check of /slow running long enough for
					// StopEndsARunningCheck to stop it.
					if (path == "/slow") Thread.Sleep(3000);
					lock (pages) pages.TryGetValue(path, out body);
					// An unknown path gets a 404 with an empty body, which makes AsyncGetSource
					// report failure.
					if (body == null) c.Response.StatusCode = 404;
					byte[] data = Encoding.UTF8.GetBytes(body ?? "");
					c.Response.ContentType = "text/html; charset=utf-8";
					// Write errors, such as after the client has gone away, are swallowed so the
					// worker does not throw.
					try { c.Response.OutputStream.Write(data, 0, data.Length); c.Response.Close(); } catch { }
				});
			}
		}

		void Page(string path, string body)
		{
			lock (pages) pages[path] = body;
		}

		static void WaitFor(Func<bool> done)
		{
			// Polls at most 200 times 50 ms, about 10 s, and then returns without failing. The
			// assertions that follow report any timeout.
			for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
		}

		void Check(params FavNode[] nodes)
		{
			SoxTool.StartCheck(nodes);
			WaitFor(() => !SoxTool.IsBusy);
		}

		[Fact]
		public void PageIsRecentOnlyWhenItsKeywordPartChanges()
		{
			Page("/p", "<p>head 1</p><b>price 100</b>");
			FavNode page = root.AddItem("p", "%check[keyword=<b>.*?</b>]", host + "p");
			Check(page);
			// The first check stores a hash and a check time but does not mark the page Recent.
			Assert.NotEqual(FavStatus.Recent, page.status);
			Assert.NotEqual("X", page.hash);
			Assert.NotEqual("-", page.lastcheck);

			// A change inside the <b> keyword part makes the page Recent.
			Page("/p", "<p>head 1</p><b>price 120</b>");
			Check(page);
			Assert.Equal(FavStatus.Recent, page.status);
			Assert.NotEqual("-", page.modified);

			// A change only outside the keyword part leaves the page New.
			Page("/p", "<p>head 2</p><b>price 120</b>");
			Check(page);
			Assert.Equal(FavStatus.New, page.status);
		}

		[Fact]
		public void FeedsOfEachFormatGiveArticles()
		{
			Page("/rss2", "<rss version=\"2.0\"><channel><title>R</title><item><title>A1</title><link>http://x/a1</link><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate><enclosure url=\"http://x/a1.mp3\"/></item></channel></rss>");
			Page("/rss1", "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns=\"http://purl.org/rss/1.0/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><channel><title>R</title></channel><item><title>B1</title><link>http://y/b1</link><dc:date>2003-06-10T13:00:00+09:00</dc:date></item></rdf:RDF>");
			Page("/atom", "<feed xmlns=\"http://www.w3.org/2005/Atom\"><title>A</title><entry><title>C1</title><link href=\"http://z/c1\"/><updated>2003-06-10T04:00:00Z</updated></entry></feed>");
			// All three feeds date their article 04:00 UTC on 10 June 2003, since 13:00+09:00 is
			// the same instant. The expected value is that time in local form.
			string date = new DateTime(2003, 6, 10, 4, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
			FavNode[] feeds = { root.AddFeed("f2", "", host + "rss2"), root.AddFeed("f1", "", host + "rss1"), root.AddFeed("fa", "", host + "atom") };
			Check(root);
			foreach (FavNode feed in feeds)
			{
				Assert.Single(feed.child);
				Assert.StartsWith("http://", feed.child[0].url);
				Assert.Equal(date, feed.child[0].modified);
				Assert.Equal(FavStatus.Recent, feed.child[0].status);
				Assert.Equal(FavStatus.Recent, feed.status);
			}
			Assert.Equal(new[] { "A1", "B1", "C1" }, Array.ConvertAll(feeds, f => f.child[0].title));
			// Only the RSS 2.0 article has an enclosure.
			Assert.True(feeds[0].child[0].IsPodcast);
		}

		[Fact]
		public void FeedMacroFiltersAndKeepsKnownArticles()
		{
			string item = "<item><title>{0}</title><link>http://x/{0}</link></item>";
			Page("/f", "<rss><channel><title>R</title>" + string.Format(item, "old") + "</channel></rss>");
			FavNode feed = root.AddFeed("f", "%feed[exclude=title/skip;watch=title/hot]", "", host + "f");
			Check(feed);
			Page("/f", "<rss><channel><title>R</title>" + string.Format(item, "hot") + string.Format(item, "skip") + string.Format(item, "plain") + string.Format(item, "old") + "</channel></rss>");
			Check(feed);
			// The excluded "skip" is dropped and the known "old" article is kept. Only the watched
			// "hot" becomes Recent, while "plain" is New even though it is new.
			Assert.Equal(new[] { "hot", "plain", "old" }, feed.child.ConvertAll(a => a.title));
			Assert.Equal(new[] { FavStatus.Recent, FavStatus.New, FavStatus.New }, feed.child.ConvertAll(a => a.status).ToArray());
		}

		[Fact]
		public void NextCheckFollowsTheCycle()
		{
			Page("/s", "s");
			FavNode page = root.AddItem("s", "%check[]%cycle[2h]", host + "s");
			DateTime next = DateTime.MinValue;
			Assert.Equal(NCT_STATUS.NEXT, SoxTool.GetNextCheckTime(page, ref next));
			Check(page);
			// After a check the next time is the cycle, about 2 hours from now.
			Assert.Equal(NCT_STATUS.OTHER, SoxTool.GetNextCheckTime(page, ref next));
			Assert.InRange(next, DateTime.Now.AddMinutes(119), DateTime.Now.AddMinutes(121));
			// A negative cycle leaves the next time undefined.
			page.comment = "%check[]%cycle[-2h]";
			Assert.Equal(NCT_STATUS.UNDEFINED, SoxTool.GetNextCheckTime(page, ref next));
		}

		[Fact]
		public void StopEndsARunningCheck()
		{
			Page("/slow", "x");
			FavNode page = root.AddItem("slow", "%check[]", host + "slow");
			SoxTool.StartCheck(new[] { page });
			Assert.True(SoxTool.IsBusy);
			SoxTool.Stop();
			WaitFor(() => !SoxTool.IsBusy);
			Assert.False(SoxTool.IsBusy);
			// The check is stopped during the slow request, so the page's check time stays "-".
			Assert.Equal("-", page.lastcheck);
		}

		[Fact]
		public async Task DroppedPageGivesItsFeedAndLinks()
		{
			Page("/home/index.html", "<title>Home</title><link rel=\"alternate\" type=\"application/rss+xml\" title=\"News\" href=\"rss.xml\"><a href=\"a.html\">A</a><a href=\"http://other/b\">B</a>");
			var feed = await SoxTool.AsyncGetFeed(host + "home/index.html");
			Assert.True(feed.Item1);
			Assert.Equal("Home", feed.Item2);
			// The relative href rss.xml resolves against the page's folder home/.
			Assert.Equal(new[] { "News", host + "home/rss.xml" }, feed.Item3[0]);

			PrefTool.getlink_pickup = new[] { true, false, false, false, false };
			PrefTool.getlink_options = new[] { false, true, false };
			FavNode folder = new FavNode(FavType.Folder, root, "[抽出] Home");
			Assert.True(await SoxTool.AsyncGetLink(host + "home/index.html", folder));
			Assert.Equal(host + "home/a.html", Assert.Single(folder.child).url);
		}

		[Fact]
		public async Task SourceAndPodcastDownload()
		{
			Page("/src", "<html>src</html>");
			Assert.Equal((true, "<html>src</html>"), await SoxTool.AsyncGetSource(host + "src", null));
			Assert.False((await SoxTool.AsyncGetSource(host + "missing", null)).Item1);
			string path = Path.GetTempFileName();
			Assert.True(await SoxTool.AsyncDownloadBinary(host + "src", path));
			Assert.Equal("<html>src</html>", File.ReadAllText(path));
		}

		[Fact]
		public void HatenaTagsAndClipTextReachTheComment()
		{
			Page("/entry/jsonlite/", "{\"bookmarks\":[{\"tags\":[\"a\",\"b\"]},{\"tags\":[\"b\",\"c\"]}]}");
			Page("/art", "<div><p>clipped text</p></div>");
			FavNode feed = root.AddFeed("f", @"%feed[clip=<p>(.*?)<\/p>]", "", host + "f");
			// The article's comment holds two placeholders, and its clip pattern comes from the
			// parent feed's %feed macro. Each Start call is awaited until its placeholder is gone.
			FavNode art = feed.AddItem("art", "{$clip}\r\n%tags[{$hatena}]", host + "art");
			SoxTool.StartGetHatenaTag(art);
			WaitFor(() => !art.comment.Contains("{$hatena}"));
			SoxTool.StartClipText(art);
			WaitFor(() => !art.comment.Contains("{$clip}"));
			Assert.Equal("clipped text\r\n%tags[b;a]", art.comment);
		}
	}
}
