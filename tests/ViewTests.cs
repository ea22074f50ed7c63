/*
 * Tests how standard controls follow a bound frame: text, commands, enabled and visible state,
 * progress, image sources, switch state, page navigation and the IUnbindable hook. Each test binds
 * a frame to a control inside App.Run, then changes the frame or the control and asserts the other
 * side. Read turns an image source back into bytes so the image tests can compare them.
 */
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    [Collection("Core")]
    public class ViewTests
    {
        [Fact]
        public void TextFollowsDisplayText()
        {
            App.Run(() =>
            {
                var frame = new TextFrame { DisplayText = "a" };
                var label = new Label();
                var button = new Button();
                var menuItem = new MenuItem();
                label.BindFrame(frame);
                button.BindFrame(frame);
                menuItem.BindFrame(frame);
                frame.DisplayText = "b";
                Assert.Equal(new[] { "b", "b", "b" }, new[] { label.Text, button.Text, menuItem.Text });

                // A null DisplayText clears the label's text, but the menu item keeps its previous
                // text.
                frame.DisplayText = null;
                Assert.Equal("b", menuItem.Text);
                Assert.Null(label.Text);

                var plain = new Label();
                // A plain string bound as the frame becomes the label's text.
                plain.BindFrame("plain");
                Assert.Equal("plain", plain.Text);
            });
        }

        [Fact]
        public void CommandsRunOnClickAndTap()
        {
            App.Run(() =>
            {
                var frame = new TextFrame();
                var button = new Button();
                button.BindFrame(frame);
                // Only one of the click and the tap runs the command on a button.
                button.SendClicked();
                Touch.Tap(button);
                Assert.Equal(1, frame.Executed);

                var label = new Label();
                label.BindFrame(frame);
                // On a label, a tap runs the command.
                Touch.Tap(label);
                Assert.Equal(2, frame.Executed);

                var menuItem = new MenuItem();
                menuItem.BindFrame(frame);
                ((IMenuItemController)menuItem).Activate();
                Assert.Equal(3, frame.Executed);

                // An unbound button no longer runs the command when clicked.
                button.UnbindFrame();
                button.SendClicked();
                Assert.Equal(3, frame.Executed);
            });
        }

        [Fact]
        public void StateSetsEnabledAndVisible()
        {
            App.Run(() =>
            {
                // Disabled turns IsEnabled off but leaves the view visible; Hidden does the
                // reverse.
                var frame = new TextFrame { State = FrameState.Disabled };
                var label = new Label();
                label.BindFrame(frame);
                Assert.False(label.IsEnabled);
                Assert.True(label.IsVisible);

                frame.State = FrameState.Hidden;
                Assert.True(label.IsEnabled);
                Assert.False(label.IsVisible);

                // ManualFrame records each visibility it applied: false for Hidden when bound,
                // then true for Normal.
                var manual = new ManualFrame { State = FrameState.Hidden };
                var box = new BoxView();
                box.BindFrame(manual);
                manual.State = FrameState.Normal;
                Assert.Equal(new[] { false, true }, manual.Applied);
                Assert.True(box.IsVisible);
            });
        }

        [Fact]
        public void ProgressRunsTheIndicatorAndAnimatesTheBar()
        {
            App.Run(async () =>
            {
                var frame = new ProgressFrame { MinValue = 10, MaxValue = 60, Value = 30 };
                var indicator = new ActivityIndicator();
                var bar = new ProgressBar();
                indicator.BindFrame(frame);
                bar.BindFrame(frame);
                Assert.False(indicator.IsRunning);
                // Progress maps Value into the range: (30 − 10) / (60 − 10) = 0.4.
                Assert.Equal(0.4, bar.Progress, 3);

                frame.State = FrameState.Progress;
                // The indicator runs only while the frame's state is Progress.
                Assert.True(indicator.IsRunning);

                frame.Value = 60;
                // The bar does not jump to 1 but animates there, so the test polls for up to two
                // seconds.
                Assert.Equal(0.4, bar.Progress, 3);
                for (var i = 0; i < 100 && bar.Progress < 1; i++)
                    await Task.Delay(20);
                Assert.Equal(1, bar.Progress, 3);
            });
        }

        [Fact]
        public void ImagesComeFromBase64BytesAndUris()
        {
            App.Run(() =>
            {
                var bytes = new byte[] { 1, 2, 3 };
                var image = new Image();
                // A Base64 string and raw bytes both become a stream source that yields the same
                // bytes.
                image.BindFrame(new Base64Frame { Source = Convert.ToBase64String(bytes) });
                Assert.Equal(bytes, Read(image.Source));

                image.BindFrame(new BytesFrame { Data = bytes });
                Assert.Equal(bytes, Read(image.Source));

                var uri = new UriFrame { Uri = "https://example.org/a.png" };
                image.BindFrame(uri);
                // An absolute URI gives a UriImageSource, a bare file name a FileImageSource, and
                // null clears the source.
                Assert.Equal(new Uri(uri.Uri), Assert.IsType<UriImageSource>(image.Source).Uri);
                uri.Uri = "icon.png";
                Assert.Equal("icon.png", Assert.IsType<FileImageSource>(image.Source).File);
                uri.Uri = null;
                Assert.Null(image.Source);
            });
        }

        private static byte[] Read(ImageSource source)
        {
            var stream = new MemoryStream();
            // The source must be a StreamImageSource; its stream is opened synchronously and
            // copied whole.
            Assert.IsType<StreamImageSource>(source).Stream(CancellationToken.None).Result.CopyTo(stream);
            return stream.ToArray();
        }

        [Fact]
        public void SwitchAndCheckedFollowEachOther()
        {
            App.Run(() =>
            {
                var frame = new CheckFrame();
                var view = new Switch { IsToggled = true };
                view.BindFrame(frame);
                // When binding, the switch's current state is copied into the frame; after that,
                // changes flow both ways.
                Assert.True(frame.Checked);

                view.IsToggled = false;
                Assert.False(frame.Checked);
                frame.Checked = true;
                Assert.True(view.IsToggled);
            });
        }

        [Fact]
        public void PageGetsItsFrameAndUnbindsItsViewsWhenPopped()
        {
            App.Run(async () =>
            {
                var navigation = new NavigationPage(new ContentPage());
                Host.Show(navigation);

                foreach (var modal in new[] { false, true })
                {
                    var frame = new PageFrame();
                    var label = new Label();
                    // The label binds its frame to the page frame's Title, which resolves through
                    // the page's BindingContext.
                    label.SetBinding(MAUI.Presentation.FrameBinder.FrameProperty, nameof(PageFrame.Title));
                    var page = new ContentPage { Content = new VerticalStackLayout { label } };
                    page.BindFrame(frame);
                    Assert.Same(frame, page.BindingContext);
                    Assert.Equal("title", label.Text);

                    // Both normal and modal navigation are checked: the frame is active while its
                    // page is shown, and popping deactivates it, clears the page's context and
                    // unbinds the label inside.
                    await (modal ? navigation.Navigation.PushModalAsync(page) : navigation.PushAsync(page));
                    Assert.True(frame.Active);
                    await (modal ? navigation.Navigation.PopModalAsync() : navigation.PopAsync());
                    Assert.False(frame.Active);
                    Assert.Null(page.BindingContext);
                    Assert.False(label.IsBinded());
                }
            });
        }

        private class UnbindableLabel : Label, IUnbindable
        {
            public int Unbinds { get; private set; }

            public void Unbind()
            {
                Unbinds++;
            }
        }

        [Fact]
        public void UnbindableViewIsToldWhenUnbound()
        {
            App.Run(() =>
            {
                var view = new UnbindableLabel();
                view.BindFrame(new TextFrame());
                // Binding does not call Unbind; UnbindFrame calls it exactly once.
                Assert.Equal(0, view.Unbinds);
                view.UnbindFrame();
                Assert.Equal(1, view.Unbinds);
            });
        }
    }
}
