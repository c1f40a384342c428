/*
 * Forwards the parsed arguments to a process handle from WinAPI.FindProcess when one is found;
 * otherwise opens MainWindow if PrefTool.Setup succeeds, or shows a warning.
 */
using System;
using System.Windows.Forms;

namespace iCBM3 {
	/// <summary>
	/// アプリケーションのエントリ ポイントを表します。
	/// </summary>
	static class Program {
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			// Must run first, since ENCODE_SJIS, CB_HATENA and CB_CLIP stay null until assigned
			// here.
			Constants.Setup();
			CommandArgData cad = PrefTool.ParseCommandArg(args);
			IntPtr procHandle = WinAPI.FindProcess(true);
			if (procHandle != IntPtr.Zero) {
				WinAPI.SendCommandArg(procHandle, cad);
			} else {
				if(PrefTool.Setup()) {
					Application.EnableVisualStyles();
					Application.DoEvents();
					Application.Run(new MainWindow(cad));
				} else {
					MessageBox.Show("初期設定のバージョンが一致しません",
						"iCBM3",
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}
	}
}
