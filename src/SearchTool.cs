/*
 * Builds search results as a tree of FavNode items. The sources are the loaded bookmark tree, the
 * entry database, and the history files of the configured browsers. Start is the single entry
 * point: SetupSearchParameter must first turn the parameter's method into a SearchMode and sort
 * index, and Start then dispatches on that mode. For keyword modes, ParseSearchText compiles the
 * query into the static fields equations, search_where and search_what. The scan and history
 * readers then test nodes against those fields through IsMatch. Each source is read into its own
 * list, in parallel up to the bookmark_max_read preference, and the lists are appended to the
 * result node in a fixed order.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Forms;
using LitJson;

namespace iCBM3
{
	/// <summary>共通ツール</summary>
	public class SearchTool
	{
		/// <summary>エラーメッセージを出力するイベント</summary>
		public static event StringEventHandler DispError;

		/// <summary>タグ検索するイベント</summary>
		public static event FavNodeEventHandler SearchTagByList;
		
		public static List<SearchEngine> engines;	// XMLで定義されている検索エンジン

		/// <summary>
		/// Compiled query in OR-of-ANDs form: a node matches when every equation in at least one
		/// inner array holds. Set by ParseSearchText and read by IsMatch, including from parallel
		/// scan threads.
		/// </summary>
		private static SearchEquation[][] equations;
		/// <summary>
		/// Roots or browsers to search, built by ParseSearchText from where clauses, or defaulted
		/// when there are none; cleared at the end of Start.
		/// </summary>
		private static SearchWhere[] search_where;
		/// <summary>
		/// Optional filter from what clauses, applied to a node's type name before its equations
		/// are tested; null means every type passes.
		/// </summary>
		private static Regex search_what;

		/// <summary>
		/// Prefix that marks a web-engine choice in the method text; GetSearchMethod strips it and
		/// SetSearchMethod adds it, so the two round-trip.
		/// </summary>
		private const string web_search_flag = "web:";

		/// <summary>
		/// Fills a menu with the recent-visits item, a separator and the all-history item, then one
		/// history item per browser family that has an active, existing bookmark file.
		/// </summary>
		public static void SetupEnumHistoryMenu
			( ToolStripItemCollection inMenu
			, EventHandler inHandler
			, bool shortcut )
		{
			// 語頭に「最近の訪問先」
			inMenu.AddRange(new ToolStripItem[]
				{ MenuTool.NewMenuItem(CommandType.RecentVisitItems, inHandler, shortcut)
				, MenuTool.NewSeperator() } );

			inMenu.Add(MenuTool.NewMenuItem(CommandType.HistoryAll, inHandler, shortcut));

			List<CommandType> buffer = new List<CommandType>();
			CommandType type;
			foreach (BookmarkFile bm in PrefTool.bookmarks)
			{
				if (!bm.Active || !bm.Exists) continue;
				// CommonID serves as the 'no history command' marker, so bookmark types that are
				// not listed in the switch add nothing.
				type = CommandType.CommonID;
				switch (bm.type)
				{
					case BookmarkType.Firefox_Html:
					case BookmarkType.Firefox_SQLite		: type = CommandType.HistoryFirefox		; break;
					case BookmarkType.Chrome				: type = CommandType.HistoryChrome		; break;
					case BookmarkType.OperaB:
					case BookmarkType.Opera25B				: type = CommandType.HistoryOpera		; break;
					case BookmarkType.Vivaldi				: type = CommandType.HistoryVivaldi		; break;
					case BookmarkType.Brave					: type = CommandType.HistoryBrave		; break;
					case BookmarkType.Edge					: type = CommandType.HistoryEdge		; break;
					case BookmarkType.Lunascape				: type = CommandType.HistoryLunascape	; break;
					case BookmarkType.Sleipnir3				: type = CommandType.HistorySleipnir3	; break;
				}
				// Several bookmark types share one command (both Firefox formats, both Opera
				// formats), so the buffer keeps each menu item to a single entry.
				if (type != CommandType.CommonID && !buffer.Contains(type))
				{
					buffer.Add(type);
					inMenu.Add(MenuTool.NewMenuItem(type, inHandler, shortcut));
				}
			}
		}

		/// <summary>
		/// Collects the existing history files for every active bookmark entry of the given type.
		/// Returns null rather than an empty array when nothing is found, and every history reader
		/// checks for that null. An exception is logged, and whatever paths were gathered before it
		/// are still returned.
		/// </summary>
		public static string[] GetHistoryPath(BookmarkType inType)
		{
			List<string> buffer = new List<string>();
			try
			{
				foreach (BookmarkFile bm in PrefTool.bookmarks)
				{
					if (bm.type == inType && bm.Active && bm.Exists)
					{
						switch (bm.type)
						{

							case BookmarkType.Firefox_Html:
								// History locations are resolved relative to the bookmark file
								// path; the continue statements only move on to the next bookmark
								// entry.
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "history.dat"));
								continue;

							case BookmarkType.Firefox_SQLite:
								AppendHistoryPath(buffer, bm.FullPath);
								continue;

							case BookmarkType.OperaB:
								// Old-style Opera can keep history under either of two file names,
								// so both are tried; only the ones that exist are kept.
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "global.dat"));
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "global_history.dat"));
								continue;

							case BookmarkType.Opera25B:
							case BookmarkType.Vivaldi:
							case BookmarkType.Brave:
							case BookmarkType.Edge:
							case BookmarkType.Chrome:
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "History"));
								continue;

							case BookmarkType.Lunascape:
								// Lunascape history is looked up two directories above the
								// bookmark path, under ApplicationData.
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "..\\..\\ApplicationData\\history.ld2"));
								continue;

							case BookmarkType.Sleipnir3:
								AppendHistoryPath(buffer, SoxTool.AbsolutePath(bm.FullPath, "lastvisited.json"));
								continue;
						}
					}
				}
			}
			catch (Exception e)
			{
				FileTool.RecordAndDispError(e);
			}

			return buffer.Count > 0 ? buffer.ToArray() : null;
		}

		/// <summary>
		/// Adds a path only if the file exists and is not already listed, so two bookmark entries
		/// pointing at the same profile are read once.
		/// </summary>
		private static void AppendHistoryPath(List<string> inList, string inPath)
		{
			if (File.Exists(inPath) && !inList.Contains(inPath)) inList.Add(inPath);
		}

		public static SearchEngine GetSearchEngine(string inName) { return engines.Find((theEngine) => inName == theEngine.name); }

		/// <summary>
		/// Turns stored method text back into a method: text with the web prefix yields the engine
		/// name as a string, the SearchHistory name yields that command, and any other text falls
		/// back to SearchBookmark.
		/// </summary>
		public static object GetSearchMethod(string text)
		{
			if (text.StartsWith(web_search_flag)) return text.Substring(web_search_flag.Length);
			return text == CommandType.SearchHistory.ToString() ? CommandType.SearchHistory : CommandType.SearchBookmark;
		}

		public static string SetSearchMethod(SearchParameter inPar)
		{
			// Non-web modes store the command's enum name; web mode stores the prefix plus the
			// engine name, e.g. 'web:' followed by the name.
			return inPar.mode != SearchMode.Web ? inPar.Command.ToString() : web_search_flag + inPar.EngineName;
		}

		/// <summary>
		/// Puts one extra backslash before the reserved words and, or, &amp;&amp;, ||, where and
		/// what when whitespace surrounds them. For example 'a and b' becomes 'a \and b', which the
		/// and/or splitting patterns in ParseSearchText no longer match.
		/// </summary>
		public static string Escape(string text)
		{
			return Regex.Replace(text, "(\\s\\\\*)(and|or|&&|\\|\\||where|what)(\\s)", "$1\\$2$3", RegexOptions.IgnoreCase);
		}

		public static string Unescape(string text)
		{
			// Reverses Escape by removing one backslash before a reserved word. It is applied to
			// values only after the query has been split, so escaped words reach the match text
			// literally.
			return Regex.Replace(text, "(\\s\\\\*)\\\\(and|or|&&|\\|\\||where|what)(\\s)", "$1$2$3", RegexOptions.IgnoreCase);
		}

		public static string GetAliasPath(SearchParameter inPar)
		{
			// The keyword is appended only when it is non-empty and the mode is not ScanItems2.
			// The first character of the combined template text is dropped from the result.
			string path = Macros.SubTemplate(SubKey.type, inPar.Command.ToString());
			if (inPar.mode != SearchMode.ScanItems2 && inPar.keyword != null && inPar.keyword.Length > 0)
			{
				path += Macros.SubTemplate(SubKey.keyword, Macros.EscapeA(inPar.keyword));
			}
			return path.Substring(1);
		}

		public static string GetTitle(SearchParameter inPar)
		{
			String s;
			switch (inPar.mode)
			{
				case SearchMode.ScanItems1:
				case SearchMode.ScanHistory:
				case SearchMode.ScanTag:
					// With command title X and keyword foo, this builds 'X][foo', which the outer
					// format wraps into '[X][foo]'; the other modes give just '[X]'.
					s = string.Format("{0}][{1}", Constants.GetMenuTitle(inPar.Command), inPar.keyword);
					break;

				case SearchMode.ScanItems2:
				case SearchMode.EnumHistory:
				default:
					s = Constants.GetMenuTitle(inPar.Command);
					break;
			}
			return string.Format("[{0}]", s);
		}

		/// <summary>
		/// Derives mode and sort index from the method. A CommandType method picks a local search
		/// mode, and any other method object (an engine name) selects Web. A nonzero index later
		/// makes Start append a sort macro to the result, and 0 appends none.
		/// </summary>
		public static void SetupSearchParameter(SearchParameter inPar)
		{
			if (inPar.method.GetType() == typeof(CommandType))
			{
				switch (inPar.Command)
				{

					case CommandType.AllEntryItems:
					case CommandType.EnumErrorItems:
					case CommandType.EnumNewItems:
					case CommandType.EnumRecentItems:
					case CommandType.EnumUnreadItems:
					case CommandType.FlattenNewItems:
					case CommandType.FlattenRecentItems:
					case CommandType.FlattenUnreadItems:
						inPar.mode = SearchMode.EnumEntry;
						inPar.index = -2;
						break;

					case CommandType.AllAliasItems:
					case CommandType.AllAppItems:
					case CommandType.AllMemoItems:
					case CommandType.AllSpecialItems:
						inPar.mode = SearchMode.EnumItems;
						inPar.index = 0;
						break;

					case CommandType.AllHibernateFeeds:
						inPar.mode = SearchMode.EnumEntry;
						inPar.index = 0;
						break;

					case CommandType.RecentVisitItems:
						inPar.mode = SearchMode.ScanItems2;
						inPar.index = -3;
						break;

					case CommandType.HistoryAll:
					case CommandType.HistoryChrome:
					case CommandType.HistoryFirefox:
					case CommandType.HistoryLunascape:
					case CommandType.HistoryOpera:
					case CommandType.HistorySleipnir3:
					case CommandType.HistoryVivaldi:
					case CommandType.HistoryBrave:
					case CommandType.HistoryEdge:
						inPar.mode = SearchMode.EnumHistory;
						inPar.index = -3;
						break;

					case CommandType.SearchTagByList:
					case CommandType.SearchTagByUser:
						inPar.mode = SearchMode.ScanTag;
						inPar.index = 0;
						break;

					case CommandType.SearchBookmark:
						inPar.mode = SearchMode.ScanItems1;
						inPar.index = 0;
						break;

					case CommandType.SearchHistory:
						inPar.mode = SearchMode.ScanHistory;
						inPar.index = -3;
						break;

					// Unlisted commands get SearchMode.None, which matches no case in Start, so
					// Start reports no results for them.
					default:
						inPar.mode = SearchMode.None;
						break;
				}
			}
			else
			{
				inPar.mode = SearchMode.Web;
			}
		}

		/// <summary>
		/// Compiles a query string into the static search state. It returns false, after raising
		/// DispError with the reason, on empty text, an unknown where target, a bad what or value
		/// regex, an unknown element, a non-positive icon number or an unparsable date.
		/// </summary>
		private static bool ParseSearchText(string inText, SearchMode inMode)
		{
			if (inText.Length == 0)
			{
				DispError("検索テキストを入力してください");
				return false;
			}

			RegexOptions option = RegexOptions.IgnoreCase;
			RegexOptions ro = RegexOptions.IgnoreCase | RegexOptions.RightToLeft;
			
			// RightToLeft finds the last where/what clause first. Each match's value runs from the
			// end of that match to the start of the clause found before it, and textLength then
			// shrinks to the match start.
			Regex where_what = new Regex(@"\s+(what|where)\s+", ro);
			Regex flat_top = new Regex(@"^(flat|top)\s+", option);

			StringBuilder what = new StringBuilder();
			List<SearchWhere> where = new List<SearchWhere>();

			Match mce;
			String val, errText = "検索エラー ({1})：{0}";
			String text = inText.Trim(), aWord;
			Int32 end, textLength = text.Length;

			// For 'foo where bar what item', the first match is ' what ', giving 'item' and
			// cutting textLength to its index. The next match is ' where ', giving 'bar', and the
			// remaining text is 'foo'.
			mce = where_what.Match(text);
			while(mce.Success)
			{
				end = mce.Index + mce.Length;
				val = text.Substring
					( end
					, textLength - end );
				textLength = mce.Index;

				switch(mce.Groups[1].Value.ToLower())
				{
					case "what":
						// Several what clauses are joined with '|' into one alternation regex.
						if (what.Length > 0) what.Append("|");
						what.Append(val);
						break;

					case "where":
						if (inMode == SearchMode.ScanHistory)
						{
							switch(val.ToLower())
							{
								// 'all' adds nothing here, because an empty list is filled with
								// every browser after the loop.
								case "all": break;
								case "chrome": where.Add(new SearchWhere(CommandType.HistoryChrome)); break;
								case "firefox": where.Add(new SearchWhere(CommandType.HistoryFirefox)); break;
								case "vivaldi": where.Add(new SearchWhere(CommandType.HistoryVivaldi)); break;
								case "lunascape": where.Add(new SearchWhere(CommandType.HistoryLunascape)); break;
								case "sleipnir3": where.Add(new SearchWhere(CommandType.HistorySleipnir3)); break;
								case "opera": where.Add(new SearchWhere(CommandType.HistoryOpera)); break;
								case "brave": where.Add(new SearchWhere(CommandType.HistoryBrave)); break;
								case "edge": where.Add(new SearchWhere(CommandType.HistoryEdge)); break;
								default:
									DispError(string.Format(errText, val, "Where句"));
									return false;
							}
						}
						else
						{
							// An optional leading 'flat' or 'top' sets how ScanBookmark descends
							// below this root; without one, only the root and its direct children
							// are examined.
							SearchWhereOptions swo = SearchWhereOptions.None;
							Match flag = flat_top.Match(val);
							if (flag.Success)
							{
								switch (flag.Groups[1].Value.ToLower())
								{
									case "flat": swo = SearchWhereOptions.Flat; break;
									case "top": swo = SearchWhereOptions.Top; break;
								}
								val = val.Substring(flag.Index + flag.Length);
							}
							switch(val.ToLower())
							{
								case "all":
									foreach (FavNode fn in PrefTool.Root.child)
										where.Add(new SearchWhere(fn, swo));
									break;

								case "scrap":
									foreach (FavNode fn in PrefTool.Root.child)
										if (fn.IsScrap) where.Add(new SearchWhere(fn, swo));
									break;

								case "bookmark":
									foreach (FavNode fn in PrefTool.Root.child)
										if (fn.type == FavType.Bookmark) where.Add(new SearchWhere(fn, swo));
									break;

								default:
									// Any other target is resolved as an alias path after
									// unescaping; an unresolved alias aborts the parse.
									FavNode fn2 = FavTool.SolveAlias(Unescape(val));
									if (fn2 == null)
									{
										DispError(string.Format(errText, val, "Where句"));
										return false;
									}
									where.Add(new SearchWhere(fn2, swo));
									break;
							}
						}
						break;
				}
				mce = mce.NextMatch();
			}

			if (inMode == SearchMode.ScanHistory)
			{
				// With no where clause, history searches cover every browser and bookmark searches
				// cover every folder under the root.
				if (where.Count==0) where.AddRange(AllHistories);
			}
			else
			{
				// The default root is scanned with Flat, so every level of the whole tree is
				// searched.
				if (where.Count==0) where.Add(new SearchWhere(PrefTool.Root, SearchWhereOptions.Flat));
			}

			search_where = where.ToArray();

			if (what.Length > 0)
			{
				val = what.ToString();
				try
				{
					// The joined what text is compiled as a case-insensitive regex; a compile
					// failure is reported as a what-clause error.
					search_what = new Regex(val, option);
				}
				catch
				{
					DispError(string.Format(errText, val, "What句"));
					return false;
				}
			}
			else
			{
				search_what = null;
			}
			// Drops the where/what clauses so only the condition part is split into equations.
			if (textLength<text.Length) text = text.Substring(0, textLength);
			
			Regex line_not = new Regex(@"^(not|!)\s+", option);
			Regex line_and	= new Regex(@"\s+and\s+|\s+&&\s+", option);
			Regex line_or		= new Regex(@"\s+or\s+|\s+\|\|\s+", option);
			// The element group may repeat, with whitespace allowed between names, so one
			// condition can name several fields, e.g. 'title url // x'. The operator is //, >=,
			// <=, =, > or <, and the rest of the line is the value.
			Regex split			= new Regex(@"^(?<element>タイトル|title|url|path|rss|atom|feed|xml|podcast|コメント|comment|アイコン|icon|(作成|更新|編集|訪問)(日時)?|added|modified|visited|\s)+(?<operator>//|>=|<=|=|>|<)\s*(?<value>.+?)$");


// Must be set before any CreateRegex call below, since each call passes these options.
RegexTool.prev_options = PrefTool.GetDefinedString("search_implicit_options");
					
			// OR has lower precedence than AND: the text is split on or/|| first, then each part
			// on and/&&.
			string[] resOr = line_or.Split(text);
			equations = new SearchEquation[resOr.Length][];

			for(int i = 0; i < resOr.Length; i++)
			{
				string[] resAnd = line_and.Split(resOr[i]);
				equations[i] = new SearchEquation[resAnd.Length];

				for(int j = 0; j < resAnd.Length; j++)
				{
					aWord = resAnd[j];
					SearchEquation sleq = new SearchEquation();
					// A leading 'not' or '!' sets result to false, which EvalEquation treats as
					// 'an element fails the test'.
					mce = line_not.Match(aWord);
					if (mce.Success)
					{
						sleq.result = false;
						aWord = aWord.Substring(mce.Index + mce.Length);
					}
					mce = split.Match(aWord);
					if (mce.Success)
					{
						foreach(Capture cp in mce.Groups["element"].Captures)
						{
							switch(cp.Value.ToLower())
							{
								case "タイトル":
								case "title":
									sleq.element |= SearchElement.title;
									break;

								case "url":
								case "path":
								case "alias":
									sleq.element |= SearchElement.url;
									break;

								case "rss":
								case "atom":
								case "feed":
								case "xml":
								case "podcast":
									sleq.element |= SearchElement.rss;
									break;

								case "コメント":
								case "comment":
									sleq.element |= SearchElement.comment;
									break;

								case "アイコン":
								case "icon":
									sleq.element |= SearchElement.icon;
									break;

								case "更新":
								case "更新日時":
								case "modified":
									sleq.element |= SearchElement.modified;
									break;

								case "作成":
								case "作成日時":
								case "added":
									sleq.element |= SearchElement.added;
									break;

								case "訪問":
								case "訪問日時":
								case "visited":
									sleq.element |= SearchElement.visited;
									break;
							}
						}

						if (sleq.element == 0)
						{
							DispError(string.Format(errText, mce.Groups["element"].Value, "要素名"));
							return false;
						}

						switch(mce.Groups["operator"].Value)
						{
							case "//":
								sleq.op = SearchOperator.REGEX;
								// The regex operator keeps its compiled regex and skips the value
								// conversion below, so the equation is stored here directly.
								sleq.rex = RegexTool.CreateRegex(Unescape(mce.Groups["value"].Value),RegexTool.prev_options);
								if (sleq.rex == null)
								{
									DispError(string.Format(errText, mce.Groups["value"].Value, "正規表現"));
									return false;
								}
								equations[i][j] = sleq;
								continue;

							case "=":
								sleq.op = SearchOperator.EQ;
								break;

							case ">":
								sleq.op = SearchOperator.GT;
								break;

							case "<":
								sleq.op = SearchOperator.LT;
								break;

							case ">=":
								sleq.op = SearchOperator.GE;
								break;

							case "<=":
								sleq.op = SearchOperator.LE;
								break;
						}

						if (HasElement(sleq.element, SearchElement.icon))
						{
							Int32 index;
							// Icon numbers are 1-based in the query and stored as zero-based,
							// three-digit text: '5' becomes '004', the same form EvalEquation
							// produces from a node's icon.
							if(Int32.TryParse(mce.Groups["value"].Value, out index) && index > 0)
							{
								sleq.val = string.Format("{0:000}", index-1);
							}
							else
							{
								DispError(string.Format(errText, mce.Groups["value"].Value, "アイコン番号"));
								return false;
							}
						}
						else if (HasElement( sleq.element, SearchElement.added
															 | SearchElement.modified
															 | SearchElement.visited ))
						{
							DateTime val2;
							if(DateTime.TryParse(mce.Groups["value"].Value, out val2))
							{
								// Dates are normalised to yyyy/MM/dd so that string comparison
								// against the first ten characters of a node's date orders them
								// correctly.
								sleq.val = val2.ToString("yyyy/MM/dd");
							}
							else
							{
								DispError(string.Format(errText, mce.Groups["value"].Value, "日時表記"));
								return false;
							}
						}
						else
						{
							sleq.val = Unescape(mce.Groups["value"].Value);
						}
					}
					else
					{
						// A condition with no element and operator is a regex tested against all
						// fields.
						sleq.rex = RegexTool.CreateRegex(Unescape(aWord), RegexTool.prev_options);
						if (sleq.rex == null)
						{
							DispError(string.Format(errText, aWord, "正規表現"));
							return false;
						}
						sleq.element = SearchElement.all;
						sleq.op = SearchOperator.REGEX;
					}
					equations[i][j] = sleq;
				}
			}
			
			return true;
		}

		private static Boolean HasElement(SearchElement e1, SearchElement e2)
		{
			// ビットを↑の列挙値に矛盾なく設定しているのでANDだけで判断できる
			return (e1 & e2) != 0;
		}

		/// <summary>
		/// Tests each flag bit from 1 to 128 that the equation names, and succeeds as soon as one
		/// named field gives the wanted result. Fields that yield empty text are skipped, including
		/// dates stored as '-', so a node with only such fields fails.
		/// </summary>
		private static Boolean EvalEquation(SearchEquation eq, FavNode inNode)
		{
			for (UInt16 i = 1; i <= 128; i = (UInt16)(i << 1))
			{
				if (HasElement(eq.element, (SearchElement)i))
				{
					String val = "";
					switch((SearchElement)i)
					{
						case SearchElement.title: val = inNode.title; break;
						case SearchElement.url: val = inNode.url; break;
						case SearchElement.rss: val = inNode.rss; break;
						case SearchElement.comment: val = inNode.comment; break;
						case SearchElement.added: if(inNode.added!="-") val = inNode.added.Substring(0,10); break;
						case SearchElement.modified: if(inNode.modified!="-") val = inNode.modified.Substring(0,10); break;
						case SearchElement.visited: if(inNode.visited!="-") val = inNode.visited.Substring(0,10); break;
						case SearchElement.icon: val = string.Format("{0:000}", inNode.icon); break;
					}
					
					if (val.Length != 0)
					{
						// Starting from the opposite of the wanted result means an operator not
						// handled below never counts as a match.
						Boolean flag = !eq.result;
						
						switch(eq.op)
						{
							case SearchOperator.REGEX:
								flag = eq.rex.IsMatch(val);
								break;

							case SearchOperator.EQ:
								// All comparisons are case-insensitive string comparisons, which
								// works for dates and icons because both sides use the same
								// fixed-width text form.
								flag = string.Compare(val, eq.val, true) == 0;
								break;

							case SearchOperator.GT:
								flag = string.Compare(val, eq.val, true) > 0;
								break;

							case SearchOperator.LT:
								flag = string.Compare(val, eq.val, true) < 0;
								break;

							case SearchOperator.GE:
								flag = string.Compare(val, eq.val, true) >= 0;
								break;

							case SearchOperator.LE:
								flag = string.Compare(val, eq.val, true) <= 0;
								break;
						}
						
						if (flag == eq.result) return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// OR across the groups, AND within a group: stops a group at its first failing equation
		/// and returns true at the first group that fully holds. Returns false when no query has
		/// been compiled.
		/// </summary>
		private static Boolean IsMatch(FavNode inNode)
		{
			if (equations != null)
			{
				Boolean flag;
				foreach (SearchEquation[] eqs in equations)
				{
					flag = true;
					foreach (SearchEquation eq in eqs)
					{
						flag &= EvalEquation(eq,inNode);
						if(!flag) break;
					}
					if (flag) return true;
				}
			}
			
			return false;
		}

		private static void ScanBookmark(FavNode finder)
		{
			// Each where root gets its own result list, so parallel tasks never share a list; the
			// lists are merged afterwards in search_where order.
			List<(SearchWhere SearchWhere, List<FavNode> List)> search_in = new List<(SearchWhere SearchWhere, List<FavNode> List)>();
			foreach (SearchWhere sw in search_where) search_in.Add((sw, new List<FavNode>()));
			
			ParallelOptions po = new ParallelOptions();
			po.MaxDegreeOfParallelism = PrefTool.bookmark_max_read;
			
			Parallel.ForEach
				( search_in
				, po 
				, cue => 
					ScanBookmark
						( cue.List
						, cue.SearchWhere.node
						, cue.SearchWhere.option
						, 0)
			);
			
			foreach (var cue in search_in) { if (cue.List.Count > 0) finder.child.AddRange(cue.List); }
		}

		/// <summary>
		/// Recursive matcher that adds matching nodes to the buffer. Separators and their subtrees
		/// are ignored. Root and Unknown nodes are never tested themselves but are still descended
		/// into.
		/// </summary>
		private static void ScanBookmark(List<FavNode> buffer, FavNode inNode, SearchWhereOptions swo, Int32 level)
		{
			Boolean matched = false;
			switch (inNode.type)
			{
				case FavType.Seperator:
					return;

				case FavType.Root:
				case FavType.Unknown:
					break;

				default:
					// The what filter is checked against the node's type name before the more
					// costly equation test.
					if (search_what == null || search_what.IsMatch(FavTool._GetTypeName(inNode)))
					{
						if (matched = IsMatch(inNode)) buffer.Add(inNode);
					}
					break;
			}
			if (inNode.IsFolder)
			{
				// With no option, descent stops at folders on level 1. So only the start node and
				// its direct children are examined.
				if (level == 1 && SearchWhereOptions.None == swo) return;
				// With Top, a folder that matched is returned by itself and its contents are not
				// searched.
				if (matched && SearchWhereOptions.Top == swo) return;
				foreach (FavNode fn in inNode.child) ScanBookmark(buffer, fn, swo, level+1);
			}
		}

		/// <summary>
		/// Lists items by kind across all top-level folders of the tree, one parallel task and list
		/// per top-level folder, merged in tree order.
		/// </summary>
		private static void EnumBookmark(FavNode finder, CommandType command)
		{
			List<(FavNode Node, List<FavNode> List)> search_in = new List<(FavNode Node, List<FavNode> List)>();
			foreach (FavNode fn in PrefTool.Root.child) search_in.Add((fn, new List<FavNode>()));
			
			ParallelOptions po = new ParallelOptions();
			po.MaxDegreeOfParallelism = PrefTool.bookmark_max_read;

			Parallel.ForEach
				( search_in
				, po 
				, cue =>
					EnumBookmark
						( cue.List
						, command
						, cue.Node )
			);

			foreach (var cue in search_in) { if (cue.List.Count > 0) finder.child.AddRange(cue.List); }
		}

		/// <summary>
		/// Root, Scrap, Bookmark, Trash, Unknown and ordinary folders are containers and are only
		/// recursed into. App, Memo and Alias nodes are added only under their matching All
		/// command, OPML nodes under any command, and feed-type nodes never.
		/// </summary>
		private static void EnumBookmark(List<FavNode> buffer, CommandType command, FavNode inNode)
		{
			switch(inNode.type)
			{
				default: return;

				case FavType.Seperator: return;

				case FavType.Root:
				case FavType.Scrap:
				case FavType.Bookmark:
				case FavType.Trash:
				case FavType.Unknown:
					foreach (FavNode fn in inNode.child) EnumBookmark(buffer, command, fn);
					return;

				case FavType.Folder:
					// Only for AllSpecialItems is a special folder collected itself, without its
					// contents; every other folder is treated as a container.
					if (CommandType.AllSpecialItems != command || FavTool.GetSpecialFolderType(inNode) == SpecialFolderType.None)
						goto case FavType.Root;

					buffer.Add(inNode);
					return;
				
				case FavType.App:
					if (command != CommandType.AllAppItems) return;
					goto case FavType.OPML;
				
				case FavType.Memo:
					if (command != CommandType.AllMemoItems) return;
					goto case FavType.OPML;
				
				case FavType.Alias:
					if (command != CommandType.AllAliasItems) return;
					goto case FavType.OPML;
				
				case FavType.OPML:
					break;

				case FavType.Feed:
				case FavType.Feed_ON:
				case FavType.Feed_OFF:
				case FavType.Item:
				case FavType.Check:
				case FavType.Article:
				case FavType.Podcast:
					return;
			}
			buffer.Add(inNode);
		}

		/// <summary>
		/// Reads the history sources named in wheres in parallel, each into its own list. Each
		/// reader passes the command on, so SearchHistory filters entries through the compiled
		/// query while enumeration keeps all of them.
		/// </summary>
		private static void EnumHistory(FavNode finder, CommandType command, SearchWhere[] wheres)
		{
			List<(SearchWhere Where, List<FavNode> List)> search_in = new List<(SearchWhere Where, List<FavNode> List)>();
			foreach (SearchWhere sw in wheres) search_in.Add((sw, new List<FavNode>()));
			
			ParallelOptions po = new ParallelOptions();
			po.MaxDegreeOfParallelism = PrefTool.bookmark_max_read;

			Parallel.ForEach
				( search_in
				, po 
				, cue =>
					{
						switch (cue.Where.history)
						{
							case CommandType.HistoryFirefox:
								GetHistoryFirefox(cue.List, command);
								// Firefox history is read from both the older text format and the
								// SQLite format, since either kind of profile may be configured.
								GetHistoryFirefox3(cue.List, command);
								break;

							case CommandType.HistoryOpera:
								GetHistoryOpera(cue.List, command);
								// Opera entries cover both the old text history and the
								// Chromium-based History database.
								GetHistoryChrome(BookmarkType.Opera25B, cue.List, command);
								break;

							case CommandType.HistoryVivaldi:
								GetHistoryChrome(BookmarkType.Vivaldi, cue.List, command);
								break;

							case CommandType.HistoryBrave:
								GetHistoryChrome(BookmarkType.Brave, cue.List, command);
								break;

							case CommandType.HistoryEdge:
								GetHistoryChrome(BookmarkType.Edge, cue.List, command);
								break;

							case CommandType.HistoryChrome:
								GetHistoryChrome(BookmarkType.Chrome, cue.List, command);
								break;

							case CommandType.HistoryLunascape:
								GetHistoryLunascape(cue.List, command);
								break;

							case CommandType.HistorySleipnir3:
								GetHistorySleipnir3(cue.List, command);
								break;
						}
					}
			);

			foreach (var cue in search_in) { if (cue.List.Count > 0) finder.child.AddRange(cue.List); }
		}
		
		private static void EnumHistory(FavNode finder, CommandType command)
		{
			EnumHistory(finder, command, new[]{ new SearchWhere(command)});
		}
		
		/// <summary>
		/// Builds a fresh array on every read, one entry per supported browser.
		/// </summary>
		private static SearchWhere[] AllHistories
		{
			get
			{
				return new[]
				{
					new SearchWhere(CommandType.HistoryChrome),
					new SearchWhere(CommandType.HistoryFirefox),
					new SearchWhere(CommandType.HistoryLunascape),
					new SearchWhere(CommandType.HistoryOpera),
					new SearchWhere(CommandType.HistorySleipnir3),
					new SearchWhere(CommandType.HistoryVivaldi),
					new SearchWhere(CommandType.HistoryBrave),
					new SearchWhere(CommandType.HistoryEdge)
				};
			}
		}

		/// <summary>
		/// Walks the flat entry database rather than the tree, adding nodes directly to the result
		/// without parallel work.
		/// </summary>
		private static void EnumEntry(FavNode finder, CommandType command)
		{
			foreach (FavNode path in Database.database)
			{
				// rootとscrapはスルー
				if (null != path.parent)
				{
					switch (command)
					{
						case CommandType.EnumRecentItems	: if(path.IsRecent) finder.AddNode(path); break;
						case CommandType.EnumNewItems		: if(path.IsNew) finder.AddNode(path); break;
						case CommandType.EnumUnreadItems	: if(path.IsUnread) finder.AddNode(path); break;

						case CommandType.EnumErrorItems:
							if (FavType.Feed == path.type)
							{
								// For feeds whose macros match the clip or hatena patterns, failed
								// child items are listed in addition to the feed itself.
								if ((Macros.Exists(path.comment, MacroKey.feed, SubKey.clip) && Constants.CB_CLIP.IsMatch(path.comment))
								|| Constants.CB_HATENA.IsMatch(Macros.GetString(path.comment,MacroKey.feed,SubKey.comment,"")))
								{
									foreach (FavNode fn in path.child) if (FavResult.Error == fn.result) finder.AddNode(fn);
								}
							}
							if (path.result == FavResult.Error) finder.AddNode(path);
							break;

						case CommandType.AllEntryItems:
							if(path.Entry) finder.AddNode(path);
							break;

						case CommandType.AllHibernateFeeds:
							if(!path.Entry) finder.AddNode(path);
							break;

						case CommandType.FlattenNewItems:
						case CommandType.FlattenRecentItems:
						case CommandType.FlattenUnreadItems:
							// Item nodes are tested directly; for any other node, its direct
							// children are tested instead.
							if (FavType.Item == path.type)
							{
								switch (command)
								{
									case CommandType.FlattenRecentItems: if (path.IsRecent) finder.AddNode(path); break;
									case CommandType.FlattenNewItems: if (path.IsNew) finder.AddNode(path); break;
									case CommandType.FlattenUnreadItems: if (path.IsUnread) finder.AddNode(path); break;
								}
							}
							else
							{
								foreach (FavNode fn in path.child)
								{
									switch (command)
									{
										case CommandType.FlattenRecentItems: if (fn.IsRecent) finder.AddNode(fn); break;
										case CommandType.FlattenNewItems: if (fn.IsNew) finder.AddNode(fn); break;
										case CommandType.FlattenUnreadItems: if (fn.IsUnread) finder.AddNode(fn); break;
									}
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Runs one search and returns a result node titled from the parameter, or null when the
		/// parse failed, nothing matched or an exception occurred. In each of those cases the
		/// reason is shown through DispError or logged. The parameter is kept in the node's store
		/// field.
		/// </summary>
		public static FavNode Start(SearchParameter inPar)
		{
			FavNode ret = null;
			
			try
			{

				CommandType command = inPar.Command;
				ret = new FavNode(FavType.Unknown,"");
				ret.store = inPar;
				// cont turns false only when ParseSearchText rejected the query; it has already
				// shown its own error, so the no-match message is skipped.
				bool cont = true;
				switch (inPar.mode)
				{
					case SearchMode.EnumEntry:
						EnumEntry(ret, command);
						break;

					case SearchMode.EnumItems:
						EnumBookmark(ret,command);
						break;

					case SearchMode.ScanItems1:
						if (cont = ParseSearchText(inPar.keyword, inPar.mode))
							ScanBookmark(ret);
						break;

					case SearchMode.ScanItems2:
						// Recent visits are a synthesised bookmark query for visits on or after the
						// day search_recent hours ago. It then runs through the normal keyword path.
						inPar.keyword = $"訪問>={DateTime.Now.AddHours(-PrefTool.search_recent).ToString("yyyy/MM/dd")} what アイテム";

						// The synthesised keyword then goes through the same parse and scan as a
						// typed bookmark search.
						goto case SearchMode.ScanItems1;

					case SearchMode.EnumHistory:
						if (command == CommandType.HistoryAll)
							EnumHistory(ret,command,AllHistories);
						else
							EnumHistory(ret,command);
						break;

					case SearchMode.ScanHistory:
						if (cont = ParseSearchText(inPar.keyword, inPar.mode))
							EnumHistory(ret,command,search_where);
						break;

					case SearchMode.ScanTag:
						// Tag search is handed to the event subscriber, which fills the result
						// node.
						SearchTagByList(ret);
						break;
				}
				
				if (cont)
				{
					if (ret.child.Count > 0)
					{
						ret.title = SearchTool.GetTitle(inPar);
						if (inPar.index!=0)
							ret.AppendComment(Macros.MacroTemplate(MacroKey.sort,inPar.index.ToString()));
					}
					else
					{
						DispError(string.Format("該当なし [{0}]",SearchTool.GetTitle(inPar)));
						ret = null;
					}
				}
				else
				{
					ret = null;
				}
			}
			catch(Exception e)
			{
				FileTool.RecordAndDispError(e);
				ret = null;
			}
			
			// とりあえずここでメモリ解放する
			search_where = null;
			search_what = null;
			
			return ret;
		}

		#region 履歴から検索

		/// <summary>
		/// Wraps one visit as an Item node, with the browser's menu title as its comment, so
		/// IsMatch can evaluate it like a bookmark. Only SearchHistory drops entries that fail the
		/// query.
		/// </summary>
		private static void AddHistory(List<FavNode> buffer, CommandType command, string inTitle, string inComment, string inURL, string inDate)
		{
			FavNode fn = new FavNode(FavType.Item, null, inTitle, inComment, inURL, "");
			fn.visited = inDate;
			if (command == CommandType.SearchHistory && !IsMatch(fn)) return;
			buffer.Add(fn);
		}

		/// <summary>
		/// Parses Mork-format history.dat files, working on a copy when the file is locked. A
		/// character state machine collects dictionary values of the form (id=value) from
		/// &lt;...&gt; blocks, reads [...] rows, skips {...} blocks, and turns each finished row
		/// with a URL into one history entry.
		/// </summary>
		private static void GetHistoryFirefox(List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(BookmarkType.Firefox_Html);
			if (paths != null)
			{

				bool isCopied = false;
				string path;
				foreach (string src in paths)
				{
					path = FileTool.CopyLockedFile(src, "firefox", ref isCopied);

					using (StreamReader sr = new StreamReader(path))
					{
						// Files without the Mork header line are skipped; for those that have it,
						// the following six lines are skipped before parsing.
						if (sr.ReadLine().StartsWith("// <!-- <mdb:mork"))
						{
							for (int i = 0; i < 6; i++) sr.ReadLine();

							List<string> table = new List<string>();
							int mode = 0;
							bool hasTable = false, isTitle = false, isFirst = true;
							string tableBuffer = "", column = "", id = "", pageTitle = "", pageURL = "", pageDate = "", line;
							int lineLength, index0, index2;

							while ((line = sr.ReadLine()) != null)
							{
								if (line.Length == 0 || line.StartsWith("@$$")) continue;

								// A line continuing a backslash-wrapped value keeps its leading
								// whitespace; other lines are trimmed.
								if (isFirst) line = line.TrimStart(null);

								for (lineLength = line.Length, index0 = -1, index2 = 0; ++index0 < lineLength; )
								{
									switch (line[index0])
									{

										case '<':
											if (0 == mode) mode = 1;
											break;

										case '>':
											if (1 == mode) mode = 0;
											break;

										case '{':
											if (0 == mode) mode = 7;
											break;

										case '}':
											if (7 == mode) mode = 0;
											break;

										case '(':
											if (1 == mode)
											{
												index2 = index0 + 1;
												mode = 2;
											}
											else if (3 == mode)
											{
												mode = 4;
											}
											break;

										case ')':
											if (2 == mode)
											{
												// A ')' preceded by a backslash is escaped and does
												// not end the dictionary value.
												if (index0 <= 0 || line[index0 - 1] != '\\')
												{
													table.Add(tableBuffer + line.Substring(index2, index0 - index2));
													tableBuffer = "";
													mode = 1;
												}
											}
											else if (6 == mode)
											{
												id = line.Substring(index2, index0 - index2);
												switch (column)
												{
													// Each cell's column id picks the row field it
													// fills; one column id only sets isTitle, and a row
													// with it set is not added.
													case "82": pageURL = GetHistoryTableFirefox(table, id, hasTable); break;
													case "84": pageDate = GetHistoryTableFirefox(table, id, hasTable); break;
													case "87": pageTitle = GetHistoryTableFirefox(table, id, hasTable); break;
													case "89": isTitle = true; break;
												}
												mode = 3;
											}
											break;

										case '[':
											if (0 == mode)
											{
												pageURL = pageTitle = pageDate = "";
												isTitle = false;
												mode = 3;
											}
											break;

										case ']':
											if (3 == mode)
											{
												if (!isTitle && pageURL.Length > 0)
													AddHistory(buffer, command, GetHistoryTitleFirefox(pageTitle), Constants.GetMenuTitle(CommandType.HistoryFirefox), pageURL, FavTool.DateTimeFromFirefox(pageDate.Substring(0, 10)));
												mode = 0;
											}
											break;

										case '^':
											if (4 == mode)
											{
												index2 = index0 + 1;
												mode = 5;
											}
											else if (5 == mode)
											{
												// After '^' the cell holds a dictionary reference to
												// look up, while after '=' it holds the literal
												// value; hasTable records which form was used.
												column = line.Substring(index2, index0 - index2);
												index2 = index0 + 1;
												hasTable = true;
												mode = 6;
											}
											break;

										case '=':
											if (5 == mode)
											{
												column = line.Substring(index2, index0 - index2);
												index2 = index0 + 1;
												hasTable = false;
												mode = 6;
											}
											break;
									}
								}
								isFirst = true;
								// A dictionary value still open at line end is carried into
								// tableBuffer. A trailing backslash marks a continuation and is
								// left out of the copied text.
								if (2 == mode && index2 < lineLength - 1)
								{
									if (line.EndsWith(@"\"))
									{
										isFirst = false;
										lineLength--;
									}
									tableBuffer += line.Substring(index2, lineLength - index2);
								}
							}
						}
						sr.Close();
					}

					if (isCopied) File.Delete(path);
				}
			}
		}

		/// <summary>
		/// Looks up a dictionary reference by its 'id=' prefix and returns '' when the id is not
		/// found; a literal cell value is returned unchanged.
		/// </summary>
		private static String GetHistoryTableFirefox(List<String> inTable, String inID, Boolean hasTable)
		{
			if (hasTable)
			{
				foreach (String row in inTable)
				{
					if (row.StartsWith(inID + "=")) return row.Substring(inID.Length + 1);
				}
				return "";
			}

			return inID;
		}

		/// <summary>
		/// Turns an encoded title into bytes, where '$XX' is one hex byte, a backslash takes the
		/// next character literally, and any other character is used as a byte, then decodes the
		/// bytes as UTF-16 little-endian. For example 'A$00' gives bytes 0x41, 0x00, which decode
		/// to 'A'. Each character yields at most one byte, so the buffer length is enough.
		/// </summary>
		private static string GetHistoryTitleFirefox(string inTitle)
		{
			if (inTitle.Length > 0)
			{
				int count = inTitle.Length;
				byte[] buffer = new byte[count];
				int i = -1, j = 0;

				while (++i < count)
				{
					switch (inTitle[i])
					{
						case '$':
							buffer[j++] = byte.Parse(inTitle.Substring(i + 1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
							i += 2;
							continue;

						case '\\':
							if (i < count - 1) i++;
							break;
					}

					buffer[j++] = (byte)inTitle[i];
				}
				return Encoding.Unicode.GetString(buffer, 0, j);
			}

			return inTitle;
		}

		/// <summary>
		/// Reads SQLite places databases: each visit row is joined to its place by a separate
		/// query, so every visit becomes its own entry.
		/// </summary>
		private static void GetHistoryFirefox3(List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(BookmarkType.Firefox_SQLite);
			if (paths != null)
			{

				bool isCopied = false;
				string path;
				foreach (string src in paths)
				{
					path = FileTool.CopyLockedFile(src, "firefox", ref isCopied);

					using (SQLiteConnection sqlcn = new SQLiteConnection("Data Source=" + path))
					{
						sqlcn.Open();
						using (SQLiteCommand cmd = sqlcn.CreateCommand())
						{
							cmd.CommandText = "SELECT visit_type,place_id,visit_date FROM moz_historyvisits";
							using (SQLiteDataReader sdr = cmd.ExecuteReader())
							{
								while (sdr.Read())
								{
									// A null visit type reads as 4 and so falls in the skipped
									// range.
									int type = SQLiteTool.GetInt32(sdr, 0, 4);
									if (type >= 4 && type <= 6) continue;

									String[] row;
									row = SQLiteTool.ReadStrings(sqlcn, string.Format("SELECT title,url FROM moz_places WHERE id={0} AND title IS NOT NULL", SQLiteTool.GetInt32(sdr, 1, -1)), 2);
									if (null != row) AddHistory(buffer, command, row[0], Constants.GetMenuTitle(CommandType.HistoryFirefox), row[1], FavTool.DateTimeFromFirefox3(SQLiteTool.GetInt64(sdr, 2, -1)));
								}
							}
						}
					}

					if (isCopied) File.Delete(path);
				}
			}
		}

		/// <summary>
		/// Reads old Opera history as four-line records; the fourth line completes a record and
		/// resets the state, and its own text is not used.
		/// </summary>
		private static void GetHistoryOpera(List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(BookmarkType.OperaB);
			if (paths != null)
			{
				foreach (string path in paths)
				{
					using (StreamReader sr = new StreamReader(path))
					{
						int state = 0;
						string theDate = "", theURL = "", theTitle = "", line;

						while ((line = sr.ReadLine()) != null)
						{
							switch (++state)
							{
								case 1: theTitle = line; break;
								case 2: theURL = line; break;
								case 3: theDate = FavTool.DateTimeFromFirefox(line); break;
								case 4: AddHistory(buffer, command, theTitle, Constants.GetMenuTitle(CommandType.HistoryOpera), theURL, theDate); theTitle = theURL = theDate = ""; state = 0; break;
							}
						}
						sr.Close();
					}
				}
			}
		}

		/// <summary>
		/// Reads Chromium-style History databases. The bookmark type picks the tag passed to the
		/// locked-file copy and the menu title shown as each entry's comment.
		/// </summary>
		private static void GetHistoryChrome(BookmarkType bmType, List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(bmType);
			if (paths != null)
			{

				string path;
				bool isCopied = false;
				string tag;
				CommandType cmType;

				switch (bmType)
				{
					case BookmarkType.Opera25B: tag = "opera"; cmType = CommandType.HistoryOpera; break;
					case BookmarkType.Vivaldi: tag = "vivaldi"; cmType = CommandType.HistoryVivaldi; break;
					case BookmarkType.Brave: tag = "brave"; cmType = CommandType.HistoryBrave; break;
					case BookmarkType.Edge: tag = "msedge"; cmType = CommandType.HistoryEdge; break;
					default: tag = "chrome"; cmType = CommandType.HistoryChrome; break;
				}

				foreach (string src in paths)
				{
					path = FileTool.CopyLockedFile(src, tag, ref isCopied);

					using (SQLiteConnection sqlcn = new SQLiteConnection("Data Source=" + path))
					{
						sqlcn.Open();
						using (SQLiteCommand cmd = sqlcn.CreateCommand())
						{
							cmd.CommandText = "SELECT url,visit_time FROM visits";
							using (SQLiteDataReader sdr = cmd.ExecuteReader())
							{
								while (sdr.Read())
								{
									string[] row;
									// Each visit's url column is used as the id into the urls
									// table; entries without a title, or whose URL starts with
									// 'chrome', are left out.
									row = SQLiteTool.ReadStrings(sqlcn, string.Format("SELECT url,title FROM urls WHERE id={0} AND title<>''", SQLiteTool.GetInt32(sdr, 0, -1)), 2);
									if (null != row && !row[0].StartsWith("chrome")) AddHistory(buffer, command, row[1], Constants.GetMenuTitle(cmType), row[0], FavTool.DateTimeFromChrome(SQLiteTool.GetInt64(sdr, 1, 0)));
								}
							}
						}
					}

					if (isCopied) File.Delete(path);
				}
			}
		}


		private static void GetHistoryLunascape(List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(BookmarkType.Lunascape);
			if (paths != null)
			{
				foreach (string path in paths)
				{
					// The Lunascape loader reports each entry through the callback, which adds it
					// like any other visit.
					FavReader.LoadLunascapeHistory(path,
						delegate (string inTitle, string inURL, string inDate)
						{
							AddHistory(buffer, command, inTitle, Constants.GetMenuTitle(CommandType.HistoryLunascape), inURL, inDate);
						});
				}
			}
		}

		/// <summary>
		/// Reads Sleipnir3 JSON history as an array of objects with uri, name and lastvisit. An
		/// exception anywhere stops reading the remaining files and is logged.
		/// </summary>
		private static void GetHistorySleipnir3(List<FavNode> buffer, CommandType command)
		{
			string[] paths = GetHistoryPath(BookmarkType.Sleipnir3);
			if (paths != null)
			{
				try
				{
					foreach (string path in paths)
					{
						JsonData jd = JsonTool.LoadObject(path);
						if (jd == null) continue;
						foreach (JsonData row in jd)
						{
							string url = (string)row["uri"];
							if (!url.Contains("://") || url.StartsWith("chrome://")) continue;
							string title = (string)row["name"];
							string vtime = FavTool.DateTimeFromFirefox(row["lastvisit"].ToString());
							AddHistory(buffer, command, title, Constants.GetMenuTitle(CommandType.HistorySleipnir3), url, vtime);
						}
					}
				}
				catch (Exception e)
				{
					FileTool.RecordAndDispError(e);
				}
			}
		}

		
		#endregion
	}
}
