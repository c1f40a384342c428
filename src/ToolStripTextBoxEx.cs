/*
 * A tool strip text box that stretches over the width its tool strip leaves free.
 */
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3 {

  public class ToolStripTextBoxEx : ToolStripTextBox {

    /// <summary>
    /// Width is whatever the owner's display rectangle leaves after this box's margin, a visible
    /// overflow button and every other available item not on the overflow.
    /// </summary>
    public override Size GetPreferredSize(Size constrainingSize) {
      // On the overflow menu, without an owner, or in a vertical strip, the box keeps its default
      // size.
      if (IsOnOverflow || Owner == null || Owner.Orientation == Orientation.Vertical)
        return DefaultSize;
      int width = Owner.DisplayRectangle.Width - Margin.Horizontal;
      if (Owner.OverflowButton.Visible)
        width -= Owner.OverflowButton.Width + Owner.OverflowButton.Margin.Horizontal;
      foreach (ToolStripItem item in Owner.Items) {
        if (item != this && !item.IsOnOverflow && item.Available)
          width -= item.Width + item.Margin.Horizontal;
      }
      Size size = base.GetPreferredSize(constrainingSize);
      // The base preferred size supplies the height; the width never drops below the default, even
      // on a crowded strip.
      size.Width = System.Math.Max(DefaultSize.Width, width);
      return size;
    }

  }
}
