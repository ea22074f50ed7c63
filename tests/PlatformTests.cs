/*
 * Tests the platform services that Bootstrapper registers: key-value stores, location services,
 * main-thread dispatchers, timers, and two sets of visual-tree helper extensions. Run wraps each
 * test in Host.Run and runs Bootstrapper with no modules first, so a service fetched at the start
 * of a test is a default registration. Some tests then run PlatformModule and fetch the service
 * again, putting both instances through the same loop. The helper tests call the System and
 * MAUI.Presentation extension classes side by side with the same arguments.
 */
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    [Collection("Core")]
    public class PlatformTests
    {
        /// <summary>
        /// Bootstrapper.Run has to come before the test body, because the tests fetch services as
        /// their first step.
        /// </summary>
        private static void Run(Func<Task> test)
        {
            Host.Run(async () =>
            {
                Bootstrapper.Run();
                await test();
            });
        }

        [Fact]
        public void KeyValueStoresKeepValuesAndTellTheirChanges()
        {
            Run(async () =>
            {
                // The store fetched here comes before PlatformModule runs, and the one fetched in
                // the loop comes after it; both go through the same steps.
                var secureStorage = Service<IAppKeyValueStore>.GetInstance();
                Bootstrapper.Run(new PlatformModule());
                foreach (var store in new[] { secureStorage, Service<IAppKeyValueStore>.GetInstance() })
                {
                    var changes = new List<string>();
                    store.ValueChanged += changes.Add;
                    // A fresh Guid key keeps values left in a store by earlier runs from breaking
                    // the null check.
                    var key = Guid.NewGuid().ToString();
                    Assert.Null(store[key]);
                    store[key] = "value";
                    Assert.Equal("value", store[key]);
                    store[key] = "value";
                    // Writing the same value twice gives two change events from the store fetched
                    // first but only one from the later store, which skips unchanged values.
                    Assert.Equal(store == secureStorage ? new[] { key, key } : new[] { key }, changes);
                }

                await Task.CompletedTask;
            });
        }

        [Fact]
        public void LocationServicesGiveTheDevicePosition()
        {
            Run(async () =>
            {
                // Both the registered service and a directly created EssentialsLocationService are
                // checked the same way.
                foreach (var service in new[] { Service<ILocationService>.GetInstance(), new MAUI.Services.EssentialsLocationService() })
                {
                    Host.Geolocation.Position = new Microsoft.Maui.Devices.Sensors.Location(52.5, 13.4);
                    var before = DateTime.Now;
                    // The service must return the host position, keep it as Location, and stamp an
                    // update time between before and now.
                    var location = await service.TryGetLocation(1000);
                    Assert.Equal(new Location(52.5, 13.4), location);
                    Assert.Equal(location, service.Location);
                    Assert.InRange(service.LastLocationUpdateTime, before, DateTime.Now);
                    Assert.Equal(service is MAUI.EssentialsLocationService ? LocationServiceState.AccessAllowed : LocationServiceState.Off, service.State);
                    // Change events and listeners are not supported: subscribing or creating a
                    // listener throws.
                    Assert.Throws<NotSupportedException>(() => service.LocationChanged += () => { });
                    Assert.Throws<NotSupportedException>(() => service.StateChanged += () => { });
                    Assert.Throws<NotSupportedException>(() => service.CreateListener());
                    // The 1000 ms timeout passed to TryGetLocation reaches the geolocation request
                    // as one second.
                    Assert.Equal(TimeSpan.FromSeconds(1), Host.Geolocation.LastRequest.Timeout);

                    Host.Geolocation.Position = null;
                    // With no position available, the result is an undefined Location rather than
                    // a failure.
                    Assert.True((await service.TryGetLocation(1000)).Undefined);
                }
            });
        }

        [Fact]
        public void DispatchersRunInlineOnTheMainThreadAndPostFromOthers()
        {
            Run(async () =>
            {
                var platformDispatcher = Service<IMainThreadDispatcher>.GetInstance();
                Bootstrapper.Run(new PlatformModule());
                foreach (var dispatcher in new[] { platformDispatcher, Service<IMainThreadDispatcher>.GetInstance() })
                {
                    var ran = false;
                    // On the main thread BeginInvoke runs the action inline, so ran is already
                    // true when the call returns.
                    dispatcher.BeginInvoke(() => ran = true);
                    Assert.True(ran);

                    var done = new TaskCompletionSource<bool>();
                    // From a pool thread IsMainThread is false, and the posted action must run on
                    // the main thread; the five second wait makes a lost post fail instead of
                    // hang.
                    await Task.Run(() =>
                    {
                        Assert.False(dispatcher.IsMainThread);
                        dispatcher.BeginInvoke(() => done.SetResult(Host.IsMainThread));
                    });
                    Assert.True(await done.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                }
            });
        }

        [Fact]
        public void TimersFireAfterDueTimeRepeatAndStop()
        {
            Run(async () =>
            {
                var factory = Service<ITimerFactory>.GetInstance();
                var mainTicks = new List<bool>();
                var backgroundTicks = 0;
                var onceTicks = 0;
                // The main timer is first due after 50 ms and repeats every 20 ms; it records
                // whether each tick ran on the main thread and disposes itself on the third tick.
                factory.CreateAndStartMainTimer(timer =>
                {
                    mainTicks.Add(Host.IsMainThread);
                    if (mainTicks.Count == 3)
                        timer.Dispose();
                }, null, 50, 20);
                var background = factory.CreateAndStartBackgroundTimer(timer => backgroundTicks++, "state", 50, 20);
                // A due time of 0 and a period of -1 make the timer fire exactly once.
                factory.CreateAndStartBackgroundTimer(timer => onceTicks++, null, 0, -1);
                // Nothing has ticked yet, so starting a timer does not run the callback
                // synchronously.
                Assert.Empty(mainTicks);
                Assert.Equal("state", background.State);

                // Polls for up to two seconds until both repeating timers have ticked at least
                // three times.
                for (var i = 0; i < 100 && (mainTicks.Count < 3 || backgroundTicks < 3); i++)
                    await Task.Delay(20);
                background.Dispose();
                // The count is taken after Dispose, and the 200 ms wait must add no further
                // background ticks.
                var stoppedAt = backgroundTicks;
                await Task.Delay(200);
                Assert.Equal(new[] { true, true, true }, mainTicks);
                Assert.Equal(stoppedAt, backgroundTicks);
                Assert.Equal(1, onceTicks);
            });
        }

        [Fact]
        public void VisualTreeHelpersFindAndUnbindChildren()
        {
            Run(async () =>
            {
                var inner = new Label();
                var nested = new Label();
                var outer = new ContentView { Content = nested };
                var scrolled = new Label();
                var layout = new VerticalStackLayout { new Grid { inner }, outer, new ScrollView { Content = scrolled } };
                var page = new ContentPage { Content = layout };
                var scope = new Microsoft.Maui.Controls.Internals.NameScope();
                Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(page, scope);
                ((Microsoft.Maui.Controls.Internals.INameScope)scope).RegisterName("scrolled", scrolled);

                // FindChild returns the first match in tree order: inner, inside the Grid, comes
                // before nested, inside the ContentView.
                Assert.Same(inner, System.VisualTreeExtentionMethods.FindChild<Label>(page));
                Assert.Same(inner, MAUI.Presentation.VisualTreeExtentionMethods.FindChild<Label>(page));
                // The search reaches into Grid children, ContentView content and ScrollView
                // content.
                Assert.Equal(new[] { inner, nested, scrolled }, System.VisualTreeExtentionMethods.FindChildren<Label>(page));
                Assert.Equal(new[] { inner, nested, scrolled }, MAUI.Presentation.VisualTreeExtentionMethods.FindChildren<Label>(page));
                // Only layout is returned, although the Grid inside it is also a Layout, so a
                // match's own descendants are not added.
                Assert.Equal(new Layout[] { layout }, System.VisualTreeExtentionMethods.FindChildren<Layout>(page));
                Assert.Equal(new Layout[] { layout }, MAUI.Presentation.VisualTreeExtentionMethods.FindChildren<Layout>(page));
                // GetChildren gives the direct children only: the Grid, the ContentView and the
                // ScrollView.
                Assert.Equal(3, System.VisualTreeExtentionMethods.GetChildren(layout).Count());
                Assert.Equal(3, MAUI.Presentation.VisualTreeExtentionMethods.GetChildren(layout).Count());
                // A name lookup goes through the NameScope set on the page.
                Assert.Same(scrolled, System.VisualTreeExtentionMethods.FindChild<Label>(page, "scrolled"));
                Assert.Same(scrolled, MAUI.Presentation.VisualTreeExtentionMethods.FindChild<Label>(page, "scrolled"));

                var bound = new BindableObject[] { layout, inner, outer, nested, scrolled };
                foreach (var view in bound)
                    view.BindingContext = "context";
                // Unbinding clears the context of the layout itself and of every descendant,
                // including content inside ContentView and ScrollView.
                MAUI.Presentation.ViewExtensionMethods.UnbindAllChildren(layout);
                Assert.All(bound, x => Assert.Null(x.BindingContext));
                await Task.CompletedTask;
            });
        }
    }
}
