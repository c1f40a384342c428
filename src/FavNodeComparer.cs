/*
 * Orders FavNode values by a chosen column and direction, where column -1 with SortOrder.None
 * means no ordering. The Column setter flips direction when the same column is chosen again, and
 * SetAbsolute parses a stored setting in either a key=direction form or a signed legacy number.
 * Compare picks the field for the column and compares text case-insensitively. When the two node
 * types differ it falls back to comparing the types instead: always for the name and path columns,
 * and for the date columns only when the category flag is set. The result is negated for
 * descending order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace iCBM3
{
	//===================================================================================================
	// ノード比較用クラス
	//===================================================================================================
	public class FavNodeComparer : IComparer<FavNode>
	{
		//-----------------------------------------------------------------------------------------------
		// メンバ
		//-----------------------------------------------------------------------------------------------
		private int column;
		private SortOrder order;
		/// <summary>
		/// CaseInsensitiveComparer uses the current culture and orders a null string before any
		/// other value.
		/// </summary>
		private CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();
		/// <summary>
		/// When true, the date columns also group nodes by type before comparing dates; the name
		/// and path columns always do.
		/// </summary>
		private bool category;
		//-----------------------------------------------------------------------------------------------
		// コンストラクタ
		//-----------------------------------------------------------------------------------------------
		public FavNodeComparer()
		{
			Reset();
		}
		public FavNodeComparer(int inCol, SortOrder inOrder, bool inCategory)
		{
			column = inCol;
			order = inOrder;
			category = inCategory;
		}
		public FavNodeComparer(int inCol, SortOrder inOrder) : this(inCol, inOrder, false)
		{
		}
		//-----------------------------------------------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------------------------------------------
		public int Column
		{
			get
			{
				return column;
			}
			set
			{
				// Choosing the current column again flips the direction, and from None the flip
				// gives Ascending.
				if (column == value){
					order = order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
				}else{
					column = value;
					// A newly chosen column starts descending for modified (1) and visited (2) and
					// ascending for the rest.
					order  = (column == 1 || column == 2) ? SortOrder.Descending : SortOrder.Ascending;
				}
			}
		}
		public SortOrder Order
		{
			get
			{
				return order;
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 無視
		//-----------------------------------------------------------------------------------------------
		public void Reset()
		{
			column   = -1;
			order    = SortOrder.None;
			category = false;
		}
		//-----------------------------------------------------------------------------------------------
		// 絶対パスから設定
		//-----------------------------------------------------------------------------------------------
		public void SetAbsolute(string inExp)
		{
			// An empty setting turns sorting off. Settings of one or two characters are read as
			// legacy numbers, and longer ones as key=direction.
			if(inExp.Length == 0){
				Reset();
				return;
			}
			if(inExp.Length > 2){
				// 通常指定
				string[] list = TextTool.Split(inExp, "=");
				// Any other part count resets the sort entirely.
				if (list.Length == 2){
					// title, url, added, visited, modified
					column = 0;		// title
					switch(list[0].Trim()){
						case "title":
						case "タイトル":
							column = 0;
							break;
						case "更新":
						case "modified":
						case "更新日時":
							column = 1;
							break;
						case "visited":
						case "訪問":
						case "訪問日時":
							column = 2;
							break;
						case "alias":
						case "url":
						case "path":
							column = 3;
							break;
						case "added":
						case "作成":
						case "作成日時":
							column = 4;
							break;
					}
					list[1] = list[1].Trim();
					// Only up or 昇順 give ascending order; any other text, including an empty one,
					// sorts descending.
					order = ((list[1] == "up" || list[1] == "昇順") ? SortOrder.Ascending : SortOrder.Descending);
				}else{
					Reset();
				}
			}else{
				// レガシー指定
				int num;
				// The legacy value is a signed one-based column: 3 gives column 2 ascending, and
				// -2 gives column 1 descending. Unparsable text counts as 1, which is title
				// ascending, and 0 gives column -1, under which every pair compares equal.
				if (!int.TryParse(inExp, out num)) num = 1;
				order = (num > 0 ? SortOrder.Ascending : SortOrder.Descending);
				column = Math.Abs(num) - 1;
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 比較
		//-----------------------------------------------------------------------------------------------
		int IComparer<FavNode>.Compare(FavNode inNodeX, FavNode inNodeY)
		{
			int ret = 0;
			// With no order set, every pair compares equal.
			if (order != SortOrder.None){
				FavType type1 = inNodeX.type;
				FavType type2 = inNodeY.type;
				switch(column){
					case 0:	// 名前
						if(type1 != type2){
							ret = CompareCategory(inNodeX, inNodeY);
						}else{
							ret = comparer.Compare(inNodeX.title, inNodeY.title);
						}
						break;
					case 1:	// 更新日時
						if (category && type1 != type2){
							ret = CompareCategory(inNodeX, inNodeY);
						}else{
							ret = comparer.Compare(inNodeX.modified, inNodeY.modified);
						}
						break;
					case 2:	// 訪問日時
						if (category && type1 != type2){
							ret = CompareCategory(inNodeX, inNodeY);
						}else{
							ret = comparer.Compare(inNodeX.visited, inNodeY.visited);
						}
						break;
					case 3:	// フルパス
						if (type1 != type2){
							ret = CompareCategory(inNodeX, inNodeY);
						}else{
							// Within one type, items, apps and aliases compare by url and feeds by
							// rss, while other types compare equal.
							switch(type1){
								case FavType.Item:
								case FavType.App:
								case FavType.Alias:
									ret = comparer.Compare(inNodeX.url, inNodeY.url);
									break;
								case FavType.Feed:
									ret = comparer.Compare(inNodeX.rss, inNodeY.rss);
									break;
								default:
									ret = 0;
									break;
							}
						}
						break;
					case 4: // 新規日時
						if (category && type1 != type2){
							ret = CompareCategory(inNodeX, inNodeY);
						}else{
							ret = comparer.Compare(inNodeX.added, inNodeY.added);
						}
						break;
					case 5: // 状態
						// A Recent node ranks after any other status in ascending order and first
						// in descending order. Any other status difference, or equal statuses,
						// falls through to the modified comparison, including its category check.
						if(inNodeX.status != inNodeY.status){
							if(inNodeX.status == FavStatus.Recent){
								ret = 1;
							}else if (inNodeY.status == FavStatus.Recent){
								ret = -1;
							}else{
								goto case 1;
							}
						}else{
							goto case 1;
						}
						break;
				}
				// The negation also applies to type differences, so the grouping by type reverses
				// as well.
				if (ret != 0 && order == SortOrder.Descending){
					ret = -ret;
				}
			}
			return ret;
		}
		//-----------------------------------------------------------------------------------------------
		// カテゴリ比較
		//-----------------------------------------------------------------------------------------------
		private int CompareCategory(FavNode inNodeX, FavNode inNodeY)
		{
			// Only the sign matters: the node whose FavType value is lower sorts first in
			// ascending order.
			return inNodeX.type - inNodeY.type;
		}
	};
}
