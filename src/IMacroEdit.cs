/*
 * Defines what a macro editor exposes: its Form, title, URL and comment, begin and end edit calls,
 * and Append and Replace keyed by MacroKey with an optional SubKey.
 */
using System.Windows.Forms;

namespace iCBM3;

public interface IMacroEdit
{
	Form Window { get; }
	string Title { get; }
	string URL { get; }
	string Comment { get; }

	void BeginEdit();
	void EndEdit();

	void Append(MacroKey inKey, string inValue);
	void Append(MacroKey inKey, SubKey inSub, string inValue, bool always);
	void Replace(MacroKey inKey, string inValue);
	void Replace(MacroKey inKey, SubKey inSub, string inValue);
}
