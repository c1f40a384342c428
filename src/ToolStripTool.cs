/*
 * Static factories that build configured ToolStrip items: buttons, drop-down and split buttons, a
 * text box, combo boxes and number spinners. The button variants share CommonSetupToolBarItem,
 * which picks how caption and image are shown from the global caption setting and from which of
 * text and icon are given, then applies the icon. Overloads without text pass null, which always
 * gives image-only display.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3
{
	///
	/// ToolStripTool class
	/// 
	public class ToolStripTool
	{
		public static ToolStripButton NewToolBarButton(
			string inText, string inTip, object inIcon,
			object inTag, System.EventHandler inHandler)
		{
			ToolStripButton button = new ToolStripButton();
			CommonSetupToolBarItem(button, inText, inTip, inIcon);
			button.Tag = inTag;
			// Click fires for the whole button; the split button below uses ButtonClick instead,
			// so its arrow only opens the menu.
			button.Click += inHandler;
			return button;
		}
		
		public static ToolStripButton NewToolBarButton(
			string inTip, object inIcon,
			object inTag, System.EventHandler inHandler)
		{
			return NewToolBarButton(null, inTip, inIcon, inTag, inHandler);
		}
		
		public static ToolStripDropDownButton NewToolBarDropDownButton(
			string inText, string inTip, object inIcon, params ToolStripItem[] inItems)
		{
			ToolStripDropDownButton button = new ToolStripDropDownButton();
			CommonSetupToolBarItem(button, inText, inTip, inIcon);
			// A null item array leaves the drop-down empty for the caller to fill later.
			if (inItems != null)
				button.DropDownItems.AddRange(inItems);
			return button;
		}
		
		public static ToolStripDropDownButton NewToolBarDropDownButton(string inTip, object inIcon)
		{
			return NewToolBarDropDownButton(null, inTip, inIcon, null);
		}
		
		public static ToolStripSplitButton NewToolBarSplitButton(
			string inText, string inTip, object inIcon,
			object inTag, System.EventHandler inHandler, ContextMenuStrip inMenu)
		{
			ToolStripSplitButton button = new ToolStripSplitButton();
			CommonSetupToolBarItem(button, inText, inTip, inIcon);
			button.Tag = inTag;
			button.ButtonClick += inHandler;
			button.DropDown = inMenu;
			return button;
		}
		
		public static ToolStripSplitButton NewToolBarSplitButton(
			string inTip, object inIcon,
			object inTag, System.EventHandler inHandler, ContextMenuStrip inMenu)
		{
			return NewToolBarSplitButton(null, inTip, inIcon, inTag, inHandler, inMenu);
		}
		
		public static ToolStripTextBoxEx NewToolBarTextBox()
		{
			ToolStripTextBoxEx box = new ToolStripTextBoxEx();
			return box;
		}
		
		public static ToolStripImageCombo NewToolBarComboBox(
			string inTip, object inTag, System.EventHandler inHandler,
			int inWidth, string[] inItems, int inIndex)
		{
			ToolStripImageCombo combo = new ToolStripImageCombo();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.MaxDropDownItems = inItems.Length;
			combo.AutoSize = false;
			combo.Width = inWidth;
			combo.ToolTipText = inTip;
			combo.Tag = inTag;
			// The handler is attached before the starting index is set, so it may run once during
			// construction.
			combo.SelectedIndexChangedEx += inHandler;
			combo.ImageCombo.Items.AddRange(inItems);
			// Clamps the index into the item range: with 3 items, 5 becomes 2 and -1 becomes 0.
			combo.SelectedIndex = Math.Min(inItems.Length - 1, Math.Max(0, inIndex));
			return combo;
		}
		
		public static ToolStripImageCombo NewToolBarComboBox(string inTip, object inTag)
		{
			ToolStripImageCombo combo = new ToolStripImageCombo();
			// This variant is editable, starts with an empty item list and gets its own ToolTip
			// object.
			combo.DropDownStyle = ComboBoxStyle.DropDown;
			combo.ImageCombo.tooltip = new ToolTip();
			combo.MaxDropDownItems = 20;
			combo.AutoSize = true;
			combo.ToolTipText = inTip;
			combo.Tag = inTag;
			return combo;
		}
		
		public static ToolStripNumericUpDown NewToolBarNumericUpDown(
			object inTag, System.EventHandler inHandler, 
			int width, int min, int max, int inc, int val)
		{
			ToolStripNumericUpDown updown = new ToolStripNumericUpDown();
			updown.AutoSize = false;
			updown.Width = width;
			updown.Minimum = min;
			updown.Maximum = max;
			updown.NumericUpDown.Increment = inc;
			// Limits are set before the value, and the handler is attached after it, so setting
			// the starting value does not reach inHandler.
			updown.Value = val;
			updown.Tag = inTag;
			updown.ValueChanged += inHandler;
			return updown;
		}

		private static void CommonSetupToolBarItem(ToolStripItem inItem, string inText, string inTip, object inIcon)
		{
			// With captions on and text given, text is drawn under the image. With text but no
			// icon, only text is shown. In every other case only the image is shown, so an item
			// with neither shows nothing.
			if (AppearanceTool.toolbar_caption_show && inText != null) {
				inItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				inItem.TextImageRelation = TextImageRelation.ImageAboveText;
				inItem.Text = inText;
			} else if (inText != null && inIcon == null) {
				inItem.DisplayStyle = ToolStripItemDisplayStyle.Text;
				inItem.Text = inText;
			} else {
				inItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
			}
			
			inItem.ToolTipText = inTip;
			if (inIcon != null) {
				// An IconType or int selects an image by ImageIndex from the owning strip's image
				// list. Any other object must be an Image, or the cast throws
				// InvalidCastException.
				if (inIcon.GetType() == typeof(IconType)) {
					inItem.ImageIndex = (int)((IconType)inIcon);
				} else if (inIcon.GetType() == typeof(int)) {
					inItem.ImageIndex = (int)inIcon;
				} else {
					inItem.Image = (Image)inIcon;
				}
			}
		}
	}
}
