/*
 * Fills the options dialog from the static PrefTool settings and lets the user edit four lists
 * (bookmarks, browsers, send formats, copy formats) and many single options; nothing is written
 * back until the OK button runs OnGoButtonClick. Bookmark and browser rows keep the live object in
 * item.Tag and an editable copy in SubItems[1].Tag. A new row has a null Tag, so OnGoButtonClick
 * either merges the copy into its original with Change or adds the new object. Send and copy rows
 * hold copies in item.Tag, and these replace the PrefTool lists wholesale. Each kind of change
 * sets a flag in edited, which Edited exposes.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.IO;

namespace iCBM3 {
	public partial class PrefWindow:Form {
		#region control setup

	/// <summary>
	/// Runs from the constructor once nFont and bFont exist. Each list is loaded between
	/// BeginUpdate and EndUpdate, and its first row is selected so the side buttons and text boxes
	/// match it. On an empty list SelectListItem gets no item, so it disables those controls and
	/// clears the boxes.
	/// </summary>
	void Setup() {
		block = false;	//	block control events

		//	bookmarks

		lv0.Font = nFont;	lv0.SmallImageList = ImageList32.IconList;

		lv0.BeginUpdate();

		ListViewItem	item;

		foreach (BookmarkFile bookmark in PrefTool.bookmarks) {
			item = new ListViewItem(new string[] {
					bookmark.Name,Bool2Dir(bookmark.Output),bookmark.SimplePath
				},	bookmark.IconIndex
			);
			// Bold marks rows that cannot be removed or unchecked; RemoveBookmark,
			// IsDuplicateBookmark and OnListItemCheck test the font, not the bookmark.
			item.Checked = bookmark.Active;	item.Font = (bookmark.CantRemove ? bFont:nFont);	item.Tag = bookmark;
			// The dialog edits only this copy; the original in item.Tag stays untouched until
			// OnGoButtonClick calls Change on it.
			item.SubItems[1].Tag = bookmark.Copy();
			lv0.Items.Add(item);
		}

		SelectListItem(lv0,0);

		num00.Value = PrefTool.bookmark_max_read;
		num01.Value = PrefTool.bookmark_max_write;

		lv0.EndUpdate();

		//	browsers

		lv1.Font = nFont;	lv1.SmallImageList = new ImageList();
		lv1.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;	//	icon image can have alpha channel
		lv1.SmallImageList.ImageSize = new Size(16,16);
		lv1.SmallImageList.TransparentColor = Color.Transparent;

		lv1.BeginUpdate();

		// index counts only browsers that have an icon, so a row's ImageIndex is the position of
		// its own icon in the image list; rows without an icon get -1.
		int	index;	index = 0;

		for (int i = 0;i < PrefTool.browsers.Count;i++) {
			BrowserFile bw = PrefTool.browsers[i];

			item = new ListViewItem(new string[] {
					bw.Name,bw.args,bw.SimplePath
				}
			);
			if (bw.icon !=  null) {
				lv1.SmallImageList.Images.Add(bw.icon);
				item.ImageIndex = index++;
			}
			else
				item.ImageIndex = -1;

			item.Checked = bw.Active;	item.Tag = bw;
			item.SubItems[1].Tag = bw.Copy();
			// Only the row at launch_browser_default is bold, and OnGoButtonClick reads the bold
			// row back as the new default index.
			item.Font = (i == PrefTool.launch_browser_default ? bFont:nFont);
			lv1.Items.Add(item);
		}

		SelectListItem(lv1,0);

		lv1.EndUpdate();

		//	sends

		lv2.Font = nFont;

		lv2.BeginUpdate();

		foreach (CopyParameter par in PrefTool.launch_formats) {
			item = new ListViewItem(new string[] {
					par.name,par.template
				}
			);
			// Rows hold copies, so typing in e20/e21 changes nothing in PrefTool until OK replaces
			// launch_formats with them.
			item.Tag = par.Copy();
			lv2.Items.Add(item);
		}

		SelectListItem(lv2,0);

		lv2.EndUpdate();

		num2.Value = PrefTool.launch_send_max;
		nc20.Text = PrefTool.launch_send_folder;
		nc21.Text = PrefTool.launch_send_feed;

		//	selected

		cb30.Checked = PrefTool.selected_expands_start;
		cb31.Checked = PrefTool.selected_lists_start;
		cb32.Checked = PrefTool.selected_lists_first;
		e3.Text = PrefTool.selected_home;
		cb33.Checked = PrefTool.selected_home_start;

		//	client

		num41.Value = PrefTool.client_timeout;
		num40.Value = PrefTool.client_max_connection;
		num42.Value = PrefTool.client_max_retry;
		e40.Text = PrefTool.client_userAgent;
		e41.Text = PrefTool.client_headers;
		e42.Text = PrefTool.client_proxy;
		e43.Text = PrefTool.client_encode;

		//	check new

		nc5.SelectedIndex = PrefTool.check_auto_mode;
		num5.Value = (decimal)PrefTool.check_auto_cycle;
		e5.Text = PrefTool.check_macro_feed;

		//	notify

		cb60.Checked = PrefTool.notify_show;
		cb61.Checked = PrefTool.notify_mode;
		cb62.Checked = PrefTool.notify_fullscr;
		cb63.Checked = PrefTool.notify_close;
		num60.Value = PrefTool.notify_disp_time;
		num61.Value = PrefTool.notify_disp_delay;
		num62.Value = PrefTool.notify_width;
		num63.Value = PrefTool.notify_articles;

		// Four corner labels per screen, so item index = screen * 4 + corner, and each label shows
		// the corner with the screen number appended.
		string[]	array;	array = new string[] {
				"左下","右下","左上","右上"
			};

		for (int j = 0;j < Screen.AllScreens.Length;j++)
			for (int i = 0;i < array.Length;i++)
				nc60.Items.Add(string.Format("{0}{1}",array[i],j));

		// A saved position for a screen that is no longer present is folded back by whole screens
		// and keeps its corner: with two screens (8 items), a stored 9 becomes 5, the same corner
		// on screen 1.
		int	position;	position = PrefTool.notify_position;
		while (position >= nc60.Items.Count) position -= 4;
		nc60.SelectedIndex = position;

		nc61.Text = PrefTool.news_permit;
		num64.Value = (decimal)PrefTool.news_expire;
		num65.Value = PrefTool.news_disp_speed;
		num66.Value = PrefTool.news_disp_time;
		num67.Value = PrefTool.news_disp_delay;
		cb64.Checked = PrefTool.news_disp_modified;
		cb65.Checked = PrefTool.news_disp_tooltip;

		//	backup

		cb66.Checked = PrefTool.backup_enable;
		num68.Value = (decimal)PrefTool.backup_cycle;
		cb67.Checked = PrefTool.backup_also;

		//	getlink

		cb70.Checked = PrefTool.getlink_pickup[0];
		cb71.Checked = PrefTool.getlink_pickup[1];
		cb73.Checked = PrefTool.getlink_pickup[2];
		cb74.Checked = PrefTool.getlink_pickup[3];
		cb72.Checked = PrefTool.getlink_pickup[4];
		nc70.Text = PrefTool.getlink_rexP;
		nc71.SelectedIndex = PrefTool.getlink_trace;
		cb75.Checked = PrefTool.getlink_options[0];
		nc72.Text = PrefTool.getlink_rexT;
		cb76.Checked = PrefTool.getlink_options[1];
		cb77.Checked = PrefTool.getlink_options[2];

		//	tagcloud

		e80.Text = PrefTool.cloud_tag_default;
		e81.Text = PrefTool.cloud_tag_reject;
		e82.Text = PrefTool.cloud_tag_binder;

		//	copia

		lv9.Font = nFont;

		lv9.BeginUpdate();

		foreach (CopyParameter par in PrefTool.copy_parameters) {
			item = new ListViewItem(new string[] {
					par.name,par.template
				}
			);
			item.Tag = par.Copy();
			lv9.Items.Add(item);
		}

		SelectListItem(lv9,0);

		lv9.EndUpdate();

		//	defines

		eA0.Text = PrefTool.defines_str;

		//	setup a few control events

		OnControlEvent(nc5,EventArgs.Empty);
		// These calls, together with the nc5 call just before, run the enable rules in
		// OnControlEvent once, so the dependent controls match the loaded values.
		OnControlEvent(nc61,EventArgs.Empty);
		OnControlEvent(cb60,EventArgs.Empty);
		OnControlEvent(nc71,EventArgs.Empty);

		//	unedited

		edited = new bool[20];	for (int i = 0;i < edited.Length;i++) edited[i] = false;
	}
	/// <summary>
	/// Sets the flag for one category; while the dialog is open a flag only goes from false to
	/// true. The enum value indexes the 20-entry edited array, so a PrefEdit value of 20 or more
	/// would throw.
	/// </summary>
	void Edit(PrefEdit inPar) {
		bool update = true;
		if (update) edited[(int)inPar] = true;
	}

	/// <summary>
	/// edited is allocated at the end of Setup with every flag false.
	/// </summary>
	public bool Edited(PrefEdit inPar) {
		return edited[(int)inPar];
	}

		#endregion

		#region events

	/// <summary>
	/// Each menu item's Tag holds its AddBookmarkType. A cancelled file dialog returns null and
	/// breaks out without adding anything; a chosen path jumps to the Common case, which passes it
	/// to CreateBookmark.
	/// </summary>
	void OnAddBookmarkMenuClick(Object sender,EventArgs e) {
		ToolStripMenuItem	item = (ToolStripMenuItem)sender;

		if (item.Tag != null) {
			string	openPath;	openPath = null;

			switch ((AddBookmarkType)item.Tag) {
			case AddBookmarkType.BookmarkFile:
				if ((openPath = FileTool.MyOpenFileDialog(item.Text,
					FileDialogFolder.AppDataFolder,FileDialogFilter.Bookmarks)) != null
				)
					goto case AddBookmarkType.Common;
				break;

			case AddBookmarkType.IEFolder:
				if ((openPath = FileTool.MySelectFolder(FileDialogFolder.FavoritesFolder)) != null)
					goto case AddBookmarkType.Common;
				break;

			case AddBookmarkType.OPML:
				if ((openPath = FileTool.MySaveFileDialog(item.Text,
					"Untitled",FileDialogFolder.UserFolder,FileDialogFilter.OPMLFiles)) != null)
					goto case AddBookmarkType.Common;	//	create file if not exists
				break;

			case AddBookmarkType.Common:
				CreateBookmark(openPath);
				break;
			}

			lv0.Focus();
		}
	}
	//	event from various controls

	void OnControlEvent(Object sender,EventArgs e) {
		ListViewItem	item;
		BookmarkFile	bookmark;

		ComboBox	cbox;
		CopyParameter	par;

		Button		button;

		// Dispatch is by Control.Name, so each case string must equal the Name set in
		// InitializeComponent; a renamed control silently loses its handling.
		switch (((Control)sender).Name) {
		//	for bookmark
		case "b00":	//	IN/OUT
			// Toggles the direction on the copy only and sets no flag, because OnGoButtonClick
			// finds the difference through Change. The button is enabled only while a row is
			// selected, so SelectedItems[0] exists.
			item = lv0.SelectedItems[0];	bookmark = (BookmarkFile)(item.SubItems[1].Tag);

			bookmark.Output = !bookmark.Output;	item.SubItems[1].Text = Bool2Dir(bookmark.Output);
			lv0.Focus();	break;

		case "b01":	//	menu
			button = (Button)sender;

			addBookmarkMenu.Show(button,new Point(0,button.Height));
			lv0.Focus();	break;

		case "b02":	//	delete
			RemoveBookmark();
			lv0.Focus();	break;

		case "b03":	//	edit
			item = lv0.SelectedItems[0];	bookmark = (BookmarkFile)(item.SubItems[1].Tag);

			// The dialog works on the copy's node; after OK only the row's title and icon are
			// refreshed from it.
			EditItemWindow	window;	window = new EditItemWindow(bookmark.node);	window.Owner = this;
			if (window.ShowDialog() == DialogResult.OK) {
				item.SubItems[0].Text = bookmark.Name;
				item.ImageIndex = bookmark.IconIndex;
			}
			window.Owner = null;	window.Dispose();
			lv0.Focus();	break;

		// Moving changes only row order, so the Bookmark flag is set directly here.
		case "b04":	MoveListItems(lv0,-1);	Edit(PrefEdit.Bookmark);	break;
		case "b05":	MoveListItems(lv0,+1);	Edit(PrefEdit.Bookmark);	break;

		//	for browser
		case "b10":	//	default
			item = lv1.SelectedItems[0];

			// A row becomes the default only if it is checked and not already bold; the bold font
			// then moves to that row alone.
			if ((item.Font != bFont) && item.Checked) {
				foreach (ListViewItem check in lv1.Items) check.Font = (item == check ? bFont:nFont);
			}
			lv1.Focus();	break;

		case "b11":	//	new
			string	newPath;

			// A new browser starts with empty arguments, and focus goes to the title box so the
			// user can rename it at once.
			if ((newPath = FileTool.MyOpenFileDialog("ブラウザ",
				FileDialogFolder.ProgramFolder,FileDialogFilter.ExecuteFiles)) != null)
				CreateBrowser(newPath,"");
			e10.Focus();	break;

		case "b12":	//	remove
			RemoveBrowser();
			lv1.Focus();	break;

		case "b14":	MoveListItems(lv1,-1);	Edit(PrefEdit.Browser);	break;	//	up
		case "b15":	MoveListItems(lv1,+1);	Edit(PrefEdit.Browser);	break;	//	down

		//	for send
		case "b20":	//	new
			// CreateCopy inserts the entry after the current selection and sets the Send or Copy
			// flag.
			CreateCopy(lv2,new CopyParameter("名称未設定",""));
			e20.Focus();	break;

		case "b21":	//	copy
			// The duplicate is a fresh Copy of the row's object, so editing it never alters the
			// source row.
			par = ((CopyParameter)(lv2.SelectedItems[0].Tag)).Copy();
			par.name = "<複製> "+par.name;
			CreateCopy(lv2,par);
			e20.Focus();	break;


		case "b22":	//	delete
			RemoveCopies(lv2);	Edit(PrefEdit.Send);	break;

		case "b23":	MoveListItems(lv2,-1);	Edit(PrefEdit.Send);	break;	//	up
		case "b24":	MoveListItems(lv2,+1);	Edit(PrefEdit.Send);	break;	//	down

		//	for selected
		case "b3":	//	 selector
			e3.Text = PrefTool.selected_last;	break;

		//	else
		case "nc5":	//	for check interval
			cbox = (ComboBox)sender;

			// The cycle length applies only to the third mode, index 2, which is periodic
			// checking.
			num5.Enabled = (cbox.SelectedIndex == 2);	break;


		case "nc61":	//	for news, contains checking
			cbox = (ComboBox)sender;

			// Index 0 (the first entry, none) turns off every timing and display option for news;
			// any other choice enables them.
			num64.Enabled = num66.Enabled = num65.Enabled = num67.Enabled
			= cb64.Enabled = cb65.Enabled = (cbox.SelectedIndex != 0);	break;

		case "cb60":	//	for notify
			// Every notification setting except cb62 follows the auto-open box.
			cb61.Enabled = cb63.Enabled = nc60.Enabled = num63.Enabled = num60.Enabled = num61.Enabled = num62.Enabled
			= cb60.Checked;	break;

		case "cb66":	//	for backup
			num68.Enabled = cb67.Enabled = cb66.Checked;	break;

		//	for copy
		case "b90":	//	new
			CreateCopy(lv9,new CopyParameter("名称未設定",""));
			e90.Focus();	break;

		case "b91":	//	copy
			par = ((CopyParameter)(lv9.SelectedItems[0].Tag)).Copy();
			par.name = "<複製> "+par.name;
			CreateCopy(lv9,par);
			e90.Focus();	break;

		case "b92":	//	delete
			RemoveCopies(lv9);	Edit(PrefEdit.Copy);	break;

		case "b93":	MoveListItems(lv9,-1);	Edit(PrefEdit.Copy);	break;	//	up
		case "b94":	MoveListItems(lv9,+1);	Edit(PrefEdit.Copy);	break;	//	down

		case "nc71":	//	for getlink
			cbox = (ComboBox)sender;

			// Index 0 means no tracing, which disables the child-only box and the trace pattern.
			nc72.Enabled = cb75.Enabled = (cbox.SelectedIndex != 0);	break;
		}
	}
	//	event from list events

	void OnListMouseDown(Object sender,MouseEventArgs e) {
		clicks = e.Clicks;	//	we can get clicks count with this
	}
	void OnListMouseUp(Object sender,MouseEventArgs e) {
		// Only a single click resyncs the side controls; on a double click the second press
		// reports Clicks 2 and is ignored.
		if (clicks == 1) SelectListItem((ListView)sender);
	}
	void OnListKeyUp(Object sender,KeyEventArgs e) {
		switch (e.KeyCode) {
		// Only keys that move the selection vertically trigger a resync.
		case Keys.Prior:	case Keys.Next:
		case Keys.End:		case Keys.Home:
		case Keys.Up:		case Keys.Down:	//	vertical keys
			SelectListItem((ListView)sender);	return;
		}
	}
	//	default items can not be unchecked

	void OnListItemCheck(Object sender,ItemCheckEventArgs e) {
		// Bold rows are the default browser or bookmarks that cannot be removed; forcing the new
		// value back to Checked keeps them active.
		if ((((ListView)sender).Items[e.Index].Font == bFont) && (e.NewValue == CheckState.Unchecked))
			e.NewValue = CheckState.Checked;
	}
	//	event from text boxes

	void OnTextChanged(Object sender,EventArgs e) {
		if (block) return;	//	changed by selection

		ListViewItem	item;
		BrowserFile	browser;
		CopyParameter	par;

		switch (((TextBox)sender).Name) {
		//	for browser
		case "e10":	//	title
			if (lv1.SelectedItems.Count > 0) {
				// Browser edits go into the copy in SubItems[1].Tag and set no flag;
				// OnGoButtonClick detects them through former.Change.
				item = lv1.SelectedItems[0];	browser = (BrowserFile)(item.SubItems[1].Tag);
				item.SubItems[0].Text = browser.Name = e10.Text;
			}
			break;

		case "e11":	//	options
			if (lv1.SelectedItems.Count > 0) {
				item = lv1.SelectedItems[0];	browser = (BrowserFile)(item.SubItems[1].Tag);
				item.SubItems[1].Text = browser.args = e11.Text;
			}
			break;

		//	for send
		case "e20":	//	title
			if (lv2.SelectedItems.Count > 0) {
				// Send and copy edits set the flag at once, because OK replaces those PrefTool
				// lists without comparing them.
				item = lv2.SelectedItems[0];	par = (CopyParameter)(item.Tag);
				item.SubItems[0].Text = par.name = e20.Text;
				Edit(PrefEdit.Send);
			}
			break;

		case "e21":	//	template
			if (lv2.SelectedItems.Count > 0) {
				item = lv2.SelectedItems[0];	par = (CopyParameter)(item.Tag);
				item.SubItems[1].Text = par.template = e21.Text;
				Edit(PrefEdit.Send);
			}
			break;

		//	for copy
		case "e90":	//	title
			if (lv9.SelectedItems.Count > 0) {
				item = lv9.SelectedItems[0];	par = (CopyParameter)(item.Tag);
				item.SubItems[0].Text = par.name = e90.Text;
				Edit(PrefEdit.Copy);
			}
			break;

		case "e91":	//	template
			if (lv9.SelectedItems.Count > 0) {
				item = lv9.SelectedItems[0];	par = (CopyParameter)(item.Tag);
				item.SubItems[1].Text = par.template = e91.Text;
				Edit(PrefEdit.Copy);
			}
			break;
		}
	}
	//	suppress beep on enter key

	void OnNumKeyDown(Object sender,KeyEventArgs e) {
		if (e.KeyCode == Keys.Return) e.SuppressKeyPress = true;
	}
	//	for epilogue

	void OnGoButtonClick(Object sender,EventArgs e) {
		//	sync prefs values to form values

		PrefTool.bookmark_max_read = (int)num00.Value;
		PrefTool.bookmark_max_write = (int)num01.Value;

		// unmount counts the registered bookmarks removed from the list, plus any whose Change
		// reports bit 2 while the new copy is inactive.
		unmount = 0;	//	remounted bookmarks count

		//	process bookmarks unmounted

		if (rmBookmarks != null) {
			if (rmBookmarks.Count > 0) {
				// Each pair is [original, copy]. Change receives an active original and an
				// inactive copy, whatever the checkbox last showed.
				foreach (BookmarkFile[] pars in rmBookmarks) {
					pars[0].Active = true;	pars[1].Active = false;
					pars[0].Change(pars[1]);	unmount++;
				}
			}
		}

		// The list is rebuilt in row order, so the order shown in lv0 becomes the stored order.
		PrefTool.bookmarks.Clear();

		//	main process for bookmarks

		foreach (ListViewItem item in lv0.Items) {
			BookmarkFile	bookmark;	bookmark = (BookmarkFile)(item.SubItems[1].Tag);
			bookmark.Active = item.Checked;

			if (item.Tag != null) {	//	former exists
				BookmarkFile	former;	former = (BookmarkFile)(item.Tag);	int flag;
				// Change returns bit flags. For example, 3 sets the Bookmark flag and also
				// redisplays the node if the original is active, while 4 alone sets only Synchro.
				// former.Active is read after Change has run.
				flag = former.Change(bookmark);

				if ((flag & 2) != 0) {	//	unmounted
					Edit(PrefEdit.Bookmark);
					if (bookmark.Active == false) unmount++;	//	remounted
				}
				if ((flag & 4) != 0) Edit(PrefEdit.Synchro);	//	remounted by critical error
				if ((flag & 1) != 0) {	//	refreshed
					if (former.Active) {	//	mounted
						former.node.Display();	former.node.UpdateInfo();
					}
				}

				// The original object, not the copy, goes back into PrefTool.bookmarks.
				PrefTool.bookmarks.Add(former);
			}
			else {	//	not exists
				// A new scrap bookmark gets an OPML file written only when none exists at its
				// path, so choosing an existing file keeps its contents.
				if (bookmark.type == BookmarkType.Scrap) {
					if (!File.Exists(bookmark.FullPath))
						FavWriter.SaveOPML(bookmark.FullPath,bookmark.node,false,true,false);
				}

				Edit(PrefEdit.Bookmark);

				PrefTool.bookmarks.Add(bookmark);
			}
		}

		//	main process for browsers

		PrefTool.browsers.Clear();

		// Browsers use the same original/copy merge, but Change returns a bool, and a true result
		// sets the Browser flag.
		foreach (ListViewItem item in lv1.Items) {
			BrowserFile	browser;	browser = (BrowserFile)(item.SubItems[1].Tag);
			browser.Active = item.Checked;

			if (item.Tag != null) {	//	former exists
				BrowserFile	former;	former = (BrowserFile)(item.Tag);
				if (former.Change(browser)) Edit(PrefEdit.Browser);
				PrefTool.browsers.Add(former);
			}
			else {	//	not exists
				Edit(PrefEdit.Browser);
				PrefTool.browsers.Add(browser);
			}

			// item.Index matches the position in PrefTool.browsers because both are filled in the
			// same order; the bold row's index is stored only when it differs from the current
			// default.
			if (item.Font.Bold && (PrefTool.launch_browser_default != item.Index)) {
				PrefTool.launch_browser_default = item.Index;	Edit(PrefEdit.Browser);
			}
		}

		//	main process for sends

		PrefTool.launch_formats.Clear();

		foreach (ListViewItem item in lv2.Items) {
			PrefTool.launch_formats.Add((CopyParameter)(item.Tag));
		}

		PrefTool.launch_send_max = (int)num2.Value;
		PrefTool.launch_send_folder = nc20.Text;
		PrefTool.launch_send_feed = nc21.Text;

		//	selected

		PrefTool.selected_expands_start = cb30.Checked;
		PrefTool.selected_lists_start = cb31.Checked;
		PrefTool.selected_lists_first = cb32.Checked;
		PrefTool.selected_home = e3.Text;
		PrefTool.selected_home_start = cb33.Checked;

		//	client

		if (PrefTool.client_timeout != (int)num41.Value
		|| PrefTool.client_userAgent != e40.Text || PrefTool.client_headers != e41.Text || PrefTool.client_proxy != e42.Text)
			Edit(PrefEdit.Client);

		// The comparison above must run before these stores. Only timeout, user agent, headers and
		// proxy set the Client flag; connection count, retries and encoding are saved without one.
		PrefTool.client_max_connection = (int)num40.Value;
		PrefTool.client_timeout = (int)num41.Value;
		PrefTool.client_max_retry = (int)num42.Value;
		PrefTool.client_userAgent = e40.Text;
		PrefTool.client_headers = e41.Text;
		PrefTool.client_proxy = e42.Text;
		PrefTool.client_encode = e43.Text;

		//	check new

		PrefTool.check_auto_mode = nc5.SelectedIndex;
		PrefTool.check_auto_cycle = (double)num5.Value;
		PrefTool.check_macro_feed = e5.Text;

		//	notify

		if ((PrefTool.news_permit != nc61.Text) || (PrefTool.news_expire != (double)num64.Value))
			Edit(PrefEdit.NewsCondition);

		// Backup is flagged when it is switched on (not off) or when its cycle changes; as with
		// the news check above, the comparison comes before the stores below.
		if (((PrefTool.backup_enable != cb66.Checked) && cb66.Checked)
		|| (PrefTool.backup_cycle != (double)num68.Value)) Edit(PrefEdit.Backup);

		PrefTool.notify_show = cb60.Checked;
		PrefTool.notify_mode = cb61.Checked;
		PrefTool.notify_fullscr = cb62.Checked;
		PrefTool.notify_close = cb63.Checked;
		PrefTool.notify_position = nc60.SelectedIndex;
		PrefTool.notify_disp_time = (int)num60.Value;
		PrefTool.notify_disp_delay = (int)num61.Value;
		PrefTool.notify_width = (int)num62.Value;
		PrefTool.notify_articles = (int)num63.Value;

		//	for news

		PrefTool.news_permit = nc61.Text;
		PrefTool.news_expire = (double)num64.Value;
		PrefTool.news_disp_speed = (int)num65.Value;
		PrefTool.news_disp_time = (int)num66.Value;
		PrefTool.news_disp_delay = (int)num67.Value;
		PrefTool.news_disp_modified = cb64.Checked;
		PrefTool.news_disp_tooltip = cb65.Checked;

		//	backup

		PrefTool.backup_enable = cb66.Checked;
		PrefTool.backup_cycle = (double)num68.Value;
		PrefTool.backup_also = cb67.Checked;

		//	getlink

		PrefTool.getlink_pickup[0] = cb70.Checked;	PrefTool.getlink_pickup[1] = cb71.Checked;
		PrefTool.getlink_pickup[2] = cb73.Checked;	PrefTool.getlink_pickup[3] = cb74.Checked;
		PrefTool.getlink_pickup[4] = cb72.Checked;
		PrefTool.getlink_rexP = nc70.Text;
		PrefTool.getlink_trace = nc71.SelectedIndex;

		PrefTool.getlink_options[0] = cb75.Checked;
		PrefTool.getlink_rexT = nc72.Text;
		PrefTool.getlink_options[1] = cb76.Checked;
		PrefTool.getlink_options[2] = cb77.Checked;

		//	tag cloud

		if ((PrefTool.cloud_tag_default != e80.Text || PrefTool.cloud_tag_reject != e81.Text))
			Edit(PrefEdit.TagCloud);

		// A changed binder sets both TagBinder and TagCloud; changed default or reject tags set
		// only TagCloud.
		if ((PrefTool.cloud_tag_binder != e82.Text)) {	//	entry tags shall be rearranged
			Edit(PrefEdit.TagBinder);	Edit(PrefEdit.TagCloud);
		}

		PrefTool.cloud_tag_default = e80.Text;
		PrefTool.cloud_tag_reject = e81.Text;
		PrefTool.cloud_tag_binder = e82.Text;

		//	copive

		PrefTool.copy_parameters.Clear();

		foreach (ListViewItem item in lv9.Items) {
			PrefTool.copy_parameters.Add((CopyParameter)(item.Tag));
		}

		//	defines

		if (eA0.Text != PrefTool.defines_str) {
			// Only a changed defines text is parsed and flagged.
			PrefTool.SetDefinesDictionary(eA0.Text);
			Edit(PrefEdit.Defines);
		}

		//	after process

		if (Edited(PrefEdit.Browser)) {	//	relocate menu items from currently looped bookmark
			// Any browser change also flags the tree, list and news menus.
			Edit(PrefEdit.Menu_Tree);
			Edit(PrefEdit.Menu_List);
			Edit(PrefEdit.Menu_News);
		}

 		// go1 also carries DialogResult.OK, so the dialog ends with OK after this handler.
 		Close();
	}
		#endregion

		#region list tools

	//	insert item after the selected one

	void InsertListItem(ListView lv,ListViewItem inItem) {
		lv.MultiSelect = false;	//	select only the new item

		// With a selection, the new row goes right after the first selected row; otherwise it is
		// appended. A selection at index 2 puts the new row at 3.
		if (lv.SelectedItems.Count > 0)
			lv.Items.Insert(lv.SelectedItems[0].Index+1,inItem);
		else
			lv.Items.Add(inItem);

		// Selecting by index also refreshes the side controls for the new row.
		SelectListItem(lv,inItem.Index);
		lv.MultiSelect = true;
	}
	/// <summary>
	/// An out-of-range index selects nothing and passes null on, which disables the edit buttons
	/// and clears the text boxes; the remove methods rely on this when the last row was removed.
	/// </summary>
	void SelectListItem(ListView lv,int index) {
		ListViewItem	item = null;

		if ((index >= 0) && (index < lv.Items.Count)) {
			item = lv.Items[index];
			item.Selected = true;	item.EnsureVisible();
		}

		SelectListItem(lv.Name,item);
	}
	void SelectListItem(ListView lv) {
		// With several rows selected, only the first one drives the side controls.
		SelectListItem(lv.Name,(lv.SelectedItems.Count > 0 ? lv.SelectedItems[0]:null));
	}
	//	sync buttons and text boxes to the selected item

	void SelectListItem(string name,ListViewItem item) {
		block = true;	//	block text events

		bool	selected = (item != null);
		// normal is false for bold rows, which keeps the default browser from being made default
		// again.
		bool	normal = selected && (item.Font != bFont);

		switch (name) {
		case "lv0": {	//	bookmarks
			bool	direction = true;

			if (selected) {
				// These bookmark types have a fixed direction, so b00 stays disabled for them even
				// when selected.
				switch (((BookmarkFile)(item.SubItems[1].Tag)).type) {
				case BookmarkType.Trash:	case BookmarkType.Default:	case BookmarkType.Scrap:
				case BookmarkType.Lunascape:	case BookmarkType.Firefox_SQLite:	case BookmarkType.Firefox_Json:
				case BookmarkType.OperaN:
					direction = false;	break;	//	direction can not be changed
				}
			}

			b00.Enabled = selected && direction;
			b02.Enabled = b03.Enabled = b04.Enabled = b05.Enabled = selected;
			break;
		}

		case "lv1": {	//	browsers
			b10.Enabled = normal;
			b12.Enabled = b14.Enabled = b15.Enabled = e10.Enabled = e11.Enabled = selected;

			if (selected) {
				BrowserFile	browser = (BrowserFile)(item.SubItems[1].Tag);
				e10.Text = browser.Name;	e11.Text = browser.args;
			}
			else
				e10.Text = e11.Text = "";
			break;
		}

		case "lv2": {	//	sends
			b21.Enabled = b22.Enabled = b23.Enabled = b24.Enabled = e20.Enabled = e21.Enabled = selected;

			if (selected) {
				CopyParameter	par = (CopyParameter)(item.Tag);
				e20.Text = par.name;	e21.Text = par.template;
			}
			else
				e20.Text = e21.Text = "";
			break;
		}

		case "lv9": {	//	copies
			b91.Enabled = b92.Enabled = b93.Enabled = b94.Enabled = e90.Enabled = e91.Enabled = selected;

			if (selected) {
				CopyParameter	par = (CopyParameter)(item.Tag);
				e90.Text = par.name;	e91.Text = par.template;
			}
			else
				e90.Text = e91.Text = "";
			break;
		}
		}

		// Cleared at the end so that later typing in the text boxes writes back again.
		block = false;
	}
	//	move selected items up or down

	void MoveListItems(ListView lv,int direction) {
		// Needs at least one selected row, since indices[0] is read unconditionally; the move
		// buttons are enabled only while a row is selected.
		int[]	indices = new int[lv.SelectedIndices.Count];
		lv.SelectedIndices.CopyTo(indices,0);

		// Working from the far end keeps rows from overwriting each other: with rows 2 and 3
		// selected in five rows, moving down swaps 3 with 4, then 2 with 3.
		if (direction > 0) Array.Reverse(indices);	//	move from the far end

		int	first = indices[0];
		int	last = lv.Items.Count-1;

		lv.BeginUpdate();

		foreach (int index in indices) {
			int	target = index+direction;
			// The first swap that would leave the list ends the whole move, so with rows 0 and 2
			// selected, moving up leaves both in place.
			if ((target < 0) || (target > last)) break;

			// Rows are exchanged as clones. The moved row is then selected at its new index, and
			// only the first one processed is scrolled into view.
			ListViewItem	swap = (ListViewItem)lv.Items[index].Clone();
			lv.Items[index] = (ListViewItem)lv.Items[target].Clone();
			lv.Items[target] = swap;

			lv.Items[target].Selected = true;
			if (index == first) lv.Items[target].EnsureVisible();
		}

		lv.EndUpdate();
		lv.Focus();
	}
	//	for bookmark

	void CreateBookmark(string inPath) {
		if (IsDuplicateBookmark(inPath)) {
			DispError("既に登録済みのブックマークです");	return;
		}

		// The bookmark is built from the path alone; an Unknown type means the format was not
		// recognised, and nothing is added.
		BookmarkFile	bookmark = new BookmarkFile(true,"",inPath);

		if (bookmark.type == BookmarkType.Unknown) {
			DispError("サポートしていない形式です");	return;
		}

		DispError("");

		bookmark.node.parent = PrefTool.Root;

		ListViewItem	item = new ListViewItem(new string[] {
				bookmark.Name,Bool2Dir(bookmark.Output),bookmark.SimplePath
			},	bookmark.IconIndex
		);
		// item.Tag stays null, which marks the bookmark as new for OnGoButtonClick; the object
		// itself sits in SubItems[1].Tag, where existing rows keep their copies.
		item.Checked = bookmark.Active;	item.SubItems[1].Tag = bookmark;

		InsertListItem(lv0,item);
	}
	/// <summary>
	/// Compares FullPath with every row except those that are both selected and not bold.
	/// </summary>
	bool IsDuplicateBookmark(string inPath) {
		foreach (ListViewItem item in lv0.Items) {
			if (item.Selected && (item.Font != bFont)) continue;
			if (((BookmarkFile)(item.SubItems[1].Tag)).FullPath == inPath) return true;
		}
		return false;
	}
	void RemoveBookmark() {
		// The first selected index is kept so that the row moving into that slot gets selected
		// afterwards. In five rows, removing the last leaves index 4 out of range, so nothing is
		// selected.
		int	index = lv0.SelectedItems[0].Index;
		bool	removed = false;

		lv0.BeginUpdate();

		foreach (ListViewItem item in lv0.SelectedItems) {
			if (item.Font != bFont) {
				if (item.Tag != null) {	//	mounted bookmark shall be unmounted
					if (rmBookmarks == null) rmBookmarks = new List<BookmarkFile[]>();
					// OnGoButtonClick uses the [original, copy] pair to switch the original off
					// even though its row is gone.
					rmBookmarks.Add(new BookmarkFile[] {
						(BookmarkFile)(item.Tag),(BookmarkFile)(item.SubItems[1].Tag)
					});
				}
				item.Remove();	removed = true;
			}
			else
				DispError("デフォルトスクラップ/ゴミ箱は削除できません");
		}

		lv0.EndUpdate();

		// removed is true only if at least one non-bold row went; bold rows stay and show an error
		// instead.
		if (removed) {
			lv0.MultiSelect = false;	SelectListItem(lv0,index);	lv0.MultiSelect = true;
			lv0.Focus();
			Edit(PrefEdit.Bookmark);
		}
	}
	//	for browser

	void CreateBrowser(string inPath,string inArgs) {
		if (IsDuplicateBrowser(inPath)) {
			DispError("既に登録済みのブラウザです");	return;
		}

		DispError("");

		BrowserFile	browser = new BrowserFile(true,inPath,inArgs);
		// The icon is appended, so its index is Count-1 right after adding; without an icon the
		// row gets -1.
		if (browser.icon != null) lv1.SmallImageList.Images.Add(browser.icon);

		ListViewItem	item = new ListViewItem(new string[] {
				browser.Name,browser.args,browser.SimplePath
			},	(browser.icon != null ? lv1.SmallImageList.Images.Count-1:-1)
		);
		item.Checked = browser.Active;	item.SubItems[1].Tag = browser;

		InsertListItem(lv1,item);
	}
	bool IsDuplicateBrowser(string inPath) {
		foreach (ListViewItem item in lv1.Items) {
			if (item.Selected && (item.Font != bFont)) continue;
			if (((BrowserFile)(item.SubItems[1].Tag)).FullPath == inPath) return true;
		}
		return false;
	}
	void RemoveBrowser() {
		int	index = lv1.SelectedItems[0].Index;
		bool	removed = false;

		lv1.BeginUpdate();

		foreach (ListViewItem item in lv1.SelectedItems) {
			if (item.Font != bFont) {
				item.Remove();	removed = true;
			}
			else
				DispError("デフォルトブラウザは削除できません");
		}

		lv1.EndUpdate();

		if (removed) {
			lv1.MultiSelect = false;	SelectListItem(lv1,index);	lv1.MultiSelect = true;
			lv1.Focus();
			Edit(PrefEdit.Browser);
		}
	}
	//	for send and copy

	void CreateCopy(ListView lv,CopyParameter inPar) {
		ListViewItem	item = new ListViewItem(new string[] {
				inPar.name,inPar.template
			}
		);
		item.Tag = inPar;

		InsertListItem(lv,item);
		// lv9 holds the copy formats and lv2 the send formats, which decides the flag.
		Edit(lv.Name == lv9.Name ? PrefEdit.Copy:PrefEdit.Send);
	}
	void RemoveCopies(ListView lv) {
		// Unlike the bookmark and browser removals, every selected row goes and no flag is set
		// here; the callers set Send or Copy.
		int	index = lv.SelectedItems[0].Index;

		lv.BeginUpdate();
		foreach (ListViewItem item in lv.SelectedItems) item.Remove();
		lv.EndUpdate();

		lv.MultiSelect = false;	SelectListItem(lv,index);	lv.MultiSelect = true;
		lv.Focus();
	}
	//	misc

	string Bool2Dir(bool b) {
		return (b ? "OUT":"IN");
	}
	void DispError(string msg) {
		Message.Text = msg;
		// An empty message clears the label silently; any other text also plays the error sound.
		if (msg.Length > 0) WinAPI.PlayError();
	}

		#endregion
	}
}
