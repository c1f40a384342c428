/*
 * Holds the dialog's shared state and builds it. The constructor creates the controls, gives the
 * edit boxes one shared monospaced font and the lists a normal and a bold font, and builds the
 * add-bookmark menu. It then runs Setup, which needs those fonts. Dispose releases the fonts and
 * the menu.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Collections.Generic;

namespace iCBM3 {
	public partial class PrefWindow:Form {
		ContextMenuStrip	addBookmarkMenu;
		/// <summary>
		/// [original, copy] pairs for removed bookmarks that were already registered; null until
		/// the first such removal.
		/// </summary>
		List<BookmarkFile[]>	rmBookmarks;
		bool[]			edited;
		int	clicks;
		/// <summary>
		/// True while SelectListItem fills the text boxes, so OnTextChanged ignores those changes.
		/// </summary>
		bool	block;
		/// <summary>
		/// Count filled by OnGoButtonClick and public to the caller.
		/// </summary>
		public int	unmount;

		Font	nFont,	bFont;

		enum	AddBookmarkType:int {
			OPML,
			BookmarkFile,
			IEFolder,
			IERegistry,
			Common
		}

	public PrefWindow() {
		InitializeComponent();

		go1.Font = new Font(Font, FontStyle.Bold);	go2.Font = go1.Font;	//	set button font

		e10.Font = e11.Font = e20.Font = e21.Font = e3.Font = e40.Font = e41.Font = e42.Font = e43.Font
		= e5.Font = nc70.Font = nc72.Font = e80.Font = e81.Font = e82.Font = e90.Font = e91.Font = eA0.Font = new Font("ＭＳ ゴシック",9.75f);

		nFont = new Font("Tahoma",9.75f);	//	normal font
		bFont = new Font(nFont,FontStyle.Bold);	//	bold font

		//	bookmark operation menu

		addBookmarkMenu = new ContextMenuStrip();	EventHandler	handler = new EventHandler(OnAddBookmarkMenuClick);
		addBookmarkMenu.Items.AddRange(
			new ToolStripItem[] {
				MenuTool.NewMenuItem(
					"ブックマーク（IE以外）",AddBookmarkType.BookmarkFile,handler
				),
				MenuTool.NewMenuItem(
					"お気に入り（IE）",AddBookmarkType.IEFolder,handler
				),
				MenuTool.NewSeperator(),
				MenuTool.NewMenuItem(
					"新規OPML",AddBookmarkType.OPML,handler
				)
			}
		);

		//	setup

		Setup();

	}
		///	<summary>
		///	<para>All clean up any resources being used.</para>
		///	</summary>
		protected override void Dispose(bool disposing) {
			// The fonts are captured before base.Dispose tears the controls down; each shared font
			// object is disposed once, though go2 and many text boxes use the same one.
			Font	goFont = null,	eFont = null;
			if (disposing) {
				if (go1 != null) goFont = go1.Font;
				if (e10 != null) eFont = e10.Font;
			}
			base.Dispose(disposing);
			if (disposing) {
				if (addBookmarkMenu != null) addBookmarkMenu.Dispose();
				if (bFont != null) bFont.Dispose();
				if (nFont != null) nFont.Dispose();
				if (goFont != null) goFont.Dispose();
				if (eFont != null) eFont.Dispose();
			}
		}
	}
}
