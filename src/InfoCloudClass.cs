/*
 * Shows a strip of controls for a node. When the node is an entry, the strip starts with a label
 * showing the check span, a date picker, a time picker and a button. After that comes one
 * clickable label for each tag parsed from the node's comment. Display caches the previous entry
 * flag, span and joined tags, and rebuilds controls only when these change. Tag labels are told
 * apart from the fixed controls by their non-null Tag. Clicks and button presses go out through
 * events.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace iCBM3
{
	public class InfoCloudClass : FlowLayoutPanel
	{
		private DateTimePicker dtp1;
		private DateTimePicker dtp2;
		private Button btn;
		private Label lbl;
		/// <summary>
		/// Values from the previous Display call, compared against the new ones to skip unneeded
		/// rebuilding.
		/// </summary>
		private bool old_entry;
		private double old_span;
		private string old_tags;
		private IContainer components;

		public event StringEventHandler SelectTag;
		public event ShowTagMenuEventHandler ShowTagMenu;
		public event NoArgsEventHandler AdjustCheckTime;

		/// <summary>
		/// Takes the date from dtp1 and the hour and minute from dtp2, with seconds always zero.
		/// </summary>
		public System.DateTime NextTime { get { return new System.DateTime(dtp1.Value.Year, dtp1.Value.Month, dtp1.Value.Day, dtp2.Value.Hour, dtp2.Value.Minute, 0); } }

		public InfoCloudClass()
		{
			InitializeComponent();

			Font a_font = new Font(DefaultFont.FontFamily, 10.0f);

			lbl = new Label();
			lbl.Font = a_font;
			lbl.AutoSize = true;
			lbl.TextAlign = ContentAlignment.BottomCenter;
			lbl.Padding = new Padding(0);
			lbl.Margin = new Padding(0);

			dtp1 = new DateTimePicker();
			dtp1.Font = a_font;
			dtp1.Format = DateTimePickerFormat.Custom;
			dtp1.CustomFormat = "yy/MM/dd";
			dtp1.Width = 80;
			dtp1.Margin = new Padding(0);

			dtp2 = new DateTimePicker();
			dtp2.Font = a_font;
			dtp2.ShowUpDown = true;
			dtp2.Format = DateTimePickerFormat.Custom;
			dtp2.CustomFormat = "HH:mm";
			dtp2.Width = 60;
			dtp2.Margin = new Padding(0);

			btn = new Button();
			btn.Font = new Font(DefaultFont.FontFamily, 9.0f);
			btn.BackColor = DefaultBackColor;
			btn.AutoSize = false;
			btn.Size = new Size(45,21);
			btn.Text = "変更";
			btn.Padding = new Padding(0);
			btn.Margin = new Padding(0, 0, 10, 0);
			btn.Click += OnButtonClick;

			old_entry = false;
			old_span = 0.0;
			old_tags = "";

		}

		public void SetupAppearance()
		{
			BackColor = AppearanceTool.info_cloud_bg1;
			Font = new Font(AppearanceTool.GetFontName(AppearanceTool.info_cloud_font_name), AppearanceTool.info_cloud_font_size);

		}

		private void OnButtonClick(object sender, System.EventArgs e)
		{
			AdjustCheckTime();
		}

		private void TagLabeMouseEnter(object sender, System.EventArgs e)
		{
			Label a_tag = (Label)sender;

			a_tag.ForeColor = AppearanceTool.info_cloud_fg1;
			a_tag.BackColor = AppearanceTool.info_cloud_bg2;

			Cursor = Cursors.Hand;
		}
		private void TagLabelMouseLeave(object sender, System.EventArgs e)
		{
			Label a_tag = (Label)sender;

			a_tag.ForeColor = AppearanceTool.info_cloud_fg1;
			a_tag.BackColor = System.Drawing.Color.Transparent;

			Cursor = Cursors.Default;
		}
		private void TagLabelMouseClick(object sender, MouseEventArgs e)
		{
			Label a_tag = (Label)sender;

			a_tag.ForeColor = AppearanceTool.info_cloud_fg2;

			switch (e.Button)
			{
				case MouseButtons.Left:
					// Raises the raw tag string stored in Tag, not the escaped display text.
					SelectTag((string)a_tag.Tag);
					break;
				case MouseButtons.Right:
					ShowTagMenu(a_tag, new Point(e.X, e.Y), (string)a_tag.Tag);
					break;
			}
		}

		private Label NewTagLabel(string inTag)
		{
			// Doubling "&" stops the label from treating it as a mnemonic prefix. The non-null Tag
			// marks this label for removal in Display.
			Label a_label = new Label()
			{
				Tag = inTag,
				Text = inTag.Replace("&", "&&"),
				AutoSize = true,
				Margin = new Padding(3, 3, 0, 0),
				Padding = new Padding(0),
				Font = Font,
				ForeColor = AppearanceTool.info_cloud_fg1,
				BackColor = System.Drawing.Color.Transparent
			};
			a_label.MouseEnter += TagLabeMouseEnter;
			a_label.MouseLeave += TagLabelMouseLeave;
			a_label.MouseClick += TagLabelMouseClick;

			return a_label;
		}

		public void Display(FavNode inNode)
		{
			bool a_entry = inNode != null && inNode.Entry;
			// The span is made non-negative and is 0 for non-entries.
			double a_span = a_entry ? Math.Abs(Macros.GetSpan(inNode.comment, MacroKey.cycle, PrefTool.check_auto_cycle)) : 0.0;

			// Stays at the current time unless GetNextCheckTime replaces it through the ref
			// argument.
			System.DateTime a_next_time = DateTime.Now;
			if(a_entry)
			{
				SoxTool.GetNextCheckTime(inNode, ref a_next_time);
			}

			List<string> a_tag_list = Macros.GetTags(inNode != null ? inNode.comment : "");
			// Joining the list lets it be compared with old_tags as a single string.
			string a_tags = String.Join(";", a_tag_list.ToArray());

			bool a_entry_diff = old_entry != a_entry;
			bool a_tags_diff = old_tags != a_tags;

			// Paired with ResumeLayout below under the same condition, so the two calls stay
			// balanced.
			if (a_entry_diff || a_tags_diff) SuspendLayout();

			if(a_entry_diff)
			{
				// When the entry state changes, tag labels are disposed and then Clear removes
				// everything. The four fixed controls are removed but not disposed, so they can be
				// added again later.
				for (int i = Controls.Count - 1; i >= 0; i--)
				{
					if (Controls[i].Tag != null) Controls[i].Dispose();
				}
				Controls.Clear();
			}
			else if(a_tags_diff)
			{
				// When only the tags change, tag labels are removed in place. The index advances
				// only when a control is kept, because RemoveAt shifts later controls down.
				int cnt = 0;
				while(cnt < Controls.Count)
				{
					if(Controls[cnt].Tag != null)
					{
						Control a_removed = Controls[cnt];
						Controls.RemoveAt(cnt);
						a_removed.Dispose();
					}
					else
					{
						cnt++;
					}
				}

			}

			if(a_entry)
			{
				// For a span of 1.5 this gives "次回/1.5h ", and for 24 it gives "24h ".
				if (old_span != a_span) lbl.Text = String.Format("次回/{0:#0.#}h ",a_span);
				if (NextTime != a_next_time)
				{
					dtp1.Value = a_next_time;
					dtp2.Value = a_next_time;
				}		

				// The fixed row is added only on an entry change, because a tags-only change
				// leaves it in place. Adding it first puts it ahead of the tags in the flow.
				if(a_entry_diff)
				{
					Controls.Add(lbl);
					Controls.Add(dtp1);
					Controls.Add(dtp2);
					Controls.Add(btn);
				}
			}

			if((a_entry_diff || a_tags_diff) && a_tags.Length > 0)
			{
				foreach(string t in a_tag_list)
				{
					// Entries that are empty after trimming produce no label.
					string s = t.Trim();
					if(s.Length > 0)
					{
						Controls.Add(NewTagLabel(s));
					}
				}
			}

			if (a_entry_diff || a_tags_diff) ResumeLayout();

			// The cache is updated last, so the next call compares against what is now shown.
			old_entry = a_entry;
			old_span = a_span;
			old_tags = a_tags;

		}


		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
