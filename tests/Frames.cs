/*
 * Test helpers. App.Run runs each test on the host's main thread after Bootstrapper.Run with a
 * PresentationModule. The frame classes implement the app's frame interfaces with no more than the
 * tests need. Properties built on TestFrame.Set raise PropertyChanged, so bound views follow them.
 * Auto-properties raise nothing and are read only when bound. Recording members such as Executed,
 * Applied, Requests, Clicks and Paging.Requests let tests see what a view called.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SolmeTix;

namespace SolmeTix.Tests
{
    /// <summary>Runs a test on the host's main thread, after the start-up of an app with the presentation module.</summary>
    public static class App
    {
        public static void Run(Action test)
        {
            Stubs.Host.Run(() =>
            {
                // Bootstrapping runs on every call, in the same main-thread action as the test.
                Bootstrapper.Run(new PresentationModule());
                test();
            });
        }

        public static void Run(Func<Task> test)
        {
            // Host.Run runs the lambda on the main thread, whose synchronization context posts
            // continuations back there, so code after await stays on that thread. It waits for the
            // task and rethrows its exception.
            Stubs.Host.Run(async () =>
            {
                Bootstrapper.Run(new PresentationModule());
                await test();
            });
        }
    }

    /// <summary>The app's frames, as small as the tests need them.</summary>
    public abstract class TestFrame : IFrame
    {
        private FrameState _state;

        public event PropertyChangedEventHandler PropertyChanged;

        public FrameState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        /// <summary>
        /// Always raises PropertyChanged, even when the value is unchanged. CallerMemberName
        /// supplies the name of the calling property.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TextFrame : TestFrame, IButtonFrame
    {
        private string _displayText;

        public string DisplayText
        {
            get => _displayText;
            set => Set(ref _displayText, value);
        }

        /// <summary>
        /// Counts calls to Execute.
        /// </summary>
        public int Executed { get; private set; }

        public void Execute()
        {
            Executed++;
        }
    }

    public class ProgressFrame : TestFrame, IProgressBarFrame
    {
        private int _value;

        public int Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        /// <summary>
        /// MinValue and MaxValue raise no change events, so a change after binding is not
        /// announced.
        /// </summary>
        public int MinValue { get; set; }

        public int MaxValue { get; set; }
    }

    public class Base64Frame : TestFrame, IBase64ImageFrame
    {
        public string Source { get; set; }
    }

    public class BytesFrame : TestFrame, IByteArrayImageFrame
    {
        public byte[] Data { get; set; }
    }

    public class UriFrame : TestFrame, IUriImageFrame
    {
        private string _uri;

        public string Uri
        {
            get => _uri;
            set => Set(ref _uri, value);
        }
    }

    public class CheckFrame : TestFrame, ICheckBoxFrame
    {
        private bool? _checked;

        public bool? Checked
        {
            get => _checked;
            set => Set(ref _checked, value);
        }
    }

    public class PageFrame : TestFrame, IPageVM
    {
        public bool Active { get; set; }

        /// <summary>
        /// Title is a TextFrame whose DisplayText is "title".
        /// </summary>
        public TextFrame Title { get; } = new TextFrame { DisplayText = "title" };
    }

    public class ManualFrame : TestFrame, IManualControlledVisibility
    {
        /// <summary>
        /// Records the visibility passed on each ApplyVisualState call, in order. The view argument
        /// is ignored.
        /// </summary>
        public List<bool> Applied { get; } = new List<bool>();

        public void ApplyVisualState(Microsoft.Maui.Controls.VisualElement view, bool visible)
        {
            Applied.Add(visible);
        }
    }

    public class EditorFrame : TestFrame, ITextEditorFrame
    {
        private string _text;
        private string _displayText;
        private bool _active;
        private InputType _inputType;
        private EditorRequestType _returnKeyType;
        private bool _doneToolbarRequired;

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        public string DisplayText
        {
            get => _displayText;
            set => Set(ref _displayText, value);
        }

        public string Hint { get; set; }

        public string DisplayHint { get; set; }

        public bool Active
        {
            get => _active;
            set => Set(ref _active, value);
        }

        public int MaxLength { get; set; }

        public InputType InputType
        {
            get => _inputType;
            set => Set(ref _inputType, value);
        }

        public EditorRequestType ReturnKeyType
        {
            get => _returnKeyType;
            set => Set(ref _returnKeyType, value);
        }

        public bool DoneToolbarRequired
        {
            get => _doneToolbarRequired;
            set => Set(ref _doneToolbarRequired, value);
        }

        public string DoneToolbarButtonName { get; set; }

        /// <summary>
        /// Records each RequestEditorAction call in order.
        /// </summary>
        public List<EditorRequestType> Requests { get; } = new List<EditorRequestType>();

        public void RequestEditorAction(EditorRequestType requestType)
        {
            Requests.Add(requestType);
        }
    }

    public class Item : ItemVM
    {
        public Item(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ListFrame : TestFrame, IListFrame
    {
        private IEnumerable _dataSource;
        /// <summary>
        /// Starts as an empty array, not null.
        /// </summary>
        private int[] _selectedItemsIndexes = Array.Empty<int>();

        public IEnumerable DataSource
        {
            get => _dataSource;
            set => Set(ref _dataSource, value);
        }

        public int[] SelectedItemsIndexes
        {
            get => _selectedItemsIndexes;
            set => Set(ref _selectedItemsIndexes, value);
        }

        public List<object> Clicks { get; } = new List<object>();

        /// <summary>
        /// Enumerates DataSource again on each call. It throws when the index is out of range or
        /// DataSource is null.
        /// </summary>
        public object GetItemAtIndex(int index)
        {
            return DataSource.Cast<object>().ElementAt(index);
        }

        public int IndexOf(object item)
        {
            // Returns -1 when the item is absent, comparing items with Equals.
            return DataSource.Cast<object>().ToList().IndexOf(item);
        }

        public void ItemClick(object item)
        {
            Clicks.Add(item);
        }
    }

    public class Paging : IVirtuallyScrollable
    {
        /// <summary>
        /// Starts enabled.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Counts calls to RequestNextPage.
        /// </summary>
        public int Requests { get; private set; }

        public event Action<bool> NextPageLoaded;

        public void RequestNextPage()
        {
            Requests++;
        }

        /// <summary>
        /// Lets a test report that a page arrived by raising NextPageLoaded with true.
        /// </summary>
        public void Loaded()
        {
            NextPageLoaded?.Invoke(true);
        }
    }
}
