/*
 * Calls the native SetSystemPowerState from coredll to request either the idle or the on power
 * state. Both methods pass null as the state name, so the flag alone selects the state.
 */
using System.Runtime.InteropServices;
using Microsoft.WindowsMobile.Status;



    public class ScreenState
    {
        const int POWER_STATE_ON    = 0x00010000;   // ON state
        const int POWER_STATE_OFF   = 0x00020000;   // No power
        const int POWER_STATE_SUSPEND = 0x00200000; // Suspend state
        const int POWER_FORCE       = 0x00001000;
        const int POWER_STATE_RESET = 0x00800000;   // Reset the system
        const int POWER_STATE_IDLE  = 0x00100000;   // Idle state
        const int POWER_STATE_BACKLIGHTON = 0x02000000; // backlight state on
        const int POWER_DUMPDW = 0x00002000;// dump debug messages
        const int POWER_STATE_USERIDLE = 0x01000000; // user idle state



        /// <summary>
        /// SetLastError lets callers read the native error code through Marshal.GetLastWin32Error
        /// after a failed call.
        /// </summary>
        [DllImport("coredll", SetLastError = true)]
        static extern int SetSystemPowerState(string psState, int StateFlags, int Options);

        

        /// <summary>
        /// Returns the native call's result unchanged, with the same debug-dump option that
        /// ScreenOn passes.
        /// </summary>
        public static int ScreenOff()
        {
            return SetSystemPowerState(null, POWER_STATE_IDLE, POWER_DUMPDW);
        }
        public static int ScreenOn()
        {
            return SetSystemPowerState(null, POWER_STATE_ON, POWER_DUMPDW);
        }
    }
