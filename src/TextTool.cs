using System;

namespace iCBM3
{
	public static class TextTool
	{
		// A browser script returns its string result as JSON: "\"text\"". The surrounding quotes go.
		public static string RemoveQuote(string inText)
		{
			if (inText != null && inText.Length >= 2 && inText[0] == '"' && inText[inText.Length - 1] == '"')
				return inText.Substring(1, inText.Length - 2);
			return inText;
		}

		// Splits on the whole separator ("path,-id" by ",-" gives two parts); empty parts stay.
		public static string[] Split(string inText, string inSeparator)
		{
			return inText.Split(new string[] { inSeparator }, StringSplitOptions.None);
		}

		// Splits pasted text into its non-empty lines; "" still gives one empty element.
		public static string[] Split2(string inText, string inSeparator)
		{
			string[] parts = inText.Split(new string[] { inSeparator }, StringSplitOptions.RemoveEmptyEntries);
			return parts.Length > 0 ? parts : new string[] { "" };
		}
	}
}
