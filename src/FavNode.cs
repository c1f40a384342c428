/*
 * Represents one entry of a bookmark tree, such as a root, folder, feed, feed article, item, app,
 * memo, alias or separator. Each node holds its texts, date strings, check state, and links to the
 * list and tree view entries that show it. A node becomes a container only when its constructor
 * creates the child list, and IsFolder tests just for that list. The Add methods create a typed
 * child under this node and return it, while Update, Edit and Remove mark the owning feed database
 * or bookmark file as changed. Most path, display and permission queries are delegated to FavTool,
 * and the Enable properties combine the node's type, its top ancestor's type and that ancestor's
 * bookmark file settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace iCBM3
{
	//===================================================================================================
	// ブックマーク情報
	//===================================================================================================
	public class FavNode
	{
		//-----------------------------------------------------------------------------------------------
		// メンバ
		//-----------------------------------------------------------------------------------------------
		public FavType type;         // 種類
		/// <summary>
		/// Only AddMemo and AddAlias assign this; every other node keeps the default of zero.
		/// </summary>
		public int icon;             // アイコン番号 type = memo, alias の時のみ
		public FavNode parent;       // 親ノード
		/// <summary>
		/// The date fields hold display text, and a dash means no date. Update writes modified as
		/// yyyy/MM/dd HH:mm:ss, so for dates in that form the comparer's text order is also
		/// chronological order.
		/// </summary>
		public string added = "-";   // 追加/登録日時
		public string visited = "-"; // 訪問した日時
		public string modified = "-";// 更新された日時
		public string title;         // タイトル
		public string comment;       // 説明
		public string url;           // URL
		public string rss;           // RSS
		public string lastcheck = "-";// 最終チェック日
		/// <summary>
		/// A non-empty value is what makes Entry true, so this string doubles as the flag for nodes
		/// that take part in checking.
		/// </summary>
		public string hash = "";     // テキストハッシュ計算用
		public bool nextCheck = false;// 次のチェック対象項目か
		public FavStatus status;     // 状態
		public string error;         // エラー文字列
		/// <summary>
		/// Error, Success and Busy set this together with error, so the two stay consistent when
		/// changed through them.
		/// </summary>
		public FavResult result = FavResult.Success;     // 登録・チェック時の結果
		public ListViewItem list;    // リスト表示されている場合
		public TreeNode tree;        // ツリー表示されている場合
		/// <summary>
		/// BookmarkInfo reads this on the top ancestor and casts it to BookmarkFile, so on such an
		/// ancestor it must be either a BookmarkFile or null.
		/// </summary>
		public object store;         // ブックマークの時の情報
		/// <summary>
		/// Null for types the constructor does not list. Clear, the indexer, LastIndex, LastNode
		/// and every Add method dereference it without a check.
		/// </summary>
		public List<FavNode> child;  // 子ノード集合
		//-----------------------------------------------------------------------------------------------
		// コンストラクタ
		//-----------------------------------------------------------------------------------------------
		public FavNode(FavType inType, FavNode inParent, string inTitle, string inComment, string inURL, string inRSS)
		{
			// Every other constructor funnels into this one, passing empty strings for omitted
			// texts; the parameterless form builds a root titled Root with no parent.
			type  = inType;
			parent = inParent;
			title   = inTitle;
			comment = inComment;
			url     = inURL;
			rss     = inRSS;

			// Any type missing from these cases leaves child null, which is exactly what makes
			// IsFolder false for it.
			switch(type){
				case FavType.Root:
				case FavType.Scrap:
				case FavType.Bookmark:
				case FavType.Trash:
				case FavType.Folder:
				case FavType.Unknown:
					child = new List<FavNode>();
					break;
				case FavType.Feed:
					// Setting Entry stores a marker hash and also resets modified to a dash, so a
					// new feed shows no update date.
					Entry = true;		// フィードの時はチェック用ハッシュ付加
					child = new List<FavNode>();
					break;
			}
		}
		public FavNode(FavType inType, string inTitle, string inComment) : this(inType, null, inTitle, inComment, "", "")
		{
		}
		public FavNode(FavType inType, string inTitle, string inComment, string inURL) : this(inType, null, inTitle, inComment, inURL, "")
		{
		}
		public FavNode(FavType inType, FavNode inParent, string inTitle) : this(inType, inParent, inTitle, "", "", "")
		{
		}
		public FavNode(FavType inType, string inTitle) : this(inType, null, inTitle, "", "", "")
		{
		}
		public FavNode(FavType inType) :this(inType, null, "", "", "", "")
		{
		}
		public FavNode() : this(FavType.Root, null, "Root", "", "", "")
		{
		}
		//-----------------------------------------------------------------------------------------------
		// ノード追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddNode(FavNode inNode)
		{
			// A child added to an Unknown-type node keeps whatever parent it already had, so
			// walking up from it still reaches its original tree.
			if (type != FavType.Unknown){
				inNode.parent = this;
			}
			child.Add(inNode);
			return inNode;
		}
		//-----------------------------------------------------------------------------------------------
		// ノード挿入
		//-----------------------------------------------------------------------------------------------
		public FavNode InsertNode(int index, FavNode inNode)
		{
			if(type != FavType.Unknown){
				inNode.parent = this;
			}
			// Uses the same parent rule as AddNode. The index follows List.Insert, so it may equal
			// the child count to append, and any value outside 0..Count throws.
			child.Insert(index, inNode);
			return inNode;
		}
		//-----------------------------------------------------------------------------------------------
		// フォルダ追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddFolder(string inTitle, string inComment)
		{
			FavNode node;
			// Unlike AddNode and InsertNode, the typed Add methods set the parent through the
			// constructor and do not check this node's own type.
			child.Add(node = new FavNode(FavType.Folder, this, inTitle, inComment, "", ""));
			return node;
		}
		public FavNode AddFolder(string inTitle)
		{
			return AddFolder(inTitle, "");
		}
		//-----------------------------------------------------------------------------------------------
		// フィード追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddFeed(string inTitle, string inComment, string inURL, string inRSS)
		{
			FavNode node;
			child.Add(node = new FavNode(FavType.Feed, this, inTitle, inComment, inURL, inRSS));
			return node;
		}
		public FavNode AddFeed(string inTitle, string inURL, string inRSS)
		{
			return AddFeed(inTitle, "", inURL, inRSS);
		}
		//-----------------------------------------------------------------------------------------------
		// アイテム追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddItem(string inTitle, string inComment, string inURL)
		{
			FavNode node;
			child.Add(node = new FavNode(FavType.Item, this, inTitle, inComment, inURL, ""));
			return node;
		}
		public FavNode AddItem(string inTitle, string inURL)
		{
			return AddItem(inTitle, "", inURL);
		}
		//-----------------------------------------------------------------------------------------------
		// ポッドキャスト追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddPodcast(string inTitle, string inComment, string inURL, string inEnc)
		{
			FavNode node;
			// A podcast is stored as an Item whose rss field holds the enclosure text. Under a
			// feed, IsPodcast later recognises it by that field being non-empty.
			child.Add(node = new FavNode(FavType.Item, this, inTitle, inComment, inURL, inEnc));
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// アプリ追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddApp(string inTitle, string inComment, string inPath, string inAdd, string inVisit, string inMod)
		{
			FavNode node;
			// For apps the url field carries the path, and the supplied date texts replace the
			// dash defaults.
			child.Add(node = new FavNode(FavType.App, this, inTitle, inComment, inPath, ""));
			node.added      = inAdd;		// 作成日時
			node.visited    = inVisit;		// 訪問日時
			node.modified   = inMod;		// 更新日時
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// 付箋追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddMemo(string inTitle, string inComment, string inAdd, string inMod, string inVisit, int icon)
		{
			FavNode node;
			// The parameter order here is added, modified, visited, which differs from AddApp and
			// AddAlias (added, visited, modified).
			child.Add(node = new FavNode(FavType.Memo, this, inTitle, inComment, "", ""));
			node.added      = inAdd;		// 追加日時
			node.modified   = inMod;		// 更新日時
			node.visited    = inVisit;		// 訪問日時
			node.icon       = icon;
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// エイリアス追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddAlias(string inTitle, string inComment, string inPath, string inAdd, string inVisit, string inMod, int icon)
		{
			FavNode node;
			// As with apps, the path is kept in url; icon is the only extra field compared with
			// AddApp.
			child.Add(node = new FavNode(FavType.Alias, this, inTitle, inComment, inPath, ""));
			node.added      = inAdd;		// 作成日時
			node.visited    = inVisit;		// 訪問日時
			node.modified   = inMod;		// 更新日時
			node.icon       = icon;
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// 区切り追加
		//-----------------------------------------------------------------------------------------------
		public FavNode AddSeperator()
		{
			FavNode node;
			// A separator has an empty title and no child list, and EnableCommon excludes it from
			// the icon, edit, check and create permissions.
			child.Add(node = new FavNode(FavType.Seperator, this, ""));
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// コメントを追加
		//-----------------------------------------------------------------------------------------------
		public void AppendComment(string inText)
		{
			comment = Macros.Append(comment, inText);
		}
		//-----------------------------------------------------------------------------------------------
		// ノードを削除
		//-----------------------------------------------------------------------------------------------
		public void Remove()
		{
			// A parentless node is left as is. Otherwise the node leaves its parent's list and the
			// parent is marked edited, but the node's own parent, list and tree references are not
			// cleared.
			if (parent != null){
				parent.child.Remove(this);		// 親から削除
				parent.Edit();
			}
		}
		public bool RemovedFolder
		{
			get
			{
				// True for any non-root, non-unknown node that either has no tree node or whose
				// tree node is no longer attached to a TreeView control.
				return type != FavType.Root && type != FavType.Unknown && (tree == null || (tree != null && tree.TreeView == null));
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 祖先のルートノードを取得
		//-----------------------------------------------------------------------------------------------
		public FavNode GrandParent
		{
			get
			{
				return FavTool.GetGrandParent(this);
			}
		}
		//-----------------------------------------------------------------------------------------------
		// フォルダに所属している場合にブックマーク情報を取得
		//-----------------------------------------------------------------------------------------------
		public BookmarkFile BookmarkInfo
		{
			get
			{
				// A node without a parent yields null, as does a top ancestor whose store is
				// empty.
				if(parent != null){
					FavNode node = GrandParent;
					if(node != null && node.store != null){
						return (BookmarkFile)node.store;
					}
				}
				return null;
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 指定のノード以下に存在するか
		//-----------------------------------------------------------------------------------------------
		public bool IsChildOf(FavNode pNode)
		{
			// A node without a child list cannot contain anything, so the ancestor search is
			// skipped for it.
			if (!pNode.IsFolder) return false;
			return FavTool.IsChildOf(this, pNode);
		}
		//-----------------------------------------------------------------------------------------------
		// お気に入り、ごみ箱フォルダに所属している場合にフォルダタイプを取得
		//-----------------------------------------------------------------------------------------------
		public SpecialFolderType BelongsTo
		{
			get
			{
				return FavTool.BelongsTo(this);
			}
		}
		//-----------------------------------------------------------------------------------------------
		// ノードの絶対パスを取得
		//-----------------------------------------------------------------------------------------------
		public string FullPath{
			get{
				return (FavTool.GetFullPath(this));
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 情報を更新
		//-----------------------------------------------------------------------------------------------
		public void Update()
		{
			// Checked entries and feed articles keep their modified text, and every other node is
			// stamped with the current local time. The node is then redrawn and reported as
			// edited, in that order.
			if(!Entry && !IsArticle){
				modified = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			}
			Display();
			Edit();
		}
		public void Edit()
		{
			if(parent != null){
				// Articles report to the feed database, while other nodes flag the bookmark file
				// of their top ancestor. A parentless node records nothing.
				if(IsArticle){
					Database.Edit();
				}else{
					GrandParent.BookmarkInfo.Edited = true;
				}
			}
		}
		public bool Entry
		{
			get
			{
				// The hash content is not inspected here; only whether it is empty matters.
				return hash.Length > 0;
			}
			set
			{
				// Turning the flag on stores a one-character marker and clears modified. Turning
				// it off clears the hash, lastcheck and the next-check flag, and resets the result
				// to success.
				if(value){
					hash = "X";
					modified = "-";
				}else{
					hash = "";
					lastcheck = "-";
					nextCheck = false;
					Success();
				}
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 状態を設定
		//-----------------------------------------------------------------------------------------------
		public void Error(string inMsg)
		{
			result = FavResult.Error;
			error  = inMsg;
		}
		public void Success()
		{
			result = FavResult.Success;
			error  = "";
		}
		public void Busy()
		{
			result = FavResult.Busy;
			error  = "";
		}
		//-----------------------------------------------------------------------------------------------
		// 複製情報作成
		//-----------------------------------------------------------------------------------------------
		public FavNode Clone()
		{
			FavNode node = FavTool.Copy(this);
			if(IsFolder){
				FavTool.Copy(node, this);
			}
			return node;
		}
		//-----------------------------------------------------------------------------------------------
		// 子ノードを全消去
		//-----------------------------------------------------------------------------------------------
		public void Clear()
		{
			// Only empties the list. The removed children keep their parent references, and
			// nothing is marked edited.
			child.Clear();
		}
		//-----------------------------------------------------------------------------------------------
		// 子ノード要素参照
		//-----------------------------------------------------------------------------------------------
		public FavNode this[int index]
		{
			get
			{
				// Valid indexes run from 0 to child count minus one; anything else throws from the
				// list.
				return child[index];
			}
			set
			{
				child[index] = value;
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 子ノードの後尾アクセス
		//-----------------------------------------------------------------------------------------------
		public int LastIndex{
			get{
				// This gives -1 for a node with no children, whereas LastNode returns null in that
				// case instead of throwing.
				return child.Count - 1;
			}
		}
		public FavNode LastNode{
			get{
				int last = child.Count - 1;
				if(last < 0){
					return null;
				}else{
					return child[last];
				}
			}
		}
		//-----------------------------------------------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------------------------------------------
		public bool IsFolder
		{
			get
			{
				// Feeds, roots, trash, scrap and unknown nodes also count as folders here, since
				// they all get a child list.
				return child != null;
			}
		}
		public bool IsRecent
		{
			get
			{
				return status == FavStatus.Recent;
			}
		}
		public bool IsNew
		{
			get
			{
				// Recent counts as new, so every recent node is also new but not the other way
				// round.
				return status == FavStatus.New || status == FavStatus.Recent;
			}
		}
		public bool IsUnread
		{
			get
			{
				// Any status other than None counts as unread, yet setting it to true always
				// yields New rather than Recent.
				return status != FavStatus.None;
			}
			set
			{
				status = (value ? FavStatus.New : FavStatus.None);
			}
		}
		public bool IsArticle
		{
			get
			{
				// Only direct children of a feed count; a deeper node under a feed is not an
				// article.
				return parent != null && parent.type == FavType.Feed;
			}
		}
		public bool IsPodcast
		{
			get
			{
				return IsArticle && rss.Length > 0;
			}
		}
		public bool IsBookmark
		{
			get
			{
				// Scrap and trash roots count as bookmarks too, through IsScrap.
				return type == FavType.Bookmark || IsScrap;
			}
		}
		public bool IsScrap
		{
			get
			{
				return type == FavType.Scrap || type == FavType.Trash;
			}
		}
		public bool InhibitFolder
		{
			get
			{
				// Only bookmark-type nodes can return true. The local variable type holds the file
				// format and hides the node's own type field inside this block.
				if(type == FavType.Bookmark){
					BookmarkFile info = BookmarkInfo;
					if(info != null){
						BookmarkType type = info.type;
						switch(type){
							case BookmarkType.Sleipnir:
							case BookmarkType.Chrome:
							case BookmarkType.Opera25B:
							case BookmarkType.Firefox_SQLite:
							case BookmarkType.Firefox_Json:
								return true;
						}
						return false;
					}
				}
				return false;
			}
		}
		//-----------------------------------------------------------------------------------------------
		// アイテム編集メソッド
		//-----------------------------------------------------------------------------------------------
		private bool EnableCommon
		{
			get
			{
				// Parentless roots and separators fail this test, so every permission built on it
				// is false for them.
				return parent != null && type != FavType.Seperator;
			}
		}
		public bool EnableIcon
		{
			get
			{
				bool ret = false;
				if(EnableCommon){
					if(type == FavType.Bookmark){
						ret = true;
					}else{
						// Apart from bookmark nodes, the answer depends on the top ancestor:
						// everything under a scrap root qualifies, everything under trash except a
						// trash-type node itself, and only articles under a bookmark root.
						switch(GrandParent.type){
							case FavType.Scrap:
								ret = true;
								break;
							case FavType.Trash:
								ret = type != FavType.Trash;
								break;
							case FavType.Bookmark:
								ret = IsArticle;
								break;
						}
					}
				}
				return ret;
			}
		}
		public bool EnableEdit
		{
			get
			{
				bool ret = false;
				// Special folders are never editable. Bookmark, scrap and trash nodes pass
				// directly, while under a bookmark root a non-article needs a file with Output set
				// and a parent whose format does not inhibit folders.
				if(!FavTool.IsSpecialFolder(this)){
					if(EnableCommon){
						if(IsBookmark){
							ret = true;
						}else{
							FavNode root = GrandParent;
							switch(root.type){
								case FavType.Scrap:
								case FavType.Trash:
									ret = true;
									break;
								case FavType.Bookmark:
									if(IsArticle){
										ret = true;
									}else{
										BookmarkFile info = root.BookmarkInfo;
										ret = (info != null && info.Output && !parent.InhibitFolder);
									}
									break;
							}
						}
					}
				}
				return ret;
			}
		}
		public bool EnableCheck
		{
			get
			{
				bool ret = false;
				// Only feeds, and items that are not feed articles, can be checked, and never
				// inside a trash root.
				if (type == FavType.Feed || (type == FavType.Item && !IsArticle)){
					ret = (EnableCommon && GrandParent.type != FavType.Trash);
				}
				return ret;
			}
		}
		public bool EnableCreate
		{
			get
			{
				bool ret = false;
				// Feeds never accept new children this way. Other nodes need a non-trash top
				// ancestor whose file has Output set and whose own format does not inhibit
				// folders.
				if(type != FavType.Feed){
					if(EnableCommon){
						FavNode root = GrandParent;
						if (root.type != FavType.Trash){
							BookmarkFile info = root.BookmarkInfo;
							ret = (info != null && info.Output && !InhibitFolder);
						}
					}
				}
				return ret;
			}
		}
		public bool EnableMove
		{
			get
			{
				bool ret = false;
				// Articles and parentless nodes cannot be moved; any other non-special node needs
				// a bookmark file with Output set.
				if(!FavTool.IsSpecialFolder(this)){
					if(IsArticle){
						ret = false;
					}else{
						if(parent == null){
							ret = false;
						}else{
							BookmarkFile info = BookmarkInfo;
							ret = (info != null && info.Output);
						}
					}
				}
				return ret;
			}
		}
		public bool EnableRemove
		{
			get
			{
				// Articles can be removed even though EnableMove is always false for them.
				return EnableMove || IsArticle;
			}
		}
		public bool EnableReset
		{
			get
			{
				return FavTool.ContainEnableReset(this);
			}
		}
		public bool EnableSetUnread
		{
			get
			{
				// Example: an article under a checked feed with status None qualifies, while the
				// same article with status New does not.
				return ((IsArticle && parent.Entry) || Entry) && !IsUnread;
			}
		}
		public bool EnableSetRead
		{
			get
			{
				return FavTool.ContainSetRead(this);
			}
		}
		//-----------------------------------------------------------------------------------------------
		// 表示更新
		//-----------------------------------------------------------------------------------------------
		public void Display()
		{
			// Redraws the node first and then refreshes titles, both through FavTool.
			FavTool.Display(this);
			FavTool.UpdateTitles(this);
		}
		public void UpdateInfo()
		{
			FavTool.UpdateInfo(this);
		}
		public string LabelTitle
		{
			get
			{
				return FavTool.GetLabelTitle(this);
			}
		}
	};					
}
