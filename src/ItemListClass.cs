/*
 * Shows the children of one FavNode folder (nowNode) as list rows and turns clicks, keys, drags
 * and drops into changes on that node tree. DispFolder builds one ListViewItem per child, tags it
 * with its node and sets node.list back to the item; later sorting, moving and selection rely on
 * both links and on row order matching child order. Setup must run before anything else, because
 * it creates the tooltip, sorter, drag tracker and drop menu. Moves, copies, trash and delete all
 * go through MoveItems. Window-level work such as tree updates, title display and opening URLs is
 * passed to the host through events.
 */
using LitJson;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Collections.Generic;

namespace iCBM3
{
	// ItemListClass
	//
	public class ItemListClass : ListViewEx {

		/// <summary>
		/// Win32 list-view and header-control message constants. SetSortIcons uses them to read a
		/// column header's format flags, then rewrite only the sort-arrow bits.
		/// </summary>
		private const int HDI_FORMAT  = 0x04;
		private const int HDF_LEFT    = 0x00;
		private const int HDF_STRING  = 0x4000;
		private const int HDF_SORTUP  = 0x0400;
		private const int HDF_SORTDOWN= 0x0200;
		private const int LVM_GETHEADER = 0x1000 + 31;
		private const int HDM_GETITEM = 0x1200 + 11;
		private const int HDM_SETITEM = 0x1200 + 12;

		/// <summary>
		/// Matches the Win32 HDITEM layout for the header messages. SetSortIcons only sets mask to
		/// HDI_FORMAT, so fmt is the only field read and written.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			public struct HDITEM {
				public int   mask;
				public int   cxy;
				[MarshalAs(UnmanagedType.LPTStr)]
				public string pszText;
				public IntPtr hbm;
				public int   cchTextMax;
				public int   fmt;
				public int   lParam;
				public int   iImage;
				public int   iOrder;
			};

		// Win32 API
		//
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
			extern private static IntPtr SendMessage(IntPtr Handle,UInt32 Msg,IntPtr wParam,IntPtr lParam);

		/// <summary>
		/// Uses the same SendMessage entry point but passes HDITEM by ref. The header control can
		/// then fill it on HDM_GETITEM and read it back on HDM_SETITEM.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
			extern private static IntPtr SendMessageITEM(IntPtr Handle,int msg,IntPtr wParam,ref HDITEM lParam);


		/// <summary>
		/// Created in InitializeComponent and released in Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//Disposeメソッドのオーバーライド
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose. The base class is
			// disposed in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		// Initialize Component
		//
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// These events are raised directly with no null check. Any path that raises one needs a
		/// handler attached before it runs.
		/// </summary>
		public event FavNodeEventHandler	DispTitle;
		public event StringEventHandler		DispListCount2;
		public event NoArgsEventHandler		SaveInfo;
		public event FavNodeEventHandler	ChangTitle;
		public event FavNodeEventHandler	ChangeInfo;
		public event InlineEditEventHandler	InlineEdit;
		public event NoArgsEventHandler		EnableAll;
		public event RetBooleanEventHandler	EnableAutoFocus;
		public event BooleanEventHandler	SetAutoFocus;
		public event FavNodeEventHandler	UpdateTree;
		public event FavNode2EventHandler	SelectTree;
		public event SelectPathEventHandler	SelectPath;
		public event SelectPathBEventHandler	SelectPathB;
		public event BooleanEventHandler		SetEnableSelect;
		public event StringEventHandler			DispError;
		public event StringEventHandler			DispBreak;
		public event SearchEventHandler			Search;
		public event OpenURLWith2EventHandler	OpenURLWith2;
		public event OpenURLWith3EventHandler	OpenURLWith3;
		public event OpenURLWith4EventHandler	OpenURLWith4;
		public event FavNodeEventHandler		OpenAppFile;
		public event NoArgsEventHandler			MinimizeWindow;
		public event DoPostActionEventHandler	DoPostAction;

