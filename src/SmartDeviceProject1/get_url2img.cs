/*
 * Downloads the resource at a URL over HTTP and decodes the response body as a bitmap, returning
 * null when any step throws. The finally block closes the stream and the response whether or not
 * decoding succeeded.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace SmartDeviceProject1
{
    class get_url2img
    {
        
        public get_url2img() {
        }

        public Image get_img(string url)
        {
            HttpWebRequest httpWebRequest;
            HttpWebResponse httpWebResponse;
            Stream stream;
            // Stays null unless the body decodes, so null stands for network, HTTP status and
            // image format failures alike.
            Bitmap image = null;
            stream = null;
            httpWebResponse = null;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.AllowWriteStreamBuffering = true;
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if ((stream = httpWebResponse.GetResponseStream()) != null)
                {
                    image = new Bitmap(stream);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Only objects that were actually obtained are closed, since a failure can happen
                // before either is assigned.
                if (stream != null)
                {
                    stream.Close();
                }
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }
            return image;
        }

    }
}
