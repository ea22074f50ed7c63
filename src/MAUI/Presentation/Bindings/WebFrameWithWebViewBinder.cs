/*
 * Drives a WebView from a web frame and gives the frame an IWebManager that forwards back,
 * forward, reload and script calls to the view. The view shows either the frame's Url or its HTML
 * Content, whichever changed last. The Navigating and Navigated events track whether a page is
 * loading and which navigation StopLoading can cancel.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class WebFrameWithWebViewBinder : BindingController<WebView, WebFrame>, IWebManager
    {
        readonly bool _propertyChangedBlocked;
        bool _isLoading;
        WebNavigatingEventArgs _navigatingEventArgs;

        protected override void Bind()
        {
            // Hands this binder to the frame as its IWebManager implementation.
            Frame.ExtendBy<IWebManager>(this);
            Frame.PropertyChanged += OnPropertyChanged;
            View.Navigating += ViewOnNavigating;
            View.Navigated += ViewOnNavigated;

            // A non-null Url wins at bind time, so Content is not shown until it changes.
            if (Frame.Url != null)
            {
                UpdateUrl();
                return;
            }

            UpdateContent();
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnPropertyChanged;
            View.Navigating -= ViewOnNavigating;
            View.Navigated -= ViewOnNavigated;
            base.Unbind();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_propertyChangedBlocked)
                return;
            // Only Content and Url changes reach the view; other frame properties are ignored
            // here.
            switch (e.PropertyName)
            {
                case nameof(Frame.Content):
                    UpdateContent();
                    break;
                case nameof(Frame.Url):
                    UpdateUrl();
                    break;
                default:
                    break;
            }
        }

        void UpdateContent()
        {
            // Null content loads an empty HTML page, as a null Url does below, rather than leaving
            // the old page in place.
            if (Frame.Content == null)
            {
                View.Source = new HtmlWebViewSource() {Html = ""};
                return;
            }

            View.Source = new HtmlWebViewSource() {Html = Frame.Content};
        }

        void UpdateUrl()
        {
            if (Frame.Url == null)
            {
                View.Source = new HtmlWebViewSource() {Html = ""};
                return;
            }

            View.Source = new UrlWebViewSource() {Url = Frame.Url?.ToString()};
        }

        bool IWebManager.CanGoBack()
        {
            return View.CanGoBack;
        }

        bool IWebManager.CanGoForward()
        {
            return View.CanGoForward;
        }

        Task<string> IWebManager.EvaluateJavascript(string javascript)
        {
            // The script result is converted to a string in a continuation; no result stays null.
            return View.EvaluateJavaScriptAsync(javascript).ContinueWith((task) => task.Result?.ToString());
        }

        string IWebManager.GetPageTitle()
        {
            return "";
        }

        void IWebManager.GoBack()
        {
            View.GoBack();
        }

        void IWebManager.GoForward()
        {
            View.GoForward();
        }

        bool IWebManager.IsLoading()
        {
            // True from a Navigating event until the next Navigated event.
            return _isLoading;
        }

        void IWebManager.Reload()
        {
            View.Reload();
        }

        void IWebManager.StopLoading()
        {
            // Sets Cancel on the arguments of the navigation still in progress; once Navigated has
            // cleared them, this does nothing.
            if (_navigatingEventArgs != null) _navigatingEventArgs.Cancel = true;
        }

        void ViewOnNavigated(object sender, WebNavigatedEventArgs e)
        {
            _navigatingEventArgs = null;
            _isLoading = false;
        }

        void ViewOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            _navigatingEventArgs = e;
            _isLoading = true;
        }
    }
}
