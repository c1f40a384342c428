using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace iCBM3
{
  /// <summary>
  /// image combo items (combo items with an icon image)
  /// </summary>
  public class ImageComboItem
  {
    /// <summary>
    /// constructor
    /// </summary>
    public ImageComboItem() { }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="inText">item text</param>
    public ImageComboItem(string inText)
    {
      text = inText;
    }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="inText">item text</param>
    /// <param name="inIcon">item icon</param>
    public ImageComboItem(string inText, Image inIcon)
    {
      this.text = inText;
      this.icon = inIcon;
    }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="inText">item text</param>
    /// <param name="inIcon">item icon</param>
    /// <param name="inTag">item tag</param>
    public ImageComboItem(string inText, Image inIcon, object inTag)
    {
      text = inText;
      icon = inIcon;
      // The tag is held as is and not read by this class; it lets the caller link the entry back
      // to its own data.
      tag = inTag;
    }

    /// <summary>
    /// Fields are left unset by the parameterless constructor, so the text, icon and tag may each
    /// be null until assigned.
    /// </summary>
    private string text;
    private Image icon;
    private object tag;

    /// <summary>
    /// get or set the item icon
    /// </summary>
    public Image IconImage
    {
      get { return icon; }
      set { icon = value; }
    }

    /// <summary>
    /// get or set the item tag
    /// </summary>
    public object Tag
    {
      get { return tag; }
      set { tag = value; }
    }

    /// <summary>
    /// get or set the item text
    /// </summary>
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    /// <summary>
    /// display text string
    /// </summary>
    /// <returns>text</returns>
    public override string ToString()
    {
      // The list control shows whatever this returns, so the item's label comes from this text;
      // when no text was given it returns null and the entry has no visible label.
      return text;
    }
  }
}
