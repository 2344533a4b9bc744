// Stand-in for the WMPLib interop assembly of Windows Media Player: the COM declarations
// of what StacjaForm calls. The player object behind them is the native stand-in
// ../native/ole32.c, which Mono reaches through CoCreateInstance.
using System.Runtime.InteropServices;

namespace WMPLib
{
	[ComImport, Guid("6C497D62-8919-413C-82DB-E935FB3EC584"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IWMPPlayer4
	{
		void close();
		string URL { set; }
		IWMPControls controls { get; }
		IWMPSettings settings { get; }
	}

	[ComImport, Guid("74C09E02-F828-11D2-A74B-00A0C905F36E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IWMPControls
	{
		void play();
		void stop();
	}

	[ComImport, Guid("9104D1AB-80C9-4FED-ABF0-2E6417A6DF14"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IWMPSettings
	{
		int volume { get; set; }
		bool mute { set; }
	}

	[ComImport, Guid("6C497D62-8919-413C-82DB-E935FB3EC584"), CoClass(typeof(WindowsMediaPlayerClass))]
	public interface WindowsMediaPlayer : IWMPPlayer4
	{
	}

	[ComImport, Guid("6BF52A52-394A-11D3-B153-00C04F79FAA6"), ClassInterface(ClassInterfaceType.None)]
	public class WindowsMediaPlayerClass
	{
	}
}
