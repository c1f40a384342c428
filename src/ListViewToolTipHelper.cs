/*
 * Keeps the item tooltips of a list or tree view switched off, so that only the program's own
 * ToolTipEx shows the node tooltips.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class ListViewToolTipHelper {

    private Control mControl;

    public ListViewToolTipHelper(Control inControl) {
      mControl = inControl;
      if (mControl is ListView) ((ListView)mControl).ShowItemToolTips = false;
      if (mControl is TreeView) ((TreeView)mControl).ShowNodeToolTips = false;
    }

  }
}
