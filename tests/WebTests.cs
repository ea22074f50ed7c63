/*
 * Tests a WebView bound to a WebFrame and driven through the frame's IWebManager extension, and a
 * RefreshView bound to a RefreshableFrame. The web test logs the loading state at each Navigating
 * and each result at Navigated, then checks the full sequence of loads, history moves and a
 * cancelled load. The refresh test completes the frame's pending refresh by hand and checks that
 * the result is reported and the view stops refreshing.
 */
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    [Collection("Core")]
    public class WebTests
    {
        [Fact]
        public void WebViewShowsTheFrameAndIsDrivenThroughTheManager()
        {
            App.Run(async () =>
            {
                var frame = new WebFrame { Url = new Uri("https://a.example/"), Content = "<p>content</p>" };
                var view = new WebView();
                ViewHandlerStandIn.Attach(view);
                var pages = new List<string>();
                var loading = new List<bool>();
                var stop = false;
                view.BindFrame(frame);
                // The manager is taken from the frame after binding, so its calls act on this
                // WebView.
                var web = frame.As<IWebManager>();
                // Every navigation is recorded as loading; once stop is set, the handler cancels
                // the load.
                view.Navigating += (sender, e) =>
                {
                    loading.Add(web.IsLoading());
                    if (stop)
                        web.StopLoading();
                };
                view.Navigated += (sender, e) => pages.Add(e.Result + " " + e.Url);
                // With both Url and Content set, binding shows the Url.
                Assert.Equal("https://a.example/", Assert.IsType<UrlWebViewSource>(view.Source).Url);

                // A Content change switches to an HTML source, and null content becomes empty
                // HTML.
                frame.Content = "<p>changed</p>";
                Assert.Equal("<p>changed</p>", Assert.IsType<HtmlWebViewSource>(view.Source).Html);
                frame.Content = null;
                Assert.Equal("", Assert.IsType<HtmlWebViewSource>(view.Source).Html);
                frame.Url = new Uri("https://b.example/");
                // Loading a new Url after the HTML pages leaves history to go back to but none
                // forward.
                Assert.True(web.CanGoBack());
                Assert.False(web.CanGoForward());

                web.GoBack();
                Assert.True(web.CanGoForward());
                web.GoForward();
                web.Reload();
                stop = true;
                frame.Url = new Uri("https://c.example/");
                Assert.False(web.IsLoading());
                // Seven navigations are seen loading; the last one is cancelled inside Navigating,
                // which leaves nothing loading and no forward history.
                Assert.Equal(Enumerable.Repeat(true, 7), loading);
                Assert.Equal(new[] { "Success data:text/html,<p>changed</p>", "Success data:text/html,", "Success https://b.example/", "Success data:text/html,", "Success https://b.example/", "Success https://b.example/", "Cancel https://c.example/" }, pages);
                Assert.False(web.CanGoForward());

                // Script results come back as strings, and a null result comes back as null.
                Assert.Equal("3", await web.EvaluateJavascript("1 + 2"));
                Assert.Null(await web.EvaluateJavascript("null"));
            });
        }

        private class Refreshable : RefreshableFrame
        {
            public TaskCompletionSource<RefreshResultEnum> Result { get; private set; }

            protected override Task<RefreshResultEnum> Refresh()
            {
                // Each refresh gets a new pending result, which the test completes by hand.
                Result = new TaskCompletionSource<RefreshResultEnum>();
                return Result.Task;
            }
        }

        [Fact]
        public void PullRefreshesTheFrameUntilItHasRefreshed()
        {
            App.Run(async () =>
            {
                var frame = new Refreshable();
                var results = new List<RefreshResultEnum>();
                frame.OnRefreshed += results.Add;
                var view = new RefreshView();
                view.BindFrame(frame);
                // Pulling to refresh starts the frame's Refresh; completing it reports the result
                // through OnRefreshed and switches IsRefreshing off, once the 50 ms delay has let
                // the continuation run.
                view.IsRefreshing = true;
                Assert.NotNull(frame.Result);

                frame.Result.SetResult(RefreshResultEnum.NoChanges);
                await Task.Delay(50);
                Assert.Equal(new[] { RefreshResultEnum.NoChanges }, results);
                Assert.False(view.IsRefreshing);
            });
        }
    }
}
