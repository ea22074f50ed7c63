/*
 * Keeps an Entry and a text editor frame in step in both directions. Bind copies the frame's text,
 * hint, keyboard and return key to the entry and subscribes to both sides. Frame property changes
 * update the entry, while entry edits and focus changes write Text and Active back to the frame.
 * The binder also serves as the entry's ReturnCommand, so a return press becomes an editor request
 * on the frame, and Unbind removes every handler that Bind added before calling the base.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix
{
    public class TextEditorFrameWithEntryBinder : BindingController<Entry, ITextEditorFrame>, ICommand
    {
        #region ICommand
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			// Requests the same action the return key is labelled with, for example Next when
			// ReturnKeyType is Next.
			Frame.RequestEditorAction(Frame.ReturnKeyType);
		}
        #endregion

        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;

            UpdateText();
            // The placeholder is left untouched at bind time when the frame has no Hint.
            if (Frame.Hint != null)
            {
                UpdateHint();
            }

            View.TextChanged += OnViewTextChanged;
            View.Focused += OnViewFocusChanged;
            View.Unfocused += OnViewFocusChanged;

            UpdateInputType();
            UpdateReturnKeyType();
            View.ReturnCommand = this;
        }

        private void UpdateReturnKeyType()
        {
            switch (Frame.ReturnKeyType)
            {
                case EditorRequestType.None:
                    View.ReturnType = ReturnType.Default;
                    break;
                case EditorRequestType.Done:
                    View.ReturnType = ReturnType.Done;
                    break;
                case EditorRequestType.Go:
                    View.ReturnType = ReturnType.Go;
                    break;
                case EditorRequestType.Next:
                    View.ReturnType = ReturnType.Next;
                    break;
                case EditorRequestType.Search:
                    View.ReturnType = ReturnType.Search;
                    break;
                case EditorRequestType.Send:
                    View.ReturnType = ReturnType.Send;
                    break;
                // Any value not listed leaves the entry's ReturnType as it was.
                default:
                    return;
            }
        }

        private void UpdateInputType()
        {
            // Cleared first so that a switch from Password to another type drops masking; an
            // unlisted type keeps the old keyboard but still ends up unmasked.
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
                    View.Keyboard = Keyboard.Text;
                    View.IsPassword = true;
                    break;
                default:
                    return;
            }
        }


        protected override void Unbind()
        {
            // Detached first so the entry no longer holds a reference to this binder.
            View.ReturnCommand = null;

            Frame.PropertyChanged -= OnFramePropertyChanged;

            View.TextChanged -= OnViewTextChanged;
            View.Focused -= OnViewFocusChanged;
            View.Unfocused -= OnViewFocusChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Text, Active and DisplayText all go through UpdateText, because Active decides
            // whether the entry shows Text or DisplayText.
            if (args.PropertyName == nameof(ITextEditorFrame.Text))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(IEditorFrame.DisplayHint))
            {
                UpdateHint();
            }
            else if (args.PropertyName == nameof(IEditorFrame.Active))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(ITextFrame.DisplayText))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(IEditorFrame.ReturnKeyType))
            {
                UpdateReturnKeyType();
            }
            else if (args.PropertyName == nameof(ITextEditorFrame.InputType))
            {
                UpdateInputType();
            }
        }


        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
		{
            // Edits are ignored while inactive, because the entry is then showing DisplayText, not
            // the editable Text.
            if (!Frame.Active)
            {
                return;
            }

			string viewText = e.NewTextValue;
			// A MaxLength of zero or less means no limit. With MaxLength 5, typing "abcdef" writes
			// "abcde" back to the entry and to Frame.Text.
			if (Frame.MaxLength > 0 && viewText.Length > Frame.MaxLength)
			{
				viewText = viewText
					.Substring(0, Frame.MaxLength);
				View.Text = viewText;
			}

			Frame.Text = viewText;
		}

		private void UpdateText()
		{
			// Detached while the text is written so the programmatic change is not read back as
			// user input; the finally reattaches it even if a getter throws.
			View.TextChanged -= OnViewTextChanged;
			try
			{
				if (Frame.Active)
				{
					// Null text shows as an empty entry.
					View.Text = Frame.Text ?? string.Empty;
					return;
				}

				View.Text = Frame.DisplayText ?? string.Empty;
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
			// Gaining focus sets Active to true and losing it sets it to false. If the frame then
			// reports an Active change, UpdateText swaps the shown text between Text and
			// DisplayText.
			Frame.Active = e.IsFocused;
		}
	}
}
