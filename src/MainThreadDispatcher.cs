/*
 * Runs an action at once when the calling thread has a SynchronizationContext, and otherwise posts
 * it to the MAUI main thread.
 */
using System;
using System.Threading;
using Microsoft.Maui.Controls;

namespace SolmeTix
{
	public class MainThreadDispatcher : IMainThreadDispatcher
	{
		public bool IsMainThread => SynchronizationContext.Current != null;
		public virtual void BeginInvoke(Action action)
		{
			if (IsMainThread)
            {
				action.Invoke();
				return;
			}

			Device.BeginInvokeOnMainThread(action);
		}
	}
}
