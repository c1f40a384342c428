/*
 * Provides static helpers that pull attributes and inner text out of HTML fragments, strip tags,
 * and convert between HTML and plain text. It also expands bookmark display templates.
 * CreateTemplate looks up a named template, resolves nested {{...}} includes, replaces the
 * $css$/$user$/$exec$ placeholders, then hands the text to CreateHtml. CreateHtml substitutes
 * per-node element placeholders such as $t$ and runs each one through ConvertFunction's chain of
 * modifier letters. One shared SnapShotBrowser receives thumbnail capture requests from the c/C
 * modifiers. SetupSnapShotBrowser is expected to have run first; otherwise the call throws and
 * ConvertFunction's catch records the error.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web;

namespace iCBM3
{
	public class HtmlTool
	{
		/// <summary>
		/// Shared by the attribute and tag-built patterns: case-insensitive, and Singleline so that
		/// . also spans line breaks.
		/// </summary>
		private static RegexOptions options = RegexOptions.IgnoreCase|RegexOptions.Singleline;
		/// <summary>
		/// Captures name=value pairs; the opening and closing quote may be either quote character
		/// and need not match each other.
		/// </summary>
		private static Regex rex_attr2   = new Regex(@"(\w+)=['""](.*?)['""]", options);
		/// <summary>
		/// Group 1 is the text between the first &gt; and the next &lt;/, so only a tag's leading
		/// text run is found.
		/// </summary>
		private static Regex rex_inner   = new Regex(@">([^<]+?)</", RegexOptions.Singleline);
		/// <summary>
		/// Matches opening, closing and &lt;?...?&gt; style tags with any attributes; a quote
		/// preceded by a backslash does not end a quoted value.
		/// </summary>
		private static Regex rex_tag     = new Regex(@"<[/?]?([a-z0-9_-]+)(\s+([a-z0-9_-]+=?)([""'].*?(?<!\\)[""'])?)*\s*(?<!\\)[/?]?>", RegexOptions.IgnoreCase|RegexOptions.Singleline);
		/// <summary>
		/// Text counts as HTML if it contains &lt;html, any closing tag (&lt;/), &lt;img or &lt;br.
		/// </summary>
		private static Regex rex_is_html	= new Regex(@"<(html|/|img|br)", RegexOptions.IgnoreCase);
		/// <summary>
		/// Runs of two or more ASCII or full-width spaces, in any mix.
		/// </summary>
		private static Regex rex_rmspc	= new Regex(@"( |　){2,}");
		private static Regex rex_rmlb	= new Regex(@"\r|\n|\t");
		/// <summary>
		/// Three or more CRLF pairs; the replacement "$1$1" keeps exactly two.
		/// </summary>
		private static Regex rex_rmlb_plain		= new Regex(@"(\r\n){3,}");
		/// <summary>
		/// Three or more &lt;br&gt; tags, each with its trailing whitespace; "$1$1" leaves two
		/// copies of the last one.
		/// </summary>
		private static Regex rex_rmlb_html		= new Regex(@"(\<br[^>]*?\>\s*){3,}", RegexOptions.IgnoreCase);
		private static Regex rex_pack_html		= new Regex(@"(?<=\>)(\s+)(?=\<)");
		/// <summary>
		/// Used by the q modifier to backslash-escape [, ] and |.
		/// </summary>
		private static Regex rex_escape_sqdn	= new Regex(@"[\[\]\|]");
		private static Regex rex_ctrl_code		= new Regex(@"\p{Cc}");
		/// <summary>
		/// {{name}} includes a template; {{$x$??name}} includes it only if the condition
		/// placeholder in group 2 is non-blank for the node. Group 3 holds the template name.
		/// </summary>
		private static Regex rex_tmp		= new Regex(@"\{\{(([$\[].+?[$\]])\?\?)?(.+?)\}\}");
		/// <summary>
		/// Bracket characters are matched independently here, so a mixed pair like $css] is matched
		/// and then rejected by IsEnvBracketPair.
		/// </summary>
		private static Regex rex_env1		= new Regex(@"(\$|\[)(css|user|exec)(\$|\])", RegexOptions.IgnoreCase);
		/// <summary>
		/// An element letter followed by zero or more modifiers: single letters, (start,length)
		/// substrings, or //search/replace/ with \/ for a literal slash. Each repetition adds one
		/// capture to the 関数 group, in order.
		/// </summary>
		private static Regex rex_env2		= new Regex(@"(?<括弧1>\$|\[)(?<要素>[tuUhxrcCvVmMaAdD])(?<関数>[pPhHuUbnNdwqerRstcC]|\((?<開始>\d*),(?<終了>\d*)\)|//(?<検索>.+?)(?<!\\)/(?<置換>.+?)(?<!\\)/)*(?<!\\)(?<括弧2>\$|\])");
		private static SnapShotBrowser snapShotBrowser;
		

		/// <summary>
		/// Creates the browser only once and applies the size/timeout parameters before
		/// InitializeAsync starts it with the WebView2 cache folder.
		/// </summary>
		public static async Task SetupSnapShotBrowser()
		{
			if( snapShotBrowser == null ) {
				snapShotBrowser = new SnapShotBrowser();
				SetupSnapShotBrowserParameters();
				await snapShotBrowser.InitializeAsync(PrefTool.path_dir_webview2_cache);
			}
		}

		/// <summary>
		/// Does nothing before the browser exists, so it can be called whenever the preferences
		/// change.
		/// </summary>
		public static void SetupSnapShotBrowserParameters()
		{
			snapShotBrowser?.SetupParameters(
				PrefTool.GetDefinedInteger("snapshot_browser_width"),
				PrefTool.GetDefinedInteger("snapshot_browser_height"),
				PrefTool.GetDefinedInteger("snapshot_browser_timeout"),
				PrefTool.GetDefinedInteger("snapshot_browser_delay"),
				PrefTool.GetDefinedInteger("snapshot_thumbnail_width")
			);
		}

		/// <summary>
		/// The field stays set after disposal, so a later SetupSnapShotBrowser call does not create
		/// a new browser.
		/// </summary>
		public static void DisposeSnapShotBrowser()
		{
			if( snapShotBrowser != null ) {
				snapShotBrowser.Dispose();
			}
		}

		public static void AbortSnapShotBrowser()
		{
			if( snapShotBrowser != null ) {
				snapShotBrowser.Abort();
			}
		}

		public static bool IsSnapShotBrowserBusy {
			get { return ( snapShotBrowser != null && snapShotBrowser.IsBusy ); }
		}

		/// <summary>
		/// -1 means no browser exists, which keeps it distinct from an empty queue (0).
		/// </summary>
		public static int SnapShotBrowserQueueCount {
			get { return ( snapShotBrowser != null ) ? snapShotBrowser.QueueCount : -1; }
		}

		/// <summary>
		/// Deletes thumbnail jpgs whose last write is older than the configured number of days.
		/// Names starting with "_", which the C modifier produces, are never removed.
		/// </summary>
		public static void RemoveExpiredThumbnails()
		{
			DateTime currTime = DateTime.Now;
			TimeSpan expireLimit = TimeSpan.FromDays(PrefTool.GetDefinedInteger("snapshot_thumbnail_expire_days"));
			string[] files = Directory.GetFiles(PrefTool.path_dir_thumbnails, "*.jpg");
			foreach( string file in files ) {
				if( !Path.GetFileName(file).StartsWith("_") && currTime - File.GetLastWriteTime(file) > expireLimit ) {
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// inTag is inserted into the pattern unescaped, so alternations like "a|img" work. Group 1
		/// is the tag name and group 2 the rest of the tag.
		/// </summary>
		public static Regex CreateTagRegex(string inTag)
		{
			return new Regex(string.Format(@"<({0})(.*?)>", inTag), options);
		}

		public static string GetAttribute(string inAttr, string inText)
		{
			// Returns only the first occurrence, or "" if there is none; the value ends at the
			// first quote of either kind.
			Match m = Regex.Match(inText, string.Format(@"{0}=['""](.*?)['""]", inAttr), options);
			return (m.Success) ? m.Groups[1].Value: "";
		}

		public static Match MatchAttribute(string inText)
		{
			return rex_attr2.Match(inText);
		}

		public static string GetInnerText(string inText)
		{
			Match m = rex_inner.Match(inText);
			return (m.Success) ? HttpUtility.HtmlDecode(m.Groups[1].Value): "";
		}

		/// <summary>
		/// Takes the text from the end of match m up to the next "&lt;/", strips tags from it and
		/// decodes it. If no closing tag follows, or the text is empty, it returns a fixed
		/// placeholder name.
		/// </summary>
		public static string GetInnerText(string inText, Match m)
		{
			int start = m.Index + m.Length;
			int end = inText.IndexOf("</", start);
			return (end > start) ? HttpUtility.HtmlDecode(RemoveTag(inText.Substring(start, end-start))): "名称未設定";
		}

		public static string RemoveTag(string inText)
		{
			// Decoding runs after tag removal, so encoded &lt;...&gt; text survives as literal
			// angle brackets instead of being stripped.
			return HttpUtility.HtmlDecode(rex_tag.Replace(inText, "")).Trim();
		}

		public static bool IsHTML(string inText)
		{
			return rex_is_html.IsMatch(inText);
		}

		/// <summary>
		/// Only [x] and $x$ count as placeholders; mixed pairs are left as written.
		/// </summary>
		private static bool IsEnvBracketPair(string left, string right)
		{
			if ( left == "[" && right == "]" ) { return true; }
			if ( left == "$" && right == left) { return true; }
			return false;
		}

		public static string CreateTemplate(string inName, string[] inCSS, FavNode inNode)
		{
			string text;
			// Falls back to the default template; if neither exists, a fixed message is returned
			// instead of HTML.
			if ( !AppearanceTool.info_browser_templates.TryGetValue(inName, out text) &&
				 !AppearanceTool.info_browser_templates.TryGetValue(AppearanceTool.info_browser_template_default, out text) ) {
				return "テンプレートが見つかりません";
			}

			int count = 0;
			// Runs at most five passes (count 1 to 5), so nested includes resolve to that depth
			// and a template that includes itself cannot loop forever.
			while ( ++count < 6 && rex_tmp.IsMatch(text) ) {
				text = rex_tmp.Replace(text, m => 
				{
					string result = m.Value;
					// The condition is expanded against the node; a blank result drops the whole
					// {{...}}. Otherwise the named template's text is inserted.
					if ( m.Groups[2].Success && CreateHtml(m.Groups[2].Value, inNode).Trim().Length == 0 ) {
						result = "";
					}
					else {
						AppearanceTool.info_browser_templates.TryGetValue(m.Groups[3].Value, out result);
					}
					return result;
				});
			}

			text = rex_env1.Replace(text, m =>
			{
				if ( IsEnvBracketPair(m.Groups[1].Value, m.Groups[3].Value) ) {
					switch( m.Groups[2].Value.ToLower() ) {
						case "css":
							// One stylesheet link line per CSS path; with a null or empty array
							// the placeholder becomes "".
							StringBuilder sb = new StringBuilder();
							if ( inCSS != null && inCSS.Length > 0) {
								foreach ( string css in inCSS) {
									sb.AppendLine(string.Format(@"<link rel=""stylesheet"" href=""{0}"" type=""text/css"">", css));
								}
							}
							return sb.ToString();
						case "user":
							// The PrefTool path becomes an absolute URI, then is URL-decoded so
							// that escaped characters appear literally.
							Uri u = new Uri(PrefTool.GetUserPath(""));
							return HttpUtility.UrlDecode(u.AbsoluteUri);
						case "exec":
							Uri x = new Uri(PrefTool.GetRootPath(""));
							return HttpUtility.UrlDecode(x.AbsoluteUri);
					}
				}
				return m.Value;
			});
			// Node-specific placeholders are expanded last, after all includes have been resolved.
			return CreateHtml(text, inNode);
		}

		/// <summary>
		/// Every well-bracketed placeholder is replaced with a node value passed through its
		/// modifiers; for example [uh] gives the node URL HTML-encoded. Literal \t, \r and \n
		/// sequences are then turned into control characters.
		/// </summary>
		public static string CreateHtml(string inTemp, FavNode inNode)
		{
			return ConvertLineFeedCode( rex_env2.Replace(inTemp, m => {
				if ( IsEnvBracketPair(m.Groups["括弧1"].Value, m.Groups["括弧2"].Value) ) {
					string result;
					// For elements other than u, U and x, a b or n modifier leaves the whole
					// placeholder untouched, so those URL modifiers apply only to URL fields.
					if ( "uUx".IndexOf(m.Groups["要素"].Value) < 0 ) {
						foreach( Capture c in m.Groups["関数"].Captures ) {
							if ( "bna".IndexOf(c.Value) >= 0 ) {
								return m.Value;
							}
						}
					}
					result = "";
					switch( m.Groups["要素"].Value ) {
						case "t":
							result = inNode.title;
							break;
						case "h":
						case "u":
							result = inNode.url;
							break;
						case "U":
							result = Macros.GetStringU(inNode.comment, MacroKey.display, SubKey.url, inNode.url);
							break;
						case "r":
						case "x":
							result = inNode.rss;
							break;
						case "c":
							result = inNode.comment;
							break;
						case "C":
							result = Macros.RemoveAll(inNode.comment);
							break;
						case "v":
							result = FavTool.GetShortDateTime(inNode.visited);
							break;
						case "m":
							result = FavTool.GetShortDateTime(inNode.modified);
							break;
						case "a":
							result = FavTool.GetShortDateTime(inNode.added);
							break;
						case "d":
							// A date string of length 0 or 1 counts as unset; d picks the first
							// set date of modified, visited and added, and gives "" if none is
							// set.
							if ( inNode.modified.Length > 1 ) {
								result = FavTool.GetShortDateTime(inNode.modified);
							}
							else if ( inNode.visited.Length > 1 ) {
								result = FavTool.GetShortDateTime(inNode.visited);
							}
							else if ( inNode.added.Length > 1 ) {
								result = FavTool.GetShortDateTime(inNode.added);
							}
							break;
						case "V":
							result = "訪問日時：" + FavTool.GetShortDateTime(inNode.visited);
							break;
						case "M":
							result = "更新日時：" + FavTool.GetShortDateTime(inNode.modified);
							break;
						case "A":
							result = "作成日時：" + FavTool.GetShortDateTime(inNode.added);
							break;
						case "D":
							if ( inNode.modified.Length > 1 ) {
								result = "更新日時：" + FavTool.GetShortDateTime(inNode.modified);
							}
							else if ( inNode.visited.Length > 1 ) {
								result = "訪問日時：" + FavTool.GetShortDateTime(inNode.visited);
							}
							else if ( inNode.added.Length > 1 ) {
								result = "作成日時：" + FavTool.GetShortDateTime(inNode.added);
							}
							break;
					}
					return ConvertFunction(result, m);
				}
				return m.Value;
			}));
		}

		/// <summary>
		/// Applies the modifiers left to right. indexSR and indexER track which capture of the
		/// 開始/終了 and 検索/置換 groups belongs to the current modifier, since those groups collect their
		/// captures in order across repetitions. Any exception is recorded, and the text is
		/// returned as transformed so far.
		/// </summary>
		public static string ConvertFunction(string text, Match m)
		{
			try
			{
				string command;
				int indexER = 0, indexSR = 0;
				foreach ( Capture f in m.Groups["関数"].Captures ) {
					switch( command = f.Value ) {
						case "p":
							text = ConvertToPlainText(text, -1);
							break;
						case "P":
							text = ConvertToHtmlText(text);
							break;
						case "h":
							text = HttpUtility.HtmlEncode(text);
							break;
						case "H":
							text = HttpUtility.HtmlDecode(text);
							break;
						case "u":
							text = HttpUtility.UrlEncode(text);
							break;
						case "U":
							text = HttpUtility.UrlDecode(text);
							break;
						case "b":
							text = UrlEncodeHatena(text);
							break;
						case "n":
							Uri u1 = new Uri(text);
							text = u1.GetLeftPart(UriPartial.Scheme) + u1.Host;
							break;
						case "N":
							text = Regex.Replace(text, @"^.+?://", string.Empty);
							break;
						case "w":
							text = FileTool.ConvertSafeFileName(text);
							break;
						case "d":
							text = SoxTool.ParseDate(text, "");
							break;
						case "q":
							// For example, "a|b" becomes "a\|b".
							text = rex_escape_sqdn.Replace(text, @"\$&");
							break;
						case "e":
							text = Macros.Escape(text);
							break;
						case "r":
							// Collapses runs of three or more line breaks (or <br> tags) to two;
							// HTML first has the whitespace between tags removed.
							text = IsHTML(text) ? RemoveLineBreaksFromHtmlText(PackHtmlText(text)): RemoveLineBreaksFromPlainText(text);
							break;
						case "R":
							text = rex_ctrl_code.Replace(text, "");
							break;
						case "s":
							text = RemoveSpaces(text);
							break;
						case "t":
							text = text.Trim();
							break;
						case "C" :
						case "c" :
							// The thumbnail file is named by the MD5 of the text (normally a URL).
							// C adds a "_" prefix, which exempts the file from
							// RemoveExpiredThumbnails.
							string name = SoxTool.GetMD5(text) + ".jpg";
							if ( command == "C" ) {
								name = "_" + name;
							}
							string path = Path.Combine(PrefTool.path_dir_thumbnails, name);
							// Holding Alt while rendering deletes an existing thumbnail so that it
							// is captured again.
							if ( File.Exists(path) && Control.ModifierKeys == Keys.Alt ) {
								File.Delete(path);
							}
							// A missing thumbnail is queued for capture, and a placeholder image
							// is referenced until it exists.
							if ( !File.Exists(path) ) {
								snapShotBrowser.Enqueue(text, path);
								name = "Capturing.png";
							}
							text = "thumbnails/" + name;
							break;
						default:
							if ( command.StartsWith("(") ) {
								// Empty numbers parse as 0, and a length of 0 means "to the end":
								// on "abcdef", (2,3) gives "cde" and (2,) gives "cdef".
								int start = IntParse(m.Groups["開始"].Captures[indexSR].Value);
								int length = IntParse(m.Groups["終了"].Captures[indexSR].Value);
								text = SubString(text, start, length);
								++indexSR;
							}
							else if ( command.StartsWith("//") ) {
								Regex rex_search;
								// If the search pattern fails to build, the replacement is
								// skipped, but indexER still advances so that later search
								// modifiers stay aligned with their captures.
								if ( (rex_search = RegexTool.CreateRegex(m.Groups["検索"].Captures[indexER].Value.Replace(@"\/","/"), 0)) != null ) {
									string rep = m.Groups["置換"].Captures[indexER].Value.Replace(@"\/","/");
									RegexTool.ParseReplaceText(ref rep, out bool isWildChar, out bool isCaseSens);
									text = RegexTool.Replace(text, rex_search, rep, isWildChar, isCaseSens);
								}
								++indexER;
							}
							break;
					}
				}
			}
			catch( System.Exception e ) {
				FileTool.RecordAndDispError(e);
			}
			return text;
		}

		/// <summary>
		/// Reports whether any well-bracketed placeholder uses one of the given element letters.
		/// </summary>
		public static bool EnvHasElements(string inTemp, string elements)
		{
			Match m = rex_env2.Match(inTemp);
			while( m.Success ) {
				if ( IsEnvBracketPair(m.Groups["括弧1"].Value, m.Groups["括弧2"].Value) ) {
					if ( elements.IndexOf(m.Groups["要素"].Value) >= 0 ) { return true; }
				}
				m = m.NextMatch();
			}
			return false;
		}

		private static string SubString(string text, int start, int length)
		{
			// An out-of-range start or span returns the text unchanged rather than throwing.
			if( start < 0 || start >= text.Length || start + length > text.Length ) { return text; }
			return ( length > 0) ? text.Substring(start, length): text.Substring(start);
		}

		private static int IntParse(string text)
		{
			if ( text.Length > 0 && Int32.TryParse(text, out int result) ) { return result; }
			return 0;
		}

		public static string UrlEncodeHatena(string inURL)
		{
			// Only # is encoded; every other character passes through.
			return inURL.Replace("#","%23");
		}

		public static string MD5String(string inText)
		{
			StringBuilder sb = new StringBuilder();
			using ( MD5 md5 = new MD5CryptoServiceProvider() ) {
				// Input is encoded as ASCII, so each non-ASCII character hashes as '?'. The result
				// is 32 lowercase hex digits.
				foreach ( byte hash in md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(inText)) ) {
					sb.Append(hash.ToString("x2"));
				}
				md5.Clear();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Strips tags, decodes entities, and collapses all whitespace to single spaces; a positive
		/// inMax cuts the text and appends an ellipsis.
		/// </summary>
		public static string ConvertToPlainText2(string inHTML, int inMax)
		{
			if ( inHTML.Length > 0 ) {
				string text = Regex.Replace(inHTML, "<.+?>", "", RegexOptions.Singleline);
				text = Regex.Replace(HttpUtility.HtmlDecode(text).Trim(), @"\s+", " ");
				if ( inMax > 0 && text.Length > inMax ) {
					text = text.Substring(0, inMax) + "…";
				}
				return text;
			}
			return inHTML;
		}

		/// <summary>
		/// A hand-written scanner: inMax 0 returns "", and a negative inMax means no limit.
		/// Comments, script, noscript, style and object blocks are dropped with their content.
		/// Block tags start a new line, pre keeps line breaks, and /td adds a tab: "a&lt;br&gt;b"
		/// becomes "a", newline, "b".
		/// </summary>
		public static string ConvertToPlainText(string inHTML, int inMax)
		{
			if ( inHTML.Length > 0 && inMax != 0 ) {
				string[] pairs = new string[] { "!--", "script", "noscript", "style", "object" };
				string[] bases = new string[] { 
					"address", "blockquote", "/blockquote", "div", "dl", "fieldset", "form", 
					"h1", "/h1", "h2", "/h2", "h3", "/h3", "h4", "/h4", "h5", "/h5", "h6", "/h6", 
					"p", "/p", "table", "/table", "ul", "/ul", "ol", "/ol", "/li", "br", "/td", "/tr",
					"pre", "/pre"
				};
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				int p, q, a, b, start_idx, end_idx, length;
				string tag, fragm, brace, piece;
				bool pre_flag = false;
				end_idx = 0;
				// Text is emitted only when a following tag is found, so this sentinel tag flushes
				// any trailing text.
				fragm = inHTML + "<*>";
				length = fragm.Length;
				for ( p = 0; p < length && (inMax < 0 || sb.Length < inMax); p = end_idx ) {
					tag = null;
					if ( (start_idx = fragm.IndexOf("<", p)) >= 0 ) {
						q = start_idx + 1;
						foreach ( string pre in pairs) {
							b = q + pre.Length;
							// The tag prefix is compared case-insensitively. If the matching close
							// is not found, the tag is treated below as an ordinary tag.
							if ( b <= length && String.Compare(fragm.Substring(q, b-q), pre, true) == 0 ) {
								brace = ( pre == "!--" ) ? "--": "/"+pre;
								brace += ">";
								end_idx = fragm.IndexOf(brace, b);
								if ( end_idx > b ) {
									tag = pre;
									end_idx += brace.Length;
									break;
								}
							}
						}
						if ( tag == null ) {
							if ( (end_idx = fragm.IndexOf(">", q)) > q ) {
								// The tag name ends at the first space or at >, and is lowercased
								// for the lookup in bases.
								a = fragm.IndexOf(" ", q, end_idx-q);
								tag = fragm.Substring(q, ((a>=0) ? a: end_idx)-q).ToLower();
								end_idx++;
							}
						}
					}
					if ( tag == null ) break;
					if ( start_idx > p ) {
						piece = fragm.Substring(p, start_idx-p).Trim();
						if ( !pre_flag ) {
							// Outside pre, line breaks inside a text run are removed; every run is
							// also trimmed.
							piece = Regex.Replace(piece, "\r|\n", "");
						}
						if ( piece.Length > 0 ) {
							sb.Append(piece);
						}
					}
					if ( Array.Exists(bases, s => s == tag) ) {
						switch( tag ) {
							case "pre":
								pre_flag = true;
								// Opening pre and /td skip the line break; /pre falls through and
								// gets one.
								continue;
							case "/pre":
								pre_flag = false;
								break;
							case "/td":
								sb.Append("\t");
								continue;
						}
						sb.AppendLine();
					}
				}
				// &nbsp; becomes a plain space before decoding. Since the length limit is checked
				// only once per tag, the text is cut to inMax again here.
				fragm = HttpUtility.HtmlDecode(sb.ToString().Replace("&nbsp;", " ")).Trim();
				if ( inMax > 0 && fragm.Length > inMax ) {
					fragm = fragm.Substring(0, inMax) + "…";
				}
				return fragm;
			}
			return "";
		}

		public static string ConvertToHtmlText(string inText)
		{
			// Encodes first, so the inserted <br> tags are not escaped; \r is dropped so CRLF
			// yields a single <br>.
			return HttpUtility.HtmlEncode(inText).Replace("\n","<br>").Replace("\r","");
		}

		public static string ConvertLineFeedCode(string inText)
		{
			return inText.Replace("\\t", "\t").Replace("\\r", "\r").Replace("\\n", "\n");
		}

		public static string RemoveLineBreaksFromPlainText(string inText)
		{
			// For example, four CRLF pairs become two.
			return rex_rmlb_plain.Replace(inText, "$1$1");
		}

		public static string RemoveLineBreaksFromHtmlText(string inText)
		{
			return rex_rmlb_html.Replace(inText, "$1$1");
		}

		public static string RemoveLineBreaks(string inText)
		{
			return rex_rmlb.Replace(inText, "").Trim();
		}

		public static string RemoveSpaces(string inText)
		{
			// Each run becomes one copy of its last space character: "a" + two spaces + full-width
			// space + "b" becomes "a", full-width space, "b".
			return rex_rmspc.Replace(inText, "$1");
		}

		public static string PackHtmlText(string inText)
		{
			return rex_pack_html.Replace(inText, "").Trim();
		}
	}
}
