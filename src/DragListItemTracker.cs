/*
 * Draws drop-position markers on a list view during drag and drop, and scrolls the list near its
 * edges. A drag handler takes the hovered item from GetTargetListItem and asks IsOtherListItem
 * whether the item or the offset changed; near the top or bottom that call also arms the scroll
 * timer. On a change, UpdateTracking erases the old marker and draws the new one, and StopTracking
 * clears it all when the drag ends. An offset of -1 means above, 0 onto a folder and 1 below.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace iCBM3
{
	public class DragListItemTracker
	{
		private ItemListClass mListView;
		private ListViewItem prevItem;
		private int prevOffset;
		private SolidBrush brush;

		private System.Threading.Timer timer;
		private ListViewItem next;
		/// <summary>
		/// Keeps timer callbacks from overlapping: a tick that arrives while another is still
		/// sleeping returns at once.
		/// </summary>
		private bool block;
		const int DELAY = 50;

		const int MARGIN = 25;
		const int ICONW = 18;
		const int LW = 2;

		public DragListItemTracker(ItemListClass inListView)
		{
			this.mListView = inListView;
			this.InitPrevItem();

			// タイマーの起動
			this.timer = new System.Threading.Timer(delegate (Object s)
			{
				if (this.block)
				{
					return;
				}
				this.block = true;

				this.mListView.Invoke((MethodInvoker)delegate ()
				{
					if (this.next != null)
					{
						this.next.EnsureVisible();
					}
				});

				Thread.Sleep(DragListItemTracker.DELAY);
				this.block = false;
			});
		}

		private void InitPrevItem()
		{
			this.prevItem = null;
			this.prevOffset = 0;
		}

		public void SetupAppearance()
		{
			this.brush = new SolidBrush(AppearanceTool.list_drg);
		}

		public ListViewItem GetTargetListItem(DragEventArgs e, out Point p)
		{
			p = this.mListView.PointToClient(new Point(e.X, e.Y));
			return this.mListView.GetItemAt(p.X, p.Y);
		}

		public ListViewItem GetTargetListItem(DragEventArgs e)
		{
			Point p;
			return this.GetTargetListItem(e, out p);
		}

		/// <summary>
		/// Folders split the row into quarters: the top quarter gives -1, the middle half 0 and the
		/// bottom quarter 1. Other rows split in half. For a row 16 high, a folder gives -1 at pos
		/// 3, 0 at pos 8 and 1 at pos 12. A null item gives 0.
		/// </summary>
		public int GetTargetOffset(ListViewItem inItem, Point p)
		{
			if (inItem != null)
			{
				double pos = p.Y - inItem.Bounds.Top;
				if (((FavNode)inItem.Tag).IsFolder) // フォルダの場合は領域を四分割する
				{
					// 上 1/4
					double ia4 = inItem.Bounds.Height / 4d;
					// 下 3/4
					double ia34 = inItem.Bounds.Height * 3d / 4d;
					if (pos < ia4)
					{
						return -1;
					}
					else if (pos < ia34)
					{
						return 0;
					}
					else
					{
						return 1;
					}
				}
				else
				{
					double ia2 = inItem.Bounds.Height / 2d;
					if (pos < ia2)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
			}
			return 0;
		}

		public Boolean IsOtherListItem(ListViewItem inItem, Point p, out int offset)
		{
			if (inItem != null)
			{
				// 一覧の上端および下端ではスクロール体を起動
				int n = -1;
				// Within MARGIN pixels of either edge, the neighbouring item is scrolled into view
				// after DELAY.
				if (p.Y < DragListItemTracker.MARGIN)
				{
					n = inItem.Index - 1;
				}
				else if (p.Y > this.mListView.ClientSize.Height - DragListItemTracker.MARGIN)
				{
					n = inItem.Index + 1;
				}
				if (n >= 0 && n < this.mListView.Items.Count)
				{
					this.StartScrollTimer(this.mListView.Items[n]);
				}
			}
			offset = this.GetTargetOffset(inItem, p);
			return inItem != this.prevItem || offset != this.prevOffset;
		}

		public void UpdateTracking(ListViewItem inItem, int offset)
		{
			this.StopScrollTimer();

			if (inItem != null)
			{
				this.DrawEnclosureLine(inItem, offset);
			}
			else
			{
				this.DoResetTracking();
			}
			this.prevItem = inItem;
			this.prevOffset = offset;
		}

		private void StartScrollTimer(ListViewItem inItem)
		{
			this.next = inItem;
			// Fires once after DELAY; a period of -1 means it does not repeat.
			this.timer.Change(DELAY, -1);
		}

		private void StopScrollTimer()
		{
			this.timer.Change(-1, -1);
		}

		public void DoResetTracking()
		{
			if (this.prevItem != null)
			{
				// The drag image is hidden while the old row is repainted, then shown again.
				DragTool.ImageList_DragShowNolock(false);
				this.mListView.Invalidate(this.prevItem.Bounds);
				this.mListView.Update();
				DragTool.ImageList_DragShowNolock(true);
			}
		}

		public void StopTracking()
		{
			this.DoResetTracking();
			this.InitPrevItem();
			this.StopScrollTimer();
		}

		public void DrawEnclosureLine(ListViewItem inItem, int offset)
		{
			this.DoResetTracking();

			DragTool.ImageList_DragShowNolock(false);
			Graphics graphics = this.mListView.CreateGraphics();
			// The marker width is clipped to the visible client width.
			int mW = Math.Min(this.mListView.ClientSize.Width, inItem.Bounds.Width);
			Rectangle target = new Rectangle(inItem.Bounds.Left, inItem.Bounds.Top, mW, inItem.Bounds.Height);
			// -1 draws only the top edge, 1 only the bottom edge, and 0 a full box.
			if (offset <= 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Top, target.Width, DragListItemTracker.LW);
			}
			if (offset == 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Top, DragListItemTracker.LW, target.Height);
				graphics.FillRectangle(this.brush, target.Right - DragListItemTracker.LW, target.Top, DragListItemTracker.LW, target.Height);
			}
			if (offset >= 0)
			{
				graphics.FillRectangle(this.brush, target.Left, target.Bottom - DragListItemTracker.LW, target.Width, DragListItemTracker.LW);
			}
			graphics.Dispose();
			DragTool.ImageList_DragShowNolock(true);
		}
	}
}
