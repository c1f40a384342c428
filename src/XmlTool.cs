using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace iCBM3
{
	/// <summary>
	/// The kind of date an attribute holds. A date attribute without a date ("" or the "-" that
	/// FavWriter leaves out) keeps the caller's default, e.g. the time the load began.
	/// </summary>
	public enum XmlDateType { added }

	/// <summary>
	/// Reading settings and bookmark files: every getter sets its value only when the element
	/// (or reader) is there and the attribute is present and parses, so a second file can be laid
	/// over the defaults. Numbers are read in the current culture, as ToString() writes them.
	/// </summary>
	public static class XmlTool
	{
		// List separator of the Pack/Unpack pairs: "|" is a toolbar token and font names hold spaces.
		private const char PackSeparator = ',';
		private const string EmptyColorText = "Empty";

		// The document element, without comments or whitespace among its child nodes.
		public static XmlElement Load(string inPath)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			settings.DtdProcessing = DtdProcessing.Ignore;
			XmlDocument doc = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(inPath, settings))
			{
				doc.Load(reader);
			}
			return doc.DocumentElement;
		}

		// Element attributes

		public static bool GetString(ref string outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, Text);
		}

		// The first attribute present wins (the newer name first, then the older one).
		public static bool GetString(ref string outV, string inAttr1, string inAttr2, XmlElement inE)
		{
			return GetString(ref outV, inAttr1, inE) || GetString(ref outV, inAttr2, inE);
		}

		public static bool GetInt32(ref int outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, int.TryParse);
		}

		public static bool GetSingle(ref float outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, float.TryParse);
		}

		public static bool GetDouble(ref double outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, double.TryParse);
		}

		public static bool GetBoolean(ref bool outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, bool.TryParse);
		}

		public static bool GetColor(ref Color outV, string inAttr, XmlElement inE)
		{
			return Take(Attribute(inE, inAttr), ref outV, ParseColor);
		}

		// Reader attributes (the current element of an XmlTextReader)

		public static bool GetString(ref string outV, string inAttr, XmlTextReader inR)
		{
			return Take(inR.GetAttribute(inAttr), ref outV, Text);
		}

		public static bool GetString(ref string outV, string inAttr1, string inAttr2, XmlTextReader inR)
		{
			return GetString(ref outV, inAttr1, inR) || GetString(ref outV, inAttr2, inR);
		}

		// The text is kept as written; an empty date or "-" leaves outV unchanged.
		public static bool GetString(ref string outV, XmlDateType inType, string inAttr, XmlTextReader inR)
		{
			return Take(inR.GetAttribute(inAttr), ref outV, DateText);
		}

		public static bool GetInt32(ref int outV, string inAttr, XmlTextReader inR)
		{
			return Take(inR.GetAttribute(inAttr), ref outV, int.TryParse);
		}

		private delegate bool Parser<T>(string inText, out T outV);

		// Sets outV only when the attribute was there (inText not null) and parses.
		private static bool Take<T>(string inText, ref T outV, Parser<T> inParse)
		{
			T v;
			if (inText == null || !inParse(inText, out v)) return false;
			outV = v;
			return true;
		}

		private static string Attribute(XmlElement inE, string inAttr)
		{
			return (inE != null && inE.HasAttribute(inAttr)) ? inE.GetAttribute(inAttr) : null;
		}

		private static bool Text(string inText, out string outV)
		{
			outV = inText;
			return true;
		}

		private static bool DateText(string inText, out string outV)
		{
			outV = inText;
			return inText.Length > 0 && inText != "-";
		}

		// Colours: a known colour by its name, any other as #RRGGBB (#AARRGGBB when not opaque).

		public static string ColorText(Color inColor)
		{
			if (inColor.IsEmpty) return EmptyColorText;
			if (inColor.IsNamedColor) return inColor.Name;
			if (inColor.A == 255) return "#" + (inColor.ToArgb() & 0xFFFFFF).ToString("X6");
			return "#" + inColor.ToArgb().ToString("X8");
		}

		private static bool ParseColor(string inText, out Color outColor)
		{
			outColor = Color.Empty;
			string s = inText.Trim();
			if (s == EmptyColorText) return true;
			if (s.StartsWith("#"))
			{
				int argb;
				if ((s.Length != 7 && s.Length != 9)
				|| !int.TryParse(s.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
					return false;
				if (s.Length == 7) argb |= unchecked((int)0xFF000000);
				outColor = Color.FromArgb(argb);
				return true;
			}
			outColor = Color.FromName(s);
			return outColor.IsKnownColor;
		}

		// Lists

		public static string[] Unpack(string inText)
		{
			if (string.IsNullOrEmpty(inText)) return new string[0];
			return inText.Split(PackSeparator);
		}

		private static string Pack<T>(T[] inValues, Converter<T, string> inText)
		{
			if (inValues == null) return "";
			return string.Join(PackSeparator.ToString(), Array.ConvertAll(inValues, inText));
		}

		public static string IPack(int[] inValues)
		{
			return Pack(inValues, v => v.ToString());
		}

		public static int[] IUnpack(string inText)
		{
			return Array.ConvertAll(Unpack(inText), s => int.Parse(s));
		}

		public static string BPack(bool[] inValues)
		{
			return Pack(inValues, v => v.ToString());
		}

		public static bool[] BUnpack(string inText)
		{
			return Array.ConvertAll(Unpack(inText), s => bool.Parse(s));
		}

		public static string CPack(Color[] inValues)
		{
			return Pack(inValues, ColorText);
		}

		// An entry that is no colour reads as Color.Empty, so fg and bg lists stay paired.
		public static Color[] CUnpack(string inText)
		{
			return Array.ConvertAll(Unpack(inText), s => { Color c; ParseColor(s, out c); return c; });
		}

		// CDATA: the rule PrefTool writes for its own sections.

		public static string EscapeCData(string inText)
		{
			return PrefTool.EscapeCData(inText ?? "");
		}

		public static string UnescapeCData(string inText)
		{
			return PrefTool.UnescapeCData(inText);
		}
	}
}
