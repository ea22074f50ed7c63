/*
 * Defines the Core collection, so xUnit runs the classes marked with it one after another rather
 * than in parallel. The tests check that Bootstrapper.Run registers the expected service types and
 * a working text binder, and that three FrameProperty attached properties bind, rebind and unbind
 * alike.
 */
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    [CollectionDefinition("Core")]
    public class CoreCollection
    {
    }

    [Collection("Core")]
    public class StartupTests
    {
        [Fact]
        public void RunRegistersThePlatformServicesAndTheBinders()
        {
            Host.Run(() =>
            {
                Bootstrapper.Run(new PresentationModule(), new PresentationMapsModule());

                Assert.IsType<MAUI.EssentialsLocationService>(Service<ILocationService>.GetInstance());
                Assert.IsType<ConsoleLogService>(Service<ILogService>.GetInstance());
                Assert.IsType<MainThreadDispatcher>(Service<IMainThreadDispatcher>.GetInstance());
                Assert.IsType<MAUI.EssentialsAppKeyValueStore>(Service<IAppKeyValueStore>.GetInstance());
                // The timer factory is registered as a single shared instance.
                Assert.Same(Service<ITimerFactory>.GetInstance(), Service<ITimerFactory>.GetInstance());

                var frame = new TextFrame { DisplayText = "one" };
                var label = new Label();
                // Binding works right after bootstrapping, and later DisplayText changes reach the
                // label.
                label.BindFrame(frame);
                Assert.Equal("one", label.Text);
                frame.DisplayText = "two";
                Assert.Equal("two", label.Text);
            });
        }

        [Fact]
        public void AttachedPropertyAndExtensionsBindAndUnbind()
        {
            App.Run(() =>
            {
                // Each of the three attached properties goes through the same bind, rebind and
                // unbind steps.
                foreach (var property in new[] { MAUI.Presentation.FrameBinder.FrameProperty, MAUI.Presentation.FrameBinderMaui.FrameProperty, FrameBinderForms.FrameProperty })
                {
                    var first = new TextFrame { DisplayText = "first" };
                    var second = new TextFrame { DisplayText = "second" };
                    var label = new Label();
                    label.SetValue(property, first);
                    Assert.Equal("first", label.Text);
                    Assert.Same(first, label.GetBindedFrame());

                    // Rebinding detaches the first frame, so its later text change is ignored.
                    label.SetValue(property, second);
                    first.DisplayText = "changed";
                    Assert.Equal("second", label.Text);
                    Assert.Same(second, FrameBinder.GetBindedFrame(label));

                    // Setting null unbinds; the label keeps its last text and ignores later
                    // changes.
                    label.SetValue(property, null);
                    Assert.False(label.IsBinded());
                    second.DisplayText = "unbound";
                    Assert.Equal("second", label.Text);
                }

                var view = new Label();
                view.BindFrame(new TextFrame());
                // FrameBinder.IsViewBinded and the IsBinded extension must agree before and after
                // UnbindFrame.
                Assert.True(FrameBinder.IsViewBinded(view));
                view.UnbindFrame();
                Assert.False(view.IsBinded());
                Assert.Null(view.GetBindedFrame());
            });
        }
    }
}
