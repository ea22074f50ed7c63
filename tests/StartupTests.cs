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
                Assert.Same(Service<ITimerFactory>.GetInstance(), Service<ITimerFactory>.GetInstance());

                var frame = new TextFrame { DisplayText = "one" };
                var label = new Label();
                label.BindFrame(frame);
                Assert.Equal("one", label.Text);
                frame.DisplayText = "two";
                Assert.Equal("two", label.Text);
            });
        }
    }
}
