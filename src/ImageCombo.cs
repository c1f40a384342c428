/*
 * An owner-drawn combo box. It draws each ImageComboItem as its icon, sized to the ImageList32
 * icon size, followed by its text; other items are drawn as their ToString text. In editable
 * DropDown style, the selected item's text is shown in the tooltip while the list is open and
 * hidden when it closes. The tooltip field is used without a null check there, so the owner must
 * assign it. Mouse-wheel input is swallowed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace iCBM3
{
	public class ImageCombo : System.Windows.Forms.ComboBox
	{
		private const int OFFSET1 = 2;
		private const int OFFSET2 = 4;
		public	ToolTip tooltip;

		public ImageCombo() { DrawMode = DrawMode.OwnerDrawFixed; }
 
		/// <summary>
		/// Marking the wheel event handled, without calling the base, stops scrolling from changing
		/// the selection.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {if (e is HandledMouseEventArgs h) h.Handled = true;}

		protected override void OnDrawItem(DrawItemEventArgs e) {
			int img_x, str_x;
			int img_y, str_y;
			e.DrawBackground();
			e.DrawFocusRectangle();
			str_x = e.Bounds.Left + OFFSET1;
			// Centers the text vertically, using 0 when the font is taller than the item.
			str_y = e.Bounds.Top + Math.Max(0, (e.Bounds.Height - e.Font.Height)/2);
			Brush brush = new SolidBrush(e.ForeColor);
			// Index -1 is the edit/selection area, drawn with the current Text.
			if( e.Index < 0 ) {
				e.Graphics.DrawString(this.Text, e.Font, brush, str_x, str_y);
			}
			else if (Items[e.Index].GetType() == typeof(ImageComboItem)) {
				ImageComboItem item = (ImageComboItem)Items[e.Index];
				if ( item.IconImage != null ) {
					img_x = str_x;
					img_y = e.Bounds.Top + (e.Bounds.Height - ImageList32.IconList.ImageSize.Height) / 2;
					Rectangle rect = new Rectangle(img_x, img_y, ImageList32.IconList.ImageSize.Width, ImageList32.IconList.ImageSize.Height);
					e.Graphics.DrawImage(item.IconImage, rect);
					// The text starts after the icon plus an OFFSET2 gap.
					str_x += rect.Width + OFFSET2;
				}
				e.Graphics.DrawString(item.Text, e.Font, brush, str_x, str_y);
				if ( DropDownStyle == ComboBoxStyle.DropDown && (e.State & DrawItemState.Selected) == DrawItemState.Selected ) {
					tooltip.Show(item.Text, this, str_x, e.Bounds.Top);
				}
			} 
			else {
				string itemText = Items[e.Index].ToString();
				e.Graphics.DrawString(itemText, e.Font, brush, str_x, str_y);
				if ( DropDownStyle == ComboBoxStyle.DropDown && (e.State & DrawItemState.Selected) == DrawItemState.Selected ) {
					tooltip.Show(itemText, this, str_x, e.Bounds.Top);
				}
			}
			brush.Dispose();
		}

		protected override void OnDropDownClosed(EventArgs e) {
			if ( DropDownStyle == ComboBoxStyle.DropDown ) {
				tooltip.Hide(this);
			}
			base.OnDropDownClosed(e);
		}
	}
}
