/*
 * Stand-in for the Azuki editor library's document (Sgry.Azuki.Document), written from the
 * program's calls. It holds the text, the selection, the undo history, the per-character marking
 * ids and the watch patterns that mark their matches.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Sgry.Azuki {

	public class SelectionChangedEventArgs : EventArgs {}
	public class ContentChangedEventArgs : EventArgs {}
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
	public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs e);

	public class SearchResult {
		internal SearchResult(int begin, int end) { Begin = begin; End = end; }
		public int Begin { get; }
		public int End { get; }
	}

	public class Document {
		// One undoable edit: the text removed at Begin and the text put there instead.
		class Edit {
			public int Begin;
			public string Removed, Inserted;
		}

		string text = "";
		int anchor, caret;
		// Bit n of an entry is set when the character carries marking id n.
		readonly List<uint> marks = new List<uint>();
		readonly Stack<Edit> undo = new Stack<Edit>(), redo = new Stack<Edit>();

		// Raised before the public events so the view shows the new text and selection first.
		// The flag tells whether the change came from the view itself.
		internal event Action<int, int, string, bool> Replaced;
		internal event Action<int, int, bool> Selected;
		internal event Action MarksChanged;

		public event SelectionChangedEventHandler SelectionChanged;
		public event ContentChangedEventHandler ContentChanged;

		internal Document() {
			WatchPatterns = new WatchPatternSet(this);
		}

		public string Text { get { return text; } }
		public int Length { get { return text.Length; } }
		public char this[int index] { get { return text[index]; } }
		public string EolCode { get { return "\r\n"; } }

		/// <summary>True after any edit; cleared by the owner or when the history is cleared.</summary>
		public bool IsDirty { get; set; }

		public WatchPatternSet WatchPatterns { get; }

		public void GetSelection(out int begin, out int end) {
			begin = anchor;
			end = caret;
		}

		public void SetSelection(int anchor, int caret) {
			Select(anchor, caret, false);
		}

		internal void Select(int anchor, int caret, bool fromView) {
			CheckRange(anchor, caret);
			this.anchor = anchor;
			this.caret = caret;
			Selected?.Invoke(anchor, caret, fromView);
			SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
		}

		public string GetTextInRange(int begin, int end) {
			CheckRange(begin, end);
			return text.Substring(Math.Min(begin, end), Math.Abs(end - begin));
		}

		/// <summary>Replaces begin..end (either order) with text and puts the caret after it.</summary>
		public void Replace(string text, int begin, int end) {
			Record(text, begin, end, false);
		}

		internal void Record(string text, int begin, int end, bool fromView) {
			CheckRange(begin, end);
			if (begin > end) { int t = begin; begin = end; end = t; }
			undo.Push(new Edit { Begin = begin, Removed = this.text.Substring(begin, end - begin), Inserted = text });
			redo.Clear();
			Apply(text, begin, end, fromView);
		}

		void Apply(string text, int begin, int end, bool fromView) {
			this.text = this.text.Remove(begin, end - begin).Insert(begin, text);
			marks.RemoveRange(begin, end - begin);
			marks.InsertRange(begin, new uint[text.Length]);
			IsDirty = true;
			Replaced?.Invoke(begin, end, text, fromView);
			WatchPatterns.Rescan();
			ContentChanged?.Invoke(this, new ContentChangedEventArgs());
			Select(begin + text.Length, begin + text.Length, fromView);
		}

		internal bool CanUndo { get { return undo.Count > 0; } }
		internal bool CanRedo { get { return redo.Count > 0; } }

		internal void Undo() {
			if (undo.Count == 0) return;
			Edit e = undo.Pop();
			redo.Push(e);
			Apply(e.Removed, e.Begin, e.Begin + e.Inserted.Length, false);
		}

		internal void Redo() {
			if (redo.Count == 0) return;
			Edit e = redo.Pop();
			undo.Push(e);
			Apply(e.Inserted, e.Begin, e.Begin + e.Removed.Length, false);
		}

		/// <summary>With no history left, nothing counts as unsaved, so the dirty flag goes too.</summary>
		internal void ClearHistory() {
			undo.Clear();
			redo.Clear();
			IsDirty = false;
		}

		public void Mark(int begin, int end, int markingID) {
			SetMarks(begin, end, markingID, true);
			OnMarksChanged();
		}

		public void Unmark(int begin, int end, int markingID) {
			SetMarks(begin, end, markingID, false);
			OnMarksChanged();
		}

		internal void SetMarks(int begin, int end, int markingID, bool on) {
			CheckRange(begin, end);
			uint bit = Marking.Bit(markingID);
			for (int i = Math.Min(begin, end); i < Math.Max(begin, end); i++)
				marks[i] = on ? (marks[i] | bit) : (marks[i] & ~bit);
		}

		internal uint MarksAt(int index) { return marks[index]; }

		public bool IsMarked(int index, int markingID) {
			return (marks[index] & Marking.Bit(markingID)) != 0;
		}

		/// <summary>The whole run of characters around index that carry the marking, or null.</summary>
		public string GetMarkedText(int index, int markingID) {
			if (!IsMarked(index, markingID)) return null;
			int begin = index, end = index + 1;
			while (begin > 0 && IsMarked(begin - 1, markingID)) begin--;
			while (end < text.Length && IsMarked(end, markingID)) end++;
			return text.Substring(begin, end - begin);
		}

		internal void OnMarksChanged() { MarksChanged?.Invoke(); }

		/// <summary>The first match lying inside begin..end, or null.</summary>
		public SearchResult FindNext(Regex regex, int begin, int end) {
			return Find(regex, begin, end, false);
		}

		/// <summary>The last match lying inside begin..end, or null.</summary>
		public SearchResult FindPrev(Regex regex, int begin, int end) {
			return Find(regex, begin, end, true);
		}

		// Compares match positions rather than the regex's scanning order, so a right-to-left
		// regex gives the same answers as a left-to-right one.
		SearchResult Find(Regex regex, int begin, int end, bool last) {
			CheckRange(begin, end);
			Match found = null;
			for (Match m = regex.Match(text, begin, end - begin); m.Success; m = m.NextMatch())
				if (found == null || (last ? m.Index > found.Index : m.Index < found.Index))
					found = m;
			return found == null ? null : new SearchResult(found.Index, found.Index + found.Length);
		}

		void CheckRange(int a, int b) {
			if (a < 0 || b < 0 || a > text.Length || b > text.Length)
				throw new ArgumentOutOfRangeException();
		}
	}

	public class WatchPattern {
		internal readonly int MarkingID;
		internal readonly Regex Pattern;

		public WatchPattern(int markingID, Regex pattern) {
			MarkingID = markingID;
			Pattern = pattern;
		}
	}

	/// <summary>One pattern per marking id; every match of it in the text carries that id.</summary>
	public class WatchPatternSet {
		readonly Document owner;
		readonly Dictionary<int, WatchPattern> patterns = new Dictionary<int, WatchPattern>();

		internal WatchPatternSet(Document owner) { this.owner = owner; }

		public void Register(WatchPattern pattern) {
			patterns[pattern.MarkingID] = pattern;
			Rescan();
		}

		internal void Unregister(int markingID) {
			if (patterns.Remove(markingID))
				owner.SetMarks(0, owner.Length, markingID, false);
			owner.OnMarksChanged();
		}

		/// <summary>The pattern of the id, or null when none is registered.</summary>
		public WatchPattern Get(int markingID) {
			WatchPattern p;
			patterns.TryGetValue(markingID, out p);
			return p;
		}

		internal void Rescan() {
			foreach (WatchPattern p in patterns.Values) {
				owner.SetMarks(0, owner.Length, p.MarkingID, false);
				if (p.Pattern != null)
					foreach (Match m in p.Pattern.Matches(owner.Text))
						owner.SetMarks(m.Index, m.Index + m.Length, p.MarkingID, true);
			}
			owner.OnMarksChanged();
		}
	}
}
