/*
 * Runs actions on the UI thread, inline when the caller already has a synchronization context and
 * otherwise posted through MAUI's MainThread.
 */
using System;
using System.Threading;
using Microsoft.Maui.ApplicationModel;

namespace SolmeTix.MAUI.Presentation;

public class MainThreadDispatcher
    : IMainThreadDispatcher
{
    public bool IsMainThread
        => SynchronizationContext.Current != null;

    public virtual void BeginInvoke(Action action)
    {
        if (IsMainThread)
        {
            action();
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(action);
        }
    }
}
