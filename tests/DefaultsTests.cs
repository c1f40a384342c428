/*
 * Checks what TestStart.Fresh builds from the shipped defaults: scrap and trash files, export
 * templates, saved settings and appearance, the default menus and MainWindow's icon resources.
 * Each test starts from Fresh, except the resource check, which reads only MainWindow's resources.
 * LoadIconList is also used by other test classes to feed ImageList32.Setup.
 */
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
		/// <summary>
		/// Loads MainWindow's IconList image stream from its resources into a new ImageList, so the
		/// tests need no MainWindow.
		/// </summary>
		internal static ImageList LoadIconList()
			{
			ImageList list = new ImageList();
			list.ImageStream = (ImageListStreamer)new ComponentResourceManager(typeof(MainWindow)).GetObject("IconList.ImageStream");
			return list;
			}

		[Fact]
		public void StartsFromDefaultsAndReadsSavedSettingsBack()
			{
			TestStart.Fresh();
			Assert.NotNull(PrefTool.Scrap);
			Assert.NotNull(PrefTool.Trash);
			Assert.True(File.Exists(PrefTool.GetUserPath("scrap.OPML")));
			Assert.True(File.Exists(PrefTool.GetUserPath("trash.OPML")));
			// Each browser key must have an export template file at its defined path.
			foreach (string key in new string[] { "chrome", "edge", "brave", "opera25", "vivaldi", "sleipnir3", "firefox_json" })
				Assert.True(File.Exists(PrefTool.GetDefinedPath("export_template_" + key)), key);
			// The value is cleared after saving, so 321 can only come back from the saved
			// iCBM3.XML.
			PrefTool.search_width = 321;
			PrefTool.Save();
			PrefTool.search_width = 0;
			Assert.True(TestStart.LoadPref(PrefTool.GetUserPath("iCBM3.XML")));
			Assert.Equal(321, PrefTool.search_width);
			}

		[Fact]
		public void AppearanceIsWrittenForTheUserAndReadBack()
			{
			TestStart.Fresh();
			AppearanceTool.Setup();
			Assert.Equal("Azuki_XML", AppearanceTool.source_editor_set.type);
			Assert.Contains(AppearanceTool.info_editor_sets, s => s.type == "Azuki_XML");
			// Setup runs again after the save, and it must give back this layout value.
			AppearanceTool.toolbar_btns_layout = "設定";
			AppearanceTool.Save(PrefTool.GetUserPath("Appearance.XML"));
			AppearanceTool.Setup();
			Assert.Equal("設定", AppearanceTool.toolbar_btns_layout);
			}

		[Fact]
		public void MainWindowResourcesHoldOneImagePerIconType()
			{
			// The list needs one image for each IconType value, for example five values need five
			// images.
			Assert.Equal(Enum.GetValues(typeof(IconType)).Length, LoadIconList().Images.Count);
			Assert.NotNull(new ComponentResourceManager(typeof(MainWindow)).GetObject("$this.Icon"));
			}

		[Fact]
		public void DefaultMenusNameKnownCommandsAndSearchEngines()
			{
			TestStart.Fresh();
			ImageList32.Setup(LoadIconList());
			EventHandler handler = (sender, e) => { };
			foreach (string name in new string[] { "Menu_FolderTree.XML", "Menu_ItemList.XML", "Menu_TagCloud.XML", "Menu_Search.XML" })
				{
				File.Copy(PrefTool.GetDefaultPath(name), PrefTool.GetUserPath(name));
				// MenuTool.Load drops an unknown command without a word.
				XmlDocument doc = new XmlDocument();
				doc.Load(PrefTool.GetUserPath(name));
				// Each menuItem with a command attribute must name a CommandType member, and the
				// message names both the file and the command.
				foreach (XmlElement e in doc.SelectNodes("//menuItem[@command]"))
					Assert.True(Enum.IsDefined(typeof(CommandType), e.GetAttribute("command")), name + ": " + e.GetAttribute("command"));
				ContextMenuStrip menu = new ContextMenuStrip();
				MenuTool.Load(name, menu, handler);
				Assert.NotEmpty(menu.Items);
				}
			// A new engine list keeps the count to the engines from Menu_Search.XML alone.
			SearchTool.engines = new List<SearchEngine>();
			MenuTool.Load("Menu_Search.XML", new ToolStripMenuItem().DropDownItems, handler, SearchTool.engines);
			Assert.True(SearchTool.engines.Count >= 2);
			Assert.All(SearchTool.engines, e => Assert.Contains("%s", e.url));
			}

		// The preferences' defines -> PrefTool.SetDefinesDictionary: a key with no value takes
		// nothing from the next line, a key set twice keeps its last value instead of ending the
		// start, and a key that is not set gives no path.
		[Fact]
		public void DefinesAreReadLineByLine()
			{
			TestStart.Fresh();
			PrefTool.SetDefinesDictionary("empty =\nname = one\nname = two");
			Assert.Equal("", PrefTool.GetDefinedString("empty"));
			Assert.Equal("two", PrefTool.GetDefinedString("name"));
			Assert.Equal("", PrefTool.GetDefinedPath("missing"));
			}
		}
	}
