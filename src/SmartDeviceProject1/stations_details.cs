/*
 * Downloads a station's playlist as XML and turns it into lists of strings, and hides parts of the
 * Windows Mobile shell around a form. fill_arr picks a feed address from the primary screen size,
 * reads the XML one node at a time, and appends each field's text to its own public ArrayList. The
 * lists are emptied at the start of every call, so they only ever hold the result of the last
 * call. The sip class sends flags to SHFullScreen for the top-level window found by the form's
 * caption.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;

using System.Xml;

namespace SmartDeviceProject1
{
    public class stations_details
    {
        #region stations_list
            /// <summary>
            /// One list per playlist field, filled by fill_arr in document order. Callers match
            /// entries across lists by index, which only lines up when every entry carries each
            /// child element.
            /// </summary>
            public ArrayList poz_arr;
            public ArrayList wykonawca_arr;
            public ArrayList tytul_arr;
            public ArrayList plyta_arr;
            public ArrayList plyta_rok_wydania_arr;
            public ArrayList okladka_arr;
            public ArrayList start_arr;

            /// <summary>
            /// These single-value fields are never set by the code shown; fill_arr works with its
            /// own local strings instead.
            /// </summary>
            public string poz, wykonawca, tytul, plyta, plyta_rok_wydania, okladka, start;
            /// <summary>
            /// Holds the feed address chosen by the last fill_arr call, including the station id.
            /// </summary>
            public string URLstring;


            public stations_details()
            {
                poz_arr = new ArrayList();
                wykonawca_arr = new ArrayList();
                tytul_arr = new ArrayList();
                plyta_arr = new ArrayList();
                plyta_rok_wydania_arr = new ArrayList();
                start_arr = new ArrayList();
                okladka_arr = new ArrayList();
            }

            /// <summary>
            /// Loads the playlist for station id s into the lists, replacing whatever they held
            /// before.
            /// </summary>
            public void fill_arr(string s)
            {
                poz_arr.Clear(); wykonawca_arr.Clear(); tytul_arr.Clear(); plyta_arr.Clear(); plyta_rok_wydania_arr.Clear(); start_arr.Clear(); okladka_arr.Clear();

                string POZ = string.Empty;
                string WYKONAWCA = string.Empty;
                string TYTUL = string.Empty;
                string PLYTA = string.Empty;
                string PLYTA_ROK_WYDANIA = string.Empty;
                string START = string.Empty;
                string OKLADKA = string.Empty;

                int width, height;
                width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                // A 480-pixel side picks the full-size feed and a 240-pixel side picks the _240
                // feed. Either dimension may match, so portrait and landscape give the same
                // choice.
                if ((width == 480)||(height == 480))
                {
                    URLstring = "http://www.dalleren.example/pocket/data/stations_gramy.php?stationid=" + s;
                }
                else if ((width == 240)||(height == 240))
                {
                    URLstring = "http://www.dalleren.example/pocket/data/stations_gramy_240.php?stationid=" + s;
                }

                XmlTextReader reader = new XmlTextReader(URLstring);
                // With no resolver set, the reader does not fetch DTDs or other external entities
                // referenced by the feed.
                reader.XmlResolver = null;
                using (reader)
                while (reader.Read())
                {
                    // Each start element "poz" adds its "id" attribute to poz_arr. If the
                    // attribute is missing, GetAttribute returns null and null is added.
                    if ((reader.IsStartElement()) & (reader.Name == "poz"))
                    {
                        POZ = reader.GetAttribute("id");
                        poz_arr.Add(POZ);

                        // Reads on past the poz start and sorts each child by element name until
                        // the end tag of "station". The outer loop then resumes from that point.
                        while (reader.Read())
                        {
                            if (reader.Name == "wykonawca")
                            {
                                // ReadString returns the element's text content and moves the
                                // reader forward, so the next name checks look at the node that
                                // follows.
                                WYKONAWCA = reader.ReadString();
                                wykonawca_arr.Add(WYKONAWCA);
                            }
                            if (reader.Name == "tytul")
                            {
                                TYTUL = reader.ReadString();
                                tytul_arr.Add(TYTUL);
                            }
                            if (reader.Name == "plyta")
                            {
                                PLYTA = reader.ReadString();
                                plyta_arr.Add(PLYTA);
                            }
                            if (reader.Name == "plyta_rok_wydania")
                            {
                                PLYTA_ROK_WYDANIA = reader.ReadString();
                                plyta_rok_wydania_arr.Add(PLYTA_ROK_WYDANIA);
                            }
                            if (reader.Name == "okladka")
                            {
                                OKLADKA = reader.ReadString();
                                okladka_arr.Add(OKLADKA);
                            }
                            if (reader.Name == "start")
                            {
                                START = reader.ReadString();
                                // Splits a timestamp on '-', space and ':' and keeps parts 3 and
                                // 4. For example, "Y-M-D h:m:s" splits into [Y, M, D, h, m, s] and
                                // becomes "h:m" followed by two spaces. Text with fewer than five
                                // parts throws IndexOutOfRangeException.
                                string[] s1 = START.Split('-', ' ', ':');
                                string s2 = s1[3] + ":" + s1[4] + "  ";
                                start_arr.Add(s2);
                            }
                            else if ((reader.Name == "station") & (reader.NodeType == XmlNodeType.EndElement))
                            {
                                break;
                            }
                        }
                    }
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
        #endregion

    }
    /// <summary>
    /// Wraps the shell's full-screen API so a form can hide the Start button and the input-panel
    /// button.
    /// </summary>
    class sip
    {
        [System.Runtime.InteropServices.DllImport("aygshell.dll", EntryPoint = "SHFullScreen")]
        private static extern int SHFullScreen(IntPtr hWnd, int dwState);

        // Find window by Caption name
        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "GetClassName")]
        private static extern Int32 GetClassName(IntPtr hWnd, System.Text.StringBuilder className, Int32 maxCount);

        private const int SHFS_SHOWSIPBUTTON = 0x0004;
        private const int SHFS_HIDESIPBUTTON = 0x0008;
        private const int SHFS_SHOWSTARTICON = 0x0010;
        private const int SHFS_HIDESTARTICON = 0x0020;
        private const string formWindowClassName = "#NETCF_AGL_BASE_";

        /// <summary>
        /// Show/hide phone windows start menu
        /// </summary>
        /// <param name="f">parent form</param>
        /// <param name="bShow">true to show start menu button, false to hide it</param>
        /// <returns>the result of the operation</returns>
        public static bool ShowStartIcon(System.Windows.Forms.Form f, bool bShow)
        {
            // SHFullScreen takes show and hide as separate flags, so the bool is mapped to one
            // flag rather than passed on directly.
            int boolMenu = (bShow) ? SHFS_SHOWSTARTICON : SHFS_HIDESTARTICON;

            // SHFullScreen returns zero on failure, and that is reported here as false.
            if (SHFullScreen(GetWindowHandle(f), boolMenu) == 0) return false;
            return true;
        }

        /// <summary>
        /// Hide the keyboard icon
        /// </summary>
        /// <param name="f">parent form</param>
        /// <returns>the result of the operation</returns>
        public static bool ShowSIPButton(System.Windows.Forms.Form f)
        {
            // Always sends the hide flag, so the input-panel button is hidden on every call.
            int boolBar = SHFS_HIDESIPBUTTON;

            if (SHFullScreen(GetWindowHandle(f), boolBar) == 0) return false;
            return true;
        }

        private static IntPtr GetWindowHandle(System.Windows.Forms.Form f)
        {
            // Looks up the window by class name and the form's current caption. If the caption has
            // changed or no window matches, FindWindow returns a zero handle.
            IntPtr h = FindWindow(formWindowClassName, f.Text);
            return h;
        }

    }
}
