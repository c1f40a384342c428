/*
 * Tests text converter parameters, status changes and news scrolling, each starting from the
 * default settings that the constructor reloads into a fresh user folder. Run follows a converter
 * window's run: one Prepare, then one Convert per node. A count begun in Prepare therefore carries
 * across the nodes of one run and starts over in the next run.
 */
using System.Collections.Generic;
using iCBM3;
using Xunit;

namespace iCBM3.Tests
{
	public class ParameterTests
	{
		public ParameterTests()
		{
			TestStart.Fresh();
		}

		// TextConverterWindow.Convert: Prepare once per run, then Convert for each checked node.
		private static List<string> Run(TextConverterParameter par, params FavNode[] nodes)
		{
			var results = new List<string>();
			// Convert is only called after Prepare has succeeded.
			Assert.True(par.Prepare());
			foreach (FavNode node in nodes) { results.Add(par.Convert(node)); }
			return results;
		}

		[Fact]
		public void ConvertFillsPlaceholdersAndCountsFromPrepare()
		{
			var a = new FavNode(FavType.Item, "Alpha", "c", "http://a.test/") { added = "2024/05/06 07:08:09" };
			var b = new FavNode(FavType.Item, "Beta", "c", "http://b.test/");
			// [num:09] starts the count at 09, so Alpha gets 09 and Beta 10, and Beta's missing
			// creation date shows as "-". The second Run prepares again, so Beta alone gets 09.
			var par = new TextConverterParameter("n", false, 1, "[num:09] [タイトル] [url] [作成日時]", "", "", "");
			Assert.Equal(new[] { "09 Alpha http://a.test/ 2024/05/06 07:08:09", "10 Beta http://b.test/ -" }, Run(par, a, b));
			Assert.Equal("09 Beta http://b.test/ -", Run(par, b)[0]);
		}

		[Fact]
		public void ConvertBindsOutputFieldThenReplacesThenFormats()
		{
			var node = new FavNode(FavType.Item, "t", "c", "http://www.example.test/path?q=1");
			var par = new TextConverterParameter("host", true, 2, "ignored", @"^https?://([^/]+)/.*$", "@c [$1] ", "t(1,3)");
			Assert.Equal("www", Run(par, node)[0]);
		}

		[Fact]
		public void PrepareRejectsBadSearchOrFunction()
		{
			// An unbalanced "(" search pattern and an unknown function zz each make Prepare return
			// false.
			Assert.False(new TextConverterParameter("x", true, 0, "", "(", "", "").Prepare());
			Assert.False(new TextConverterParameter("x", true, 0, "", "", "", "zz").Prepare());
		}

		[Fact]
		public void SetStatusReadAndUnreadShowInIsUnread()
		{
			Database.Setup();
			// No-op handlers give both events a subscriber before SetStatus runs.
			Database.DispRecentCheckItemsCount += n => { };
			Database.EnableAll += () => { };
			var node = new FavNode(FavType.Item, "t", "c", "http://a.test/") { Entry = true, status = FavStatus.New };
			Database.SetStatus(node, FavStatus.Read);
			Assert.False(node.IsUnread);
			Database.SetStatus(node, FavStatus.Unread);
			Assert.True(node.IsUnread);
		}

		[Fact]
		public void NewsScrollsInFromPaddingAndEndsAtEdge()
		{
			PrefTool.news_disp_speed = 2;
			// With three full-width spaces of padding and a speed of 2, two Scroll calls bring the
			// text to its edge, and only the call made at the edge returns true.
			var par = new NewsParameter(new FavNode(FavType.Item, "News"), 0, 3);
			Assert.Equal("　　　News", par.NewsText);
			Assert.False(par.Scroll());
			Assert.False(par.IsScrollEdge);
			Assert.False(par.Scroll());
			Assert.Equal("News", par.NewsText);
			Assert.True(par.IsScrollEdge);
			Assert.True(par.Scroll());
		}
	}
}
