using System.IO;
using System.Text;
using Xunit;

namespace iCBM3.Tests
	{
	public class SlipTests
		{
		public SlipTests() { TestStart.Fresh(); }

		// A comment ends at "-->", so its contents never reach the plain text.
		[Fact]
		public void PlainTextSkipsWholeComments()
			{
			Assert.Equal("AB", HtmlTool.ConvertToPlainText("A<!-- x > y -->B", -1));
			}

		// Only the white space between two tags is dropped, not the space before text.
		[Fact]
		public void PackKeepsSpaceBeforeText()
			{
			Assert.Equal("<p><b>hello</b> world</p>", HtmlTool.PackHtmlText("<p>\r\n  <b>hello</b> world</p>"));
			}

		// The hotlist's SortBy 4 (visited) gives the legacy column 2 + 1, descending without SortAsc.
		[Fact]
		public void OperaHotlistSortsByVisited()
			{
			File.WriteAllText(PrefTool.GetUserPath("bookmarks.adr"), "Opera Hotlist version 2.0\r\n\r\n#URL\r\n\tNAME=A\r\n\tURL=http://127.0.0.1/a\r\n\r\n", Encoding.UTF8);
			File.WriteAllText(PrefTool.GetUserPath("operaprefs.ini"), "[HotListWindow]\r\nSortBy=4\r\nSortAsc=0\r\n");
			Database.Setup();
			PrefTool.Root = new FavNode();
			BookmarkFile bf = new BookmarkFile(BookmarkType.OperaB, true, false, "Opera", "bookmarks.adr", "", 0);
			PrefTool.bookmarks.Add(bf);
			Assert.Equal(0, FavReader.LoadFav(null).Result.Item3);
			Assert.Equal(-3, bf.sorter);
			}
		}
	}
