/*
 * Holds one element of the notification popup, either a text line or an icon, along with its
 * window and screen rectangles and its hover and press flags. When built from a node, the text is
 * the node's title with line breaks removed, plus its modified time; feed entries leave the time
 * out.
 */
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3
{
	/// <summary>
	/// NotifyWindowの表示要素
	/// </summary>
	public class NotifyData
	{
		public NotifyData(NotifyDataType inType, int inIndex)
		{
			type = inType;
			index = inIndex;
		}
		public NotifyData(NotifyDataType inType, string inText)
		{
			type = inType;
			text = inText;
		}
		public NotifyData(FavNode inNode)
		{
			// テキストの生成
			if (inNode.IsArticle)
			{
				type = NotifyDataType.Article;
				text = HtmlTool.RemoveLineBreaks(inNode.title) + ModifiedDateTime(inNode);
			}
			else
			{
				type = NotifyDataType.Entry;
				text = HtmlTool.RemoveLineBreaks(inNode.LabelTitle);
				if (inNode.type != FavType.Feed)
					text += ModifiedDateTime(inNode);
			}

			// ノードの保持
			node = inNode;
		}

		public NotifyDataType type;
		public string text = "";
		/// <summary>
		/// This stays -1 for text elements, and painting treats any index of zero or more as an
		/// icon to draw.
		/// </summary>
		public int index = -1;
		public FavNode node;
		public bool isHot, isPressed;
		public Rectangle cRect, gRect;

		public bool IsText
		{
			get { return type == NotifyDataType.Icon || type == NotifyDataType.Text || type == NotifyDataType.Footer; }
		}
		public bool IsBold
		{
			get { return type == NotifyDataType.Header || type == NotifyDataType.Footer || type == NotifyDataType.Entry; }
		}

		private static string ModifiedDateTime(FavNode inNode)
		{
			return "\u3000(" + FavTool.GetShortDateTime(inNode.modified) + ")";
		}
	}
}
