using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SolmeTix
{
    /// <summary>
    /// A web page given by its address or by its HTML content; its view is driven through
    /// As&lt;IWebManager&gt;().
    /// </summary>
    public class WebFrame : IFrame
    {
        private FrameState _state;
        private Uri _url;
        private string _content;

        public event PropertyChangedEventHandler PropertyChanged;

        public FrameState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        public Uri Url
        {
            get => _url;
            set => Set(ref _url, value);
        }

        public string Content
        {
            get => _content;
            set => Set(ref _content, value);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public interface IWebManager
    {
        bool CanGoBack();

        bool CanGoForward();

        Task<string> EvaluateJavascript(string javascript);

        string GetPageTitle();

        void GoBack();

        void GoForward();

        bool IsLoading();

        void Reload();

        void StopLoading();
    }

    public enum RefreshResultEnum
    {
        Success,
        NoChanges,
        Failed,
    }

    /// <summary>
    /// A frame refreshed on the user's pull; the app supplies what a refresh does.
    /// </summary>
    public abstract class RefreshableFrame
    {
        public event Action<RefreshResultEnum> OnRefreshed;

        protected abstract Task<RefreshResultEnum> Refresh();

        public async void StartRefresh()
        {
            var result = await Refresh();
            OnRefreshed?.Invoke(result);
        }
    }
}
