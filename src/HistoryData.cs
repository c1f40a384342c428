/*
 * One history entry, holding a folder node or, when the node's type is Unknown, the search
 * parameter stored in that node. The runtime type of the stored target decides whether the entry
 * counts as a folder or a search, and that choice picks the title and icon. Hot nodes and the top
 * index are kept alongside for the caller.
 */
using System.Drawing;

namespace iCBM3 {
  public class HistoryData {

    private object target;
    private FavNode[] hotNodes;
    private int topIndex;

    public HistoryData(FavNode inNode) {
      if (inNode.type != FavType.Unknown)
        target = inNode;
      else
        target = (SearchParameter)inNode.store;
    }

    /// <summary>
    /// Exact type comparison, so only a plain FavNode counts as a folder.
    /// </summary>
    public bool IsFolder { get { return target.GetType() == typeof(FavNode); } }

    /// <summary>
    /// Each cast throws when read on the other kind of entry.
    /// </summary>
    public FavNode FolderNode { get { return (FavNode)target; } }
    public SearchParameter Parameter { get { return (SearchParameter)target; } }

    public string Path { get { return SearchTool.GetAliasPath(Parameter); } }

    public FavNode[] HotNodes {
      get { return hotNodes; }
      set { hotNodes = value; }
    }

    public int TopIndex {
      get { return topIndex; }
      set { topIndex = value; }
    }

    public string Title {
      get { return (!IsFolder) ? SearchTool.GetTitle(Parameter) : FolderNode.FullPath; }
    }

    public Image IconImage {
      get {
        return (!IsFolder) ?
          ImageList32.GetSearchIcon((SearchParameter)target) :
          ImageList32.GetImage(ImageList32.GetIconIndex(FolderNode));
      }
    }
  }
}
