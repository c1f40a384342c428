/*
 * One headline of the status-bar news ticker. The headline enters from the middle of the label:
 * it starts behind paddingSpaces full-width spaces and each Scroll step removes
 * PrefTool.news_disp_speed of them until the headline stands at the left edge.
 */

namespace iCBM3 {
  public class NewsParameter {

    private FavNode target;
    private int index;
    private int padding;
    private int position;
    private string rawText;

    public NewsParameter(FavNode target, int index, int paddingSpaces) {
      this.target = target;
      this.index = index;
      this.padding = System.Math.Max(0, paddingSpaces);
      // 更新日時を表示
      rawText = (PrefTool.news_disp_modified && target.modified.Length > 1)
        ? string.Format("[{0}] {1}", FavTool.GetShortDateTime(target.modified), target.title)
        : target.title;
      SetScrollBegin();
    }

    public FavNode Target { get { return target; } }
    public int Index { get { return index; } }
    public string RawText { get { return rawText; } }

    /// <summary>
    /// The label text of the current step.
    /// </summary>
    public string NewsText { get { return new string('　', padding - position) + rawText; } }

    public bool IsScrollEnd { get { return position >= padding; } }
    public bool IsScrollEdge { get { return position == 0 || IsScrollEnd; } }

    public void SetScrollBegin() { position = 0; }
    public void SetScrollEnd() { position = padding; }

    /// <summary>
    /// Moves one step; true once the step shown last was the end of the scroll.
    /// </summary>
    public bool Scroll() {
      if (IsScrollEnd) { return true; }
      position = System.Math.Min(padding, position + System.Math.Max(1, PrefTool.news_disp_speed));
      return false;
    }
  }
}
