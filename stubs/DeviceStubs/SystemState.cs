// Stand-in for Microsoft.WindowsMobile.Status: the phone's notifications.
// As the phone, SystemState.Report tells of a new value of a property and raises
// Changed on each live SystemState that watches that property.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.Status
{
	public enum SystemProperty
	{
		PhoneIncomingCallerNumber
	}

	public class ChangeEventArgs : EventArgs
	{
		public ChangeEventArgs(object newValue)
		{
			NewValue = newValue;
		}

		public object NewValue { get; private set; }
	}

	public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

	public class SystemState
	{
		private static readonly List<WeakReference> watchers = new List<WeakReference>();

		private readonly SystemProperty property;

		public event ChangeEventHandler Changed;

		public SystemState(SystemProperty property)
		{
			this.property = property;
			lock (watchers)
			{
				watchers.Add(new WeakReference(this));
			}
		}

		public static void Report(SystemProperty property, object newValue)
		{
			List<SystemState> live = new List<SystemState>();
			lock (watchers)
			{
				watchers.RemoveAll(w => !w.IsAlive);
				foreach (WeakReference w in watchers)
				{
					SystemState state = w.Target as SystemState;
					if (state != null && state.property == property)
						live.Add(state);
				}
			}
			foreach (SystemState state in live)
			{
				ChangeEventHandler handler = state.Changed;
				if (handler != null)
					handler(state, new ChangeEventArgs(newValue));
			}
		}
	}
}
