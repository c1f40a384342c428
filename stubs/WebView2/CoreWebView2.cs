/*
 * Stand-in for the WebView2 browser core (namespace Microsoft.Web.WebView2.Core), written from the
 * calls the program makes; it is not the real library. It has no renderer and no script engine.
 * Navigate fetches the document (http and https over HttpClient, file: from disk, a mapped virtual
 * host from its folder, about:blank as empty) and takes DocumentTitle from its <title>;
 * NavigateToString takes the given HTML as the document of about:blank. Each navigation raises
 * NavigationStarting at once and NavigationCompleted when the document is in, on the caller's
 * synchronization context; a failed fetch completes with IsSuccess false and a WebErrorStatus, and
 * Stop completes a pending one with ConnectionAborted. Scripts are kept from running:
 * ExecuteScriptAsync returns the JSON text "null", and WebMessageReceived and NewWindowRequested
 * are never raised. StatusBarText tells which host a fetch waits for.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
	public enum CoreWebView2PreferredColorScheme
	{
		Auto,
		Light,
		Dark
	}

	public enum CoreWebView2WebErrorStatus
	{
		Unknown,
		ConnectionAborted,
		HostNameNotResolved,
		CannotConnect,
		Timeout
	}

	public enum CoreWebView2HostResourceAccessKind
	{
		Allow
	}

	public enum CoreWebView2CapturePreviewImageFormat
	{
		Png,
		Jpeg
	}

	public class CoreWebView2EnvironmentOptions
	{
		/// <summary>
		/// The arguments, language, version and sign-on flag have no meaning without the real
		/// browser and are not kept.
		/// </summary>
		public CoreWebView2EnvironmentOptions(string additionalBrowserArguments, string language, string targetCompatibleBrowserVersion, bool allowSingleSignOnUsingOSPrimaryAccount)
		{
		}

		public bool AreBrowserExtensionsEnabled { get; set; }
	}

	public class CoreWebView2Environment
	{
		internal readonly CoreWebView2Profile profile;

		private CoreWebView2Environment(bool inExtensions)
		{
			profile = new CoreWebView2Profile(inExtensions);
		}

		/// <summary>
		/// Nothing is written to the user data folder; the profile's cookies live in memory.
		/// </summary>
		public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
		{
			return Task.FromResult(new CoreWebView2Environment(options != null && options.AreBrowserExtensionsEnabled));
		}
	}

	public class CoreWebView2Profile
	{
		private readonly bool extensions;
		internal HttpClient client;

		internal CoreWebView2Profile(bool inExtensions)
		{
			extensions = inExtensions;
			client = NewClient();
		}

		private static HttpClient NewClient()
		{
			return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		}

		public CoreWebView2PreferredColorScheme PreferredColorScheme { get; set; }

		/// <summary>
		/// The extension can't run here, so adding it only checks that extensions are enabled and
		/// that its folder exists.
		/// </summary>
		public Task AddBrowserExtensionAsync(string extensionFolderPath)
		{
			if (!extensions)
			{
				throw new InvalidOperationException("Browser extensions are not enabled in this environment.");
			}
			if (!Directory.Exists(extensionFolderPath))
			{
				throw new DirectoryNotFoundException(extensionFolderPath);
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Drops the cookies, the only browsing data the stand-in keeps.
		/// </summary>
		public Task ClearBrowsingDataAsync()
		{
			HttpClient old = client;
			client = NewClient();
			old.Dispose();
			return Task.CompletedTask;
		}
	}

	public class CoreWebView2Settings
	{
		public bool AreDefaultContextMenusEnabled { get; set; } = true;
		public bool IsStatusBarEnabled { get; set; } = true;
	}

	public class CoreWebView2InitializationCompletedEventArgs : EventArgs
	{
		internal CoreWebView2InitializationCompletedEventArgs()
		{
		}
	}

	public class CoreWebView2NavigationStartingEventArgs : EventArgs
	{
		internal CoreWebView2NavigationStartingEventArgs(string inUri)
		{
			Uri = inUri;
		}

		public string Uri { get; }
	}

	public class CoreWebView2NavigationCompletedEventArgs : EventArgs
	{
		internal CoreWebView2NavigationCompletedEventArgs(bool inSuccess, CoreWebView2WebErrorStatus inStatus)
		{
			IsSuccess = inSuccess;
			WebErrorStatus = inStatus;
		}

		public bool IsSuccess { get; }
		public CoreWebView2WebErrorStatus WebErrorStatus { get; }
	}

	/// <summary>
	/// Never raised here: only a page's script or link could ask for a new window.
	/// </summary>
	public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
	{
		private CoreWebView2NewWindowRequestedEventArgs()
		{
		}

		public string Uri { get; }
		public bool IsUserInitiated { get; }
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Never raised here: only a page's script posts messages.
	/// </summary>
	public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
	{
		private readonly string message;

		private CoreWebView2WebMessageReceivedEventArgs(string inMessage)
		{
			message = inMessage;
		}

		public string TryGetWebMessageAsString()
		{
			return message;
		}
	}

	public class CoreWebView2
	{
		private static readonly Regex rex_title = new Regex(@"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex rex_charset = new Regex(@"<meta[^>]+charset\s*=\s*[""']?([\w:.-]+)", RegexOptions.IgnoreCase);
		private static readonly Regex rex_space = new Regex(@"\s+");

		/// <summary>
		/// One history step: an address, and the HTML when it came from NavigateToString.
		/// </summary>
		private class Entry
		{
			public Uri uri;
			public string html;
			public Entry(Uri inUri, string inHtml)
			{
				uri = inUri;
				html = inHtml;
			}
		}

		/// <summary>
		/// A loaded document; status is null when it was fetched.
		/// </summary>
		private class Document
		{
			public Uri uri;
			public string html;
			public CoreWebView2WebErrorStatus? status;
		}

		private readonly WinForms.WebView2 owner;
		private readonly List<Entry> history = new List<Entry>();
		private int index = -1;
		/// <summary>
		/// Set while a navigation is pending; Stop or a newer navigation replaces it, and the old
		/// one then completes without an event.
		/// </summary>
		private CancellationTokenSource pending;
		private readonly Dictionary<string, string> hostFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private int scripts;

		internal CoreWebView2(WinForms.WebView2 inOwner, CoreWebView2Environment inEnvironment)
		{
			owner = inOwner;
			Profile = inEnvironment.profile;
			Settings = new CoreWebView2Settings();
			DocumentTitle = "";
			StatusBarText = "";
		}

		public CoreWebView2Settings Settings { get; }
		public CoreWebView2Profile Profile { get; }
		public bool IsMuted { get; set; }
		public string DocumentTitle { get; private set; }
		public string StatusBarText { get; private set; }
		internal Uri Source { get; private set; }
		internal bool CanGoBack { get { return index > 0; } }
		internal bool CanGoForward { get { return index < history.Count - 1; } }

		public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
		public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
		public event EventHandler<object> StatusBarTextChanged;
		public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested { add { } remove { } }
		public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived { add { } remove { } }

		/// <summary>
		/// Throws UriFormatException, before any event, for a text that is no absolute URI.
		/// </summary>
		public void Navigate(string uri)
		{
			Go(new Entry(new Uri(uri), null), true);
		}

		public void NavigateToString(string htmlContent)
		{
			Go(new Entry(new Uri("about:blank"), htmlContent), true);
		}

		internal void GoBack()
		{
			if (CanGoBack)
			{
				Go(history[--index], false);
			}
		}

		internal void GoForward()
		{
			if (CanGoForward)
			{
				Go(history[++index], false);
			}
		}

		internal void Reload()
		{
			if (index >= 0)
			{
				Go(history[index], false);
			}
		}

		/// <summary>
		/// Does nothing when no navigation is pending.
		/// </summary>
		public void Stop()
		{
			if (pending != null)
			{
				pending.Cancel();
				pending = null;
				SetStatusBarText("");
				NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(false, CoreWebView2WebErrorStatus.ConnectionAborted));
			}
		}

		/// <summary>
		/// The scripts are never run, as there is no script engine; the result is the script's id.
		/// </summary>
		public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
		{
			return Task.FromResult((++scripts).ToString());
		}

		public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind)
		{
			hostFolders[hostName] = folderPath;
		}

		/// <summary>
		/// No script engine: every script yields JSON null.
		/// </summary>
		public Task<string> ExecuteScriptAsync(string javaScript)
		{
			return Task.FromResult("null");
		}

		/// <summary>
		/// Writes what the control shows, at the control's size.
		/// </summary>
		public Task CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat imageFormat, Stream imageStream)
		{
			using (Bitmap bmp = new Bitmap(Math.Max(1, owner.Width), Math.Max(1, owner.Height)))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					owner.PaintDocument(g);
				}
				bmp.Save(imageStream, imageFormat == CoreWebView2CapturePreviewImageFormat.Png ? ImageFormat.Png : ImageFormat.Jpeg);
			}
			return Task.CompletedTask;
		}

		private async void Go(Entry inEntry, bool push)
		{
			if (push)
			{
				history.RemoveRange(index + 1, history.Count - index - 1);
				history.Add(inEntry);
				index = history.Count - 1;
			}
			pending?.Cancel();
			CancellationTokenSource mine = pending = new CancellationTokenSource();
			Source = inEntry.uri;
			NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs(inEntry.uri.AbsoluteUri));

			Document doc = await Load(inEntry, mine.Token);
			if (mine != pending)
			{
				return;
			}
			pending = null;
			SetStatusBarText("");
			// A redirect moves the address, in the history too.
			Source = inEntry.uri = doc.uri;
			if (doc.status == null)
			{
				Match m = rex_title.Match(doc.html);
				DocumentTitle = m.Success ? rex_space.Replace(WebUtility.HtmlDecode(m.Groups[1].Value), " ").Trim() : "";
			}
			else
			{
				DocumentTitle = doc.uri.AbsoluteUri;
			}
			NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(doc.status == null, doc.status ?? CoreWebView2WebErrorStatus.Unknown));
		}

		private async Task<Document> Load(Entry inEntry, CancellationToken inToken)
		{
			Uri uri = inEntry.uri;
			Document doc = new Document { uri = uri };
			string folder;
			try
			{
				if (inEntry.html != null)
				{
					// Completes after the caller's Navigate call has returned, as a fetch does.
					await Task.Yield();
					doc.html = inEntry.html;
				}
				else if (uri.AbsoluteUri == "about:blank")
				{
					await Task.Yield();
					doc.html = "";
				}
				else if (uri.IsFile)
				{
					doc.html = Decode(await ReadFile(uri.LocalPath), null);
				}
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && hostFolders.TryGetValue(uri.Host, out folder))
				{
					string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
					doc.html = Decode(await ReadFile(Path.Combine(folder, path)), null);
				}
				else if (uri.Scheme == "http" || uri.Scheme == "https")
				{
					SetStatusBarText(uri.Host);
					using (HttpResponseMessage res = await Profile.client.GetAsync(uri, inToken))
					{
						byte[] data = await res.Content.ReadAsByteArrayAsync();
						doc.uri = res.RequestMessage.RequestUri;
						doc.html = Decode(data, res.Content.Headers.ContentType?.CharSet);
					}
				}
				else
				{
					doc.status = CoreWebView2WebErrorStatus.Unknown;
				}
			}
			catch (OperationCanceledException)
			{
				// Stopped or replaced: Go drops it. Otherwise HttpClient ran out of time.
				doc.status = CoreWebView2WebErrorStatus.Timeout;
			}
			catch (HttpRequestException e)
			{
				doc.status = ErrorStatus(e.InnerException);
			}
			catch (IOException)
			{
				doc.status = CoreWebView2WebErrorStatus.Unknown;
			}
			catch (UnauthorizedAccessException)
			{
				doc.status = CoreWebView2WebErrorStatus.Unknown;
			}
			return doc;
		}

		private static Task<byte[]> ReadFile(string inPath)
		{
			return Task.Run(() => File.ReadAllBytes(inPath));
		}

		/// <summary>
		/// The cause is a WebException on .NET Framework and a SocketException on Mono.
		/// </summary>
		private static CoreWebView2WebErrorStatus ErrorStatus(Exception e)
		{
			WebExceptionStatus? web = (e as WebException)?.Status;
			SocketError? socket = (e as SocketException)?.SocketErrorCode;
			if (web == WebExceptionStatus.NameResolutionFailure || socket == SocketError.HostNotFound)
			{
				return CoreWebView2WebErrorStatus.HostNameNotResolved;
			}
			if (web == WebExceptionStatus.ConnectFailure || socket == SocketError.ConnectionRefused)
			{
				return CoreWebView2WebErrorStatus.CannotConnect;
			}
			if (web == WebExceptionStatus.Timeout || socket == SocketError.TimedOut)
			{
				return CoreWebView2WebErrorStatus.Timeout;
			}
			return CoreWebView2WebErrorStatus.Unknown;
		}

		/// <summary>
		/// The charset comes from the HTTP header, else from a meta tag near the top, else UTF-8.
		/// </summary>
		private static string Decode(byte[] inData, string inCharset)
		{
			if (inCharset == null)
			{
				Match m = rex_charset.Match(Encoding.ASCII.GetString(inData, 0, Math.Min(inData.Length, 2048)));
				if (m.Success)
				{
					inCharset = m.Groups[1].Value;
				}
			}
			Encoding enc = Encoding.UTF8;
			if (inCharset != null)
			{
				try
				{
					enc = Encoding.GetEncoding(inCharset.Trim('"'));
				}
				catch (ArgumentException)
				{
				}
			}
			return enc.GetString(inData);
		}

		private void SetStatusBarText(string inText)
		{
			if (StatusBarText != inText)
			{
				StatusBarText = inText;
				StatusBarTextChanged?.Invoke(this, null);
			}
		}
	}
}
