/*
 * Keeps a single-line Entry and a text editor frame in sync, and makes the binder itself the
 * Entry's return-key command. Focus sets Frame.Active: while active, the Entry shows the raw Text
 * and writes edits back; otherwise it shows DisplayText. Frame property changes update the text,
 * placeholder, keyboard, password masking and return key. Pressing return calls
 * Frame.RequestEditorAction with the current ReturnKeyType.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class TextEditorFrameWithEntryBinder : BindingController<Entry, ITextEditorFrame>, System.Windows.Input.ICommand
    {
        EditorKeyboardBinding _keyboardBinding;

        public event EventHandler CanExecuteChanged;

        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;
            // This call also attaches TextChanged for the first time, so user typing is not
            // forwarded to the frame until here.
            UpdateText();
            // The placeholder is set initially only when Hint is non-null, but the value shown
            // comes from DisplayHint.
            if (Frame.Hint != null)
                UpdateHint();
            View.Focused += OnViewFocusChanged;
            View.Unfocused += OnViewFocusChanged;
            UpdateInputType();
            UpdateReturnKeyType();

            // Unbind removes this command only while it is still this instance, so a ReturnCommand
            // assigned elsewhere later is left alone.
            View.ReturnCommand = this;
            _keyboardBinding = new EditorKeyboardBinding(View, Frame);
        }
        
        void UpdateReturnKeyType()
        {
            // Maps the frame's request type to the Entry's return key. None becomes Default, and a
            // value not listed leaves the current ReturnType as it is.
            switch (Frame.ReturnKeyType)
            {
                case EditorRequestType.None:
                    View.ReturnType = ReturnType.Default;
                    break;
                case EditorRequestType.Search:
                    View.ReturnType = ReturnType.Search;
                    break;
                case EditorRequestType.Done:
                    View.ReturnType = ReturnType.Done;
                    break;
                case EditorRequestType.Next:
                    View.ReturnType = ReturnType.Next;
                    break;
                case EditorRequestType.Go:
                    View.ReturnType = ReturnType.Go;
                    break;
                case EditorRequestType.Send:
                    View.ReturnType = ReturnType.Send;
                    break;
            }
        }

        void UpdateInputType()
        {
            // Reset first so that switching from Password to any other input type unmasks the
            // text.
            View.IsPassword = false;
            switch (Frame.InputType)
            {
                case InputType.Text:
                    View.Keyboard = Keyboard.Text;
                    break;
                case InputType.Number:
                    View.Keyboard = Keyboard.Numeric;
                    break;
                case InputType.Phone:
                    View.Keyboard = Keyboard.Telephone;
                    break;
                case InputType.Email:
                    View.Keyboard = Keyboard.Email;
                    break;
                case InputType.Password:
                    // Password keeps the text keyboard and relies on IsPassword for masking.
                    View.Keyboard = Keyboard.Text;
                    View.IsPassword = true;
                    break;
                default:
                    break;
            }
        }

        public bool CanExecute(object parameter)
        {
            // The command is always executable, so the return key is never disabled through it.
            return true;
        }

        public void Execute(object parameter)
        {
            // Passes the current ReturnKeyType, so for example a Search return key requests a
            // Search action.
            Frame.RequestEditorAction(Frame.ReturnKeyType);
        }

        protected override void Unbind()
        {
            _keyboardBinding?.Dispose();
            _keyboardBinding = null;
            if (View.ReturnCommand == this) View.ReturnCommand = null;
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.TextChanged -= OnViewTextChanged;
            View.Focused -= OnViewFocusChanged;
            View.Unfocused -= OnViewFocusChanged;
            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.Text))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(Frame.DisplayHint))
            {
                UpdateHint();
            }
            else if (args.PropertyName == nameof(Frame.Active))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(Frame.DisplayText))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(Frame.ReturnKeyType))
            {
                UpdateReturnKeyType();
            }
            else if (args.PropertyName == nameof(Frame.InputType))
            {
                UpdateInputType();
            }
        }

        void OnViewTextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            // Text changed while unfocused is not forwarded, so the DisplayText shown then never
            // becomes Text.
            if (!Frame.Active) return;
            var text = e.NewTextValue;
            //limit text by max length
            if (Frame.MaxLength > 0 && text.Length > Frame.MaxLength)
            {
                text = text.Substring(0, Frame.MaxLength);
                View.Text = text;
            }

            Frame.Text = text;
        }

        void UpdateText()
        {
            // Detaching avoids echoing this programmatic write back into Frame.Text; the finally
            // block reattaches the handler even if setting Text throws.
            View.TextChanged -= OnViewTextChanged;
            try
            {
                if (Frame.Active)
                {
                    View.Text = Frame.Text ?? string.Empty;
                }
                else
                {
                    View.Text = Frame.DisplayText ?? string.Empty;
                }
            }
            finally
            {
                View.TextChanged += OnViewTextChanged;
            }
        }

        void UpdateHint()
        {
            View.Placeholder = Frame.DisplayHint;
        }

        void OnViewFocusChanged(object sender, FocusEventArgs e)
        {
            Frame.Active = e.IsFocused;
        }
    }
}
