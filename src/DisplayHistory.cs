/*
 * Keeps a back/forward list of visited folders and paths with a current index, and supplies the
 * drop-down button that lists them. Push records a new location after truncating any entries
 * beyond the current one. GoBack, GoForward and menu clicks move the index through
 * ChangeSelection, which raises SelectTree or SelectPath and then DelayFocus. ChangeSelection
 * clears enable so that the Push triggered by that navigation is skipped, and Push sets enable
 * back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace iCBM3 {
	/// <summary>フォルダ履歴管理クラス</summary>
	public class DisplayHistory {
		/// <summary>新しいデータをリストの末尾に追加する</summary>
		private List<HistoryData> hList;
		/// <summary>現在選択されている履歴位置</summary>
		private int selected;
		/// <summary>履歴の位置が変化する時ひとつ前の位置を記憶</summary>
		private HistoryData prevData;
		/// <summary>履歴メニューのドロップダウンボタン</summary>
		private ToolStripDropDownButton hButton;
		/// <summary>履歴を選択操作した時に呼ばれるハンドラ</summary>
		private EventHandler hEvent;
		/// <summary>履歴データを記録するかどうかを制御する</summary>
		private bool enable;

		/// <summary>ツリーの表示変更を要求する時に発生するイベントのデリゲート</summary>
		public event FavNode2BEventHandler SelectTree;
		/// <summary>
		/// Raised instead of SelectTree for entries that are not folders, with the entry's Path.
		/// </summary>
		public event SelectPathBEventHandler SelectPath;
		public event NoArgsEventHandler DelayFocus;

		/// <summary>コンストラクタ</summary>
		public DisplayHistory() {
			hList = new List<HistoryData>();
			// Tagged with a CommandType enum, which the command bar's int-tag checks do not match.
			hButton = ToolStripTool.NewToolBarDropDownButton(Constants.GetMenuTitle(CommandType.DisplayHistory), null);
			hButton.Tag = CommandType.DisplayHistory;
			hButton.DropDownOpening += OnDropDownOpening;
			hEvent = new EventHandler(OnMenuClick);
			// Leaves selected at -1, so the first Push makes it 0.
			Reset();
		}

		/// <summary>選択位置が先頭以外の場合は戻ることができる</summary>
		public bool CanGoBack {
			get { return selected > 0; }
		}

		public bool CanGoForward {
			get { return selected < (hList.Count - 1); }
		}

		/// <summary>２つ以上記録がある場合はメニューが有効になる</summary>
		public bool EnableHistoryMenu {
			get { return hList.Count > 1; }
		}

		/// <summary>メニューのドロップボタンが必要な場合があるので取り出しを提供</summary>
		public ToolStripDropDownButton MenuButton {
			get { return hButton; }
		}

		/// <summary>選択されたフォルダノードを戻す</summary>
		public HistoryData NowData {
			get {
				if (enable) {
					if (selected < 0 || selected >= hList.Count) return null;
					return hList[selected];
				}
				// While a history jump is pending, this reports the entry that was current before
				// the jump.
				return prevData;
			}
		}

		/// <summary>リストを全て消去し、選択をリセットする</summary>
		public void Reset() {
			ClearList(0);
			selected = -1;
			enable = true;
		}

		/// <summary>履歴ボタンのドロップ直前の項目設定処理、比較的重い</summary>
		private void OnDropDownOpening(object sender, System.EventArgs e) {
			// Matches EnableHistoryMenu: with one entry or none, the drop-down is left unchanged.
			if (hList.Count <= 1) return;
			hButton.DropDownItems.Clear();
			// Items are listed newest first, each built with its list index i, which OnMenuClick
			// casts back from Tag; the current entry is disabled.
			for (int i = hList.Count - 1; i >= 0; i--) {
				HistoryData nData = hList[i];
				ToolStripMenuItem nItem = MenuTool.NewMenuItem(MenuTool.ReduceMenuTitle(nData.Title), nData.IconImage, i, hEvent);
				hButton.DropDownItems.Add(nItem);
				if (i == selected) nItem.Enabled = false;
			}
		}

		/// <summary>ドロップダウンの項目を選択した場合の処理</summary>
		private void OnMenuClick(object sender, System.EventArgs e) {
			ToolStripMenuItem nItem = (ToolStripMenuItem)sender;
			if (nItem.Tag != null) ChangeSelection((int)nItem.Tag);
		}

		/// <summary>履歴上の場所を選ぶ、破棄しない注意</summary>
		private void ChangeSelection(int index) {
			prevData = NowData;
			// The list is not trimmed here, so forward entries survive a jump back.
			HistoryData data = hList[selected = index];
			enable = false;
			if (data.IsFolder) {
				SelectTree(data.FolderNode, data.HotNodes, data.TopIndex);
			} else {
				SelectPath(data.Path, data.HotNodes, data.TopIndex);
			}
			DelayFocus();
		}

		/// <summary>より最近のノードへ</summary>
		public void GoForward() {
			if (selected + 1 < hList.Count) ChangeSelection(selected + 1);
		}

		/// <summary>過去のノードへ</summary>
		public void GoBack() {
			if (selected - 1 >= 0) ChangeSelection(selected - 1);
		}

		/// <summary>新規位置への遷移を記録</summary>
		public void Push(FavNode inNode) {
			if (enable && inNode != null) {
				HistoryData newData = new HistoryData(inNode);
				int index = hList.FindIndex(hData => {
					if (hData.IsFolder != newData.IsFolder) return false;
					return hData.IsFolder ? hData.FolderNode == newData.FolderNode : hData.Path == newData.Path;
				});
				// 選択点より前であった場合はリストから除く
				if (index >= 0 && index <= selected) {
					hList.RemoveAt(index);
					selected--;
				}
				ClearList(selected + 1);
				hList.Add(newData);
				selected++; // = hList.Count -1
			}
			// Runs even when nothing was recorded, which ends the suppression set by
			// ChangeSelection.
			enable = true;
		}

		/// <summary>指定の位置から後ろの履歴を消去する</summary>
		private void ClearList(int index) {
			while (index < hList.Count) hList.RemoveAt(index);
		}

		/// <summary>存在しないフォルダノードへの参照を除去</summary>
		public void ClearRemovedFolderData() {
			for (int i = 0; i < hList.Count; ) {
				HistoryData data = hList[i];
				if (data.IsFolder && data.FolderNode.RemovedFolder) {
					// A removal at or before the current entry shifts the index down one, keeping
					// it on the same entry, or on the one before if the current entry itself was
					// removed.
					if (i <= selected) selected--;
					hList.RemoveAt(i);
				} else {
					i++;
				}
			}
		}
	}
}
