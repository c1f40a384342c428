/*
 * Draws drop-position markers on a folder tree during drag and drop, scrolls near its edges and
 * expands a folder the pointer rests on. A drag handler takes the hovered node from GetTargetTree
 * and asks IsOtherTree whether the node or the offset changed; near the top or bottom that call
 * also arms the scroll timer. On a change, UpdateTracking stops both timers, redraws the marker
 * and, for an offset of 0, starts the one-second expand timer. StopTracking clears everything when
 * the drag ends. Both timers run on pool threads and send their work to the UI thread through
 * Invoke.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace iCBM3
{
	public class DragTreeNodeTracker
	{
		private FolderTreeClass mTreeView;
		private TreeNode prevTree;
		private int prevOffset;
		private SolidBrush brush;

		private System.Threading.Timer timer1, timer2;
		private TreeNode next1, next2;
		/// <summary>
		/// Keeps scroll ticks from overlapping: a tick that arrives while another is still sleeping
		/// returns at once.
		/// </summary>
		private bool block;
		const int DELAY1 = 50;
		const int DELAY2 = 1000;
		const int ICONW = 20;
		const int MARGIN = 25;
		const int LW = 2;

		public DragTreeNodeTracker(FolderTreeClass inTreeView)
		{
			this.mTreeView = inTreeView;
			this.InitPrevTree();

			// スクロール用タイマーの起動
			this.timer1 = new System.Threading.Timer(delegate (Object s)
			{
				if (this.block)
				{
					return;
				}
				this.block = true;

				this.mTreeView.Invoke((MethodInvoker)delegate ()
				{
					if (this.next1 != null)
					{
						this.mTreeView.EnsureVisibleWithoutRightScrolling(this.next1);
					}
				});

				Thread.Sleep(DragTreeNodeTracker.DELAY1);
				this.block = false;
			});

			// 展開用タイマーの起動
			this.timer2 = new System.Threading.Timer(delegate (Object s)
			{
				this.mTreeView.Invoke((MethodInvoker)delegate ()
				{
					if (this.next2 != null)
					{
						if (!this.next2.IsExpanded)
						{
							if (this.next2.Nodes.Count > 0)
							{
								this.next2.Expand();
								this.DrawEnclosureLine(this.next2, 0);
							}
						}
					}
				});
			});
		}

		private void InitPrevTree()
		{
			this.prevTree = null;
			this.prevOffset = 0;
		}

		public void SetupAppearance()
		{
			this.brush = new SolidBrush(AppearanceTool.tree_drg);
		}

		public TreeNode GetTargetTree(DragEventArgs e, out Point p)
		{
			p = this.mTreeView.PointToClient(new Point(e.X, e.Y));
			return this.mTreeView.GetNodeAt(p);
		}

		public TreeNode GetTargetTree(DragEventArgs e)
		{
			Point p;
			return this.GetTargetTree(e, out p);
		}

		/// <summary>
		/// The top fifth of a row gives -1, the middle 0 and the bottom fifth 1. For a row 20 high,
		/// pos 3 gives -1, 10 gives 0 and 16 gives 1. A null node gives 0.
		/// </summary>
		public int GetTargetOffset(TreeNode inTree, Point p)
		{
			if (inTree != null)
			{
				double pos = p.Y - inTree.Bounds.Top;
				// 上 1/5
				double ia5 = inTree.Bounds.Height / 5d;
				// 下 4/5
				double ia45 = inTree.Bounds.Height * 4d / 5d;
				if (pos < ia5)
				{
					return -1;
				}
				else if (pos < ia45)
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}
			return 0;
		}

		public Boolean IsOtherTree(TreeNode inTree, Point p, out int offset)
		{
			if (inTree != null)
			{
				TreeNode mTree = null;

				// ツリーの上端および下端ではスクロール体を起動
				if (p.Y < DragTreeNodeTracker.MARGIN)
				{
					// Steps through visible nodes only, so collapsed branches are skipped while
					// scrolling.
					mTree = inTree.PrevVisibleNode;
				}
				else if (p.Y > this.mTreeView.ClientSize.Height - DragTreeNodeTracker.MARGIN)
				{
					mTree = inTree.NextVisibleNode;
				}

				if (mTree != null)
				{
					this.StartScrollTimer(mTree);
				}
			}
			offset = GetTargetOffset(inTree, p);
			return inTree != this.prevTree || offset != this.prevOffset;
		}

		public void UpdateTracking(TreeNode inTree, int offset)
		{
			// Both timers stop on every change, so moving restarts the expand delay and only an
			// offset of 0 starts it again.
			this.StopExpandTimer();
			this.StopScrollTimer();

			if (inTree != null)
			{
				this.DrawEnclosureLine(inTree, offset);

				// 閉じていれば展開用タイマーを起動
				if (offset == 0)
				{
					this.StartExpandTimer(inTree);
				}
			}
			else
			{
				this.DoResetTracking();
			}
			this.prevTree = inTree;
			this.prevOffset = offset;
		}

		private void StartScrollTimer(TreeNode inTree)
		{
			this.next1 = inTree;
			this.timer1.Change(DELAY1, -1);
		}

		private void StopScrollTimer()
		{
			this.timer1.Change(-1, -1);
		}

		private void StartExpandTimer(TreeNode inTree)
		{
			this.next2 = inTree;
			this.timer2.Change(DELAY2, -1);
		}

		private void StopExpandTimer()
		{
			this.timer2.Change(-1, -1);
		}

		public void DoResetTracking()
		{
			if (this.prevTree != null)
			{
				DragTool.ImageList_DragShowNolock(false);
				// Widened left by ICONW so that the node's icon, which Bounds leaves out, is
				// repainted as well.
				Rectangle pb = new Rectangle(this.prevTree.Bounds.Left - DragTreeNodeTracker.ICONW, this.prevTree.Bounds.Top, this.prevTree.Bounds.Width + DragTreeNodeTracker.ICONW, this.prevTree.Bounds.Height);
				this.mTreeView.Invalidate(pb);
				this.mTreeView.Update();
				DragTool.ImageList_DragShowNolock(true);
			}
		}

		public void StopTracking()
		{
			this.DoResetTracking();
			this.InitPrevTree();
			this.StopExpandTimer();
			this.StopScrollTimer();
		}

		public void DrawEnclosureLine(TreeNode inTree, int offset)
		{
			this.DoResetTracking();

			DragTool.ImageList_DragShowNolock(false);
			Graphics graphics = this.mTreeView.CreateGraphics();
			// Uses the same icon-widened rectangle that DoResetTracking invalidates, so erasing
			// covers the whole marker.
			Rectangle target = new Rectangle(inTree.Bounds.Left - DragTreeNodeTracker.ICONW, inTree.Bounds.Top, inTree.Bounds.Width + DragTreeNodeTracker.ICONW, inTree.Bounds.Height);
			if (offset <= 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Top, target.Width, DragTreeNodeTracker.LW);
			}
			if (offset == 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Top, DragTreeNodeTracker.LW, target.Height);
				graphics.FillRectangle(this.brush, target.Right - DragTreeNodeTracker.LW, target.Top, DragTreeNodeTracker.LW, target.Height);
			}
			if (offset >= 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Bottom - DragTreeNodeTracker.LW, target.Width, DragTreeNodeTracker.LW);
			}
			graphics.Dispose();
			DragTool.ImageList_DragShowNolock(true);
		}
	}
}
