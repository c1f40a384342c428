using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace iCBM3
{
	/// <summary>
	/// An INI file read once into lines: [section] headers and key=value pairs, names compared
	/// without case as Windows does. The encoding comes from the byte order mark (desktop.ini is
	/// often UTF-16), else the system's default; WriteString keeps that encoding.
	/// </summary>
	public class IniFileTool
	{
		private string path;
		private List<string> lines = new List<string>();
		private Encoding encoding = Encoding.Default;

		public IniFileTool(string inPath)
		{
			path = inPath;
			if (File.Exists(path))
			{
				using (StreamReader reader = new StreamReader(path, Encoding.Default, true))
				{
					string line;
					while ((line = reader.ReadLine()) != null) lines.Add(line);
					encoding = reader.CurrentEncoding;
				}
			}
		}

		public string[] GetSections()
		{
			List<string> sections = new List<string>();
			string name;
			foreach (string line in lines)
				if ((name = SectionName(line)) != null) sections.Add(name);
			return sections.ToArray();
		}

		// "" for a missing file, section or key.
		public string ReadString(string inSection, string inKey)
		{
			int end;
			int n = FindKey(inSection, inKey, out end);
			if (n < 0) return "";
			string line = lines[n];
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		// 0 when missing or not a number.
		public int ReadInteger(string inSection, string inKey)
		{
			int v;
			return int.TryParse(ReadString(inSection, inKey), out v) ? v : 0;
		}

		// Sets the key (adding the section or the key when missing) and saves the file.
		internal void WriteString(string inSection, string inKey, string inValue)
		{
			int end;
			int n = FindKey(inSection, inKey, out end);
			string line = inKey + "=" + inValue;
			if (n >= 0)
				lines[n] = line;
			else if (end >= 0)
				lines.Insert(end, line);
			else
			{
				lines.Add("[" + inSection + "]");
				lines.Add(line);
			}
			File.WriteAllLines(path, lines.ToArray(), encoding);
		}

		// The line of the key, or -1; outEnd is the line after the section's last entry, or -1
		// when there is no such section.
		private int FindKey(string inSection, string inKey, out int outEnd)
		{
			outEnd = -1;
			if (inSection == null || inKey == null) return -1;
			bool inside = false;
			string name;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i];
				if ((name = SectionName(line)) != null)
				{
					if (inside) return -1;
					inside = string.Equals(name, inSection, StringComparison.OrdinalIgnoreCase);
					if (inside) outEnd = i + 1;
					continue;
				}
				if (!inside) continue;
				if (line.Trim().Length > 0) outEnd = i + 1;
				int eq = line.IndexOf('=');
				if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), inKey, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}

		private static string SectionName(string inLine)
		{
			string s = inLine.Trim();
			if (s.Length < 2 || s[0] != '[' || s[s.Length - 1] != ']') return null;
			return s.Substring(1, s.Length - 2).Trim();
		}
	}
}
