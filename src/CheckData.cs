/*
 * Pairs a check kind with its target node; the clip variant fixes the kind to ClipText and adds
 * two arrays of replace sets.
 */
namespace iCBM3 {

  public class CheckData {
    public CheckType type;
    public FavNode target;
    public CheckData(CheckType type, FavNode target) {
      this.type = type;
      this.target = target;
    }
  }

  public class ClipData : CheckData {
    public ReplaceSet[] clips;
    public ReplaceSet[] replaces;
    public ClipData(FavNode target, ReplaceSet[] clips, ReplaceSet[] replaces) :
      base(CheckType.ClipText, target) {
      this.clips = clips;
      this.replaces = replaces;
    }
  }

}
