/*
 * Creates the MM form and runs the message loop on it until that form closes.
 */
using System;
using System.Windows.Forms;
using SmartDeviceProject1.Properties;

namespace SmartDeviceProject1
{
    static class Program
    {


        static MM mainForm;

        [MTAThread]
        static void Main()
        {
            mainForm = new MM();

            Application.Run(mainForm);
            Application.DoEvents();
        }
    }
}
