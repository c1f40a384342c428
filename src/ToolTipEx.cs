/*
 * Owner-drawn tooltip that stacks text blocks, each coloured by its type, above a point in a
 * parent control. ShowToolTip hands the blocks to Prepare. Prepare measures them, stores each
 * block's rectangle and the popup size in shared fields, keeps the position inside the combined
 * screen area and opens the tooltip. The Popup handler then applies that size, and the Draw
 * handler paints each block in its stored rectangle, so Prepare must run before every show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3
{
	///
	/// ToolTipEx
	/// 
	public class ToolTipEx : ToolTip
	{
		private Control mother;		// parent control
		private Rectangle rScreen;
		private StringFormat format;
		private Font nFont;
		private Font bFont;
		private Size winSize;		// popup size (calc in prepare)
		private ToolTipExContent[] contents;	// popup items
		private const int MAXWIDTH = 450;		// max contents width
		private const int MARGIN = 6;	// margin
		private const int SPACE = 3;	// space between text
		private const int OFFX = 3;		// horizontal offset
		private const int OFFY = 8;		// vertical offset
		
		///
		/// initialize
		/// 
		public ToolTipEx(Control inCont) : base()
		{
			mother = inCont;
			nFont = Control.DefaultFont;
			bFont = nFont;
			rScreen = new Rectangle(0,0,0,0);
			foreach (Screen s in Screen.AllScreens) {
				// Union of all monitor bounds, used to keep the popup on the desktop.
				rScreen = Rectangle.Union(rScreen, s.Bounds);
			}
			format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;
			format.Trimming = StringTrimming.None;
			OwnerDraw = true;
			this.Popup += new PopupEventHandler(OnPopup);
			this.Draw += new DrawToolTipEventHandler(OnDraw);
		}
		
		///
		///	make popup
		/// 
		private void OnPopup(object sender, PopupEventArgs e)
		{
			e.ToolTipSize = winSize;
		}
		
		///
		/// draw popup
		/// 
		private void OnDraw(object sender, DrawToolTipEventArgs e)
		{
			e.DrawBackground();
			e.DrawBorder();
			if (contents != null) {		// has some contents
				Color color = Color.Empty;
				Font font;
				foreach (ToolTipExContent tc in contents) {
					// draw a part of text
					if (tc.text.Length > 0) {
						switch (tc.type) {
							case ToolTipExContentType.Popup:
								color = AppearanceTool.tooltip_popup;
								break;
							case ToolTipExContentType.Error:
								color = AppearanceTool.tooltip_error;
								break;
							case ToolTipExContentType.News:
								color = AppearanceTool.tooltip_news;
								break;
							default:
								color = this.ForeColor;
								break;
						}
						// Blocks of the enum's default type use the bold font; others use the
						// normal one. Both are the same font until Font is assigned.
						font = (tc.type != default(ToolTipExContentType)) ? nFont : bFont;
						using (SolidBrush brush = new SolidBrush(color))
							e.Graphics.DrawString(tc.text, font, brush, tc.rect, format);
					}
				}
			}
		}
		
		/// 
		/// preparatory for drawing
		/// 
		private void Prepare(Point inP, ToolTipExContent[] inContents)
		{
			contents = inContents;
			int h = MARGIN;
			int w = 0;
			// calculate size of contents
			using (Graphics g = mother.CreateGraphics()) {
				SizeF prop;
				foreach (ToolTipExContent tc in contents) {
					// calc size for a item
					if (tc.text.Length > 0) {
						prop = g.MeasureString(tc.text, tc.type != default(ToolTipExContentType) ? nFont : bFont, MAXWIDTH, format);
						// A SPACE gap goes before each non-default block that is not first.
						// Example: a default block whose rectangle is 15 high, at y 6, ends at 21.
						// A following non-default block starts at 24 and ends at 39. With the
						// bottom margin, the popup is 45 high.
						if (h > MARGIN && tc.type != default(ToolTipExContentType))
							h += SPACE;
						// Adding 1 covers the fraction lost when the float size is truncated.
						tc.rect = new Rectangle(MARGIN, h, (int)prop.Width+1, (int)prop.Height+1);
						if (tc.rect.Width > w) w = tc.rect.Width;
						h += tc.rect.Height;
					}
				}
				h += MARGIN;
				w += MARGIN * 2;
				winSize = new Size(w, h);	// popup size
			}
			
			// position
			int x = inP.X + OFFX, y = inP.Y - OFFY - h;
			// Checks the popup's top-right corner in screen coordinates. If it runs 30 pixels past
			// the right edge, x moves left by 30. If it lies above the top, y moves down by the
			// overshoot.
			Point np = mother.PointToScreen(new Point(x+w, y));
			if (np.X > rScreen.Right) 
				x -= np.X - rScreen.Right;
			if (np.Y < rScreen.Top)
				y += rScreen.Top - np.Y;
			
			// show tooltip
			this.Show("X", mother, x, y);
		}
		
		public void ShowToolTip(Point inP, ToolTipExContent[] inContents)
		{
			// Requests are ignored unless the parent's form is the active form.
			if (mother.TopLevelControl != Form.ActiveForm) return;
			if (inContents == null)
				HideToolTip();
			else
				Prepare(inP, inContents);
		}
		
		public void HideToolTip()
		{
			if (mother.TopLevelControl != Form.ActiveForm) return;
			if (this.Active)
				this.Hide(mother);
		}
		
		public Font Font {
			get { return nFont; }
			set {
				// The fonts handed in become the tooltip's own; the ones they replace are
				// disposed, except the shared default font it starts with.
				if (bFont != nFont) bFont.Dispose();
				if (nFont != Control.DefaultFont) nFont.Dispose();
				nFont = value;
				bFont = new Font(nFont, FontStyle.Bold);
			}
		}
	}
	
	public class ToolTipExContent 
	{
		public ToolTipExContentType type;
		public string text;
		public Rectangle rect;
		
		public ToolTipExContent(ToolTipExContentType inType, string inText)
		{
			type = inType;
			// Text is trimmed, so whitespace-only blocks are skipped when measuring and drawing.
			// inText must not be null.
			text = inText.Trim();
		}
	}
}
