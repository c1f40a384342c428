/*
 * Hosts a tag cloud under a toolbar and relays the cloud's events to this panel's own events. The
 * host calls Setup and CreateTagCloud; the awaited WebView2 initialization finishes before the
 * cloud is added to the content panel. Toolbar items share one click handler, which looks up the
 * command stored in each item's Tag. Sort, minimum and maximum changes are saved to PrefTool and
 * then redrawn through Display, while the public forwarding methods need TagCloud to exist first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace iCBM3
{
    public class TagCloudPanelClass : UserControl
    {
		//-------------------------------------------------------------------------------------------------------
		// タグブラウザ
		// CtrlPanel
		//		- TagCloudPanelClass	: タグクラウドのコンテナ	<<---ここ---
		//			- TagCloudClass		: タグクラウド本体（WebView2）
		//			- ToolStrip
		//				- 最小値/最大値	: タグを表示する定義数しきい値
		//-------------------------------------------------------------------------------------------------------

		public TagCloudClass			TagCloud;
		private ToolStripImageCombo		SortBox;
		private ToolStripNumericUpDown	NumMin, NumMax;
		private IContainer				components;
		private ToolStrip				ts;
		private Panel					pn;
		public event NoArgsEventHandler		EnableAll;
		public event RetBooleanEventHandler	EnableAutoFocus;
		public event BooleanEventHandler	SetAutoFocus;
		public event SearchEventHandler		Search;
		public event ShowTagMenuEventHandler ShowTagMenu;
		public event NoArgsEventHandler		HideTagMenu;

        public TagCloudPanelClass()
        {
            InitializeComponent();
        }


		//--------------------------------------------------------------------------
		// タグクラウドを作成
		//--------------------------------------------------------------------------
		public async Task CreateTagCloud()
		{
			// SetupTagBinder runs before the handlers are wired, and the cloud is only shown after
			// WebView2 has finished initializing.
			TagCloud		= new TagCloudClass();
			TagCloud.Dock	= DockStyle.Fill;
			TagCloud.SetupTagBinder();

			// This binds the EnableAll handler that exists at this moment, so a handler must
			// already be attached. Handlers attached later are never reached, unlike the wrapped
			// events below, which read the event at call time.
			TagCloud.EnableAll			+= new NoArgsEventHandler(EnableAll.Invoke);
			TagCloud.EnableAutoFocus	+= new RetBooleanEventHandler(OnEnableAutoFocus);
			TagCloud.SetAutoFocus		+= new BooleanEventHandler(OnSetAutoFocus);
			TagCloud.Search				+= new SearchEventHandler(OnSearch);
			TagCloud.ShowTagMenu		+= new ShowTagMenuEventHandler(OnShowTagMenu);
			TagCloud.HideTagMenu		+= new NoArgsEventHandler(OnHideTagMenu);
			await TagCloud.InitializeWebView2Async();
			
			pn.SuspendLayout();
			pn.Controls.Add(TagCloud);
			pn.ResumeLayout();
		}

		/// <summary>
		/// These values are stored in each toolbar item's Tag, and OnCommandClick casts them back.
		/// </summary>
		private enum TagPanelCommand
		{
			Refresh = 0,
			Sort,
			Min,
			Max,
			SetMin,
			SetMax,
		};

		public void Setup()
		{
			//	ImageList
			EventHandler Handle = new EventHandler(OnCommandClick);
			// This must run before SetupAppearance, which sets the fonts of SortBox, NumMin and
			// NumMax created here.
			ts.ImageList		= ImageList32.IconList;
			ts.ImageScalingSize	= ImageList32.IconList.ImageSize;

			//	タグの最新取得
			ts.Items.Add(ToolStripTool.NewToolBarButton(Constants.GetMenuTitle(CommandType.RefreshTagCloud),
						IconType.Tags, TagPanelCommand.Refresh, Handle));
			
			//	SortBox
			ts.Items.Add(SortBox = ToolStripTool.NewToolBarComboBox("整列方法", TagPanelCommand.Sort, Handle, 90,
						 new string[]{"タグ名昇順", "タグ名降順", "定義数昇順", "定義数降順"}, PrefTool.cloud_disp_sort));

			//	Min/Max
			ts.Items.Add(ToolStripTool.NewToolBarButton("Min", "最小値をセット", null, TagPanelCommand.SetMin, Handle));
			// Both spinners allow 1 to 10000 in steps of 1, starting from the saved preferences.
			ts.Items.Add(NumMin = ToolStripTool.NewToolBarNumericUpDown(TagPanelCommand.Min, Handle, 47,
						1, 10000, 1, PrefTool.cloud_disp_min));
			ts.Items.Add(ToolStripTool.NewToolBarButton("Max", "最大値をセット", null, TagPanelCommand.SetMax, Handle));
			ts.Items.Add(NumMax = ToolStripTool.NewToolBarNumericUpDown(TagPanelCommand.Max, Handle, 47,
						1, 10000, 1, PrefTool.cloud_disp_max));
			
			foreach(ToolStripItem it in ts.Items)
				it.Margin = new Padding(0);	
			
			NumMin.Margin = NumMax.Margin	= new Padding(0);
		}

		public void SetupAppearance()
		{
			ts.BackColor				= AppearanceTool.skin_bg;
			ts.BackgroundImageLayout	= AppearanceTool.skin_layout;
			ts.BackgroundImage			= AppearanceTool.skin_image;

			ToolStripImageCombo	C = SortBox;
			C.Font = NumMin.Font = NumMax.Font	= new Font(
						AppearanceTool.GetFontName(AppearanceTool.toolbar_font_name),
						AppearanceTool.GetFontSize(AppearanceTool.toolbar_font_size));
		}

		private void OnCommandClick(object sender, EventArgs e)
		{
			ToolStripItem	T = (ToolStripItem)sender;
			if(T.Tag != null)
			{
				// Refresh, SetMin and SetMax return early. Sort, Min and Max save their preference
				// and fall through to the redraw at the end.
				switch((TagPanelCommand)T.Tag)
				{
				 case TagPanelCommand.Refresh:	//	更新	----------------------------------
					if(TagCloud != null)
						UpdateTagCloud();
					return;
				 case TagPanelCommand.Sort:		//	整列方法
					PrefTool.cloud_disp_sort = ((ToolStripImageCombo)T).SelectedIndex;
					break;
				 case TagPanelCommand.Min:		//	最少値
					PrefTool.cloud_disp_min = (int)((ToolStripNumericUpDown)T).Value;
					break; 
				 case TagPanelCommand.Max: 		//	最大値
					PrefTool.cloud_disp_max = (int)((ToolStripNumericUpDown)T).Value;
					break;
				 case TagPanelCommand.SetMin: 	//	Min をタグの最小値にセット
					// This clamps the cloud's smallest count into 1 to Maximum. For example, a
					// count of 0 becomes 1, and 25000 becomes 10000 when Maximum is 10000.
					NumMin.Value	= Math.Max(1, Math.Min(NumMin.NumericUpDown.Maximum, (Decimal)TagCloud.minCount));
					return;
				 case TagPanelCommand.SetMax: 	//	Max をタグの最大値にセット
					NumMax.Value	= Math.Max(1, Math.Min(NumMax.NumericUpDown.Maximum, (Decimal)TagCloud.maxCount));
					return;
				}
				// Refresh returns before this point, so it is skipped on refresh.
				if(TagCloud != null)
					TagCloud.Display();
			}
		}

		private bool OnEnableAutoFocus()
		{
			// Each wrapper calls the host's event without a null check, so the host must subscribe
			// before the cloud raises it.
			return EnableAutoFocus();
		}

		private void OnSetAutoFocus(bool b)
		{
			SetAutoFocus(b);
		}

		private bool OnSearch(object inMethod, string inKey)
		{
			return Search(inMethod, inKey);
		}

		private void OnShowTagMenu(Control inCont, Point inP, string inTag)
		{
			ShowTagMenu(inCont, inP, inTag);
		}
		
		private void OnHideTagMenu()
		{
			HideTagMenu();
		}

		//--------------------------------------------------------------------------
		// BroadCaster
		//--------------------------------------------------------------------------
		public void SelectTag(string inTag)
		{
			// These forwarding methods assume CreateTagCloud has already assigned TagCloud.
			TagCloud.SelectTag(inTag);
		}
		public void SearchTagByList(FavNode inFind)
		{
			TagCloud.SearchTagByList(inFind);
		}
		public void UpdateTagCloud()
		{
			TagCloud.UpdateTagCloud();
		}
		public void RefreshTagCloud()
		{
			TagCloud.RefreshTagCloud();
		}
		public void SetupTagBinder()
		{
			TagCloud.SetupTagBinder();
		}
		public void ClearSelect()
		{
			TagCloud.ClearSelect();
		}
		public void FocusTag2(string inTag)
		{
			TagCloud.FocusTag2(inTag);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ts = new ToolStrip();
			pn = new Panel();
			this.SuspendLayout();

			ts.CanOverflow		= false;
			ts.GripStyle		= ToolStripGripStyle.Hidden;
			ts.Location			= new Point(0, 0);
			ts.Name				= "Toolbar";
			ts.Size				= new Size(230, 25);
			ts.Stretch			= true;
			ts.TabIndex			= 2;

			pn.Dock				= DockStyle.Fill;
			pn.Location			= new Point(0, 25);
			pn.Name				= "Content";
			pn.Size				= new Size(230, 125);
			pn.TabIndex			= 3;

			this.AutoScaleDimensions	= new SizeF(6F, 12F);
			this.AutoScaleMode			= AutoScaleMode.None;
			this.Controls.Add(pn);
			this.Controls.Add(ts);
			this.Name					= "TagCloudPanelClass";
			this.Size					= new Size(230, 150);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
