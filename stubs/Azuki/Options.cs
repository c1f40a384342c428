/*
 * Stand-in for the Azuki editor library's small option types (Sgry.Azuki: FontInfo,
 * DrawingOption, ViewType, HRulerIndicatorType, auto-indent hooks, the view and the mouse
 * event arguments), written from the program's calls.
 */
using System.Drawing;

namespace Sgry.Azuki {

	public class FontInfo {
		public string Name { get; set; }
		public int Size { get; set; }
		public FontStyle Style { get; set; }
	}

	/// <summary>One bit per drawing flag of the control.</summary>
	[System.Flags]
	public enum DrawingOption {
		DrawsSpace = 1,
		DrawsFullWidthSpace = 2,
		DrawsTab = 4,
		DrawsEol = 8,
		HighlightCurrentLine = 16,
		ShowsLineNumber = 32,
		ShowsHRuler = 64,
		ShowsDirtBar = 128,
		HighlightsMatchedBracket = 256,
		DrawsEof = 512
	}

	/// <summary>WrappedProportional wraps lines at the view width.</summary>
	public enum ViewType { Proportional, WrappedProportional }

	public enum HRulerIndicatorType { Segment }

	/// <summary>Given the text of the line before the caret, returns what starts the new line.</summary>
	public delegate string AutoIndentHook(string line);

	public static class AutoIndentHooks {
		/// <summary>Repeats the leading blanks of the line.</summary>
		public static readonly AutoIndentHook GenericHook = line => {
			int n = 0;
			while (n < line.Length && (line[n] == ' ' || line[n] == '\t')) n++;
			return line.Substring(0, n);
		};

		/// <summary>As GenericHook, one tab deeper after a line that ends with an opening brace.</summary>
		public static readonly AutoIndentHook CHook = line =>
			GenericHook(line) + (line.TrimEnd().EndsWith("{") ? "\t" : "");
	}

	public interface IView {
		/// <summary>Takes the caret's column as the one that up and down moves keep.</summary>
		void SetDesiredColumn();
	}

	public interface IMouseEventArgs {
		/// <summary>Index of the character under the mouse.</summary>
		int Index { get; }
		/// <summary>Set to stop the control's own handling of the event.</summary>
		bool Handled { get; set; }
	}
}
