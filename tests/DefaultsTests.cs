using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace iCBM3.Tests
	{
	// The start from the shipped default files: settings, appearance, menus and MainWindow's resources.
	public class DefaultsTests
		{
		// Under the test host Application.StartupPath is the runner's folder, not the build output,
		// so PrefTool.Setup would not find default/ and parts/ there. Its folders are pointed at the
		// copies beside this assembly instead, with the lists Setup makes, for a fresh user folder.
		internal static void StartFresh()
			{
			Constants.Setup();
			string root = Path.GetDirectoryName(new Uri(typeof(PrefTool).Assembly.CodeBase).LocalPath);
			PrefTool.path_dir_user = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "icbm3-defaults-" + Guid.NewGuid().ToString("N"))).FullName;
			PrefTool.path_file_errlog = PrefTool.GetUserPath("ErrorLog.txt");
			SetFolder("path_file_pref", PrefTool.GetUserPath("iCBM3.XML"));
			SetFolder("path_dir_default", Path.Combine(root, "default"));
			SetFolder("path_dir_image", Path.Combine(root, "parts", "images"));
			SetFolder("path_dir_jsons", Path.Combine(root, "parts", "jsons"));
			PrefTool.bookmarks = new List<BookmarkFile>();
			PrefTool.browsers = new List<BrowserFile>();
			PrefTool.launch_formats = new List<CopyParameter>();
			PrefTool.copy_parameters = new List<CopyParameter>();
			PrefTool.editor_search_texts = new List<string>();
			PrefTool.search_parameters = new List<SearchParameter>();
			PrefTool.single_converters = new List<TextConverterParameter>();
			PrefTool.batch_converters = new List<CopyParameter>();
			PrefTool.defines_dic = new Dictionary<string, string>();
			PrefTool.config_replace = "";
			}

		static void SetFolder(string name, string path)
			{
			typeof(PrefTool).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, path);
			}

		// PrefTool's own settings loader, as Setup calls it.
		internal static bool LoadPref(string path)
			{
			MethodInfo load = typeof(PrefTool).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(string), typeof(string), typeof(bool) }, null);
			return (bool)load.Invoke(null, new object[] { path, "", true });
			}

		internal static ImageList LoadIconList()
			{
			ImageList list = new ImageList();
			list.ImageStream = (ImageListStreamer)new ComponentResourceManager(typeof(MainWindow)).GetObject("IconList.ImageStream");
			return list;
			}

		[Fact]
		public void StartsFromDefaultsAndReadsSavedSettingsBack()
			{
			StartFresh();
			Assert.True(LoadPref(PrefTool.GetDefaultPath("default_iCBM3.XML")));
			Assert.NotNull(PrefTool.Scrap);
			Assert.NotNull(PrefTool.Trash);
			Assert.True(File.Exists(PrefTool.GetUserPath("scrap.OPML")));
			Assert.True(File.Exists(PrefTool.GetUserPath("trash.OPML")));
			foreach (string key in new string[] { "chrome", "edge", "brave", "opera25", "vivaldi", "sleipnir3", "firefox_json" })
				Assert.True(File.Exists(PrefTool.GetDefinedPath("export_template_" + key)), key);
			PrefTool.search_width = 321;
			PrefTool.Save();
			PrefTool.search_width = 0;
			Assert.True(LoadPref(PrefTool.GetUserPath("iCBM3.XML")));
			Assert.Equal(321, PrefTool.search_width);
			}

		[Fact]
		public void AppearanceIsWrittenForTheUserAndReadBack()
			{
			StartFresh();
			AppearanceTool.Setup();
			Assert.Equal("Azuki_XML", AppearanceTool.source_editor_set.type);
			Assert.Contains(AppearanceTool.info_editor_sets, s => s.type == "Azuki_XML");
			AppearanceTool.toolbar_btns_layout = "設定";
			AppearanceTool.Save(PrefTool.GetUserPath("Appearance.XML"));
			AppearanceTool.Setup();
			Assert.Equal("設定", AppearanceTool.toolbar_btns_layout);
			}

		[Fact]
		public void MainWindowResourcesHoldOneImagePerIconType()
			{
			Assert.Equal(Enum.GetValues(typeof(IconType)).Length, LoadIconList().Images.Count);
			Assert.NotNull(new ComponentResourceManager(typeof(MainWindow)).GetObject("$this.Icon"));
			}

		[Fact]
		public void DefaultMenusNameKnownCommandsAndSearchEngines()
			{
			StartFresh();
			Assert.True(LoadPref(PrefTool.GetDefaultPath("default_iCBM3.XML")));
			ImageList32.Setup(LoadIconList());
			EventHandler handler = (sender, e) => { };
			foreach (string name in new string[] { "Menu_FolderTree.XML", "Menu_ItemList.XML", "Menu_TagCloud.XML", "Menu_Search.XML" })
				{
				File.Copy(PrefTool.GetDefaultPath(name), PrefTool.GetUserPath(name));
				// MenuTool.Load drops an unknown command without a word.
				XmlDocument doc = new XmlDocument();
				doc.Load(PrefTool.GetUserPath(name));
				foreach (XmlElement e in doc.SelectNodes("//menuItem[@command]"))
					Assert.True(Enum.IsDefined(typeof(CommandType), e.GetAttribute("command")), name + ": " + e.GetAttribute("command"));
				ContextMenuStrip menu = new ContextMenuStrip();
				MenuTool.Load(name, menu, handler);
				Assert.NotEmpty(menu.Items);
				}
			SearchTool.engines = new List<SearchEngine>();
			MenuTool.Load("Menu_Search.XML", new ToolStripMenuItem().DropDownItems, handler, SearchTool.engines);
			Assert.True(SearchTool.engines.Count >= 2);
			Assert.All(SearchTool.engines, e => Assert.Contains("%s", e.url));
			}
		}
	}
