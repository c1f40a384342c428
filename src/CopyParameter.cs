/*
 * A named template: a copy or launch format, or a batch converter whose template lists the names
 * of single converters one per line.
 */

namespace iCBM3 {
  public class CopyParameter {

    public string name;
    public string template;

    public CopyParameter(string name, string template) {
      this.name = name;
      this.template = template;
    }

    public CopyParameter Copy() {
      return new CopyParameter(name, template);
    }
  }
}
