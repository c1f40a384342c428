/*
 * The tag cloud: a WebView2 page listing the tags of the bookmark nodes. UpdateTagCloud counts the
 * tags into a TagDictionary (the default tags first as presets, rejected tags left out, bound tags
 * counted under the first tag of their binder line) and Display draws the page from
 * AppearanceTool.cloud_template, whose "$cloud$" is replaced by one link per tag, sized from 100%
 * for minCount up to cloud_fontsize_max percent for maxCount. The script added at initialization
 * posts "search,<tag>" for a click on a tag and "menu,<x>,<y>,<tag>" for a right click, and the
 * same focus and mouse messages as the info panel's browser.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace iCBM3
{
	public class TagCloudClass : WebView2
	{
		/// <summary>
		/// Smallest and largest count of the last UpdateTagCloud, presets included.
		/// </summary>
		public int minCount, maxCount;
		private TagDictionary dictionary = new TagDictionary();
		/// <summary>
		/// Each bound tag to the tag it is counted and searched under.
		/// </summary>
		private Dictionary<string, string> binder = new Dictionary<string, string>();
		/// <summary>
		/// The tag drawn with AppearanceTool.cloud_focus, or null.
		/// </summary>
		private string focusTag;

		public event NoArgsEventHandler EnableAll;
		public event RetBooleanEventHandler EnableAutoFocus;
		public event BooleanEventHandler SetAutoFocus;
		public event SearchEventHandler Search;
		public event ShowTagMenuEventHandler ShowTagMenu;
		public event NoArgsEventHandler HideTagMenu;

		public async Task InitializeWebView2Async()
		{
			CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
			var environment = await CoreWebView2Environment.CreateAsync(null, PrefTool.path_dir_webview2_cache, null);
			await EnsureCoreWebView2Async(environment);
		}

		private async void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			// Right clicks open the program's tag menu instead of the browser's.
			CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
			CoreWebView2.Settings.IsStatusBarEnabled = false;
			CoreWebView2.Profile.PreferredColorScheme = AppearanceTool.info_browser_colorscheme;
			CoreWebView2.WebMessageReceived += OnWebMessageReceived;
			string pro = @"function cloudTag(event)
			{
				var elem = event.target.closest ? event.target.closest('[data-tag]') : null;
				return elem ? elem.getAttribute('data-tag') : null;
			}
			['focus', 'blur'].forEach(function (name)
			{
				window.addEventListener(name, function (event) { window.chrome.webview.postMessage(name); });
			});
			['mousedown', 'mouseup', 'mouseenter'].forEach(function (name)
			{
				document.addEventListener(name, function (event) { window.chrome.webview.postMessage(name); });
			});
			document.addEventListener('click', function (event)
			{
				var tag = cloudTag(event);
				if (tag != null) { event.preventDefault(); window.chrome.webview.postMessage('search,' + tag); }
			});
			document.addEventListener('contextmenu', function (event)
			{
				event.preventDefault();
				var tag = cloudTag(event);
				if (tag != null) { window.chrome.webview.postMessage('menu,' + event.clientX + ',' + event.clientY + ',' + tag); }
			});";
			await CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(pro);
		}

		private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{
			// The tag is the last field, so commas inside it stay.
			string msg = e.TryGetWebMessageAsString();
			string[] ary = msg.Split(new char[] { ',' }, msg.StartsWith("menu,") ? 4 : 2);
			switch (ary[0])
			{
				case "focus": case "blur": EnableAll(); break;
				case "mousedown": HideTagMenu(); break;
				case "mouseup": SetAutoFocus(true); break;
				case "mouseenter": if (EnableAutoFocus() && !Focused) { Focus(); } break;
				case "search": SelectTag(ary[1]); break;
				case "menu": ShowTagMenu(this, new Point(int.Parse(ary[1]), int.Parse(ary[2])), ary[3]); break;
			}
		}

		/// <summary>
		/// Each line of PrefTool.cloud_tag_binder lists tags that count as its first tag.
		/// </summary>
		public void SetupTagBinder()
		{
			binder.Clear();
			foreach (string line in PrefTool.cloud_tag_binder.Split('\n'))
			{
				string[] tags = SplitTags(line);
				for (int i = 1; i < tags.Length; i++)
				{
					binder[tags[i]] = tags[0];
				}
			}
		}

		/// <summary>
		/// Tags are lower case, as Macros.GetTags gives them.
		/// </summary>
		private static string[] SplitTags(string inText)
		{
			return inText.ToLower().Split(new char[] { ' ', '　', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private string Bind(string inTag)
		{
			string tag;
			return binder.TryGetValue(inTag, out tag) ? tag : inTag;
		}

		/// <summary>
		/// A searched or focused tag in the form TagsOf gives.
		/// </summary>
		private string Key(string inTag)
		{
			return Bind(inTag.Trim().ToLower());
		}

		/// <summary>
		/// A node's tags after the binder, each once.
		/// </summary>
		private List<string> TagsOf(FavNode inNode)
		{
			List<string> list = new List<string>();
			foreach (string t in Macros.GetTags(inNode.comment))
			{
				string tag = Bind(t);
				if (!list.Contains(tag))
				{
					list.Add(tag);
				}
			}
			return list;
		}

		/// <summary>
		/// Calls inAction for every node under inNode, at any depth.
		/// </summary>
		private static void ForEachNode(FavNode inNode, Action<FavNode> inAction)
		{
			foreach (FavNode node in inNode.child)
			{
				inAction(node);
				if (node.IsFolder)
				{
					ForEachNode(node, inAction);
				}
			}
		}

		public void UpdateTagCloud()
		{
			HashSet<string> reject = new HashSet<string>(SplitTags(PrefTool.cloud_tag_reject));
			TagDictionary dic = new TagDictionary();
			foreach (string tag in SplitTags(PrefTool.cloud_tag_default).Distinct())
			{
				dic.Define(tag, 0);
			}
			ForEachNode(PrefTool.Root, node =>
			{
				foreach (string tag in TagsOf(node))
				{
					if (!reject.Contains(tag))
					{
						dic.ScanAdd(tag);
					}
				}
			});
			dictionary = dic;
			minCount = dic.Count > 0 ? dic.Min(p => p.count) : 0;
			maxCount = dic.Count > 0 ? dic.Max(p => p.count) : 0;
			PrefTool.cloud_changed = false;
			Display();
		}

		public void RefreshTagCloud()
		{
			if (PrefTool.cloud_changed)
			{
				UpdateTagCloud();
			}
		}

		/// <summary>
		/// Draws the counted tags again with the current sort, limits and focus.
		/// </summary>
		public void Display()
		{
			dictionary.SortDictionary(PrefTool.cloud_disp_sort);
			StringBuilder sb = new StringBuilder();
			foreach (TagParam p in dictionary)
			{
				if (p.count < PrefTool.cloud_disp_min || p.count > PrefTool.cloud_disp_max)
				{
					continue;
				}
				int size = 100;
				if (maxCount > minCount)
				{
					size += (AppearanceTool.cloud_fontsize_max - 100) * (p.count - minCount) / (maxCount - minCount);
				}
				string tag = WebUtility.HtmlEncode(p.tag);
				string focus = (p.tag == focusTag) ? ";background-color:" + WebUtility.HtmlEncode(AppearanceTool.cloud_focus) : "";
				sb.AppendFormat("<a data-tag=\"{0}\" style=\"font-size:{1}%{2}\">{0}</a>\r\n", tag, size, focus);
			}
			CoreWebView2.NavigateToString(AppearanceTool.cloud_template.Replace("$cloud$", sb.ToString()));
		}

		/// <summary>
		/// Searches the nodes carrying the tag.
		/// </summary>
		public void SelectTag(string inTag)
		{
			Search(CommandType.SearchTagByList, inTag);
		}

		/// <summary>
		/// Marks the tag of a shown search result.
		/// </summary>
		public void FocusTag2(string inTag)
		{
			focusTag = Key(inTag);
			Display();
		}

		public void ClearSelect()
		{
			if (focusTag != null)
			{
				focusTag = null;
				Display();
			}
		}

		/// <summary>
		/// Fills SearchTool's result node with the nodes whose tags, after the binder, hold its
		/// keyword.
		/// </summary>
		public void SearchTagByList(FavNode inFind)
		{
			string key = Key(((SearchParameter)inFind.store).keyword);
			ForEachNode(PrefTool.Root, node =>
			{
				if (TagsOf(node).Contains(key))
				{
					inFind.child.Add(node);
				}
			});
		}
	}
}
