/*
 * Fetches a page's source into the read-only viewer, highlights regex matches and steps through
 * them. DownloadAndHighlight loads the text, then calls SetHighlight, which fills `matches` and
 * `reverse` and calls Find to select a match. Find reads `matches` and moves `selected`, so it
 * must only run after a successful search.
 */
using System.Windows.Forms;
using Match = System.Text.RegularExpressions.Match;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;

namespace iCBM3 {
	public partial class SourceWindow : Form {
		/// <summary>
		/// The macro being edited supplies the URL, encoding, title and keyword, and receives the
		/// keyword when Set is clicked.
		/// </summary>
		IMacroEdit mEdit;

		//====================================================================
		//--------------------------------------------------------------------
		// download html source
		async void DownloadAndHighlight () {
			var _url = Macros.GetStringU(
				this.mEdit.Comment, MacroKey.check, SubKey.url, this.mEdit.URL
			);
			var _encode = Macros.GetEncoding(
				this.mEdit.Comment, MacroKey.check, SubKey.encode, null
			);
			this.Text = $"{this.mEdit.Title} [{_url}]";
			this.DownloadButton.ImageIndex = (int)IconType.Stop;
			this.DownloadButton.ToolTipText = STOP_MSG;
			// Controls stay disabled during the download, while the button shows stop so a click
			// cancels it.
			this.EnableControl(true);

			var _stat = await SoxTool.AsyncGetSource(_url, _encode);
			// The returned text is shown even when the fetch fails.
			this.azc.Text = _stat.Item2.Trim();
			this.azc.ClearHistory();

			if (_stat.Item1) {
				this.SetHighlight();
			} else {
				this.matches = null;
				this.DispError("ソース取得失敗");
			}
			this.DownloadButton.ImageIndex = (int)IconType.Connect;
			this.DownloadButton.ToolTipText = START_MSG;
			this.EnableControl(false);
			this.azc.Focus();
		}

		//--------------------------------------------------------------------
		// set highlights
		void SetHighlight () {
			if (this.RegexBox.Text.Length > 0) {
				var _rx = RegexTool.AutoOptionRegex(this.RegexBox.Text);
				if (_rx != null) {
					this.matches = _rx.Matches(this.azc.Text);
					if (this.matches.Count > 0) {
						// clear current marks
						int _start = 0,
							_end = this.azc.TextLength;
						// Old marks are cleared only when the new search finds something, so a
						// failed search leaves the previous highlights.
						this.azc.Document.Unmark(_start, _end, 1);
						this.azc.Document.Unmark(_start, _end, 2);

						// add new marks
						foreach(Match _m in this.matches) {
							_start = _m.Index;
							_end   = _start + _m.Length;
							this.azc.Document.Mark(_start, _end, 1);
							// Group 0 is the whole match, so capture groups start at 1 and get
							// marking 2.
							if (_m.Groups.Count > 1) {
								for (int _i=1; _i<_m.Groups.Count; ++_i) {
									_start = _m.Groups[_i].Index;
									_end   = _start + _m.Groups[_i].Length;
									this.azc.Document.Mark(_start, _end, 2);
								}
							}
						}
						this.azc.Refresh();
						// With RightToLeft, matches come in reverse text order, so Next and
						// Previous swap direction.
						this.reverse = ((_rx.Options & RegexOptions.RightToLeft)
							== RegexOptions.RightToLeft
						);
						WinAPI.PlayChime();
						this.Find(0);
						return;
					} else {
						this.DispError("一致文字列が見つかりません");
					}
				} else {
					this.DispError("正規表現にエラーが見つかりました");
				}
			} else {
				this.DispError("正規表現が未定義です");
			}
			this.matches = null;
			this.reverse = false;
			this.EnableControl(false);
		}

		//--------------------------------------------------------------------
		// find the spesified index
		void Find (int index) {
			// Indexes wrap. With 3 matches, -1 selects 2 and 3 selects 0.
			if (index < 0) {
				selected = matches.Count - 1;
			} else {
				if (index > matches.Count - 1) {
					selected = 0;
				} else {
					selected = index;
				}
			}

			Match _m = this.matches[this.selected];
			this.azc.Document.SetSelection(_m.Index, _m.Index + _m.Length);
			this.azc.View.SetDesiredColumn();
			this.azc.ScrollToCaret();
			this.DispMessage($"キャプチャ位置： {this.selected+1} / {this.matches.Count}");
			this.azc.Focus();
		}
	}
}
