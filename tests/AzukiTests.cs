/*
 * Checks how AzukiTool turns an EditorSet into an AzukiControl's colours and word wrap. The
 * constructor runs TestStart.Fresh before each test, and each test builds its control through
 * Setup.
 */
using System.Collections.Generic;
using System.Drawing;
using Sgry.Azuki;
using Sgry.Azuki.WinForms;
using Xunit;

namespace iCBM3.Tests {

	public class AzukiTests {
		public AzukiTests() { TestStart.Fresh(); }

		/// <summary>
		/// Sets the same font on every set before AzukiTool.Setup is called, so each test starts
		/// from equal settings.
		/// </summary>
		static AzukiControl Setup(EditorSet set) {
			set.f_name = "DejaVu Sans";
			set.f_size = 10;
			var azc = new AzukiControl();
			AzukiTool.Setup(azc, set);
			return azc;
		}

		// Rules with the same colours share one user class above 32; a new pair takes the next.
		[Fact]
		public void UserSetReusesClassesOfEqualColours() {
			var set = new EditorSet("User");
			set.highlights.Add(new HighlightParameter("#keyword,foo", new[] { Color.Blue }, new[] { Color.Empty }));
			set.highlights.Add(new HighlightParameter("#line,//", new[] { Color.Blue }, new[] { Color.Empty }));
			set.highlights.Add(new HighlightParameter("#regex,b(a)r", new[] { Color.Empty, Color.Red }, new[] { Color.Empty, Color.Empty }));
			var azc = Setup(set);
			Color fg, bg;
			// foo and // share Blue on class 33, the regex's Red pair lands on 34, and nothing is
			// placed on 35, so its foreground stays empty.
			azc.ColorScheme.GetColor((CharClass)33, out fg, out bg);
			Assert.Equal(Color.Blue, fg);
			azc.ColorScheme.GetColor((CharClass)34, out fg, out bg);
			Assert.Equal(Color.Red, fg);
			azc.ColorScheme.GetColor((CharClass)35, out fg, out bg);
			Assert.True(fg.IsEmpty);
		}

		[Fact]
		public void BuiltInSetColoursItsCharClasses() {
			var set = new EditorSet("Azuki_XML");
			// In a built-in set such as Azuki_XML, a rule names a CharClass, here Comment, and not
			// a pattern.
			set.highlights.Add(new HighlightParameter("Comment", Color.Green, Color.Empty));
			Color fg, bg;
			Setup(set).ColorScheme.GetColor(CharClass.Comment, out fg, out bg);
			Assert.Equal(Color.Green, fg);
		}

		[Fact]
		public void WordWrapSwitchesTheView() {
			var azc = Setup(new EditorSet("None"));
			// Wrap is turned off and then on, so the test also passes when the control starts with
			// wrap on.
			AzukiTool.SetWordWrap(azc, false);
			Assert.False(azc.WordWrap);
			AzukiTool.SetWordWrap(azc, true);
			Assert.True(azc.WordWrap);
		}
	}
}
