using System.Linq;
using System.Threading.Tasks;
using iCBM3;
using Xunit;

namespace iCBM3.Tests
{
	public class WebViewTests
	{
		private readonly TagCloudClass cloud;

		/// <summary>
		/// js is tagged twice (once as javascript, bound to js), spam three times but rejected, and
		/// the default tag todo by nobody.
		/// </summary>
		public WebViewTests()
		{
			// The stand-in completes navigations on the caller's context; a WinForms one would
			// wait for a message loop that tests don't run.
			System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
			cloud = new TagCloudClass();
			FavNode root = PrefTool.Root = new FavNode();
			FavNode folder = root.AddFolder("f");
			root.AddItem("a", Macros.MacroTemplate(MacroKey.tags, "JS;web"), "http://a.test/");
			folder.AddItem("b", Macros.MacroTemplate(MacroKey.tags, "javascript;spam"), "http://b.test/");
			folder.AddItem("c", Macros.MacroTemplate(MacroKey.tags, "spam"), "http://c.test/");
			root.AddItem("d", Macros.MacroTemplate(MacroKey.tags, "Spam"), "http://d.test/");
			PrefTool.cloud_tag_binder = "js javascript\r\n";
			PrefTool.cloud_tag_reject = "spam";
			PrefTool.cloud_tag_default = "todo";
			cloud.SetupTagBinder();
		}

		// MainWindow: TagCloud.Search -> SearchBar.Search -> SearchTool.Start -> SearchTool.SearchTagByList -> TagCloud.
		[Fact]
		public void SelectTagFindsTheNodesOfTheBoundTag()
		{
			FavNode found = null;
			cloud.Search += (m, k) => (found = SearchTool.Start(new SearchParameter(m, k))) != null;
			SearchTool.SearchTagByList += cloud.SearchTagByList;
			try
			{
				cloud.SelectTag("JavaScript");
			}
			finally
			{
				SearchTool.SearchTagByList -= cloud.SearchTagByList;
			}
			Assert.Equal(new[] { "a", "b" }, found.child.Select(n => n.title).OrderBy(t => t));
		}

		[Fact]
		public async Task RefreshCountsTagsAndShowsTheCloudPage()
		{
			AppearanceTool.cloud_template = "<html><head><title>Tag cloud</title></head><body>$cloud$</body></html>";
			await cloud.InitializeWebView2Async();
			var shown = new TaskCompletionSource<bool>();
			cloud.CoreWebView2.NavigationCompleted += (s, e) => shown.TrySetResult(e.IsSuccess);
			PrefTool.cloud_changed = true;
			cloud.RefreshTagCloud();
			Assert.True(await Task.WhenAny(shown.Task, Task.Delay(5000)) == shown.Task && shown.Task.Result);
			Assert.Equal("Tag cloud", cloud.CoreWebView2.DocumentTitle);
			Assert.False(PrefTool.cloud_changed);
			// todo is a preset with no use; spam's three uses are rejected.
			Assert.Equal(0, cloud.minCount);
			Assert.Equal(2, cloud.maxCount);
		}

		// The tags of an item, as the tag cloud and the info panel read them: an empty entry
		// between two separators is skipped.
		[Fact]
		public void EmptyTagBetweenSeparatorsIsSkipped()
		{
			Assert.Equal(new[] { "js", "web" }, Macros.GetTags(Macros.MacroTemplate(MacroKey.tags, "JS;;web")));
		}
	}
}
