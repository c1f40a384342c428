/*
 * A list view that turns on double buffering when it is created.
 */
using System.Windows.Forms;

namespace iCBM3 {

  public class ListViewEx : ListView {

    public ListViewEx() {
      this.DoubleBuffered = true;
    }

  }
}
