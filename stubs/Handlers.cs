// Stand-ins for the platform's view handlers, which MAUI leaves to the device: a handler
// carries the native view (a UIKit text field for an Entry, a text view for an Editor) and the
// MauiContext, and a web view's handler plays the browser: it keeps the history of the pages it
// is given, moves in it on GoBack, GoForward and Reload, and runs scripts with Jint.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SolmeTix.Stubs
{
    public class ViewHandlerStandIn : IViewHandler
    {
        public ViewHandlerStandIn(object platformView, IMauiContext mauiContext)
        {
            PlatformView = platformView;
            MauiContext = mauiContext;
        }

        public object PlatformView { get; }

        public IElement VirtualView { get; private set; }

        IView IViewHandler.VirtualView => VirtualView as IView;

        public IMauiContext MauiContext { get; private set; }

        public bool HasContainer { get; set; }

        public object ContainerView => null;

        /// <summary>Gives the view the handler the platform makes for it.</summary>
        public static void Attach(VisualElement view)
        {
            object platformView = view switch
            {
                Entry => new UIKit.UITextField(),
                Editor => new UIKit.UITextView(),
                _ => new UIKit.UIView(),
            };
            var mauiContext = new MauiContext(Host.App.Services);
            view.Handler = view is WebView
                ? new WebViewHandlerStandIn(mauiContext)
                : new ViewHandlerStandIn(platformView, mauiContext);
        }

        public void SetMauiContext(IMauiContext mauiContext)
        {
            MauiContext = mauiContext;
        }

        public virtual void SetVirtualView(IElement view)
        {
            VirtualView = view;
            UpdateValue(nameof(IEntry.ReturnType));
        }

        /// <summary>An Entry's text field takes the return key of the same name as its ReturnType.</summary>
        public virtual void UpdateValue(string property)
        {
            if (property == nameof(IEntry.ReturnType) && VirtualView is IEntry entry && PlatformView is UIKit.UITextField field)
                field.ReturnKeyType = Enum.Parse<UIKit.UIReturnKeyType>(entry.ReturnType.ToString());
        }

        /// <summary>A navigation page's platform finishes each navigation that the page asks for.</summary>
        public virtual void Invoke(string command, object args = null)
        {
            if (command == nameof(IStackNavigation.RequestNavigation))
                ((IStackNavigation)VirtualView).NavigationFinished(((NavigationRequest)args).NavigationStack);
        }

        public void DisconnectHandler()
        {
            VirtualView = null;
        }

        public Size GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            return Size.Zero;
        }

        public void PlatformArrange(Rect frame)
        {
        }
    }

    public class WebViewHandlerStandIn : ViewHandlerStandIn, IWebViewDelegate
    {
        private readonly List<string> _history = new List<string>();
        private int _current = -1;

        public WebViewHandlerStandIn(IMauiContext mauiContext)
            : base(null, mauiContext)
        {
        }

        private IWebView WebView => (IWebView)VirtualView;

        public override void SetVirtualView(IElement view)
        {
            base.SetVirtualView(view);
            UpdateValue(nameof(IWebView.Source));
        }

        public override void UpdateValue(string property)
        {
            if (property == nameof(IWebView.Source))
                WebView?.Source?.Load(this);
        }

        public void LoadUrl(string url)
        {
            if (!Navigate(WebNavigationEvent.NewPage, url))
                return;
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add(url);
            _current++;
            Navigated(WebNavigationEvent.NewPage, url);
        }

        public void LoadHtml(string html, string baseUrl)
        {
            LoadUrl("data:text/html," + html);
        }

        public override void Invoke(string command, object args = null)
        {
            switch (command)
            {
                case nameof(IWebView.GoBack) when _current > 0:
                    Move(WebNavigationEvent.Back, _current - 1);
                    break;
                case nameof(IWebView.GoForward) when _current < _history.Count - 1:
                    Move(WebNavigationEvent.Forward, _current + 1);
                    break;
                case nameof(IWebView.Reload) when _current >= 0:
                    Move(WebNavigationEvent.Refresh, _current);
                    break;
                case nameof(IWebView.EvaluateJavaScriptAsync):
                    var request = (EvaluateJavaScriptAsyncRequest)args;
                    request.SetResult(new Jint.Engine().Evaluate(request.Script).ToString());
                    break;
            }
        }

        private void Move(WebNavigationEvent navigationEvent, int index)
        {
            if (!Navigate(navigationEvent, _history[index]))
                return;
            _current = index;
            Navigated(navigationEvent, _history[index]);
        }

        /// <summary>Asks the view whether to go; a cancelled navigation ends there.</summary>
        private bool Navigate(WebNavigationEvent navigationEvent, string url)
        {
            if (!WebView.Navigating(navigationEvent, url))
                return true;
            WebView.Navigated(navigationEvent, url, WebNavigationResult.Cancel);
            return false;
        }

        private void Navigated(WebNavigationEvent navigationEvent, string url)
        {
            WebView.CanGoBack = _current > 0;
            WebView.CanGoForward = _current < _history.Count - 1;
            WebView.Navigated(navigationEvent, url, WebNavigationResult.Success);
        }
    }

    /// <summary>A finger on the screen: a tap on a view runs its tap gestures, as the platform's gesture code does.</summary>
    public static class Touch
    {
        private static readonly System.Reflection.MethodInfo _sendTapped = typeof(TapGestureRecognizer)
            .GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        public static void Tap(View view)
        {
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                _sendTapped.Invoke(recognizer, new object[] { view, null });
        }
    }
}
