using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace iCBM3.Tests
	{
	// The program's start (Program.Main, PrefTool.Setup) for a test: under the test host
	// Application.StartupPath is the runner's folder, not the build output, so PrefTool's folders
	// are pointed at the default/ and parts/ copies beside the program, with a fresh user folder,
	// and the shipped default settings are read by PrefTool's own loader.
	static class TestStart
		{
		public static void Fresh()
			{
			Constants.Setup();
			string root = AppDomain.CurrentDomain.BaseDirectory;
			PrefTool.path_dir_user = TempDir();
			PrefTool.path_file_errlog = PrefTool.GetUserPath("ErrorLog.txt");
			SetFolder("path_file_pref", PrefTool.GetUserPath("iCBM3.XML"));
			SetFolder("path_dir_default", Path.Combine(root, "default"));
			SetFolder("path_dir_image", Path.Combine(root, "parts", "images"));
			SetFolder("path_dir_jsons", Path.Combine(root, "parts", "jsons"));
			PrefTool.bookmarks = new List<BookmarkFile>();
			PrefTool.browsers = new List<BrowserFile>();
			PrefTool.launch_formats = new List<CopyParameter>();
			PrefTool.copy_parameters = new List<CopyParameter>();
			PrefTool.editor_search_texts = new List<string>();
			PrefTool.search_parameters = new List<SearchParameter>();
			PrefTool.single_converters = new List<TextConverterParameter>();
			PrefTool.batch_converters = new List<CopyParameter>();
			PrefTool.defines_dic = new Dictionary<string, string>();
			PrefTool.config_replace = "";
			PrefTool.Scrap = PrefTool.Trash = null;
			Assert.True(LoadPref(PrefTool.GetDefaultPath("default_iCBM3.XML")));
			}

		// A new empty folder of its own under the temp folder.
		public static string TempDir()
			{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "icbm3-test-" + Guid.NewGuid().ToString("N"))).FullName;
			}

		// A private field of a window or panel, such as one of its controls.
		public static object Private(object owner, string name)
			{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
			}

		static void SetFolder(string name, string path)
			{
			typeof(PrefTool).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, path);
			}

		// PrefTool's own settings loader, as Setup calls it.
		public static bool LoadPref(string path)
			{
			MethodInfo load = typeof(PrefTool).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(string), typeof(string), typeof(bool) }, null);
			return (bool)load.Invoke(null, new object[] { path, "", true });
			}
		}
	}
