/*
 * Stand-in for the Azuki editor library's Windows Forms control (Sgry.Azuki.WinForms.AzukiControl),
 * written from the program's calls. It is a RichTextBox that shows a Document: edits made in the
 * box go into the document (and its undo history), edits made to the document go into the box,
 * and the text is coloured from the highlighter, the colour scheme and the document's marks.
 * The text box under Mono draws neither character backgrounds nor underlines of small fonts, so
 * backgrounds (half transparent) and underlines are painted over it after each of its paints.
 * The drawing flags, margins and the matched-bracket, ruler and line-number settings are kept but
 * not drawn, since the text box has no place for them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Sgry.Azuki.Highlighter;

namespace Sgry.Azuki.WinForms {

	public class AzukiControl : RichTextBox, IView {
		// Back and Line are Color.Empty where the text has no background or underline of its own.
		struct Style {
			public Color Fore, Back, Line;
		}

		const int WM_PAINT = 0x000F;

		class MouseArgs : EventArgs, IMouseEventArgs {
			public MouseArgs(int index) { Index = index; }
			public int Index { get; }
			public bool Handled { get; set; }
		}

		static readonly Regex UriPattern = new Regex(@"\b(?:https?|ftp|file)://[\w!#$%&'()*+,./:;=?@~\[\]-]+");

		readonly Document document;
		ColorScheme scheme;
		KeywordHighlighter highlighter;
		ViewType viewType;
		bool showsHScrollBar = true;
		// The colour each character of the box was last given; null where not yet given.
		readonly List<Color?> applied = new List<Color?>();
		// Set while this control changes the box, so the box's events aren't taken as user edits.
		bool syncing;
		bool recolourPending;
		// The style each character should have; the box's colours are given to the visible part.
		Style[] styles = new Style[0];
		// The part of the box invalidated since its last paint, where the overlays go again.
		Region invalid;

		public AzukiControl() {
			document = new Document();
			document.Replaced += OnDocumentReplaced;
			document.Selected += OnDocumentSelected;
			document.MarksChanged += RequestRecolour;
			ColorScheme = new ColorScheme();
			AcceptsTab = true;
			HideSelection = false;
			DetectUrls = false;
		}

		public Document Document { get { return document; } }

		/// <summary>Setting replaces the whole document as one undoable edit.</summary>
		public override string Text {
			get { return document == null ? base.Text : document.Text; }
			set {
				if (document == null) base.Text = value;
				else document.Replace(value ?? "", 0, document.Length);
			}
		}

		public bool IsReadOnly { get { return ReadOnly; } set { ReadOnly = value; } }

		public new bool CanUndo { get { return document.CanUndo; } }
		public new bool CanRedo { get { return document.CanRedo; } }
		public new void Undo() { document.Undo(); }
		public new void Redo() { document.Redo(); }
		public void ClearHistory() { document.ClearHistory(); }

		public string GetSelectedText() {
			int begin, end;
			document.GetSelection(out begin, out end);
			return document.GetTextInRange(begin, end);
		}

		public void SetSelection(int anchor, int caret) { document.SetSelection(anchor, caret); }

		public int GetIndexFromPosition(Point pt) { return GetCharIndexFromPosition(pt); }

		public IView View { get { return this; } }

		// The text box keeps the caret's column itself when the caret moves up or down.
		void IView.SetDesiredColumn() {}

		/// <summary>Setting puts the caret at the start of that line and scrolls there.</summary>
		public int FirstVisibleLine {
			get { return GetLineFromCharIndex(GetCharIndexFromPosition(new Point(1, 1))); }
			set {
				int index = GetFirstCharIndexFromLine(value);
				if (index < 0) return;
				document.SetSelection(index, index);
				ScrollToCaret();
			}
		}

		/// <summary>The scrolled distance of the text; setting scrolls vertically only.</summary>
		public Point ScrollPos {
			get { Point p = GetPositionFromCharIndex(0); return new Point(-p.X, -p.Y); }
			set { FirstVisibleLine = value.Y / Math.Max(1, Font.Height); }
		}

		public FontInfo FontInfo {
			get { return new FontInfo { Name = Font.Name, Size = (int)Font.Size, Style = Font.Style }; }
			set { Font = new Font(value.Name, value.Size, value.Style); }
		}

		public ColorScheme ColorScheme {
			get { return scheme; }
			set {
				if (scheme != null) scheme.Changed -= RequestRecolour;
				scheme = value;
				scheme.Changed += RequestRecolour;
				RequestRecolour();
			}
		}

		/// <summary>Null shows the text in the scheme's text colours only.</summary>
		public KeywordHighlighter Highlighter {
			get { return highlighter; }
			set { highlighter = value; RequestRecolour(); }
		}

		/// <summary>While on, URIs in the text carry Marking.Uri.</summary>
		public bool MarksUri {
			get { return document.WatchPatterns.Get(Marking.Uri) != null; }
			set {
				if (value) document.WatchPatterns.Register(new WatchPattern(Marking.Uri, UriPattern));
				else document.WatchPatterns.Unregister(Marking.Uri);
			}
		}

		public AutoIndentHook AutoIndentHook { get; set; }

		public ViewType ViewType {
			get { return viewType; }
			set { viewType = value; UpdateScrollBarRange(); }
		}

		/// <summary>The box wraps at its own client width, which the program keeps this equal to.</summary>
		public int ViewWidth { get; set; }

		public bool ShowsHScrollBar {
			get { return showsHScrollBar; }
			set { showsHScrollBar = value; UpdateScrollBarRange(); }
		}

		/// <summary>Applies the view type and the scroll bar setting to the box.</summary>
		public void UpdateScrollBarRange() {
			WordWrap = viewType == ViewType.WrappedProportional;
			ScrollBars = (showsHScrollBar && !WordWrap) ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical;
		}

		public DrawingOption DrawingOption { get; set; }

		bool HasOption(DrawingOption o) { return (DrawingOption & o) != 0; }
		void SetOption(DrawingOption o, bool on) { DrawingOption = on ? (DrawingOption | o) : (DrawingOption & ~o); }

		public bool DrawsSpace { get { return HasOption(DrawingOption.DrawsSpace); } set { SetOption(DrawingOption.DrawsSpace, value); } }
		public bool DrawsFullWidthSpace { get { return HasOption(DrawingOption.DrawsFullWidthSpace); } set { SetOption(DrawingOption.DrawsFullWidthSpace, value); } }
		public bool DrawsTab { get { return HasOption(DrawingOption.DrawsTab); } set { SetOption(DrawingOption.DrawsTab, value); } }
		public bool DrawsEolCode { get { return HasOption(DrawingOption.DrawsEol); } set { SetOption(DrawingOption.DrawsEol, value); } }
		public bool DrawsEofMark { get { return HasOption(DrawingOption.DrawsEof); } set { SetOption(DrawingOption.DrawsEof, value); } }
		public bool HighlightsCurrentLine { get { return HasOption(DrawingOption.HighlightCurrentLine); } set { SetOption(DrawingOption.HighlightCurrentLine, value); } }
		public bool ShowsLineNumber { get { return HasOption(DrawingOption.ShowsLineNumber); } set { SetOption(DrawingOption.ShowsLineNumber, value); } }
		public bool ShowsHRuler { get { return HasOption(DrawingOption.ShowsHRuler); } set { SetOption(DrawingOption.ShowsHRuler, value); } }
		public bool ShowsDirtBar { get { return HasOption(DrawingOption.ShowsDirtBar); } set { SetOption(DrawingOption.ShowsDirtBar, value); } }
		public bool HighlightsMatchedBracket { get { return HasOption(DrawingOption.HighlightsMatchedBracket); } set { SetOption(DrawingOption.HighlightsMatchedBracket, value); } }

		public HRulerIndicatorType HRulerIndicatorType { get; set; }
		public int LeftMargin { get; set; }
		public int TopMargin { get; set; }
		public int LinePadding { get; set; }
		public int TabWidth { get; set; }
		public bool ScrollsBeyondLastLine { get; set; }

		//--------------------------------------------------------------------
		// document to box

		void OnDocumentReplaced(int begin, int end, string text, bool fromView) {
			applied.RemoveRange(begin, end - begin);
			applied.InsertRange(begin, new Color?[text.Length]);
			if (!fromView) {
				syncing = true;
				bool readOnly = ReadOnly;
				ReadOnly = false;
				base.Select(begin, end - begin);
				SelectedText = text;
				ReadOnly = readOnly;
				syncing = false;
			}
			RequestRecolour();
		}

		void OnDocumentSelected(int anchor, int caret, bool fromView) {
			if (fromView) return;
			syncing = true;
			base.Select(Math.Min(anchor, caret), Math.Abs(caret - anchor));
			syncing = false;
		}

		//--------------------------------------------------------------------
		// box to document

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			if (syncing || document == null) return;
			// The changed span is what lies between the common start and the common end of the
			// old and new text; the common end may not reach before the caret, so a typed
			// character next to an equal one is taken where it was typed.
			string now = base.Text, old = document.Text;
			int suffix = 0, maxSuffix = Math.Min(old.Length, Math.Max(0, now.Length - SelectionStart));
			while (suffix < maxSuffix && old[old.Length - 1 - suffix] == now[now.Length - 1 - suffix]) suffix++;
			int prefix = 0, maxPrefix = Math.Min(old.Length, now.Length) - suffix;
			while (prefix < maxPrefix && old[prefix] == now[prefix]) prefix++;
			if (prefix == old.Length - suffix && prefix == now.Length - suffix) return;
			document.Record(now.Substring(prefix, now.Length - suffix - prefix), prefix, old.Length - suffix, true);
		}

		protected override void OnSelectionChanged(EventArgs e) {
			base.OnSelectionChanged(e);
			if (syncing || document == null) return;
			// Mono's SelectionLength counts one more where the selection takes a line end, while
			// SelectedText is right.
			int begin = Math.Min(SelectionStart, document.Length);
			document.Select(begin, Math.Min(begin + SelectedText.Length, document.Length), true);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			switch (keyData) {
			case Keys.Control | Keys.Z:
				if (!ReadOnly) Undo();
				return true;
			case Keys.Control | Keys.Y:
				if (!ReadOnly) Redo();
				return true;
			case Keys.Enter:
				if (ReadOnly || AutoIndentHook == null) break;
				int anchor, caret;
				document.GetSelection(out anchor, out caret);
				int begin = Math.Min(anchor, caret);
				int lineStart = begin == 0 ? 0 : document.Text.LastIndexOfAny(new[] { '\r', '\n' }, begin - 1) + 1;
				document.Replace(document.EolCode + AutoIndentHook(document.Text.Substring(lineStart, begin - lineStart)), anchor, caret);
				ScrollToCaret();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		// DoubleClick is raised from OnMouseDown instead, with the index of the character under
		// the mouse; a handler that sets Handled leaves the caret there instead of a selected word.
		protected override void OnDoubleClick(EventArgs e) {}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left || e.Clicks != 2) return;
			var args = new MouseArgs(GetIndexFromPosition(e.Location));
			base.OnDoubleClick(args);
			if (args.Handled) document.SetSelection(args.Index, args.Index);
		}

		//--------------------------------------------------------------------
		// colouring

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			ForgetColours();
		}

		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			ForgetColours();
		}

		// A new font or text colour goes to all of the box's text, wiping the characters' colours,
		// so every character gets its colour again.
		void ForgetColours() {
			for (int i = 0; i < applied.Count; i++) applied[i] = null;
			RequestRecolour();
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			RequestRecolour();
		}

		// Colouring waits for the message loop, so a run of changes is coloured once.
		void RequestRecolour() {
			if (recolourPending || !IsHandleCreated) return;
			recolourPending = true;
			BeginInvoke((MethodInvoker)Recolour);
		}

		Style StyleOf(CharClass klass, uint marks) {
			Style s;
			scheme.GetColor(klass, out s.Fore, out s.Back);
			if (s.Fore.IsEmpty) s.Fore = ForeColor;
			s.Line = Color.Empty;
			for (int id = 0; id < 32; id++) {
				if ((marks & (1u << id)) == 0) continue;
				TextDecoration d = scheme.GetMarkingDecoration(id);
				if (d is BgColorTextDecoration) s.Back = ((BgColorTextDecoration)d).Background;
				else if (d is UnderlineTextDecoration) {
					// A transparent line takes the text colour.
					s.Line = ((UnderlineTextDecoration)d).LineColor;
					if (s.Line.A == 0) s.Line = s.Fore;
				}
			}
			// No overlay where the background is the scheme's.
			if (s.Back == scheme.BackColor) s.Back = Color.Empty;
			return s;
		}

		// Works out every character's style and has the box painted again.
		void Recolour() {
			recolourPending = false;
			string text = document.Text;
			var classes = new CharClass[text.Length];
			if (highlighter != null) highlighter.Highlight(text, classes);
			// An empty scheme colour leaves the box's own.
			if (!scheme.BackColor.IsEmpty && BackColor != scheme.BackColor) BackColor = scheme.BackColor;
			if (!scheme.ForeColor.IsEmpty && ForeColor != scheme.ForeColor) ForeColor = scheme.ForeColor;
			styles = new Style[text.Length];
			for (int i = 0; i < text.Length; i++) styles[i] = StyleOf(classes[i], document.MarksAt(i));
			Invalidate();
		}

		// The indexes of the first and one past the last character in sight.
		void GetVisibleRange(out int first, out int last) {
			first = GetCharIndexFromPosition(Point.Empty);
			last = Math.Min(styles.Length, GetCharIndexFromPosition(new Point(ClientSize.Width, ClientSize.Height)) + 1);
		}

		// Gives each visible run of characters whose colour changed that colour, then puts the
		// document's selection back. Setting a colour is slow in the box, so the rest waits
		// until it is scrolled into sight.
		void ApplyColours() {
			int first, last;
			GetVisibleRange(out first, out last);
			bool changed = false;
			syncing = true;
			for (int i = first; i < last; ) {
				if (applied[i] == styles[i].Fore) { i++; continue; }
				int j = i + 1;
				while (j < last && styles[j].Fore == styles[i].Fore) j++;
				base.Select(i, j - i);
				SelectionColor = styles[i].Fore;
				for (int k = i; k < j; k++) applied[k] = styles[i].Fore;
				changed = true;
				i = j;
			}
			if (changed) {
				int anchor, caret;
				document.GetSelection(out anchor, out caret);
				base.Select(Math.Min(anchor, caret), Math.Abs(caret - anchor));
			}
			syncing = false;
		}

		protected override void OnInvalidated(InvalidateEventArgs e) {
			base.OnInvalidated(e);
			if (invalid == null) invalid = new Region(e.InvalidRect);
			else invalid.Union(e.InvalidRect);
		}

		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			if (m.Msg != WM_PAINT || document == null || styles.Length != document.Length || styles.Length == 0) return;
			ApplyColours();
			PaintOverlays();
		}

		// Paints each visible run of characters with the same overlay, one piece a line.
		void PaintOverlays() {
			Region clip = invalid ?? new Region(ClientRectangle);
			invalid = null;
			string text = document.Text;
			int first, last;
			GetVisibleRange(out first, out last);
			using (Graphics g = CreateGraphics()) {
				g.Clip = clip;
				for (int i = first; i < last; ) {
					Style o = styles[i];
					if (o.Back.IsEmpty && o.Line.IsEmpty) { i++; continue; }
					// q is where character j is drawn; the run ends where the style or the line changes.
					int j = i + 1;
					Point p = GetPositionFromCharIndex(i), q = j < text.Length ? GetPositionFromCharIndex(j) : p;
					while (j < text.Length && q.Y == p.Y && styles[j].Back == o.Back && styles[j].Line == o.Line)
						if (++j < text.Length) q = GetPositionFromCharIndex(j);
					int right = (j < text.Length && q.Y == p.Y) ? q.X
						: p.X + TextRenderer.MeasureText(g, text.Substring(i, j - i).TrimEnd('\r', '\n'), Font, Size.Empty, TextFormatFlags.NoPadding).Width;
					if (!o.Back.IsEmpty)
						using (var brush = new SolidBrush(Color.FromArgb(128, o.Back)))
							g.FillRectangle(brush, p.X, p.Y, right - p.X, Font.Height);
					if (!o.Line.IsEmpty)
						using (var pen = new Pen(o.Line) { DashStyle = DashStyle.Dash })
							g.DrawLine(pen, p.X, p.Y + Font.Height - 1, right, p.Y + Font.Height - 1);
					i = j;
				}
			}
		}
	}
}
