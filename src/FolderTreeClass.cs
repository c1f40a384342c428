/*
 * A TreeView that mirrors the folder nodes under PrefTool.Root, linking each FavNode to its
 * TreeNode through FavNode.tree and TreeNode.Tag. Setup must run before the control is used,
 * because the drag tracker, tooltip and drop menu are created there and other handlers use them
 * without checks. Selections made programmatically or by the user go through SelectTree, which
 * sets enableSelect to false while it works so that the AfterSelect it triggers does not recurse,
 * and which reports what to display through the DispFolder, ChangeTab and ClearSelectTagCloud
 * events. Drag and drop asks the host for effects through BeforeDragDrop, EnableDrop and
 * MoveItems, and uses the tracker to find the target node and offset. StoreLastState writes
 * expanded folders as path lines, which DispRoot reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace iCBM3
{
	//=============================================================
	// TreeView: フォルダ表示機能
	//=============================================================
	public class FolderTreeClass : TreeViewEx
	{
		//=========================================================
		// IDisposable
		//=========================================================
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Frees the component container only on an explicit dispose; the base class handles the
		/// window itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		//=========================================================
		// Event Handler
		//=========================================================
		public event InlineEditEventHandler InlineEdit;
		/// <summary>
		/// Every event declared here is invoked directly, with no null check, so the host must
		/// subscribe to each one before the action that raises it.
		/// </summary>
		public event RetBooleanEventHandler EnableAutoFocus;
		public event IntegerEventHandler ChangeTab;
		public event NoArgsEventHandler ClearSelectTagCloud;

		/// <summary>
		/// The returned effect decides whether a drag starts at all; None cancels it.
		/// </summary>
		public event BeforeDragDropEventHandler BeforeDragDrop;
		/// <summary>
		/// Receives the node under the cursor, the folder that would receive the items, and the
		/// drag arguments.
		/// </summary>
		public event EnableDropEventHandler EnableDrop;
		public event MoveItemsEventHandler MoveItems;
		public event DispFolderEventHandler DispFolder;

		public event BooleanEventHandler SetAutoFocus;
		public event StringEventHandler FocusTag;
		public event RetBooleanEventHandler IsNormalWindowState;
		public event StringEventHandler DispError;
		public event CommandTypeEventHandler DoCommand;

		//=========================================================
		// 
		//=========================================================
		public FolderTreeClass()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Used only to ask EnableDrag during drag-over.
		/// </summary>
		private MainWindow	mWin;
		/// <summary>
		/// Clearing lastSelectedTree makes OnBeforeSelect cancel selections with an Unknown action
		/// until SelectTree first sets a node. The tooltip is built on Parent, so the control must
		/// already be parented.
		/// </summary>
		public void Setup(MainWindow inWin)
		{
			mWin = inWin;

			this.ImageList = ImageList32.IconList;
			this.prevTree = this.lastSelectedTree = null;
			this.enableSelect = true;

			//ドラッグ中の反応
			this.tooltip = new ToolTipEx(this.Parent);
			this.helper = new ListViewToolTipHelper(this);
			this.tracker = new DragTreeNodeTracker(this);
			// The click handler and the Closed handler work as a pair, so tracking stops whether
			// an item is chosen or the menu is dismissed.
			this.dragMenu = MenuTool.NewDragMenu(new System.EventHandler(OnDragMenuClick));
			this.dragMenu.Closed += new ToolStripDropDownClosedEventHandler(OnDragMenuClosed);
			this.SelectedImageIndex = (int)IconType.Select;
			this.ContextMenuStrip = new ContextMenuStrip();
			this.Tag = DropType.link;
		}
		/// <summary>
		/// Applies the current colors and fonts to the control, the tooltip, every folder TreeNode
		/// already built, and the tracker. The per-node pass is skipped while Root is null.
		/// </summary>
		public void SetupAppearance()
		{
			this.BackColor = AppearanceTool.tree_bg1;
			this.ForeColor = AppearanceTool.item_normal;
			this.Font = AppearanceTool.GetFont(null);
			this.tooltip.Font = new Font(AppearanceTool.GetFontName(AppearanceTool.tooltip_font_name), AppearanceTool.GetFontSize(AppearanceTool.tooltip_font_size));
			if (PrefTool.Root != null) {
				foreach (FavNode n in PrefTool.Root.child) {
					SetupAppearance(n);
				}
			}
			tracker.SetupAppearance();
		}
		private void SetupAppearance(FavNode inNode)
		{
			// Only folders get TreeNodes. A folder whose TreeNode is not built yet is left as is,
			// but its children are still visited.
			if (inNode.IsFolder) {
				if (inNode.tree != null) {
					inNode.tree.ForeColor = AppearanceTool.GetColor(inNode);
					inNode.tree.NodeFont = AppearanceTool.GetFont(inNode);
				}
				foreach (FavNode n in inNode.child) {
					SetupAppearance(n);
				}
			}
		}

		/// <summary>
		/// Writes one line per expanded folder, in depth-first order with parents before children.
		/// Trim removes the final newline, so two expanded folders give "pathA" + newline +
		/// "pathB", and none gives an empty string. Every folder must already have a TreeNode,
		/// because inNode.tree is read without a check.
		/// </summary>
		public string StoreLastState()
		{
			StringBuilder sb = new StringBuilder();
			foreach (FavNode n in PrefTool.Root.child) {
				StoreLastState(sb, n);
			}
			return sb.ToString().Trim();
		}
		private	void StoreLastState( StringBuilder inSB, FavNode inNode )
		{
			if (inNode.IsFolder) {
				if (inNode.tree.IsExpanded) {
					inSB.AppendLine(FavTool.CreateFolderPath(inNode));
				}
				foreach (FavNode n in inNode.child) {
					StoreLastState(inSB, n);
				}
			}
		}

		//=========================================================
		// 
		//=========================================================
		public FavNode SelectedNodeT {
			// Null when nothing is selected.
			get {
				if (this.SelectedNode != null) {
					return (FavNode)this.SelectedNode.Tag;
				}
				return null;
			}
		}
		public FavNode[] SelectedNodesT {
			get {
				// Wraps the single selection in a one-element array, and gives null rather than an
				// empty array when nothing is selected.
				TreeNode tree = this.SelectedNode;
				if (tree == null)
					return null;
				return new FavNode[1]{(FavNode)tree.Tag};
			}
		}

		//=========================================================
		// ドラッグ＆ドロップ
		//=========================================================
		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			try {
				DragDropEffects effect;
				FavNode[] hotNodes = this.SelectedNodesT;
				// Nothing happens when the host returns None. An exception anywhere in the drag is
				// recorded and shown rather than thrown.
				if ((effect = this.BeforeDragDrop(e.Button, hotNodes)) != DragDropEffects.None) {
					if (AppearanceTool.item_gstimg == true) {
						//透明
						DragTool.DragImageList.Images.Clear();
						Point curPos = this.PointToClient(System.Windows.Forms.Control.MousePosition);
						TreeNode tree = this.SelectedNode;
						// The ghost image starts at the cursor's X, so only the part of the row to
						// the right of the cursor is drawn, widened by Indent for the icon. It is
						// then clipped to a 256×256 box. For example, with the cursor at (100,50)
						// and a row at Y 40 that is 300 wide and 18 high, with Indent 19:
						// (100,40,319,18) clipped by (100,-78,256,256) gives (100,40,256,18).
						Rectangle bounds = new Rectangle(curPos.X, tree.Bounds.Y, tree.Bounds.Width + this.Indent, tree.Bounds.Height);
						bounds.Intersect(new Rectangle(curPos.X, curPos.Y - 128, 256, 256));
						// An empty clip gives no image, so no drag happens and the error message
						// below is shown.
						if (bounds.Width > 0 && bounds.Height > 0) {
							Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
							DragTool.DragImageList.ImageSize = bitmap.Size;
							Point pt;
							using (Graphics g = Graphics.FromImage(bitmap))
							using (SolidBrush back = new SolidBrush(SystemColors.Highlight))
							using (SolidBrush text = new SolidBrush(SystemColors.HighlightText))
							{
								// top is the row's offset inside the bitmap. It is zero unless the
								// clip cut into the row from above.
								int top = tree.Bounds.Y - bounds.Y;
								g.FillRectangle(back, 0, top, bounds.Width, tree.Bounds.Height - 1);
								pt = new Point(0, top + 2);
								g.DrawImage(this.ImageList.Images[tree.ImageIndex], pt);
								pt.Offset(this.Indent, -2);
								g.DrawString(tree.Text, tree.NodeFont, text, pt);

								DragTool.DragImageList.Images.Add(bitmap);

								g.Dispose();
							}
							// The hotspot is the cursor relative to the bitmap, which is (0,10) in
							// the example above. DoDragDrop blocks until the drop ends, then the
							// image drag is ended. If BeginDrag fails, control falls through to
							// the error message.
							if (DragTool.ImageList_BeginDrag(DragTool.DragImageList.Handle, 0, curPos.X - bounds.X, curPos.Y - bounds.Y)) {
								// The list's handle, made above, holds its own copy by now.
								bitmap.Dispose();
								DoDragDrop(hotNodes, effect);
								DragTool.ImageList_EndDrag();
								return;
							}
						}
						DispError("ドラッグできません");
					}
					else {
						//不透明
						DoDragDrop(hotNodes, effect);
					}
				}
			}
			catch (Exception er) {
				FileTool.RecordAndDispError(er);
			}
		}

		protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
		{
			// Paired with ImageDragMove in OnQueryContinueDrag and ImageDragLeave in OnDragDrop.
			DragTool.ImageDragEnter();
			base.OnDragEnter(drgevent);
		}
		protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
		{
			// len from the tracker is 0 when the cursor is on the node itself, so that folder
			// receives the items. Any other value means before or after the node, so its parent
			// receives them. Nothing is recomputed unless IsOtherTree returns true.
			if (mWin.EnableDrag(drgevent)) {
				Point curPos;
				int len;
				TreeNode target = tracker.GetTargetTree(drgevent, out curPos);
				if (tracker.IsOtherTree(target, curPos, out len)) {
					if (target != null) {
						FavNode toNode = (FavNode)target.Tag;
						if (len == 0) {
							EnableDrop(toNode, toNode, drgevent);
						}
						else {
							EnableDrop(toNode, toNode.parent, drgevent);
						}
					}
					else {
						// With no node under the cursor, the drop is refused.
						drgevent.Effect = DragDropEffects.None;
					}
					tracker.UpdateTracking(target, len);
				}
			}
		}

		protected override void OnQueryContinueDrag(System.Windows.Forms.QueryContinueDragEventArgs qcdevent)
		{
			// Base is not called, so the QueryContinueDrag event is never raised for this control.
			DragTool.ImageDragMove();
		}

		/// <summary>
		/// Left empty without calling base, so the GiveFeedback event is not raised.
		/// </summary>
		protected override void OnGiveFeedback(System.Windows.Forms.GiveFeedbackEventArgs gfbevent)
		{
		}

		protected override void OnDragLeave(System.EventArgs e)
		{
			tracker.StopTracking();
		}
		/// <summary>
		/// Data of type FavNode[] is either replayed through the drop menu when the effect is All,
		/// or handed to MoveItems. Any other data gets an insert position stored in PrefTool, and
		/// then base raises DragDrop for outside handlers.
		/// </summary>
		protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
		{
			tracker.StopTracking();
			DragTool.ImageDragLeave();
			Point curPos;
			TreeNode target = tracker.GetTargetTree(drgevent, out curPos);
			if (drgevent.Data.GetDataPresent(typeof(FavNode[]))) {
				if (drgevent.Effect == DragDropEffects.All) {
					// The arguments ride on the menu's Tag, so OnDragMenuClick can call this
					// method again with the chosen effect. That second pass takes the MoveItems
					// branch.
					this.dragMenu.Tag = drgevent;
					this.dragMenu.Show(this, curPos);
				}
				else if (target != null) {
					int len = tracker.GetTargetOffset(target, curPos);
					FavNode toNode = (FavNode)target.Tag;
					MoveItems(drgevent.Effect, CommandType.CommonID, toNode, len, (FavNode[])drgevent.Data.GetData(typeof(FavNode[])));
				}
			}
			else if (target != null) {
				FavNode toNode = (FavNode)target.Tag;
				int len = tracker.GetTargetOffset(target, curPos);
				if (len == 0) {
					PrefTool.drop_parent = toNode;
					// -1 marks a drop onto the folder itself rather than a position in it.
					PrefTool.drop_index = -1;
				}
				else {
					PrefTool.drop_parent = toNode.parent;
					// A node without a parent gives no list to insert into, so the drop ends
					// without raising DragDrop.
					if (PrefTool.drop_parent == null) {
						return;
					}
					// Before the third child (index 2) stays 2, and after it becomes 3.
					PrefTool.drop_index = PrefTool.drop_parent.child.IndexOf(toNode);
					if (len > 0) {
						PrefTool.drop_index++;
					}
				}
				base.OnDragDrop(drgevent);
			}
		}
		private void OnDragMenuClick(object sender, System.EventArgs e)
		{
			// An item whose Tag holds an effect replays the drop. An item with a null Tag only
			// stops tracking.
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			if (item.Tag != null) {
				DragEventArgs drgevent = (DragEventArgs)this.dragMenu.Tag;
				drgevent.Effect = (DragDropEffects)item.Tag;
				this.OnDragDrop(drgevent);
				this.dragMenu.Tag = null;
			}
			else {
				this.tracker.StopTracking();
			}
		}
		private void OnDragMenuClosed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
		{
			// Closing after an item click is handled by OnDragMenuClick. Every other way of
			// closing the menu stops tracking here.
			if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked) {
				this.tracker.StopTracking();
			}
		}

		//stops and hidden nodes raise a beforeselect but not an afderselect event
		//http://support.microsoft.com/kb/127546/ja
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect(e);
			// This cancels automatic selections, such as the TreeView picking a node by itself,
			// until SelectTree has chosen one.
			if (this.lastSelectedTree == null && e.Action == TreeViewAction.Unknown) {
				e.Cancel = true;
			}
		}
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			// Hands user selections to SelectTree. It is skipped while SelectTree is running and
			// for the node SelectTree just set, which prevents recursion.
			if (this.enableSelect && e.Node != this.lastSelectedTree) {
				this.SelectTree((FavNode)e.Node.Tag, null);
			}
		}

		//文字キー
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
			char c = e.KeyChar;
			// Keys '1' to '9' set icon index 0 to 8, so '3' gives 2. Marking the key handled stops
			// the TreeView's own type-ahead search.
			if ('1' <= c && c <= '9') {
				FavNode[] nodes = this.SelectedNodesT;
				if (nodes != null) {
					e.Handled = true;
					FavTool.ChangeIcons(nodes, c - '1');
				}
			}
		}

		//=========================================================
		// ツリーのインライン編集
		//=========================================================
		//インライン編集開始
		public bool EditTitle()
		{
			// Returns false only when the selected node cannot be edited; with nothing selected,
			// it returns true.
			bool result = true;
			if (this.SelectedNode != null) {
				FavNode node = this.SelectedNodeT;
				if (node.EnableEdit) {
					// The shown text comes from LabelTitle, so the raw title is put in first for
					// the user to edit.
					this.SelectedNode.Text = node.title;
					this.InlineEdit(this, false);
					this.LabelEdit = true;
					this.SelectedNode.BeginEdit();
				}
				else {
					result = false;
				}
			}
			return result;
		}

		//インライン編集終了
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			//ツリーでのインラインラベル編集
			e.CancelEdit = true;
			// Canceling stops the framework from writing e.Label into the node; Display redraws
			// the text instead. A null label, as after Escape, or an empty one keeps the old
			// title. LabelEdit is switched off again so later clicks do not start an edit.
			FavNode node = (FavNode)e.Node.Tag;
			if (e.Label != null && e.Label.Length > 0) {
				node.title = e.Label;
				node.Edit();
			}
			this.LabelEdit = false;
			node.Display();
			this.InlineEdit(this, true);
		}

		//=========================================================
		// Tooltip
		//=========================================================
		private ToolTipEx tooltip;
		private ListViewToolTipHelper helper;
		/// <summary>
		/// The node whose tooltip is showing, so hovering over it again does not re-show the
		/// tooltip. It is cleared on mouse leave.
		/// </summary>
		private TreeNode prevTree;

		protected override void OnMouseHover(System.EventArgs e)
		{
			base.OnMouseHover(e);
			// Takes keyboard focus on hover when the host allows it.
			if (this.EnableAutoFocus()) {
				if (this.Focused == false)
					this.Focus();
			}
			Point curPos = this.PointToClient(System.Windows.Forms.Control.MousePosition);
			TreeNode tree = this.GetNodeAt(curPos);
			if (tree != null && tree != prevTree) {
				this.tooltip.ShowToolTip(curPos, FavTool.GetToolTipContents((FavNode)tree.Tag, false));
				this.prevTree = tree;
			}
		}
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);
			this.tooltip.HideToolTip();
			this.prevTree = null;
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.SetAutoFocus(true);
			this.tooltip.HideToolTip();
			// Releasing the mouse over the selected node sends SelectNone to the host.
			if (this.SelectedNode != null && this.GetNodeAt(e.X, e.Y) == this.SelectedNode) {
				this.DoCommand(CommandType.SelectNone);
			}
		}

		//=========================================================
		// ツリー操作
		//=========================================================
		public void DispRoot()
		{
			// Rebuilds every TreeNode inside one update. Saved paths that no longer resolve are
			// skipped. The saved expand and list strings are emptied at the end, so they are
			// applied only once.
			this.BeginUpdate();
			this.Nodes.Clear();
			FavNode select;
			foreach (FavNode n in PrefTool.Root.child) {
				this.NewTree(n, this.Nodes);
			}
			if (PrefTool.selected_expands_start && PrefTool.selected_expands.Length > 0) {
				using (System.IO.StringReader sr = new System.IO.StringReader(PrefTool.selected_expands)) {
					string line;
					while ((line = sr.ReadLine()) != null) {
						if ((select = FavTool.ParseFolderPath(line)) != null) {
							select.tree.Expand();
						}
					}
				}
			}
			this.EndUpdate();
			PrefTool.ChangeTagCloud();

			// Falls back to the root listing when the home or last folder no longer resolves.
			if ((select = FavTool.SolveAlias(PrefTool.selected_home_start ? PrefTool.selected_home : PrefTool.selected_last)) != null) {
				if (PrefTool.selected_lists_start) {
					this.SelectTree(select, GetSelectedFavNodes(select));
				}
				else {
					this.SelectTree(select, null);
				}
			}
			else {
				this.SelectTree(null, null);
			}
			PrefTool.selected_expands = PrefTool.selected_lists = "";
		}
		private FavNode[] GetSelectedFavNodes(FavNode parent)
		{
			// Matches only direct children of parent, by exact list path. If the saved lines are
			// "p1" and "p3" and the children have paths p1, p2 and p3, the first and third are
			// returned.
			List<string> list = new List<string>(TextTool.Split2(PrefTool.selected_lists, "\r\n"));
			List<FavNode> node = new List<FavNode>();
			foreach (FavNode n in parent.child) {
				string selectPath = FavTool.CreateListPath(n);
				if (list.Exists(delegate(string p) { return p == selectPath; }) == true) {
					node.Add(n);
				}
			}
			return node.ToArray();
		}

		public void NewTree(FavNode inNode, TreeNodeCollection inTrees)
		{
			// Non-folders get no TreeNode. An existing TreeNode is reused, keeping its current
			// text and style, and its children are cleared first, which detaches them so the
			// recursion can add them back.
			if (inNode.IsFolder) {
				TreeNode tree = null;
				if (inNode.tree != null) {
					tree = inNode.tree;
					tree.Nodes.Clear();
				}
				else {
					tree = new TreeNode(inNode.LabelTitle);
					inNode.tree = tree;
					tree.Tag = inNode;
					tree.ImageIndex = ImageList32.GetIconIndex(inNode);
					tree.NodeFont = AppearanceTool.GetFont(inNode);
					tree.ForeColor = AppearanceTool.GetColor(inNode);
				}
				inTrees.Add(tree);
				foreach (FavNode n in inNode.child) {
					this.NewTree(n, tree.Nodes);
				}
			}
		}
		public void UpdateTree(FavNode inNode)
		{
			// Rebuilds only the subtree under inNode, which must already have a TreeNode. The
			// previous selection is then restored and expanded.
			BeginUpdate();
			TreeNode select = SelectedNode;
			inNode.tree.Nodes.Clear();
			foreach (FavNode n in inNode.child) {
				NewTree(n, inNode.tree.Nodes);
			}
			if (select != null) {
				this.SelectedNode = select;
				this.SelectedNode.Expand();
			}
			EndUpdate();
		}

		public void SelectParent()
		{
			if (this.SelectedNode != null) {
				// The current folder is passed as the hot node to the parent's listing.
				this.SelectTree(this.SelectedNodeT.parent, this.SelectedNodesT);
			}
		}
		public void SelectTree(FavNode inNode, FavNode[] hotNodes)
		{
			this.SelectTree(inNode, hotNodes, -1);
		}
		public void SelectTree(FavNode inNode, FavNode[] hotNodes, int topIndex)
		{
			try {
				// The enableSelect guard also keeps the AfterSelect caused by setting SelectedNode
				// below from re-entering.
				this.enableSelect = false;
				if (inNode != null) {
					// A removed folder is ignored.
					if (inNode.RemovedFolder) {
						this.enableSelect = true;
						return;
					}
					//検索項目は実在しないので、表示も展開もしない
					TreeNode tree = (inNode.type != FavType.Unknown && inNode.type != FavType.System) ? inNode.tree : null;
					this.lastSelectedTree = tree;
					this.SelectedNode = this.lastSelectedTree;
					if (inNode.type == FavType.Unknown) {
						SearchParameter search = inNode.store != null ? (SearchParameter)inNode.store : null;
						CommandType type = (search != null) ? search.Command : CommandType.SearchTagByUser;
						if (type == CommandType.SearchTagByList || type == CommandType.SearchTagByUser) {
							// Reached for a null store too, since the default command is
							// SearchTagByUser; there is then no search to update.
							if (type == CommandType.SearchTagByList) {
								this.FocusTag(search.keyword);
							}
							else if (search != null) {
								search.method = CommandType.SearchTagByList;
							}
							// Tag searches switch to tab 1, and all other folders use tab 0.
							ChangeTab(1);
						}
						else if (this.IsNormalWindowState()) {
							ClearSelectTagCloud();
						}
					}
					else {
						ClearSelectTagCloud();
						ChangeTab(0);
						if (tree != null) {
							tree.Expand();
						}
					}
					this.DispFolder(inNode, hotNodes, topIndex);
					this.enableSelect = true;
				}
				else {
					this.lastSelectedTree = null;
					this.SelectedNode = this.lastSelectedTree;
					ClearSelectTagCloud();
					ChangeTab(0);
					// With no node, the root's contents are shown.
					this.DispFolder(PrefTool.Root, null, topIndex);
					this.enableSelect = true;
				}
			}
			catch (Exception er) {
				FileTool.RecordAndDispError(er);
			}
		}
		public bool SelectPath(string inPath)
		{
			return this.SelectPath(inPath, null);
		}
		public bool SelectPath(string inAlias, FavNode[] hotNodes)
		{
			return this.SelectPath(inAlias, hotNodes, -1);
		}
		/// <summary>
		/// Lets the host stop AfterSelect from reaching SelectTree around its own selection
		/// changes.
		/// </summary>
		public void SetEnableSelect(bool b)
		{
			this.enableSelect = b;
		}
		public bool SelectPath(string inAlias, FavNode[] hotNodes, int topIndex)
		{
			// Returns false and changes nothing when the alias does not resolve.
			FavNode inNode = FavTool.SolveAlias(inAlias);
			if (inNode != null) {
				this.SelectTree(inNode, hotNodes, topIndex);
				return true;
			}
			return false;
		}
		public void ExpandAllTree()
		{
			BeginUpdate();
			this.ExpandAll();
			if (this.SelectedNode != null) {
				// Keeps the selection in view without leaving the tree scrolled sideways.
				this.EnsureVisibleWithoutRightScrolling(this.SelectedNode);
			}
			EndUpdate();
		}
		public void CollapseOtherTree()
		{
			BeginUpdate();
			if (this.SelectedNode != null) {
				// Collapsing can move the selection to a collapsed ancestor, so the selection is
				// saved and restored afterwards.
				TreeNode select = this.SelectedNode;
				CollapseAll();
				this.SelectedNode = select;
				select.Expand();
			}
			else {
				CollapseAll();
			}
			EndUpdate();
		}
		public void OperateLowerTree(bool open)
		{
			if (this.SelectedNode != null) {
				BeginUpdate();
				FavNode node = (FavNode)this.SelectedNode.Tag;
				OperateLowerTree(node, open);
				this.EnsureVisibleWithoutRightScrolling(this.SelectedNode);
				EndUpdate();
			}
		}
		private void OperateLowerTree(FavNode inNode, bool open)
		{
			// Visits children before their parent, so every folder below the selection, and the
			// selection itself, ends up open or closed.
			if (inNode.IsFolder) {
				foreach (FavNode n in inNode.child) {
					this.OperateLowerTree(n, open);
				}
				if (open) {
					inNode.tree.Expand();
				}
				else {
					inNode.tree.Collapse();
				}
			}
		}

		//=========================================================
		// 
		//=========================================================
		private TreeNode lastSelectedTree;
		private bool enableSelect;
		private const int WM_HSCROLL = 276;	// horizontal scroll
		private const int SB_LEFT = 6;      // scroll to left

		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

		//横スクロールを行わないようにする
		public void EnsureVisibleWithoutRightScrolling(TreeNode inTree)
		{
			// EnsureVisible may also scroll horizontally to show long text. Scrolling back to the
			// left edge keeps the vertical position it chose.
			inTree.EnsureVisible();
			//左端にスクロールして戻す
			SendMessage(this.Handle, WM_HSCROLL, SB_LEFT, 0);
		}

		//=========================================================
		// 
		//=========================================================
		private ContextMenuStrip dragMenu;
		/// <summary>
		/// Finds the drop target and offset. It is stopped on leave, on drop and when the menu
		/// closes without a click.
		/// </summary>
		private DragTreeNodeTracker tracker;
	}
}
