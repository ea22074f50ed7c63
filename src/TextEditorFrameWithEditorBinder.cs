/*
 * Binds a multi-line editor to a text frame in both directions. Focus sets the frame's Active
 * flag, and that flag picks what the editor shows: the raw Text while focused, DisplayText
 * otherwise. Typed text reaches the frame only while it is active, cut to MaxLength. Frame changes
 * redraw the text, placeholder or keyboard, and the return key asks the frame for its editor
 * action.
 */
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class TextEditorFrameWithEditorBinder : BindingController<Editor, ITextEditorFrame>
    {
        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;
            UpdateText();

            // The placeholder is set here only when Hint is non-null; later DisplayHint changes
            // update it.
            if (Frame.Hint != null)
                UpdateHint();
            
            View.TextChanged += OnViewTextChanged;
            View.Focused += OnViewFocusChanged;
            View.Unfocused += OnViewFocusChanged;
            UpdateInputType();
            View.Completed += OnCompleted;
        }


        private void UpdateInputType()
        {
            // Default keeps the editor's current keyboard. Url gets the text keyboard, since this
            // switch gives it no dedicated one.
            switch (Frame.InputType)
            {
                case InputType.Default:
                    break;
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
                case InputType.Url:
                    View.Keyboard = Keyboard.Text;
                    break;
                default:
                    break;
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            Frame.RequestEditorAction(Frame.ReturnKeyType);
        }

        protected override void Unbind()
        {
            View.Completed -= OnCompleted;
            Frame.PropertyChanged -= OnFramePropertyChanged;

            View.TextChanged -= OnViewTextChanged;
            View.Focused -= OnViewFocusChanged;
            View.Unfocused -= OnViewFocusChanged;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Text")
            {
                UpdateText();
                return;
            }

            if (args.PropertyName == "DisplayHint")
            {
                UpdateHint();
                return;
            }

            // Active switches the editor between raw and display text, so each focus change
            // redraws it.
            if (args.PropertyName == "Active")
            {
                UpdateText();
                return;
            }

            if (args.PropertyName == "DisplayText")
            {
                UpdateText();
                return;
            }

            if (args.PropertyName == "InputType")
            {
                UpdateInputType();
                return;
            }
        }

        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
        {
            // While the frame is not active, the editor shows DisplayText, which must not be
            // written into Text.
            if (!Frame.Active)
                return;
            var text = e.NewTextValue;
            // A MaxLength of zero or less means no limit. For example, MaxLength 5 and input
            // "abcdef" trims to "abcde" and writes that back to the editor. This raises
            // TextChanged again, now with text that fits.
            if (Frame.MaxLength > 0 && text.Length > Frame.MaxLength)
            {
                text = text.Substring(0, Frame.MaxLength);

                View.Text = text;
            }

            Frame.Text = text;
        }

        private void UpdateText()
        {
            // Detaching keeps programmatic writes to View.Text from being read back as user input.
            // The finally block reattaches the handler even if reading the frame throws.
            View.TextChanged -= OnViewTextChanged;
            try
            {
                if (Frame.Active)
                {
                    View.Text = Frame.Text ?? string.Empty;
                    return;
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

        private void UpdateHint()
        {
            View.Placeholder = Frame.DisplayHint;
        }

        private void OnViewFocusChanged(object sender, FocusEventArgs e)
        {
            Frame.Active = e.IsFocused;
        }
    }
}
