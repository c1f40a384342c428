/*
 * Keeps the item tooltips of a list or tree view switched off, so that only the program's own
 * ToolTipEx shows the node tooltips.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class ListViewToolTipHelper {

    public ListViewToolTipHelper(Control inControl) {
      if (inControl is ListView) ((ListView)inControl).ShowItemToolTips = false;
      if (inControl is TreeView) ((TreeView)inControl).ShowNodeToolTips = false;
    }

  }
}