		/// <summary>
		/// Only creates the component container. Setup must follow before the control is used.
		/// </summary>
		public ItemListClass()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
		}

		// variables
		//
		MainWindow		mWin;
		/// <summary>
		/// nowNode is the folder on display and the parent of every row. sorter keeps the active
		/// header sort column and order. tracker draws the drop-position marker during drags.
		/// </summary>
		FavNode			nowNode;
		DisplayHistory	history;
		FavNodeComparer	sorter;
		DragListItemTracker	tracker;
		ContextMenuStrip	dragMenu;
		ToolTipEx			tooltip;
		ListViewToolTipHelper	helper;

		// Setup
		//
		public void Setup( MainWindow inWin, DisplayHistory inHist ) {
			// Every helper the drag, hover and appearance code dereferences is created here.
			// Calling those paths before Setup fails.
			SmallImageList			= ImageList32.IconList;
			tooltip				= new ToolTipEx( this );
			helper				= new ListViewToolTipHelper( this );
			sorter				= new FavNodeComparer();
			tracker				= new DragListItemTracker( this );
			dragMenu			= MenuTool.NewDragMenu( new EventHandler(OnDragMenuClick) );
			dragMenu.Closed		+= new ToolStripDropDownClosedEventHandler( OnDragMenuClosed );
			this.ContextMenuStrip = new ContextMenuStrip();
			mWin				= inWin;
			history				= inHist;
			this.Tag			= DropType.link;

		}

		// SetupAppearance
		//
		public void SetupAppearance() {
			// Reapplies the appearance settings to the control and to every existing row, so rows
			// need not be rebuilt.
			GridLines	= AppearanceTool.list_grid;
			this.ForeColor	= AppearanceTool.item_normal;
			this.Font			= AppearanceTool.GetFont( null );
			tooltip.Font		= new Font(AppearanceTool.GetFontName( AppearanceTool.tooltip_font_name ), AppearanceTool.GetFontSize( AppearanceTool.tooltip_font_size ));

			if (nowNode != null) {
				// Unknown-type folders get the alternate background, the same rule DispFolder
				// uses.
				this.BackColor	= (nowNode.type == FavType.Unknown ? AppearanceTool.list_bg2 : AppearanceTool.list_bg1 );

				foreach (ListViewItem myItem in this.Items) {
					FavNode node = (FavNode)myItem.Tag;
					// Separator rows only take the separator background. Other rows take the font
					// and color that AppearanceTool gives for their node.
					if (node.type == FavType.Seperator) {
						myItem.BackColor		=  AppearanceTool.item_sep;
					} else {
						myItem.ForeColor	= AppearanceTool.GetColor( node );
						myItem.Font			= AppearanceTool.GetFont( node );
					}
				}
			}
			tracker.SetupAppearance();
		}

		// StoreLastState
		//
		public string StoreLastState() {
			// Writes one list path per selected node, one per line; Trim drops the final newline.
			// With nothing selected it returns an empty string.
			if (this.SelectedItems.Count > 0) {
				StringBuilder b		= new StringBuilder();
				foreach (FavNode node in SelectedNodes) {
					b.AppendLine( FavTool.CreateListPath(node) );
				}
				return b.ToString().Trim();
			}
			return "";
		}

		// properties
		//
		public FavNode	NowNode {
			get {
				return nowNode;
			}

			set {
				nowNode	= value;
			}
		}

		public FavNode SelectedNode {
			get {
				// Returns the first selected row's node, or null when nothing is selected.
				if (this.SelectedItems.Count > 0) return (FavNode)SelectedItems[0].Tag;
				return null;
			}
		}

		public FavNode[] SelectedNodes {
			get {
				// Returns null, not an empty array, when nothing is selected. Callers check for
				// null.
				if (this.SelectedItems.Count > 0) {
					List<FavNode> list	= new List<FavNode>();
					foreach ( System.Windows.Forms.ListViewItem item in this.SelectedItems) {
						list.Add( (FavNode)item.Tag );
					}
					return list.ToArray();
				}
				return null;
			}
		}

		public int SelectedIndex {
			get {
				// Returns -1 when nothing is selected.
				if (SelectedItems.Count > 0) return SelectedItems[0].Index;
				return -1;
			}
		}

		/// <summary>
		/// A left-button drag starts as Move; any other button starts as All, which makes
		/// OnDragDrop show the drop menu. One bookmark node cancels the whole drag with an error.
		/// Any node that cannot move lowers the effect to Copy. Example: a left drag of one movable
		/// and one unmovable node returns Copy.
		/// </summary>
		public DragDropEffects BeforeDragDrop(MouseButtons inButton, FavNode[] inNodes) {
			DragDropEffects	result	=
				(inButton == MouseButtons.Left ? DragDropEffects.Move : DragDropEffects.All);
			foreach ( FavNode node in inNodes ) {
				if (node.IsBookmark) {
					DispError( "ブックマーク項目を含むので移動・コピーできません" );
					return DragDropEffects.None;
				}
				if (!node.EnableMove) {
					result	= DragDropEffects.Copy;
				}
			}
			return result;
		}

		/// <summary>
		/// A drop is allowed when the parent can take new children, or when it sits under the trash
		/// and is not a feed. Dragged nodes are then refused if the target is one of them, or if
		/// the parent lies under one of them. This keeps a folder from being dropped into itself.
		/// Data that is not FavNode[] only needs the parent check.
		/// </summary>
		public void EnableDrop( FavNode target, FavNode parent, DragEventArgs e) {
			bool	flag		= false;
			if (parent != null) {
				if (parent.EnableCreate || (parent.GrandParent.type==FavType.Trash && parent.type != FavType.Feed)) {
					flag		= true;
					if (e.Data.GetDataPresent( typeof( FavNode[] ) )) {
						foreach (FavNode node in (FavNode[])e.Data.GetData( typeof(FavNode[]) )) {
							if (node == target) {
								flag	= false;
								break;
							}
							if (parent.IsChildOf( node )) {
								flag	= false;
								break;
							}
						}
					}
				}
			}

			e.Effect	= flag ? e.AllowedEffect : DragDropEffects.None;
		}

		/// <summary>
		/// With ghost images on, it draws the selected rows near the pointer into a bitmap and
		/// drags that image. Otherwise it starts a plain drag. Exceptions are recorded and shown,
		/// not thrown.
		/// </summary>
		protected override void OnItemDrag( ItemDragEventArgs e ) {
			try {
				DragDropEffects	effect = BeforeDragDrop( e.Button, this.SelectedNodes );
				if (effect != DragDropEffects.None) {

					if (AppearanceTool.item_gstimg) {
						DragTool.DragImageList.Images.Clear();

						// Only rows within draw_image_height of the pointer, above or below, are
						// drawn. Each rectangle starts at the pointer's X, so the image begins at
						// the pointer.
						Point p	= this.PointToClient( Control.MousePosition );
						Rectangle r = new Rectangle();
						foreach (ListViewItem item in this.SelectedItems) {
							int y	= p.Y - item.Bounds.Y;
							if (y >= - AppearanceTool.draw_image_height && y <= AppearanceTool.draw_image_height ) {
								Rectangle r1	= new Rectangle( p.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height );
								r		= r.IsEmpty ? r1 : Rectangle.Union( r, r1 );
							}
						}
						// Widens the area by one icon, then clips it to a box that starts
						// draw_image_height above the pointer. Example: pointer (100,50) and
						// draw_image_height 30 give a box whose top is at 20.
						r.Width	+= SystemInformation.SmallIconSize.Width;
						r.Intersect( new Rectangle( p.X, p.Y - AppearanceTool.draw_image_height, AppearanceTool.drag_image_width, AppearanceTool.drag_image_height ) );
						if (r.Width > 0 && r.Height > 0) {
							// The image list's size is set to the bitmap's size before the bitmap
							// is added, so the image is stored at full size.
							Bitmap b	= new Bitmap( r.Width, r.Height );
							DragTool.DragImageList.ImageSize	= b.Size;

							Graphics g	= Graphics.FromImage( b );
							SolidBrush	brush1	= new SolidBrush( Color.FromKnownColor(KnownColor.Highlight) );
							SolidBrush	brush2	= new SolidBrush( Color.FromKnownColor(KnownColor.HighlightText) );
							foreach (ListViewItem item in this.SelectedItems) {
								// Uses the same row filter as the first pass. Each row is placed
								// relative to the bitmap's top: highlight fill, then icon, then
								// text shifted right by the icon width plus 2 pixels. Separators
								// get a fixed label.
								int	h	= p.Y - item.Bounds.Y;
								if (h >= - AppearanceTool.draw_image_height && h <= AppearanceTool.draw_image_height ) {
									int	y	= item.Bounds.Y - r.Y;
									g.FillRectangle( brush1, 0, y, r.Width, item.Bounds.Height-1 );
									Point	z	= new Point( 0, y+AppearanceTool.item_margin_y );
									if (item.ImageIndex >= 0)
										g.DrawImage( this.SmallImageList.Images[item.ImageIndex], z );
									z.Offset( SystemInformation.SmallIconSize.Width + 2, -AppearanceTool.item_margin_y );
									g.DrawString( ((FavNode)item.Tag).type==FavType.Seperator ? "セパレータ" : item.Text, item.Font, brush2, z );
								}
							}
							DragTool.DragImageList.Images.Add( b );
							g.Dispose();

							// The hotspot is the pointer's offset inside the image, so the image
							// stays where the rows were grabbed. DoDragDrop blocks until the drop
							// ends, and only then is the drag image ended. An empty area or a
							// failed BeginDrag shows an error instead of dragging.
							if (DragTool.ImageList_BeginDrag(DragTool.DragImageList.Handle, 0, p.X - r.X, p.Y - r.Y)) {
								b.Dispose();
								this.DoDragDrop( this.SelectedNodes,effect );
								DragTool.ImageList_EndDrag();
								return;
							}
						}
						DispError( "ドラッグできません" );

					}	// AppearanceTool.item_gstimg

					else {
						this.DoDragDrop( this.SelectedNodes,effect );
					}
				}
			}
			catch (Exception ex) {
				FileTool.RecordAndDispError( ex );
			}
		}

		protected override void OnDragEnter ( DragEventArgs drgevent ) {
			// Shows the drag image over this control as the drag enters it.
			DragTool.ImageDragEnter();
			base.OnDragEnter (drgevent);
		}

		protected override void OnDragOver (DragEventArgs drgevent) {
			// Nothing is updated unless the main window accepts this drag. With offset 0 the row
			// under the pointer is the drop parent (dropping into it). Any other offset, or empty
			// space, makes the shown folder the parent.
			if (mWin.EnableDrag(drgevent)) {
				Point			pos;
				int				offset;
				ListViewItem	other	= tracker.GetTargetListItem( drgevent, out pos );
				if (tracker.IsOtherListItem( other,pos, out offset)) {
					if (other != null) {
						FavNode	parent	= (FavNode)other.Tag;
						EnableDrop( parent, offset!=0 ? nowNode : parent, drgevent );
					}
					else
						EnableDrop( null, nowNode, drgevent );

					tracker.UpdateTracking( other, offset );
				}
			}
		}

		protected override void OnQueryContinueDrag ( QueryContinueDragEventArgs qcdevent ) {
			// Moves the drag image along with the pointer while the drag runs.
			DragTool.ImageDragMove();
		}

		/// <summary>
		/// Does not call the base method, so GiveFeedback handlers attached to this control are not
		/// raised.
		/// </summary>
		protected override void OnGiveFeedback( GiveFeedbackEventArgs gfbevent ) {
		}

		protected override void OnDragLeave( EventArgs e ) {
			tracker.StopTracking();
		}
		/// <summary>
		/// For node drags, an All effect (non-left button) saves the event args in dragMenu.Tag and
		/// shows the menu. The chosen item calls this method again with a concrete effect.
		/// Otherwise the nodes are moved or copied at once.
		/// </summary>
		protected override void OnDragDrop (DragEventArgs drgevent) {
			tracker.StopTracking();
			DragTool.ImageDragLeave();
			Point			pos;
			ListViewItem	item	= tracker.GetTargetListItem( drgevent, out pos );
			if (drgevent.Data.GetDataPresent( typeof( FavNode[] ) )) {
				if (drgevent.Effect == DragDropEffects.All) {
					dragMenu.Tag	= drgevent;
					dragMenu.Show( this, pos );
				}
				else {
					int			offset;
					FavNode	parent;
					if (item != null) {
						offset	= tracker.GetTargetOffset( item, pos );
						parent	= (FavNode)item.Tag;
					}
					else {
						// A drop on empty space goes after the last node. An empty folder has no
						// last node, so the drop is ignored.
						offset	= 1;
						parent	= nowNode.LastNode;
						if (parent == null)
							return;
					}
					MoveItems( drgevent.Effect, CommandType.CommonID, parent, offset, (FavNode[])drgevent.Data.GetData( typeof(FavNode[]) ) );
				}
			}

			else {
				// External data is not added here. The target is stored in PrefTool for
				// DropNewItem to read, then the base raises DragDrop. Offset 0 drops into the
				// row's node; otherwise the index is the row's, plus one when below it. Example:
				// below row 3 gives index 4. drop_index -2 means append to the shown folder.
				PrefTool.drop_parent	= nowNode;
				PrefTool.drop_index		= -2;
				if (item != null) {
					int	offset	= tracker.GetTargetOffset( item, pos );
					if (offset == 0) {
						PrefTool.drop_parent	= (FavNode)item.Tag;
					}
					else {
						PrefTool.drop_index	= item.Index;
						if (offset > 0)
							PrefTool.drop_index++;
					}
				}
				base.OnDragDrop( drgevent );
			}
		}

		/// <summary>
		/// A menu item's Tag holds the chosen DragDropEffects. Calling OnDragDrop again with that
		/// effect takes the move branch, because the effect is no longer All. Items without a Tag
		/// cancel and clear the marker.
		/// </summary>
		private void OnDragMenuClick( object sender, EventArgs e ) {
			ToolStripMenuItem	item	= (ToolStripMenuItem)sender;
			if (item.Tag != null) {
				DragEventArgs	z	= (DragEventArgs)dragMenu.Tag;
				z.Effect	= (DragDropEffects)item.Tag;
				OnDragDrop( z );
				dragMenu.Tag	= null;
			}
			else
				tracker.StopTracking();
		}

		private void OnDragMenuClosed( object sender, ToolStripDropDownClosedEventArgs e ) {
			// When the menu closes for any reason other than an item click, the marker is cleared
			// here. A clicked item is handled in OnDragMenuClick.
			if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
				tracker.StopTracking();
		}

		/// <summary>
		/// Last hovered column for the tooltip, -1 when none. OnMouseHover compares against it.
		/// </summary>
		private int	prevColumn	= -1;
		protected override void OnColumnClick( ColumnClickEventArgs e ) {
			base.OnColumnClick (e);
			// The root folder is never sorted. With the second WinAPI.ModifierKeysPressed flag
			// set, a fixed string key goes to the sorter instead of the clicked column index.
			if (nowNode.type != FavType.Root) {
				if (WinAPI.ModifierKeysPressed[1])
					DispSort( "xxxx" );
				else
					DispSort( e.Column );
			}
		}

		protected override void OnAfterLabelEdit ( LabelEditEventArgs e ) {
			// The edit is always cancelled so the ListView does not write the text itself.
			// node.Display redraws the row from the node instead. A null or empty label, as when
			// the user cancels, keeps the old title.
			e.CancelEdit		= true;
			FavNode	node	= (FavNode)this.Items[e.Item].Tag;
			if ((e.Label!=null) && (e.Label.Length>0)) {
				node.title	= e.Label;
				node.Edit();
			}
			// Turns editing off again and reports the end of editing, which pairs with
			// InlineEdit(false) in EditTitle.
			LabelEdit				= false;
			node.Display();
			InlineEdit( this, true );
		}

		protected override void OnKeyPress( KeyPressEventArgs e ) {
			// Digits 1 to 9 are swallowed here so they do not trigger the list's type-ahead
			// search. OnKeyUp uses them to change icons.
			if (e.KeyChar >= '1' && e.KeyChar <= '9')
				e.Handled	= true;
		}

		protected override void OnKeyDown( KeyEventArgs e ) {
			// Enter opens the selection only with no modifier keys and the main window active. The
			// window is minimized only when OpenURLWith reports that items were opened.
			if (	e.Modifiers				== Keys.None &&
				mWin					== Form.ActiveForm &&
				e.KeyCode				== Keys.Enter &&
				OpenURLWith(SelectedNodes) )
				MinimizeWindow();
		}

		// OnKeyUp
		//
		protected override void OnKeyUp( KeyEventArgs e ) { 
			if (e.Modifiers == Keys.None && mWin==Form.ActiveForm) {

				// Navigation keys move the selection, so the title, info and buttons are refreshed
				// after the key is released.
				switch (e.KeyCode) {
				case Keys.PageUp		:
				case Keys.PageDown	:
				case Keys.End		:
				case Keys.Home		:
				case Keys.Up		:
				case Keys.Down		:
					ChangeTitleInfoAndButton();
					break;

				default				: {
					int	type	= -1;
					// Digits 1 to 9 from the top row or the keypad map to icon types 0 to 8.
					// Example: D3 gives type 2.
					if ((e.KeyCode >= Keys.D1) && (e.KeyCode <= Keys.D9))
						type	= (int)e.KeyCode - (int)Keys.D1;
					else if ((e.KeyCode >= Keys.NumPad1) && (e.KeyCode <= Keys.NumPad9))
						type	= (int)e.KeyCode - (int)Keys.NumPad1;
					if (type>=0) {
						FavNode[] nodes	= SelectedNodes;
						if (nodes != null)
							FavTool.ChangeIcons( nodes, type );
					}
				} break;
				}
			}
		}

		/// <summary>
		/// Together with prevColumn, remembers what the tooltip was last decided for, so repeated
		/// hovers over the same cell do not show it again.
		/// </summary>
		ListViewItem	prevItem	= null;
		protected override void OnMouseHover( EventArgs e ) {
			base.OnMouseHover (e);
			if (EnableAutoFocus() && !Focused)
				this.Focus();
			Point	pos	= PointToClient( Control.MousePosition );
			ListViewItem	pItem	= GetItemAt( pos.X, pos.Y );
			if (pItem != null) {
				int	column	= HoverColumnIndex( pItem, pos );
				// Column 0 is always checked again, because moving between the icon and the label
				// within that column switches the tooltip on or off.
				if (column == 0 || pItem != prevItem || column != prevColumn) {
					bool	hide	= false;
					// The first column shows the node's tooltip only over its icon area. Other
					// columns show their text only when it does not fit. Hiding resets the column
					// to -1, so the next hover decides again.
					if (column == 0) {
						if (!IconAreaContains( pItem, pos))
							hide	= true;
						else if (pItem != prevItem || prevColumn != 0) {
							FavNode	pNode	= (FavNode)pItem.Tag;
							tooltip.ShowToolTip( pos, FavTool.GetToolTipContents( pNode, true ) );
						}
					}
					else if (column != -1) {
						if (VisibleColumn(pItem.SubItems[column]))
							hide	= true;
						else
							tooltip.ShowToolTip( pos, new ToolTipExContent[] {new ToolTipExContent( ToolTipExContentType.Text, pItem.SubItems[column].Text )} );
					}
					else
						hide	= true;

					if (hide) {
						tooltip.HideToolTip();
						column	= -1;
					}
					prevItem	= pItem;
					prevColumn	= column;
				}
			}
		}

		protected override void OnMouseLeave( EventArgs e ) {
			// Leaving the control clears the hover state, so the next hover starts fresh.
			base.OnMouseLeave (e);
			tooltip.HideToolTip();
			prevItem	= null;
			prevColumn	= -1;
		}

		/// <summary>
		/// Holds the click count from the last MouseDown, so OnMouseUp can tell a single click from
		/// a double click.
		/// </summary>
		int	clicks	= 0;

		protected override void OnMouseDown (MouseEventArgs e) {
			clicks	= e.Clicks;
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			// A single click refreshes the title and info, and asks for auto focus. A double click
			// opens folders always. Other nodes open only while launch_omit_doubleclick is off;
			// otherwise an error is shown. Only the first selected node is checked, but all
			// selected nodes are passed on. Other click counts do nothing.
			switch (clicks) {
			case 1:
				this.ChangeTitleInfoAndButton();
				this.SetAutoFocus( true );
				tooltip.HideToolTip();
				break;

			case 2:
				FavNode[] node;
				if ((node=this.SelectedNodes) != null) {
					if (node[0].IsFolder) {
						OpenURLWith(node);
					}
					else {
						if (!PrefTool.launch_omit_doubleclick)
							OpenURLWith(node);
						else
							DispError( "現在，ダブルクリック操作は無効になっています" );
					}
				}
				break;
			}
		}

		private int HoverColumnIndex( ListViewItem inItem, Point inP ) {
			// Scans from the last column down, so a later column's bounds take priority over
			// column 0. Returns -1 when the point is in no column.
			for (int i=inItem.SubItems.Count-1; i>=0; i--) {
				if (inItem.SubItems[i].Bounds.Contains( inP ))
					return i;
			}
			return -1;
		}

		private bool IconAreaContains( ListViewItem inItem, Point inP ) {
			// The icon area is the 20 pixels to the right of the row's left edge.
			return (inP.X>inItem.Bounds.Left && inP.X<=inItem.Bounds.Left+20);
		}

		private bool VisibleColumn( ListViewItem.ListViewSubItem subItem ) {
			// Returns true when the text fits in the sub-item. When the sub-item runs more than 16
			// pixels past this.Bounds.Right, the overflow is taken off its width. Example: width
			// 100 and right 500 against a control right of 450 give 66. A 70-pixel text is more
			// than 68, so it does not fit and the tooltip shows.
			bool	result	= true;
			using (Graphics g = this.CreateGraphics()) {
				SizeF	width	= g.MeasureString( subItem.Text, this.Font );
				int	margin	= subItem.Bounds.Width;
				if (subItem.Bounds.Right > this.Bounds.Right + 16) {
					margin	-= subItem.Bounds.Right - this.Bounds.Right - 16;
				}
				if ((int)width.Width > margin + 2)
					result	= false;
			}
			return result;
		}

		// DispFolder
		//
		public void DispFolder( FavNode inNode, FavNode[] hotNodes, int topIndex ) {
			// Clears the back-links on the old folder's children, so their stale rows are no
			// longer reached through node.list.
			if (nowNode != null && nowNode.child.Count > 0) {
				foreach (FavNode child in nowNode.child) {
					child.list	= null;
				}
			}

			if (inNode != null) {
				// Saves the current selection and top row into the current history entry before
				// switching.
				if (history.NowData != null) {
					history.NowData.HotNodes	= SelectedNodes;
					history.NowData.TopIndex	= TopItem==null ? -1 : TopItem.Index;
				}

				DispTitle( inNode );
				Color	col	= inNode.type != FavType.Unknown ? AppearanceTool.list_bg1 : AppearanceTool.list_bg2;
				if (this.BackColor != col)
					this.BackColor	= col;
				ResetSort();

				BeginUpdate();
				// topIndex 0 or more scrolls to that child. -2 selects the first hot node in this
				// folder, and -1 the last one. Any other value, or an out-of-range index, is
				// turned into -1.
				if (inNode.child.Count > 0) {
					SortItems( inNode, Macros.GetString( inNode.comment, MacroKey.sort, null ) );

					ListViewItem[]	items	= new ListViewItem[inNode.child.Count];
					for (int i = 0; i < items.Length; i++)
						items[i]	= NewItem( inNode.child[i], inNode );
					this.Items.Clear();
					this.Items.AddRange( items );

					FavNode	target	= null;
					if (topIndex >= 0 && topIndex <= inNode.LastIndex)
						target		= inNode[topIndex];
					else {
						if (hotNodes != null) {
							if (topIndex == -2)
								target	= Array.Find( hotNodes, delegate( FavNode h ){ return inNode.child.Contains( h ); } );
							else if (topIndex == -1)
								target	= Array.FindLast( hotNodes, delegate( FavNode h ){ return inNode.child.Contains( h ); } );
						}
						topIndex	= -1;
					}

					if (target == null) {
						// With no target, the folder's select macro decides. By default it is 0
						// (the first child) when selected_lists_first is on and the folder is not
						// a feed, otherwise -4 (nothing). -3 picks the last child. For feeds, -1
						// and -2 pick the new or unread child with the smallest modified value; on
						// a tie the later child wins.
						int	key	= Macros.GetInt32( inNode.comment, MacroKey.select, PrefTool.selected_lists_first && inNode.type != FavType.Feed ? 0 : -4 );
						switch (key) {
							case -3	: target = inNode.LastNode; break;
							case -2	:
							case -1	:
								if (inNode.type == FavType.Feed) {
									foreach (FavNode node in inNode.child) {
										if ((key==-1 && !node.IsNew) || (key==-2 && !node.IsUnread))
											continue;
										if (target == null || node.modified.CompareTo( target.modified ) <= 0)
											target = node;
									}
								}
								break;
							case -4	: break;
							default	: if (key>=0 && key<this.Items.Count) target = inNode[key]; break;
						}
						if (target != null)
							hotNodes	= new FavNode[] {target};	// スクロール（表示位置復元）とターゲット選択の調整
						topIndex	= -1;
					}

					if (hotNodes != null && hotNodes.Length>0) {
						foreach (FavNode node in hotNodes) {
							// Only hot nodes with a row in this folder can be selected. Nodes
							// elsewhere have list set to null.
							if (node.list != null)
								node.list.Selected	= true;
						}
					}

					if (target != null) {
						// With an explicit index it first scrolls to the bottom, so the later
						// EnsureVisible scrolls back up and leaves the target near the top. When
						// the target is the last child, the bottom scroll already shows it.
						if (topIndex>0) {
							this.Items[this.Items.Count-1].EnsureVisible();
						}
						if (topIndex==-1 || target != inNode.LastNode) {
							target.list.EnsureVisible();
						}
					}
				}
				else {
					this.Items.Clear();
				}
				this.EndUpdate();

				// nowNode changes only after the rows are built, so the code above still reads the
				// old folder.
				nowNode	= inNode;
				this.history.Push( nowNode );
			}

			ChangeTitleInfoAndButton();
			this.Invalidate();
		}

		public void RefreshOnCheckedItem() {
			// Only re-runs Unknown-type views whose stored search command FavTool.IsCheckedItems
			// accepts.
			if (nowNode?.type==FavType.Unknown && nowNode?.store!=null && FavTool.IsCheckedItems(((SearchParameter)nowNode.store).Command) )
				RefreshFolder();
		}

		private void RefreshFolder() {
			if (nowNode != null) {
				if (nowNode.type != FavType.Unknown) {
					// A normal folder is shown again with -2, so the first still-present selected
					// node is selected again. Unknown-type views run their search again through
					// SelectPathB.
					DispFolder(nowNode, SelectedNodes, -2);
				}
				else if (nowNode.store != null)
				{
					SearchParameter param	= (SearchParameter)nowNode.store;
					SelectPathB( SearchTool.GetAliasPath(param), SelectedNodes, -2 );
				}
			}
		}

		// DispSort
		//
		public void DispSort( object inSort ) {
			// Folders with fewer than two children are not sorted. After SortItems reorders the
			// children, the existing rows are put back in the new order through node.list, so the
			// selection is kept.
			if (nowNode.child.Count > 1 && SortItems( nowNode, inSort ) ) {
				ListViewItem[]	items	= new ListViewItem[nowNode.child.Count];
				for (int i=0; i<items.Length; i++) {
					items[i]	= nowNode.child[i].list;
				}
				BeginUpdate();
					Items.Clear();
					Items.AddRange( items );
				EndUpdate();
				if (this.SelectedItems.Count>0)
					this.SelectedItems[0].EnsureVisible();
			}
		}

		// SortItems
		//
		private bool SortItems( FavNode inNode, object inSort ) {
			// A null key falls back to the sorter id stored for normal folders that have a parent.
			// Id 0, feeds, Unknown views and the root are left unsorted.
			if (inNode.InhibitFolder)
				return false;

			if (inSort == null) {
				if (inNode.parent!=null 
				&& (inNode.type!=FavType.Unknown && inNode.type!=FavType.Feed) ) {
					int	sid	= inNode.BookmarkInfo.sorter;
					if (sid != 0)
						inSort = sid.ToString();
					else
						return false;
				}
				else
					return false;
			}
			
			int	prevIndex	= sorter.Column;
			if (inSort.GetType()==typeof(string)) {
				sorter.SetAbsolute( (string)inSort );
			}
			else if (inSort.GetType()==typeof(int)) {
				bool[]	keys	= WinAPI.ModifierKeysPressed;
				// A column click with the first or third modifier key and a selection sorts only
				// the rows from the lowest to the highest selected index, unselected rows in
				// between included. The first key sorts ascending, the third descending. Example:
				// rows 2 and 5 selected gives Sort(2, 4). This depends on row order matching child
				// order.
				if (this.SelectedItems.Count>0 
				&& (keys[0] || keys[2]) ) {
					int minIndex	= int.MaxValue;
					int maxIndex	= -1;
					foreach (ListViewItem item in this.SelectedItems) {
						if (item.Index < minIndex)
							minIndex	= item.Index;
						if (item.Index > maxIndex)
							maxIndex	= item.Index;
					}
					inNode.child.Sort( minIndex, maxIndex-minIndex+1, new FavNodeComparer( (int)inSort, keys[0] ? SortOrder.Ascending : SortOrder.Descending ) );
					SortTree( inNode );
					ResetSort();
					return true;
				}
				else {
					sorter.Column	= (int)inSort;
				}
			}

			// The header arrows follow the sorter. The children are sorted and saved only when an
			// order is set.
			SetSortIcons( prevIndex, sorter.Column, sorter.Order );
			if (sorter.Order != SortOrder.None) {
				inNode.child.Sort( sorter );
				SortTree( inNode );
				return true;
			}

			return false;
		}

		// SortTree
		//
		private void SortTree( FavNode inNode ) {
			// Unknown-type views are never saved. The tree is refreshed only when a child folder
			// exists, and Edit marks the folder as changed.
			if (inNode.type != FavType.Unknown) {
				if (inNode.child.Exists(delegate( FavNode theNode ){ return theNode.IsFolder;} ) )
					this.UpdateTree( inNode );
				inNode.Edit();
			}
		}

		// ResetSort
		//
		private void ResetSort() {
			// Clears the arrow on the current column, then resets the comparer so no column is
			// sorted.
			SetSortIcons( sorter.Column, -1, SortOrder.None );
			sorter.Reset();
		}

		// SetSortIcons
		//
		private void SetSortIcons( int inPrev, int inNew, SortOrder inOrder ) {
			// Clears both arrow bits on the previous column, unless it is -1 or the same as the
			// new one. On the new column, Ascending sets the up arrow; any other order sets the
			// down arrow.
			IntPtr	header	= SendMessage( this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
			IntPtr	param1	= new IntPtr( inNew );
			IntPtr	param0	= new IntPtr( inPrev );

			HDITEM	item;

			if (inPrev != -1 && inPrev != inNew) {
				item			= new HDITEM();
				item.mask	= HDI_FORMAT;
				SendMessageITEM( header, HDM_GETITEM, param0, ref item );
				item.fmt	&= ~HDF_SORTUP;
				item.fmt	&= ~HDF_SORTDOWN;
				SendMessageITEM( header, HDM_SETITEM, param0, ref item );
			}

			if (inNew != -1) {
				item			= new HDITEM();
				item.mask	= HDI_FORMAT;
				SendMessageITEM( header, HDM_GETITEM, param1, ref item );
				if (inOrder == SortOrder.Ascending) {
					item.fmt	&= ~HDF_SORTDOWN;
					item.fmt	|= HDF_SORTUP;
				}
				else {
					item.fmt	&= ~HDF_SORTUP;
					item.fmt	|= HDF_SORTDOWN;
				}
				SendMessageITEM( header, HDM_SETITEM, param1, ref item );
			}
		}

		// NewItem
		//
		private ListViewItem	NewItem( FavNode inNode, FavNode pNode ) {
			// Columns are title, modified, visited, then the URL for plain items or the type name
			// for others, then added.
			ListViewItem	item	= new ListViewItem( new string[] {
				inNode.LabelTitle,
				FavTool.GetShortDateTime( inNode.modified ),
				FavTool.GetShortDateTime( inNode.visited ),
				inNode.type == FavType.Item ? inNode.url : FavTool.GetTypeName( inNode ),
				FavTool.GetShortDateTime( inNode.added )
			}, ImageList32.GetIconIndex( inNode ) );
			item.Font			= AppearanceTool.GetFont( inNode );
			item.ForeColor		= AppearanceTool.GetColor( inNode );
			if (inNode.type == FavType.Seperator)
				item.BackColor	= AppearanceTool.item_sep;

			item.Tag			= inNode;
			// The back-link lets the sort, move and selection code reach this row from its node.
			inNode.list			= item;

			// Icon index 0 means there is no specific icon. The icon linked to the url is
			// extracted, added to the shared list under the url, and its new last index is used.
			if (item.ImageIndex == 0) {
				Image	icon	= WinAPI.ExtractAssociatedIcon( inNode.url );
				if (icon != null) {
					ImageList32.IconList.Images.Add( inNode.url, icon );
					item.ImageIndex	= ImageList32.IconList.Images.Count-1;
				}
			}
			return item;
		}

		// DispItem
		//
		public void DispItem( FavNode inNode ) { 
			inNode.Display();
			// When a feed with a result has children shown in the current view, the whole view is
			// rebuilt so those rows are refreshed.
			if (inNode.result != FavResult.None && inNode.type == FavType.Feed && nowNode.child.Exists(delegate( FavNode theNode ){ return theNode.parent == inNode;} )) 
				RefreshFolder();
		}

		public void ChangeTitleInfoAndButton() {
			FavNode theNode = null;
			// Uses the selected node. With nothing selected it uses the current folder, unless it
			// is the root or an Unknown view; otherwise null. Buttons and the count are refreshed
			// every time.
			if ((theNode = this.SelectedNode) != null) {
				ChangTitle( theNode );
				ChangeInfo( theNode );
			}
			else if (nowNode != null && nowNode.type != FavType.Root && nowNode.type != FavType.Unknown) {
				ChangTitle( nowNode );
				ChangeInfo( nowNode );
			} else {
				ChangTitle( null );
				ChangeInfo( null );
			}
			EnableAll();
			DispListCount();
		}

		private void DispListCount() {
			// Shows the total and selected counts, for example 12 / 3.
			DispListCount2( this.Items.Count.ToString() + " / " + this.SelectedItems.Count.ToString() );
		}

		public int	AddListItem( FavNode inNode, FavNode parent, int index ) {
			// Index -1 with a selection in the shown folder inserts before the first selected row.
			// Any index still below 0 appends. Only the parent on display gets a row.
			if (index==-1 && SelectedItems.Count>0 && parent==nowNode)
				index	= SelectedItems[0].Index;
			if (inNode.type != FavType.Seperator)
				inNode.added	= DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss" );
			ListViewItem	item = null;
			if (index < 0) {
				parent.AddNode( inNode );
				if (this.nowNode == parent)
					item	= this.Items.Add( this.NewItem( inNode, this.nowNode ) );
			}
			else {
				parent.InsertNode( index, inNode );
				if (this.nowNode == parent)
					item	= this.Items.Insert( index, this.NewItem( inNode, parent ) );
			}
			if (inNode.IsFolder) {
				this.UpdateTree( parent );
			}
			if (this.nowNode == parent) {
				this.BeginUpdate();
				// MultiSelect is off while the new row is selected, so it ends up as the only
				// selection.
				this.MultiSelect	= false;
				item.Selected		= true;
				item.EnsureVisible();
				this.MultiSelect	= true;
				this.EndUpdate();
				ChangeTitleInfoAndButton();
				this.Focus();
			}
			else {
				// When the parent is not on display, the tree moves to it with the new node
				// selected, and -1 is returned.
				SelectTree( parent, new FavNode[] { inNode } );
			}
			parent.Edit();
			if (item == null)
				return -1;
			return item.Index;
		}

		public async void DropNewItem( Control control, object mode, string inTitle, object inURL ) {
			FavNode	parent;
			int	index;
			// Drops onto this list or the folder tree use the position OnDragDrop stored in
			// PrefTool. Other sources append to the shown folder, or to Scrap when it cannot take
			// new items.
			if (control is ItemListClass || control is FolderTreeClass) {
				parent		= PrefTool.drop_parent;
				index		= PrefTool.drop_index;
			}
			else {
				parent		= nowNode.EnableCreate ? nowNode : PrefTool.Scrap;
				index		= -2;
			}
			string title	= System.Web.HttpUtility.UrlDecode( inTitle );
			if (mode.GetType() == typeof(DropType)) {
				DropType	type	= (DropType)mode;
				// The title is URL-decoded once and the URL twice before use.
				string	url		= System.Web.HttpUtility.UrlDecode(System.Web.HttpUtility.UrlDecode((string)inURL));
				switch (type) {
					case DropType.feed:
						if (url.ToLower().EndsWith(".opml"))
						{
							var result	= await SoxTool.AsyncLoadOPML(url);
							if (result.Item1)
								CreateNewItem( FavType.OPML, parent, index, result.Item2.title, (result.Item2,result.Item3) );
						}
						else
						{
							var result	= await SoxTool.AsyncGetFeed(url);
							if (result.Item1)
								CreateNewItem( FavType.Feed, parent, index, result.Item2, result.Item3 );
						}
						break;

					case DropType.extract	:
						// The folder is built with its parent, filled by AsyncGetLink, and added
						// only when that succeeds.
						FavNode	target	= new FavNode( FavType.Folder, parent, "[抽出] " + title );
						if (await SoxTool.AsyncGetLink( url, target ) )
							AddListItem( target, target.parent, index );
						break;

					case DropType.link		:
						CreateNewItem( FavType.Item, parent, index, title, url ); break;

					case DropType.application	:
						CreateNewItem( FavType.App, parent, index, title, url ); break;

					case DropType.launch	:
						OpenURLWith3( BrowserFile.GetBrowserIndex( title ), new FavNode( FavType.Item, "", "", url ) ); break;

					case DropType.search	:
						Search( SearchTool.GetSearchMethod(title), url ); break;
				}
			}
			else {
				// A mode that is not a DropType is treated as a browser index and passed on with
				// the URL.
				OpenURLWith2( (int)mode, (string)inURL );
			}
		}

		public void CreateNewItem( FavType type, string title, object url ) {
			// Adds to the shown folder with index -1, so before the selected row.
			CreateNewItem( type, nowNode, -1, title, url );
		}

		public void	CreateNewItem( FavType type, FavNode parent, int index, string title, object url ) {
			EditItemWindow	dialog	= new EditItemWindow( parent, type, System.Web.HttpUtility.UrlDecode( title ), url );
			dialog.SelectTree	+= new FavNode2EventHandler( this.SelectTree );
			dialog.Owner	= mWin;
			if (dialog.ShowDialog() == DialogResult.OK) {
				// The dialog may move the node to another parent. The drop index then no longer
				// applies, so the node is appended.
				if (parent != dialog.mNode.parent)
					index	= -2;
				AddListItem( dialog.mNode, dialog.mNode.parent, index );

				// タグクラウドの更新
				if (Macros.HasPostAction( dialog.actions, PostAction.UpdateTagCloud))
					DoPostAction( dialog.actions, dialog.mNode );

				// When there are nodes from the dialog, checks start only after OK. On cancel
				// their parent links are cleared instead.
				if (dialog.cNodes != null && dialog.cNodes.Length>0)
					SoxTool.StartCheck( dialog.cNodes );
			}
			else if (dialog.cNodes != null && dialog.cNodes.Length>0) {
				foreach (FavNode node in dialog.cNodes ) {
					node.parent	= null;
				}
			}
			// The owner is cleared before the dialog is disposed.
			dialog.Owner	= null;
			dialog.Dispose();
		}

		public void CreateFolder() {
			// Starts inline editing on the new folder's row. When it is not shown, the index is -1
			// and EditTitle does nothing.
			EditTitle( AddListItem( new FavNode( FavType.Folder, "名称未設定" ), nowNode, -1 ) );
		}

		// InsertSeparator
		//
		public void InsertSeperator() {
			AddListItem( new FavNode( FavType.Seperator, "" ), nowNode, -1 );
		}

		public void PasteItem() {
			IDataObject	data	= Clipboard.GetDataObject();
			if (data.GetDataPresent(DataFormats.Text)) {
				// Only the first part returned by TextTool.Split2 is checked, and an item is made
				// only when it is a URL.
				string[]	pair	= TextTool.Split2( (string)data.GetData(DataFormats.Text), "\r\n" );
				if (SoxTool.IsURL( pair[0] ))
					CreateNewItem( FavType.Item, "名称未設定", pair[0] );
			}
		}
		private bool EditTitle( int index ) {
			bool		result	= true;
			// An index out of range edits nothing and returns true. The row text is set to the raw
			// title first, because the row may show a different label. Only an uneditable node
			// returns false.
			if (index>=0 && index<this.Items.Count) {
				FavNode	node	= (FavNode)this.Items[index].Tag;
				if (node.EnableEdit) {
					this.Items[index].SubItems[0].Text	= node.title;
					this.LabelEdit		= true;
					InlineEdit( this, false );
					this.Items[index].BeginEdit();
				}
				else {
					result	= false;
				}
			}
			return result;
		}
		// EditTitle
		public bool EditTitle() {
			return EditTitle( this.SelectedItems.Count>0 ? this.SelectedItems[0].Index : -1 );
		}

		//
		// SelectAllItems
		//
		public void SelectAllItems( bool mode ) {
			this.BeginUpdate();
			foreach (ListViewItem i in this.Items) {
				// mode true selects every row; false clears the selection.
				i.Selected	= mode;
			}
			this.EndUpdate();
			ChangeTitleInfoAndButton();
		}

		// MoveItems
		//
		//
		public void MoveItems( DragDropEffects effect, CommandType mode, FavNode target, int offset, FavNode[] srcNodes ) {
			// A null target deletes. Otherwise offset 0 makes target the destination folder, and
			// other offsets insert before (-1) or after (1) it in its parent. isLocal means the
			// destination is on display. fromTrash means the destination lies under the trash.
			SaveInfo();
			FavNode			pNode	= null;
			FavNode			cNode	= null;
			bool			isLocal	= false;
			bool			fromTrash	= false;
			if (target != null) {
				pNode		= offset==0 ? target : target.parent;
				if (pNode == null)
					return;
				cNode		= pNode.GrandParent;
				isLocal		= pNode == nowNode;
				fromTrash	= cNode.type == FavType.Trash;
			}

			FavNode	srcParent	= null;
			this.BeginUpdate();
			SetEnableSelect( false );

			List<FavNode>	dst	= new List<FavNode>();
			bool			hasFolder	= false;
			FavNode	dstNode;
			foreach ( FavNode node in srcNodes ) {
				// Trashing skips nodes already under the trash. Copying skips nodes that are or
				// contain feeds, and copies within the shown folder get a title prefix.
				if (mode==CommandType.MoveToTrash && node.GrandParent.type==FavType.Trash)
					continue;
				if (node.IsFolder)
					hasFolder	= true;
				ListViewItem	srcItem	= node.list;
				if (srcItem != null && srcItem.Selected && (effect==DragDropEffects.Move || isLocal))
					srcItem.Selected	= false;
				if (effect == DragDropEffects.Copy) {
					if (ExistsFeed(node))
						continue;
					dstNode		= node.Clone();
					if (isLocal && node.type!=FavType.Seperator)
						dstNode.title	= "[複製] " + dstNode.title;
					FavTool.RemoveTempTag( dstNode );
				}
				else {
					dstNode	= node;
					if (dstNode.GrandParent != cNode)
						FavTool.RemoveTempTag( dstNode );
					// When the shown folder itself moves, its old parent is kept so the view can
					// go there after a delete.
					if (dstNode == nowNode )
						srcParent	= dstNode.parent;

					dstNode.Remove();

					// In Unknown views, a trash or delete drops every row that is the node or lies
					// under it.
					if (nowNode.type == FavType.Unknown && (target==null || fromTrash)) {
						nowNode.child.RemoveAll( delegate( FavNode x) { return RemoveIncludedItem( x, dstNode ); } );
					}
					else if (srcItem != null) {
						srcItem.Remove();
					}
					if (dstNode.tree != null && dstNode.tree.TreeView != null)
						dstNode.tree.Remove();
				}
				dst.Add( dstNode );
			}
			SetEnableSelect( true );


			// 移動先がある場合、移動後のノードの表示を反映する
			if (dst.Count > 0) {
				if (target != null) {
					// 移動場所がゴミ箱の場合、ステータスをリセット
					if (fromTrash)
						 Database.SetStatus( dst.ToArray(), FavStatus.Reset );
					else {
						Database.SetStatus( dst.ToArray(), effect==DragDropEffects.Copy ? FavStatus.Copy : FavStatus.Move );
					}

					int	newIndex	= -1;
					if (offset != 0) {
						// The index is read after the removals, so moves within one folder use the
						// target's updated place. Example: target at 3 with offset 1 inserts at 4,
						// -1 inserts at 3, offset 0 appends. Each insert advances the index to
						// keep the source order.
						newIndex	= pNode.child.IndexOf( target );
						if (offset == 1)
							newIndex++;
					}
					else
						newIndex	= pNode.child.Count;
					foreach (FavNode node in dst) {
						pNode.InsertNode( newIndex, node );
						if (isLocal) {
							Items.Insert( newIndex, NewItem( node, pNode ) );
							Items[newIndex].Selected	= true;
						}
						newIndex++;
					}
					if (hasFolder)
						UpdateTree( pNode );
					if (isLocal && Macros.Exists( pNode.comment, MacroKey.sort ))
						DispSort( Macros.GetString( pNode.comment, MacroKey.sort, null ) );

					pNode.Edit();
				}
				// ゴミ箱から項目を削除して、ゴミ箱が項目を移動する場合
				else {
					// With no target, the nodes are marked removed. Moved folders are cleared from
					// history.
					Database.SetStatus( dst.ToArray(), FavStatus.Remove );
					if (hasFolder)
						history.ClearRemovedFolderData();
				}
			}
			this.EndUpdate();

			// After a move or copy, the result is shown locally or through the tree. Nothing done
			// gives an error built from the same verb.
			if (pNode != null) {
				if (dst.Count > 0) {
					if (isLocal) {
						dst[0].list.EnsureVisible();
						EnableAll();
					}
					else {
						SelectTree( pNode, dst.ToArray() );
					}
				}

				string verb;
				if (mode == CommandType.MoveToTrash)
					verb = "ゴミ箱に捨て";
				else
					verb = (effect==DragDropEffects.Copy ? "コピー" : "移動") + "し";

				int numCompleted = dst.Count;
				if (numCompleted > 0)
					DispBreak( String.Format("{0}項目を{1}ました", numCompleted, verb ) );
				else {
					if (mode == CommandType.MoveToTrash)	verb += "ることが";
					else									verb = verb.Substring( 0, verb.Length-1 );
					DispError( String.Format("選択項目は{0}できません", verb ) );
				}
			} else {
				// After a delete, the view goes to the old parent if the shown folder was removed.
				if (srcParent != null)
					SelectTree( srcParent, null );
				else
					ChangeTitleInfoAndButton();
			}
		}

		private bool ExistsFeed( FavNode inNode ) {
			// True for a feed, or for a folder holding a feed at any depth.
			bool result	= false;
			if (inNode.type == FavType.Feed)
				result	= true;
			else if (inNode.IsFolder)
				result	= inNode.child.Exists(delegate( FavNode theNode ){ return ExistsFeed(theNode);} );
			return result;
		}
		private bool RemoveIncludedItem( FavNode x, FavNode y ) {
			// Used as a RemoveAll test: true when x is y or lies anywhere under y. As a side
			// effect it removes x's row.
			if (x == y) {
				ListViewItem item = x.list;
				if (item != null)
					item.Remove();
				return true;
			} else if (y.IsFolder) {
				foreach (FavNode node in y.child) {
					if (RemoveIncludedItem( x, node ))
						return true;
				}
			}
			return false;
		}

		// RemoveItems
		//
		public void RemoveItems( CommandType mode, FavNode[] inNodes ) {
			// Trashing appends into the trash with offset 0. Other modes pass no target, so the
			// nodes are deleted.
			MoveItems( DragDropEffects.Move, mode, mode == CommandType.MoveToTrash ? PrefTool.Trash : null, 0, inNodes );
		}

		// EmptyTrash
		//
		public void EmptyTrash() {
			// When viewing inside the trash, the view moves to the trash root first. The children
			// are copied to an array, because removal changes the list.
			if (this.nowNode.GrandParent.type == FavType.Trash)
				SelectTree( PrefTool.Trash, null );
			RemoveItems( CommandType.EmptyTrash, PrefTool.Trash.child.ToArray() );
		}

		private bool OpenURLWith( FavNode[] inNodes ) {
			// Items are collected and opened together; apps open one by one. An alias or folder
			// navigates and returns false at once, so items collected before it are not opened.
			// Example: an item followed by a folder only navigates. Returns true only when items
			// were opened.
			if (inNodes != null) {
				List<FavNode>	items		= new List<FavNode>();
				foreach (FavNode node in inNodes) {
					switch (node.type) {
					case FavType.Item	: items.Add( node ); break;
					case FavType.App	: OpenAppFile( node ); break;
					case FavType.Alias: this.SelectPath( node.url, null ); Database.SetStatus( node, FavStatus.Visit ); return false;
					default				: if (node.IsFolder) { SelectTree( node, null ); return false; } break;
					}
				}
				if (items.Count > 0) {
					OpenURLWith4( -1, items.ToArray() );
					return true;
				}
			}
			return false;
		}
	}

}
