using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace SolmeTix
{
    /// <summary>
    /// States a frame can be in; Normal is none of the others.
    /// </summary>
    [Flags]
    public enum FrameState
    {
        Normal = 0,
        Disabled = 1,
        Hidden = 2,
        Progress = 4,
    }

    /// <summary>
    /// A view model that binders tie to views.
    /// </summary>
    public interface IFrame : INotifyPropertyChanged
    {
        FrameState State { get; }
    }

    public static class FrameExtentionMethods
    {
        private static readonly ConditionalWeakTable<IFrame, Hashtable> _extensions = new ConditionalWeakTable<IFrame, Hashtable>();

        /// <summary>Enabled when not disabled and in the given state.</summary>
        public static bool IsEnabled(this IFrame frame, FrameState state = FrameState.Normal)
        {
            return !frame.State.HasFlag(FrameState.Disabled) && frame.State.HasFlag(state);
        }

        /// <summary>Visible when not hidden and in the given state.</summary>
        public static bool IsVisible(this IFrame frame, FrameState state = FrameState.Normal)
        {
            return !frame.State.HasFlag(FrameState.Hidden) && frame.State.HasFlag(state);
        }

        /// <summary>The frame itself as T, or else what ExtendBy attached to it as T.</summary>
        public static T As<T>(this IFrame frame) where T : class
        {
            if (frame is T self)
                return self;
            return _extensions.TryGetValue(frame, out var extensions) ? extensions[typeof(T)] as T : null;
        }

        public static void ExtendBy<T>(this IFrame frame, T extension) where T : class
        {
            _extensions.GetOrCreateValue(frame)[typeof(T)] = extension;
        }

        public static IVirtuallyScrollable AsVirtuallyScrollable(this IFrame frame)
        {
            return frame.As<IVirtuallyScrollable>();
        }
    }

    /// <summary>A frame that shows and hides its view itself.</summary>
    public interface IManualControlledVisibility
    {
        void ApplyVisualState(VisualElement view, bool visible);
    }

    public interface ITextFrame : IFrame
    {
        string DisplayText { get; }
    }

    public interface ICommandFrame : IFrame
    {
        void Execute();
    }

    public interface IButtonFrame : ITextFrame, ICommandFrame
    {
    }

    public interface IProgressBarFrame : IFrame
    {
        int Value { get; }

        int MinValue { get; }

        int MaxValue { get; }
    }

    public interface IBase64ImageFrame : IFrame
    {
        string Source { get; }
    }

    public interface IByteArrayImageFrame : IFrame
    {
        byte[] Data { get; }
    }

    public interface IUriImageFrame : IFrame
    {
        string Uri { get; }
    }

    public enum InputType
    {
        Default,
        Text,
        Number,
        Phone,
        Email,
        Password,
        Url,
    }

    public enum EditorRequestType
    {
        None,
        Go,
        Next,
        Done,
        Search,
        Send,
    }

    public interface IEditorFrame : ITextFrame
    {
        string Hint { get; }

        string DisplayHint { get; }

        bool Active { get; set; }

        EditorRequestType ReturnKeyType { get; }

        bool DoneToolbarRequired { get; }

        string DoneToolbarButtonName { get; }

        void RequestEditorAction(EditorRequestType requestType);
    }

    public interface ITextEditorFrame : IEditorFrame
    {
        string Text { get; set; }

        int MaxLength { get; }

        InputType InputType { get; }
    }

    public interface ICheckBoxFrame : IFrame
    {
        bool? Checked { get; set; }
    }

    public interface IPageVM : IFrame
    {
        bool Active { get; set; }
    }

    public interface IDataSourceProvider : INotifyPropertyChanged
    {
        IEnumerable DataSource { get; }

        object GetItemAtIndex(int index);

        int IndexOf(object item);
    }

    public interface IListFrame : IFrame, IDataSourceProvider
    {
        int[] SelectedItemsIndexes { get; set; }

        void ItemClick(object item);
    }

    /// <summary>A list that loads its items page by page.</summary>
    public interface IVirtuallyScrollable
    {
        bool Enabled { get; }

        /// <summary>Raised when a requested page has loaded, telling whether it had new rows.</summary>
        event Action<bool> NextPageLoaded;

        void RequestNextPage();
    }

    /// <summary>An item of a list; a view bound to one reports its taps to the list that holds it.</summary>
    public class ItemVM
    {
    }

    /// <summary>A view that releases what it holds when it is unbound.</summary>
    public interface IUnbindable
    {
        void Unbind();
    }
}
