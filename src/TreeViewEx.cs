/*
 * A tree view that turns on double buffering when it is created.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class TreeViewEx : TreeView {

    public TreeViewEx() {
      this.DoubleBuffered = true;
    }

  }
}
