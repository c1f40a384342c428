/*
 * Runs a bulk text rewrite over an array of bookmark nodes. The nodes appear as checkable rows in
 * LV1, single rules sit in LV2, and batch rules sit in LV3; a batch template lists single-rule
 * names one per line. Selecting a row loads its parameter object into the shared editor controls,
 * and edits flow straight back into that same object through OnContentChanged, with the block flag
 * guarding the moment while the editor is being filled. Convert applies the current rule or batch
 * to the checked live nodes in place, refreshes LV1 and raises DoPostAction. Restore writes fields
 * back from the snapshot taken in LoadFavNodes. The rule lists are written back to PrefTool only
 * by SaveAndClose, and only for a list whose edited flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace iCBM3 {
	/// <summary>
	/// テキストコンバーターウインドウ [tag:TextConverterWindow]
	/// </summary>
	public class TextConverterWindow : Form {
		/// <summary>
		/// Each entry serves both as the menu label and as the text the menu inserts into T2,
		/// because the same array is passed twice.
		/// </summary>
		string[] Elements = new string[] { "[タイトル]", "[コメント]", "[url]", "[rss]", "[作成日時]", "[更新日時]", "[訪問日時]", "[num:001]" };

		/// <summary>
		/// Screen bounds of the main window; OnWindowShown centres this dialog over them.
		/// </summary>
		Rectangle mRect;						// メインウインドウの位置
		/// <summary>
		/// Live nodes that Convert and Restore edit in place; row i of LV1 describes mNodes[i], as
		/// LoadFavNodes builds both in the same loop.
		/// </summary>
		FavNode[] mNodes;                       // メインのお気に入り
		/// <summary>
		/// Filled only in LoadFavNodes, so undo returns the nodes to their state at load time, not
		/// to their state before the last Convert.
		/// </summary>
		FavNode[] rNodes;						// 変換前のお気に入り

		/// <summary>
		/// The row whose parameter the editor shows; SelectListItem returns early for this same
		/// row, so code that must force a reload sets this to null first.
		/// </summary>
		ListViewItem nowListItem;                       // 現在選択しているコンバータ
		TextConverterParameter nowSingleParameter;      // 現在選択しているシングル変換
		CopyParameter nowBatchParameter;                // 現在選択しているバッチ変換
		/// <summary>
		/// Set on mouse down and read on mouse up, so only a single click changes the current rule.
		/// </summary>
		int clicks;                                     // 1:シングルクリック, 2:ダブルクリック

		/// <summary>
		/// True while SelectListItem fills the editor, so the change events raised by that filling
		/// are neither written back into the parameter nor counted as edits.
		/// </summary>
		bool block;                                     // 内容変更を無視
		/// <summary>
		/// SaveAndClose copies LV2 back into PrefTool.single_converters only when this is set.
		/// </summary>
		bool edited2;                                   // シングル変換リストが変更された
		/// <summary>
		/// SaveAndClose copies LV3 back into PrefTool.batch_converters only when this is set.
		/// </summary>
		bool edited3;                                   // バッチ変換リストが変更された

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inNodes">お気に入りノード</param>
		/// <param name="rect">メインウインドウの位置</param>
		public TextConverterWindow(FavNode[] inNodes, Rectangle rect) {
			InitializeComponent();

			// コンポーネント初期化
			LV1.Font = LV2.Font = LV3.Font = T1.Font = T2.Font = T3.Font = T4.Font = T5.Font = M1.Font = new Font("ＭＳ ゴシック", 9.75f);
			GB1.Font = GB2.Font = GB3.Font = new Font(Font, FontStyle.Bold);
			LV1.SmallImageList = ImageList32.IconList;

			// 出力先リスト
			M1.Items.Add("タイトル");
			M1.Items.Add("コメント");
			M1.Items.Add("URL, Path, Alias");
			M1.Items.Add("RSS, Atom, Podcast");

			// 入力メニュー
			T2.ContextMenuStrip = new ConverterContextMenuStrip(T2, Elements, Elements);

			// 検索メニュー
			T3.ContextMenuStrip = new SearchContextMenuStrip(T3, MenuType.ConvSearch);
			T4.ContextMenuStrip = new SearchContextMenuStrip(T4, MenuType.Replace);

			// 整形メニュー
			T5.ContextMenuStrip = new ConverterContextMenuStrip(T5,
				new string[] { "p　HTMLテキストを平文化", "P　平文テキストをHTML化", "h　HTMLエンコード", "H　HTMLデコード", "u　URLエンコード", "U　URLデコード", "e　マクロ引数用のエスケープ", "r　無駄な改行除去", "t　トリミング", "(開始,長さ)　要素文字列の指定箇所を取得" },
				new string[] { @"p", @"P", @"h", @"H", @"u", @"U", @"e", @"r", @"t", @"(開始,長さ)" });

			// 初期値
			C2.Checked = PrefTool.converter_close_win;
			block = edited2 = edited3 = false;
			nowListItem = null;
			nowSingleParameter = null;
			nowBatchParameter = null;
			// No rule is current yet, so the editor fields start disabled.
			EnableControls(false);
			mRect = rect;

			// Fills LV1 and takes the undo snapshot before the window is shown.
			LoadFavNodes(inNodes);
		}

		/// <summary>
		/// お気に入り一覧を再読み込み
		/// </summary>
		/// <param name="inNodes">お気に入り</param>
		public void LoadFavNodes(FavNode[] inNodes) {
			// Can be called again on an open window: it resets the rows, the snapshot and the undo
			// button, but leaves the rule lists and the editor as they are.
			mNodes = inNodes;
			rNodes = new FavNode[mNodes.Length];

			LV1.BeginUpdate();
			LV1.Items.Clear();
			for (int i = 0; i < mNodes.Length; i++) {
				// お気に入り
				rNodes[i] = FavTool.Copy(mNodes[i]);

				// リスト
				LV1.Items.Add(new ListViewItem(new string[] { mNodes[i].title, mNodes[i].comment, mNodes[i].url, mNodes[i].rss }, ImageList32.GetIconIndex(mNodes[i])) { Checked = true });
			}
			LV1.EndUpdate();

			DispMessage(string.Format("{0} 項目を読み込みました", mNodes.Length), Color.Black);
			// Nothing has been converted against the new snapshot yet, so undo starts disabled.
			GB2.Enabled = false;
		}

		// === 初期化処理 =============================================================================

		/// <summary>ウインドウ初期位置設定と変換コンポーネントの復元</summary>
		void OnWindowShown(object sender, EventArgs e) {
			// Centres on the main window. For bounds (100,100) of size 1000×800 and a 780×600
			// dialog, the location is (100+110, 100+100) = (210, 200).
			Location = new Point(mRect.X + (mRect.Width - Width) / 2, mRect.Y + (mRect.Height - Height) / 2);

			// シングル変換リストの復元
			LV2.BeginUpdate();
			foreach (TextConverterParameter par in PrefTool.single_converters) {
				// SaveAndClose replaces PrefTool.single_converters with these item tags only when
				// edited2 is set.
				AddListItem(par.Copy());
			}
			LV2.EndUpdate();

			// バッチ変換リストの復元
			LV3.BeginUpdate();
			foreach (CopyParameter par in PrefTool.batch_converters) {
				AddListItem(par.Copy());
			}
			LV3.EndUpdate();

			// 最後に選択されていたリスト
			ListViewEx lv = (PrefTool.converter_last_listview == 0) ? LV2 : LV3;

			// シングル変換リストの最後に選択されていたインデックス
			if (PrefTool.converter_last_index1 != null) {
				foreach (int index in PrefTool.converter_last_index1) {
					// Stored indices outside the current list are ignored, for example index 7
					// when only 5 rules remain.
					if (index >= 0 && index < LV2.Items.Count) { LV2.Items[index].Selected = true; }
				}
				if (LV2.SelectedItems.Count > 0) { LV2.SelectedItems[0].EnsureVisible(); }						// 可視化
				// Only the last active list loads its rule into the editor; the other list keeps
				// its selection highlighted without becoming current.
				if (lv == LV2) { SelectListItem(lv); }
			}

			// バッチ変換リストの最後に選択されていたインデックス
			if (PrefTool.converter_last_index2 != null) {
				foreach (int index in PrefTool.converter_last_index2) {
					if (index >= 0 && index < LV3.Items.Count) { LV3.Items[index].Selected = true; }
				}
				if (LV3.SelectedItems.Count > 0) { LV3.SelectedItems[0].EnsureVisible(); }						// 可視化
				if (lv == LV3) { SelectListItem(lv); }
			}

			lv.Focus();
		}

		/// <summary>ウインドウを閉じたあとメインウインドウを復元</summary>
		void OnWindowClosing(object sender, FormClosingEventArgs e) {
			RestoreMainWindow();                        // メインウインドウを復元
		}

		/// <summary>ボタンクリック</summary>
		void OnButtonClick(object sender, EventArgs e) {
			// Ignores clicks, and C1 check changes, raised while the editor is being filled.
			if (block) { return; }

			switch (((Control)sender).Name) {
			case "BTN_SINGLE_NEW":
				// Inserted below the first selected single rule and made current, so T1 then edits
				// its name.
				InsertListItem(new TextConverterParameter("新規シングル変換"));
				T1.Focus();
				break;
			case "BTN_ALL_DUPLICATE":
				// Duplicates whichever rule is current; the copy goes into the same list just
				// below the selected row.
				if (nowSingleParameter != null) {
					TextConverterParameter par = nowSingleParameter.Copy();
					par.name = "[複製]" + par.name;
					InsertListItem(par);
				} else if (nowBatchParameter != null) {
					CopyParameter par = nowBatchParameter.Copy();
					par.name = "[複製]" + par.name;
					InsertListItem(par);
				}
				T1.Focus();
				break;
			case "BTN_SINGLE_DEL":
				RemoveListItems(LV2);
				edited2 = true;
				break;
			case "BTN_SINGLE_UP":
				// -1 moves the selected single rules up one row, and 1 moves them down.
				MoveListItems(LV2, -1);
				edited2 = true;
				break;
			case "BTN_SINGLE_DOWN":
				MoveListItems(LV2, 1);
				edited2 = true;
				break;
			case "BTN_BATCH_DEL":
				RemoveListItems(LV3);
				edited3 = true;
				break;
			case "BTN_BATCH_UP":
				MoveListItems(LV3, -1);
				edited3 = true;
				break;
			case "BTN_BATCH_DOWN":
				MoveListItems(LV3, 1);
				edited3 = true;
				break;
			case "BTN_BATCH_NEW":
			case "BTN_BATCH_ADD":
				// Collects the names of the selected single rules, one per line, in selection
				// order.
				StringBuilder sb = new StringBuilder();
				foreach (ListViewItem item in LV2.SelectedItems) {
					TextConverterParameter par = (TextConverterParameter)item.Tag;
					sb.AppendLine(par.name);
				}

				if (((Control)sender).Name == "BTN_BATCH_NEW") {
					// 新規作成
					InsertListItem(new CopyParameter("新規バッチ変換", sb.ToString().Trim()));
				} else {
					// 追記
					ListViewItem item = LV3.SelectedItems[0];
					CopyParameter par = (CopyParameter)item.Tag;
					// The appended text keeps its trailing line break: template X plus A and B
					// becomes X, A and B on three lines followed by an empty line, which Convert
					// skips.
					par.template += "\r\n" + sb.ToString();
					// Clearing nowListItem makes SelectListItem reload T2 even when this row is
					// already current.
					nowListItem = null;
					SelectListItemEnsureVisible(LV3, item);
					edited3 = true;
				}
				T1.Focus();
				break;
			case "BTN_IMPORT":
				Import();
				break;
			case "BTN_EXPORT":
				Export();
				break;
			case "C1":
				// Checking C1 disables and empties T2. When T2 had text, emptying it raises T2's
				// TextChanged, which stores an empty input before the C1 case below stores bind.
				T2.Enabled = !C1.Checked;
				if (C1.Checked) { T2.Text = ""; }
				OnContentChanged(C1, EventArgs.Empty);
				break;
			}
		}

		// === 内容変更 ==============================================================================

		/// <summary>コントロールの内容変更</summary>
		void OnContentChanged(object sender, EventArgs e) {
			if (block) { return; }

			switch (((Control)sender).Name) {
			case "T1":
				// Renaming also relabels the list row. Batch templates refer to rules by name and
				// are not updated here, so Convert no longer finds a renamed single rule in
				// batches that list its old name.
				nowListItem.Text = T1.Text;
				if (nowSingleParameter != null) {
					nowSingleParameter.name = T1.Text;
				} else if (nowBatchParameter != null) {
					nowBatchParameter.name = T1.Text;
					// A batch change sets edited3 and returns, so edited2 stays unchanged.
					edited3 = true;
					return;
				} else {
					return;
				}
				break;
			case "M1":
				// SelectedIndex is 0 for title, 1 for comment, 2 for URL/path/alias and 3 for
				// RSS/Atom/Podcast, the order in which the constructor fills M1.
				nowSingleParameter.output = M1.SelectedIndex;
				break;
			case "T2":
				// In batch layout T2 holds the member list instead of a single rule's input.
				if (nowSingleParameter != null) {
					nowSingleParameter.input = T2.Text;
				} else if (nowBatchParameter != null) {
					nowBatchParameter.template = T2.Text;
					edited3 = true;
					return;
				} else {
					return;
				}
				break;
			case "T3":
				nowSingleParameter.search = T3.Text;
				break;
			case "T4":
				nowSingleParameter.replace = T4.Text;
				break;
			case "T5":
				nowSingleParameter.function = T5.Text;
				break;
			case "C1":
				nowSingleParameter.bind = C1.Checked;
				// The input is stored again because checking C1 has just emptied T2.
				nowSingleParameter.input = T2.Text;
				break;
			}
			// Reached only for single-rule changes; every batch change returns earlier.
			edited2 = true;
		}

		// === リスト操作 ==============================================================================

		/// <summary>マウスダウンでクリック数を記録</summary>
		void OnListMouseDown(object sender, MouseEventArgs e) {
			// e.Clicks is 2 on the second press of a double click, so the mouse up that follows it
			// is ignored.
			clicks = e.Clicks;
		}

		/// <summary>シングルクリックでリストを選択</summary>
		void OnListMouseUp(object sender, MouseEventArgs e) {
			if (clicks == 1) { SelectListItem((ListViewEx)sender); }
		}

		/// <summary>リストを選択</summary>
		void OnListKeyUp(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
			case Keys.PageUp:
			case Keys.PageDown:
			case Keys.End:
			case Keys.Home:
			case Keys.Up:
			case Keys.Down:
				// Keys that move the focused row reload the editor from the new selection once the
				// key is released.
				SelectListItem((ListViewEx)sender);
				break;
			}
		}

		// === リスト操作 ==============================================================================

		void SelectListItemEnsureVisible(ListViewEx lv, int index) {
			// MultiSelect is off while the row is selected, so that row is taken as a single
			// selection; it is turned back on afterwards.
			lv.MultiSelect = false;
			if (index >= 0 && index < lv.Items.Count) {
				ListViewItem item = lv.Items[index];
				item.Selected = true;
				item.EnsureVisible();
				SelectListItem(lv, item);
			} else {
				// An out-of-range index, such as the one left after deleting the last rows, clears
				// the editor.
				SelectListItem(lv, null);
			}
			lv.MultiSelect = true;
		}

		/// <summary>リスト項目を選択</summary>
		void SelectListItem(ListViewEx lv) {
			// With several rows selected, the first in SelectedItems becomes current.
			SelectListItem(lv, lv.SelectedItems.Count > 0 ? lv.SelectedItems[0] : null);
		}

		/// <summary>リスト項目を選択</summary>
		void SelectListItem(ListViewEx lv, ListViewItem item) {
			// The same row needs no reload, since edits already flow straight into its parameter.
			if (item == nowListItem) { return; }

			block = true;
			// After this call only one of the two current parameters is non-null, and
			// OnContentChanged and Convert choose the single or batch path from which one it is.
			if (lv == LV2) {
				nowSingleParameter = (item != null) ? (TextConverterParameter)item.Tag : null;
				SetParameters(nowSingleParameter);
				nowBatchParameter = null;
			} else {
				nowBatchParameter = (item != null) ? (CopyParameter)item.Tag : null;
				SetParameters(nowBatchParameter);
				nowSingleParameter = null;
			}
			nowListItem = item;
			block = false;
		}

		void SelectListItemEnsureVisible(ListViewEx lv, ListViewItem item) {
			lv.MultiSelect = false;
			if (item != null) { item.Selected = true; }
			SelectListItem(lv, item);
			lv.MultiSelect = true;
		}

		// === コントロール ==============================================================================

		/// <summary>シングル変換パラメータをコントロールにセット</summary>
		/// <param name="inPar">シングル変換パラメータ</param>
		void SetParameters(TextConverterParameter inPar) {
			// The layout is switched before the controls are filled.
			LayoutControls(false);
			if (inPar != null) {
				T1.Text = inPar.name;
				M1.SelectedIndex = inPar.output;
				C1.Checked = inPar.bind;
				// A bind rule shows an empty T2, and EnableControls then disables it because C1 is
				// checked.
				T2.Text = C1.Checked ? "" : inPar.input;
				T3.Text = inPar.search;
				T4.Text = inPar.replace;
				T5.Text = inPar.function;
			} else {
				// -1 leaves the output box with no selection when no rule is current.
				M1.SelectedIndex = -1;
				C1.Checked = false;
				T1.Text = T2.Text = T3.Text = T4.Text = T5.Text = "";
			}
			EnableControls(false);
		}

		/// <summary>バッチ変換パラメータをコントロールにセット</summary>
		/// <param name="inPar">バッチ変換パラメータ</param>
		void SetParameters(CopyParameter inPar) {
			LayoutControls(true);
			if (inPar != null) {
				T1.Text = inPar.name;
				T2.Text = inPar.template;
			} else {
				T1.Text = T2.Text = "";
			}
			EnableControls(true);
		}

		void LayoutControls(bool b) {
			// true selects the batch layout, which hides the output, bind, search, replace and
			// format controls.
			L3.Visible = L4.Visible = L5.Visible = L6.Visible = M1.Visible = C1.Visible = T3.Visible = T4.Visible = T5.Visible = !b;
			if (b) {
				L2.Text = "メンバ";
				// Batch layout moves T2 up into the output row and stretches it to 210 pixels high
				// for the member list.
				T2.Location = new Point(48, 85);
				T2.Size = new Size(320, 210);
			} else {
				L2.Text = "出力";
				T2.Location = new Point(48, 111);
				T2.Size = new Size(320, 50);
			}
		}

		/// <summary>コンポーネントの有効無効を制御</summary>
		/// <param name="b">バッチ変換なら true</param>
		void EnableControls(bool b) {
			// Both selections are read at once, so the list buttons follow their own list no
			// matter which kind of rule is current.
			bool enable2 = LV2.SelectedItems.Count > 0, enable3 = LV3.SelectedItems.Count > 0;
			BTN_SINGLE_DEL.Enabled = BTN_SINGLE_UP.Enabled = BTN_SINGLE_DOWN.Enabled = BTN_BATCH_NEW.Enabled = enable2;
			BTN_BATCH_DEL.Enabled = BTN_BATCH_UP.Enabled = BTN_BATCH_DOWN.Enabled = enable3;
			// Appending to a batch needs at least one selected single rule and a selected batch.
			BTN_BATCH_ADD.Enabled = enable2 && enable3;
			if (b) {
				BTN_ALL_DUPLICATE.Enabled = T1.Enabled = M1.Enabled = T2.Enabled = C1.Enabled = T3.Enabled = T4.Enabled = T5.Enabled = GB1.Enabled = enable3;
			} else {
				BTN_ALL_DUPLICATE.Enabled = T1.Enabled = M1.Enabled = C1.Enabled = T3.Enabled = T4.Enabled = T5.Enabled = GB1.Enabled = enable2;
				// T2 stays disabled for a single rule whose output equals its input.
				T2.Enabled = enable2 && !C1.Checked;
			}
		}

		/// <summary>リスト内の項目を移動</summary>
		void MoveListItems(ListView lv, int direction) {
			// The indices are copied out because the loop replaces items, which changes the
			// selection collection.
			int[] indices = new int[lv.SelectedIndices.Count];
			lv.SelectedIndices.CopyTo(indices, 0);
			// Moving down walks from the bottom, so each row swaps into a slot not yet processed.
			// With rows 2 and 3 selected among five, row 3 swaps with 4 first and then row 2 with
			// 3, and both stay selected.
			if (direction > 0) { Array.Reverse(indices); }

			// from is the row nearest the direction of the move; only that row is scrolled into
			// view.
			int from = indices[0];
			int to;											// 移動先
			int limit = lv.Items.Count - 1;					// リミット位置

			// 選択項目の移動
			lv.BeginUpdate();

			// 逆順だとできない
			foreach (int index in indices) {
				to = index + direction;
				// When the leading row is already at the edge the whole move stops, so selected
				// rows keep their spacing. Selecting rows 0 and 2 and moving up moves nothing.
				if (to < 0 || to > limit) { break; }
				// Rows are swapped through clones because a ListViewItem that already belongs to a
				// list cannot be placed at a second position.
				ListViewItem target = (ListViewItem)lv.Items[index].Clone();
				ListViewItem source = (ListViewItem)lv.Items[to].Clone();
				if (nowListItem == lv.Items[index]) { nowListItem = target; } else if (nowListItem == lv.Items[to]) { nowListItem = source; }
				lv.Items[index] = source;
				lv.Items[to] = target;
				lv.Items[to].Selected = true;
				if (index == from) { lv.Items[to].EnsureVisible(); }
			}

			lv.EndUpdate();
			lv.Focus();
		}

		/// <summary>選択項目を除去</summary>
		void RemoveListItems(ListViewEx lv) {
			// シングル変換でバッチ変換に登録されているものは除去しない
			if (lv == LV2) {
				// A single rule whose name appears anywhere in a batch template is deselected
				// instead of deleted. The test is a substring search, so rule A is also kept when
				// a template contains AB.
				ListView.SelectedListViewItemCollection items = lv.SelectedItems;
				int i = 0, rem2 = 0;
				while (i < items.Count) {
					ListViewItem item = items[i];
					TextConverterParameter par = (TextConverterParameter)item.Tag;
					bool found = false;
					foreach (ListViewItem item3 in LV3.Items) {
						CopyParameter par3 = (CopyParameter)item3.Tag;
						if (par3.template.Contains(par.name)) {
							found = true;
							break;
						}
					}
					if (found) {
						rem2++;
						// Deselecting drops the row from the live SelectedItems collection, so i
						// stays put and the next selected row moves into position i.
						item.Selected = false;
					} else {
						i++;
					}
				}
				if (rem2 > 0) { DispError(string.Format("{0}件はバッチ変換メンバなので削除しません", rem2)); }
			}

			// Nothing is left to delete, for example when every selected rule is a batch member.
			if (lv.SelectedItems.Count == 0) {
				lv.Focus();
				return;
			}

			// 削除実行
			int index2 = lv.SelectedItems[0].Index;
			lv.BeginUpdate();
			foreach (ListViewItem item in lv.SelectedItems) { item.Remove(); }
			lv.EndUpdate();

			lv.MultiSelect = false;
			SelectListItemEnsureVisible(lv, index2);
			lv.MultiSelect = true;

			lv.Focus();
		}

		/// <summary>リストに項目を追加（シングル変換、バッチ変換）</summary>
		/// <param name="inPar">パラメータ</param>
		/// <returns>作成したリストビューアイテム</returns>
		ListViewItem AddListItem(TextConverterParameter inPar) {
			ListViewItem item = new ListViewItem(inPar.name) { Tag = inPar };
			LV2.Items.Add(item);
			return item;
		}
		ListViewItem AddListItem(CopyParameter inPar) {
			ListViewItem item = new ListViewItem(inPar.name) { Tag = inPar };
			LV3.Items.Add(item);
			return item;
		}

		/// <summary>選択項目の下にリスト項目を挿入（シングルクリックから）</summary>
		/// <param name="lv">挿入先のリストビュー</param>
		/// <param name="inItem">挿入するリストビューアイテム</param>
		void InsertListItem(ListViewEx lv, ListViewItem inItem) {
			// A new row goes just below the first selected row, or at the end when the list is
			// empty or has no selection.
			if (lv.SelectedItems.Count > 0) {
				lv.Items.Insert(lv.SelectedItems[0].Index + 1, inItem);
			} else {
				lv.Items.Add(inItem);
			}
			SelectListItemEnsureVisible(lv, inItem.Index);
		}

		/// <summary>選択項目の下にシングル変換パラメータを挿入</summary>
		void InsertListItem(TextConverterParameter inPar) {
			ListViewItem item = new ListViewItem(inPar.name) { Tag = inPar };
			InsertListItem(LV2, item);
			edited2 = true;
		}

		/// <summary>選択項目の下にバッチ変換パラメータを挿入</summary>
		void InsertListItem(CopyParameter inPar) {
			ListViewItem item = new ListViewItem(inPar.name) { Tag = inPar };
			InsertListItem(LV3, item);
			edited3 = true;
		}

		// === インポートとエクスポート ==============================================================================

		/// <summary>変換リストをインポート</summary>
		void Import() {
			// A null path means the dialog was cancelled.
			string path = FileTool.MyOpenFileDialog("シングル/バッチ変換セットをインポート", FileDialogFolder.None, FileDialogFilter.XmlFiles);
			if (path != null) {
				try {
					XmlDocument doc = new XmlDocument();
					doc.Load(path);

					XmlElement root = doc.DocumentElement;

					List<TextConverterParameter> pars2 = new List<TextConverterParameter>();
					List<CopyParameter> pars3 = new List<CopyParameter>();
					// Fills both lists from the root element; either list may stay empty.
					PrefTool.Load(root, pars2, pars3);						// 文字列からデータを読む

					// シングル変換追加
					if (pars2.Count > 0) {
						string name;
						ListViewItem last = null, item;

						// 同名を除去
						int i = 0;
						LV2.BeginUpdate();

						// Existing rules that share a name with any imported rule are removed, so
						// import replaces rules by name and appends the imported ones at the end.
						while (i < LV2.Items.Count) {
							item = LV2.Items[i];
							name = ((TextConverterParameter)item.Tag).name;
							bool found = pars2.Exists(x => x.name == name);
							if (found) {
								item.Remove();
							} else {
								i++;
							}
						}

						// 追加
						foreach (TextConverterParameter par in pars2) {
							item = AddListItem(par);
							// Imported rows are selected along with any selection that remains,
							// and the first imported row is kept for display.
							item.Selected = true;
							if (last == null) { last = item; }
						}

						LV2.EndUpdate();
						// When batches are imported too, the batch block below makes the batch
						// list current, so the single list only scrolls.
						if (pars3.Count == 0) { SelectListItem(LV2, last); }
						last.EnsureVisible();                   // 最後に選択した項目を可視化
						edited2 = true;
					}

					// バッチ変換追加
					if (pars3.Count > 0) {
						string name;
						ListViewItem last = null, item;

						// 同名を除去
						int i = 0;
						LV3.BeginUpdate();

						while (i < LV3.Items.Count) {
							item = LV3.Items[i];
							name = ((CopyParameter)item.Tag).name;
							bool found = pars3.Exists(x => x.name == name);
							if (found) {
								item.Remove();
							} else {
								i++;
							}
						}

						// 追加
						foreach (CopyParameter par in pars3) {
							item = AddListItem(par);
							item.Selected = true;
							if (last == null) { last = item; }
						}

						LV3.EndUpdate();
						SelectListItem(LV3, last);
						last.EnsureVisible();                   // 最後に選択した項目を可視化
						edited3 = true;
					}

					DispResult(string.Format("{0} + {1} 項目の変換セットをインポートしました", pars2.Count, pars3.Count));
				} catch (Exception ex) {
					DispError(string.Format("エラー：{0}", ex.Message));
				}
			}
		}

		/// <summary>変換リストをエクスポート</summary>
		void Export() {
			string path = FileTool.MySaveFileDialog("シングル/バッチ変換セットをエクスポート", "TextConverterData.XML");
			if (path != null) {
				List<TextConverterParameter> pars2 = new List<TextConverterParameter>();
				foreach (ListViewItem item in LV2.Items) {      // LV2は全選択
					pars2.Add((TextConverterParameter)item.Tag);
				}
				List<CopyParameter> pars3 = new List<CopyParameter>();
				foreach (ListViewItem item in LV3.Items) {      // LV3は全選択
					pars3.Add((CopyParameter)item.Tag);
				}

				// No file is written when both lists are empty, yet the count message still
				// appears.
				if (pars2.Count > 0 || pars3.Count > 0) {
					XmlTextWriter xw = new XmlTextWriter(path, Encoding.UTF8) { Formatting = Formatting.Indented };
					xw.WriteStartDocument();
					PrefTool.Save(xw, pars2, pars3, false);             // 文字列化する
					xw.WriteEndDocument();
					xw.Close();
				}

				DispResult(string.Format("{0} + {1} 項目の変換セットをエクスポートしました", pars2.Count, pars3.Count));
			}
		}

		/// <summary>ボタンクリック</summary>
		void OnGoButtonClick(object sender, EventArgs e) {
			switch (((Control)sender).Name) {
			case "GB1":                                 // 変換
				// With C2 checked, the dialog saves and closes only after a conversion that
				// changed something and hit no rule error; otherwise the dialog is activated
				// again.
				if (Convert() && C2.Checked) {
					SaveAndClose();                     // 変換後閉じる
				} else {
					WinAPI.ForceActivateWindow(this);
				}
				break;
			case "GB2":                                 // 取消
				Restore();
				WinAPI.ForceActivateWindow(this);
				break;
			case "GB3":                                 // 閉じる
				SaveAndClose();
				break;
			}
		}

		/// <summary>リストと選択状態を保存して閉じる</summary>
		void SaveAndClose() {
			// リスト保存
			if (edited2) {
				// Lists are replaced only when edited, so opening and closing without edits leaves
				// PrefTool's lists as they were.
				PrefTool.single_converters.Clear();
				foreach (ListViewItem item in LV2.Items) { PrefTool.single_converters.Add((TextConverterParameter)item.Tag); }
			}
			if (edited3) {
				PrefTool.batch_converters.Clear();
				foreach (ListViewItem item in LV3.Items) { PrefTool.batch_converters.Add((CopyParameter)item.Tag); }
			}

			// 現在のリストと選択項目
			PrefTool.converter_last_listview = (nowBatchParameter != null) ? 1 : 0;
			if (LV2.SelectedItems.Count > 0) {
				// The selected indices of each list are stored and selected again on the next
				// open, skipping any that are out of range by then.
				PrefTool.converter_last_index1 = new int[LV2.SelectedItems.Count];
				for (int i = 0; i < LV2.SelectedItems.Count; i++) { PrefTool.converter_last_index1[i] = LV2.SelectedItems[i].Index; }
			} else {
				PrefTool.converter_last_index1 = null;
			}
			if (LV3.SelectedItems.Count > 0) {
				PrefTool.converter_last_index2 = new int[LV3.SelectedItems.Count];
				for (int i = 0; i < LV3.SelectedItems.Count; i++) { PrefTool.converter_last_index2[i] = LV3.SelectedItems[i].Index; }
			} else {
				PrefTool.converter_last_index2 = null;
			}
			PrefTool.converter_close_win = C2.Checked;                                      // 変換後閉じるか

			Close();
		}

		/// <summary>変換</summary>
		/// <returns>変換できてエラーがなければ true</returns>
		bool Convert() {
			// ResetDisplayPanel is raised before any node changes.
			ResetDisplayPanel();								// サムネイル解除

			// 指定名のシングル変換(TextConverterParameter)を返す
			Func<string, TextConverterParameter> searchMemberName = delegate (string name) {
				foreach (ListViewItem item in LV2.Items) {
					TextConverterParameter par = (TextConverterParameter)item.Tag;
					if (par.name == name) { return par; }
				}
				return null;
			};

			// 選択コンバータのシングル変換脳みそ
			List<TextConverterParameter> pars = new List<TextConverterParameter>();
			if (nowSingleParameter != null) {
				pars.Add(nowSingleParameter);
			} else if (nowBatchParameter != null) {
				// Each non-blank template line, trimmed, names a single rule, and unknown names
				// are skipped silently. A template of A, a blank line and Z, with no rule named Z,
				// runs A alone.
				using (StringReader sr = new StringReader(nowBatchParameter.template)) {
					string member;
					while ((member = sr.ReadLine()) != null) {
						member = member.Trim();
						if (member.Length > 0) {		// 空行はパス
							TextConverterParameter par;
							if ((par = searchMemberName(member)) != null) { pars.Add(par); }
						}
					}
				}
			}
			// Also reached when no rule is current or when every member name is unknown.
			if (pars.Count == 0) {
			    DispError("利用できる変換セットが見つかりません");
				return false;
			}

			// 一時配列
			bool[] edited = new bool[mNodes.Length];	// お気に入りの状態
			bool[] changed = new bool[mNodes.Length];	// 情報の更新
			for (int i = 0; i < edited.Length; i++) { changed[i] = edited[i] = false; }

			// 変換
			string s;									// 変換後の文字列
			bool failed;								// 失敗
			List<FavNode> checkList;					// 存在チェックするエントリのリスト
			// postAction gathers the flags of every change with |=, so one DoPostAction call
			// covers all nodes.
			PostAction pa, postAction;					// 最終的な後処理判定, 現在の後処理判定
			FavNode node;								// ノード

			failed = false;
			checkList = new List<FavNode>();
			postAction = PostAction.None;
			// Rules run in list order, and each rule's Convert receives the node as already
			// rewritten by the earlier rules.
			foreach (TextConverterParameter par in pars) {
				// A rule that fails Prepare stops the run, but changes made by earlier rules stay
				// applied and are still counted and shown.
				if (!par.Prepare()) {
					// 準備エラー
					failed = true;
					break;
				}

				for (int i = 0; i < mNodes.Length; i++) {
					// Unchecked rows are skipped; LV1 row i and mNodes[i] share the same index.
					if (LV1.Items[i].Checked) {
						node = mNodes[i];
						// A node whose target field cannot be written is skipped without being
						// counted.
						if (EnableChange(node, par.output)) {
							s = par.Convert(node);

							switch (par.output) {
							case 0:			// タイトル
								if (node.title != s) {
									node.title = s;
								} else {
									// An unchanged value moves on to the next node and leaves
									// changed[i] as it was.
									continue;
								}
								break;
							case 1:			// コメント
								if (node.comment != s) {
									// A comment change may request post actions; if they include
									// StartCheck, the node is added to checkList once.
									pa = Macros.CheckPostAction(node, node.Entry, s);											// コメント変更で実行する後処理
									if (Macros.HasPostAction(pa, PostAction.StartCheck) && !checkList.Contains(node)) { checkList.Add(node); }
									postAction |= pa;
									node.comment = s;
									edited[i] = true;
								} else {
									continue;
								}
								break;
							case 2:			// URL
								if (node.url != s) {
									// A changed URL or feed address on an entry queues that entry
									// for a check, while other nodes are only rewritten.
									if (node.Entry && !checkList.Contains(node)) {
										checkList.Add(node);
										postAction |= PostAction.StartCheck;
									}
									node.url = s;
								} else {
									continue;
								}
								break;
							case 3:			// RSS
								if (node.rss != s) {
									if (node.Entry && !checkList.Contains(node)) {
										checkList.Add(node);
										postAction |= PostAction.StartCheck;
									}
									node.rss = s;
								} else {
									continue;
								}
								break;
							}
							changed[i] = true;
						}
					}
				}
			}

			// お気に入り全体で値が更新されたものだけパネル表示更新
			// 変更された項目数を数える
			int count = 0;

			LV1.BeginUpdate();
			// Every row is refreshed, so rows that this run left unchanged go back to black and
			// only this run's changes show in blue.
			for (int i = 0; i < mNodes.Length; i++) {
				// 確認リスト
				UpdateConfirmList(i, mNodes[i], changed[i]);

				// お気に入り
				if (changed[i]) {
					mNodes[i].Update();
					if (edited[i]) { mNodes[i].UpdateInfo(); }
					count++;
				}
			}
			LV1.EndUpdate();

			if (count > 0) {
				// Post actions still run when a later rule failed, because the changes of earlier
				// rules are kept.
				DoPostAction(postAction, checkList.ToArray());              // 許容された項目は後処理する
				if (!failed) {
					DispResult(string.Format("{0} 項目をテキスト変換しました", count));
				}
				// Undo becomes available once anything has changed.
				GB2.Enabled = true;                         // 取消ボタン有効
			} else if (!failed) {
				DispError("テキスト変換できる項目はありません");
			}

			if (failed) { DispError("テキスト変換パラメータに誤りを発見しました"); }
			// True only when something changed and every rule prepared; OnGoButtonClick closes the
			// dialog only then.
			return count > 0 && !failed;
		}

		/// <summary>リストア処理</summary>
		void Restore() {
			ResetDisplayPanel();                        // サムネイル解除

			// 差し替え
			List<FavNode> checkList = new List<FavNode>();
			PostAction postAction = PostAction.None, pa;
			bool edited, eddited2;
			int count = 0;
			// Only checked rows are restored, and only fields that differ from the snapshot are
			// written.
			for (int i = 0; i < mNodes.Length; i++) {
				if (LV1.Items[i].Checked) {
					edited = eddited2 = false;

					if (mNodes[i].title != rNodes[i].title) {
						mNodes[i].title = rNodes[i].title;
						edited = true;
					}
					if (mNodes[i].comment != rNodes[i].comment) {
						// Restoring a comment counts as changing it, so its post actions are
						// collected the same way.
						pa = Macros.CheckPostAction(mNodes[i], mNodes[i].Entry, rNodes[i].comment);
						if (Macros.HasPostAction(pa, PostAction.StartCheck) && !checkList.Contains(mNodes[i])) { checkList.Add(mNodes[i]); }
						postAction |= pa;
						mNodes[i].comment = rNodes[i].comment;
						edited = eddited2 = true;
					}
					if (mNodes[i].url != rNodes[i].url) {
						if (mNodes[i].Entry && !checkList.Contains(mNodes[i])) {
							checkList.Add(mNodes[i]);
							postAction |= PostAction.StartCheck;
						}
						mNodes[i].url = rNodes[i].url;
						edited = true;
					}
					if (mNodes[i].rss != rNodes[i].rss) {
						if (mNodes[i].Entry && !checkList.Contains(mNodes[i])) {
							checkList.Add(mNodes[i]);
							postAction |= PostAction.StartCheck;
						}
						mNodes[i].rss = rNodes[i].rss;
						edited = true;
					}

					if (edited) {
						mNodes[i].Update();
						if (eddited2) { mNodes[i].UpdateInfo(); }
						count++;
						// Restored rows are drawn in black, like unchanged rows.
						UpdateConfirmList(i, mNodes[i], false);
					}
				}
			}

			// イベント
			if (count > 0) {
				DoPostAction(postAction, checkList.ToArray());      // 許容された項目は後処理する
				DispResult(string.Format("{0} 項目のテキスト変換を取り消しました", count));
			} else {
				DispError("取り消しできる項目はありません");
			}

			// Undo is disabled even when nothing was restored; the snapshot stays, so a later
			// Convert enables it again.
			GB2.Enabled = false;
		}

		/// <summary>出力先が書き込めるか</summary>
		/// <param name="inNode">ターゲットノード</param>
		/// <param name="output">出力先: 0:タイトル, 1:コメント, 2:URL, 3:RSS</param>
		/// <returns>書き込めたら true</returns>
		bool EnableChange(FavNode inNode, int output) {
			// A non-editable node always gets false. Output 0 or 1 accepts any editable node, 2
			// excludes folders, and 3 accepts only podcasts and Feed-type nodes.
			bool r = false;
			if (inNode.EnableEdit) {
				switch (output) {
				case 2: r = !inNode.IsFolder; break;			// URL => フォルダ以外
				case 3: r = inNode.IsPodcast || inNode.type == FavType.Feed; break;	// RSS => ポッドキャストまたはフィード
				default: r = true; break;
				}
			}
			return r;
		}

		/// <summary>確認リストを更新</summary>
		/// <param name="index">ターゲットのインデックス</param>
		/// <param name="inNode">ターゲットノード</param>
		/// <param name="changed">処理された</param>
		void UpdateConfirmList(int index, FavNode inNode, bool changed) {
			// 値が変わっていたらパネルの表示も変化
			ListViewItem item = LV1.Items[index];
			// Sub items 0 to 3 are title, comment, URL and RSS, the column order of LV1; only
			// texts that differ are reassigned.
			item.ForeColor = changed ? Color.MediumBlue: Color.Black;
			if (item.SubItems[0].Text != inNode.title) { item.SubItems[0].Text = inNode.title; }
			if (item.SubItems[1].Text != inNode.comment) { item.SubItems[1].Text = inNode.comment; }
			if (item.SubItems[2].Text != inNode.url) { item.SubItems[2].Text = inNode.url; }
			if (item.SubItems[3].Text != inNode.rss) { item.SubItems[3].Text = inNode.rss; }
		}

		/// <summary>メッセージ表示</summary>
		void DispMessage(string msg, Color color) {
			L7.Text = msg;
			L7.ForeColor = color;
		}
		/// <summary>
		/// Results show in blue with the completion sound, and errors show in red with the error
		/// sound.
		/// </summary>
		void DispResult(string msg) {
			DispMessage(msg, Color.Blue);
			WinAPI.PlayComplete();
		}
		void DispError(string msg) {
			DispMessage(msg, Color.Red);
			WinAPI.PlayError();
		}

		/// <summary>
		/// リソースを破棄
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 変換コントロールパネル
		/// </summary>
		void InitializeComponent() {
			this.BTN_SINGLE_NEW = new System.Windows.Forms.Button();
			this.BTN_BATCH_NEW = new System.Windows.Forms.Button();
			this.BTN_SINGLE_DEL = new System.Windows.Forms.Button();
			this.BTN_SINGLE_UP = new System.Windows.Forms.Button();
			this.BTN_SINGLE_DOWN = new System.Windows.Forms.Button();
			this.L1 = new System.Windows.Forms.Label();
			this.L3 = new System.Windows.Forms.Label();
			this.L2 = new System.Windows.Forms.Label();
			this.L4 = new System.Windows.Forms.Label();
			this.L5 = new System.Windows.Forms.Label();
			this.L6 = new System.Windows.Forms.Label();
			this.M1 = new System.Windows.Forms.ComboBox();
			this.T1 = new System.Windows.Forms.TextBox();
			this.T3 = new System.Windows.Forms.TextBox();
			this.T4 = new System.Windows.Forms.TextBox();
			this.T5 = new System.Windows.Forms.TextBox();
			this.GB1 = new System.Windows.Forms.Button();
			this.GB2 = new System.Windows.Forms.Button();
			this.C2 = new System.Windows.Forms.CheckBox();
			this.T2 = new System.Windows.Forms.TextBox();
			this.GB3 = new System.Windows.Forms.Button();
			this.BTN_IMPORT = new System.Windows.Forms.Button();
			this.BTN_EXPORT = new System.Windows.Forms.Button();
			this.C1 = new System.Windows.Forms.CheckBox();
			this.BTN_ALL_DUPLICATE = new System.Windows.Forms.Button();
			this.L7 = new System.Windows.Forms.Label();
			this.G1 = new System.Windows.Forms.GroupBox();
			this.G2 = new System.Windows.Forms.GroupBox();
			this.G3 = new System.Windows.Forms.GroupBox();
			this.BTN_BATCH_DOWN = new System.Windows.Forms.Button();
			this.BTN_BATCH_UP = new System.Windows.Forms.Button();
			this.BTN_BATCH_DEL = new System.Windows.Forms.Button();
			this.L8 = new System.Windows.Forms.Label();
			this.L9 = new System.Windows.Forms.Label();
			this.BTN_BATCH_ADD = new System.Windows.Forms.Button();
			this.LV3 = new iCBM3.ListViewEx();
			this.COL6 = new System.Windows.Forms.ColumnHeader();
			this.LV2 = new iCBM3.ListViewEx();
			this.COL5 = new System.Windows.Forms.ColumnHeader();
			this.LV1 = new iCBM3.ListViewEx();
			this.COL1 = new System.Windows.Forms.ColumnHeader();
			this.COL2 = new System.Windows.Forms.ColumnHeader();
			this.COL3 = new System.Windows.Forms.ColumnHeader();
			this.COL4 = new System.Windows.Forms.ColumnHeader();
			this.LA = new System.Windows.Forms.Label();
			this.LB = new System.Windows.Forms.Label();
			this.G1.SuspendLayout();
			this.G2.SuspendLayout();
			this.G3.SuspendLayout();
			this.SuspendLayout();
			// 
			// BTN_SINGLE_NEW
			// 
			this.BTN_SINGLE_NEW.Location = new System.Drawing.Point(12, 22);
			this.BTN_SINGLE_NEW.Name = "BTN_SINGLE_NEW";
			this.BTN_SINGLE_NEW.Size = new System.Drawing.Size(140, 25);
			this.BTN_SINGLE_NEW.TabIndex = 0;
			this.BTN_SINGLE_NEW.Text = "新規シングル変換を作成";
			this.BTN_SINGLE_NEW.UseVisualStyleBackColor = true;
			this.BTN_SINGLE_NEW.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_BATCH_NEW
			// 
			this.BTN_BATCH_NEW.Location = new System.Drawing.Point(191, 340);
			this.BTN_BATCH_NEW.Name = "BTN_BATCH_NEW";
			this.BTN_BATCH_NEW.Size = new System.Drawing.Size(70, 20);
			this.BTN_BATCH_NEW.TabIndex = 2;
			this.BTN_BATCH_NEW.Text = "新規作成";
			this.BTN_BATCH_NEW.UseVisualStyleBackColor = true;
			this.BTN_BATCH_NEW.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_SINGLE_DEL
			// 
			this.BTN_SINGLE_DEL.Location = new System.Drawing.Point(310, 22);
			this.BTN_SINGLE_DEL.Name = "BTN_SINGLE_DEL";
			this.BTN_SINGLE_DEL.Size = new System.Drawing.Size(29, 20);
			this.BTN_SINGLE_DEL.TabIndex = 1;
			this.BTN_SINGLE_DEL.Text = "X";
			this.BTN_SINGLE_DEL.UseVisualStyleBackColor = true;
			this.BTN_SINGLE_DEL.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_SINGLE_UP
			// 
			this.BTN_SINGLE_UP.Location = new System.Drawing.Point(310, 44);
			this.BTN_SINGLE_UP.Name = "BTN_SINGLE_UP";
			this.BTN_SINGLE_UP.Size = new System.Drawing.Size(29, 20);
			this.BTN_SINGLE_UP.TabIndex = 2;
			this.BTN_SINGLE_UP.Text = "▲";
			this.BTN_SINGLE_UP.UseVisualStyleBackColor = true;
			this.BTN_SINGLE_UP.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_SINGLE_DOWN
			// 
			this.BTN_SINGLE_DOWN.Location = new System.Drawing.Point(310, 66);
			this.BTN_SINGLE_DOWN.Name = "BTN_SINGLE_DOWN";
			this.BTN_SINGLE_DOWN.Size = new System.Drawing.Size(29, 20);
			this.BTN_SINGLE_DOWN.TabIndex = 3;
			this.BTN_SINGLE_DOWN.Text = "▼";
			this.BTN_SINGLE_DOWN.UseVisualStyleBackColor = true;
			this.BTN_SINGLE_DOWN.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// L1
			// 
			this.L1.AutoSize = true;
			this.L1.Location = new System.Drawing.Point(10, 62);
			this.L1.Name = "L1";
			this.L1.Size = new System.Drawing.Size(29, 12);
			this.L1.TabIndex = 13;
			this.L1.Text = "名称";
			// 
			// L3
			// 
			this.L3.AutoSize = true;
			this.L3.Location = new System.Drawing.Point(10, 135);
			this.L3.Name = "L3";
			this.L3.Size = new System.Drawing.Size(29, 12);
			this.L3.TabIndex = 15;
			this.L3.Text = "入力";
			// 
			// L2
			// 
			this.L2.AutoSize = true;
			this.L2.Location = new System.Drawing.Point(10, 89);
			this.L2.Name = "L2";
			this.L2.Size = new System.Drawing.Size(29, 12);
			this.L2.TabIndex = 14;
			this.L2.Text = "出力";
			// 
			// L4
			// 
			this.L4.AutoSize = true;
			this.L4.Location = new System.Drawing.Point(10, 187);
			this.L4.Name = "L4";
			this.L4.Size = new System.Drawing.Size(29, 12);
			this.L4.TabIndex = 16;
			this.L4.Text = "検索";
			// 
			// L5
			// 
			this.L5.AutoSize = true;
			this.L5.Location = new System.Drawing.Point(10, 241);
			this.L5.Name = "L5";
			this.L5.Size = new System.Drawing.Size(29, 12);
			this.L5.TabIndex = 17;
			this.L5.Text = "置換";
			// 
			// L6
			// 
			this.L6.AutoSize = true;
			this.L6.Location = new System.Drawing.Point(10, 280);
			this.L6.Name = "L6";
			this.L6.Size = new System.Drawing.Size(29, 12);
			this.L6.TabIndex = 18;
			this.L6.Text = "整形";
			// 
			// M1
			// 
			this.M1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.M1.FormattingEnabled = true;
			this.M1.Location = new System.Drawing.Point(48, 85);
			this.M1.Name = "M1";
			this.M1.Size = new System.Drawing.Size(200, 20);
			this.M1.TabIndex = 3;
			this.M1.SelectedIndexChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// T1
			// 
			this.T1.Location = new System.Drawing.Point(48, 58);
			this.T1.MaxLength = 0;
			this.T1.Name = "T1";
			this.T1.Size = new System.Drawing.Size(320, 19);
			this.T1.TabIndex = 2;
			this.T1.TextChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// T3
			// 
			this.T3.Location = new System.Drawing.Point(48, 166);
			this.T3.MaxLength = 0;
			this.T3.Multiline = true;
			this.T3.Name = "T3";
			this.T3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.T3.Size = new System.Drawing.Size(320, 50);
			this.T3.TabIndex = 6;
			this.T3.TextChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// T4
			// 
			this.T4.Location = new System.Drawing.Point(48, 221);
			this.T4.MaxLength = 0;
			this.T4.Multiline = true;
			this.T4.Name = "T4";
			this.T4.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.T4.Size = new System.Drawing.Size(320, 50);
			this.T4.TabIndex = 7;
			this.T4.TextChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// T5
			// 
			this.T5.Location = new System.Drawing.Point(48, 276);
			this.T5.MaxLength = 0;
			this.T5.Name = "T5";
			this.T5.Size = new System.Drawing.Size(320, 19);
			this.T5.TabIndex = 8;
			this.T5.TextChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// GB1
			// 
			this.GB1.Location = new System.Drawing.Point(119, 306);
			this.GB1.Name = "GB1";
			this.GB1.Size = new System.Drawing.Size(80, 23);
			this.GB1.TabIndex = 10;
			this.GB1.Text = "変換する";
			this.GB1.UseVisualStyleBackColor = true;
			this.GB1.Click += new System.EventHandler(this.OnGoButtonClick);
			// 
			// GB2
			// 
			this.GB2.Location = new System.Drawing.Point(202, 306);
			this.GB2.Name = "GB2";
			this.GB2.Size = new System.Drawing.Size(80, 23);
			this.GB2.TabIndex = 11;
			this.GB2.Text = "取り消す";
			this.GB2.UseVisualStyleBackColor = true;
			this.GB2.Click += new System.EventHandler(this.OnGoButtonClick);
			// 
			// C2
			// 
			this.C2.AutoSize = true;
			this.C2.Location = new System.Drawing.Point(14, 311);
			this.C2.Name = "C2";
			this.C2.Size = new System.Drawing.Size(99, 16);
			this.C2.TabIndex = 9;
			this.C2.Text = "変換後に閉じる";
			this.C2.UseVisualStyleBackColor = true;
			// 
			// T2
			// 
			this.T2.Location = new System.Drawing.Point(48, 111);
			this.T2.MaxLength = 0;
			this.T2.Multiline = true;
			this.T2.Name = "T2";
			this.T2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.T2.Size = new System.Drawing.Size(320, 50);
			this.T2.TabIndex = 5;
			this.T2.TextChanged += new System.EventHandler(this.OnContentChanged);
			// 
			// GB3
			// 
			this.GB3.Location = new System.Drawing.Point(286, 306);
			this.GB3.Name = "GB3";
			this.GB3.Size = new System.Drawing.Size(80, 23);
			this.GB3.TabIndex = 12;
			this.GB3.Text = "閉じる";
			this.GB3.UseVisualStyleBackColor = true;
			this.GB3.Click += new System.EventHandler(this.OnGoButtonClick);
			// 
			// BTN_IMPORT
			// 
			this.BTN_IMPORT.Location = new System.Drawing.Point(84, 528);
			this.BTN_IMPORT.Name = "BTN_IMPORT";
			this.BTN_IMPORT.Size = new System.Drawing.Size(70, 25);
			this.BTN_IMPORT.TabIndex = 6;
			this.BTN_IMPORT.Text = "インポート";
			this.BTN_IMPORT.UseVisualStyleBackColor = true;
			this.BTN_IMPORT.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_EXPORT
			// 
			this.BTN_EXPORT.Location = new System.Drawing.Point(178, 528);
			this.BTN_EXPORT.Name = "BTN_EXPORT";
			this.BTN_EXPORT.Size = new System.Drawing.Size(70, 25);
			this.BTN_EXPORT.TabIndex = 7;
			this.BTN_EXPORT.Text = "エクスポート";
			this.BTN_EXPORT.UseVisualStyleBackColor = true;
			this.BTN_EXPORT.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// C1
			// 
			this.C1.AutoSize = true;
			this.C1.Location = new System.Drawing.Point(261, 88);
			this.C1.Name = "C1";
			this.C1.Size = new System.Drawing.Size(84, 16);
			this.C1.TabIndex = 4;
			this.C1.Text = "出力＝入力";
			this.C1.UseVisualStyleBackColor = true;
			this.C1.CheckedChanged += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_ALL_DUPLICATE
			// 
			this.BTN_ALL_DUPLICATE.Location = new System.Drawing.Point(276, 22);
			this.BTN_ALL_DUPLICATE.Name = "BTN_ALL_DUPLICATE";
			this.BTN_ALL_DUPLICATE.Size = new System.Drawing.Size(90, 25);
			this.BTN_ALL_DUPLICATE.TabIndex = 1;
			this.BTN_ALL_DUPLICATE.Text = "複製を作成";
			this.BTN_ALL_DUPLICATE.UseVisualStyleBackColor = true;
			this.BTN_ALL_DUPLICATE.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// L7
			// 
			this.L7.AutoEllipsis = true;
			this.L7.Location = new System.Drawing.Point(370, 530);
			this.L7.Name = "L7";
			this.L7.Padding = new System.Windows.Forms.Padding(3);
			this.L7.Size = new System.Drawing.Size(379, 23);
			this.L7.TabIndex = 12;
			this.L7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// G1
			// 
			this.G1.Controls.Add(this.L1);
			this.G1.Controls.Add(this.L3);
			this.G1.Controls.Add(this.L2);
			this.G1.Controls.Add(this.BTN_ALL_DUPLICATE);
			this.G1.Controls.Add(this.L4);
			this.G1.Controls.Add(this.C1);
			this.G1.Controls.Add(this.GB3);
			this.G1.Controls.Add(this.L5);
			this.G1.Controls.Add(this.C2);
			this.G1.Controls.Add(this.GB2);
			this.G1.Controls.Add(this.L6);
			this.G1.Controls.Add(this.GB1);
			this.G1.Controls.Add(this.M1);
			this.G1.Controls.Add(this.T1);
			this.G1.Controls.Add(this.T3);
			this.G1.Controls.Add(this.T2);
			this.G1.Controls.Add(this.T4);
			this.G1.Controls.Add(this.T5);
			this.G1.Controls.Add(this.BTN_SINGLE_NEW);
			this.G1.Location = new System.Drawing.Point(370, 179);
			this.G1.Name = "G1";
			this.G1.Size = new System.Drawing.Size(379, 344);
			this.G1.TabIndex = 5;
			this.G1.TabStop = false;
			this.G1.Text = "現在の変換セット";
			// 
			// G2
			// 
			this.G2.Controls.Add(this.LV2);
			this.G2.Controls.Add(this.BTN_SINGLE_DEL);
			this.G2.Controls.Add(this.BTN_SINGLE_UP);
			this.G2.Controls.Add(this.BTN_SINGLE_DOWN);
			this.G2.Location = new System.Drawing.Point(16, 179);
			this.G2.Name = "G2";
			this.G2.Size = new System.Drawing.Size(344, 155);
			this.G2.TabIndex = 1;
			this.G2.TabStop = false;
			this.G2.Text = "シングル変換";
			// 
			// G3
			// 
			this.G3.Controls.Add(this.BTN_BATCH_DOWN);
			this.G3.Controls.Add(this.BTN_BATCH_UP);
			this.G3.Controls.Add(this.BTN_BATCH_DEL);
			this.G3.Controls.Add(this.LV3);
			this.G3.Location = new System.Drawing.Point(16, 368);
			this.G3.Name = "G3";
			this.G3.Size = new System.Drawing.Size(344, 155);
			this.G3.TabIndex = 4;
			this.G3.TabStop = false;
			this.G3.Text = "バッチ変換";
			// 
			// BTN_BATCH_DOWN
			// 
			this.BTN_BATCH_DOWN.Location = new System.Drawing.Point(310, 66);
			this.BTN_BATCH_DOWN.Name = "BTN_BATCH_DOWN";
			this.BTN_BATCH_DOWN.Size = new System.Drawing.Size(29, 20);
			this.BTN_BATCH_DOWN.TabIndex = 3;
			this.BTN_BATCH_DOWN.Text = "▼";
			this.BTN_BATCH_DOWN.UseVisualStyleBackColor = true;
			this.BTN_BATCH_DOWN.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_BATCH_UP
			// 
			this.BTN_BATCH_UP.Location = new System.Drawing.Point(310, 44);
			this.BTN_BATCH_UP.Name = "BTN_BATCH_UP";
			this.BTN_BATCH_UP.Size = new System.Drawing.Size(29, 20);
			this.BTN_BATCH_UP.TabIndex = 2;
			this.BTN_BATCH_UP.Text = "▲";
			this.BTN_BATCH_UP.UseVisualStyleBackColor = true;
			this.BTN_BATCH_UP.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// BTN_BATCH_DEL
			// 
			this.BTN_BATCH_DEL.Location = new System.Drawing.Point(310, 22);
			this.BTN_BATCH_DEL.Name = "BTN_BATCH_DEL";
			this.BTN_BATCH_DEL.Size = new System.Drawing.Size(29, 20);
			this.BTN_BATCH_DEL.TabIndex = 1;
			this.BTN_BATCH_DEL.Text = "X";
			this.BTN_BATCH_DEL.UseVisualStyleBackColor = true;
			this.BTN_BATCH_DEL.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// L8
			// 
			this.L8.AutoSize = true;
			this.L8.Location = new System.Drawing.Point(31, 344);
			this.L8.Name = "L8";
			this.L8.Size = new System.Drawing.Size(154, 12);
			this.L8.TabIndex = 8;
			this.L8.Text = "↓ 選択項目をバッチ変換として";
			// 
			// L9
			// 
			this.L9.AutoSize = true;
			this.L9.Location = new System.Drawing.Point(267, 344);
			this.L9.Name = "L9";
			this.L9.Size = new System.Drawing.Size(11, 12);
			this.L9.TabIndex = 9;
			this.L9.Text = "/";
			// 
			// BTN_BATCH_ADD
			// 
			this.BTN_BATCH_ADD.Location = new System.Drawing.Point(281, 340);
			this.BTN_BATCH_ADD.Name = "BTN_BATCH_ADD";
			this.BTN_BATCH_ADD.Size = new System.Drawing.Size(70, 20);
			this.BTN_BATCH_ADD.TabIndex = 3;
			this.BTN_BATCH_ADD.Text = "追加登録";
			this.BTN_BATCH_ADD.UseVisualStyleBackColor = true;
			this.BTN_BATCH_ADD.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// LV3
			// 
			this.LV3.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL6});
			this.LV3.FullRowSelect = true;
			this.LV3.GridLines = true;
			this.LV3.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.LV3.HideSelection = false;
			this.LV3.Location = new System.Drawing.Point(11, 22);
			this.LV3.Name = "LV3";
			this.LV3.ShowItemToolTips = true;
			this.LV3.Size = new System.Drawing.Size(295, 120);
			this.LV3.TabIndex = 0;
			this.LV3.UseCompatibleStateImageBehavior = false;
			this.LV3.View = System.Windows.Forms.View.Details;
			this.LV3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnListKeyUp);
			this.LV3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnListMouseDown);
			this.LV3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnListMouseUp);
			// 
			// COL6
			// 
			this.COL6.Text = "";
			this.COL6.Width = 290;
			// 
			// LV2
			// 
			this.LV2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL5});
			this.LV2.FullRowSelect = true;
			this.LV2.GridLines = true;
			this.LV2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.LV2.HideSelection = false;
			this.LV2.Location = new System.Drawing.Point(11, 22);
			this.LV2.Name = "LV2";
			this.LV2.ShowItemToolTips = true;
			this.LV2.Size = new System.Drawing.Size(295, 120);
			this.LV2.TabIndex = 0;
			this.LV2.UseCompatibleStateImageBehavior = false;
			this.LV2.View = System.Windows.Forms.View.Details;
			this.LV2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnListKeyUp);
			this.LV2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnListMouseDown);
			this.LV2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnListMouseUp);
			// 
			// COL5
			// 
			this.COL5.Text = "";
			this.COL5.Width = 290;
			// 
			// LV1
			// 
			this.LV1.CheckBoxes = true;
			this.LV1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL1,
            this.COL2,
            this.COL3,
            this.COL4});
			this.LV1.FullRowSelect = true;
			this.LV1.GridLines = true;
			this.LV1.HideSelection = false;
			this.LV1.Location = new System.Drawing.Point(16, 9);
			this.LV1.Name = "LV1";
			this.LV1.ShowItemToolTips = true;
			this.LV1.Size = new System.Drawing.Size(733, 161);
			this.LV1.TabIndex = 0;
			this.LV1.UseCompatibleStateImageBehavior = false;
			this.LV1.View = System.Windows.Forms.View.Details;
			// 
			// COL1
			// 
			this.COL1.Text = "タイトル";
			this.COL1.Width = 200;
			// 
			// COL2
			// 
			this.COL2.Text = "コメント";
			this.COL2.Width = 200;
			// 
			// COL3
			// 
			this.COL3.Text = "URL";
			this.COL3.Width = 200;
			// 
			// COL4
			// 
			this.COL4.Text = "RSS";
			this.COL4.Width = 200;
			// 
			// LA
			// 
			this.LA.AutoSize = true;
			this.LA.Location = new System.Drawing.Point(17, 535);
			this.LA.Name = "LA";
			this.LA.Size = new System.Drawing.Size(62, 12);
			this.LA.TabIndex = 10;
			this.LA.Text = "変換リストを";
			// 
			// LB
			// 
			this.LB.AutoSize = true;
			this.LB.Location = new System.Drawing.Point(160, 535);
			this.LB.Name = "LB";
			this.LB.Size = new System.Drawing.Size(11, 12);
			this.LB.TabIndex = 11;
			this.LB.Text = "/";
			// 
			// TextConverterWindow
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(764, 561);
			this.Controls.Add(this.LB);
			this.Controls.Add(this.LA);
			this.Controls.Add(this.BTN_BATCH_ADD);
			this.Controls.Add(this.L9);
			this.Controls.Add(this.L8);
			this.Controls.Add(this.G3);
			this.Controls.Add(this.G2);
			this.Controls.Add(this.G1);
			this.Controls.Add(this.L7);
			this.Controls.Add(this.LV1);
			this.Controls.Add(this.BTN_EXPORT);
			this.Controls.Add(this.BTN_IMPORT);
			this.Controls.Add(this.BTN_BATCH_NEW);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextConverterWindow";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "テキストコンバーター";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnWindowClosing);
			this.Shown += new System.EventHandler(this.OnWindowShown);
			this.G1.ResumeLayout(false);
			this.G1.PerformLayout();
			this.G2.ResumeLayout(false);
			this.G3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private IContainer components;

		ListViewEx LV2;
		Button BTN_SINGLE_NEW;
		Button BTN_BATCH_NEW;
		Button BTN_SINGLE_DEL;
		Button BTN_SINGLE_UP;
		Button BTN_SINGLE_DOWN;
		Label L1;
		Label L3;
		Label L2;
		Label L4;
		Label L5;
		Label L6;
		ComboBox M1;
		TextBox T1;
		TextBox T3;
		TextBox T4;
		TextBox T5;
		Button GB1;
		Button GB2;
		CheckBox C2;
		TextBox T2;
		Button GB3;
		Button BTN_IMPORT;
		Button BTN_EXPORT;
		CheckBox C1;
		Button BTN_ALL_DUPLICATE;
		ListViewEx LV1;
		ColumnHeader COL1;
		ColumnHeader COL2;
		ColumnHeader COL3;
		ColumnHeader COL4;
		Label L7;
		GroupBox G1;
		GroupBox G2;
		GroupBox G3;
		ListViewEx LV3;
		Button BTN_BATCH_DEL;
		Button BTN_BATCH_DOWN;
		Button BTN_BATCH_UP;
		Label L8;
		Label L9;
		Button BTN_BATCH_ADD;
		ColumnHeader COL5;
		ColumnHeader COL6;
		Label LA;
		Label LB;

		/// <summary>
		/// Convert and Restore invoke this directly before touching any node, so the owner
		/// subscribes before the dialog is used.
		/// </summary>
		public event NoArgsEventHandler ResetDisplayPanel;
		/// <summary>
		/// Receives the combined post-action flags and the nodes queued for checks whenever Convert
		/// or Restore changes something.
		/// </summary>
		public event DoPostAction2EventHandler DoPostAction;
		/// <summary>
		/// Invoked from OnWindowClosing, whichever path closed the window.
		/// </summary>
		public event NoArgsEventHandler RestoreMainWindow;
	}
}
