/*
 * Stand-in for the Azuki editor library's colour scheme (Sgry.Azuki.ColorScheme, CharClass and
 * the text decorations), written from the program's calls. A scheme holds the editor colours, a
 * colour pair per character class and a decoration per marking id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Sgry.Azuki {

	/// <summary>
	/// Character classes the built-in highlighters assign. Values 32 and up are free for user
	/// highlighters.
	/// </summary>
	public enum CharClass : byte {
		Normal = 0,
		Number,
		String,
		Character,
		Comment,
		Keyword,
		Macro,
		ElementName,
		Attribute,
		AttributeValue,
		Entity,
		Heading,
		Property
	}

	public enum LineStyle { Dashed }

	public abstract class TextDecoration {}

	public class BgColorTextDecoration : TextDecoration {
		public BgColorTextDecoration(Color background) { Background = background; }
		internal Color Background { get; }
	}

	/// <summary>
	/// The line is drawn dashed, LineStyle's only style; a transparent colour means the text's.
	/// </summary>
	public class UnderlineTextDecoration : TextDecoration {
		public UnderlineTextDecoration(LineStyle lineStyle, Color lineColor) {
			LineColor = lineColor;
		}
		internal Color LineColor { get; }
	}

	public class ColorScheme {
		readonly Color[] fores = new Color[256], backs = new Color[256];
		readonly Dictionary<int, TextDecoration> decorations = new Dictionary<int, TextDecoration>();
		Color fore = Color.Black, back = Color.White;

		// Tells the control that shows this scheme to colour its text again.
		internal event Action Changed;

		public Color ForeColor { get { return fore; } set { fore = value; Changed?.Invoke(); } }
		public Color BackColor { get { return back; } set { back = value; Changed?.Invoke(); } }
		public Color SelectionBack { get; set; }
		public Color SelectionFore { get; set; }
		public Color LineNumberBack { get; set; }
		public Color LineNumberFore { get; set; }
		public Color MatchedBracketBack { get; set; }
		public Color MatchedBracketFore { get; set; }
		public Color EolColor { get; set; }
		public Color EofColor { get; set; }
		public Color HighlightColor { get; set; }
		public Color DirtyLineBar { get; set; }
		public Color HRulerIndicator { get; set; }

		/// <summary>Color.Empty for either colour means the scheme's text colour.</summary>
		public void SetColor(CharClass klass, Color fore, Color back) {
			fores[(byte)klass] = fore;
			backs[(byte)klass] = back;
			Changed?.Invoke();
		}

		public void GetColor(CharClass klass, out Color fore, out Color back) {
			fore = fores[(byte)klass];
			back = backs[(byte)klass];
		}

		public void SetMarkingDecoration(int markingID, TextDecoration decoration) {
			Marking.Bit(markingID);
			decorations[markingID] = decoration;
			Changed?.Invoke();
		}

		internal TextDecoration GetMarkingDecoration(int markingID) {
			TextDecoration d;
			return decorations.TryGetValue(markingID, out d) ? d : null;
		}
	}
}
