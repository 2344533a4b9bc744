/*
 * A borderless about screen that fills the whole screen on a dark blue background, paints four
 * centred text lines at fixed fractions of the screen height, and closes and disposes itself from
 * its one OK menu item. The screen and menu sizes are read once, when the form is created, so all
 * later painting lays out against those values.
 */
using System;

using System.Windows.Forms;
using System.Drawing;


namespace SmartDeviceProject1
{
    public class AboutForm : Form
    {
        int w = Screen.PrimaryScreen.Bounds.Width;
        int h = Screen.PrimaryScreen.Bounds.Height;
        int menu_height = SystemInformation.MenuHeight;

        private MainMenu mainMenu1;
        private MenuItem menu_ok;

        public AboutForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menu_ok = new MenuItem();
            this.mainMenu1.MenuItems.Add(this.menu_ok);
            this.menu_ok.Text = "OK";
            this.menu_ok.Click += new EventHandler(this.KillMe);

            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.Menu = this.mainMenu1;
            this.Text = "Miasto Muzyki";
            this.BackColor = Color.FromArgb(23, 40, 56);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The height less the menu bar is split into twelve bands by integer division. For
            // example, h 640 with a 26 pixel menu gives 614 / 12 = 51, so the lines sit at y 102,
            // 153, 306 and 357.
            int menu_dist = (h - menu_height) / 12;

            label(e, 2 * menu_dist, "Miasto Muzyki", Color.White, 11);
            label(e, 3 * menu_dist, "Pocket PC", Color.White, 7);
            label(e, 6 * menu_dist, "www.radio-station.example", Color.Gold, 8);
            label(e, 7 * menu_dist, "www.music-portal.example", Color.White, 8);
        }

        private void label(PaintEventArgs e, int y, string text, Color color, int size)
        {
            using (Font font = new Font("Tahoma", size, FontStyle.Regular))
            using (SolidBrush brush = new SolidBrush(color))
            {
                SizeF size1 = e.Graphics.MeasureString(text, font);
                // Centring uses the screen width w, not the form's client width, so the lines are
                // centred on the screen.
                e.Graphics.DrawString(text, font, brush, (w - size1.Width) / 2, y);
            }
        }

        public void KillMe(object o, EventArgs e)
        {
            Close();
            Dispose();
        }
    }
}
