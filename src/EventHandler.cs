/*
 * Declares delegate types that fix the callback signatures used across the program. They range
 * from single-value notifications to ones carrying FavNode values, WinForms controls, drag-drop
 * data, and search or copy parameters. The delegates hold no state; each only sets the argument
 * and return types a handler must match. Names beginning with Ret mark delegates whose handlers
 * hand a value back to the caller.
 */
using System.Drawing;
using System.Windows.Forms;

namespace iCBM3;

public delegate void ObjectEventHandler(object o);
public delegate void IntegerEventHandler(int n);
public delegate void BooleanEventHandler(bool b);
public delegate void RectangleEventHandler(Rectangle inRect);
public delegate void TreeNodeEventHandler(TreeNode inTree);
public delegate void NoArgsEventHandler();
public delegate void CommandTypeEventHandler(CommandType c);

public delegate void String3EventHandler(string t, string u, string v);
public delegate void StringEventHandler(string msg);
/// <summary>
/// When several handlers are combined into one multicast instance of a value-returning delegate,
/// invoking it runs them all in order. Only the last handler's result is returned.
/// </summary>
public delegate bool RetBooleanEventHandler();
public delegate bool RetBooleanStringEventHandler(string msg);
public delegate FavNode RetFavNodeEventHandler();
public delegate FavNode[] RetFavNodesEventHandler();
public delegate int RetIntegerEventHandler();
public delegate string ConvertMethod(string inText);

/// <summary>
/// The handler returns a DragDropEffects value chosen from the pressed mouse button and the dragged
/// nodes.
/// </summary>
public delegate DragDropEffects BeforeDragDropEventHandler(MouseButtons inButton, FavNode[] inNodes);
public delegate int CreateItemEventHandler(FavNode inNode, FavNode target, bool insert);
public delegate void DispBrowserPanelEventHandler(Image inImage, string inURL);
public delegate void DispForceMessageEventHandler(string msg, Color color, bool force);
public delegate void DispTextBoxEventHandler(int inPosition, string inText);
public delegate void DoPostAction2EventHandler(PostAction pa, FavNode[] inNodes);
public delegate void DoPostActionEventHandler(PostAction pa, FavNode inNode);
public delegate void DropNewItemEventHandler(Control control, object mode, string inTitle, object inURL);
public delegate void EnableDropEventHandler(FavNode target, FavNode parent, DragEventArgs e);
/// <summary>
/// The B variants add a topIndex integer to the node-and-array pair of their plain counterparts;
/// SelectPathBEventHandler follows the same pattern.
/// </summary>
public delegate void FavNode2BEventHandler(FavNode inNode, FavNode[] hotNodes, int topIndex);
public delegate void FavNode2EventHandler(FavNode inNode, FavNode[] hotNodes);
public delegate void FavNodeEventHandler(FavNode inNode);
public delegate void InlineEditEventHandler(Control inCont, bool enable);
public delegate bool IsMatchNewsEventHandler(FavNode inNode, string dispItem);
/// <summary>
/// Takes a String3EventHandler as its second argument, so a handler given a path can pass strings
/// back three at a time through that callback.
/// </summary>
public delegate void LoadHistoryEventHandler(string inPath, String3EventHandler d);
public delegate void MoveItemsEventHandler(DragDropEffects effect, CommandType mode, FavNode target, int offset, FavNode[] srcNodes);
public delegate void NewTreeEventHandler(FavNode inNode, TreeNodeCollection inTrees);
/// <summary>
/// Uses the sender-plus-EventArgs shape, unlike the other delegates declared here.
/// </summary>
public delegate void NotifyEventHandler(object sender, NotifyEventArgs e);
public delegate void OpenAppFileEventHandler(string inExec, string inArgs);
/// <summary>
/// The four OpenURLWith delegates share an index first argument. They differ only in what is
/// passed: a CopyParameter, a URL string, one FavNode or a FavNode array.
/// </summary>
public delegate void OpenURLWithEventHandler(int index, CopyParameter inPar);
public delegate void OpenURLWith2EventHandler(int index, string inURL);
public delegate void OpenURLWith3EventHandler(int index, FavNode inNode);
public delegate void OpenURLWith4EventHandler(int index, FavNode[] inNodes);
public delegate bool SearchEventHandler(object inMethod, string inKey);
public delegate void SearchMethodChangedEventHandler(bool[] inOptions);
public delegate void SearchParametersEventHandler(SearchParameter inPar);
public delegate bool SelectPathBEventHandler(string inPath, FavNode[] hotNodes, int topIndex);
public delegate bool SelectPathEventHandler(string inPath, FavNode[] hotNodes);
public delegate void SetToolTipEventHandler(Control inCont, string msg);
public delegate void ShowTagMenuEventHandler(Control inCont, Point inP, string inTag);
public delegate FavNode SolveAliasEventHandler(string alias);
public delegate void StartNotifyEventHandler(int delay, int delta);

public delegate ListViewItem GetNowListItemEventHandler(FavNode inNode);

public delegate void DispFolderEventHandler(FavNode inNode, FavNode[] hotNodes, int topIndex);
public delegate void DispMessageEventHandler(string msg, Color color);
public delegate void DispNewsEventHandler(NewsParameter inPar);
/// <summary>
/// Returns an int, whereas SaveOPMLEventHandler returns a bool.
/// </summary>
public delegate int SaveFavEventHandler(BookmarkFile inInfo);
public delegate bool SaveOPMLEventHandler(string inPath, FavNode inNode, bool extend, bool alias);
