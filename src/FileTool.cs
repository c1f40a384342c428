/*
 * Wraps WinForms file dialogs with a fixed filter table and preset start folders, and adds file
 * helpers: short-to-long path expansion, file name sanitizing, .BAK backups and copying files that
 * a running process holds. Errors are appended to PrefTool.path_file_errlog. RecordAndDispError
 * then signals through the DispError event or a beep, while the RecordErrorAndExit overloads open
 * the log, show a message box and end the process.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace iCBM3
{
	public class FileTool
	{
		// File Dialog

		public static event StringEventHandler DispError;

		private static string GetFilter(FileDialogFilter inFilter)
		{
			// The enum value indexes filters directly, so FileDialogFilter order must match the
			// array.
			int n = (int)inFilter;
			return filters[n];
		}
		
		/// <summary>
		/// Each entry holds "label|patterns" pairs. The bookmark entry adds an all-files choice as
		/// a second filter.
		/// </summary>
		static string[] filters = new string[] {
			"全てのファイル|*.*",
			"ブックマーク|*.OPML;*.HTML;*.SQLITE;*.JSON;*.ADR;*.INI;*.SFV;*.FFV;*.DB;*.LD2;*.PLIST;Bookmarks|全てのファイル|*.*",
			"OPMLファイル|*.OPML",
			"実行ファイル|*.exe;*.vbs;*.js",
			"画像ファイル|*.jpg;*.gif;*.png;*.bmp",
			"XMLファイル|*.xml",
		};
		
		private static string InitialFolder(FileDialogFolder folder)
		{
			// None and unlisted values leave the path empty, so the dialog picks its own start
			// folder.
			string path = "";
			switch (folder) {
				case FileDialogFolder.UserFolder:		path = PrefTool.GetUserPath(path);	break;
				case FileDialogFolder.ProgramFolder:	path = PrefTool.path_sys_program;	break;
				case FileDialogFolder.FavoritesFolder:	path = PrefTool.path_sys_favorites;	break;
				case FileDialogFolder.AppDataFolder:	path = PrefTool.path_sys_appdata;	break;
				case FileDialogFolder.None:				break;
			}
			return path;
		}

		public static string MyOpenFileDialog(string title, FileDialogFolder folder, FileDialogFilter filter)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = title;
			dialog.InitialDirectory = InitialFolder(folder);
			dialog.Filter = GetFilter(filter);
			dialog.FileName = "";
			
			// Cancel returns null, as in the other dialog helpers.
			if (dialog.ShowDialog() != DialogResult.OK) return null;
			
			return dialog.FileName;
		}

		public static string MySelectFolder(string folder)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.SelectedPath = folder;

			if (dialog.ShowDialog() != DialogResult.OK) return null;

			return dialog.SelectedPath;
		}

		public static string MySelectFolder(FileDialogFolder folder)
		{
			return MySelectFolder(InitialFolder(folder));
		}

		public static string MySelectFolder()
		{
			return MySelectFolder(FileDialogFolder.None);
		}

		public static string MySaveFileDialog(string title, string name, FileDialogFolder folder, FileDialogFilter filter)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = title;
			dialog.FileName = name;
			dialog.InitialDirectory = InitialFolder(folder);
			dialog.Filter = GetFilter(filter);

			if (dialog.ShowDialog() != DialogResult.OK) return null;
			
			return dialog.FileName;
		}

		public static string MySaveFileDialog(string title, string name)
		{
			return MySaveFileDialog(title, name, FileDialogFolder.None, FileDialogFilter.AllFiles);
		}


		public static string MySaveFileDialog(string title, string name, string folder, bool overwrite)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = title;
			dialog.FileName = name;
			dialog.InitialDirectory = folder;
			// Unlike the other overload, the caller supplies the start folder and chooses whether
			// to prompt before overwriting.
			dialog.OverwritePrompt = overwrite;
			dialog.Filter = GetFilter(FileDialogFilter.AllFiles);

			if (dialog.ShowDialog() != DialogResult.OK) return null;
			
			return dialog.FileName;
		}

		public static string GetLongPath(string inPath)
		{
			// Only paths with '~' after index 0 are expanded. Each segment is looked up in the
			// directory built so far and replaced by the matching entry's FullName. Zero or
			// several matches throw.
			if (inPath.IndexOf('~') > 0) {
				string root, path, entry, result;
				int n;
				
				root = Path.GetPathRoot(inPath);
				path = inPath.Substring(root.Length);
				string[] entries = path.Split(new char[]{Path.DirectorySeparatorChar});
				result = root;
				for (n = 0; n < entries.Length; n++) {
					entry = entries[n];
					
					DirectoryInfo dInfo = new DirectoryInfo(result);
					FileSystemInfo[] info = dInfo.GetFileSystemInfos(entry);
					if (info.Length == 1) {
						result = info[0].FullName;
					} else {
						throw new Exception("Input File Error");
					}
				}
				return result;
			}
			return inPath;
		}

		public static string ConvertSafeFileName(string inPath)
		{
			// Replaces each of \ / : , ; * ? " < > | with a space and then trims, so "a:b?"
			// becomes "a b".
			return System.Text.RegularExpressions.Regex.Replace(inPath, @"[\\/:,;*?""<>|]", " ").Trim();
		}		
		
		// Backup
		
		public static void CreateBackup(string inPath, bool isMove)
		{
			// The backup swaps the extension, so "x.json" becomes "x.BAK". The old backup is
			// deleted first because File.Move and File.Copy throw when the target exists. A
			// missing source does nothing.
			if (File.Exists(inPath)) {
				string	bpath = Path.ChangeExtension(inPath, ".BAK");
				File.Delete(bpath);
				if (isMove) {
					File.Move(inPath, bpath);
				} else {
					File.Copy(inPath, bpath);
				}
			}
		}

		public static string CopyLockedFile(string inPath, string inProc, ref bool copied)
		{
			// When a process with that name runs, the file is copied to a new temp file and copied
			// is set to true. The caller then reads and owns that temp file.
			if (IsBrowserActive(inProc)) {
				copied = true;
				string tpath = Path.GetTempFileName();
				File.Copy(inPath, tpath, true);
				return tpath;
			}
			copied = false;
			return inPath;
		}

		public static bool IsBrowserActive(string inProc)
		{
			// GetProcessesByName matches the process name without its extension.
			return Process.GetProcessesByName(inProc).Length != 0;
		}

		public static bool IsFolder(string inPath)
		{
			return (File.GetAttributes(inPath) & FileAttributes.Directory) != 0;
		}

		public static string ReadAllText(string inPath)
		{
			// Any read failure returns an empty string.
			try {
				return File.ReadAllText(inPath);
			} catch {
				return "";
			}
		}
		
		// Others

		public static void RecordAndDispError(Exception e, string info)
		{
			// The error is always logged first. Without a DispError handler, a beep stands in for
			// the message.
			OutputError(CreateErrorMessage(e, info));
			if (DispError != null)
				DispError("例外エラー発生（詳細はエラーログを参照）");
			else
				WinAPI.PlayError();
		}
		public static void RecordAndDispError(Exception e)
		{
			RecordAndDispError(e, string.Empty);
		}

		public static void RecordErrorAndExit(string msg)
		{
			OutputError(msg);
			// Opens the log file with its associated program before the blocking message box.
			Process.Start(PrefTool.path_file_errlog);
			MessageBox.Show("例外エラー発生（詳細はエラーログを参照）\n\nプログラムを強制終了します", "iCBM3", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Environment.Exit(1);
		}

		public static void RecordErrorAndExit(Exception e, string info)
		{
			RecordErrorAndExit(CreateErrorMessage(e, info));
		}
		public static void RecordErrorAndExit(Exception e)
		{
			RecordErrorAndExit(CreateErrorMessage(e, string.Empty));
		}
		public static void RecordNotFoundErrorAndExit(string path)
		{
			MessageBox.Show(path + "が存在しません\n\nプログラムを強制終了します", "iCBM3", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Environment.Exit(1);
		}

		public static void OutputError(string msg)
		{
			// Each record gets a header with the current time, followed by the trimmed message.
			System.IO.File.AppendAllText(PrefTool.path_file_errlog, string.Format("■■■ 発生日時 {0} ■■■\n{1}\n", DateTime.Now, msg.Trim()));
		}
		public static string CreateErrorMessage(Exception e, string info)
		{
			// Includes the info text, exception type, message, stack trace and a separator line.
			return string.Format("{0}\n({1}) {2}\n{3}\n------------------------\n", info, e.GetType(), e.Message, e.StackTrace);
		}
	}
}
