/*
 * Stores app strings in MAUI Preferences and raises ValueChanged only when a write actually
 * changes the stored value.
 */
using System;
using Microsoft.Maui.Storage;

namespace SolmeTix.MAUI.Services;

public class EssentialsAppKeyValueStore
    : IAppKeyValueStore
{
    public string this[string key]
    {
        get => Preferences.Default.Get<string>(key, null!);
        set
        {
            // Compares against the stored value, with null for a missing key, so writing an
            // identical value neither saves nor notifies.
            if (Preferences.Default.Get<string?>(key, null) == value)
                return;

            Preferences.Default.Set(key, value);
            ValueChanged?.Invoke(key);
        }
    }

    public event Action<string>? ValueChanged;
}
