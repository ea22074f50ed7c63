/*
 * Supplies the platform implementations of logging, main-thread dispatch, key-value storage and
 * timers.
 */
using System;
using Microsoft.Maui.Storage;

namespace SolmeTix
{
    public class PlatformModule
        : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            // Each service is registered through Replace with a factory rather than an instance,
            // so the batch creates the object itself.
            batch.Replace<ILogService>(()
                => new ConsoleLogService());

            batch.Replace<IMainThreadDispatcher>(()
                => new SolmeTix.MAUI.Presentation.MainThreadDispatcher());

            batch.Replace<IAppKeyValueStore>(()
                => new SolmeTix.MAUI.Services.EssentialsAppKeyValueStore());

            batch.Replace<ITimerFactory>(()
                => new SolmeTix.Platform.DispatcherTimerFactory());
        }
    }
}
