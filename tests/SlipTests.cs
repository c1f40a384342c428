using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Sgry.Azuki.WinForms;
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

		// The editor panel's find previous (Shift+F3) from the caret at the end of the text, where
		// it sits after an item is shown, finds the last match.
		[Fact]
		public void EditorFindPrevFromTheEndFindsTheWord()
			{
			AppearanceTool.Setup();
			ImageList32.Setup(DefaultsTests.LoadIconList());
			using (InfoEditorPanelClass panel = new InfoEditorPanelClass())
				{
				string err = null;
				panel.DispError += (m) => err = m;
				panel.SetAutoFocus += (b) => { };
				panel.Display(EditorInputs.Config, "ab ab");
				AzukiControl azc = (AzukiControl)TestStart.Private(panel, "azc");
				azc.Document.SetSelection(5, 5);
				((ToolStripImageCombo)TestStart.Private(panel, "SearchBox")).Text = "ab";
				panel.GetType().GetMethod("FindPrev", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, null);
				Assert.Null(err);
				azc.Document.GetSelection(out int begin, out int end);
				Assert.Equal(3, System.Math.Min(begin, end));
				}
			}

		// Ctrl+F3 clears the search highlight, also before any find has set one.
		[Fact]
		public void EditorResetFindClearsTheHighlight()
			{
			AppearanceTool.Setup();
			ImageList32.Setup(DefaultsTests.LoadIconList());
			using (InfoEditorPanelClass panel = new InfoEditorPanelClass())
				{
				panel.SetAutoFocus += (b) => { };
				panel.Display(EditorInputs.Config, "ab ab");
				AzukiControl azc = (AzukiControl)TestStart.Private(panel, "azc");
				MethodInfo reset = panel.GetType().GetMethod("ResetFind", BindingFlags.NonPublic | BindingFlags.Instance);
				reset.Invoke(panel, null);
				((ToolStripImageCombo)TestStart.Private(panel, "SearchBox")).Text = "ab";
				panel.GetType().GetMethod("Find", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { false });
				Assert.True(azc.Document.IsMarked(3, 30));
				reset.Invoke(panel, null);
				Assert.False(azc.Document.IsMarked(3, 30));
				}
			}

		// A search handed to the search bar with no method of its own, while a web engine is the
		// bar's method, searches the given keyword.
		[Fact]
		public void SearchBarWebSearchTakesTheGivenKeyword()
			{
			ImageList32.Setup(DefaultsTests.LoadIconList());
			File.Copy(PrefTool.GetDefaultPath("Menu_Search.XML"), PrefTool.GetUserPath("Menu_Search.XML"));
			using (SearchBarClass bar = new SearchBarClass())
				{
				string url = null;
				bar.DisplayBrowserPanel += (image, u) => url = u;
				bar.SetAutoFocus += (b) => { };
				bar.Setup();
				bar.MethodButton.DropDownItems.OfType<System.Windows.Forms.ToolStripMenuItem>().First(i => "Google".Equals(i.Tag)).PerformClick();
				Assert.True(bar.Search(null, "iCBM"));
				Assert.Equal("https://www.google.com/search?q=iCBM", url);
				}
			}

		// The search bar's "here" stands for the last selected folder after "where", "where hit",
		// "where flat" and "where top" alike.
		[Fact]
		public void SearchBarHereAfterWhereTopIsTheSelectedFolder()
			{
			ImageList32.Setup(DefaultsTests.LoadIconList());
			File.Copy(PrefTool.GetDefaultPath("Menu_Search.XML"), PrefTool.GetUserPath("Menu_Search.XML"));
			FavNode root = PrefTool.Root = new FavNode();
			root.AddFolder("scrap").AddFolder("FolderA").AddItem("Item Uno", "http://127.0.0.1/one.html");
			PrefTool.selected_last = FavTool.CreateFolderPath(root);
			using (SearchBarClass bar = new SearchBarClass())
				{
				string err = null;
				FavNode found = null;
				bar.DispError += (m) => err = m;
				SearchTool.DispError += (m) => err = m;
				bar.SelectTree += (n, hot) => found = n;
				bar.CurrentItems += () => null;
				bar.SetAutoFocus += (b) => { };
				bar.Setup();
				bar.Keyword.Text = "Uno where top here";
				bar.GetType().GetMethod("Search", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null).Invoke(bar, new object[] { false });
				Assert.True(found != null, err);
				Assert.Equal(new[] { "Item Uno" }, found.child.Select(n => n.title));
				}
			}

		// 履歴 > 最近訪問した項目 lists an item visited a moment ago.
		[Fact]
		public void RecentVisitsListTodaysVisit()
			{
			FavNode root = PrefTool.Root = new FavNode();
			FavNode item = root.AddFolder("scrap").AddItem("Item Uno", "http://127.0.0.1/one.html");
			item.visited = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			string err = null;
			SearchTool.DispError += (m) => err = m;
			FavNode found = SearchTool.Start(new SearchParameter(CommandType.RecentVisitItems));
			Assert.True(found != null, err);
			Assert.Equal(new[] { "Item Uno" }, found.child.Select(n => n.title));
			}
		}
	}
