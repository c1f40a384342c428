using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace iCBM3.Tests
	{
	// Bookmark export read back, and a browser kept for the launcher.
	[Collection("SoxTool")]
	public class BookmarkExchangeTests
		{
		// A Chrome file exported from the shipped template is read back by FavReader, whose reader
		// needs date_added on every folder, the roots included.
		[Fact]
		public void ChromeExportFromTheTemplateReadsBack()
			{
			TestStart.Fresh();
			PrefTool.Root = new FavNode();
			string path = PrefTool.GetUserPath("Bookmarks");
			Assert.False(FavWriter.SaveChrome(path, new FavNode(FavType.Folder, "export"), false));
			BookmarkFile bf = new BookmarkFile(BookmarkType.Chrome, true, false, "chrome", path, "", -1);
			bf.Reload = true;
			PrefTool.bookmarks.Add(bf);
			var result = FavReader.LoadFav(null).Result;
			Assert.Equal(0, result.Item3);
			Assert.Equal(2, bf.node.child.Count);
			// With no template defined the export fails and writes nothing.
			PrefTool.defines_dic.Remove("export_template_chrome");
			FavWriter.Setup();
			FavWriter.StartStoreError();
			Assert.True(FavWriter.SaveChrome(path + "2", new FavNode(FavType.Folder, "export"), false));
			FavWriter.EndStoreError(false);
			Assert.False(File.Exists(path + "2"));
			}

		// An Internet Explorer export to a folder that cannot be made ends with the error shown in
		// the export window.
		[Fact]
		public void ExportToAFolderThatCannotBeMadeShowsTheError()
			{
			TestStart.Fresh();
			AppearanceTool.Setup();
			ImageList32.Setup(DefaultsTests.LoadIconList());
			FavWriter.Setup();
			PrefTool.Root = new FavNode();
			FavNode folder = PrefTool.Root.AddFolder("export");
			string file = Path.Combine(TestStart.TempDir(), "file");
			File.WriteAllText(file, "");
			using (ExportWindow window = new ExportWindow(new FavNode[] { folder }))
				{
				// The first format is Internet Explorer.
				window.nc5.SelectedIndex = 0;
				((System.Windows.Forms.TextBox)TestStart.Private(window, "ed")).Text = Path.Combine(file, "Favorites");
				typeof(ExportWindow).GetMethod("OnGoButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { TestStart.Private(window, "btn1"), System.EventArgs.Empty });
				Assert.Equal("例外エラー発生（詳細はエラーログを参照）", ((System.Windows.Forms.Label)TestStart.Private(window, "l6")).Text);
				}
			}

		// Opera 25 and Sleipnir 3 files exported from the shipped templates are read back with the
		// exported folder, its item and its sub-folder.
		[Fact]
		public void Opera25AndSleipnir3ExportsFromTheTemplatesReadBack()
			{
			TestStart.Fresh();
			FavReader.Setup();
			FavWriter.SetFlag(true, false, false, 0, 0, 0);
			foreach (BookmarkType type in new BookmarkType[] { BookmarkType.Opera25B, BookmarkType.Sleipnir3 })
				{
				FavNode folder = new FavNode(FavType.Folder, "export");
				folder.AddNode(new FavNode(FavType.Item, "A", "", "http://a.test/"));
				folder.AddFolder("sub");
				string path = PrefTool.GetUserPath(type + ".json");
				Assert.False(type == BookmarkType.Opera25B ? FavWriter.SaveOpera25(path, new FavNode[] { folder }) : FavWriter.SaveSleipnir3(path, new FavNode[] { folder }));
				BookmarkFile bf = new BookmarkFile(type, true, false, type.ToString(), path, "", -1);
				bf.Reload = true;
				PrefTool.bookmarks.Add(bf);
				Assert.Equal(0, FavReader.LoadFav(null).Result.Item3);
				FavNode back = bf.node.child.SelectMany(n => n.child.Prepend(n)).Single(n => n.title == "export");
				Assert.Equal(new string[] { "A", "sub" }, back.child.Select(n => n.title));
				Assert.Equal("http://a.test/", back.child[0].url);
				Assert.True(back.child[1].IsFolder);
				}
			}

		// A browser registered with an ordinary path is kept, and the launcher can find it, where
		// the system has no Favorites folder (Mono gives an empty name).
		[Fact]
		public void BrowserIsKeptWhereTheSystemHasNoFavoritesFolder()
			{
			string dir = TestStart.TempDir();
			typeof(PrefTool).GetField("path_dir_script", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dir);
			PrefTool.path_sys_favorites = "";
			PrefTool.path_sys_localdata = PrefTool.path_sys_appdata = Path.Combine(dir, "data");
			PrefTool.path_sys_program = PrefTool.path_sys_program64 = Path.Combine(dir, "Program Files");
			string exe = Path.Combine(TestStart.TempDir(), "browser");
			File.WriteAllText(exe, "");
			BrowserFile browser = new BrowserFile(BrowserType.Unknown, true, "browser", exe, "");
			Assert.Equal(exe, browser.FullPath);
			Assert.True(browser.Active);
			}

		// A Firefox HTML file as Firefox and the program's own export write it: a folder's
		// description on the DD line after its H3 line (also as the file's first entry), a
		// folder line with no attributes, and a title whose entities decode once.
		[Fact]
		public void FirefoxHtmlFolderDescriptionsAndTitlesReadIntoTheirFolders()
			{
			TestStart.Fresh();
			FavReader.Setup();
			string path = PrefTool.GetUserPath("bookmarks.html");
			File.WriteAllText(path, "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n<DL><p>\n"
				+ "    <DT><H3 ADD_DATE=\"1\">First</H3>\n    <DD>first note\n    <DL><p>\n"
				+ "        <DT><A HREF=\"http://a/\">A</A>\n"
				+ "        <DT><H3>NoAttr</H3>\n        <DD>second note\n        <DL><p>\n"
				+ "            <DT><A HREF=\"http://b/\">B &amp;lt;b&amp;gt;</A>\n        </DL><p>\n    </DL><p>\n</DL><p>\n");
			BookmarkFile bf = new BookmarkFile(BookmarkType.Firefox_Html, true, false, "firefox", path, "", -1);
			bf.Reload = true;
			PrefTool.bookmarks.Add(bf);
			var result = FavReader.LoadFav(null).Result;
			Assert.Equal(0, result.Item3);
			FavNode first = bf.node.child[0], a = first.child[0], noAttr = first.child[1];
			Assert.Equal("first note", first.comment);
			Assert.Equal("", a.comment);
			Assert.Equal("NoAttr", noAttr.title);
			Assert.Equal("second note", noAttr.comment);
			Assert.Equal("B &lt;b&gt;", noAttr.child[0].title);
			}
		}
	}
