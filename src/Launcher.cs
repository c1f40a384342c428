/*
 * Starts outside programs: it sends node URLs to a configured browser, opens files or folders with
 * macro arguments, and plays podcast media through the registry's open command for the file
 * extension. Every OpenBrowser overload ends in the async version. That version walks the given
 * nodes recursively, builds one quoted argument per node from a template, launches the browser,
 * and then marks the sent non-feed nodes as visited. Results are reported only through the
 * DispBreak and DispError events, and these are invoked without null checks, so handlers must be
 * attached before any call.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Microsoft.Win32;

namespace iCBM3
{
    /*
     * ブラウザ表示
     * */
	public class Launcher
	{
		/// <summary>
		/// Raised with a label after a successful launch.
		/// </summary>
		public event StringEventHandler      DispBreak;
		/// <summary>
		/// Raised with a message when nothing can be launched.
		/// </summary>
		public event StringEventHandler      DispError;
		/// <summary>
		/// Decides whether a feed item passes a folder's permit string; items that fail are
		/// skipped.
		/// </summary>
		public event IsMatchNewsEventHandler IsMatchNews;

		/*
         * 外部ブラウザの起動
         * */
		public async void OpenBrowser(int index, FavNode[] inNodes, CopyParameter inPar) {
			// A negative index selects the default browser from preferences.
			int bIndex  = (index < 0 ? PrefTool.launch_browser_default : index);
			if (bIndex < 0 || bIndex >= PrefTool.browsers.Count) {
				DispError.Invoke("ブラウザが見つかりません");
				return;
			}
			BrowserFile bInfo = PrefTool.browsers[bIndex];
			string bPath = bInfo.FullPath;
			if (File.Exists(bPath) == false) {
				DispError.Invoke(bInfo.Name + "が存在しません");
				return;
			}
			try {
				// A null array or a null first node opens the browser with only its own arguments.
				if (inNodes != null && inNodes[0] != null) {
					List<string> urls    = new List<string>();
					List<FavNode> items = new List<FavNode>();
					int counter = 0;
					// The process name is used to test whether the browser is already running;
					// Opera15 is checked under "opera".
					string proName = (bInfo.type == BrowserType.Opera15 ? "opera" : Path.GetFileNameWithoutExtension(bPath).ToLower());
					bool aliveBrowser = Process.GetProcessesByName(proName).Length > 0;
					// When the template contains an hx element, a feed is sent as one link instead
					// of having its items expanded.
					bool pickupFeed = HtmlTool.EnvHasElements(inPar.template, "hx");
					// Returns true to stop the whole scan. That happens after launch_send_max
					// links, or after the first link for IExplorer, an unknown browser, or a
					// Lunascape that is not running. Feeds are not added to items, so they are
					// never marked visited.
					Func<FavNode, bool> AppendURL = (FavNode node) => {
						//開かない指定
						if (Macros.Exists(node.comment, MacroKey.temp, SubKey.firefox_smart)) return false;

						string link = HtmlTool.CreateHtml(inPar.template, node);
						if (link.Length == 0) return false;
						urls.Add(QuoteArgument(link));

						if(node.type != FavType.Feed) items.Add(node);
						return (++counter >= PrefTool.launch_send_max || bInfo.type == BrowserType.IExplorer || bInfo.type == BrowserType.Unknown || (bInfo.type == BrowserType.Lunascape && !aliveBrowser));
					};
					Func<FavNode, string, bool> ScanURL = null;
					// folderItem carries the permit inherited from the enclosing folders. A
					// folder's send-permit macro overrides it for its own subtree, while a feed
					// uses launch_send_feed as its default instead. Remain comes from the send-max
					// macro; its default of -1 never reaches 0, so there is no limit. Filtered
					// items skip the decrement, so with a max of 3 the loop stops after three
					// scanned children.
					ScanURL = (FavNode node, string folderItem) => {
						bool bEnd = false;
						if (node.type == FavType.Item) bEnd = AppendURL(node);
						else if (node.IsFolder) {
							if (node.type == FavType.Feed && pickupFeed) bEnd = AppendURL(node);
							else {
								string permit;
								if (node.type == FavType.Feed) permit = Macros.GetString(node.comment, MacroKey.send, SubKey.permit, PrefTool.launch_send_feed);
								else permit = folderItem = Macros.GetString(node.comment, MacroKey.send, SubKey.permit, folderItem);
								int remain = Macros.GetInt32(node.comment, MacroKey.send, SubKey.max, -1);
								foreach (FavNode child in node.child) {
									if (child.type == FavType.Item && IsMatchNews.Invoke(child, permit) == false) continue;
									if (ScanURL.Invoke(child, folderItem)) {
										bEnd = true;
										break;
									}
									if (--remain == 0) break;
								}
							}
						}
						return bEnd;
					};
					foreach (FavNode node in inNodes) {
						if (ScanURL.Invoke(node, PrefTool.launch_send_folder)) break;
					}
					if (urls.Count > 0) {
						// A running Firefox, Opera15 and Brave get one process per URL, 25 ms
						// apart; every other browser gets all URLs on one command line.
						if ((bInfo.type == BrowserType.Firefox && aliveBrowser) || bInfo.type == BrowserType.Opera15 || bInfo.type == BrowserType.Brave) {
							foreach (string url in urls) {
								OpenAppFile(bPath, bInfo.Args + url);
								await Task.Delay(25);
							}
						} else {
							OpenAppFile(bPath, bInfo.Args + string.Join(" ", urls.ToArray()));
						}
						Database.SetStatus(items.ToArray(), FavStatus.Visit);
						urls.Clear();
						items.Clear();
						DispBreak.Invoke(inPar.name);
					} else {
						DispError.Invoke("表示できる項目がありません");
					}
				} else {
					OpenAppFile(bPath, bInfo.args);
					DispBreak.Invoke("ブラウザだけを開く");
				}
			} catch (Exception ex) {
				FileTool.RecordAndDispError(ex);
			}
		}
		public void OpenBrowser(int index, FavNode[] inNodes) {
			// Default parameter: the fixed template "$u$" with a display label.
			CopyParameter inPar = new CopyParameter("ブラウザに通常表示", "$u$");
			OpenBrowser(index, inNodes, inPar);
		}
		public void OpenBrowser(int index, FavNode inNode) {
			OpenBrowser(index, new FavNode[] {inNode});
		}
		public void OpenBrowser(int index, string inURL) {
			OpenBrowser(index, new FavNode(FavType.Item, "", "", inURL));
		}

		/*
         * 外部アプリケートの起動
         * */
		public void OpenAppFile(FavNode inNode) {
			// The URL may name a file or a directory; arguments come from the node's args macro.
			if (File.Exists(inNode.url) || Directory.Exists(inNode.url)) {
				OpenAppFile(inNode.url, Macros.GetStringU(inNode.comment, MacroKey.args, ""));
				Database.SetStatus(inNode, FavStatus.Visit);
			} else {
				DispError.Invoke(Path.GetFileName(inNode.url) + "が見つかりません");
			}
		}

		public void OpenAppFile(string inExec, string inArgs) {
			try {
				// Start failures are reported through DispError rather than thrown.
				Process.Start(inExec, inArgs);
			} catch (Exception) {
				DispError.Invoke(Path.GetFileName(inExec) + "を起動できません");
			}
		}
		/*
         * Podcastの再生
         * */
		public void PlayPodcast(string inURL) {
			bool rc = false;
			try {
				string extpoint = Path.GetExtension(inURL);
				// The check is a substring search, so an image extension opens in the default
				// browser. A URL with no extension also does, because IndexOf of an empty string
				// returns 0.
				if (".jpg.gif.png.bmp".IndexOf(extpoint.ToLower()) < 0) {
					RegistryKey root = Registry.ClassesRoot.OpenSubKey(extpoint);
					if (root != null) {
						// The extension key's default value names a file type, and that type's
						// shell\open\command holds the command line.
						RegistryKey shell = Registry.ClassesRoot.OpenSubKey(string.Format(@"{0}\shell\{1}\command", root.GetValue(""), "open"));
						root.Close();
						if (shell != null) {
							// The first double-quoted part of the command is taken as the program;
							// an unquoted command fails the match and ends in the error message.
							Regex reg = new Regex(@"""(.+?)""");
							Match ptrn = reg.Match((string)shell.GetValue(""));
							shell.Close();
							if (ptrn.Success) {
								Process.Start(ptrn.Groups[1].Value, QuoteArgument(inURL));
								rc = true;
							}
						}
					}
				} else {
					OpenBrowser(-1, inURL);
					rc = true;
				}
			} catch {
			}
			// A missing key, a failed match or any exception all end in this single message.
			if (rc == false) {
				DispError.Invoke("Podcastを再生できません");
			}
		}
		/*
         * コマンドライン引数として1つの値に引用符で囲む
         * */
		private static string QuoteArgument(string inArg) {
			// Wraps one argument in quotes under the Windows command-line rules. Backslashes are
			// doubled only before a quote or at the end, and each quote gets one more backslash.
			// Example: C:\dir\ becomes "C:\dir\\", and a\"b becomes "a\\\"b".
			StringBuilder sb = new StringBuilder("\"");
			int slashes = 0;
			foreach (char c in inArg) {
				if (c == '\\') {
					slashes++;
					continue;
				}
				if (c == '"') sb.Append('\\', slashes * 2 + 1);
				else sb.Append('\\', slashes);
				sb.Append(c);
				slashes = 0;
			}
			sb.Append('\\', slashes * 2);
			sb.Append('"');
			return sb.ToString();
		}
	}
}
