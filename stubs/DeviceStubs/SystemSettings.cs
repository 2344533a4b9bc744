// Stand-in for Microsoft.WindowsCE.Forms.SystemSettings of the .NET Compact Framework:
// the device's display rotation. Here it only keeps the value that was set.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public static class SystemSettings
	{
		private static ScreenOrientation orientation = ScreenOrientation.Angle0;

		public static ScreenOrientation ScreenOrientation
		{
			get { return orientation; }
			set { orientation = value; }
		}
	}
}
