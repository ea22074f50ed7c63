/*
 * A key-value store backed by SecureStorage whose indexer starts each async call on a task and
 * blocks until it finishes.
 */
using System; 
using System.Threading.Tasks;
using Microsoft.Maui.Essentials;

namespace SolmeTix.MAUI
{
    public class EssentialsAppKeyValueStore : IAppKeyValueStore
    {
        public string this[string key]
        {
            get => Task.Factory.StartNew(async () => await SecureStorage.GetAsync(key)).Unwrap().Result;
            set => Task.Factory.StartNew(async () =>
            {
                await SecureStorage.SetAsync(key, value);
                // Raised only after the write has completed, with the key that changed.
                ValueChanged?.Invoke(key);
            }).Unwrap().Wait();
        }
        public event Action<string> ValueChanged;
    }
}
