using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace iCBM3
{
	/// <summary>
	/// The program's system calls. On Windows they go to user32. Mono has no user32, so there the
	/// window mark and the forwarding of a second start's arguments use a marker file per process
	/// (in the temp folder) and a listener on 127.0.0.1, which hands the data to the marked
	/// window's WndProc as the same WM_COPYDATA / WM_APP1 message that Windows would deliver.
	/// </summary>
	public static class WinAPI
	{
		private const int WM_COPYDATA = 0x004A;
		private const int WM_APP1 = 0x8000;

		public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

		[StructLayout(LayoutKind.Sequential)]
		private struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left, Top, Right, Bottom;
		}

		private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern bool SetProp(IntPtr hWnd, string lpString, IntPtr hData);
		[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "RemovePropW")]
		private static extern IntPtr RemovePropW(IntPtr hWnd, string lpString);
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr GetProp(IntPtr hWnd, string lpString);
		[DllImport("user32.dll")]
		private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
		[DllImport("user32.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
		[DllImport("kernel32.dll")]
		private static extern uint GetCurrentThreadId();
		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
		[DllImport("user32.dll")]
		private static extern IntPtr GetDesktopWindow();
		[DllImport("user32.dll")]
		private static extern IntPtr GetShellWindow();

		#region instance

		// Mono: the marked window of this process and the listener that serves it.
		private static IntPtr markedWindow = IntPtr.Zero;
		private static TcpListener listener;

		/// <summary>
		/// The window of another running instance of this program, else IntPtr.Zero. With inCheck
		/// only one whose window is marked with PrefTool.path_dir_user (the same user folder).
		/// Under Mono the value is that process's id, for SendCommandArg.
		/// </summary>
		public static IntPtr FindProcess(bool inCheck)
		{
			int self = Process.GetCurrentProcess().Id;
			if (IsMono)
			{
				string dir = MarkerFolder();
				if (!Directory.Exists(dir)) return IntPtr.Zero;
				foreach (string file in Directory.GetFiles(dir))
				{
					int pid;
					string[] mark;
					if (!int.TryParse(Path.GetFileName(file), out pid) || pid == self) continue;
					if (!IsRunning(pid))
					{
						File.Delete(file);      // left by an instance that did not close normally
						continue;
					}
					if ((mark = ReadMarker(pid)) == null) continue;
					if (!inCheck || mark[1] == PrefTool.path_dir_user) return (IntPtr)pid;
				}
				return IntPtr.Zero;
			}
			HashSet<int> others = new HashSet<int>();
			foreach (Process p in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
				if (p.Id != self) others.Add(p.Id);
			IntPtr found = IntPtr.Zero;
			if (others.Count == 0) return found;
			EnumWindows(delegate(IntPtr h, IntPtr l)
			{
				int pid;
				GetWindowThreadProcessId(h, out pid);
				if (!others.Contains(pid) || (inCheck && GetProp(h, PrefTool.path_dir_user) == IntPtr.Zero))
					return true;
				found = h;
				return false;
			}, IntPtr.Zero);
			return found;
		}

		public static void SetProp(IntPtr inHandle, string inName, int inValue)
		{
			if (!IsMono)
			{
				SetProp(inHandle, inName, (IntPtr)inValue);
				return;
			}
			if (listener == null)
			{
				listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				Thread t = new Thread(Listen);
				t.IsBackground = true;
				t.Start(listener);
			}
			markedWindow = inHandle;
			Directory.CreateDirectory(MarkerFolder());
			File.WriteAllLines(MarkerPath(Process.GetCurrentProcess().Id), new string[] {
				((IPEndPoint)listener.LocalEndpoint).Port.ToString(), inName });
		}

		public static void RemoveProp(IntPtr inHandle, string inName)
		{
			if (!IsMono)
			{
				RemovePropW(inHandle, inName);
				return;
			}
			File.Delete(MarkerPath(Process.GetCurrentProcess().Id));
			markedWindow = IntPtr.Zero;
			if (listener != null) listener.Stop();
			listener = null;
		}

		/// <summary>
		/// Hands the parsed arguments to the running window (WM_COPYDATA); with none (null) it
		/// only asks the window to restore itself (WM_APP1). Under Mono inHandle is the process
		/// id from FindProcess; a listener that has gone meanwhile gets nothing.
		/// </summary>
		public static void SendCommandArg(IntPtr inHandle, CommandArgData inData)
		{
			byte[] data = (inData == null) ? new byte[0] : EncodeCommandArg(inData);
			if (IsMono)
			{
				string[] mark = ReadMarker((int)inHandle);
				if (mark == null) return;
				try
				{
					using (TcpClient client = new TcpClient())
					{
						client.Connect(IPAddress.Loopback, int.Parse(mark[0]));
						client.GetStream().Write(data, 0, data.Length);
					}
				}
				catch (SocketException)
				{
				}
				catch (IOException)
				{
				}
				return;
			}
			if (inData == null)
			{
				SendMessage(inHandle, WM_APP1, IntPtr.Zero, IntPtr.Zero);
				return;
			}
			GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				COPYDATASTRUCT cds = new COPYDATASTRUCT();
				cds.cbData = data.Length;
				cds.lpData = pin.AddrOfPinnedObject();
				SendMessage(inHandle, WM_COPYDATA, IntPtr.Zero, ref cds);
			}
			finally
			{
				pin.Free();
			}
		}

		// The data of a WM_COPYDATA message (lParam points to a COPYDATASTRUCT); null when it
		// holds no arguments of this program.
		public static CommandArgData ReceiveCommandArg(IntPtr inLParam)
		{
			COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(inLParam, typeof(COPYDATASTRUCT));
			if (cds.lpData == IntPtr.Zero || cds.cbData <= 0) return null;
			byte[] data = new byte[cds.cbData];
			Marshal.Copy(cds.lpData, data, 0, cds.cbData);
			string[] parts = Encoding.Unicode.GetString(data).Split('\0');
			DropType type;
			if (parts.Length != 3 || !Enum.TryParse(parts[0], out type)) return null;
			CommandArgData cad = new CommandArgData();
			cad.type = type;
			cad.title = parts[1];
			cad.url = parts[2];
			return cad;
		}

		// A command line holds no NUL, so it separates the fields.
		private static byte[] EncodeCommandArg(CommandArgData inData)
		{
			return Encoding.Unicode.GetBytes(inData.type.ToString() + "\0" + inData.title + "\0" + inData.url);
		}

		private static string MarkerFolder()
		{
			return Path.Combine(Path.GetTempPath(), "iCBM3-" + Environment.UserName);
		}

		private static string MarkerPath(int inPid)
		{
			return Path.Combine(MarkerFolder(), inPid.ToString());
		}

		// [0] the listener's port, [1] the mark's name; null when there is none.
		private static string[] ReadMarker(int inPid)
		{
			try
			{
				string[] mark = File.ReadAllLines(MarkerPath(inPid));
				return (mark.Length == 2) ? mark : null;
			}
			catch (IOException)
			{
				return null;
			}
		}

		private static bool IsRunning(int inPid)
		{
			try
			{
				return !Process.GetProcessById(inPid).HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		// Mono: each connection brings one message (no bytes: WM_APP1), run on the window's thread.
		private static void Listen(object inListener)
		{
			TcpListener server = (TcpListener)inListener;
			while (true)
			{
				TcpClient client;
				try
				{
					client = server.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;     // stopped by RemoveProp
				}
				try
				{
					using (client)
					using (MemoryStream ms = new MemoryStream())
					{
						client.ReceiveTimeout = 5000;
						client.GetStream().CopyTo(ms);
						Control window = Control.FromHandle(markedWindow);
						byte[] data = ms.ToArray();
						if (window != null)
							window.BeginInvoke((MethodInvoker)delegate { Deliver(window, data); });
					}
				}
				catch (IOException)
				{
				}
			}
		}

		private static void Deliver(Control inWindow, byte[] inData)
		{
			MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic
				, null, new Type[] { typeof(Message).MakeByRefType() }, null);
			if (inData.Length == 0)
			{
				wndProc.Invoke(inWindow, new object[] { Message.Create(inWindow.Handle, WM_APP1, IntPtr.Zero, IntPtr.Zero) });
				return;
			}
			int head = Marshal.SizeOf(typeof(COPYDATASTRUCT));
			IntPtr block = Marshal.AllocHGlobal(head + inData.Length);
			try
			{
				COPYDATASTRUCT cds = new COPYDATASTRUCT();
				cds.cbData = inData.Length;
				cds.lpData = block + head;
				Marshal.Copy(inData, 0, cds.lpData, inData.Length);
				Marshal.StructureToPtr(cds, block, false);
				wndProc.Invoke(inWindow, new object[] { Message.Create(inWindow.Handle, WM_COPYDATA, IntPtr.Zero, block) });
			}
			finally
			{
				Marshal.FreeHGlobal(block);
			}
		}

		#endregion

		#region window and keys

		public static void ForceActivateWindow(Form inForm)
		{
			if (!IsMono)
			{
				// Windows lets only the foreground thread raise a window: join its input for a moment.
				int pid;
				uint front = GetWindowThreadProcessId(GetForegroundWindow(), out pid);
				uint self = GetCurrentThreadId();
				bool attached = front != self && AttachThreadInput(self, front, true);
				SetForegroundWindow(inForm.Handle);
				if (attached) AttachThreadInput(self, front, false);
			}
			inForm.Activate();
		}

		// [0] Ctrl, [1] Shift, [2] Alt
		public static bool[] ModifierKeysPressed
		{
			get
			{
				Keys keys = Control.ModifierKeys;
				return new bool[] { (keys & Keys.Control) != 0, (keys & Keys.Shift) != 0, (keys & Keys.Alt) != 0 };
			}
		}

		public static bool ModifierControlPressed
		{
			get { return ModifierKeysPressed[0]; }
		}

		// Whether the window in front covers the whole of that screen. Mono sees no other
		// program's windows, so there it finds none.
		public static bool DetectedFullscreenApp(int inScreen)
		{
			Screen[] screens = Screen.AllScreens;
			if (IsMono || inScreen < 0 || inScreen >= screens.Length) return false;
			IntPtr front = GetForegroundWindow();
			RECT r;
			if (front == IntPtr.Zero || front == GetDesktopWindow() || front == GetShellWindow()
			|| !GetWindowRect(front, out r))
				return false;
			Rectangle b = screens[inScreen].Bounds;
			return r.Left <= b.Left && r.Top <= b.Top && r.Right >= b.Right && r.Bottom >= b.Bottom;
		}

		#endregion

		#region sounds

		public static void PlayError()
		{
			Play(AppearanceTool.sound_error_path);
		}

		public static void PlayChime()
		{
			Play(AppearanceTool.sound_chime_path);
		}

		public static void PlayComplete()
		{
			Play(AppearanceTool.sound_complete_path);
		}

		// Played on a thread of its own: a machine without a sound device only stays silent.
		private static void Play(string inName)
		{
			if (!AppearanceTool.sound_active || string.IsNullOrEmpty(inName)) return;
			string path = PrefTool.GetSoundsPath(inName);
			if (!File.Exists(path)) return;
			Thread t = new Thread(delegate()
			{
				try
				{
					using (SoundPlayer player = new SoundPlayer(path)) player.PlaySync();
				}
				catch (Exception)
				{
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		#endregion

		#region files

		// The file's icon, null when there is none (no such file, a URL, or no icon to be had).
		public static Image ExtractAssociatedIcon(string inPath)
		{
			if (string.IsNullOrEmpty(inPath) || !File.Exists(inPath)) return null;
			try
			{
				using (Icon icon = Icon.ExtractAssociatedIcon(inPath))
					return (icon == null) ? null : icon.ToBitmap();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string ReadIniString(string inSection, string inKey, string inFile)
		{
			return new IniFileTool(inFile).ReadString(inSection, inKey);
		}

		public static void WriteIniString(string inSection, string inKey, string inValue, string inFile)
		{
			new IniFileTool(inFile).WriteString(inSection, inKey, inValue);
		}

		public static int WinVersion()
		{
			return Environment.OSVersion.Version.Major;
		}

		// The file's major version, 0 when it has none.
		public static int AppVersion(string inPath)
		{
			if (string.IsNullOrEmpty(inPath) || !File.Exists(inPath)) return 0;
			return FileVersionInfo.GetVersionInfo(inPath).FileMajorPart;
		}

		#endregion
	}
}
