/*
 * Builds a stretched tool strip from a packed layout string and handles drag and right-click on
 * its browser buttons, the items whose Tag is a plain int. SetupToolBar disposes the old items and
 * adds buttons for each known layout token in order. When the browser token appears, it also
 * rebuilds the shared browser menu. During a drag, OnDragOver keeps the int-tagged item under the
 * pointer highlighted and remembered in beforeItem, and OnDragDrop copies that item's Tag onto the
 * strip before raising DragDrop. A right-click on such an item stores its index in browserIndex
 * and shows the browser menu, whose clicks raise OpenURLWith.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3 {
	/// <summary>コマンドツールバーの処理(ドラッグオーバー処理)</summary>
	public class CommandBarClass : ToolStrip {
		/// <summary>マウス位置に合わせてハイライトしているアイテム</summary>
		private ToolStripItem beforeItem;
		/// <summary>
		/// Items of the layout-switch context menu built for the 構成 token. SetupToolBar compares
		/// old drop-downs against this collection so that this menu is not disposed when the
		/// toolbar is rebuilt. It keeps its previous value when the layout has no 構成 token.
		/// </summary>
		public System.Windows.Forms.ToolStripItemCollection LayoutMenuItems;
		/// <summary>
		/// One context menu reused across rebuilds: the ブラウザ case refills it, and OnMouseDown
		/// relabels its first entry for whichever browser button was right-clicked.
		/// </summary>
		private ContextMenuStrip browserMenu;
		/// <summary>
		/// Index into PrefTool.browsers of the last right-clicked browser button. It is -1 after a
		/// mouse-down anywhere else, which makes OnBrowserMenuClick ignore the menu click.
		/// </summary>
		private int browserIndex;
		private System.ComponentModel.IContainer components;

		/// <summary>コンストラクタ(コンポーネント初期化)</summary>
		public CommandBarClass() {
			InitializeComponent();
			browserMenu = new ContextMenuStrip();
			// ツールバーを全幅に引き伸ばす
			Stretch = true;
			// Without AllowDrop the strip receives no drag events, so the OnDrag overrides below
			// would never run.
			AllowDrop = true;
		}

		/// <summary>
		/// Raised by OnBrowserMenuClick with the browser index and the CopyParameter of the chosen
		/// menu entry.
		/// </summary>
		public event OpenURLWithEventHandler OpenURLWith;

		/// <summary>外観の設定</summary>
		public void SetupAppearance() {
			// Copies AppearanceTool's current static values; nothing here follows later changes,
			// so this must be called again after they change.
			BackColor = AppearanceTool.skin_bg;
			BackgroundImageLayout = AppearanceTool.skin_layout;
			BackgroundImage = AppearanceTool.skin_image;
			ForeColor = AppearanceTool.toolbar_caption_fg;
		}

		/// <summary>境目地点を示すマークを消す</summary>
		private void ResetTracking() {
			// Color.Empty drops the item's own colour so it falls back to the strip's appearance;
			// beforeItem is left as is, so the caller decides whether tracking continues.
			if (beforeItem != null) beforeItem.BackColor = Color.Empty;
		}

		/// <summary>マークを消して追跡を止める</summary>
		private void StopTracking() {
			ResetTracking();
			beforeItem = null;
		}

		/// <summary>境目地点を表示</summary>
		private void UpdateTracking(ToolStripItem inItem) {
			// Repaints only when the pointer reaches a different item, and the old highlight is
			// cleared first, so at most one item is highlighted at a time.
			if (inItem != beforeItem) {
				ResetTracking();
				inItem.BackColor = Color.FromKnownColor(KnownColor.Highlight);
				beforeItem = inItem;
			}
		}

		/// <summary>ドラッグ処理受け付けだけにする</summary>
		protected override void OnDragEnter(DragEventArgs drgevent) {
			// Only forwards to the base, which raises DragEnter; because OnDragOver calls this on
			// every move, the DragEnter handlers decide the effect each time.
			base.OnDragEnter(drgevent);
		}

		/// <summary>ドラッグ移動中の処理</summary>
		protected override void OnDragOver(DragEventArgs drgevent) {
			// Re-runs the DragEnter handlers to set Effect for the current data; base.OnDragOver
			// is not called, so DragOver subscribers are not raised.
			OnDragEnter(drgevent);
			if (drgevent.Effect != DragDropEffects.None) {
				// DragEventArgs carries screen coordinates, so they are converted to client
				// coordinates before hit-testing.
				Point localMouse = this.PointToClient(new Point(drgevent.X, drgevent.Y));
				ToolStripItem curItem = GetItemAt(localMouse);
				// Only items whose Tag is exactly a boxed int count as drop targets, matching the
				// int index OnMouseDown reads. A CommandType tag, as set on the Podcast and
				// history buttons, fails this test because an enum's runtime type is not int.
				if (curItem != null && curItem.Tag != null && curItem.Tag.GetType() == typeof(int)) {
					UpdateTracking(curItem);
					// Accepting AllowedEffect lets the drop proceed with whatever the drag source
					// permits.
					drgevent.Effect = drgevent.AllowedEffect;
				} else {
					// Over a gap or a non-browser item, the highlight and beforeItem are cleared
					// and the drop is refused.
					StopTracking();
					drgevent.Effect = DragDropEffects.None;
				}
			} else {
				drgevent.Effect = DragDropEffects.None;
			}
		}

		/// <summary>ドラッグが出て行った時の処理</summary>
		protected override void OnDragLeave(EventArgs e) {
			// Clearing beforeItem keeps a later drop from reusing a stale target; base.OnDragLeave
			// is not called, so DragLeave subscribers are not raised.
			StopTracking();
		}

		/// <summary>ドロップ位置のアイテムのタグを記録する</summary>
		protected override void OnDragDrop(DragEventArgs drgevent) {
			// The target's Tag is copied to the strip before StopTracking clears beforeItem and
			// before base.OnDragDrop raises DragDrop, so DragDrop handlers read the drop target's
			// index from this.Tag.
			this.Tag = beforeItem.Tag;
			StopTracking();
			base.OnDragDrop(drgevent);
		}

		/// <summary>ブラウザボタンが右クリックされたらブラウザメニューを出す</summary>
		protected override void OnMouseDown(MouseEventArgs mea) {
			base.OnMouseDown(mea);
			ToolStripItem item = GetItemAt(mea.Location);
			// Only a right-button press on an int-tagged item opens the browser menu; any other
			// press sets browserIndex to -1.
			if (item != null && item.Tag != null && item.Tag.GetType() == typeof(int) && mea.Button == MouseButtons.Right) {
				browserIndex = (int)item.Tag;
				// Entry 0 is the red placeholder built by the ブラウザ case, with a CopyParameter tag.
				// Its text and the parameter's name are rewritten to the browser's name followed
				// by で表示, so one entry serves every browser button.
				ToolStripMenuItem wItem = (ToolStripMenuItem)browserMenu.Items[0];
				((CopyParameter)wItem.Tag).name = wItem.Text = PrefTool.browsers[browserIndex].Name + "で表示";
				// The menu is shown at the click point, given in this strip's client coordinates.
				browserMenu.Show(this, mea.Location);
			} else {
				browserIndex = -1;
			}
		}

		/// <summary>表示方法メニュー項目が選択された時</summary>
		private void OnBrowserMenuClick(object sender, System.EventArgs e) {
			ToolStripMenuItem nItem = sender as ToolStripMenuItem;
			// A -1 index means the last mouse-down was not on a browser button. A tag that is not
			// a CopyParameter reaches the event as null through the as-cast.
			if (nItem.Tag != null && browserIndex != -1) {
				CopyParameter param = nItem.Tag as CopyParameter;
				OpenURLWith(browserIndex, param);
			}
		}

		/// <summary>ツールバーのボタンを起動オプションに従って配置し直し</summary>
		public void SetupToolBar(System.EventHandler menuEvent, DisplayHistory inHist) {
			// 項目を置き換える用なので置き換え前に内容を空にする。
			ToolStripItem[] oldItems = new ToolStripItem[Items.Count];
			// The items are copied out before Clear so they can still be disposed after they leave
			// the strip.
			Items.CopyTo(oldItems, 0);
			Items.Clear();
			foreach (ToolStripItem oldItem in oldItems) {
				// The history button belongs to DisplayHistory and is reused.
				if (oldItem == inHist.MenuButton) continue;
				// Drop-down buttons own separate drop-down windows, so those are disposed
				// explicitly along with the item.
				ToolStripDropDownItem oldDrop = oldItem as ToolStripDropDownItem;
				// The layout menu stays reachable through LayoutMenuItems.
				if (oldDrop != null && oldDrop.HasDropDownItems && oldDrop.DropDownItems != LayoutMenuItems) oldDrop.DropDown.Dispose();
				oldItem.Dispose();
			}
			ToolStripItem item;
			ToolStripDropDownButton db;
			List<ToolStripItem> items = new List<ToolStripItem>();
			ContextMenuStrip cmenu;
			// Each token in the unpacked layout adds its buttons in the order read, so the toolbar
			// order follows the layout; tokens that match no case add nothing.
			foreach (string wLayout in XmlTool.Unpack(AppearanceTool.toolbar_btns_layout)) {
				switch (wLayout) {
					//
					// 同期ボタン
					//
					case "同期":
						items.Add(ToolStripTool.NewToolBarDropDownButton(wLayout, "ブックマーク同期", IconType.Refresh, 
							MenuTool.NewMenuItem(CommandType.SynchroSelect, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.SynchroAll, menuEvent, false)));
						break;
					case "個別同期":
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.SynchroSelect), IconType.Refresh, CommandType.SynchroSelect, menuEvent));
                        break;
					case "全同期": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.SynchroAll), IconType.Refresh, CommandType.SynchroAll, menuEvent));
						break;
					//
					// 更新チェックの開始・中止ボタン
					//
					case "開始": 
						items.Add(ToolStripTool.NewToolBarDropDownButton(wLayout, "更新チェック", IconType.Connect, 
							MenuTool.NewMenuItem(CommandType.StartSelect, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.StartAll, menuEvent, false)));
						break;
					case "個別開始": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.StartSelect), IconType.Connect, CommandType.StartSelect, menuEvent));
						break;
					case "全開始": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.StartAll), IconType.Connect, CommandType.StartAll, menuEvent));
						break;
					case "中止": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Stop), IconType.Stop, CommandType.Stop, menuEvent));
                        break;
					case "解除": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Reset), IconType.OffFeed, CommandType.Reset, menuEvent));
                        break;
					//
					// 既読・未読ボタン
					//
					case "既読": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Read), IconType.Read, CommandType.Read, menuEvent));
						break;
					case "未読": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Unread), IconType.Unread, CommandType.Unread, menuEvent));
						break;
					//
					// 全アイテムを列挙するための簡易メニュー
					//
					case "列挙":
						items.Add(ToolStripTool.NewToolBarDropDownButton(wLayout, "項目列挙", IconType.Entries, 
							MenuTool.NewMenuItem(CommandType.AllEntryItems, menuEvent, false),	 
							MenuTool.NewMenuItem(CommandType.AllNextCheckTimes, menuEvent, false), 
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.EnumNewItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.EnumUnreadItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.FlattenNewItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.FlattenUnreadItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.EnumErrorItems, menuEvent, false), 
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.AllSpecialItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.AllHibernateFeeds, menuEvent, false),	 
							MenuTool.NewMenuItem(CommandType.AllAppItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.AllMemoItems, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.AllAliasItems, menuEvent, false)));
						break;
					//
					// 訪問履歴のメニュー
					//
					case "履歴":
						// The history drop-down is created empty, and SearchTool fills its items
						// afterwards.
						items.Add(db = ToolStripTool.NewToolBarDropDownButton(wLayout, "訪問履歴", IconType.History, null));
						SearchTool.SetupEnumHistoryMenu(db.DropDownItems, menuEvent, false);
						break;
					case "ホーム": 
                        items.Add(ToolStripTool.NewToolBarButton("ホ-ム", Constants.GetMenuTitle(CommandType.GoHome), IconType.GoHome, CommandType.GoHome, menuEvent));
						break;
					case "戻る": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.GoBack), IconType.GoBack, CommandType.GoBack, menuEvent));
						break;
					case "進む": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.GoForward), IconType.GoForward, CommandType.GoForward, menuEvent));
						break;
					case "辿る": 
						// Adds back, forward and the DisplayHistory drop-down as one group. The
						// last is the shared instance from inHist, which is why the disposal loop
						// above skips it.
						items.Add(ToolStripTool.NewToolBarButton("戻る", Constants.GetMenuTitle(CommandType.GoBack), IconType.GoBack, CommandType.GoBack, menuEvent));
						items.Add(ToolStripTool.NewToolBarButton("進む", Constants.GetMenuTitle(CommandType.GoForward), IconType.GoForward, CommandType.GoForward, menuEvent));
						items.Add(inHist.MenuButton);
						break;
					case "親へ": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.MoveToParent), IconType.ToParent, CommandType.MoveToParent, menuEvent));
						break;
					//
					// 木の開閉
					//
					case "ツリー":
						items.Add(ToolStripTool.NewToolBarDropDownButton(wLayout, "ツリーを開閉", IconType.Tree,
							MenuTool.NewMenuItem(CommandType.ExpandAllTree, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.ExpandLowerTree, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.CollapseOtherTree, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.CollapseLowerTree, menuEvent, false)));
						break;
					//
					// 新規作成
					//
					case "新規":
						cmenu = new ContextMenuStrip();
						cmenu.Items.AddRange(new ToolStripItem[] {
							MenuTool.NewMenuItem(CommandType.CreateItem, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.CreateFolder, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.InsertLine, menuEvent, false),
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.CreateAlias, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.CreateClone, menuEvent, false)});
                        // A split button runs its main command on click and uses the
                        // ContextMenuStrip built just before it as its menu.
                        items.Add(ToolStripTool.NewToolBarSplitButton(wLayout, Constants.GetMenuTitle(CommandType.CreateItem), IconType.CreateItem, CommandType.CreateItem, menuEvent, cmenu));
						break;
					//
					// 編集
					//
					case "編集":
						cmenu = new ContextMenuStrip();
						cmenu.Items.AddRange(new ToolStripItem[] { 
							MenuTool.NewMenuItem(CommandType.Edit, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.TextConverter, menuEvent, false)});
						items.Add(ToolStripTool.NewToolBarSplitButton(wLayout, Constants.GetMenuTitle(CommandType.Edit), IconType.Edit, CommandType.Edit, menuEvent, cmenu));
						break;
					//
					// 削除
					//
					case "削除":
						items.Add(ToolStripTool.NewToolBarDropDownButton(wLayout, "選択項目を削除", IconType.Trash,  
							MenuTool.NewMenuItem(CommandType.MoveToTrash, menuEvent, false),	
							MenuTool.NewMenuItem(CommandType.Remove, menuEvent, false), 
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.EmptyTrash, menuEvent, false)));
						break;
					//
					// エクスポート
					//
					case "保存": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Export), IconType.Export, CommandType.Export, menuEvent));
						break;
					//
					// コピー
					//
					case "コピー":
						items.Add(db = ToolStripTool.NewToolBarDropDownButton("コピ-", wLayout, IconType.Copy,   
							MenuTool.NewMenuItem(CommandType.CopyURL, menuEvent, false),
							MenuTool.NewMenuItem(CommandType.CopyRSS, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.CopyTitle, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.CopyComment, menuEvent, false), 
							MenuTool.NewSeperator()));
						MenuTool.AppendToolStripMenuItems(db.DropDownItems, CommandType.CopyTemplate, menuEvent, false);
						break;
					//
					// 貼付
					//
					case "貼付": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.Paste), IconType.Paste, CommandType.Paste, menuEvent));
						break;
					//
					// デスクトップ通知表示
					//
					case "通知": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.ShowNotify), IconType.Notify, CommandType.ShowNotify, menuEvent));
						break;
					//
					// ドロップ窓呼び出し
					//
					case "登録": 
                        items.Add(ToolStripTool.NewToolBarButton(wLayout, Constants.GetMenuTitle(CommandType.ShowPocket), IconType.Drop, CommandType.ShowPocket, menuEvent));
						break;
					//
					// 配置切り替え
					//
					case "構成":
						cmenu = new ContextMenuStrip();
						cmenu.Items.AddRange(new ToolStripItem[] { 
							MenuTool.NewMenuItem(CommandType.ChangeLayout0, menuEvent, false),	
							MenuTool.NewMenuItem(CommandType.ChangeLayout1, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.ChangeLayout2, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.ChangeLayout3, menuEvent, false)});
						// Saved so that the next SetupToolBar call does not dispose this menu.
						this.LayoutMenuItems = cmenu.Items;
                        items.Add(ToolStripTool.NewToolBarSplitButton(wLayout, Constants.GetMenuTitle(CommandType.ChangeLayout), IconType.Layout, CommandType.ChangeLayout, menuEvent, cmenu));
						break;
					//
					// 音声の制御
					//
					case "放送":
                        items.Add(db = ToolStripTool.NewToolBarDropDownButton(wLayout, "Podcast", ImageList32.GetImage(ImageList32.GetIconIndex(FavType.Podcast, 0)),   
							MenuTool.NewMenuItem(CommandType.PlayPodcast, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.DownloadPodcast, menuEvent, false)));
						// The Tag is set to a CommandType after creation; as an enum, it keeps
						// this button out of the int-tag drag and right-click handling.
						db.Tag = CommandType.PlayPodcast;
						break;
					//
					// オプションなどのメニュー
					//
					case "設定":
						cmenu = new ContextMenuStrip();
						cmenu.Items.AddRange(new ToolStripItem[] { 
							MenuTool.NewMenuItem(CommandType.Option, menuEvent, false),	
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.EditAppearance, menuEvent, false), 
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.EditMenuFolderTree, menuEvent, false),  
							MenuTool.NewMenuItem(CommandType.EditMenuTagCloud, menuEvent, false),  
							MenuTool.NewMenuItem(CommandType.EditMenuItemList, menuEvent, false),  
							MenuTool.NewMenuItem(CommandType.EditMenuSearchBar, menuEvent, false), 
							MenuTool.NewSeperator(),
							MenuTool.NewMenuItem(CommandType.ShowErrorLog, menuEvent, false), 
							MenuTool.NewMenuItem(CommandType.RemoveUncoupledEntry, menuEvent, false)});
                        items.Add(ToolStripTool.NewToolBarSplitButton(wLayout, wLayout, IconType.Option, CommandType.Option, menuEvent, cmenu));
						break;
					//
					// 項目を表示する別のブラウザ起動
					//
					case "ブラウザ":
						// nCount advances for every configured browser, shown or not, so each
						// button's int equals its browser's index in PrefTool.browsers. With
						// browsers [missing, active, active], the buttons get 1 and 2.
						int nCount = 0;
						foreach (BrowserFile wFile in PrefTool.browsers) {
							if (wFile.Exists && wFile.Active) {
								items.Add(item = ToolStripTool.NewToolBarButton(" ", wFile.ToolTipText, wFile.icon, nCount, menuEvent));
								// The button at the default-browser index is shown checked; if
								// that browser is missing or inactive, no button is checked.
								if (nCount == PrefTool.launch_browser_default) ((ToolStripButton)item).CheckState = CheckState.Checked;
							}
							nCount++;
						}
						// The shared browser menu is rebuilt on each layout pass that contains
						// this token. It holds a blank red placeholder first, which OnMouseDown
						// fills in, then a separator and the OpenUrlWith entries, all routed to
						// OnBrowserMenuClick.
						browserMenu.Items.Clear();
						EventHandler ev = new EventHandler(OnBrowserMenuClick);
						item = MenuTool.NewMenuItem(string.Empty, new CopyParameter(string.Empty, "$u$"), ev);
						item.ForeColor = Color.Red;
						browserMenu.Items.Add(item);
						browserMenu.Items.Add(new ToolStripSeparator());
						MenuTool.AppendToolStripMenuItems(browserMenu.Items, CommandType.OpenUrlWith, ev, false);
						break;
					//
					// セパレータ
					//
					case "|": 
						items.Add(MenuTool.NewSeperator());
						break;					
					default: break;
				}
			}
			// Items are added in one batch after the whole layout is read, and Invalidate followed
			// by Update repaints the strip at once.
			Items.AddRange(items.ToArray());
			this.Invalidate();
			this.Update();
		}

		/// <summary>リソースの解放</summary>
		protected override void Dispose(bool disposing) {
			// Only the components container is disposed here before the base disposal runs.
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>コンポーネントの初期化</summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		} 
	}
}
