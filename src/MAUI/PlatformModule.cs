/*
 * Registers the MAUI implementations of location, logging, main-thread dispatch, key-value storage
 * and timers, each passed to Replace as a factory.
 */
using System;
using SolmeTix;

namespace SolmeTix.MAUI
{
    public class PlatformModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            // Uses the constructor's default Medium accuracy.
            batch.Replace<ILocationService>(() => new EssentialsLocationService());
            batch.Replace<ILogService>(() => new ConsoleLogService());
            batch.Replace<IMainThreadDispatcher>(() => new MainThreadDispatcher());
            batch.Replace<IAppKeyValueStore>(() => new EssentialsAppKeyValueStore());
            batch.Replace<ITimerFactory>(() => new SolmeTix.Platform.DispatcherTimerFactory());
        }
    }
}
