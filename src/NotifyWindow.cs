/*
 * Shows a borderless, topmost popup that lists recently updated favorites one page at a time,
 * sliding open from a screen corner and then closing or paging by itself. NewPage collects the
 * pages, Start lays out one page as a list of text and icon elements with window and screen
 * rectangles, and OnPaint draws that list. A one-shot threading timer drives a state machine whose
 * window moves are marshalled to the UI thread through Invoke, and each step re-arms the timer
 * through ChangeTimer. Mouse handlers hit-test the elements in screen coordinates and then page,
 * close, or raise NotifyClick with a command and a node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;

namespace iCBM3
{
	/// <summary>
	/// 最新チェック通知window
	/// </summary>
	public class NotifyWindow : Form
	{
		#region Variables

		// フォント
		private Font NormalFont, BoldFont;

		// 文字列描画用
		private StringFormat StringFormat;

		// 描画座標
		private Rectangle rScreen;
		/// <summary>
		/// Corner index from 0 to 3, taken from the position preference: 0 and 1 sit at the bottom
		/// of the work area, 2 and 3 at the top, and even values are on the left.
		/// </summary>
		private int pos_index;
		/// <summary>
		/// Geometry of the fully opened window in screen coordinates; ActualWidth and ActualHeight
		/// also serve as the running layout extent while Start appends elements.
		/// </summary>
		private int ActualX, ActualY, ActualWidth, ActualHeight;
		private int CurrentY, CurrentHeight;

		// 通知窓全体の表示領域、マウスイベント用領域
		private Rectangle cDisplay, gDisplay;

		// 上から開く／下から開くフラグ
		private bool lowerPosition;

		// マウスボタンを握っているかどうかのフラグ
		private bool isPressed;

		// 通知ページ列
		private List<NotifyPage> pageList; private List<NotifyData> dataList;
		/// <summary>
		/// One popup page holding an item and, for non-item nodes, up to notify_articles of its
		/// recent children, with a 1-based sub-page number index out of max; for plain item pages
		/// both stay 0 and articles stays null.
		/// </summary>
		private class NotifyPage
		{
			public FavNode item;
			public List<FavNode> articles;
			public int index, max;

			public NotifyPage(FavNode inItem)
			{
				item = inItem;
			}
			public void AddArticle(FavNode inArticle)
			{
				if (articles == null)
					articles = new List<FavNode>();
				articles.Add(inArticle);
			}
		}

		// ページ番号
		private int pageIndex;
		private int pageMax;

		// ヒットしたカテゴリ
		private NotifyData hitData;

		// ブラウザ用文脈メニュー
		private ContextMenuStrip BrowserMenu; private bool openBrowserMenu;

		// タイマー
		private Timer timer; private int DisplayTime;
		/// <summary>
		/// The timer callback reads this again after each Invoke returns, so a transition set
		/// inside the UI delegate is acted on in the same tick.
		/// </summary>
		private ClockStates ClockState;
		private enum ClockStates
		{
			Start,
			Opening,
			Opened,
			Closing,
			Closed,
			Showing,
			None
		}

		// 閉じた後の動作
		private NotifyDataType AfterClose;

		#endregion
		#region NotifyEventHandler/Args

		// コマンドハンドラ
		public event NotifyEventHandler NotifyClick;

		#endregion
		#region Constants

		// スクロールステップ
		private const int ScrollStep = 50;

		// スクロールタイミング
		private const int ScrollTime = 25;

		// マージン
		private const int MarginX = 15;
		private const int MarginA = 10;
		private const int MarginY = 15;
		private const int BetweenH = 6;
		private const int BetweenA = 3;
		private const int SpaceX = 3;

		// アイコン縦横サイズ
		private const int WidthIcon = 16;

		#endregion
		#region External API

		protected const int HWND_TOPMOST = -1;
		protected const int SWP_NOACTIVATE = 0x0010;
		protected const int SWP_HIDEWINDOW = 0x0080;
		protected const int SWP_SHOWWINDOW = 0x0040;
		protected const int SW_SHOWNOACTIVATE = 4;
		protected const int SW_HIDEWINDOW = 0;

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern bool ShowWindow32(IntPtr hWnd, int flags);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
		private static extern bool SetWindowPos32(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		// Mono has no user32 (its SetWindowPos does nothing), so there the form itself is shown,
		// hidden and placed.
		protected static bool ShowWindow(IntPtr hWnd, int flags)
		{
			if (!WinAPI.IsMono)
				return ShowWindow32(hWnd, flags);
			Control.FromHandle(hWnd).Visible = (flags != SW_HIDEWINDOW);
			return true;
		}

		protected static bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
		{
			if (!WinAPI.IsMono)
				return SetWindowPos32(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags);
			Form form = (Form)Control.FromHandle(hWnd);
			form.TopMost = (hWndInsertAfter == HWND_TOPMOST);
			form.SetBounds(X, Y, cx, cy);
			return true;
		}

		#endregion
		#region Constructor, Dispose

		public NotifyWindow()
		{
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			ShowInTaskbar = false;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;

			// Reading Handle creates the native window; it is made topmost at 1x1 without
			// activation so that later moves do not take focus.
			SetWindowPos(Handle, HWND_TOPMOST, 0, 0, 1, 1, SWP_NOACTIVATE);

			// The position preference packs screen and corner: screen = value / 4, clamped to the
			// last screen, and corner = value % 4. For example, 6 on a single monitor gives screen
			// 0, corner 2 (top-left).
			int index = Math.Min(PrefTool.notify_position / 4, Screen.AllScreens.Length - 1);
			rScreen = Screen.AllScreens[index].WorkingArea;
			pos_index = PrefTool.notify_position % 4;

			StringFormat = new StringFormat();
			StringFormat.Alignment = StringAlignment.Near;
			StringFormat.LineAlignment = StringAlignment.Near;
			StringFormat.Trimming = StringTrimming.None;

			BrowserMenu = new ContextMenuStrip();
			BrowserMenu.Closed += new ToolStripDropDownClosedEventHandler(OnBrowserMenuClosed);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeTimer();
				if (NormalFont != null)
					NormalFont.Dispose();
				if (BoldFont != null)
					BoldFont.Dispose();
				BrowserMenu.Dispose();
				StringFormat.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
		#region Operation

		/// <summary>
		/// Does nothing when NewPage finds no pages. Fonts are rebuilt on every open so appearance
		/// settings take effect, the timer is created before Start because ChangeTimer ignores
		/// calls while it is null, and delay becomes the wait before the first tick.
		/// </summary>
		public void DoOpen(int delay)
		{
			if (NewPage())
			{
				DisplayTime = PrefTool.notify_disp_time * 1000;
				if (NormalFont != null)
					NormalFont.Dispose();
				if (BoldFont != null)
					BoldFont.Dispose();
				NormalFont = new Font(AppearanceTool.GetFontName(AppearanceTool.notify_font_name), AppearanceTool.GetFontSize(AppearanceTool.notify_font_size));
				BoldFont = new Font(NormalFont, FontStyle.Bold);
				FavTool.SetupBrowserMenu(BrowserMenu, new EventHandler(OnBrowserMenuClick), true, true);
				CreateTimer();
				pageIndex = 0;
				Start(delay, 0);
			}
		}
		/// <summary>
		/// Starts the closing slide; once it reaches Closed, the timer callback reads AfterClose to
		/// either tear down or open the previous or next page.
		/// </summary>
		private void DoNext(NotifyDataType inClose)
		{
			AfterClose = inClose;
			ChangeTimer(ClockStates.Closing, ScrollTime);
		}
		/// <summary>
		/// A null timer means the popup is not open, so the call is ignored.
		/// </summary>
		public void DoClose()
		{
			if (timer != null)
				DoNext(NotifyDataType.Close);
		}
		/// <summary>
		/// Closes only when the close-after-action preference is on and Control is not held, so
		/// holding Control keeps the popup open after a click.
		/// </summary>
		private void DoCloseWithCondition()
		{
			if (PrefTool.notify_close && !WinAPI.ModifierControlPressed)
				DoClose();
		}
		public void DoOpenClose()
		{
			if (timer != null)
				DoClose();
			else
				DoOpen(ScrollTime);
		}

		#endregion
		#region Timer

		/// <summary>
		/// The callback runs on a pool thread: geometry work goes through Invoke to the UI thread,
		/// and then the state switch re-arms the one-shot timer. With ActualHeight 120, heights go
		/// 1, 51, 101, then 151 is clamped to 120 and the state becomes Opened, which schedules
		/// Showing after DisplayTime in that same tick.
		/// </summary>
		private void CreateTimer()
		{
			timer = new Timer(delegate
			{
				Invoke(new MethodInvoker(
					delegate
					{
						switch (ClockState)
						{
						case ClockStates.Opening:
							{
								if ((CurrentHeight += ScrollStep) >= ActualHeight)
								{
									ClockState = ClockStates.Opened;
									CurrentY = ActualY;
									CurrentHeight = ActualHeight;
								}
								else if (lowerPosition)
								{
									// For bottom corners the top edge rises as the height grows,
									// so the bottom edge stays put.
									CurrentY -= ScrollStep;
								}
							}
							break;

						case ClockStates.Closing:
							{
								if ((CurrentHeight -= ScrollStep) <= 0)
								{
									ClockState = ClockStates.Closed;
									if (lowerPosition)
										CurrentY = ActualY - ActualHeight;
									CurrentHeight = 1;
								}
								else if (lowerPosition)
								{
									CurrentY += ScrollStep;
								}
							}
							break;

						case ClockStates.Opened:
							CurrentY = ActualY;
							CurrentHeight = ActualHeight;
							break;

						case ClockStates.Closed:
							if (lowerPosition)
								CurrentY = ActualY - ActualHeight;
							CurrentHeight = 1;
							break;
						}

						if (ClockState != ClockStates.Showing)
							SetWindowPos(Handle, HWND_TOPMOST, ActualX, CurrentY, ActualWidth, CurrentHeight, SWP_NOACTIVATE);
						if (ClockState == ClockStates.Start)
							ShowWindow(Handle, SW_SHOWNOACTIVATE);
						if (ClockState == ClockStates.Closed)
							ShowWindow(Handle, SW_HIDEWINDOW);
					}

				));

				switch (ClockState)
				{
				case ClockStates.Start:
					ChangeTimer(ClockStates.Opening, ScrollTime);
					break;

				case ClockStates.Opening:
				case ClockStates.Closing:
					ChangeTimer(ClockState, ScrollTime);
					break;

				case ClockStates.Opened:
					ChangeTimer(ClockStates.Showing, DisplayTime);
					break;

				case ClockStates.Showing:
					{
						// While the cursor is over the popup the tick returns without re-arming;
						// OnMouseLeave or the browser menu closing restarts the display wait.
						if (gDisplay.Contains(Cursor.Position))
							return;

						// With the close preference on, the last page closes the popup; otherwise
						// pages keep cycling, with Start wrapping from the last page back to the
						// first.
						if (PrefTool.notify_close &&
							pageIndex == pageMax - 1)
							DoClose();
						else
							DoNext(NotifyDataType.GoForward);
					}
					break;

				case ClockStates.Closed:
					{
						ClockState = ClockStates.None;

						switch (AfterClose)
						{
						case NotifyDataType.Close:
							// Dropping the lists and the timer returns the window to the closed
							// state that DoOpenClose and DoClose test for.
							Invoke(new MethodInvoker(
								delegate
								{
									if (dataList != null)
									{
										dataList.Clear();
										dataList = null;
									}
									if (pageList != null)
									{
										pageList.Clear();
										pageList = null;
									}
									DisposeTimer();
								}
							));
							break;

						case NotifyDataType.GoBack:
							Invoke(new MethodInvoker(
								delegate
								{
									Start(ScrollTime, -1);
								}
							));
							break;

						case NotifyDataType.GoForward:
							Invoke(new MethodInvoker(
								delegate
								{
									Start(ScrollTime, 1);
								}
							));
							break;
						}
					}
					break;
				}
			}
			);
		}
		public void DisposeTimer()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}
		/// <summary>
		/// The state is set before Change because the next callback dispatches on it; after
		/// DisposeTimer this call does nothing.
		/// </summary>
		private void ChangeTimer(ClockStates inStat, int dueTime)
		{
			if (timer != null)
			{
				ClockState = inStat;
				timer.Change(dueTime, Timeout.Infinite);
			}
		}

		#endregion
		#region Paging

		// ページ作成
		private bool NewPage()
		{
			// Pages are rebuilt on each open. A node must pass the enable check, be recent, and
			// not have its news permit macro equal to a fixed string. An item gets one page; other
			// nodes split their recent children into pages of notify_articles each, so 7 articles
			// at 3 per page give pages of 3, 3 and 1, numbered 1 to 3, all with max 3.
			pageList = new List<NotifyPage>();

			try
			{
				int count, sub;

				foreach (FavNode node in Database.database)
				{
					if (!SoxTool.EnableCheck(node))
						continue;
					if (!node.IsRecent)
						continue;
					if (Macros.GetString(node.comment, MacroKey.news, SubKey.permit, null) == "なし")
						continue;

					if (node.type == FavType.Item)
					{
						pageList.Add(new NotifyPage(node));
					}
					else
					{
						count = 0;
						sub = 0;
						NotifyPage page = null;

						foreach (FavNode art in node.child)
						{
							if (!art.IsRecent)
								continue;
							if (page == null)
							{
								++count;
								pageList.Add(page = new NotifyPage(node));
								page.index = count;
							}
							page.AddArticle(art);
							// A limit of zero or less is never matched, so all recent children
							// then share one page.
							if (++sub == PrefTool.notify_articles)
							{
								sub = 0;
								page = null;
							}
						}
						// The last count pages just added belong to this node, so walking back
						// from the end sets their total.
						if (count > 0)
						{
							for (int i = 0; i < count; ++i)
								pageList[pageList.Count - 1 - i].max = count;
						}
					}
				}
			}
			catch (Exception e)
			{
				FileTool.RecordAndDispError(e);
			}

			return (pageMax = pageList.Count) > 0;
		}

		#endregion
		#region Start

		private void Start(int delay, int delta)
		{
			// Wraps around: with pageMax 3, pageIndex 2 and delta 1 gives 3, which becomes 0;
			// delta -1 from 0 gives 2.
			pageIndex += delta;
			if (pageIndex < 0)
			{
				pageIndex = pageMax - 1;
			}
			else if (pageIndex > (pageMax - 1))
			{
				pageIndex = 0;
			}

			NotifyPage page = pageList[pageIndex];

			Graphics graphics = CreateGraphics();
			dataList = new List<NotifyData>();
			ActualWidth = 0;
			// ActualHeight acts as the layout cursor: each AppendText places its element at the
			// current value and advances it, while icons are placed without advancing it.
			ActualHeight = MarginY;

			AppendText(graphics, new NotifyData(NotifyDataType.Header, string.Format("{0}\u3000{1} / {2}", "最新チェック", pageIndex + 1, pageMax)), MarginX, BetweenH);

			int left = MarginX + SpaceX;
			// The icon shares the row of the text appended next, which is shifted right past the
			// icon.
			AppendIcon(new NotifyData(NotifyDataType.Icon, ImageList32.GetIconIndex(page.item)), left, ActualHeight);
			AppendText(graphics, new NotifyData(page.item), left + WidthIcon + SpaceX, BetweenH);

			string comment;
			if ((comment = Macros.GetStringU(page.item.comment, MacroKey.popup, null)) != null)
			{
				AppendText(graphics, new NotifyData(NotifyDataType.Text, comment), MarginX + MarginA, BetweenA);
			}

			// Only feed pages list their articles, and the sub-page footer appears only when there
			// is more than one sub-page.
			if (page.item.type == FavType.Feed)
			{
				foreach (FavNode node in page.articles)
				{
					left = MarginX + MarginA;
					AppendIcon(new NotifyData(NotifyDataType.Icon, ImageList32.GetIconIndex(node)), left, ActualHeight);
					AppendText(graphics, new NotifyData(node), left + WidthIcon + SpaceX, BetweenA);
				}
				ActualHeight += BetweenA;

				if (page.max > 1)
					AppendText(graphics, new NotifyData(NotifyDataType.Footer, string.Format("{0}\u3000{1} / {2}", "サブページ", page.index, page.max)), MarginX + MarginA, BetweenA);
			}

			// The close button sits flush with the widest element at the top margin. When there
			// are several pages, the arrows go below the content from right to left, and GoBack's
			// bottom edge becomes the new height.
			int index = ActualWidth - WidthIcon;
			AppendIcon(new NotifyData(NotifyDataType.Close, 36), index, MarginY);

			if (pageMax > 1)
			{
				index -= SpaceX;
				AppendIcon(new NotifyData(NotifyDataType.GoForward, 18), index, ActualHeight);

				index -= WidthIcon + BetweenH;
				ActualHeight = AppendIcon(new NotifyData(NotifyDataType.GoBack, 17), index, ActualHeight);

			}

			ActualWidth += MarginX;
			ActualHeight += MarginY;

			cDisplay = new Rectangle(0, 0, ActualWidth, ActualHeight);

			graphics.Dispose();

			// Bottom corners start with the top edge at the work-area bottom minus the margin and
			// open upward; top corners open downward from the top margin.
			switch (pos_index)
			{
			case 0:
				ActualX = rScreen.Left + MarginX;
				CurrentY = rScreen.Bottom - MarginY;
				ActualY = CurrentY - ActualHeight;
				break;
			case 1:
				ActualX = rScreen.Right - ActualWidth - MarginX;
				CurrentY = rScreen.Bottom - MarginY;
				ActualY = CurrentY - ActualHeight;
				break;
			case 2:
				ActualX = rScreen.Left + MarginX;
				CurrentY = ActualY = rScreen.Top + MarginY;
				break;
			case 3:
				ActualX = rScreen.Right - ActualWidth - MarginX;
				CurrentY = ActualY = rScreen.Top + MarginY;
				break;
			}

			CurrentHeight = 1;
			lowerPosition = pos_index < 2;

			// gDisplay and each element's gRect are moved to screen coordinates at the fully
			// opened position, because hit tests compare them with Cursor.Position.
			gDisplay = cDisplay;
			gDisplay.Offset(ActualX, ActualY);
			foreach (NotifyData data in dataList)
			{
				data.gRect = data.cRect;
				data.gRect.Offset(ActualX, ActualY);
			}

			ChangeTimer(ClockStates.Start, delay);
		}
		/// <summary>
		/// Measures the text wrapped to notify_width minus the left offset and right margin; for
		/// example, width 300 at dx 33 leaves 252 pixels. One pixel is added to each truncated
		/// dimension, and dy is the gap left below the element.
		/// </summary>
		private void AppendText(Graphics inG, NotifyData inData, int dx, int dy)
		{
			SizeF size = inG.MeasureString(inData.text, inData.IsBold ? BoldFont : NormalFont, PrefTool.notify_width - MarginX - dx, StringFormat);
			inData.cRect = new Rectangle(dx, ActualHeight, 1 + (int)size.Width, 1 + (int)size.Height);
			dataList.Add(inData);
			ActualWidth = Math.Max(ActualWidth, inData.cRect.Right);
			ActualHeight = inData.cRect.Bottom + dy;
		}
		/// <summary>
		/// Places a square icon at (dx, dy) without touching the layout extent, and returns its
		/// bottom so a caller can advance the height.
		/// </summary>
		private int AppendIcon(NotifyData inData, int dx, int dy)
		{
			inData.cRect = new Rectangle(dx, dy, WidthIcon, WidthIcon);
			dataList.Add(inData);
			return inData.cRect.Bottom;
		}

		#endregion
		#region Paint

		// 文字列描画
		protected override void OnPaint(PaintEventArgs e)
		{
			// Elements with a negative index are text, drawn over a highlight when hot; the others
			// are icons drawn from the shared image list by index.
			foreach (NotifyData d in dataList)
			{
				if (d.index < 0)
				{
					if (d.isHot)
					{
						using (SolidBrush brush = new SolidBrush(AppearanceTool.notify_bg3))
						{
							e.Graphics.FillRectangle(brush, d.cRect);
						}
					}

					using (SolidBrush brush = new SolidBrush(GetColor(d)))
					{
						e.Graphics.DrawString(d.text, d.IsBold ? BoldFont : NormalFont, brush, d.cRect, StringFormat);
					}
				}
				else
				{
					ImageList32.DrawIcon(e.Graphics, d.index, d.cRect.X, d.cRect.Y);
				}
			}
		}
		private Color GetColor(NotifyData inData)
		{
			Color color = Color.Empty;

			if (inData.isPressed)
				color = AppearanceTool.notify_alink;
			else if (inData.isHot)
				color = AppearanceTool.notify_link;
			else
				switch (inData.type)
				{
				case NotifyDataType.Header:
				case NotifyDataType.Footer:
					color = AppearanceTool.notify_fg1;
					break;

				case NotifyDataType.Entry:
					color = AppearanceTool.notify_fg2;
					break;

				case NotifyDataType.Article:
				case NotifyDataType.Text:
					color = AppearanceTool.notify_article;
					break;
				}

			return color;			
		}

		// 背景描画
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(cDisplay, AppearanceTool.notify_bg2, AppearanceTool.notify_bg1, LinearGradientMode.Horizontal))
			{
				e.Graphics.FillRectangle(brush, cDisplay);
			}

			e.Graphics.DrawRectangle(Pens.Silver, 2, 2, ActualWidth - 4, ActualHeight - 4);
			e.Graphics.DrawLine(Pens.Silver, 0, 0, ActualWidth, 0);
			e.Graphics.DrawLine(Pens.White, 0, 1, ActualWidth, 1);
			e.Graphics.DrawLine(Pens.DarkGray, 3, 3, ActualWidth - 4, 3);
			e.Graphics.DrawLine(Pens.DimGray, 4, 4, ActualWidth - 5, 4);
			e.Graphics.DrawLine(Pens.Silver, 0, 0, 0, ActualHeight);
			e.Graphics.DrawLine(Pens.White, 1, 1, 1, ActualHeight);
			e.Graphics.DrawLine(Pens.DarkGray, 3, 3, 3, ActualHeight - 4);
			e.Graphics.DrawLine(Pens.DimGray, 4, 4, 4, ActualHeight - 5);
			e.Graphics.DrawLine(Pens.DarkGray, 1, ActualHeight - 1, ActualWidth - 1, ActualHeight - 1);
			e.Graphics.DrawLine(Pens.White, 3, ActualHeight - 3, ActualWidth - 3, ActualHeight - 3);
			e.Graphics.DrawLine(Pens.Silver, 4, ActualHeight - 4, ActualWidth - 4, ActualHeight - 4);
			e.Graphics.DrawLine(Pens.DarkGray, ActualWidth - 1, 1, ActualWidth - 1, ActualHeight - 1);
			e.Graphics.DrawLine(Pens.White, ActualWidth - 3, 3, ActualWidth - 3, ActualHeight - 3);
			e.Graphics.DrawLine(Pens.Silver, ActualWidth - 4, 4, ActualWidth - 4, ActualHeight - 4);
		}

		#endregion
		#region Callback(Window)

		// ホット状態の更新
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Hover tracking runs only while the page is fully shown, and not while a press or the
			// browser menu is active.
			if (ClockState != ClockStates.Showing)
				return;
			if (openBrowserMenu || isPressed)
				return;

			bool update = false;
			bool hand = false;

			foreach (NotifyData d in dataList)
			{
				if (!d.IsText)
				{
					if (d.gRect.Contains(Cursor.Position))
					{
						if (!d.isHot)
						{
							update = true;
						}
						hand = true;
						d.isHot = true;
					}
					else
					{
						if (d.isHot)
						{
							update = true;
						}
						d.isHot = false;
					}
				}
			}

			if (update)
			{
				Cursor = hand ? Cursors.Hand : Cursors.Default;
				Invalidate();
			}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (ClockState != ClockStates.Showing)
				return;
			if (openBrowserMenu)
				return;

			if ((e.Button != MouseButtons.Left) &&
				(e.Button != MouseButtons.Right))
				return;

			// Marks the element under the cursor as pressed and clears the rest; the window-level
			// isPressed tells OnMouseUp and OnMouseMove that a press is in progress.
			foreach (NotifyData d in dataList)
			{
				if (!d.IsText)
				{
					if (d.gRect.Contains(Cursor.Position))
					{
						d.isPressed = true;
						isPressed = true;
					}
					else
					{
						d.isPressed = false;
					}
				}
			}

			if (isPressed)
			{
				Invalidate();
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (ClockState != ClockStates.Showing)
				return;
			if (openBrowserMenu)
				return;
			if (!isPressed)
				return;

			if ((e.Button != MouseButtons.Left) &&
				(e.Button != MouseButtons.Right))
				return;

			isPressed = false;
			// Only the first pressed element counts, and its action fires only if the button is
			// released over it; releasing elsewhere just clears the press.
			foreach (NotifyData d in dataList)
			{
				if (!d.IsText && d.isPressed)
				{
					if (d.gRect.Contains(Cursor.Position))
					{
						switch (d.type)
						{
						case NotifyDataType.Close:
							if (e.Button == MouseButtons.Left)
								DoClose();
							break;

						case NotifyDataType.GoBack:
						case NotifyDataType.GoForward:
							if (e.Button == MouseButtons.Left)
								DoNext(d.type);
							break;

						case NotifyDataType.Header:
							if (e.Button == MouseButtons.Left)
							{
								NotifyClick(this, new NotifyEventArgs(CommandType.EnumRecentItems, null));
								DoCloseWithCondition();
							}
							break;

						case NotifyDataType.Entry:
						case NotifyDataType.Article:
							// A right click keeps the element highlighted and opens the browser
							// menu, whose handlers use hitData; a left click moves to the node.
							if (e.Button == MouseButtons.Right)
							{
								hitData = d;
								openBrowserMenu = true;
								BrowserMenu.Show(this, new Point(e.X, e.Y));
							}
							else
							{
								NotifyClick(this, new NotifyEventArgs(CommandType.MoveToItem, d.node));
								DoCloseWithCondition();
							}
							break;
						}
					}

					Cursor = Cursors.Default;
					// While the menu is open the flags stay set, so the element stays highlighted
					// until OnBrowserMenuClosed clears them.
					if (!openBrowserMenu)
					{
						d.isPressed = false;
						d.isHot = false;
						Invalidate();
					}
					break;
				}
			}
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Restarts the full display wait that the Showing tick left unarmed while the cursor
			// was inside.
			if (!openBrowserMenu && ClockState == ClockStates.Showing)
				timer.Change(DisplayTime, Timeout.Infinite);
		}
		private void OnBrowserMenuClick(object sender, EventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			// The chosen menu item's Tag is passed on as the command for the right-clicked node.
			NotifyClick(this, new NotifyEventArgs(item.Tag, hitData.node));
			DoCloseWithCondition();
		}
		private void OnBrowserMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			openBrowserMenu = false;
			hitData.isHot = hitData.isPressed = false;
			Invalidate();

			if (!gDisplay.Contains(Cursor.Position))
				timer.Change(DisplayTime, Timeout.Infinite);
		}

		#endregion
	}

	#region NotifyEventArgs

	/// <summary>
	/// NotifyEvent引数
	/// </summary>
	public class NotifyEventArgs : EventArgs
	{
		public FavNode node;
		/// <summary>
		/// Holds either a CommandType value or a browser menu item's Tag; node is null for the
		/// header command.
		/// </summary>
		public object command;

		public NotifyEventArgs(object inCommand, FavNode inNode) { command = inCommand; node = inNode; }
	}

	#endregion
}
