namespace iCBM3 {
    partial class EditItemWindow {
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
            Sgry.Azuki.FontInfo fontInfo1 = new Sgry.Azuki.FontInfo();
            this.l1 = new System.Windows.Forms.Label();
            this.l2 = new System.Windows.Forms.Label();
            this.l3 = new System.Windows.Forms.Label();
            this.l4 = new System.Windows.Forms.Label();
            this.b2 = new System.Windows.Forms.Button();
            this.b3 = new System.Windows.Forms.Button();
            this.g1 = new System.Windows.Forms.GroupBox();
            this.l8 = new System.Windows.Forms.Label();
            this.c1 = new System.Windows.Forms.ComboBox();
            this.e4 = new Sgry.Azuki.WinForms.AzukiControl();
            this.e3 = new System.Windows.Forms.TextBox();
            this.e2 = new System.Windows.Forms.TextBox();
            this.e1 = new System.Windows.Forms.TextBox();
            this.ic3 = new iCBM3.ImageCombo();
            this.ic2 = new iCBM3.ImageCombo();
            this.ic1 = new iCBM3.ImageCombo();
            this.lb = new System.Windows.Forms.Label();
            this.cb1 = new System.Windows.Forms.CheckBox();
            this.l7 = new System.Windows.Forms.Label();
            this.l5 = new System.Windows.Forms.Label();
            this.l6 = new System.Windows.Forms.Label();
            this.g2 = new System.Windows.Forms.GroupBox();
            this.tv = new System.Windows.Forms.TreeView();
            this.cb2 = new System.Windows.Forms.CheckBox();
            this.g1.SuspendLayout();
            this.g2.SuspendLayout();
            this.SuspendLayout();
            // 
            // l1
            // 
            this.l1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.l1.Location = new System.Drawing.Point(5, 45);
            this.l1.Name = "l1";
            this.l1.Size = new System.Drawing.Size(55, 16);
            this.l1.TabIndex = 13;
            this.l1.Text = "タイトル";
            this.l1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // l2
            // 
            this.l2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.l2.Location = new System.Drawing.Point(5, 105);
            this.l2.Name = "l2";
            this.l2.Size = new System.Drawing.Size(55, 16);
            this.l2.TabIndex = 14;
            this.l2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // l3
            // 
            this.l3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.l3.Location = new System.Drawing.Point(5, 129);
            this.l3.Name = "l3";
            this.l3.Size = new System.Drawing.Size(55, 16);
            this.l3.TabIndex = 15;
            this.l3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // l4
            // 
            this.l4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.l4.Location = new System.Drawing.Point(5, 154);
            this.l4.Name = "l4";
            this.l4.Size = new System.Drawing.Size(55, 16);
            this.l4.TabIndex = 16;
            this.l4.Text = "コメント";
            this.l4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // b2
            // 
            this.b2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b2.Location = new System.Drawing.Point(542, 293);
            this.b2.Name = "b2";
            this.b2.Size = new System.Drawing.Size(65, 23);
            this.b2.TabIndex = 4;
            this.b2.Text = "作成";
            this.b2.Click += new System.EventHandler(this.OnGoButtonClick);
            // 
            // b3
            // 
            this.b3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b3.Location = new System.Drawing.Point(609, 293);
            this.b3.Name = "b3";
            this.b3.Size = new System.Drawing.Size(65, 23);
            this.b3.TabIndex = 5;
            this.b3.Text = "中止";
            // 
            // g1
            // 
            this.g1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.g1.Controls.Add(this.l8);
            this.g1.Controls.Add(this.c1);
            this.g1.Controls.Add(this.e4);
            this.g1.Controls.Add(this.e3);
            this.g1.Controls.Add(this.e2);
            this.g1.Controls.Add(this.e1);
            this.g1.Controls.Add(this.ic3);
            this.g1.Controls.Add(this.ic2);
            this.g1.Controls.Add(this.ic1);
            this.g1.Controls.Add(this.lb);
            this.g1.Controls.Add(this.cb1);
            this.g1.Controls.Add(this.l7);
            this.g1.Controls.Add(this.l2);
            this.g1.Controls.Add(this.l5);
            this.g1.Controls.Add(this.l1);
            this.g1.Controls.Add(this.l3);
            this.g1.Controls.Add(this.l4);
            this.g1.Location = new System.Drawing.Point(12, 9);
            this.g1.Name = "g1";
            this.g1.Size = new System.Drawing.Size(467, 275);
            this.g1.TabIndex = 0;
            this.g1.TabStop = false;
            this.g1.Text = "エレメント";
            // 
            // l8
            // 
            this.l8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.l8.AutoSize = true;
            this.l8.Location = new System.Drawing.Point(312, 19);
            this.l8.Name = "l8";
            this.l8.Size = new System.Drawing.Size(64, 12);
            this.l8.TabIndex = 12;
            this.l8.Text = "エディタセット";
            this.l8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // c1
            // 
            this.c1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.c1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.c1.FormattingEnabled = true;
            this.c1.Location = new System.Drawing.Point(378, 16);
            this.c1.Name = "c1";
            this.c1.Size = new System.Drawing.Size(80, 20);
            this.c1.TabIndex = 2;
            this.c1.SelectedIndexChanged += new System.EventHandler(this.OnEditorSetComboboxSelectedIndexChnaged);
            // 
            // e4
            // 
            this.e4.AllowDrop = true;
            this.e4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.e4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(240)))));
            this.e4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.e4.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.e4.DrawingOption = ((Sgry.Azuki.DrawingOption)((((Sgry.Azuki.DrawingOption.DrawsEol | Sgry.Azuki.DrawingOption.HighlightCurrentLine) 
            | Sgry.Azuki.DrawingOption.ShowsLineNumber) 
            | Sgry.Azuki.DrawingOption.DrawsEof)));
            this.e4.DrawsFullWidthSpace = false;
            this.e4.DrawsTab = false;
            this.e4.FirstVisibleLine = 0;
            this.e4.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            fontInfo1.Name = "MS UI Gothic";
            fontInfo1.Size = 9;
            fontInfo1.Style = System.Drawing.FontStyle.Regular;
            this.e4.FontInfo = fontInfo1;
            this.e4.ForeColor = System.Drawing.Color.Black;
            this.e4.Location = new System.Drawing.Point(64, 152);
            this.e4.Name = "e4";
            this.e4.ScrollPos = new System.Drawing.Point(0, 0);
            this.e4.ShowsDirtBar = false;
            this.e4.ShowsHScrollBar = false;
            this.e4.Size = new System.Drawing.Size(394, 114);
            this.e4.TabIndex = 8;
            this.e4.ViewType = Sgry.Azuki.ViewType.WrappedProportional;
            this.e4.ViewWidth = 500;
            this.e4.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.e4.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.e4.Resize += new System.EventHandler(this.OnEditorResize);
            // 
            // e3
            // 
            this.e3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.e3.Location = new System.Drawing.Point(64, 127);
            this.e3.Name = "e3";
            this.e3.Size = new System.Drawing.Size(394, 19);
            this.e3.TabIndex = 7;
            // 
            // e2
            // 
            this.e2.AllowDrop = true;
            this.e2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.e2.Location = new System.Drawing.Point(64, 102);
            this.e2.Name = "e2";
            this.e2.Size = new System.Drawing.Size(394, 19);
            this.e2.TabIndex = 5;
            this.e2.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.e2.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            // 
            // e1
            // 
            this.e1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.e1.Location = new System.Drawing.Point(64, 42);
            this.e1.Multiline = true;
            this.e1.Name = "e1";
            this.e1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.e1.Size = new System.Drawing.Size(394, 54);
            this.e1.TabIndex = 3;
            // 
            // ic3
            // 
            this.ic3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ic3.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ic3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ic3.Enabled = false;
            this.ic3.FormattingEnabled = true;
            this.ic3.Location = new System.Drawing.Point(64, 127);
            this.ic3.Name = "ic3";
            this.ic3.Size = new System.Drawing.Size(394, 20);
            this.ic3.TabIndex = 6;
            this.ic3.Visible = false;
            this.ic3.SelectedIndexChanged += new System.EventHandler(this.OnFeedChanged);
            // 
            // ic2
            // 
            this.ic2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ic2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ic2.ItemHeight = 17;
            this.ic2.Location = new System.Drawing.Point(240, 15);
            this.ic2.MaxDropDownItems = 20;
            this.ic2.Name = "ic2";
            this.ic2.Size = new System.Drawing.Size(60, 23);
            this.ic2.TabIndex = 1;
            this.ic2.SelectedIndexChanged += new System.EventHandler(this.OnColorMenuChanged);
            // 
            // ic1
            // 
            this.ic1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ic1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ic1.ItemHeight = 17;
            this.ic1.Location = new System.Drawing.Point(64, 15);
            this.ic1.Name = "ic1";
            this.ic1.Size = new System.Drawing.Size(125, 23);
            this.ic1.TabIndex = 0;
            this.ic1.SelectedIndexChanged += new System.EventHandler(this.OnTypeChanged);
            // 
            // lb
            // 
            this.lb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lb.BackColor = System.Drawing.Color.Transparent;
            this.lb.Location = new System.Drawing.Point(34, 237);
            this.lb.Name = "lb";
            this.lb.Size = new System.Drawing.Size(22, 22);
            this.lb.TabIndex = 9;
            this.lb.Click += new System.EventHandler(this.OnMacroClick);
            // 
            // cb1
            // 
            this.cb1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cb1.Enabled = false;
            this.cb1.Location = new System.Drawing.Point(411, 43);
            this.cb1.Name = "cb1";
            this.cb1.Size = new System.Drawing.Size(50, 20);
            this.cb1.TabIndex = 4;
            this.cb1.Text = "自動";
            this.cb1.Visible = false;
            this.cb1.CheckedChanged += new System.EventHandler(this.TitleCheckChnaged);
            // 
            // l7
            // 
            this.l7.Location = new System.Drawing.Point(195, 19);
            this.l7.Name = "l7";
            this.l7.Size = new System.Drawing.Size(42, 16);
            this.l7.TabIndex = 11;
            this.l7.Text = "アイコン";
            this.l7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // l5
            // 
            this.l5.Location = new System.Drawing.Point(15, 19);
            this.l5.Name = "l5";
            this.l5.Size = new System.Drawing.Size(45, 16);
            this.l5.TabIndex = 10;
            this.l5.Text = "種別";
            this.l5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // l6
            // 
            this.l6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.l6.ForeColor = System.Drawing.Color.Blue;
            this.l6.Location = new System.Drawing.Point(19, 294);
            this.l6.Name = "l6";
            this.l6.Size = new System.Drawing.Size(401, 20);
            this.l6.TabIndex = 2;
            this.l6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // g2
            // 
            this.g2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.g2.Controls.Add(this.tv);
            this.g2.Location = new System.Drawing.Point(485, 9);
            this.g2.Name = "g2";
            this.g2.Size = new System.Drawing.Size(195, 275);
            this.g2.TabIndex = 1;
            this.g2.TabStop = false;
            this.g2.Text = "ターゲット";
            // 
            // tv
            // 
            this.tv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tv.HideSelection = false;
            this.tv.Indent = 15;
            this.tv.ItemHeight = 20;
            this.tv.Location = new System.Drawing.Point(8, 16);
            this.tv.Name = "tv";
            this.tv.ShowNodeToolTips = true;
            this.tv.Size = new System.Drawing.Size(178, 251);
            this.tv.TabIndex = 0;
            // 
            // cb2
            // 
            this.cb2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cb2.AutoSize = true;
            this.cb2.Checked = true;
            this.cb2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb2.Location = new System.Drawing.Point(468, 298);
            this.cb2.Name = "cb2";
            this.cb2.Size = new System.Drawing.Size(72, 16);
            this.cb2.TabIndex = 3;
            this.cb2.Text = "重複確認";
            this.cb2.UseVisualStyleBackColor = true;
            // 
            // EditItemWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.b3;
            this.ClientSize = new System.Drawing.Size(693, 323);
            this.Controls.Add(this.cb2);
            this.Controls.Add(this.g2);
            this.Controls.Add(this.l6);
            this.Controls.Add(this.b3);
            this.Controls.Add(this.b2);
            this.Controls.Add(this.g1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(709, 362);
            this.Name = "EditItemWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnWindowClosing);
            this.Load += new System.EventHandler(this.OnWindowLoad);
            this.g1.ResumeLayout(false);
            this.g1.PerformLayout();
            this.g2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label l1;
		private System.Windows.Forms.Label l2;
		private System.Windows.Forms.Label l3;
		private System.Windows.Forms.Label l4;
		private System.Windows.Forms.Label l5;
		private System.Windows.Forms.Label l6;
		private System.Windows.Forms.Label l7;
		private System.Windows.Forms.Label lb;
		private System.Windows.Forms.GroupBox g1;
		private System.Windows.Forms.GroupBox g2;
		private ImageCombo ic1;
		private ImageCombo ic2;
		private ImageCombo ic3;
		private System.Windows.Forms.TreeView tv;
		private System.Windows.Forms.CheckBox cb1;
		private System.Windows.Forms.CheckBox cb2;
		private System.Windows.Forms.TextBox e1;
		private System.Windows.Forms.TextBox e2;
		private System.Windows.Forms.TextBox e3;
		private System.Windows.Forms.Button b2;
		private System.Windows.Forms.Button b3;
		private Sgry.Azuki.WinForms.AzukiControl e4;
		private System.Windows.Forms.ComboBox c1;
		private System.Windows.Forms.Label l8;
	}
}
