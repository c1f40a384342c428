using System;
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3
{
	/// <summary>
	/// 最前面ドロップエリア窓
	/// Three drop zones, for a link, a feed and an extract item. A drop on a zone raises
	/// BaseDragEnter / BaseDragDrop with the zone as sender and its DropType in the zone's Tag.
	/// The place and the top-most state are kept in PrefTool.pwin_pos / pwin_topmost.
	/// </summary>
	public class DropPocketWindow : Form
	{
		public event DragEventHandler BaseDragEnter;
		public event DragEventHandler BaseDragDrop;

		private Label[] zones;
		private ToolStripMenuItem topMostItem;

		public DropPocketWindow()
		{
			Text = "ドロップポケット";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Location = PrefTool.pwin_pos;
			TopMost = PrefTool.pwin_topmost;
			ClientSize = new Size(180, 60);

			zones = new Label[] { NewZone("Link", DropType.link), NewZone("Feed", DropType.feed), NewZone("抽出", DropType.extract) };
			TableLayoutPanel panel = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = zones.Length, RowCount = 1 };
			foreach (Label zone in zones) {
				panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / zones.Length));
				panel.Controls.Add(zone);
			}
			Controls.Add(panel);

			topMostItem = new ToolStripMenuItem("最前面に表示", null, OnTopMostClick) { Checked = TopMost };
			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Items.Add(topMostItem);
			ContextMenuStrip.Items.Add(MenuTool.NewSeperator());
			ContextMenuStrip.Items.Add(new ToolStripMenuItem("閉じる", null, (s, e) => Close()));
			foreach (Label zone in zones) { zone.ContextMenuStrip = ContextMenuStrip; }

			LocationChanged += (s, e) => { if (WindowState == FormWindowState.Normal) PrefTool.pwin_pos = Location; };
			SetupAppearance();
		}

		private Label NewZone(string inText, DropType inType)
		{
			Label zone = new Label() { Text = inText, Tag = inType, Dock = DockStyle.Fill, Margin = new Padding(1), TextAlign = ContentAlignment.MiddleCenter, AllowDrop = true };
			zone.DragEnter += (s, e) => { if (BaseDragEnter != null) BaseDragEnter(s, e); };
			zone.DragDrop += (s, e) => { if (BaseDragDrop != null) BaseDragDrop(s, e); };
			return zone;
		}

		/// <summary>外観を設定</summary>
		public void SetupAppearance()
		{
			zones[0].BackColor = AppearanceTool.pocket_bg1;
			zones[1].BackColor = AppearanceTool.pocket_bg2;
			zones[2].BackColor = AppearanceTool.pocket_bg3;
			Opacity = AppearanceTool.pocket_opacity;
		}

		private void OnTopMostClick(object sender, EventArgs e)
		{
			PrefTool.pwin_topmost = TopMost = topMostItem.Checked = !TopMost;
		}
	}
}
