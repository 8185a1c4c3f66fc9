// Stands in for the main run loop under the MonoMac library: the work that NSObject's
// InvokeOnMainThread and NSApplication hand to the main thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MonoMac.Foundation
{
	static class MainLoop
	{
		static readonly Queue<NSAction> queue = new Queue<NSAction> ();
		static Thread main;

		/// <summary>The thread that called NSApplication.Init; before that, callers run inline.</summary>
		internal static void SetMainThread ()
		{
			main = Thread.CurrentThread;
		}

		internal static void Invoke (NSAction action, bool wait)
		{
			if (main == null || (wait && Thread.CurrentThread == main)) {
				action ();
				return;
			}
			if (!wait) {
				Post (action);
				return;
			}
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent (false);
			Post (delegate {
				try {
					action ();
				} catch (Exception e) {
					error = e;
				} finally {
					done.Set ();
				}
			});
			done.WaitOne ();
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (error).Throw ();
		}

		static void Post (NSAction action)
		{
			lock (queue) {
				queue.Enqueue (action);
				Monitor.PulseAll (queue);
			}
		}

		/// <summary>Runs posted work on the calling (main) thread until <paramref name="done"/> holds.</summary>
		internal static void Run (Func<bool> done)
		{
			while (true) {
				NSAction action;
				lock (queue) {
					while (queue.Count == 0 && !done ())
						Monitor.Wait (queue);
					if (done ())
						return;
					action = queue.Dequeue ();
				}
				action ();
			}
		}

		/// <summary>Wakes the loop so that it checks its end condition.</summary>
		internal static void Wake ()
		{
			lock (queue)
				Monitor.PulseAll (queue);
		}
	}
}
