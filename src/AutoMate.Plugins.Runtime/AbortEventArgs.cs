/*
 * Carries no data; it is passed with the TaskAborting event.
 */
using System;
using System.Runtime.InteropServices;

namespace AutoMate.Plugins.Runtime
{
	[ComVisible(false)]
	public class AbortEventArgs : EventArgs
	{
		public AbortEventArgs()
			: base()
		{
		}
	}
}
