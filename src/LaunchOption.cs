/*
 * EditorOptions only carries editor display settings as public fields. LaunchParameter builds the
 * command-line argument string for one browser launch. The caller calls AppendArgs once per
 * bookmark node, adding each URL in quotes and separated by spaces, and stops when it returns
 * true. It then reads UrlString or UrlArray and calls Visit to mark the non-feed nodes it launched
 * as visited.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace iCBM3
{
	public class EditorOptions
	{
		public string font_name;
		public float font_size;
		//margin
		public int spc_left;
		public int spc_top;
		public int spc_line;
		public int spc_tab;

		public bool sw_ruler;
		public bool sw_lnum;
		public bool sw_eol;
		public bool sw_eof;
		public bool sw_tab;
		public bool sw_ul;
		public bool sw_dirt;
		public bool sw_bra;
		public bool sw_url;
		public bool sw_indt;

		public Color bg_lnum;
		public Color fg_lnum;

		public Color bg_edit;
		public Color fg_edit;
		public Color bg_sel;
		public Color fg_sel;
		public Color bg_bra;
		public Color fg_bra;
		public Color bg_srch;
		public Color bg_indct;
		public Color fg_eol;
		public Color fg_eof;
		public Color fg_ul;
		public Color fg_dirt;

		public Color col_html_str;
		public Color col_html_com;
		public Color col_html_name;
		public Color col_html_ent;
		public Color col_html_attr;
		public Color col_html_delm;
	}

	public class LaunchParameter
	{
		private BrowserFile bInfo;
		private Keys keys;
		private StringBuilder args;
		private System.Collections.Generic.List<FavNode> items;
		private bool alive;
		private int counter;

		public LaunchParameter(BrowserFile inInfo, Keys inKeys)
		{
			bInfo = inInfo;
			keys = inKeys;
			counter = 0;

			args = new StringBuilder();
			items = new System.Collections.Generic.List<FavNode>();

			string proc = (bInfo.type == BrowserType.Opera15) ? "opera" :
				Path.GetFileNameWithoutExtension(bInfo.FullPath).ToLower();
			// Running state is sampled once here, using the lowercased executable name, or "opera"
			// for Opera15, so later changes to the process are not seen.
			alive = (System.Diagnostics.Process.GetProcessesByName(proc).Length > 0);
		}

		//----------------------------------------
		//引数取得
		//----------------------------------------
		public bool AppendArgs(FavNode inNode)
		{
			string url = GetURL(inNode);
			// A false return here means the node was skipped, but ExitLoop also returns false when
			// more URLs may follow, so false alone does not tell the two apart.
			if (url.Length == 0 ||
				Macros.Exists(inNode.comment, MacroKey.temp, SubKey.firefox_smart))
			{
				return false;
			}

			// Control, Alt and Shift act as bits 1, 2 and 4. Shift alone (4) and Control+Alt (3)
			// swap, so Shift picks launch_formats[2] and Control+Alt picks launch_formats[3]. With
			// no modifier, index stays 0 and the raw URL is kept.
			int index = 0;
			if (HasModifierKey(Keys.Control)) index++;
			if (HasModifierKey(Keys.Alt)) index += 2;
			if (HasModifierKey(Keys.Shift)) index += 4;
			if (index == 4) index = 3;
			else if (index == 3) index = 4;

			if (index > 0)
			{
				FavNode aNode = FavTool.Copy(inNode);
				aNode.url = url;
				url = HtmlTool.CreateHtml(PrefTool.launch_formats[index - 1].template, aNode);
			}

			if (url.Length == 0)
			{
				return false;
			}

			if (inNode.type != FavType.Feed)
			{
				// Feed nodes are never queued, so Visit does not change their status.
				items.Add(inNode);
			}

			if (args.Length > 0) args.Append(" ");
			args.Append("\"" + url + "\"");

			// This is evaluated after the URL is appended, so the URL that reaches the limit is
			// still included.
			return ExitLoop;
		}

		//----------------------------------------
		//URL取得
		//----------------------------------------
		private string GetURL(FavNode inNode)
		{
			if (inNode.type == FavType.Feed)
			{
				// X pressed on a feed sends the rss address instead of the page URL.
				return IsKeyCode(Keys.X) ? inNode.rss : inNode.url;
			}
			return inNode.url;
		}

		//----------------------------------------
		//修飾キー
		//----------------------------------------
		private bool HasModifierKey(Keys inKeys)
		{
			// Any overlapping bit counts, so combined modifiers each test true.
			return ((keys & inKeys) > 0);
		}
		private bool IsKeyCode(Keys inKeys)
		{
			// Only the key-code part is compared, so modifiers held with H or X do not matter.
			return ((keys & Keys.KeyCode) == inKeys);
		}

		//----------------------------------------
		//ステータス
		//----------------------------------------
		public void Visit()
		{
			Database.SetStatus(items.ToArray(), FavStatus.Visit);
			// Clearing keeps a second Visit from marking the same nodes again.
			items.Clear();
		}

		//----------------------------------------
		//プロパティ
		//----------------------------------------
		private bool AliveBrowser
		{
			get { return alive; }
		}

		//Firefox系？
		public bool AliveFirefox
		{
			get
			{
				// Opera15 and Brave count as Firefox-like whether or not they are running.
				return ((bInfo.type == BrowserType.Firefox) && AliveBrowser
					) || (bInfo.type == BrowserType.Opera15) || (bInfo.type == BrowserType.Brave);
			}
		}

		//InternetExplorer起動？
		public bool StartupIE
		{
			get
			{
				return bInfo.type == BrowserType.IExplorer ||
					bInfo.type == BrowserType.Unknown ||
					(bInfo.type == BrowserType.Lunascape && !AliveBrowser);
			}
		}

		public bool ExistsArgs
		{
			get { return args.Length > 0; }
		}

		private bool ExitLoop
		{
			// Each call advances the counter. When StartupIE is true, the first URL already ends
			// the loop.
			get { return ((++counter >= PrefTool.launch_send_max) || StartupIE); }
		}

		public bool PickupFeed
		{
			get { return IsKeyCode(Keys.H) || IsKeyCode(Keys.X); }
		}

		//URL文字列
		public string UrlString
		{
			get { return args.ToString(); }
		}

		//URL配列
		public string[] UrlArray
		{
			get { return TextTool.Split(UrlString, " "); }
		}
	}
}
