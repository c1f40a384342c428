using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Sgry.Azuki;
using Sgry.Azuki.WinForms;
using Xunit;

namespace iCBM3.Tests
{
	// Faults that using the main window brought up: bookmark search, preferences, editor sets,
	// context menu keys.
	public class WindowJobTests
	{
		// MainWindow: SearchBar.Search -> SearchTool.Start. A search with no where clause takes
		// in items in folders under the bookmark files, not only the bookmark files themselves.
		[Fact]
		public void BookmarkSearchWithoutWhereFindsNestedItems()
		{
			TestStart.Fresh();
			FavNode root = PrefTool.Root = new FavNode();
			FavNode folder = root.AddFolder("scrap").AddFolder("FolderA");
			folder.AddItem("Item Uno", "http://127.0.0.1/one.html");
			folder.AddItem("Item Dos", "http://127.0.0.1/two.html");
			string err = null;
			SearchTool.DispError += (m) => err = m;
			FavNode found = SearchTool.Start(new SearchParameter(CommandType.SearchBookmark, "Uno"));
			Assert.True(found != null, err);
			Assert.Equal(new[] { "Item Uno" }, found.child.Select(n => n.title));
		}

		// MainWindow: Option -> OpenPrefWindow -> new PrefWindow(), which puts the settings into
		// its controls; the shipped settings have to fit them.
		[Fact]
		public void PreferencesWindowOpensOnTheDefaultSettings()
		{
			TestStart.Fresh();
			AppearanceTool.Setup();
			ImageList32.Setup(DefaultsTests.LoadIconList());
			using (PrefWindow win = new PrefWindow())
				Assert.Equal(DialogResult.None, win.DialogResult);
		}

		// The editor panel's set menu -> SetNowEditorSet -> AzukiTool.Setup: the shipped XML set
		// gives its character classes colours of their own.
		[Fact]
		public void DefaultXmlEditorSetColoursElementNames()
		{
			TestStart.Fresh();
			AppearanceTool.Setup();
			EditorSet xml = AppearanceTool.info_editor_sets.Find(s => s.type == "Azuki_XML");
			AzukiControl azc = new AzukiControl();
			AzukiTool.Setup(azc, xml);
			azc.ColorScheme.GetColor(CharClass.ElementName, out Color fore, out Color back);
			Assert.False(fore.IsEmpty);
			Assert.NotEqual(xml.fg_text.ToArgb(), fore.ToArgb());
		}

		// A drag of list or tree nodes holding a bookmark node is cancelled, also after a node that
		// cannot move.
		[Fact]
		public void DragHoldingABookmarkNodeIsCancelled()
		{
			using (ItemListClass list = new ItemListClass())
			{
				string err = null;
				list.DispError += (m) => err = m;
				FavNode[] nodes = { new FavNode(FavType.Folder, "fixed"), new FavNode(FavType.Bookmark, "bookmark") };
				Assert.Equal(DragDropEffects.None, list.BeforeDragDrop(MouseButtons.Left, nodes));
				Assert.NotNull(err);
			}
		}

		// MenuTool's context menu items (tree, list, editor): a shortcut key acts only while the
		// control holding the menu has the focus, else the key goes on to the focused control.
		[Fact]
		public void ContextMenuShortcutActsOnlyForItsOwnControl()
		{
			int clicks = 0;
			using (Form form = new Form())
			{
				TextBox owner = new TextBox(), other = new TextBox();
				form.Controls.AddRange(new Control[] { owner, other });
				owner.ContextMenuStrip = new ContextMenuStrip();
				owner.ContextMenuStrip.Items.Add(MenuTool.NewMenuItem("削除", -1, Keys.Delete, null, (o, e) => clicks++));
				form.Show();
				Message key = Message.Create(other.Handle, 0x100, (System.IntPtr)Keys.Delete, System.IntPtr.Zero);
				other.PreProcessMessage(ref key);
				Assert.Equal(0, clicks);
				key.HWnd = owner.Handle;
				owner.PreProcessMessage(ref key);
				Assert.Equal(1, clicks);
			}
		}
	}
}
