/*
 * Edits one block of text in an Azuki editor for a bookmark node or for caller-supplied content.
 * It keeps the toolbar and the editor's context menu in step with the editor's state, and lets the
 * owner save the text back to the node or receive it through an event. Toolbar buttons and menu
 * items carry an EditorCommand in their Tag. One click handler dispatches on that Tag, and
 * UpdateContorols enables or hides items by the same Tag after every selection or content change.
 * Keyword search feeds a highlight pattern and a history list that is shared with PrefTool. The
 * macro methods find or append macro text and then park the caret after the value they touched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Sgry.Azuki;
using Sgry.Azuki.WinForms;

namespace iCBM3
{
	/// <summary>
	/// Besides being a panel, the class serves as the macro-editing target: OnMacroMenuOpening
	/// passes this instance to MenuTool, and the IMacroEdit members near the end read and rewrite
	/// the editor text.
	/// </summary>
	public class InfoEditorPanelClass : UserControl, iCBM3.IMacroEdit
	{
		/// <summary>
		/// Bookmark whose comment is being edited. It stays null while Display is loading new text,
		/// and for content opened through the EditorInputs overload; in that case Save does nothing
		/// and the Save command raises SaveEditorPanel instead.
		/// </summary>
		public FavNode nowNode;

		/// <summary>
		/// Highlighting set now applied to the editor. It stays null until AutoChangeEditorSet
		/// first picks one, so SetupAppearance skips re-applying a set before any content is shown.
		/// </summary>
		EditorSet nowSet;

		/// <summary>
		/// Outcome codes for DispFindError; NotFoundFile produces no message there.
		/// </summary>
		enum SearchResults { Success, Failure, NotFoundFile, NotFoundResult, InvalidParameter };

		private ToolStripButton SwitchButton;
		private ToolStripMenuItem SwitchMenuItem;
		private ToolStripButton FixButton;
		private ToolStripMenuItem FixMenuItem;
		private ToolStripDropDownButton MacroButton;
		private ToolStripDropDownButton EditorSetButton;
		private ToolStripImageCombo SearchBox;
		private ToolStripButton WrapButton;
		private ToolStripMenuItem WrapMenuItem;
		/// <summary>
		/// Keyword that last registered the highlight pattern. Find compares against it so that
		/// repeating the same search does not re-register the pattern or touch the history.
		/// </summary>
		private string prev_search;
		/// <summary>
		/// Set while code changes the search box list or selection, so
		/// OnSearchBoxSelectedIndexChanged ignores changes this class made itself.
		/// </summary>
		private bool block_searchbox_selection;
		/// <summary>
		/// Carries an Enter press from KeyPress to KeyUp, where the modifier keys decide which
		/// search runs.
		/// </summary>
		private bool enter_key;
		private IContainer components = null;
		private ToolStrip ts;
		private Sgry.Azuki.WinForms.AzukiControl azc;

		/// <summary>
		/// These events are invoked directly, with no subscriber check, so the owner must attach a
		/// handler to each one before the matching action can occur.
		/// </summary>
		public event NoArgsEventHandler          EnableAll;
		public event RetBooleanEventHandler      EnableAutoFocus;
		public event BooleanEventHandler         SetAutoFocus;
		public event ObjectEventHandler          SwitchPanel;
		public event StringEventHandler          SaveEditorPanel;
		public event StringEventHandler          DisplayBrowserPanel;
		public event StringEventHandler          DispError;
		public event SearchEventHandler          SearchBookmark;
		public event StringEventHandler          SendToSearchBar;
		public event DoPostActionEventHandler    DoPostAction;

		public InfoEditorPanelClass()
		{
			InitializeComponent();
			Dock = DockStyle.Fill;

			// One shared handler serves both the toolbar buttons and the context menu items; each
			// item's Tag holds the EditorCommand it runs.
			EventHandler click = new EventHandler(OnCommandClick);
			ToolStripItemCollection items = ts.Items;

			ts.ImageList = ImageList32.IconList;
			ts.ImageScalingSize = ImageList32.IconList.ImageSize;
			items.Add(SwitchButton  = ToolStripTool.NewToolBarButton("ブラウザへ", IconType.Browser, EditorCommand.Switch,  click));
			items.Add(FixButton     = ToolStripTool.NewToolBarButton("パネルを固定", IconType.Pin,      EditorCommand.Fix,     click));
			items.Add(MenuTool.NewSeperator());
			items.Add(EditorSetButton = ToolStripTool.NewToolBarDropDownButton("ダミー", "エディタセットを変更", null));
			EditorSetButton.Padding = new Padding(5, 0, 5, 0);
			SetupEditorSetMenu();
			items.Add(MenuTool.NewSeperator());
			items.Add(ToolStripTool.NewToolBarButton("編集内容を保存", IconType.Export, EditorCommand.Save, click));
			items.Add(MenuTool.NewSeperator());
			items.Add(ToolStripTool.NewToolBarButton("元に戻す",     IconType.Undo,   EditorCommand.Undo,   click));
			items.Add(ToolStripTool.NewToolBarButton("やり直す",     IconType.Redo,   EditorCommand.Redo,   click));
			items.Add(MenuTool.NewSeperator());
			items.Add(ToolStripTool.NewToolBarButton("コピー",       IconType.Copy,   EditorCommand.Copy,   click));
			items.Add(ToolStripTool.NewToolBarButton("カット",       IconType.Cut,    EditorCommand.Cut,    click));
			items.Add(ToolStripTool.NewToolBarButton("ペースト",     IconType.Paste,  EditorCommand.Paste,  click));
			items.Add(MacroButton = ToolStripTool.NewToolBarDropDownButton("マクロ入力支援", IconType.Macro));
			MacroButton.Tag = EditorCommand.Macro;
			MacroButton.DropDownOpening += new EventHandler(OnMacroMenuOpening);
			items.Add(MenuTool.NewSeperator());
			items.Add(SearchBox = ToolStripTool.NewToolBarComboBox("キーワード検索", null));
			SearchBox.MaxWidth = PrefTool.editor_search_width;
			SearchBox.SelectedIndexChangedEx += new EventHandler(OnSearchBoxSelectedIndexChanged);
			SearchBox.KeyPressEx += new KeyPressEventHandler(OnSearchBoxKeyPress);
			SearchBox.KeyUp += new KeyEventHandler(OnSearchBoxKeyUp);
			SearchBox.GotFocusEx += new EventHandler(OnSearchBoxGotFocus);
			// The keyword context menu's RemoveKeyword event deletes the selected history entry
			// through RemoveKeyword below.
			SearchBox.ContextMenuStripEx = new SearchContextMenuStrip(SearchBox.ImageCombo, MenuType.EditorBar);
			((SearchContextMenuStrip)SearchBox.ContextMenuStripEx).RemoveKeyword += new NoArgsEventHandler(RemoveKeyword);
			items.Add(ToolStripTool.NewToolBarButton("前進検索",   IconType.FindNext, EditorCommand.FindNext, click));
			items.Add(ToolStripTool.NewToolBarButton("後退検索",   IconType.FindPrev, EditorCommand.FindPrev, click));
			items.Add(MenuTool.NewSeperator());
			items.Add(WrapButton = ToolStripTool.NewToolBarButton("ワードラップ", IconType.WordWrap, EditorCommand.WordWrap, click));

			// The context menu repeats the toolbar commands with shortcut keys, so UpdateContorols
			// must update both collections.
			azc.ContextMenuStrip = new ContextMenuStrip();
			ToolStripItemCollection cmsitems = azc.ContextMenuStrip.Items;
			cmsitems.Add(SwitchMenuItem = MenuTool.NewMenuItem("ブラウザ", IconType.Browser, Keys.Control | Keys.B, EditorCommand.Switch, click));
			cmsitems.Add(FixMenuItem    = MenuTool.NewMenuItem("パネルを固定", IconType.Pin,         Keys.Control | Keys.D, EditorCommand.Fix,    click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(MenuTool.NewMenuItem("編集内容を保存", IconType.Export, Keys.Control | Keys.S, EditorCommand.Save, click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(MenuTool.NewMenuItem("元に戻す", IconType.Undo, Keys.Control | Keys.Z, EditorCommand.Undo, click));
			cmsitems.Add(MenuTool.NewMenuItem("やり直す", IconType.Redo, Keys.Control | Keys.Y, EditorCommand.Redo, click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(MenuTool.NewMenuItem("コピー",       IconType.Copy,  Keys.Control | Keys.C, EditorCommand.Copy,      click));
			cmsitems.Add(MenuTool.NewMenuItem("カット",       IconType.Cut,   Keys.Control | Keys.X, EditorCommand.Cut,       click));
			cmsitems.Add(MenuTool.NewMenuItem("ペースト",     IconType.Paste, Keys.Control | Keys.V, EditorCommand.Paste,     click));
			cmsitems.Add(MenuTool.NewMenuItem("すべてを選択", -1,             Keys.Control | Keys.A, EditorCommand.SelectAll, click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(MenuTool.NewMenuItem("選択語句を検索", -1, Keys.Control | Keys.F, EditorCommand.Find, click));
			cmsitems.Add(MenuTool.NewMenuItem("前進検索", IconType.FindNext, Keys.F3, EditorCommand.FindNext, click));
			cmsitems.Add(MenuTool.NewMenuItem("後退検索", IconType.FindPrev, Keys.F3 | Keys.Shift, EditorCommand.FindPrev, click));
			cmsitems.Add(MenuTool.NewMenuItem("検索強調を解除", -1, Keys.Control | Keys.F3, EditorCommand.ResetFind, click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(MenuTool.NewMenuItem("選択語句をブックマーク検索", 34, Keys.Control | Keys.Alt | Keys.F, EditorCommand.SearchBookmark, click));
			cmsitems.Add(MenuTool.NewMenuItem("選択語句を訪問履歴検索", 20, Keys.Control | Keys.Shift | Keys.F, EditorCommand.SearchHistory, click));
			cmsitems.Add(MenuTool.NewMenuItem("選択語句をメイン検索バーに送る", EditorCommand.SendToSearchBar, click));
			cmsitems.Add(MenuTool.NewSeperator());
			cmsitems.Add(WrapMenuItem = MenuTool.NewMenuItem("ワードラップ", IconType.WordWrap, Keys.Control | Keys.T, EditorCommand.WordWrap, click));

			azc.DragEnter += new DragEventHandler(OnEditorDragEnter);
			azc.DragDrop += new DragEventHandler(OnEditorDragDrop);
			azc.MouseHover += new EventHandler(OnEditorMouseHover);
			azc.MouseUp += new MouseEventHandler(OnEditorMouseUp);
			azc.GotFocus += new EventHandler(OnEditorGotFocus);
			azc.DoubleClick += new EventHandler(OnEditorDoubleClick);
			azc.Resize += new EventHandler(OnEditorResize);
			// Selection and content changes both refresh the enabled states, which is how Undo,
			// Save, Copy and the find buttons follow typing.
			azc.Document.SelectionChanged += new SelectionChangedEventHandler(OnEditorDocumentSelectionChanged);
			azc.Document.ContentChanged += new ContentChangedEventHandler(OnEditorDocumentContentChanged);

			SetupAppearance();
			SetFixMode(PrefTool.editor_panel_fix);

			nowSet = null;
			prev_search = "";
			enter_key = false;
			block_searchbox_selection = false;
			// Loads the saved keyword history. The block flag keeps the first-item selection from
			// starting a search while the panel is being built.
			if (PrefTool.editor_search_texts.Count > 0)
			{
				SearchBox.ImageCombo.BeginUpdate();
				foreach (string text in PrefTool.editor_search_texts)
				{
					SearchBox.ImageCombo.Items.Add(text);
				}
				block_searchbox_selection = true;
				SearchBox.SelectedIndex = 0;
				block_searchbox_selection = false;
				SearchBox.ImageCombo.EndUpdate();
			}
		}

		/// <summary>
		/// Re-applies toolbar skin values. Once a set is in use, it rebuilds the set menu and looks
		/// the current set up again by name, because the set list may now hold new objects. If no
		/// set with that name remains, a set is chosen again from the current text.
		/// </summary>
		public void SetupAppearance()
		{
			ts.BackColor = AppearanceTool.skin_bg;
			ts.BackgroundImageLayout = AppearanceTool.skin_layout;
			ts.BackgroundImage = AppearanceTool.skin_image;

			if (nowSet != null)
			{
				SetupEditorSetMenu();
				EditorSet set = AppearanceTool.info_editor_sets.Find(delegate(EditorSet s) { return s.name == nowSet.name; });
				if (set != null)
				{
					SetNowEditorSet(set);
					azc.UpdateScrollBarRange();
					azc.Invalidate();
				}
				else
				{
					AutoChangeEditorSet(azc.Text);
				}
			}
		}

		/// <summary>
		/// Rebuilds the set drop-down from scratch. Each item's Tag holds its EditorSet, and
		/// clicking it applies that set and refreshes the scroll range and the drawing.
		/// </summary>
		private void SetupEditorSetMenu()
		{
			EventHandler click = delegate(object s, EventArgs e) { ToolStripMenuItem item = (ToolStripMenuItem)s; SetNowEditorSet((EditorSet)item.Tag); azc.UpdateScrollBarRange(); azc.Invalidate(); };

			ToolStripItemCollection items = EditorSetButton.DropDownItems;
			
			items.Clear();
			foreach (EditorSet set in AppearanceTool.info_editor_sets)
			{
				items.Add(MenuTool.NewMenuItem(set.name, set, click));
			}
		}

		/// <summary>
		/// Compares by reference, so only the item tagged with the exact object passed in gets a
		/// check mark.
		/// </summary>
		private void CheckEditorSetMenu(EditorSet set)
		{
			foreach (ToolStripMenuItem item in EditorSetButton.DropDownItems)
			{
				item.Checked = ((EditorSet)item.Tag == set);
			}
		}

		/// <summary>
		/// The single place that changes the set: it updates the button caption and the check marks
		/// and applies the set to the editor through AzukiTool.
		/// </summary>
		private void SetNowEditorSet(EditorSet inSet)
		{
			nowSet = inSet;
			EditorSetButton.Text = nowSet.name;
			CheckEditorSetMenu(nowSet);
			AzukiTool.Setup(azc, nowSet);
		}

		public bool EditorFocused { get { return azc.Focused; } }

		/// <summary>
		/// Dispatches on the EditorCommand in the sender's Tag; items without a Tag are ignored.
		/// Commands that can change text or the undo state refresh the controls afterwards.
		/// </summary>
		private void OnCommandClick(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			if (item.Tag != null)
			{
				EditorCommand cmd;
				switch (cmd = (EditorCommand)item.Tag)
				{
				case EditorCommand.Switch:
					SwitchPanel(InfoPanelClass.DisplayPanel.Browser);
					break;
				case EditorCommand.Fix:
					// Toggles the stored preference and applies the new value in one step, so the
					// preference and the visible state always match.
					SetFixMode(PrefTool.editor_panel_fix = !PrefTool.editor_panel_fix);
					break;
				case EditorCommand.Save:
					// With a bookmark bound, saving goes through the owner's panel switch with
					// Unknown; otherwise the text is handed out through SaveEditorPanel. In both
					// cases the undo history and dirty flag are then cleared, which disables Save.
					if      (nowNode != null    ) { SwitchPanel(InfoPanelClass.DisplayPanel.Unknown); }
					else                          { SaveEditorPanel(azc.Text); }
					azc.ClearHistory();
					azc.Document.IsDirty = false;
					UpdateContorols();
					break;
				case EditorCommand.Undo:
					azc.Undo();
					UpdateContorols();
					break;
				case EditorCommand.Redo:
					azc.Redo();
					UpdateContorols();
					break;
				case EditorCommand.Copy:
					azc.Copy();
					break;
				case EditorCommand.Cut:
					azc.Cut();
					UpdateContorols();
					break;
				case EditorCommand.Paste:
					azc.Paste();
					UpdateContorols();
					break;
				case EditorCommand.SelectAll:
					azc.SelectAll();
					break;
				case EditorCommand.Find:
					Find(azc.GetSelectedText());
					break;
				case EditorCommand.FindNext:
					FindNext();
					break;
				case EditorCommand.FindPrev:
					FindPrev();
					break;
				case EditorCommand.ResetFind:
					ResetFind();
					UpdateContorols();
					break;
				case EditorCommand.SearchBookmark:
				case EditorCommand.SearchHistory:
					// Auto-focus is turned back on only when the owner reports that the bookmark
					// or history search ran.
					if (SearchBookmark((cmd == EditorCommand.SearchBookmark) ? CommandType.SearchBookmark : CommandType.SearchHistory, azc.GetSelectedText()))
					{
						SetAutoFocus(true);
					}
					break;
				case EditorCommand.SendToSearchBar:
					SendToSearchBar(azc.GetSelectedText());
					break;
				case EditorCommand.WordWrap:
					// The toggled value is stored in preferences first, so AutoChangeEditorSet
					// re-applies it on the next Display.
					PrefTool.editor_word_wrap = !PrefTool.editor_word_wrap;
					SetWordWrap(PrefTool.editor_word_wrap);
					ScrollToCaret();
					break;
				}
			}
		}

		private void OnMacroMenuOpening(object sender, EventArgs e)
		{
			// The Macro button is enabled only when nowNode is set (flag 7), so the node is read
			// here directly. An item node with its Entry flag set gets the Check menu; every other
			// node gets its own type's menu.
			MenuTool.SetupMacroMenu(MacroButton.DropDownItems, (nowNode.type == FavType.Item && nowNode.Entry) ? FavType.Check : nowNode.type, this);
		}

		/// <summary>
		/// Accepts a drop only when it carries files, the URL drag format or Unicode text, and then
		/// offers whatever effect the source allows.
		/// </summary>
		private void OnEditorDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop)    ||
						e.Data.GetDataPresent("text/x-moz-url")        || 
						e.Data.GetDataPresent(DataFormats.UnicodeText)) ? e.AllowedEffect : DragDropEffects.None;
		}

		private void OnEditorDragDrop(object sender, DragEventArgs e)
		{
			bool result = false;
			// Converts the screen drop point into a document index, and the caret is moved there
			// before each insert.
			int index = azc.GetIndexFromPosition(azc.PointToClient(new Point(e.X, e.Y)));
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop, false))
				{
					azc.SetSelection(index, index);
					// Each file's whole content is read and inserted as text at the drop index.
					InsertText(FileTool.ReadAllText(file));
					result = true;
				}
			}
			else if (e.Data.GetDataPresent("text/x-moz-url"))
			{
				string[] array = GetDragDropData(e);
				if (array.Length > 0)
				{
					azc.SetSelection(index, index);
					InsertText(array[0]);
					// Holding Control adds the URL data's second entry on a new line after the
					// first.
					if (Control.ModifierKeys == Keys.Control && array.Length > 1)
					{
						InsertText(azc.Document.EolCode);
						InsertText(array[1]);
					}
					result = true;
				}
			}
			else if (e.Data.GetDataPresent(DataFormats.UnicodeText))
			{
				azc.SetSelection(index, index);
				InsertText((string)e.Data.GetData(DataFormats.UnicodeText));
				result = true;
			}
			if (result)
			{
				// After any successful insert, the parent window is activated and the view scrolls
				// to the caret, since the drag began in another window.
				WinAPI.ForceActivateWindow(ParentForm);
				ScrollToCaret();
			}
		}

		/// <summary>
		/// Reads the URL drag data as UTF-16 bytes and splits it on CR, LF and NUL, dropping empty
		/// pieces. Dropping empties means a CRLF pair or trailing NULs leave no blank entries
		/// between or after the values.
		/// </summary>
		public static string[] GetDragDropData(DragEventArgs e)
		{
			using (MemoryStream stream = (MemoryStream)e.Data.GetData("text/x-moz-url"))
			{
				byte[] buf = new byte[stream.Length];
				stream.Read(buf, 0, buf.Length);
				return Encoding.Unicode.GetString(buf).Split(new char[] { '\n', '\r', '\0' }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		private void OnEditorMouseHover(object sender, EventArgs e)
		{
			// Hovering moves focus into the editor only when the owner allows auto-focus.
			if (EnableAutoFocus() && !azc.Focused)
			{
				azc.Focus();
			}
		}

		private void OnEditorMouseUp(object sender, MouseEventArgs e)
		{
			// Clicking while there are no unsaved edits gives auto-focus back to the owner; with
			// unsaved edits it is left as it is.
			if (!azc.Document.IsDirty)
			{
				SetAutoFocus(true);
			}
		}

		private void OnEditorGotFocus(object sender, EventArgs e)
		{
			EnableAll();
		}

		private void OnEditorDoubleClick(object sender, EventArgs e)
		{
			IMouseEventArgs mea = (IMouseEventArgs)e;
			// The index is checked against Length before IsMarked, because a click past the last
			// character reports the end index. A click on URI-marked text opens that URI in the
			// browser panel, and Handled stops the control's own double-click action.
			if (mea.Index < azc.Document.Length && azc.Document.IsMarked(mea.Index, Marking.Uri))
			{
				DisplayBrowserPanel(azc.Document.GetMarkedText(mea.Index, Marking.Uri));
				mea.Handled = true;
			}
		}

		private void OnEditorResize(object sender, EventArgs e)
		{
			// Keeps the view width equal to the visible width, so wrapped lines break at the panel
			// edge after a resize.
			azc.ViewWidth = azc.ClientSize.Width;
		}

		private void OnEditorDocumentSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateContorols();
		}

		private void OnEditorDocumentContentChanged(object sender, ContentChangedEventArgs e)
		{
			UpdateContorols();
		}

		/// <summary>
		/// Picking a history entry runs a recorded search unless Shift is held; either way
		/// auto-focus is switched off while the box is in use.
		/// </summary>
		private void OnSearchBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			if (block_searchbox_selection)
			{
				return;
			}
			SetAutoFocus(false);
			if (Control.ModifierKeys == Keys.Shift)
			{
				return;
			}
			Find(true);
		}

		private void OnSearchBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			int c = e.KeyChar;
			// Carriage return or line feed is swallowed here and handled on KeyUp, where the
			// modifiers are read.
			if (c == 13 || c == 10)
			{
				e.Handled = true;
				enter_key = true;
			}
			else
			{
				SetAutoFocus(false);
			}
		}

		private void OnSearchBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (enter_key)
			{
				enter_key = false;
				// Alt+Enter searches bookmarks and Shift+Enter searches visit history.
				// Control+Enter finds without adding to the history, and a plain Enter finds and
				// records.
				if (e.Modifiers == Keys.Alt)
				{
					if (SearchBookmark(CommandType.SearchBookmark, SearchBox.ImageCombo.Text))
					{
						SetAutoFocus(true);
					}
				}
				else if (e.Modifiers == Keys.Shift)
				{
					if (SearchBookmark(CommandType.SearchHistory, SearchBox.ImageCombo.Text))
					{
						SetAutoFocus(true);
					}
				}
				else 
				{
					Find(e.Modifiers != Keys.Control);
				}
			}
		}

		private void OnSearchBoxGotFocus(object sender, EventArgs e)
		{
			SetAutoFocus(false);
		}

		/// <summary>
		/// Puts the given text in the search box and runs a recorded search; the Find command uses
		/// it with the editor's selection.
		/// </summary>
		public void Find(string inText)
		{
			SearchBox.ImageCombo.Text = inText;
			Find(true);
		}

		/// <summary>
		/// Always searches from the start of the document. The highlight pattern is registered
		/// under id 30, and the keyword recorded, only when the keyword differs from prev_search
		/// and a match was found. Searching "abc" twice therefore registers once and adds one
		/// history entry.
		/// </summary>
		private void Find(bool record)
		{
			Regex regex = FindNext(0);
			if (prev_search != SearchBox.ImageCombo.Text && regex != null)
			{
				prev_search = SearchBox.ImageCombo.Text;
				azc.Document.WatchPatterns.Register(new WatchPattern(30, regex));
				if (record)
				{
					UpdateKeyword();
				}
			}
		}

		/// <summary>
		/// Starts at the larger end of the selection. With a current match at 10..15 the search
		/// begins at 15, so repeated presses move past the selected match.
		/// </summary>
		private void FindNext()
		{
			int begin, end;
			azc.Document.GetSelection(out begin, out end);
			FindNext(Math.Max(begin, end));
		}

		/// <summary>
		/// Returns the regex only when a match was selected. An empty box, a keyword RegexTool
		/// rejects, a start index outside the document or no further match each show an error and
		/// return null.
		/// </summary>
		private Regex FindNext(int index)
		{
			if (SearchBox.ImageCombo.Text.Length > 0)
			{
				Regex regex = RegexTool.CreateRegex(SearchBox.ImageCombo.Text, PrefTool.GetDefinedString("search_implicit_options"), RegexTool.Switch.Forward);
				if (regex != null)
				{
					if (index >= 0 && index < azc.Document.Length)
					{
						SearchResult result = azc.Document.FindNext(regex, index, azc.Document.Length);
						if (result != null)
						{
							FindCommon(result.Begin, result.End);
							return regex;
						}
					}
					DispFindError(SearchResults.NotFoundResult);
				}
				else
				{
					DispFindError(SearchResults.InvalidParameter);
				}
			}
			else
			{
				DispFindError(SearchResults.Failure);
			}
			return null;
		}

		/// <summary>
		/// Searches the range from 0 to the smaller end of the selection. The match ends are passed
		/// to FindCommon reversed, so the match's start becomes the far end used for the next
		/// backward step.
		/// </summary>
		private void FindPrev()
		{
			if (SearchBox.ImageCombo.Text.Length > 0)
			{
				Regex regex = RegexTool.CreateRegex(SearchBox.ImageCombo.Text, PrefTool.GetDefinedString("search_implicit_options"), RegexTool.Switch.Backward);
				if (regex != null)
				{
					int begin, end;
					azc.Document.GetSelection(out begin, out end);
					int index = Math.Min(begin, end);
					if (index >= 0 && index <= azc.Document.Length)
					{
						SearchResult result = azc.Document.FindPrev(regex, 0, index);
						if (result != null)
						{
							FindCommon(result.End, result.Begin);
							return;
						}
					}
					DispFindError(SearchResults.NotFoundResult);
					return;
				}
				DispFindError(SearchResults.InvalidParameter);
				return;
			}
			DispFindError(SearchResults.Failure);
		}

		/// <summary>
		/// Selects the match, records the caret column for later up and down moves, and scrolls it
		/// into view. It then refreshes the controls and hands auto-focus back to the owner.
		/// </summary>
		private void FindCommon(int begin, int end)
		{
			azc.Document.SetSelection(begin, end);
			azc.View.SetDesiredColumn();
			azc.ScrollToCaret();
			azc.Invalidate();
			UpdateContorols();
			SetAutoFocus(true);
		}

		/// <summary>
		/// Swaps the pattern at id 30 for an empty regex to clear the highlight, and clears
		/// prev_search so the next Find registers the pattern again.
		/// </summary>
		private void ResetFind()
		{
			azc.Document.WatchPatterns.Register(new WatchPattern(30, new Regex(String.Empty)));
			azc.Refresh();
			prev_search = "";
		}

		private void DispFindError(SearchResults inResult)
		{
			switch (inResult)
			{
			case SearchResults.Failure:
				DispError("キーワードが入力されていません");
				break;
			case SearchResults.InvalidParameter:
				DispError("不正なキーワードです");
				break;
			case SearchResults.NotFoundResult:
				DispError("見つかりません");
				break;
			}
		}

		/// <summary>
		/// Deletes the selected entry from both the preference list and the combo items, which stay
		/// index-aligned. The selection then moves to the same slot or the new last one: removing
		/// slot 2 of 3 leaves 2 items and selects slot 1.
		/// </summary>
		private void RemoveKeyword()
		{
			block_searchbox_selection = true;
			int cursel;
			if ((cursel = SearchBox.ImageCombo.SelectedIndex) >= 0)
			{
				PrefTool.editor_search_texts.RemoveAt(cursel);
				SearchBox.ImageCombo.Items.RemoveAt(cursel);
				if (SearchBox.ImageCombo.Items.Count > 0)
				{
					SearchBox.ImageCombo.SelectedIndex = Math.Min(cursel, SearchBox.ImageCombo.Items.Count - 1);
				}
			}
			block_searchbox_selection = false;
		}

		/// <summary>
		/// Moves the keyword to the front, removes later copies and trims to the history limit,
		/// changing both lists the same way. With history b,a,c, keyword a and limit 2, the list
		/// goes a,b,a,c then a,b,c then a,b.
		/// </summary>
		private void UpdateKeyword()
		{
			block_searchbox_selection = true;
			string s = SearchBox.ImageCombo.Text;
			PrefTool.editor_search_texts.Insert(0, s);
			SearchBox.ImageCombo.Items.Insert(0, s);
			for (int i = 1; i < PrefTool.editor_search_texts.Count; )
			{
				if (PrefTool.editor_search_texts[i] == s)
				{
					PrefTool.editor_search_texts.RemoveAt(i);
					SearchBox.ImageCombo.Items.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
			while (PrefTool.editor_search_texts.Count > PrefTool.editor_search_history)
			{
				PrefTool.editor_search_texts.RemoveAt(PrefTool.editor_search_history);
				SearchBox.ImageCombo.Items.RemoveAt(PrefTool.editor_search_history);
			}
			SearchBox.ImageCombo.SelectedIndex = 0;
			block_searchbox_selection = false;
		}

		/// <summary>
		/// Applies wrapping and sets the toolbar button and the menu item to the same check state.
		/// </summary>
		private void SetWordWrap(bool b)
		{
			AzukiTool.SetWordWrap(azc, b);
			WrapButton.CheckState = WrapMenuItem.CheckState = b ? CheckState.Checked : CheckState.Unchecked;
		}

		private void ScrollToCaret()
		{
			azc.View.SetDesiredColumn();
			azc.ScrollToCaret();
			azc.Invalidate();
		}

		/// <summary>
		/// Replaces the current selection, or inserts at the caret when nothing is selected.
		/// </summary>
		private void InsertText(string inText)
		{
			int begin, end;
			azc.Document.GetSelection(out begin, out end);
			azc.Document.Replace(inText, begin, end);
		}

		/// <summary>
		/// A fixed panel hides both ways of switching to the browser and shows the pin as checked.
		/// </summary>
		private void SetFixMode(bool b)
		{
			SwitchMenuItem.Visible = SwitchButton.Visible = !b;
			FixButton.CheckState = FixMenuItem.CheckState = b ? CheckState.Checked : CheckState.Unchecked;
		}

		/// <summary>
		/// Builds the flag array the static overload reads. 0 is an item or feed node being shown,
		/// 1 is editable and dirty, 2 and 3 are undo and redo available, and 4 is a non-empty
		/// selection. 5 is editable with a selection (Cut), 6 is editable (Paste), 7 is a bound
		/// node that is editable (Macro), and 8 is any text present.
		/// </summary>
		private void UpdateContorols()
		{
			bool[] flags = new bool[15];
			bool editable = !azc.IsReadOnly;
			flags[0] = (nowNode != null && (nowNode.type == FavType.Item || nowNode.type == FavType.Feed));
			flags[1] = (editable && azc.Document.IsDirty);
			flags[2] = (editable && azc.CanUndo);
			flags[3] = (editable && azc.CanRedo);
			int begin, end;
			azc.Document.GetSelection(out begin, out end);
			flags[4] = (begin != end);
			flags[5] = editable ? flags[4] : editable;
			flags[6] = editable;
			flags[7] = nowNode != null ? editable : false;
			flags[8] = (azc.TextLength > 0);
			UpdateContorols(ts.Items,                flags);
			UpdateContorols(azc.ContextMenuStrip.Items, flags);
		}

		/// <summary>
		/// Static so that other item collections tagged with EditorCommand can reuse the same
		/// rules. Switch is shown only when flag 0 is set and the panel is not fixed, and items
		/// with no Tag are left alone.
		/// </summary>
		public static void UpdateContorols(ToolStripItemCollection inItems, bool[] b)
		{
			foreach (ToolStripItem item in inItems)
			{
				if (item.Tag != null)
				{
					switch ((EditorCommand)item.Tag)
					{
					case EditorCommand.Switch:
						item.Visible = b[0] & !PrefTool.editor_panel_fix;
						break;
					case EditorCommand.Fix:
						item.Visible = b[0];
						break;
					case EditorCommand.Save:
						item.Enabled = b[1];
						break;
					case EditorCommand.Undo:
						item.Enabled = b[2];
						break;
					case EditorCommand.Redo:
						item.Enabled = b[3];
						break;
					case EditorCommand.Copy:
					case EditorCommand.Find:
					case EditorCommand.SearchBookmark:
					case EditorCommand.SearchHistory:
					case EditorCommand.SendToSearchBar:
						item.Enabled = b[4];
						break;
					case EditorCommand.Cut:
						item.Enabled = b[5];
						break;
					case EditorCommand.Paste:
						item.Enabled = b[6];
						break;
					case EditorCommand.SelectAll:
						item.Enabled = b[8];
						break;
					case EditorCommand.Macro:
						item.Enabled = b[7];
						break;
					case EditorCommand.FindNext:
					case EditorCommand.FindPrev:
						item.Enabled = b[8];
						break;
					}
				}
			}
		}

		/// <summary>
		/// Clears nowNode before loading, so refreshes raised while the text is replaced see no
		/// node. The text is assigned only if it differs, and history is cleared so the load cannot
		/// be undone. Read-only is set when the node disallows editing; a null node stays editable.
		/// </summary>
		public void Display(FavNode inNode, string content)
		{
			nowNode = null;
			AutoChangeEditorSet(content);
			if (azc.Text != content)
			{
				azc.Text = content;
			}
			azc.IsReadOnly = (inNode != null && !inNode.EnableEdit);
			azc.ClearHistory();
			nowNode = inNode;
			UpdateContorols();
		}

		/// <summary>
		/// Shows caller-supplied text with no node bound, so Save does nothing and the Save command
		/// goes through SaveEditorPanel. The text is read-only unless the input is Config.
		/// </summary>
		public void Display(EditorInputs input, string content)
		{
			nowNode = null;
			AutoChangeEditorSet(content);
			if (azc.Text != content)
			{
				azc.Text = content;
			}
			azc.IsReadOnly = (input != EditorInputs.Config);
			azc.ClearHistory();
			UpdateContorols();
		}

		/// <summary>
		/// Chooses the first set whose Detected accepts the content, then a set of type "None",
		/// then the first set. With no sets at all the current set is kept, but the word wrap
		/// preference is still applied.
		/// </summary>
		private void AutoChangeEditorSet(string content)
		{
			if (AppearanceTool.info_editor_sets.Count > 0)
			{
				int index = AppearanceTool.info_editor_sets.FindIndex(delegate(EditorSet s) { return s.Detected(content); });
				if (index < 0)
				{
					index = AppearanceTool.info_editor_sets.FindIndex(delegate(EditorSet s) { return s.type == "None"; });
					if (index < 0)
					{
						index = 0;
					}
				}
				SetNowEditorSet(AppearanceTool.info_editor_sets[index]);
			}
			SetWordWrap(PrefTool.editor_word_wrap);
		}

		/// <summary>
		/// Does nothing without a bound, editable node or when the text equals the stored comment.
		/// CheckPostAction runs before the comment is replaced, so it sees the node as it was; the
		/// node is then updated and the result passed to DoPostAction.
		/// </summary>
		public void Save()
		{
			if (nowNode != null && !azc.IsReadOnly)
			{
				string comment = azc.Text;
				if (nowNode.comment != comment)
				{
					PostAction result = Macros.CheckPostAction(nowNode, nowNode.Entry, comment);
					nowNode.comment = comment;
					azc.ClearHistory();
					UpdateContorols();
					nowNode.Update();
					DoPostAction(result, nowNode);
				}
			}
		}

		/// <summary>
		/// Title and URL read nowNode directly and need a bound node.
		/// </summary>
		public Form Window { get { return (Form)this.TopLevelControl; } }
		public string Title        { get { return nowNode.title; } }
		public string URL { get { return nowNode.url; } }
		public string Comment      { get { return azc.Text; } }

		public void BeginEdit()
		{
		}

		public void EndEdit()
		{
			azc.Focus();
		}

		/// <summary>
		/// When the macro is missing, its template is appended and searched for again. The caret
		/// goes to the end of the macro's first group, and nothing moves if even the appended text
		/// is not found.
		/// </summary>
		public void Append(MacroKey inKey, string inValue)
		{
			Match match = Macros.Find(azc.Text, inKey);
			if (!match.Success)
			{
				AppendText(Macros.MacroTemplate(inKey, inValue));
				match = Macros.Find(azc.Text, inKey);
				if (!match.Success)
				{
					return;
				}
			}
			ScrollToCaret(match.Groups[1].Index + match.Groups[1].Length);
		}

		/// <summary>
		/// FindLast gives the position at which to add a sub-entry under the macro. The entry is
		/// inserted when always is set or the sub-key is absent. If the preceding character is an
		/// unescaped '[', the template's first character is dropped. When the macro is missing, the
		/// whole template is appended and the caret goes to where it is found afterwards.
		/// </summary>
		public void Append(MacroKey inKey, SubKey inSub, string inValue, bool always)
		{
			int index;
			bool found;
			if ((index = Macros.FindLast(azc.Text, inKey, inSub, out found)) >= 0)
			{
				if (always || !found)
				{
					string value = Macros.SubTemplate(inSub, inValue);
					if (azc.Document[index - 1] == '[' && azc.Document[index - 2] != '\\')
					{
						value = value.Substring(1);
					}
					int length = value.Length;
					azc.Document.Replace(value, index, index);
					index += length;
				}
			}
			else
			{
				AppendText(Macros.SubTemplate(inKey, inSub, inValue));
				index = Macros.FindLast(azc.Text, inKey, inSub, out found);
			}
			ScrollToCaret(index);
		}

		/// <summary>
		/// Replaces only the text of the macro's first group, then searches again because offsets
		/// changed, and places the caret at the new group end. With no macro, it falls back to
		/// Append.
		/// </summary>
		public void Replace(MacroKey inKey, string inValue)
		{
			Match match = Macros.Find(azc.Text, inKey);
			if (match.Success)
			{
				azc.Document.Replace(inValue, match.Groups[1].Index, match.Groups[1].Index + match.Groups[1].Length);
				match = Macros.Find(azc.Text, inKey);
				if (!match.Success)
				{
					return;
				}
				ScrollToCaret(match.Groups[1].Index + match.Groups[1].Length);
				return;
			}
			Append(inKey, inValue);
		}

		/// <summary>
		/// Walks each macro occurrence looking for the sub-key inside its first group. The document
		/// index is the group offset plus the sub-match offset, for example 40 + 5 = 45. Both
		/// searches are repeated after the edit to place the caret, and with no match the sub-entry
		/// is appended without forcing.
		/// </summary>
		public void Replace(MacroKey inKey, SubKey inSub, string inValue)
		{
			Match match = Macros.Find(azc.Text, inKey);
			while (match.Success)
			{
				Match submatch = Macros.Find(match.Groups[1].Value, inSub);
				if (submatch.Success)
				{
					int index = match.Groups[1].Index + submatch.Groups[1].Index;
					azc.Document.Replace(inValue, index, index + submatch.Groups[1].Length);
					match = Macros.Find(azc.Text, inKey);
					submatch = Macros.Find(match.Groups[1].Value, inSub);
					ScrollToCaret(match.Groups[1].Index + submatch.Groups[1].Index + submatch.Groups[1].Length);
					return;
				}
				match = match.NextMatch();
			}
			Append(inKey, inSub, inValue, false);
		}

		/// <summary>
		/// Collapses the selection to the index and scrolls there; unlike the other overload, it
		/// does not invalidate.
		/// </summary>
		private void ScrollToCaret(int index)
		{
			azc.Document.SetSelection(index, index);
			azc.View.SetDesiredColumn();
			azc.ScrollToCaret();
		}

		/// <summary>
		/// Ensures non-empty text ends with the document's line ending before appending, so "abc"
		/// becomes "abc", a line ending, then the new text.
		/// </summary>
		private void AppendText(string inText)
		{
			int index = azc.Document.Length;
			if (index > 0 && !azc.Document.Text.EndsWith(azc.Document.EolCode))
			{
				azc.Document.Replace(azc.Document.EolCode, index, index);
				index = azc.Document.Length;
			}
			azc.Document.Replace(inText, index, index);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The editor is added before the toolbar, so the fill-docked editor takes
		/// the space left under the top-docked toolbar.
		/// </summary>
		private void InitializeComponent()
		{
			FontInfo fontInfo1 = new FontInfo();
			ts = new ToolStrip();
			azc = new Sgry.Azuki.WinForms.AzukiControl();
			SuspendLayout();
			// 
			// ts
			// 
			ts.CanOverflow = false;
			ts.GripStyle = ToolStripGripStyle.Hidden;
			ts.Location = new Point(0, 0);
			ts.Name = "ts";
			ts.Size = new Size(500, 25);
			ts.Stretch = true;
			ts.TabIndex = 0;
			// 
			// azc
			// 
			azc.AllowDrop = true;
			azc.BackColor = Color.FromArgb(255, 250, 240);
			azc.BorderStyle = BorderStyle.None;
			azc.Cursor = Cursors.IBeam;
			azc.Dock = DockStyle.Fill;
			azc.DrawingOption = (DrawingOption)568;
			azc.DrawsFullWidthSpace = false;
			azc.DrawsTab = false;
			azc.FirstVisibleLine = 0;
			azc.Font = new Font("MS UI Gothic", 9F);
			fontInfo1.Name = "MS UI Gothic";
			fontInfo1.Size = 9;
			fontInfo1.Style = FontStyle.Regular;
			azc.FontInfo = fontInfo1;
			azc.ForeColor = Color.Black;
			azc.Location = new Point(0, 25);
			azc.Name = "azc";
			azc.ScrollPos = new Point(0, 0);
			azc.ShowsDirtBar = false;
			azc.ShowsHScrollBar = false;
			azc.Size = new Size(500, 175);
			azc.TabIndex = 1;
			azc.ViewType = ViewType.WrappedProportional;
			azc.ViewWidth = 500;
			// 
			// InfoEditorPanelClass
			// 
			AutoScaleMode = AutoScaleMode.None;
			Controls.Add(azc);
			Controls.Add(ts);
			Name = "InfoEditorPanelClass";
			Size = new Size(500, 200);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
