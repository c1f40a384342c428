/*
 * Stand-in for the WebView2 browser control (namespace Microsoft.Web.WebView2.WinForms), written
 * from the calls the program makes; it is not the real library. There is no renderer: the control
 * shows the address and title of its document as plain text, and a line with the error of a failed
 * navigation. EnsureCoreWebView2Async makes its CoreWebView2 (see CoreWebView2.cs) and raises
 * CoreWebView2InitializationCompleted; navigation, history and scripts go through that core.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
	/// <summary>
	/// Only carried: the designer code sets it to null.
	/// </summary>
	public class CoreWebView2CreationProperties
	{
	}

	public class WebView2 : Control, ISupportInitialize
	{
		private string error;

		public WebView2()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		/// <summary>
		/// Null until EnsureCoreWebView2Async has run.
		/// </summary>
		public CoreWebView2 CoreWebView2 { get; private set; }

		public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

		/// <summary>
		/// A second call keeps the core that exists and raises nothing.
		/// </summary>
		public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
		{
			if (CoreWebView2 == null)
			{
				CoreWebView2 = new CoreWebView2(this, environment);
				CoreWebView2.NavigationStarting += (s, e) => Invalidate();
				CoreWebView2.NavigationCompleted += (s, e) =>
				{
					error = e.IsSuccess ? null : e.WebErrorStatus.ToString();
					Invalidate();
				};
				CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
			}
			return Task.CompletedTask;
		}

		public Uri Source { get { return CoreWebView2?.Source; } }
		public bool CanGoBack { get { return CoreWebView2 != null && CoreWebView2.CanGoBack; } }
		public bool CanGoForward { get { return CoreWebView2 != null && CoreWebView2.CanGoForward; } }
		public double ZoomFactor { get; set; } = 1.0;
		public Color DefaultBackgroundColor { get; set; } = Color.White;
		public bool AllowExternalDrop { get; set; }
		public CoreWebView2CreationProperties CreationProperties { get; set; }

		public void GoBack()
		{
			CoreWebView2?.GoBack();
		}

		public void GoForward()
		{
			CoreWebView2?.GoForward();
		}

		public void Reload()
		{
			CoreWebView2?.Reload();
		}

		public void Stop()
		{
			CoreWebView2?.Stop();
		}

		public Task<string> ExecuteScriptAsync(string script)
		{
			return CoreWebView2.ExecuteScriptAsync(script);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintDocument(e.Graphics);
			base.OnPaint(e);
		}

		/// <summary>
		/// Also draws the image of CapturePreviewAsync.
		/// </summary>
		internal void PaintDocument(Graphics g)
		{
			g.Clear(DefaultBackgroundColor);
			if (CoreWebView2 != null && Source != null)
			{
				string text = Source.AbsoluteUri + "\n" + CoreWebView2.DocumentTitle + (error != null ? "\n" + error : "");
				using (Font font = new Font(Font.FontFamily, Font.Size * (float)ZoomFactor))
				{
					TextRenderer.DrawText(g, text, font, new Rectangle(4, 4, Math.Max(1, Width - 8), Math.Max(1, Height - 8)), ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
				}
			}
		}
	}
}
