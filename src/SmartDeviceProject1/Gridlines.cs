/*
 * Turns on extended list view styles by sending native window messages through coredll. Each
 * public method focuses the list, takes the handle of whichever window then has focus, reads the
 * current extended style, ORs in one flag and writes the whole value back, so flags set by earlier
 * calls stay on.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SmartDeviceProject1
{
    internal class gridlines
    {
    	
    	const int LVM_GETEXTENDEDLISTVIEWSTYLE = 0x1037;
    	const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
    	const int LVS_EX_GRIDLINES = 0x00000001;
    	const int LVS_EX_DOUBLEBUFFER = 0x00010000;
		const int LVS_EX_GRADIENT = 0x20000000;

		[DllImport("coredll.dll",  EntryPoint = "SendMessageW")]
		private static extern int SendMessageW(int hWnd, int wMsg, int wParam, int lParam);

		[DllImport("coredll.dll",  EntryPoint = "GetFocus")]
		private static extern int GetFocus();

    	public static void SetGridLines(ListView lvw)
    	{
    		// The handle comes from GetFocus, not from the control, so the style reaches the list
    		// only if Focus actually moved focus to it.
    		lvw.Focus();
    		int handle = GetFocus();
    		int style = SendMessageW(handle, LVM_GETEXTENDEDLISTVIEWSTYLE, 0, 0);
    		style = style | LVS_EX_GRIDLINES;
    		SendMessageW(handle, LVM_SETEXTENDEDLISTVIEWSTYLE, 0, style);
    	}

    	public static void DoubleBuffering(ListView lvw)
    	{
    		lvw.Focus();
    		int handle = GetFocus();
    		int style = SendMessageW(handle, LVM_GETEXTENDEDLISTVIEWSTYLE, 0, 0);
    		style = style | LVS_EX_DOUBLEBUFFER;
    		SendMessageW(handle, LVM_SETEXTENDEDLISTVIEWSTYLE, 0, style);
    	}

    	public static void Gradient(ListView lvw)
    	{
    		lvw.Focus();
    		int handle = GetFocus();
    		int style = SendMessageW(handle, LVM_GETEXTENDEDLISTVIEWSTYLE, 0, 0);
    		style = style | LVS_EX_GRADIENT;
    		SendMessageW(handle, LVM_SETEXTENDEDLISTVIEWSTYLE, 0, style);
    	}

    }
}
