/*
 * A web search engine from the search menu: its url holds %s for the keyword, encode names the
 * code page the keyword is sent in (empty sends it as typed), and the icon is loaded by name.
 */
using System.Drawing;

namespace iCBM3 {
  public class SearchEngine {

    public string name;
    public string url;
    public string encode;
    public Image icon;

    public SearchEngine(string name, string url, string encode, string icon) {
      this.name = name;
      this.url = url;
      this.encode = encode;
      this.icon = ImageList32.LoadImageOrIcon(icon);
    }
  }
}
