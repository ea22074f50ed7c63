/*
 * Keeps an iOS text input's keyboard in step with an editor frame. For an Editor it sets the
 * native return key, and when the frame asks for it, it puts a toolbar with a single button into
 * the input accessory view. Handler change events attach it to and detach it from the native
 * UITextField or UITextView, and changes to the view, frame, culture or translation setting call
 * Update again. Tapping the toolbar button or completing an Editor calls the frame's
 * RequestEditorAction with its ReturnKeyType. Dispose removes every subscription and the toolbar,
 * after which Attach, Update and the button handler do nothing.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System;
    using System.ComponentModel;
    using CoreGraphics;
    using Foundation;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using UIKit;

    internal sealed class EditorKeyboardBinding :IDisposable
    {
        private readonly InputView _view;
        private readonly IEditorFrame _frame;
        private bool _disposed;
        /// <summary>
        /// Set when the toolbar button made the request on an Editor. OnCompleted then makes no
        /// request of its own until OnFocused clears the flag.
        /// </summary>
        private bool _editorActionRequested;
        /// <summary>
        /// Holds only a UITextField or UITextView. While it is null the binding counts as detached
        /// and Update returns at once.
        /// </summary>
        private UIView _nativeView;
        /// <summary>
        /// The accessory that was in place before the toolbar went in. RemoveToolbar puts it back.
        /// </summary>
        private UIView _previousAccessory;
        /// <summary>
        /// Wrapper that holds the toolbar, 8 points taller than the toolbar itself.
        /// </summary>
        private UIView _toolbarAccessory;
        private UIToolbar _toolbar;
        private UIBarButtonItem _button;
        private UIBarButtonItem _space;

        public EditorKeyboardBinding(InputView view,IEditorFrame frame)
        {
            _view = view;
            _frame = frame;

            _view.HandlerChanging += OnHandlerChanging;
            _view.HandlerChanged += OnHandlerChanged;
            _view.PropertyChanged += OnViewPropertyChanged;
            _view.Focused += OnFocused;
            _frame.PropertyChanged += OnFramePropertyChanged;

            if(_view is Editor editor)
            {
                editor.Completed += OnCompleted;
            }

            Language.CurrentCultureChanged += OnCultureChanged;
            Language.TranslationEnabledChanged += OnTranslationEnabledChanged;
            // Attaching here covers a view whose handler already exists. Later handler swaps go
            // through OnHandlerChanging and OnHandlerChanged.
            Attach();
        }

        private void OnHandlerChanging(object sender,HandlerChangingEventArgs e)
        {
            // The toolbar has to come off the old native view while _nativeView still refers to
            // it. Detach then clears the reference.
            Detach();
        }

        private void OnHandlerChanged(object sender,EventArgs e)
        {
            Attach();
        }

        private void OnFocused(object sender,FocusEventArgs e)
        {
            // Each new focus allows Completed to request the action again.
            _editorActionRequested = false;
            Update();
        }

        private void OnCompleted(object sender,EventArgs e)
        {
            if(_editorActionRequested)
            {
                return;
            }

            _frame.RequestEditorAction(_frame.ReturnKeyType);
        }

        private void RequestAction(object sender,EventArgs e)
        {
            if(_disposed)
            {
                return;
            }

            // Only an Editor sets the flag, because only an Editor has the Completed handler that
            // checks it.
            _editorActionRequested = _view is Editor;
            _frame.RequestEditorAction(_frame.ReturnKeyType);
        }

        private void OnFramePropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            // A null or empty property name is treated as a change to every property.
            if(String.IsNullOrEmpty(e.PropertyName)
                || e.PropertyName == nameof(IEditorFrame.DoneToolbarRequired)
                || e.PropertyName == nameof(IEditorFrame.DoneToolbarButtonName)
                || e.PropertyName == nameof(IEditorFrame.ReturnKeyType))
            {
                Update();
            }
        }

        private void OnViewPropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(InputView.Keyboard)
                || e.PropertyName == nameof(Entry.ReturnType))
            {
                Update();
            }
        }

        private void OnCultureChanged(System.Globalization.CultureInfo culture)
        {
            Update();
        }

        private void OnTranslationEnabledChanged(bool enabled)
        {
            Update();
        }

        private UIView Accessory
        {
            get
            {
                // The accessory is read from whichever of the two native types is attached. The
                // result is null when nothing is attached.
                return (_nativeView as UITextField)?.InputAccessoryView ?? (_nativeView as UITextView)?.InputAccessoryView;
            }

            set
            {
                if(_nativeView is UITextField textField)
                {
                    textField.InputAccessoryView = value;
                    return;
                }

                if(_nativeView is UITextView textView)
                {
                    textView.InputAccessoryView = value;
                }
            }
        }

        private UIReturnKeyType NativeReturnKey
        {
            get
            {
                // Any value not listed gets the system default key.
                return _frame.ReturnKeyType switch
                {
                    EditorRequestType.Go => UIReturnKeyType.Go,
                    EditorRequestType.Next => UIReturnKeyType.Next,
                    EditorRequestType.Done => UIReturnKeyType.Done,
                    EditorRequestType.Search => UIReturnKeyType.Search,
                    EditorRequestType.Send => UIReturnKeyType.Send,
                    _ => UIReturnKeyType.Default,
                };
            }
        }

        private void RemoveToolbar()
        {
            if(_toolbar is null)
            {
                return;
            }

            // The previous accessory is restored only if the toolbar is still the one installed.
            // If something else has replaced it since, that accessory is left alone.
            if(Equals(Accessory,_toolbarAccessory))
            {
                Accessory = _previousAccessory;
                _nativeView.ReloadInputViews();
            }

            _button.Clicked -= RequestAction;
            // The items are cleared before the button and space are disposed, so the toolbar no
            // longer holds them.
            _toolbar.Items = Array.Empty<UIBarButtonItem>();
            _button.Dispose();
            _space.Dispose();
            _toolbar.RemoveFromSuperview();
            _toolbar.Dispose();
            _toolbarAccessory.Dispose();
            _button = null;
            _space = null;
            _toolbar = null;
            _toolbarAccessory = null;
            _previousAccessory = null;
        }

        private void Attach()
        {
            if(_disposed)
            {
                return;
            }

            // If the platform view is neither native text type, _nativeView keeps its current
            // value, which is null after a Detach.
            var nativeView = _view.Handler?.PlatformView as UIView;

            if(nativeView is UITextField || nativeView is UITextView)
            {
                _nativeView = nativeView;
            }

            Update();
        }

        private void Update()
        {
            if(_disposed || _nativeView is null)
            {
                return;
            }

            // The return key is set here only for an Editor backed by a UITextView. For example, a
            // frame ReturnKeyType of Next maps to UIReturnKeyType.Next, and a text view already
            // showing Next needs no change.
            var updateReturnKeyType = _view is Editor
                && _nativeView is UITextView nativeTextView
                && nativeTextView.ReturnKeyType != NativeReturnKey;

            if(updateReturnKeyType && _nativeView is UITextView textView)
            {
                textView.ReturnKeyType = NativeReturnKey;
            }

            if(!_frame.DoneToolbarRequired)
            {
                RemoveToolbar();

                // Without a toolbar, the input views are reloaded only when the return key
                // actually changed.
                if(updateReturnKeyType)
                {
                    _nativeView.ReloadInputViews();
                }

                return;
            }

            // The toolbar is built on first need. Its button calls RequestAction, and the flexible
            // space pushes the button to the right edge.
            if(_toolbar is null)
            {
                _previousAccessory = Accessory;
                _space = new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace);
                _button = new UIBarButtonItem(String.Empty,UIBarButtonItemStyle.Done,RequestAction);
                _toolbar = new UIToolbar
                {
                    BarStyle = UIBarStyle.Default,
                    Items = new[] { _space,_button },
                };

                _toolbar.SizeToFit();
                // The height comes from SizeToFit and the width from the native view.
                // FlexibleWidth lets the toolbar follow later width changes.
                _toolbar.Frame = new CGRect(0,0,_nativeView.Bounds.Width,_toolbar.Frame.Height);
                _toolbar.AutoresizingMask = UIViewAutoresizing.FlexibleWidth;
                _toolbarAccessory = new UIView(new CGRect(0,0,_toolbar.Frame.Width,_toolbar.Frame.Height + 8))
                {
                    AutoresizingMask = UIViewAutoresizing.FlexibleWidth,
                };

                _toolbarAccessory.AddSubview(_toolbar);
                Accessory = _toolbarAccessory;
            }
            else if(!Equals(Accessory,_toolbarAccessory))
            {
                _previousAccessory = Accessory;
                Accessory = _toolbarAccessory;
            }

            // A UITextField uses its own return key for the title, and any other view uses the one
            // mapped from the frame. DoneToolbarButtonName takes priority. If it is null, the
            // Default key uses the fixed string and any other key uses its enum name, so Next
            // becomes "Next". Either way the text is passed through Language.Translate.
            var returnKeyType = _nativeView is UITextField textField
                ? textField.ReturnKeyType
                : NativeReturnKey;
            _button.Title = Language.Translate(
                _frame.DoneToolbarButtonName
                    ?? (returnKeyType == UIReturnKeyType.Default ? "Готово" : returnKeyType.ToString("G")));
            _nativeView.ReloadInputViews();
        }

        private void Detach()
        {
            RemoveToolbar();
            _nativeView = null;
        }

        public void Dispose()
        {
            // Repeat calls return here, so Dispose runs its teardown only once.
            if(_disposed)
            {
                return;
            }

            // The flag is set first, so any handler that still runs during teardown returns early.
            _disposed = true;
            _view.HandlerChanging -= OnHandlerChanging;
            _view.HandlerChanged -= OnHandlerChanged;
            _view.PropertyChanged -= OnViewPropertyChanged;
            _view.Focused -= OnFocused;
            _frame.PropertyChanged -= OnFramePropertyChanged;

            if(_view is Editor editor)
            {
                editor.Completed -= OnCompleted;
            }

            Language.CurrentCultureChanged -= OnCultureChanged;
            Language.TranslationEnabledChanged -= OnTranslationEnabledChanged;
            Detach();
        }
    }
}
