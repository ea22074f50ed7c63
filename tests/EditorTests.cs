/*
 * Tests that bind Entry and Editor views to an EditorFrame and check that frame state reaches the
 * view and view input comes back to the frame. Focus switches the view between DisplayText and the
 * editable Text, and MaxLength cuts typed text. InputType sets the keyboard and masking,
 * ReturnKeyType sets the return key and the requests it makes, and an accessory toolbar holds a
 * button whose title follows the language. Each test builds its own views and frames inside
 * App.Run. Global language state is restored in a finally block.
 */
using System.Globalization;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;
using UIKit;

namespace SolmeTix.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, so these tests never overlap
    /// with others that change shared state such as Language.
    /// </summary>
    [Collection("Core")]
    public class EditorTests
    {
        [Fact]
        public void EntryShowsDisplayTextUntilFocusedThenEditsText()
        {
            App.Run(() =>
            {
                // Both InputView kinds must pass the same checks.
                foreach (var view in new InputView[] { new Entry(), new Editor() })
                {
                    // MaxLength 5 is used below, where the 7 characters of "abcdefg" must come out
                    // as "abcde".
                    var frame = new EditorFrame { Text = "t", DisplayText = "shown", DisplayHint = "hint", MaxLength = 5 };
                    view.BindFrame(frame);
                    Assert.Equal("shown", view.Text);
                    Assert.Null(view.Placeholder);
                    // While the view is unfocused, the frame's Text must stay "t" whatever the
                    // view shows.
                    view.Text = "typed while inactive";
                    Assert.Equal("t", frame.Text);

                    ((IView)view).IsFocused = true;
                    // Focus sets Active, and the view then shows the frame's Text in place of
                    // DisplayText.
                    Assert.True(frame.Active);
                    Assert.Equal("t", view.Text);
                    view.Text = "abcdefg";
                    Assert.Equal("abcde", view.Text);
                    Assert.Equal("abcde", frame.Text);

                    ((IView)view).IsFocused = false;
                    // Losing focus clears Active and puts DisplayText back.
                    Assert.False(frame.Active);
                    Assert.Equal("shown", view.Text);
                }

                // The frame above had a DisplayHint but no Hint, and its Placeholder stayed null;
                // with Hint set, the placeholder shows DisplayHint rather than Hint.
                var hinted = new Entry();
                hinted.BindFrame(new EditorFrame { Hint = "h", DisplayHint = "Hint" });
                Assert.Equal("Hint", hinted.Placeholder);
            });
        }

        [Fact]
        public void InputTypeSetsKeyboardAndMasking()
        {
            App.Run(() =>
            {
                var frame = new EditorFrame { InputType = InputType.Password };
                var entry = new Entry();
                entry.BindFrame(frame);
                Assert.True(entry.IsPassword);
                Assert.Equal(Keyboard.Text, entry.Keyboard);

                // Changing InputType after binding must update the live view, so the binding
                // follows PropertyChanged.
                frame.InputType = InputType.Number;
                Assert.False(entry.IsPassword);
                Assert.Equal(Keyboard.Numeric, entry.Keyboard);
            });
        }

        [Fact]
        public void ReturnKeyRequestsTheEditorAction()
        {
            App.Run(() =>
            {
                var frame = new EditorFrame { ReturnKeyType = EditorRequestType.Search };
                var entry = new Entry();
                entry.BindFrame(frame);
                Assert.Equal(ReturnType.Search, entry.ReturnType);
                // The return key must follow a change made after binding, and Completed then
                // records the current type.
                frame.ReturnKeyType = EditorRequestType.Next;
                Assert.Equal(ReturnType.Next, entry.ReturnType);
                ((IEntry)entry).Completed();
                Assert.Equal(new[] { EditorRequestType.Next }, frame.Requests);

                // Binding the same frame to an Editor adds its request after the Entry's, so
                // requests build up in order.
                var editor = new Editor();
                editor.BindFrame(frame);
                ((IEditor)editor).Completed();
                Assert.Equal(new[] { EditorRequestType.Next, EditorRequestType.Next }, frame.Requests);
            });
        }

        /// <summary>
        /// Finds the accessory view of the platform view (a UITextField for Entry, a UITextView for
        /// Editor), then the single toolbar in it, then its only titled item. The flexible space
        /// item has no title. Returns null when there is no accessory or toolbar. It throws on two
        /// toolbars or on anything but one titled item.
        /// </summary>
        private static UIBarButtonItem DoneButton(InputView view)
        {
            var accessory = view.Handler.PlatformView switch
            {
                UITextField field => field.InputAccessoryView,
                UITextView text => text.InputAccessoryView,
                _ => null,
            };
            var toolbar = accessory?.Subviews.OfType<UIToolbar>().SingleOrDefault();
            return toolbar?.Items.Single(x => x.Title != null);
        }

        [Fact]
        public void DoneToolbarRunsTheEditorActionOnce()
        {
            App.Run(() =>
            {
                var frame = new EditorFrame { ReturnKeyType = EditorRequestType.Next };
                var editor = new Editor();
                // The handler is attached before binding so that a platform view exists. An
                // accessory view is also placed on it first, to check later that this view is put
                // back.
                ViewHandlerStandIn.Attach(editor);
                var textView = (UITextView)editor.Handler.PlatformView;
                var previous = new UIView();
                textView.InputAccessoryView = previous;
                editor.BindFrame(frame);
                Assert.Equal(UIReturnKeyType.Next, textView.ReturnKeyType);
                Assert.Null(DoneButton(editor));

                frame.DoneToolbarRequired = true;
                var button = DoneButton(editor);
                // With ReturnKeyType Next, the button is titled "Next".
                Assert.Equal("Next", button.Title);
                ((IView)editor).IsFocused = true;
                // A button press followed by Completed must record one request, not two.
                button.Press();
                ((IEditor)editor).Completed();
                Assert.Equal(new[] { EditorRequestType.Next }, frame.Requests);

                // Turning the toolbar off puts the earlier accessory view back.
                frame.DoneToolbarRequired = false;
                Assert.Same(previous, textView.InputAccessoryView);

                frame.DoneToolbarRequired = true;
                // After reattaching, the text view captured earlier again holds the earlier
                // accessory, while the current handler's platform view has a toolbar.
                ViewHandlerStandIn.Attach(editor);
                Assert.Same(previous, textView.InputAccessoryView);
                Assert.NotNull(DoneButton(editor));

                // Unbinding removes the toolbar.
                editor.UnbindFrame();
                Assert.Null(DoneButton(editor));
            });
        }

        [Fact]
        public void DoneToolbarTitleIsTranslatedAndFollowsTheLanguage()
        {
            App.Run(() =>
            {
                // Culture and translation state are global, so they are saved here and restored in
                // finally even if an assertion fails.
                var culture = Language.CurrentCulture;
                try
                {
                    // Only German has a translation, so under Russian the button shows the
                    // untranslated text.
                    Language.AddTranslations(new CultureInfo("de"), new Dictionary<string, string> { ["Готово"] = "Fertig" });
                    Language.CurrentCulture = new CultureInfo("ru");
                    var entry = new Entry();
                    ViewHandlerStandIn.Attach(entry);
                    entry.BindFrame(new EditorFrame { DoneToolbarRequired = true });
                    var button = DoneButton(entry);
                    Assert.Equal("Готово", button.Title);

                    // The title of the existing button changes with the culture without rebinding,
                    // and it goes back to the untranslated text when translation is off.
                    Language.CurrentCulture = new CultureInfo("de");
                    Assert.Equal("Fertig", button.Title);
                    Language.TranslationEnabled = false;
                    Assert.Equal("Готово", button.Title);

                    var search = new Entry();
                    ViewHandlerStandIn.Attach(search);
                    // A Search return key titles the button "Search" instead of the done text.
                    search.BindFrame(new EditorFrame { DoneToolbarRequired = true, ReturnKeyType = EditorRequestType.Search });
                    Assert.Equal("Search", DoneButton(search).Title);
                }
                finally
                {
                    Language.TranslationEnabled = true;
                    Language.CurrentCulture = culture;
                }
            });
        }
    }
}
