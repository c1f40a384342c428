/*
 * Plain data for searches: an equation with operator, element, regex, value and a result that
 * starts true, and a search scope that is either a node with options or a history command.
 */
using System.Text.RegularExpressions;

namespace iCBM3 {
  public class SearchEquation {

    public SearchOperator op;
    public SearchElement element;
    public Regex rex;
    public string val;

    public bool result;
    public SearchEquation() {
      element = SearchElement.none;
      result = true;
    }
  }

  public class SearchWhere {
    public FavNode node;
    public SearchWhereOptions option;
    public CommandType history;

    public SearchWhere(FavNode inNode, SearchWhereOptions inOption) {
      node = inNode;
      option = inOption;
    }
    /// <summary>
    /// This form leaves node null.
    /// </summary>
    public SearchWhere(CommandType inHist) {
      history = inHist;
    }
  }
}
