/*
 * Declares every control of the options dialog and builds them in InitializeComponent: a
 * fixed-size TabControl with eleven pages of group boxes holding lists, buttons, text boxes, combo
 * boxes and numeric fields, plus OK, Cancel and a message label. Layout and initialisation are
 * suspended while properties are set and resumed at the end. Buttons and selector changes go to
 * OnControlEvent, the list edit boxes to OnTextChanged and list input to the list handlers; the
 * Name strings set here are what those handlers switch on.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace iCBM3 {
	partial class PrefWindow {
		TabControl	TAB;
			TabPage		tp0;
				GroupBox	g01;
					NumericUpDown	num01;
					NumericUpDown	num00;
					Label		l01;
					Label		l00;
				GroupBox	g00;
					Button		b00;
					Button		b03;
					Button		b05;
					Button		b04;
					Button		b02;
					Button		b01;
					ListViewEx	lv0;
						ColumnHeader	ch00;
						ColumnHeader	ch01;
						ColumnHeader	ch02;

			TabPage		tp1;
				GroupBox	g1;
					Label		l11;
					Label		l10;
					TextBox		e11;
					TextBox		e10;
					Button		b12;
					Button		b11;
					Button		b10;
					ListViewEx	lv1;
						ColumnHeader	ch10;
						ColumnHeader	ch11;
						ColumnHeader	ch12;
					Button		b14;
					Button		b15;

			TabPage		tp2;
				GroupBox	g21;
					Label		l24;
					Label		l23;
					TextBox		e21;
					TextBox		e20;
					ListViewEx	lv2;
						ColumnHeader	ch20;
						ColumnHeader	ch21;
					Button		b21;
					Button		b24;
					Button		b23;
					Button		b22;
					Button		b20;
				GroupBox	g20;
					ComboBox	nc21;
					Label		l22;
					ComboBox	nc20;
					Label		l21;
					NumericUpDown	num2;
					Label		l20;

			TabPage		tp3;
				GroupBox	g32;
					CheckBox	cb33;
					Button		b3;
					TextBox		e3;
				GroupBox	g31;
					CheckBox	cb32;
					CheckBox	cb31;
				GroupBox	g30;
					CheckBox	cb30;

			TabPage		tp4;
				GroupBox	g40;
					NumericUpDown	num42;
					TextBox		e41;
					Label		l47;
					TextBox		e43;
					Label		l42;
					TextBox		e42;
					Label		l40;
					TextBox		e40;
					Label		l41;
					Label		l49;
					NumericUpDown	num40;
					Label		l48;
					NumericUpDown	num41;
					Label		l46;

			TabPage		tp5;
				GroupBox	g50;
					ComboBox	nc5;
					NumericUpDown	num5;
					Label		l50;
					Label		l51;
				GroupBox	g51;
					TextBox		e5;

			TabPage		tp6;
				GroupBox	g62;
					CheckBox	cb66;
						CheckBox	cb67;
						Label		l6e;
						Label		l6d;
						NumericUpDown	num68;
				GroupBox	g61;
					Label		l68;
						NumericUpDown	num64;
					Label		l67;
					Label		l66;
					CheckBox	cb65;
					Label		l6c;
						NumericUpDown	num67;
					Label		l6b;
					CheckBox	cb64;
						NumericUpDown	num65;
						Label		l69;
						NumericUpDown	num66;
						Label		l6a;
						ComboBox	nc61;
				GroupBox	g60;
					CheckBox	cb62;
					Label		l63;
						NumericUpDown	num61;
					Label		l64;
					CheckBox	cb61;
					CheckBox	cb60;
						ComboBox	nc60;
						Label		l60;
						NumericUpDown	num63;
					Label		l65;
					CheckBox	cb63;
						NumericUpDown	num62;
						NumericUpDown	num60;
						Label		l62;
						Label		l61;

			TabPage		tp7;
				GroupBox	g70;
					ComboBox	nc70;
					CheckBox	cb74;
					CheckBox	cb72;
					CheckBox	cb73;
					CheckBox	cb70;
					CheckBox	cb71;
					Label		l70;
				GroupBox	g72;
					CheckBox	cb77;
					CheckBox	cb76;
				GroupBox	g71;
					ComboBox	nc72;
					CheckBox	cb75;
					ComboBox	nc71;
					Label		l71;

			TabPage		tp8;
				GroupBox	g8;
					TextBox		e82;
					Label		l82;
					TextBox		e81;
					TextBox		e80;
					Label		l81;
					Label		l80;

			TabPage		tp9;
				GroupBox	g9;
					Button		b91;
					Label		l92;
					Label		l90;
					TextBox		e91;
					TextBox		e90;
					Button		b94;
					Button		b93;
					Button		b92;
					Button		b90;
					ListViewEx	lv9;
						ColumnHeader 	ch90;
						ColumnHeader	ch91;

			TabPage		tpA;
				GroupBox	gA;
					TextBox		eA0;

	//	control buttons

	Button	go1;	//	OK
		Button	go2;	//	Cancel
	/// <summary>
	/// Red message line written by DispError; text longer than the label is cut with an ellipsis.
	/// </summary>
	Label	Message;

	/// <summary>
	/// Numeric limits use the Decimal(int[]) layout, where the fourth int holds sign and scale:
	/// num64's minimum with the sign bit is -1, matching the unlimited-expiry label, and num68's
	/// minimum with scale 2 is 0.25. go1 carries DialogResult.OK and the write-back handler, while
	/// go2 has only DialogResult.Cancel and no click handler.
	/// </summary>
	void InitializeComponent() {
		TAB = new TabControl();	tp0 = new TabPage();
		g01 = new GroupBox();	num01 = new NumericUpDown();	num00 = new NumericUpDown();
		l01 = new Label();	l00 = new Label();
		g00 = new GroupBox();	b00 = new Button();	b03 = new Button();
		b05 = new Button();	b04 = new Button();	b02 = new Button();	b01 = new Button();			lv0 = new ListViewEx();
		ch00 = new ColumnHeader();	ch01 = new ColumnHeader();	ch02 = new ColumnHeader();

		tp1 = new TabPage();	g1 = new GroupBox();
		l11 = new Label();	l10 = new Label();	e11 = new TextBox();	e10 = new TextBox();
		b12 = new Button();	b11 = new Button();	b10 = new Button();
		lv1 = new ListViewEx();	ch10 = new ColumnHeader();	ch11 = new ColumnHeader();	ch12 = new ColumnHeader();
		b14 = new Button();	b15 = new Button();

		tp2 = new TabPage();	g21 = new GroupBox();
		l24 = new Label();	l23 = new Label();	e21 = new TextBox();	e20 = new TextBox();
		lv2 = new ListViewEx();	ch20 = new ColumnHeader();	ch21 = new ColumnHeader();
		b21 = new Button();	b24 = new Button();	b23 = new Button();	b22 = new Button();	b20 = new Button();
		g20 = new GroupBox();	nc21 = new ComboBox();	l22 = new Label();
		nc20 = new ComboBox();	l21 = new Label();	num2 = new NumericUpDown();	l20 = new Label();

		tp3 = new TabPage();	g32 = new GroupBox();	cb33 = new CheckBox();
		b3 = new Button();	e3 = new TextBox();
		g31 = new GroupBox();	cb32 = new CheckBox();	cb31 = new CheckBox();
		g30 = new GroupBox();	cb30 = new CheckBox();

		tp4 = new TabPage();	g40 = new GroupBox();
		num42 = new NumericUpDown();	e41 = new TextBox();	l47 = new Label();	e43 = new TextBox();	l42 = new Label();
		e42 = new TextBox();	l40 = new Label();	e40 = new TextBox();	l41 = new Label();	l49 = new Label();
		num40 = new NumericUpDown();	l48 = new Label();	num41 = new NumericUpDown();	l46 = new Label();

		tp5 = new TabPage();	g50 = new GroupBox();
		nc5 = new ComboBox();	num5 = new NumericUpDown();	l50 = new Label();	l51 = new Label();
		g51 = new GroupBox();	e5 = new TextBox();

		tp6 = new TabPage();
		g62 = new GroupBox();	cb66 = new CheckBox();	cb67 = new CheckBox();
		l6e = new Label();	l6d = new Label();	num68 = new NumericUpDown();
		g61 = new GroupBox();	l68 = new Label();
		num64 = new NumericUpDown();	l67 = new Label();	l66 = new Label();	cb65 = new CheckBox();
		l6c = new Label();	num67 = new NumericUpDown();	l6b = new Label();	cb64 = new CheckBox();
		num65 = new NumericUpDown();	l69 = new Label();	num66 = new NumericUpDown();	l6a = new Label();	nc61 = new ComboBox();
		g60 = new GroupBox();	cb62 = new CheckBox();	l63 = new Label();	num61 = new NumericUpDown();
		l64 = new Label();	cb61 = new CheckBox();	cb60 = new CheckBox();	nc60 = new ComboBox();
		l60 = new Label();	num63 = new NumericUpDown();	l65 = new Label();	cb63 = new CheckBox();
		num62 = new NumericUpDown();	num60 = new NumericUpDown();
		l62 = new Label();	l61 = new Label();

		tp7 = new TabPage();	g70 = new GroupBox();
		nc70 = new ComboBox();	cb74 = new CheckBox();	cb72 = new CheckBox();	cb73 = new CheckBox();
		cb70 = new CheckBox();	cb71 = new CheckBox();	l70 = new Label();
		g72 = new GroupBox();	cb77 = new CheckBox();	cb76 = new CheckBox();
		g71 = new GroupBox();	nc72 = new ComboBox();	cb75 = new CheckBox();	nc71 = new ComboBox();	l71 = new Label();

		tp8 = new TabPage();
		g8 = new GroupBox();	e82 = new TextBox();	l82 = new Label();
		e81 = new TextBox();	e80 = new TextBox();
		l81 = new Label();	l80 = new Label();

		tp9 = new TabPage();
		g9 = new GroupBox();
		b91 = new Button();	l92 = new Label();	l90 = new Label();	e91 = new TextBox();	e90 = new TextBox();
		b94 = new Button();	b93 = new Button();	b92 = new Button();	b90 = new Button();	lv9 = new ListViewEx();
			ch90 = new ColumnHeader();	ch91 = new ColumnHeader();

		tpA = new TabPage();
		gA = new GroupBox();
		eA0 = new TextBox();

		go1 = new Button();	go2 = new Button();
		Message = new Label();

		TAB.SuspendLayout();
			tp0.SuspendLayout();	g01.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num01).BeginInit();	((System.ComponentModel.ISupportInitialize)num00).BeginInit();
		    	g00.SuspendLayout();
			tp1.SuspendLayout();	g1.SuspendLayout();
			tp2.SuspendLayout();	g21.SuspendLayout();	g20.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num2).BeginInit();
			tp3.SuspendLayout();	g32.SuspendLayout();	g31.SuspendLayout();	g30.SuspendLayout();
			tp4.SuspendLayout();	g40.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)num42).BeginInit();
				((System.ComponentModel.ISupportInitialize)num40).BeginInit();	((System.ComponentModel.ISupportInitialize)num41).BeginInit();
			tp5.SuspendLayout();	g50.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num5).BeginInit();
		    	g51.SuspendLayout();
			tp6.SuspendLayout();	g62.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num68).BeginInit();
				g61.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num64).BeginInit();	((System.ComponentModel.ISupportInitialize)num67).BeginInit();
				((System.ComponentModel.ISupportInitialize)num65).BeginInit();	((System.ComponentModel.ISupportInitialize)num66).BeginInit();
				g60.SuspendLayout();	((System.ComponentModel.ISupportInitialize)num61).BeginInit();
				((System.ComponentModel.ISupportInitialize)num63).BeginInit();	((System.ComponentModel.ISupportInitialize)num62).BeginInit();	((System.ComponentModel.ISupportInitialize)num60).BeginInit();

			tp7.SuspendLayout();	g70.SuspendLayout();	g72.SuspendLayout();	g71.SuspendLayout();

			tp8.SuspendLayout();	g8.SuspendLayout();

			tp9.SuspendLayout();	g9.SuspendLayout();
			tpA.SuspendLayout();	gA.SuspendLayout();
		this.SuspendLayout();
		//
		//	TAB = TabControl
		//
		TAB.Controls.Add(tp0);		TAB.Controls.Add(tp1);
		TAB.Controls.Add(tp2);		TAB.Controls.Add(tp3);	TAB.Controls.Add(tp4);	TAB.Controls.Add(tp5);
		TAB.Controls.Add(tp6);	TAB.Controls.Add(tp7);		TAB.Controls.Add(tp8);	TAB.Controls.Add(tp9);
		TAB.Controls.Add(tpA);
		TAB.Location = new Point(8,6);
		TAB.Multiline = true;
		TAB.Name = "TAB";
		TAB.SelectedIndex = 0;
		TAB.Size = new Size(470,370);
		TAB.RightToLeft = RightToLeft.No;
		TAB.ItemSize = new Size(77,20);
		TAB.TabIndex = 0;
		TAB.SizeMode = TabSizeMode.Fixed;
		//
		//	Tab:Bookmark = TabPage
		//
		tp0.Controls.Add(g01);		tp0.Controls.Add(g00);
		tp0.Location = new Point(4,44);
		tp0.TabIndex = 0;
		tp0.UseVisualStyleBackColor = true;
		tp0.Name = "tp0";
		tp0.Size = new Size(462,322);
		tp0.Text = "ブックマーク";
		//
		//	g00 = groupbox
		//
		g00.Controls.Add(b00);	g00.Controls.Add(b03);
		g00.Controls.Add(b05);	g00.Controls.Add(b04);	g00.Controls.Add(b02);	g00.Controls.Add(b01);
		g00.Controls.Add(lv0);
		g00.Location = new Point(8,13);
		g00.TabIndex = 0;
		g00.TabStop = false;
		g00.Name = "g00";
		g00.Size = new Size(445,250);
		g00.Text = "登録";
		//
		//	g01 = groupbox
		//
		g01.Controls.Add(num01);		g01.Controls.Add(num00);
		g01.Controls.Add(l01);		g01.Controls.Add(l00);
		g01.Location = new Point(8,269);
		g01.TabIndex = 1;
		g01.TabStop = false;
		g01.Name = "g01";
		g01.Size = new Size(445,40);
		g01.Text = "マルチスレッド";
		//
		//	num01 = NumericUpDown
		//
		num01.Location = new Point(284,15);
		num01.Name = "num01";
		num01.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num01.Maximum = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num01.TabIndex = 1;
		num01.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num01.Size = new Size(47,19);
		//
		//	num00 = NumericUpDown
		//
		num00.Location = new Point(168,15);
		num00.Name = "num00";
		num00.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num00.Maximum = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num00.TabIndex = 0;
		num00.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num00.Size = new Size(47,19);
		//
		//	l01 = Label
		//
		l01.AutoSize = true;
		l01.Location = new Point(233,19);
		l01.Name = "l01";
		l01.Size = new Size(47,12);
		l01.TabIndex = 3;
		l01.Text = "書き出し";
		//
		//	l00 = Label
		//
		l00.AutoSize = true;
		l00.Location = new Point(12,19);
		l00.TabIndex = 2;
		l00.Name = "l00";
		l00.Size = new Size(151,12);
		l00.Text = "最大同時アクセス　　読み込み";
		//
		//	b00 = Button
		//
		b00.Location = new Point(383,19);
		b00.Name = "b00";
		b00.UseVisualStyleBackColor = false;
		b00.Size = new Size(50,20);
		b00.TabIndex = 1;
		b00.Text = "方向";
		b00.Click += new EventHandler(OnControlEvent);
		//
		//	b03 = Button
		//
		b03.Location = new Point(383,82);
		b03.Name = "b03";
		b03.UseVisualStyleBackColor = false;
		b03.Size = new Size(50,20);
		b03.TabIndex = 4;
		b03.Text = "編集";
		b03.Click += new EventHandler(OnControlEvent);
		//
		//	b05 = Button
		//
		b05.Location = new Point(409,103);
		b05.Name = "b05";
		b05.UseVisualStyleBackColor = false;
		b05.Size = new Size(24,20);
		b05.TabIndex = 6;
		b05.TabStop = false;
		b05.Text = "▼";
		b05.Click += new EventHandler(OnControlEvent);
		//
		//	b04 = Button
		//
		b04.Location = new Point(383,103);
		b04.Name = "b04";
		b04.UseVisualStyleBackColor = false;
		b04.Size = new Size(24,20);
		b04.TabIndex = 5;
		b04.TabStop = false;
		b04.Text = "▲";
		b04.Click += new EventHandler(OnControlEvent);
		//
		//	b02 = Button
		//
		b02.Location = new Point(383,61);
		b02.Name = "b02";
		b02.UseVisualStyleBackColor = false;
		b02.Size = new Size(50,20);
		b02.TabIndex = 3;
		b02.Text = "削除";
		b02.Click += new EventHandler(OnControlEvent);
		//
		//	b01 = Button
		//
		b01.Location = new Point(383,40);
		b01.Name = "b01";
		b01.UseVisualStyleBackColor = false;
		b01.Size = new Size(50,20);
		b01.TabIndex = 2;
		b01.Text = "新規";
		b01.Click += new EventHandler(OnControlEvent);
		//
		//	lv0 = ListViewEx
		//
		lv0.Columns.AddRange(new ColumnHeader[] { ch00,ch01,ch02 });
		lv0.Location = new Point(12,18);
		lv0.Name = "lv0";
		lv0.TabIndex = 0;
		lv0.View = View.Details;	lv0.FullRowSelect = lv0.GridLines = true;	lv0.HideSelection = false;
		lv0.ShowItemToolTips = true;	lv0.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		lv0.CheckBoxes = true;	lv0.UseCompatibleStateImageBehavior = false;	lv0.AutoArrange = false;
		lv0.Size = new Size(365,215);
		lv0.ItemCheck += new ItemCheckEventHandler(OnListItemCheck);
		lv0.MouseDown += new MouseEventHandler(OnListMouseDown);
		lv0.MouseUp += new MouseEventHandler(OnListMouseUp);
		lv0.KeyUp += new KeyEventHandler(OnListKeyUp);
			//
			//	ch00 = ColumnHeader （タイトル）
			//
			ch00.Width = 170;
			ch00.Text = "タイトル";
			//
			//	ch01 = ColumnHeader （方向）
			//
			ch01.Text = "方向";
			ch01.TextAlign = HorizontalAlignment.Center;
			//
			//	ch02 = ColumnHeader （フルパス）
			//
			ch02.Width = 300;
			ch02.Text = "場所";
		//
		//	Tab:Browser = TabPage
		//
		tp1.Controls.Add(g1);
		tp1.Location = new Point(4,44);
		tp1.TabIndex = 9;
		tp1.UseVisualStyleBackColor = true;
		tp1.Name = "tp1";
		tp1.Size = new Size(462,322);
		tp1.Text = "ブラウザ";
		//
		//	g1 = groupbox
		//
		g1.Controls.Add(l11);	g1.Controls.Add(l10);
		g1.Controls.Add(e11);	g1.Controls.Add(e10);
		g1.Controls.Add(b12);	g1.Controls.Add(b11);	g1.Controls.Add(b10);
		g1.Controls.Add(lv1);
		g1.Controls.Add(b14);	g1.Controls.Add(b15);
		g1.Location = new Point(8,13);
		g1.TabIndex = 0;
		g1.TabStop = false;
		g1.Name = "g1";
		g1.Size = new Size(445,300);
		g1.Text = "登録";
		//
		//	l11 = Label
		//
		l11.AutoSize = true;
		l11.Location = new Point(10,277);
		l11.TabIndex = 9;
		l11.Name = "l11";
		l11.Size = new Size(48,12);
		l11.Text = "オプション";
		//
		//	l10 = Label
		//
		l10.AutoSize = true;
		l10.Location = new Point(12,255);
		l10.TabIndex = 8;
		l10.Name = "l10";
		l10.Size = new Size(40,12);
		l10.Text = "タイトル";
		//
		//	e11 = TextBox
		//
		e11.Location = new Point(61,273);
		e11.TabIndex = 2;
		e11.Name = "e11";
		e11.Size = new Size(316,19);
		e11.TextChanged += new EventHandler(OnTextChanged);
		//
		//	e10 = TextBox
		//
		e10.Location = new Point(61,251);
		e10.TabIndex = 1;
		e10.Name = "e10";
		e10.Size = new Size(316,19);
		e10.TextChanged += new EventHandler(OnTextChanged);
		//
		//	b12 = Button
		//
		b12.Location = new Point(383,61);
		b12.Name = "b12";
		b12.UseVisualStyleBackColor = false;
		b12.Size = new Size(50,20);
		b12.TabIndex = 5;
		b12.Text = "削除";
		b12.Click += new EventHandler(OnControlEvent);
		//
		//	b11 = Button
		//
		b11.Location = new Point(383,40);
		b11.Name = "b11";
		b11.UseVisualStyleBackColor = false;
		b11.Size = new Size(50,20);
		b11.TabIndex = 4;
		b11.Text = "新規";
		b11.Click += new EventHandler(OnControlEvent);
		//
		//	b10 = Button
		//
		b10.Location = new Point(383,19);
		b10.Name = "b10";
		b10.UseVisualStyleBackColor = false;
		b10.Size = new Size(50,20);
		b10.TabIndex = 3;
		b10.Text = "既定";
		b10.Click += new EventHandler(OnControlEvent);
		//
		//	lv1 = ListViewEx
		//
		lv1.Columns.AddRange(new ColumnHeader[] {ch10,ch11,ch12 });
		lv1.Location = new Point(12,18);
		lv1.Name = "lv1";
		lv1.TabIndex = 0;
		lv1.View = View.Details;	lv1.FullRowSelect = lv1.GridLines = true;	lv1.HideSelection = false;
		lv1.ShowItemToolTips = true;	lv1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		lv1.CheckBoxes = true;	lv1.UseCompatibleStateImageBehavior = false;	lv1.AutoArrange = false;
		lv1.Size = new Size(365,227);
		lv1.ItemCheck += new ItemCheckEventHandler(OnListItemCheck);
		lv1.MouseDown += new MouseEventHandler(OnListMouseDown);
		lv1.MouseUp += new MouseEventHandler(OnListMouseUp);
		lv1.KeyUp += new KeyEventHandler(OnListKeyUp);
			//
			//	ch10 = ColumnHeader （タイトル）
			//
			ch10.Width = 170;
			ch10.Text = "タイトル";
			//
			//	ch11 = ColumnHeader （オプション）
			//
			ch11.Width = 90;
			ch11.Text = "オプション";
			//
			//	ch12 = ColumnHeader （フルパス）
			//
			ch12.Width = 300;
			ch12.Text = "場所";
		//
		//	b14 = Button
		//
		b14.Location = new Point(383,82);
		b14.Name = "b14";
		b14.UseVisualStyleBackColor = false;
		b14.Size = new Size(24,20);
		b14.TabIndex = 6;
		b14.TabStop = false;
		b14.Text = "▲";
		b14.Click += new EventHandler(OnControlEvent);
		//
		//	b15 = Button
		//
		b15.Location = new Point(410,82);
		b15.Name = "b15";
		b15.UseVisualStyleBackColor = false;
		b15.Size = new Size(24,20);
		b15.TabIndex = 7;
		b15.TabStop = false;
		b15.Text = "▼";
		b15.Click += new EventHandler(OnControlEvent);

		//	
		//	Tab:Send = TabPage
		//
		tp2.Controls.Add(g21);		tp2.Controls.Add(g20);
		tp2.Location = new Point(4,44);
		tp2.TabIndex = 7;
		tp2.UseVisualStyleBackColor = true;
		tp2.Name = "tp2";
		tp2.Size = new Size(462,322);
		tp2.Text = "送る";
		//
		//	g21 = groupbox
		//
		g21.Controls.Add(l24);		g21.Controls.Add(l23);
		g21.Controls.Add(e21);		g21.Controls.Add(e20);		g21.Controls.Add(lv2);
		g21.Controls.Add(b21);		g21.Controls.Add(b24);		g21.Controls.Add(b23);		g21.Controls.Add(b22);
			g21.Controls.Add(b20);
		g21.Location = new Point(8,13);
		g21.TabIndex = 0;
		g21.TabStop = false;
		g21.Name = "g21";
		g21.Size = new Size(445,250);
		g21.Text = "URL整形";
		//
		//	l24 = Label
		//
		l24.AutoSize = true;
		l24.Location = new Point(12,206);
		l24.TabIndex = 9;
		l24.Name = "l24";
		l24.Size = new Size(37,12);
		l24.Text = "ひな形";
		//
		//	l23 = Label
		//
		l23.AutoSize = true;
		l23.Location = new Point(12,184);
		l23.TabIndex = 8;
		l23.Name = "l23";
		l23.Size = new Size(40,12);
		l23.Text = "タイトル";
		//
		//	e21 = TextBox
		//
		e21.Location = new Point(61,202);
		e21.TabIndex = 7;
		e21.Multiline = true;
		e21.ScrollBars = ScrollBars.Vertical;
		e21.Name = "e21";
		e21.Size = new Size(316,40);
		e21.TextChanged += new EventHandler(OnTextChanged);
		//
		//	e20 = TextBox
		//
		e20.Location = new Point(61,179);
		e20.TabIndex = 6;
		e20.Name = "e20";
		e20.Size = new Size(316,19);
		e20.TextChanged += new EventHandler(OnTextChanged);
		//
		//	lv2 = ListViewEx
		//
		lv2.Columns.AddRange(new ColumnHeader[] {ch20,ch21 });
		lv2.Location = new Point(12,18);
		lv2.Name = "lv2";
		lv2.TabIndex = 0;
		lv2.View = View.Details;	lv2.FullRowSelect = lv2.GridLines = true;	lv2.HideSelection = false;
		lv2.ShowItemToolTips=true;	lv2.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		lv2.UseCompatibleStateImageBehavior = false;	lv2.AutoArrange = false;
		lv2.Size = new Size(365,155);
		lv2.MouseDown += new MouseEventHandler(OnListMouseDown);
		lv2.MouseUp += new MouseEventHandler(OnListMouseUp);
			//
			//	ch20 = ColumnHeader （タイトル）
			//
			ch20.Width = 170;
			ch20.Text = "タイトル";
			//
			//	ch21 = ColumnHeader （ひな形）
			//
			ch21.Width = 300;
			ch21.Text = "ひな形";
		//
		//	b21 = Button
		//
		b21.Location = new Point(383,40);
		b21.Name = "b21";
		b21.UseVisualStyleBackColor = false;
		b21.Size = new Size(50,20);
		b21.TabIndex = 2;
		b21.Text = "複製";
		b21.Click += new EventHandler(OnControlEvent);
		//
		//	b24 = Button
		//
		b24.Location = new Point(410,82);
		b24.Name = "b24";
		b24.UseVisualStyleBackColor = false;
		b24.Size = new Size(24,20);
		b24.TabIndex = 5;
		b24.TabStop = false;
		b24.Text = "▼";
		b24.Click += new EventHandler(OnControlEvent);
		//
		//	b23 = Button
		//
		b23.Location = new Point(383,82);
		b23.Name = "b23";
		b23.UseVisualStyleBackColor = false;
		b23.Size = new Size(24,20);
		b23.TabIndex = 4;
		b23.TabStop = false;
		b23.Text = "▲";
		b23.Click += new EventHandler(OnControlEvent);
		//
		//	b22 = Button
		//
		b22.Location = new Point(383,61);
		b22.Name = "b22";
		b22.UseVisualStyleBackColor = false;
		b22.Size = new Size(50,20);
		b22.TabIndex = 3;
		b22.Text = "削除";
		b22.Click += new EventHandler(OnControlEvent);
		//
		//	b20 = Button
		//
		b20.Location = new Point(383,19);
		b20.Name = "b20";
		b20.UseVisualStyleBackColor = false;
		b20.Size = new Size(50,20);
		b20.TabIndex = 1;
		b20.Text = "新規";
		b20.Click += new EventHandler(OnControlEvent);

		//
		//	g20 = groupbox
		//
		g20.Controls.Add(nc21);		g20.Controls.Add(l22);
		g20.Controls.Add(nc20);		g20.Controls.Add(l21);
		g20.Controls.Add(num2);		g20.Controls.Add(l20);
		g20.Location = new Point(8,269);
		g20.TabIndex = 1;
		g20.TabStop = false;
		g20.Name = "g20";
		g20.Size = new Size(445,40);
		g20.Text = "フィルタ";
		//
		//	nc21 = ComboBox
		//
		nc21.DropDownStyle = ComboBoxStyle.DropDownList;
		nc21.FormattingEnabled = true;
		nc21.Items.AddRange(new object[] {
			"なし",
			"最新",
			"新着",
			"未読",
			"全部"});
		nc21.Location = new Point(280,14);
		nc21.TabIndex = 2;
		nc21.Name = "nc21";
		nc21.Size = new Size(47,20);
		//
		//	l22 = Label
		//
		l22.AutoSize = true;
		l22.Location = new Point(246,18);
		l22.TabIndex = 5;
		l22.Name = "l22";
		l22.Size = new Size(30,12);
		l22.Text = "Feed";
		//
		//	nc20 = ComboBox
		//
		nc20.DropDownStyle = ComboBoxStyle.DropDownList;
		nc20.FormattingEnabled = true;
		nc20.Items.AddRange(new object[] {
			"なし",
			"最新",
			"新着",
			"未読",
			"全部"});
		nc20.Location = new Point(172,14);
		nc20.TabIndex = 1;
		nc20.Name = "nc20";
		nc20.Size = new Size(47,20);
		//
		//	l21 = Label
		//
		l21.AutoSize = true;
		l21.Location = new Point(128,18);
		l21.TabIndex = 4;
		l21.Name = "l21";
		l21.Size = new Size(40,12);
		l21.Text = "フォルダ";
		//
		//	num2 = NumericUpDown
		//
		num2.Location = new Point(58,14);
		num2.Name = "num2";
		num2.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num2.TabIndex = 0;
		num2.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num2.Size = new Size(47,19);
		num2.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l20 = Label
		//
		l20.AutoSize = true;
		l20.Location = new Point(14,18);
		l20.TabIndex = 3;
		l20.Name = "l20";
		l20.Size = new Size(41,12);
		l20.Text = "最大数";

		//	
		//	Tab:Tree = TabPage
		//
		tp3.Controls.Add(g32);	tp3.Controls.Add(g31);	tp3.Controls.Add(g30);
		tp3.Location = new Point(4,44);
		tp3.TabIndex = 12;
		tp3.UseVisualStyleBackColor = true;
		tp3.Name = "tp3";
		tp3.Size = new Size(462,322);
		tp3.Text = "ツリー＆リスト";
		//
		//	g32 = groupbox
		//
		g32.Controls.Add(cb33);
		g32.Controls.Add(b3);	g32.Controls.Add(e3);
		g32.Location = new Point(8,153);
		g32.TabIndex = 3;
		g32.TabStop = false;
		g32.Name = "g32";
		g32.Size = new Size(445,108);
		g32.Text = "ホームポジション";
		//
		//	cb33 = CheckBox
		//
		cb33.AutoSize = true;
		cb33.Location = new Point(226,80);
		cb33.TabIndex = 2;
		cb33.Name = "cb33";
		cb33.Size = new Size(196,16);
		cb33.Text = "起動時にホームポジションを表示する";
		cb33.UseVisualStyleBackColor = true;
		//
		//	b3 = Button
		//
		b3.Location = new Point(16,78);
		b3.TabIndex = 1;
		b3.Name = "b3";
		b3.UseVisualStyleBackColor = false;
		b3.Size = new Size(100,20);
		b3.Text = "現在地をセット";
		b3.Click += new EventHandler(OnControlEvent);
		//
		//	e3 = TextBox
		//
		e3.Location = new Point(14,18);
		e3.TabIndex = 0;
		e3.Multiline = true;
		e3.ScrollBars = ScrollBars.Vertical;
		e3.Name = "e3";
		e3.Size = new Size(419,53);
		//
		//	g31 = groupbox
		//
		g31.Controls.Add(cb32);	g31.Controls.Add(cb31);
		g31.Location = new Point(8,70);
		g31.TabIndex = 1;
		g31.TabStop = false;
		g31.Name = "g31";
		g31.Size = new Size(445,75);
		g31.Text = "リスト";
		//
		//	cb32 = CheckBox
		//
		cb32.AutoSize = true;
		cb32.Location = new Point(14,45);
		cb32.TabIndex = 1;
		cb32.Name = "cb32";
		cb32.Size = new Size(353,16);
		cb32.Text = "フォルダやタグクラウドを開いた時に先頭項目を選択する　（Feedを除く）";
		cb32.UseVisualStyleBackColor = true;
		//
		//	cb31 = CheckBox
		//
		cb31.AutoSize = true;
		cb31.Location = new Point(14,21);
		cb31.TabIndex = 0;
		cb31.Name = "cb31";
		cb31.Size = new Size(237,16);
		cb31.Text = "起動時に前回のリストの選択状態を再現する";
		cb31.UseVisualStyleBackColor = true;
		//
		//	g30 = groupbox
		//
		g30.Controls.Add(cb30);
		g30.Location = new Point(8,13);
		g30.TabIndex = 0;
		g30.TabStop = false;
		g30.Name = "g30";
		g30.Size = new Size(445,50);
		g30.Text = "ツリー";
		//
		//	cb30 = CheckBox
		//
		cb30.AutoSize = true;
		cb30.Location = new Point(14,20);
		cb30.TabIndex = 0;
		cb30.Name = "cb30";
		cb30.Size = new Size(239,16);
		cb30.Text = "起動時に前回のツリーの開閉状態を再現する";
		cb30.UseVisualStyleBackColor = true;

		//	
		//	Tab:Connection = TabPage
		//
		tp4.Controls.Add(g40);
		tp4.Location = new Point(4,44);
		tp4.TabIndex = 11;
		tp4.UseVisualStyleBackColor = true;
		tp4.Name = "tp4";
		tp4.Size = new Size(462,322);
		tp4.Text="ネット接続";
		//
		//	g40 = groupbox
		//
		g40.Controls.Add(num42);	g40.Controls.Add(e41);	g40.Controls.Add(l47);	g40.Controls.Add(e43);
		g40.Controls.Add(l42);	g40.Controls.Add(e42);	g40.Controls.Add(l40);	g40.Controls.Add(e40);
		g40.Controls.Add(l41);	g40.Controls.Add(l49);	g40.Controls.Add(num40);	g40.Controls.Add(l48);
		g40.Controls.Add(num41);	g40.Controls.Add(l46);
		g40.Location = new Point(8,13);
		g40.TabIndex = 0;
		g40.TabStop=false;
		g40.Name = "g40";
		g40.Size = new Size(445,285);
		g40.Text = "クライアント";
		//
		//	num42 = NumericUpDown
		//
		num42.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num42.Location = new Point(370,20);
		num42.Name = "num42";
		num42.Maximum = new Decimal(new int[] {
			5,
			0,
			0,
			0});
		num42.TabIndex = 2;
		num42.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num42.Size = new Size(47,19);
		//
		//	e41 = textbox
		//
		e41.Location = new Point(16,146);
		e41.TabIndex = 4;
		e41.Multiline = true;
		e41.ScrollBars = ScrollBars.Vertical;
		e41.Name = "e41";
		e41.Size = new Size(410,90);
		//
		//	l47 = label
		//
		l47.AutoSize = true;
		l47.Location = new Point(14,129);
		l47.TabIndex = 11;
		l47.Name = "l47";
		l47.Size = new Size(274,12);
		l47.Text = "その他のリクエストヘッダ　（コロン区切りでキーと値を記述）";
		//
		//	e43 = textbox
		//
		e43.Location = new Point(352,246);
		e43.TabIndex = 6;
		e43.Name = "e43";
		e43.Size = new Size(70,19);
		//
		//	l42 = label
		//
		l42.AutoSize = true;
		l42.Location = new Point(260,24);
		l42.TabIndex = 9;
		l42.Name = "l42";
		l42.Size = new Size(105,12);
		l42.Text = "秒　　最大試行回数";
		//
		//	e42 = textbox
		//
		e42.Location = new Point(95,246);
		e42.TabIndex = 5;
		e42.Name = "e42";
		e42.Size = new Size(150,19);
		//
		//	l40 = label
		//
		l40.AutoSize = true;
		l40.Location = new Point(14,24);
		l40.TabIndex = 7;
		l40.Name = "l40";
		l40.Size = new Size(65,12);
		l40.Text = "最大接続数";
		//
		//	e40 = textbox
		//
		e40.Location = new Point(16,69);
		e40.TabIndex = 3;
		e40.Multiline = true;
		e40.ScrollBars = ScrollBars.Vertical;
		e40.Name = "e40";
		e40.Size = new Size(410,50);
		//
		//	l41 = label
		//
		l41.AutoSize = true;
		l41.Location = new Point(148,24);
		l41.TabIndex = 8;
		l41.Name = "l41";
		l41.Size = new Size(58,12);
		l41.Text = "タイムアウト";
		//
		//	l49 = label
		//
		l49.AutoSize = true;
		l49.Location = new Point(273,251);
		l49.TabIndex = 13;
		l49.Name = "l49";
		l49.Size = new Size(74,12);
		l49.Text = "既定エンコード";
		//
		//	num40 = NumericUpDown
		//
		num40.Location = new Point(83,20);
		num40.Name = "num40";
		num40.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num40.Maximum = new Decimal(new int[] {
			50,
			0,
			0,
			0});
		num40.TabIndex = 0;
		num40.Value = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num40.Size = new Size(47,19);
		num40.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l48 = label
		//
		l48.AutoSize = true;
		l48.Location = new Point(14,251);
		l48.TabIndex = 12;
		l48.Name = "l48";
		l48.Size = new Size(77,12);
		l48.Text = "プロキシ：ポート";
		//
		//	num41 = NumericUpDown
		//
		num41.Minimum = new Decimal(new int[] {
			5,
			0,
			0,
			0});
		num41.Location = new Point(211,20);
		num41.Name = "num41";
		num41.Maximum = new Decimal(new int[] {
			120,
			0,
			0,
			0});
		num41.TabIndex = 1;
		num41.Value = new Decimal(new int[] {
			30,
			0,
			0,
			0});
		num41.Size = new Size(47,19);
		num41.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l46 = label
		//
		l46.AutoSize = true;
		l46.Location = new Point(14,52);
		l46.TabIndex = 10;
		l46.Name = "l46";
		l46.Size = new Size(98,12);
		l46.Text = "ユーザーエージェント";

		//	
		//	Tab:Update = TabPage
		//
		tp5.Controls.Add(g50);	tp5.Controls.Add(g51);
		tp5.Location = new Point(4,44);
		tp5.TabIndex = 3;
		tp5.UseVisualStyleBackColor = true;
		tp5.Name = "tp5";
		tp5.Size = new Size(462,322);
		tp5.Text = "更新チェック";
		//
		//	g50 = groupbox
		//
		g50.Controls.Add(nc5);	g50.Controls.Add(num5);	g50.Controls.Add(l50);	g50.Controls.Add(l51);
		g50.Location = new Point(8,13);
		g50.TabIndex = 1;
		g50.TabStop = false;
		g50.Name = "g50";
		g50.Size = new Size(445,45);
		g50.Text = "自動更新チェック";
		//
		//	nc5 = ComboBox
		//
		nc5.DropDownStyle = ComboBoxStyle.DropDownList;
		nc5.Location = new Point(14,17);
		nc5.TabIndex = 0;
		nc5.Name = "nc5";
		nc5.Size = new Size(130,20);
		nc5.SelectedIndexChanged += new EventHandler(OnControlEvent);
		nc5.Items.AddRange(new object[] {
			"実行しない",
			"起動時のみ実行",
			"周期的に実行"});
		//
		//	num5 = NumericUpDown
		//
		num5.Location = new Point(235,18);
		num5.Name = "num5";
		num5.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num5.TabIndex = 1;
		num5.DecimalPlaces=2;
		num5.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num5.Size = new Size(55,19);
		num5.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l50 = Label
		//
		l50.AutoSize = true;
		l50.Location = new Point(173,22);
		l50.TabIndex = 2;
		l50.Name = "l50";
		l50.Size = new Size(53,12);
		l50.Text = "基本周期";
		//
		//	l51 = Label
		//
		l51.AutoSize = true;
		l51.Location = new Point(297,21);
		l51.TabIndex = 3;
		l51.Name = "l51";
		l51.Size = new Size(29,12);
		l51.Text = "時間";
		//
		//	g51 = groupbox
		//
		g51.Controls.Add(e5);
		g51.Location = new Point(8,66);
		g51.TabIndex = 2;
		g51.TabStop = false;
		g51.Name = "g51";
		g51.Size = new Size(445,175);
		g51.Text = "%feed マクロ （既定値）";
		//
		//	e5 = Textbox
		//
		e5.Location = new Point(14,21);
		e5.TabIndex = 0;
		e5.Multiline = true;
		e5.ScrollBars = ScrollBars.Vertical;
		e5.Name = "e5";
		e5.Size = new Size(419,140);

		//
		//	Tab:Sequencer = TabPage
		//
		tp6.Controls.Add(g62);	tp6.Controls.Add(g61);	tp6.Controls.Add(g60);
		tp6.Location = new Point(4,44);
		tp6.TabIndex = 5;
		tp6.UseVisualStyleBackColor = true;
		tp6.Name = "tp6";
		tp6.Size = new Size(462,322);
		tp6.Text = "シーケンサー";
		//
		//	g62 = groupbox
		//
		g62.Controls.Add(cb66);	g62.Controls.Add(cb67);
		g62.Controls.Add(l6e);	g62.Controls.Add(l6d);	g62.Controls.Add(num68);
		g62.Location = new Point(8,237);
		g62.TabIndex = 3;
		g62.TabStop = false;
		g62.Name = "g62";
		g62.Size = new Size(445,45);
		g62.Text = "自動バックアップ";
		//
		//	cb66 = CheckBox
		//
		cb66.AutoSize = true;
		cb66.Location = new Point(14,20);
		cb66.TabIndex = 0;
		cb66.Name = "cb66";
		cb66.Size = new Size(93,16);
		cb66.Text = "定期的に実行";
		cb66.CheckedChanged += new EventHandler(OnControlEvent);
		//
		//	cb67 = CheckBox
		//
		cb67.AutoSize = true;
		cb67.Location = new Point(316,20);
		cb67.TabIndex = 2;
		cb67.Name = "cb67";
		cb67.Size = new Size(105,16);
		cb67.Text = "初期設定も保存";
		//
		//	l6e = Label
		//
		l6e.AutoSize = true;
		l6e.Location = new Point(264,21);
		l6e.TabIndex = 4;
		l6e.Name = "l6e";
		l6e.Size = new Size(29,12);
		l6e.Text = "時間";
		//
		//	l6d = Label
		//
		l6d.AutoSize = true;
		l6d.Location = new Point(144,21);
		l6d.TabIndex = 3;
		l6d.Name = "l6d";
		l6d.Size = new Size(53,12);
		l6d.Text = "基本周期";
		//
		//	num68 = NumericUpDown
		//
		num68.Location = new Point(205,18);
		num68.Name = "num68";
		num68.Minimum = new Decimal(new int[] {
			25,
			0,
			0,
			131072});
		num68.Maximum = new Decimal(new int[] {
			120,
			0,
			0,
			0});
		num68.TabIndex = 1;
		num68.DecimalPlaces=2;
		num68.Value = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num68.Size = new Size(55,19);
		num68.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	g61 = groupbox
		//
		g61.Controls.Add(l68);
		g61.Controls.Add(num64);
		g61.Controls.Add(l67);	g61.Controls.Add(l66);	g61.Controls.Add(cb65);
		g61.Controls.Add(l6c);	g61.Controls.Add(num67);	g61.Controls.Add(l6b);	g61.Controls.Add(cb64);
		g61.Controls.Add(num65);	g61.Controls.Add(l69);	g61.Controls.Add(num66);	g61.Controls.Add(l6a);	g61.Controls.Add(nc61);
		g61.Location = new Point(8,123);
		g61.TabIndex = 1;
		g61.TabStop = false;
		g61.Name = "g61";
		g61.Size = new Size(445,105);
		g61.Text = "速報ニュース";
		//
		//	l68 = Label
		//
		l68.AutoSize = true;
		l68.Location = new Point(264,23);
		l68.TabIndex = 9;
		l68.Name = "l68";
		l68.Size = new Size(135,12);
		l68.Text = "時間以内　（ -1：無制限 ）";
		//
		//	num64 = NumericUpDown
		//
		num64.Location = new Point(205,20);
		num64.Name = "num64";
		num64.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			-2147483648});
		num64.TabIndex = 1;
		num64.DecimalPlaces=2;
		num64.Value = new Decimal(new int[] {
			1,
			0,
			0,
			-2147483648});
		num64.Size = new Size(55,19);
		num64.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l67 = Label
		//
		l67.AutoSize = true;
		l67.Location = new Point(144,23);
		l67.TabIndex = 8;
		l67.Name = "l67";
		l67.Size = new Size(53,12);
		l67.Text = "有効期限";
		//
		//	l66 = Label
		//
		l66.AutoSize = true;
		l66.Location = new Point(14,23);
		l66.TabIndex = 7;
		l66.Name = "l66";
		l66.Size = new Size(53,12);
		l66.Text = "表示項目";
		//
		//	cb65 = CheckBox
		//
		cb65.AutoSize = true;
		cb65.Location = new Point(131,77);
		cb65.TabIndex = 6;
		cb65.Name = "cb65";
		cb65.Size = new Size(111,16);
		cb65.Text = "ツールチップを表示";
		//
		//	l6c = Label
		//
		l6c.AutoSize = true;
		l6c.Location = new Point(384,53);
		l6c.TabIndex = 13;
		l6c.Name = "l6c";
		l6c.Size = new Size(17,12);
		l6c.Text = "秒";
		//
		//	num67 = NumericUpDown
		//
		num67.Location = new Point(335,50);
		num67.Name = "num67";
		num67.Maximum = new Decimal(new int[] {
			120,
			0,
			0,
			0});
		num67.TabIndex = 4;
		num67.Size = new Size(47,19);
		num67.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l6b = Label
		//
		l6b.AutoSize = true;
		l6b.Location = new Point(254,53);
		l6b.TabIndex = 12;
		l6b.Name = "l6b";
		l6b.Size = new Size(73,12);
		l6b.Text = "秒　遅延時間";
		//
		//	cb64 = CheckBox
		//
		cb64.AutoSize = true;
		cb64.Location = new Point(14,77);
		cb64.TabIndex = 5;
		cb64.Name = "cb64";
		cb64.Size = new Size(105,16);
		cb64.Text = "更新日時を表示";
		//
		//	num65 = NumericUpDown
		//
		num65.Location = new Point(76,50);
		num65.Name = "num65";
		num65.Minimum = new Decimal(new int[] {
			1,
			0,
			0,
			0});
		num65.Maximum = new Decimal(new int[] {
			50,
			0,
			0,
			0});
		num65.TabIndex = 2;
		num65.Value = new Decimal(new int[] {
			5,
			0,
			0,
			0});
		num65.Size = new Size(47,19);
		num65.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l69 = Label
		//
		l69.AutoSize = true;
		l69.Location = new Point(14,53);
		l69.TabIndex = 10;
		l69.Name = "l69";
		l69.Size = new Size(53,12);
		l69.Text = "移動速度";
		//
		//	num66 = NumericUpDown
		//
		num66.Location = new Point(205,50);
		num66.Name = "num66";
		num66.Minimum = new Decimal(new int[] {
			5,
			0,
			0,
			0});
		num66.Maximum = new Decimal(new int[] {
			60,
			0,
			0,
			0});
		num66.TabIndex = 3;
		num66.Value = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num66.Size = new Size(47,19);
		num66.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l6a = Label
		//
		l6a.AutoSize = true;
		l6a.Location = new Point(144,53);
		l6a.TabIndex = 11;
		l6a.Name = "l6a";
		l6a.Size = new Size(53,12);
		l6a.Text = "表示時間";
		//
		//	nc61 = ComboBox
		//
		nc61.DropDownStyle = ComboBoxStyle.DropDownList;
		nc61.Items.AddRange(new object[] {
			"なし",
			"最新",
			"新着",
			"未読",
			"全部"});
		nc61.Location = new Point(75,20);
		nc61.TabIndex = 0;
		nc61.Name = "nc61";
		nc61.Size = new Size(47,20);
		nc61.SelectedIndexChanged += new EventHandler(OnControlEvent);
		//
		//	g60 = groupbox
		//
		g60.Controls.Add(cb62);	g60.Controls.Add(l63);	g60.Controls.Add(num61);
		g60.Controls.Add(l64);	g60.Controls.Add(cb61);	g60.Controls.Add(cb60);	g60.Controls.Add(nc60);
		g60.Controls.Add(l60);	g60.Controls.Add(num63);	g60.Controls.Add(l65);	g60.Controls.Add(cb63);
		g60.Controls.Add(num62);	g60.Controls.Add(num60);	g60.Controls.Add(l62);	g60.Controls.Add(l61);
		g60.Location = new Point(8,13);
		g60.TabIndex = 0;
		g60.TabStop = false;
		g60.Name = "g60";
		g60.Size = new Size(445,102);
		g60.Text = "通知ウィンドウ";
		//
		//	cb62 = CheckBox
		//
		cb62.AutoSize = true;
		cb62.Location = new Point(226,21);
		cb62.TabIndex = 2;
		cb62.Name = "cb62";
		cb62.Size = new Size(89,16);
		cb62.Text = "全画面時オフ";
		//
		//	l63 = Label
		//
		l63.AutoSize = true;
		l63.Location = new Point(384,47);
		l63.TabIndex = 11;
		l63.Name = "l63";
		l63.Size = new Size(17,12);
		l63.Text = "秒";
		//
		//	num61 = NumericUpDown
		//
		num61.Location = new Point(335,44);
		num61.Name = "num61";
		num61.Maximum = new Decimal(new int[] {
			120,
			0,
			0,
			0});
		num61.TabIndex = 6;
		num61.Size = new Size(47,19);
		num61.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l64 = Label
		//
		l64.AutoSize = true;
		l64.Location = new Point(14,74);
		l64.TabIndex = 12;
		l64.Name = "l64";
		l64.Size = new Size(53,12);
		l64.Text = "最大横幅";
		//
		//	cb61 = CheckBox
		//
		cb61.AutoSize = true;
		cb61.Location = new Point(110,21);
		cb61.TabIndex = 1;
		cb61.Name = "cb61";
		cb61.Size = new Size(107,16);
		cb61.Text = "トレイ収納時のみ";
		//
		//	cb60 = CheckBox
		//
		cb60.AutoSize = true;
		cb60.Location = new Point(14,21);
		cb60.TabIndex = 0;
		cb60.Name = "cb60";
		cb60.Size = new Size(87,16);
		cb60.Text = "自動的に開く";
		cb60.CheckedChanged += new EventHandler(OnControlEvent);
		//
		//	nc60 = ComboBox
		//
		nc60.DropDownStyle = ComboBoxStyle.DropDownList;
		nc60.FormattingEnabled = true;
		nc60.Location = new Point(76,44);
		nc60.TabIndex = 4;
		nc60.Name = "nc60";
		nc60.Size = new Size(55,20);
		//
		//	l60 = Label
		//
		l60.AutoSize = true;
		l60.Location = new Point(14,47);
		l60.TabIndex = 8;
		l60.Name = "l60";
		l60.Size = new Size(53,12);
		l60.Text = "表示位置";
		//
		//	num63 = NumericUpDown
		//
		num63.Location = new Point(205,71);
		num63.Name = "num63";
		num63.Maximum = new Decimal(new int[] {
			50,
			0,
			0,
			0});
		num63.TabIndex = 8;
		num63.Value = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num63.Size = new Size(47,19);
		num63.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l65 = Label
		//
		l65.AutoSize = true;
		l65.Location = new Point(134,74);
		l65.TabIndex = 13;
		l65.Name = "l65";
		l65.Size = new Size(65,12);
		l65.Text = "最大記事数";
		//
		//	cb63 = CheckBox
		//
		cb63.AutoSize = true;
		cb63.Location = new Point(324,21);
		cb63.TabIndex = 3;
		cb63.Name = "cb63";
		cb63.Size = new Size(99,16);
		cb63.Text = "自動的に閉じる";
		//
		//	num62 = NumericUpDown
		//
		num62.Location = new Point(76,71);
		num62.Name = "num62";
		num62.Minimum = new Decimal(new int[] {
			300,
			0,
			0,
			0});
		num62.Maximum = new Decimal(new int[] {
			1000,
			0,
			0,
			0});
		num62.Increment = new Decimal(new int[] {
			10,
			0,
			0,
			0});
		num62.TabIndex = 7;
		num62.Value = new Decimal(new int[] {
			400,
			0,
			0,
			0});
		num62.Size = new Size(47,19);
		num62.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	num60 = NumericUpDown
		//
		num60.Location = new Point(205,44);
		num60.Name = "num60";
		num60.Minimum = new Decimal(new int[] {
			5,
			0,
			0,
			0});
		num60.Maximum = new Decimal(new int[] {
			180,
			0,
			0,
			0});
		num60.TabIndex = 5;
		num60.Value = new Decimal(new int[] {
			30,
			0,
			0,
			0});
		num60.Size = new Size(47,19);
		num60.KeyDown += new KeyEventHandler(OnNumKeyDown);
		//
		//	l62 = Label
		//
		l62.AutoSize = true;
		l62.Location = new Point(254,47);
		l62.TabIndex = 10;
		l62.Name = "l62";
		l62.Size = new Size(73,12);
		l62.Text = "秒　遅延時間";
		//
		//	l61 = Label
		//
		l61.AutoSize = true;
		l61.Location = new Point(144,47);
		l61.TabIndex = 9;
		l61.Name = "l61";
		l61.Size = new Size(53,12);
		l61.Text = "表示時間";

		//
		//	Tab:ParseLink = TabPage
		//
		tp7.Controls.Add(g70);	tp7.Controls.Add(g72);	tp7.Controls.Add(g71);
		tp7.Location = new Point(4,44);
		tp7.TabIndex = 2;
		tp7.UseVisualStyleBackColor = true;
		tp7.Name = "tp7";
		tp7.Size = new Size(462,322);
		tp7.Text = "リンク抽出";
		//
		//	g70 = groupbox
		//
		g70.Controls.Add(nc70);	g70.Controls.Add(cb74);
		g70.Controls.Add(cb72);	g70.Controls.Add(cb73);	g70.Controls.Add(cb70);	g70.Controls.Add(cb71);
		g70.Controls.Add(l70);
		g70.Location = new Point(8,13);
		g70.TabIndex = 0;
		g70.TabStop = false;
		g70.Name = "g70";
		g70.Size = new Size(445,153);
		g70.Text = "抽出条件";
		//
		//	nc70 = ComboBox
		//
		nc70.FormattingEnabled = true;
		nc70.Items.AddRange(new object[] {
			"\\.*",
			"\\.(jpe|jpg|gif|png|tif|bmp|ico)",
			"\\.(mpeg|mpg|mp4|mov|qt|avi|divx|rm|ram|rv|m1v|m2v|vob|wmv|asf|asx)",
			"\\.(z(ip|[0-9]{2})|r(ar|[0-9]{2})|jar|bz2|gz|tar|rpm)",
			"\\.(css|js|vbs)",
			"\\.(rdf|xml|opml)",
			"\\.[psx]*?htm",
			"(\\?|\\.(cgi|php|pl|asp))"});
		nc70.Location = new Point(94,121);
		nc70.TabIndex = 5;
		nc70.Name = "nc70";
		nc70.Size = new Size(343,20);
		//
		//	cb74 = CheckBox
		//
		cb74.AutoSize = true;
		cb74.Location = new Point(14,98);
		cb74.TabIndex = 4;
		cb74.Name = "cb74";
		cb74.Size = new Size(232,16);
		cb74.Text = "CSS・Feed・JSなど： <LINK HREF=\"・・・\">";
		//
		//	cb72 = CheckBox
		//
		cb72.AutoSize = true;
		cb72.Location = new Point(14,58);
		cb72.TabIndex = 2;
		cb72.Name = "cb72";
		cb72.Size = new Size(393,16);
		cb72.Text = "背景： <BODY BACKGROUND=\"・・・\">, <TABLE BACKGROUND=\"・・・\">";
		//
		//	cb73 = CheckBox
		//
		cb73.AutoSize = true;
		cb73.Location = new Point(14,78);
		cb73.TabIndex = 3;
		cb73.Name = "cb73";
		cb73.Size = new Size(338,16);
		cb73.Text = "フレームページ： <FRAME SRC=\"・・・\">, <IFRAME SRC=\"・・・\">";
		//
		//	cb70 = CheckBox
		//
		cb70.AutoSize = true;
		cb70.Location = new Point(14,18);
		cb70.TabIndex = 0;
		cb70.Name = "cb70";
		cb70.Size = new Size(291,16);
		cb70.Text = "一般リンク： <A HREF=\"・・・\">, <AREA HREF=\"・・・\">";
		//
		//	cb71 = CheckBox
		//
		cb71.AutoSize = true;
		cb71.Location = new Point(14,38);
		cb71.TabIndex = 1;
		cb71.Name = "cb71";
		cb71.Size = new Size(365,16);
		cb71.Text = "画像・映像・サウンドなど： <IMG SRC=\"・・・\">, <EMBED SRC=\"・・・\">";
		//
		//	l70 = Label
		//
		l70.AutoSize = true;
		l70.Location = new Point(14,125);
		l70.TabIndex = 6;
		l70.Name = "l70";
		l70.Size = new Size(77,12);
		l70.Text = "許可キーワード";
		//
		//	g72 = groupbox
		//
		g72.Controls.Add(cb77);	g72.Controls.Add(cb76);
		g72.Location = new Point(8,228);
		g72.TabIndex = 2;
		g72.TabStop = false;
		g72.Name = "g72";
		g72.Size = new Size(445,45);
		g72.Text = "その他の条件";
		//
		//	cb77 = CheckBox
		//
		cb77.AutoSize = true;
		cb77.Location = new Point(156,18);
		cb77.TabIndex = 1;
		cb77.Name = "cb77";
		cb77.Size = new Size(171,16);
		cb77.Text = "抽出元アドレスをコメントに記録";
		//
		//	cb76 = CheckBox
		//
		cb76.AutoSize = true;
		cb76.Location = new Point(14,18);
		cb76.TabIndex = 0;
		cb76.Name = "cb76";
		cb76.Size = new Size(129,16);
		cb76.Text = "相対アドレスのみ抽出";
		//
		//	g71 = groupbox
		//
		g71.Controls.Add(nc72);	g71.Controls.Add(cb75);	g71.Controls.Add(nc71);
		g71.Controls.Add(l71);
		g71.Location = new Point(8,175);
		g71.TabIndex = 1;
		g71.TabStop = false;
		g71.Name = "g71";
		g71.Size = new Size(445,45);
		g71.Text = "追跡抽出";
		//
		//	nc72 = ComboBox
		//
		nc72.FormattingEnabled = true;
		nc72.Items.AddRange(new object[] {
			"\\.*",
			"\\.[psx]*?htm",
			"(\\?|\\.(cgi|php|pl|asp))"});
		nc72.Location = new Point(292,16);
		nc72.TabIndex = 2;
		nc72.Name = "nc72";
		nc72.Size = new Size(145,20);
		//
		//	cb75 = CheckBox
		//
		cb75.AutoSize = true;
		cb75.Location = new Point(140,19);
		cb75.TabIndex = 1;
		cb75.Name = "cb75";
		cb75.Size = new Size(81,16);
		cb75.Text = "子リンクのみ";
		//
		//	nc71 = ComboBox
		//
		nc71.DropDownStyle = ComboBoxStyle.DropDownList;
		nc71.Location = new Point(14,16);
		nc71.TabIndex = 0;
		nc71.Name = "nc71";
		nc71.Size = new Size(120,20);
		nc71.SelectedIndexChanged += new EventHandler(OnControlEvent);
		nc71.Items.AddRange(new object[] {
			"追跡しない",
			"２巡目まで追跡",
			"３巡目まで追跡",
			"４巡目まで追跡",
			"５巡目まで追跡"});
		//
		//	l71 = Label
		//
		l71.AutoSize = true;
		l71.Location = new Point(225,21);
		l71.TabIndex = 3;
		l71.Name = "l71";
		l71.Size = new Size(65,12);
		l71.Text = "追跡拡張子";
		

		//	
		//	Tab:TagCloud = TabPage
		//
		tp8.Controls.Add(g8);
		tp8.Location = new Point(4,44);
		tp8.TabIndex = 10;
		tp8.UseVisualStyleBackColor = true;
		tp8.Name = "tp8";
		tp8.Size = new Size(462,322);
		tp8.Text = "タグ";
		//
		//	g8 = groupbox
		//
		g8.Controls.Add(e82);	g8.Controls.Add(l82);
		g8.Controls.Add(e81);	g8.Controls.Add(e80);
		g8.Controls.Add(l81);	g8.Controls.Add(l80);
		g8.Location = new Point(8,13);
		g8.TabIndex = 0;
		g8.TabStop = false;
		g8.Name = "g8";
		g8.Size = new Size(445,300);
		g8.Text = "タグクラウド";
		//
		//	e82 = Textbox
		//
		e82.Location = new Point(14,173);
		e82.TabIndex = 2;
		e82.Multiline = true;
		e82.ScrollBars = ScrollBars.Vertical;
		e82.Name = "e82";
		e82.Size = new Size(419,110);
		//
		//	l82 = Label
		//
		l82.AutoSize = true;
		l82.Location = new Point(14,158);
		l82.TabIndex = 5;
		l82.Name = "l82";
		l82.Size = new Size(52,12);
		l82.Text = "バインダー";
		//
		//	e81 = Textbox
		//
		e81.Location = new Point(14,104);
		e81.TabIndex = 1;
		e81.Multiline = true;
		e81.ScrollBars = ScrollBars.Vertical;
		e81.Name = "e81";
		e81.Size = new Size(419,50);
		//
		//	e80 = Textbox
		//
		e80.Location = new Point(14,33);
		e80.TabIndex = 0;
		e80.Multiline = true;
		e80.ScrollBars = ScrollBars.Vertical;
		e80.Name = "e80";
		e80.Size = new Size(419,50);
		//
		//	l81 = Label
		//
		l81.AutoSize = true;
		l81.Location = new Point(14,89);
		l81.TabIndex = 4;
		l81.Name = "l81";
		l81.Size = new Size(46,12);
		l81.Text = "排除タグ";
		//
		//	l80 = Label
		//
		l80.AutoSize = true;
		l80.Location = new Point(14,18);
		l80.TabIndex = 3;
		l80.Name = "l80";
		l80.Size = new Size(66,12);
		l80.Text = "デフォルトタグ";

		//
		//	Tab:Copias = TabPage
		//
		tp9.Controls.Add(g9);
		tp9.Location = new Point(4,44);
		tp9.TabIndex = 1;
		tp9.UseVisualStyleBackColor = true;
		tp9.Name = "tp9";
		tp9.Size = new Size(462,322);
		tp9.Text = "コピー";
		//
		//	g9 = groupbox
		//
		g9.Controls.Add(b91);	g9.Controls.Add(l92);	g9.Controls.Add(l90);
		g9.Controls.Add(e91);	g9.Controls.Add(e90);	g9.Controls.Add(b94);	g9.Controls.Add(b93);
			g9.Controls.Add(b92);	g9.Controls.Add(b90);	g9.Controls.Add(lv9);
		g9.Location = new Point(8,13);
		g9.TabIndex = 0;
		g9.TabStop = false;
		g9.Name = "g9";
		g9.Size = new Size(445,300);
		g9.Text = "登録";
		//
		//	b91 = Button
		//
		b91.Location = new Point(383,40);
		b91.Name = "b91";
		b91.UseVisualStyleBackColor = false;
		b91.Size = new Size(50,20);
		b91.TabIndex = 2;
		b91.Text = "複製";
		b91.Click += new EventHandler(OnControlEvent);
		//
		//	l92 = Label
		//
		l92.AutoSize = true;
		l92.Location = new Point(12,235);
		l92.TabIndex = 9;
		l92.Name = "l92";
		l92.Size = new Size(37,12);
		l92.Text = "ひな形";
		//
		//	l90 = Label
		//
		l90.AutoSize = true;
		l90.Location = new Point(12,213);
		l90.TabIndex = 8;
		l90.Name = "l90";
		l90.Size = new Size(40,12);
		l90.Text = "タイトル";
		//
		//	e91 = TextBox
		//
		e91.Location = new Point(61,231);
		e91.TabIndex = 7;
		e91.Multiline = true;
		e91.ScrollBars = ScrollBars.Vertical;
		e91.Name = "e91";
		e91.Size = new Size(316,60);
		e91.TextChanged += new EventHandler(OnTextChanged);
		//
		//	e90 = TextBox
		//
		e90.Location = new Point(61,208);
		e90.TabIndex = 6;
		e90.Name = "e90";
		e90.Size = new Size(316,19);
		e90.TextChanged += new EventHandler(OnTextChanged);
		//
		//	b94 = Button
		//
		b94.Location = new Point(410,82);
		b94.Name = "b94";
		b94.UseVisualStyleBackColor = false;
		b94.Size = new Size(24,20);
		b94.TabIndex = 5;
		b94.TabStop = false;
		b94.Text = "▼";
		b94.Click += new EventHandler(OnControlEvent);
		//
		//	b93 = Button
		//
		b93.Location = new Point(383,82);
		b93.Name = "b93";
		b93.UseVisualStyleBackColor = false;
		b93.Size = new Size(24,20);
		b93.TabIndex = 4;
		b93.TabStop = false;
		b93.Text = "▲";
		b93.Click += new EventHandler(OnControlEvent);
		//
		//	b92 = Button
		//
		b92.Location = new Point(383,61);
		b92.Name = "b92";
		b92.UseVisualStyleBackColor = false;
		b92.Size = new Size(50,20);
		b92.TabIndex = 3;
		b92.Text = "削除";
		b92.Click += new EventHandler(OnControlEvent);
		//
		//	b90 = Button
		//
		b90.Location = new Point(383,19);
		b90.Name = "b90";
		b90.UseVisualStyleBackColor = false;
		b90.Size = new Size(50,20);
		b90.TabIndex = 1;
		b90.Text = "新規";
		b90.Click += new EventHandler(OnControlEvent);
		//
		//	lv9 = ListViewEx
		//
		lv9.Columns.AddRange(new ColumnHeader[] { ch90,ch91 });
		lv9.Location = new Point(12,18);
		lv9.Name = "lv9";
		lv9.TabIndex = 0;
		lv9.View = View.Details;	lv9.FullRowSelect = lv9.GridLines = true;	lv9.HideSelection = false;
		lv9.ShowItemToolTips = true;	lv9.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		lv9.UseCompatibleStateImageBehavior = false;	lv9.AutoArrange = false;
		lv9.Size = new Size(365,185);
		lv9.MouseDown += new MouseEventHandler(OnListMouseDown);
		lv9.MouseUp += new MouseEventHandler(OnListMouseUp);
		lv9.KeyUp += new KeyEventHandler(OnListKeyUp);
			//
			//	ch90 = ColumnHeader （タイトル）
			//
			ch90.Width = 170;
			ch90.Text = "タイトル";
			//
			//	ch91 = ColumnHeader （ひな形）
			//
			ch91.Width = 300;
			ch91.Text = "ひな形";

		//	
		//	Tab:Defines = TabPage
		//
		tpA.Controls.Add(gA);
		tpA.Location = new Point(4,44);
		tpA.TabIndex = 13;
		tpA.UseVisualStyleBackColor = true;
		tpA.Name = "tpA";
		tpA.Size = new Size(462,322);
		tpA.Text = "定義";
		//
		//	gA = groupbox
		//
		gA.Controls.Add(eA0);
		gA.Location = new Point(8,13);
		gA.TabIndex = 0;
		gA.TabStop = false;
		gA.Name = "gA";
		gA.Size = new Size(445,300);
		gA.Text = "登録";
		//
		//	eA0 = Textbox
		//
		eA0.Location = new Point(14,24);
		eA0.MaxLength = 0;
		eA0.TabIndex = 0;
		eA0.Multiline = true;
		eA0.ScrollBars = ScrollBars.Vertical;
		eA0.Name = "eA0";
		eA0.Size = new Size(419,260);

		//
		//	go1 = button （設定）
		//
		go1.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
		go1.DialogResult = DialogResult.OK;
		go1.Location = new Point(324,384);
		go1.Name = "go1";
		go1.TabIndex = 1;
		go1.Text = "設定";
		go1.Size = new Size(75,23);
		go1.Click += new EventHandler(OnGoButtonClick);
		//
		//	go2 = button （中止）
		//
		go2.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
		go2.DialogResult = DialogResult.Cancel;
		go2.Location = new Point(402,384);
		go2.Name = "go2";
		go2.TabIndex = 2;
		go2.Text = "中止";
		go2.Size = new Size(75,23);
		//
		//	Message = Label
		//
		Message.AutoEllipsis = true;
		Message.ForeColor = System.Drawing.Color.Red;
		Message.Location = new Point(17,383);
		Message.Name = "Message";
		Message.TabIndex = 0;
		Message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		Message.Size = new Size(300,22);
		//
		//	PrefWindow = Form
		//
		this.AutoScaleMode = AutoScaleMode.None;
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.ShowInTaskbar = false;
		this.MaximizeBox = this.MinimizeBox = false;	this.SizeGripStyle = SizeGripStyle.Hide;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Name = "PrefWindow";	//	form name
		this.Text = "オプション設定";
		this.ClientSize = new Size(484,412);	//	form size
		this.Controls.Add(Message);
		this.Controls.Add(go2);		this.Controls.Add(go1);	//	add buttons
		this.Controls.Add(TAB);
		//
		//	finish
		//
		TAB.ResumeLayout(false);
			tp0.ResumeLayout(false);	g01.ResumeLayout(false);	g01.PerformLayout();	((System.ComponentModel.ISupportInitialize)num01).EndInit();
				((System.ComponentModel.ISupportInitialize)num00).EndInit();
		    	g00.ResumeLayout(false);
			tp1.ResumeLayout(false);	g1.ResumeLayout(false);	g1.PerformLayout();
			tp2.ResumeLayout(false);	g21.ResumeLayout(false);	g21.PerformLayout();	g20.ResumeLayout(false);	g20.PerformLayout();	((System.ComponentModel.ISupportInitialize)num2).EndInit();
			tp3.ResumeLayout(false);	g32.ResumeLayout(false);	g32.PerformLayout();	g31.ResumeLayout(false);	g31.PerformLayout();
			g30.ResumeLayout(false);	g30.PerformLayout();
			tp4.ResumeLayout(false);	g40.ResumeLayout(false);	g40.PerformLayout();
				((System.ComponentModel.ISupportInitialize)num42).EndInit();
				((System.ComponentModel.ISupportInitialize)num40).EndInit();	((System.ComponentModel.ISupportInitialize)num41).EndInit();
			tp5.ResumeLayout(false);	g50.ResumeLayout(false);	g50.PerformLayout();	((System.ComponentModel.ISupportInitialize)num5).EndInit();
				g51.ResumeLayout(false);	g51.PerformLayout();
			tp6.ResumeLayout(false);
				g62.ResumeLayout(false);	g62.PerformLayout();	((System.ComponentModel.ISupportInitialize)num68).EndInit();
				g61.ResumeLayout(false);	g61.PerformLayout();	((System.ComponentModel.ISupportInitialize)num64).EndInit();
				((System.ComponentModel.ISupportInitialize)num67).EndInit();	((System.ComponentModel.ISupportInitialize)num65).EndInit();
				((System.ComponentModel.ISupportInitialize)num66).EndInit();
				g60.ResumeLayout(false);	g60.PerformLayout();	((System.ComponentModel.ISupportInitialize)num61).EndInit();
				((System.ComponentModel.ISupportInitialize)num63).EndInit();	((System.ComponentModel.ISupportInitialize)num62).EndInit();
				((System.ComponentModel.ISupportInitialize)num60).EndInit();

			tp7.ResumeLayout(false);	g70.ResumeLayout(false);	g70.PerformLayout();
			g72.ResumeLayout(false);	g72.PerformLayout();	g71.ResumeLayout(false);	g71.PerformLayout();

			tp8.ResumeLayout(false);	g8.ResumeLayout(false);	g8.PerformLayout();

			tp9.ResumeLayout(false);	g9.ResumeLayout(false);	g9.PerformLayout();
			tpA.ResumeLayout(false);	gA.ResumeLayout(false);	gA.PerformLayout();
		this.ResumeLayout(false);
	}
	}
}
