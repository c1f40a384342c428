/*
 * A hidden WebView2 that turns a queue of url/path pairs into scaled JPEG thumbnails, one page at
 * a time. Enqueue starts the chain when idle. Each completed navigation leads to a capture or a
 * copied failure image, and both end by calling Dequeue, which loads the next url or about:blank
 * when the queue is empty. A timer restarted on each navigation stops loads that exceed the
 * timeout. InitializeAsync and SetupParameters must run before Enqueue.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace iCBM3 {

  public class SnapShotBrowser : WebView2 {
    private object mObj;
    public bool IsBusy;
    private bool IsAbort;
    private Queue<(string url,string path)> qList;
    private (string url, string path) nowData;
    private double scale;
    private int delay, timeout;
    private CancellationTokenSource cts;
    private int abortCount;

    public SnapShotBrowser() {
    }

    public void SetupParameters(int wx, int wy, int to, int d, int tx) {
      this.Size = new Size(wx, wy);
      // Thumbnail width over window width, applied to both axes; a 1280-wide window and a 320
      // target give 0.25.
      scale = (double)tx / wx;
      // timeout is in seconds and delay in milliseconds.
      timeout = to;
      delay = d;
    }

    public async Task InitializeAsync(string cacheFolderPath) {
      this.CreationProperties = null;
      this.DefaultBackgroundColor = System.Drawing.Color.White;
      this.ZoomFactor = 1.0;
      mObj = new object();
      IsBusy = false;
      qList = new Queue<(string url, string path)>();
      // Attached before the core is created, so the settings apply as soon as it exists.
      CoreWebView2InitializationCompleted += OnInitializationCompleted;
      var e = await CoreWebView2Environment.CreateAsync(null, cacheFolderPath, null);
      await this.EnsureCoreWebView2Async(e);
    }

    private void OnInitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e) {
      CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
      CoreWebView2.Settings.IsStatusBarEnabled = false;
      CoreWebView2.Profile.PreferredColorScheme = AppearanceTool.info_browser_colorscheme;
      CoreWebView2.IsMuted = true;
      CoreWebView2.NavigationStarting += OnNavigationStarting;
      CoreWebView2.NavigationCompleted += OnNavigationCompleted;
      CoreWebView2.NewWindowRequested += OnNewWindowRequested;
    }
    private async void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
      // Each new navigation cancels the previous timer; if a timer runs out first, the load is
      // stopped.
      cts?.Cancel();
      cts = new CancellationTokenSource();
      try {
        await Task.Delay(TimeSpan.FromSeconds(timeout), cts.Token);
        CoreWebView2.Stop();
      } catch (TaskCanceledException) {
      }
    }
    private async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e) {
      cts?.Cancel();
      // The closing about:blank load, or any load after Abort, ends here without a capture.
      if (IsAbort || Source.AbsoluteUri == "about:blank") return;
      if (e.IsSuccess) {
        // Hides the page's scroll bars before the capture.
        await ExecuteScriptAsync("document.querySelector('body').style.overflow='hidden'");
        CaptureAsync();
      } else {
        FailureAsync();
      }
    }
    private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e) {
      e.Handled = true;
    }
    private async void CaptureAsync() {
      int gen = abortCount;
      string path = nowData.path;
      await Task.Delay(delay);
      if (gen != abortCount) return;
      try {
        using (MemoryStream sourceStream = new MemoryStream()) {
          // Captures the visible area at the control size, scales it and re-encodes it as JPEG into
          // the path of the item it started for, overwriting any existing file.
          await CoreWebView2.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Jpeg, sourceStream);
          if (gen != abortCount) return;
          sourceStream.Position = 0;
          BitmapDecoder decoder = BitmapDecoder.Create(sourceStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
          TransformedBitmap resize = new TransformedBitmap(decoder.Frames[0], new ScaleTransform(scale, scale));
          BitmapEncoder encoder = new JpegBitmapEncoder();
          encoder.Frames.Add(BitmapFrame.Create(resize));
          using (FileStream fs = new FileStream(path, FileMode.Create))
            encoder.Save(fs);
        }
      } catch (Exception) {
        if (gen != abortCount) return;
      }
      // The next item starts only after the file is written, so captures never overlap.
      Dequeue();
    }
    private async void FailureAsync() {
      int gen = abortCount;
      await Task.Delay(10);
      if (gen != abortCount) return;
      // A failed load gets a copy of the failure image, overwriting the target.
      try {
        File.Copy(PrefTool.GetUserPath("thumbnails\\Failure.png"), nowData.path, true);
      } catch (Exception) {
      }
      Dequeue();
    }

    public void Enqueue(string url, string path) {
      (string url, string path) data = (url, path);
      lock (mObj) {
        // Skips a pair already waiting; the pair being loaded has left the queue, so it can be
        // added again.
        if (qList.Count > 0 && qList.Contains(data)) return;
        qList.Enqueue(data);
        IsAbort = false;
      }
      // When a load is running, its own Dequeue will pick up the new item.
      if (!IsBusy) Dequeue();
    }
    private void Dequeue() {
      lock (mObj) {
        if (qList.Count > 0) {
          IsBusy = true;
          nowData = qList.Dequeue();
          // nowData is the pair that the capture or failure step writes to.
          CoreWebView2.Navigate(nowData.url);
        } else {
          IsBusy = false;
          // A blank page ends the run, and its completion is ignored.
          CoreWebView2.Navigate("about:blank");
        }
      }
    }
    public void Abort() {
      // IsAbort makes the stopped load's completion be ignored, and clearing the queue keeps any
      // further item from starting.
      IsAbort = true;
      abortCount++;
      this.Stop();
      IsBusy = false;
      qList.Clear();
    }
    public int QueueCount { get { return qList.Count; } }
  }
}
