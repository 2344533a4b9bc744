/*
 * Shows a full-screen, borderless splash screen with a centered logo, three centered text lines
 * and a progress bar, all placed at multiples of one twelfth of the screen height minus the menu
 * height. A 500 ms timer redraws the bar from MM.allStations_.perc while
 * MM.allStations_.isdownloaded is false. KillMe stops that timer, then closes and disposes the
 * form. Its (object, EventArgs) signature lets it be attached as an event handler. A resize
 * re-reads the screen size and repaints, so every position is recomputed from the new w and h.
 */
using System;

using System.Windows.Forms;
using System.Drawing;


namespace SmartDeviceProject1
{
    public partial class SplashForm : Form
    {
        /// <summary>
        /// Both dimensions come from the primary screen, not from the form, and every layout
        /// calculation below uses them.
        /// </summary>
        int w = Screen.PrimaryScreen.Bounds.Width;
        int h = Screen.PrimaryScreen.Bounds.Height;
        int menu_height = SystemInformation.MenuHeight;
        System.Windows.Forms.Timer myTimer;
        
        public SplashForm()
        {
            
            // The timer starts as soon as the form is constructed, and nothing but KillMe stops
            // it.
            myTimer = new System.Windows.Forms.Timer();
            myTimer.Interval = 500;
            myTimer.Tick += new EventHandler(stimer_Tick);
            myTimer.Enabled = true;
            InitializeComponent();
            
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            

            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Bounds = new Rectangle(0, 0, w, h);
            this.TopMost = false;
            // 
            // SplashForm
            // 
            this.Text = "Miasto Muzyki";
            this.BackColor = Color.FromArgb(23, 40, 56);
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.Resize += new EventHandler(SplashForm_Resize);

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }


        #endregion

        private void SplashForm_Load(object sender, EventArgs e)
        {
            
        }

        private void SplashForm_Resize(object sender, EventArgs e)
        {
            w = Screen.PrimaryScreen.Bounds.Width;
            h = Screen.PrimaryScreen.Bounds.Height;
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // For example, if h is 640 and menu_height is 26, menu_dist is 614 / 12 = 51, which
            // puts the title at y 102, the subtitle at 153 and the loading text at 510.
            int menu_dist = (h-menu_height)/ 12;
            logo(e);
            
            label(e, 2 * menu_dist, "Miasto Muzyki", Color.White, 11);
            label(e, 3 * menu_dist, "Pocket PC", Color.White, 7);
            label(e, 10 * menu_dist, "ładowanie danych...", Color.White, 8);
            
            // Each repaint draws the bar with a length of 0, so only its frame shows until the
            // next timer tick fills it.
            ShowProgress(0);
        }
    

        private void label(PaintEventArgs e, int y, string text, Color color, int size)
        {
            Font font = new Font("Tahoma", size, FontStyle.Regular);
            SolidBrush solidBrush = new SolidBrush(color);
            SizeF size1 = e.Graphics.MeasureString(text, font);
            

            // This centers the text horizontally: with w 480 and a measured width of 100, x is
            // 190.
            int x = (int)(w - size1.Width) / 2;
                
                var rectf = new RectangleF(x, y, size1.Width, size1.Height);
                e.Graphics.DrawString(text, font, solidBrush, rectf);
                solidBrush.Dispose();
                font.Dispose();
            
        }
        private void logo(PaintEventArgs e)
        {
            // The relative path is read from disk on every paint, and the bitmap is disposed once
            // it has been drawn.
            Bitmap bm = new Bitmap("Application Data/Miasto Muzyki/images/brivaro.png");
            int x = (w-bm.Width) / 2;
            int y = (h-bm.Height) / 2;
            e.Graphics.DrawImage(bm, x, y);
            bm.Dispose();
        }
        public void KillMe(object o, EventArgs e)
        {
            myTimer.Enabled = false;
            Close();
            Dispose();
        }

        /// <summary>
        /// Draws directly through CreateGraphics instead of in OnPaint. Only screens with a width
        /// or height of exactly 480 or 240 get a bar; any other size draws nothing.
        /// </summary>
        public void ShowProgress(int percentage)
        {
            int menu_dist = (h - menu_height) / 12;
            int posY = 11 * menu_dist;
            if (w == 480 || h == 480)
            {
                int BarWidth = 300;
                int BarPosX = (w - BarWidth) / 2;
                // The multiplication comes before the division, so integer division does not
                // truncate the ratio to 0. At 50 percent this gives 297 * 50 / 100 = 148 pixels.
                int Length = (BarWidth - 3) * percentage / 100;
                Graphics canvas = this.CreateGraphics();
                Pen pen = new Pen(Color.White);
                SolidBrush brush = new SolidBrush(Color.LightGray);
                canvas.DrawRectangle(pen, new Rectangle(BarPosX, posY, BarWidth, 12));
                canvas.FillRectangle(brush, new Rectangle(BarPosX + 2, posY + 2, Length, 9));
                brush.Dispose();
                pen.Dispose();
                canvas.Dispose();
            }
            else if (w == 240 || h == 240)
            {
                int BarWidth = 150;
                int BarPosX = (w - BarWidth) / 2;
                // This is the smaller bar; at 50 percent it gives 147 * 50 / 100 = 73 pixels.
                int Length = (BarWidth - 3) * percentage / 100;
                Graphics canvas = this.CreateGraphics();
                Pen pen = new Pen(Color.White);
                SolidBrush brush = new SolidBrush(Color.LightGray);
                canvas.DrawRectangle(pen, new Rectangle((w - BarWidth) / 2, posY, BarWidth, 6));
                canvas.FillRectangle(brush, new Rectangle(BarPosX + 2, posY + 2, Length, 3));
                brush.Dispose();
                pen.Dispose();
                canvas.Dispose();
            }

        }

        private void stimer_Tick(object sender, EventArgs e)
        {

            if (!MM.allStations_.isdownloaded)
            {
                
                
                ShowProgress(MM.allStations_.perc);
                
            }

        }
        
    }
}
