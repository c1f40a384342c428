using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using iCBM3;
using Xunit;

namespace iCBM3.Tests
{
	public class HelperToolTests
	{
		static string TempFile(string name)
		{
			return Path.Combine(TestStart.TempDir(), name);
		}

		// An editor set written the way AppearanceTool.Save writes it (with a comment a user added)
		// is read back whole by AppearanceTool.Load: colours, paired colour lists and CDATA.
		[Fact]
		public void EditorSetWrittenAsSaveDoesIsReadBackByLoad()
		{
			string path = TempFile("sets.xml");
			using (XmlTextWriter xw = new XmlTextWriter(path, Encoding.UTF8))
			{
				xw.WriteStartElement("sets");
				xw.WriteComment("user note");
				xw.WriteStartElement("set");
				xw.WriteAttributeString("type", "Regex");
				xw.WriteAttributeString("name", "n");
				xw.WriteStartElement("color");
				xw.WriteAttributeString("bg_text", XmlTool.ColorText(Color.FromArgb(16, 32, 48)));
				xw.WriteEndElement();
				xw.WriteStartElement("highlights");
				xw.WriteStartElement("highlight");
				xw.WriteAttributeString("bg", XmlTool.CPack(new Color[] { Color.Empty, Color.Red }));
				xw.WriteAttributeString("fg", XmlTool.CPack(new Color[] { Color.FromArgb(128, 1, 2, 3), Color.Empty }));
				xw.WriteCData(XmlTool.EscapeCData("a]]>b"));
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.WriteEndElement();
			}
			List<EditorSet> sets = new List<EditorSet>();
			AppearanceTool.Load(XmlTool.Load(path), sets, true);

			Assert.Single(sets);
			Assert.Equal(Color.FromArgb(16, 32, 48).ToArgb(), sets[0].bg_text.ToArgb());
			HighlightParameter hp = Assert.Single(sets[0].highlights);
			Assert.Equal("a]]>b", hp.pattern);
			Assert.Equal(new Color[] { Color.Empty, Color.Red }, hp.bgs);
			Assert.Equal(Color.FromArgb(128, 1, 2, 3).ToArgb(), hp.fgs[0].ToArgb());
			Assert.True(hp.fgs[1].IsEmpty);
		}

		// .url files as FavWriter writes them (updating a key) are read back by FavReader.
		[Fact]
		public void InternetShortcutWrittenAsFavWriterDoesIsReadByFavReader()
		{
			string path = TempFile("Site.url");
			WinAPI.WriteIniString("InternetShortcut", "URL", "http://127.0.0.1/old", path);
			WinAPI.WriteIniString("InternetShortcut", "URL", "http://127.0.0.1/a.html", path);

			FavNode node = FavReader.LoadInternetShortcutFile(path, false);

			Assert.Equal("http://127.0.0.1/a.html", node.url);
			Assert.Equal("Site", node.title);
		}

		// desktop.ini is UTF-16 and names its title as "module,-id" (FavReader's IE folder titles).
		[Fact]
		public void Utf16DesktopIniIsReadAndSplitIntoModuleAndId()
		{
			string path = TempFile("desktop.ini");
			File.WriteAllText(path, "[.ShellClassInfo]\r\nLocalizedResourceName=@%SystemRoot%\\system32\\shell32.dll,-21769\r\n", Encoding.Unicode);

			string name = new IniFileTool(path).ReadString(".ShellClassInfo", "LocalizedResourceName");

			Assert.Equal(new string[] { @"@%SystemRoot%\system32\shell32.dll", "21769" }, TextTool.Split(name, ",-"));
			Assert.Equal("", new IniFileTool(path).ReadString(null, "LocalizedResourceName"));
		}

		class ArgWindow : Form
		{
			public CommandArgData received;
			public bool restored;
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 0x4A) received = WinAPI.ReceiveCommandArg(m.LParam);
				if (m.Msg == 0x8000) restored = true;
				base.WndProc(ref m);
			}
		}

		// A second start hands its arguments to the marked window (MainWindow.WndProc), and with
		// none only asks it to restore itself.
		[Fact]
		public void SecondStartArgumentsReachTheMarkedWindow()
		{
			PrefTool.path_dir_user = TempFile("user");
			using (ArgWindow win = new ArgWindow())
			{
				WinAPI.SetProp(win.Handle, PrefTool.path_dir_user, (int)win.Handle);
				try
				{
					// Under Mono the running instance is known by its process id (see FindProcess).
					IntPtr target = WinAPI.IsMono ? (IntPtr)Process.GetCurrentProcess().Id : win.Handle;
					CommandArgData cad = new CommandArgData();
					cad.type = DropType.feed;
					cad.title = "A";
					cad.url = "http://127.0.0.1:8000/a.html";
					WinAPI.SendCommandArg(target, cad);
					WinAPI.SendCommandArg(target, null);
					Stopwatch sw = Stopwatch.StartNew();
					while ((win.received == null || !win.restored) && sw.ElapsedMilliseconds < 5000)
						Application.DoEvents();
				}
				finally
				{
					WinAPI.RemoveProp(win.Handle, PrefTool.path_dir_user);
				}
				Assert.NotNull(win.received);
				Assert.Equal(DropType.feed, win.received.type);
				Assert.Equal("A", win.received.title);
				Assert.Equal("http://127.0.0.1:8000/a.html", win.received.url);
				Assert.True(win.restored);
			}
		}
	}
}
