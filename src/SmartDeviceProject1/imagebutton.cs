/*
 * A control that draws Image_Up, or Image_Down while the mouse is held down, centered on a solid
 * dark fill. Painting goes into an offscreen bitmap, which is copied to the screen in one draw,
 * and the empty OnPaintBackground skips the separate background erase. Each image's top-left pixel
 * color is treated as transparent. Image_Down must be set before the control is pressed, because
 * the pushed path reads its size.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;



namespace SmartDeviceProject1
{
    class imagebutton: Control
    {
        private Image image_up, image_down;

        /// <summary>
        /// Set by mouse down and cleared by mouse up, this flag selects which image is drawn.
        /// </summary>
        private bool bPushed = false;

        /// <summary>
        /// Created at the client size on the first paint and reused for every later paint.
        /// </summary>
        private Bitmap m_bmpOffscreen;


        public imagebutton()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            // create the offscreen Bitmap if it doesn't exist 
            if (m_bmpOffscreen == null)
            {
                m_bmpOffscreen = new Bitmap(this.ClientSize.Width,
                   this.ClientSize.Height);
            }

            // create a graphic object out of the offscreen Bitmap 
            Graphics g = Graphics.FromImage(m_bmpOffscreen);

            // clear the offscreen Bitmap 
            g.Clear(this.BackColor);

            Rectangle rect;

            Brush b;

            if (!bPushed)
            {
                b = new SolidBrush(Parent.BackColor);
                b = new SolidBrush(Color.FromArgb(23, 40, 56));
            }
            else
            {
                b = new SolidBrush(Color.Transparent);
                b = new SolidBrush(Color.FromArgb(23, 40, 56));
            }

            // Fills the whole client area with RGB(23, 40, 56), the same color SplashForm uses as
            // its background.
            g.FillRectangle(b, ClientRectangle);
            b.Dispose();



            if (image_up != null)
            {
                // This centers the image: a 100-pixel-wide control with a 64-pixel image gives a
                // left margin of 18.
                int left_margin = (Width - image_up.Width) / 2;
                int top_margin = (Height - image_up.Height) / 2;

                if (!bPushed)
                {
                    rect = new Rectangle(left_margin, top_margin, image_up.Width, image_up.Height);
                }
                else
                {
                    rect = new Rectangle(left_margin, top_margin, image_down.Width, image_down.Height);
                }

                ImageAttributes image_attr = new ImageAttributes();
                // The low and high key are the same color, so only pixels of exactly the top-left
                // color are skipped.
                image_attr.SetColorKey(BackgroundImageColor(image_up), BackgroundImageColor(image_up));
                g.DrawImage(image_up, rect, 0, 0, image_up.Width, image_up.Height, GraphicsUnit.Pixel, image_attr);
                image_attr.Dispose();
            }

            // Drawn after image_up, so image_down appears on top of it while the button is
            // pressed.
            if (bPushed)
            {
                int left_margin = (Width - image_down.Width) / 2;
                int top_margin = (Height - image_down.Height) / 2;

                rect = ClientRectangle;
                rect = new Rectangle(left_margin, top_margin, image_down.Width, image_down.Height);



                ImageAttributes image_attr = new ImageAttributes();
                image_attr.SetColorKey(BackgroundImageColor(image_down), BackgroundImageColor(image_down));
                g.DrawImage(image_down, rect, 0, 0, image_down.Width, image_down.Height, GraphicsUnit.Pixel, image_attr);
                image_attr.Dispose();
            }

            // flip the bitmap to the screen 
            e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
            g.Dispose();

            base.OnPaint(e);

        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        public Image Image_Up {
            get {return image_up;}
            set { image_up = value;}
        }

        public Image Image_Down
        {
            get { return image_down; }
            set { image_down = value;}
        }

        /// <summary>
        /// Copies the image into a Bitmap so GetPixel can be used, and the using block disposes the
        /// copy once the color is read.
        /// </summary>
        private Color BackgroundImageColor(Image image)
        {

            using (Bitmap bmp = new Bitmap(image))
            {
                return bmp.GetPixel(0, 0);
            }
        }
        

        /// <summary>
        /// Invalidate triggers a repaint so the pressed image appears at once.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bPushed = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bPushed = false;
            Invalidate();
        }


    }
}
