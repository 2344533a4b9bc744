/*
 * Plays one station's stream through a Windows Media Player COM object and shows what is playing
 * on a single screen. That screen holds the current artist, title and album, a logo, a cover image
 * and a list of neighbouring tracks, all painted into an off-screen bitmap whose layout is picked
 * from hard-coded screen sizes. StacjaForm_Load restores the saved volume and takes the station id
 * and stream URL from MM at MM.selected_item_index_. It then fills stationDetails, builds the wt
 * line list, starts playback, places the buttons and starts two timers. reload_xml refreshes
 * stationDetails while reload_stacja rebuilds wt and repaints, so new data reaches the screen only
 * on a reload_stacja tick. w_org and h_org are shared by layout, painting and the orientation
 * handlers: Load and volume rewrite them to portrait values, Resize puts the raw screen bounds
 * back, and closing is cancelled so the form is hidden after the player is released.
 */
using System;
using System.Drawing;
using WMPLib;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;
using System.IO;

using System.Xml.XPath;
using Microsoft.WindowsCE.Forms;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace SmartDeviceProject1
{
	/// <summary>
	/// The form is hidden rather than destroyed when closed, because StacjaForm_Closing cancels the
	/// close; ishidden and MM.counter are the signals it leaves for other code.
	/// </summary>
	public class StacjaForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// COM player for the stream; StacjaForm_Closing and KillMe release it and set it to null,
		/// which is why several handlers test for null before using it.
		/// </summary>
		private WMPLib.WindowsMediaPlayer stream_player;
		/// <summary>
		/// Parallel lists filled by fill_arr; the code treats entry 2 of each list as the track now
		/// playing, so most reads need at least three entries.
		/// </summary>
		private stations_details stationDetails;
		/// <summary>
		/// request, response and isconnected are written only by detect_connection; response is not
		/// reset between calls, and isconnected is derived solely from whether it holds an object.
		/// </summary>
		private System.Net.WebRequest request;
		private System.Net.HttpWebResponse response;
		private bool isconnected;
		/// <summary>
		/// Set to true when the close is turned into a hide; public so code outside this form can
		/// read it.
		/// </summary>
		public  bool ishidden;

		private System.Windows.Forms.MainMenu mainMenu1;

		private System.Windows.Forms.MenuItem menu_left;
		private System.Windows.Forms.MenuItem menu_right;

		private System.Windows.Forms.MenuItem menu_right_zakoncz;
		private System.Windows.Forms.MenuItem menu_right_wylaczekran;
		private System.Windows.Forms.MenuItem menu_right_oprogramie;
		private System.Windows.Forms.MenuItem menu_right_wycisz;
		private System.Windows.Forms.MenuItem menu_right_separator;

		/// <summary>
		/// Display lines built by wykonawca_tytul_text; after a clear and rebuild it always holds
		/// exactly eight strings, padded with empty strings so OnPaint's fixed indexes 0 to 7 never
		/// go out of range.
		/// </summary>
		private System.Collections.ArrayList wt;

		/// <summary>
		/// The *_cur strings are what OnPaint draws in the three upper rows; the *_tmp copies keep
		/// the last full set so a short data set (fewer than three titles) repaints the previous
		/// text.
		/// </summary>
		private string tytul_cur; 
		private string wykonawca_cur;
		private string plyta_cur;
		private string plyta_cur_tmp;
		private string wykonawca_cur_tmp;
		private string tytul_cur_tmp;

		/// <summary>
		/// w and h are the working-area size, used for the form bounds and to right-align the logo;
		/// w_org and h_org start as full screen bounds but are rewritten to portrait values by
		/// StacjaForm_Load and volume.
		/// </summary>
		private int w;
		private int h;
		private int w_org;
		private int h_org;
		/// <summary>
		/// System menu bar height, subtracted twice in every vertical centring formula below.
		/// </summary>
		private int menu_height;

		/// <summary>
		/// URLs built on each paint and passed to url2img.get_img; kept as fields only between
		/// building and fetching.
		/// </summary>
		private string logo_string;
		private string okladka_string;

		/// <summary>
		/// Station id taken from MM.allStations_.station_ids in StacjaForm_Load; it must be set
		/// before ReloadXML, and it is also appended to the logo URL.
		/// </summary>
		private string sid;

		/// <summary>
		/// get_img returns an image or null; every caller checks for null before drawing.
		/// </summary>
		private get_url2img url2img;
		/// <summary>
		/// Holds each downloaded image only long enough to draw it; it is disposed right after
		/// drawing.
		/// </summary>
		private System.Drawing.Image tmp_image;
		private imagebutton vol_dec_btn; 
		private imagebutton vol_inc_btn;
		private imagebutton play_btn;
		private imagebutton pause_btn;
		private System.Windows.Forms.Label vol_text;
		/// <summary>
		/// reload_xml refreshes stationDetails, reload_stacja rebuilds wt and repaints, and
		/// resize_timer is a one-shot that forces portrait orientation after a rotation.
		/// </summary>
		private System.Windows.Forms.Timer reload_xml;
      private System.Windows.Forms.Timer reload_stacja;
      private System.Windows.Forms.Timer resize_timer;
      /// <summary>
      /// Watches the PhoneIncomingCallerNumber system property; any change to it stops playback in
      /// incoming_call_Changed.
      /// </summary>
      private Microsoft.WindowsMobile.Status.SystemState incoming_call;

		/// <summary>
		/// Up and pressed images for the four buttons, loaded once from relative paths in
		/// InitializeComponent and handed to the buttons by player_buttons; StacjaForm_Closing
		/// disposes them all.
		/// </summary>
		private System.Drawing.Bitmap play_tmp;
		private System.Drawing.Bitmap play_tmp_on;

		private System.Drawing.Bitmap pause_tmp;
		private System.Drawing.Bitmap pause_tmp_on;

		private System.Drawing.Bitmap inc_tmp;
		private System.Drawing.Bitmap inc_tmp_on;
		
		private System.Drawing.Bitmap dec_tmp;
		private System.Drawing.Bitmap dec_tmp_on;

		/// <summary>
		/// InitializeComponent runs first and already reads MM.allStations_ for the title; the
		/// player is created afterwards, so nothing touches it before StacjaForm_Load.
		/// </summary>
		public StacjaForm()
		{
			InitializeComponent();

			stream_player = new WMPLib.WindowsMediaPlayer();
			// Replaces the stations_details instance that InitializeComponent created.
			stationDetails = new stations_details();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.reload_xml = new System.Windows.Forms.Timer();
         this.reload_stacja = new System.Windows.Forms.Timer();
         this.resize_timer = new System.Windows.Forms.Timer();
         this.vol_text = new System.Windows.Forms.Label();
			this.stationDetails = new stations_details();
			this.pause_btn = new imagebutton();
			this.play_btn = new imagebutton();
			this.vol_inc_btn = new imagebutton();
			this.vol_dec_btn = new imagebutton();
			this.url2img = new get_url2img();
			this.logo_string = null;
			this.okladka_string = null;

			this.w = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
			this.h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
			this.w_org = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			this.h_org = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			this.menu_height = System.Windows.Forms.SystemInformation.MenuHeight;

			this.wt = new System.Collections.ArrayList();

			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menu_left = new System.Windows.Forms.MenuItem();
			this.menu_right = new System.Windows.Forms.MenuItem();
			this.menu_right_zakoncz = new System.Windows.Forms.MenuItem();
			this.menu_right_wylaczekran = new System.Windows.Forms.MenuItem();
			this.menu_right_oprogramie = new System.Windows.Forms.MenuItem();
			this.menu_right_wycisz = new System.Windows.Forms.MenuItem();
			this.menu_right_separator = new System.Windows.Forms.MenuItem();

			// main menu
			this.mainMenu1.MenuItems.Add(this.menu_left);
			this.mainMenu1.MenuItems.Add(this.menu_right);

			this.menu_right.MenuItems.Add(this.menu_right_wylaczekran);
			this.menu_right.MenuItems.Add(this.menu_right_wycisz);
			this.menu_right.MenuItems.Add(this.menu_right_separator);
			this.menu_right.MenuItems.Add(this.menu_right_oprogramie);
			this.menu_right.MenuItems.Add(this.menu_right_zakoncz);

			this.menu_left.Text = "Lista";
			this.menu_left.Click += new System.EventHandler(this.menu_left_Click);

			this.menu_right.Text = "Menu";

			this.menu_right_zakoncz.Text = "Zakończ";
			this.menu_right_zakoncz.Click += new System.EventHandler(this.menu_right_zakoncz_Click);

			this.menu_right_wylaczekran.Text = "Wyłącz ekran";
			this.menu_right_wylaczekran.Click += new System.EventHandler(this.menu_right_wylaczekran_Click);

			this.menu_right_wycisz.Text = "Wycisz";
			this.menu_right_wycisz.Click += new System.EventHandler(this.menu_right_wycisz_Click);

			this.menu_right_oprogramie.Text = "O programie";
			this.menu_right_oprogramie.Click += new System.EventHandler(this.menu_right_oprogramie_Click);

			this.menu_right_separator.Text = "-";

			// pause button
			this.pause_btn.Name = "pause_btn"; 
			this.pause_btn.TabIndex = 35;
			this.pause_btn.Text = "imagebutton1";
			this.pause_btn.Click += new System.EventHandler(this.pause_btn_Click);
			this.pause_btn.Visible = false;

			// play button
			this.play_btn.Name = "play_btn"; 
			this.play_btn.TabIndex = 25;
			this.play_btn.Text = "imagebutton1";
			this.play_btn.Click += new System.EventHandler(this.play_btn_Click);

			// volume increase button
			this.vol_inc_btn.Name = "vol_inc";
			this.vol_inc_btn.TabIndex = 23;
			this.vol_inc_btn.Text = "imagebutton1";
			this.vol_inc_btn.Click += new System.EventHandler(this.vol_inc_btn_Click);

			// volume decrease button
			this.vol_dec_btn.Name = "vol_dec";
			this.vol_dec_btn.TabIndex = 22;
			this.vol_dec_btn.Text = "imagebutton1";
			this.vol_dec_btn.Click += new System.EventHandler(this.vol_dec_btn_Click);

			// vol_text Label
			this.vol_text.Name = "Volume";
			this.vol_text.Visible = true;
			this.vol_text.BackColor = Color.FromArgb(23, 40, 56);
			this.vol_text.ForeColor = Color.White;

			this.incoming_call = new Microsoft.WindowsMobile.Status.SystemState(Microsoft.WindowsMobile.Status.SystemProperty.PhoneIncomingCallerNumber);
			this.incoming_call.Changed += new Microsoft.WindowsMobile.Status.ChangeEventHandler(this.incoming_call_Changed);

       	this.reload_xml.Tick += new System.EventHandler(this.reload_xml_Tick);
         this.reload_stacja.Tick += new System.EventHandler(this.reload_stacja_Tick);
         this.resize_timer.Tick += new System.EventHandler(this.resize_timer_Tick);

			play_tmp = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/play.png");
			play_tmp_on = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/play_on.png");

			pause_tmp = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/pause.png");
			pause_tmp_on = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/pause_on.png");

			inc_tmp = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/volinc.png");
			inc_tmp_on = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/volinc_on.png");
			
			dec_tmp = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/voldec.png");
			dec_tmp_on = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/voldec_on.png");

			// form
			this.SuspendLayout();
			this.FormBorderStyle = FormBorderStyle.None;
			this.WindowState = FormWindowState.Normal;
			this.StartPosition = FormStartPosition.Manual;
			this.Bounds = new Rectangle(0, 0, w, h);

			this.MinimizeBox = false;
			this.Menu = this.mainMenu1;
			this.TopMost = false;
			this.Text = MM.allStations_.station_names[MM.selected_item_index_].ToString();
			this.BackColor = Color.FromArgb(23, 40, 56);

			this.Load += new System.EventHandler(this.StacjaForm_Load);
			this.Resize += new System.EventHandler(StacjaForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(StacjaForm_Closing);
			
			this.ResumeLayout (false);
		}
		#endregion

      /// <summary>
      /// Re-reads the raw screen sizes on every rotation, which undoes the portrait normalisation
      /// done in Load and volume, so a landscape screen gives w_org &gt; h_org and OnPaint draws
      /// the text-only screen.
      /// </summary>
      private void StacjaForm_Resize(object sender, System.EventArgs e)
      {
         // Disabling before re-enabling restarts the 6-second countdown, so a burst of resizes
         // fires resize_timer_Tick only once, 6 seconds after the last one.
         resize_timer.Enabled = false;
         w = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
         h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
         w_org = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
         h_org = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

         // force main screen refresh
         this.Refresh();
         
         resize_timer.Interval = 6000;
         resize_timer.Enabled = true;
      }

      /// <summary>
      /// Wired up only by OnPaint's text-only branches; a tap rotates back to portrait at once
      /// instead of waiting for resize_timer, and the pending timer is cancelled first.
      /// </summary>
      private void StacjaForm_Click(object sender, System.EventArgs e)
      {
         resize_timer.Enabled = false;
         if (w_org > h_org)
         {
            try
            {
               // Any exception from changing the orientation is swallowed and the screen stays as
               // it is.
               SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
            }
            catch (Exception ex1)
            {
            }
         }
      }

		/// <summary>
		/// Startup order matters: volume file, station id, data, list lines, playback, button
		/// layout, controls; any exception jumps straight to finally, so the timers start even
		/// after a partial load.
		/// </summary>
		private void StacjaForm_Load(object sender, System.EventArgs e) 
		{
			try 
			{
				// recall volume setting
				recall_volume_setting();

				sid = MM.allStations_.station_ids[MM.selected_item_index_].ToString();
				
				// Fills stationDetails for sid; ReloadXML swallows failures, so the lists may
				// still be empty here.
				ReloadXML();

				// Clearing before rebuilding keeps wt at exactly eight entries.
				wykonawca_tytul_text_clear();
				wykonawca_tytul_text();
                
				// Pause is shown because play() is called just below; the two buttons share one
				// rectangle and only one is visible at a time.
				play_btn.Visible = false;
				pause_btn.Visible = true;

				// The menu check is unset on first load, and volume(0) further down sets mute and
				// the check again from the player's actual volume.
				if (menu_right_wycisz.Checked == true) 
				{
					stream_player.settings.mute = true;
					vol_text.ForeColor = Color.Red;
				} 
				else 
				{
					stream_player.settings.mute = false;
					vol_text.ForeColor = Color.White;
				}

				string address = MM.allStations_.station_urls[MM.selected_item_index_].ToString();
				stream_player.URL = address;
				stream_player.controls.play(); 

				// player buttons locations properties
				int pp_w, pp_h, vd_w, distance_between, vt_w;
            // Loaded only to read the header image height for vertical centring, then disposed.
            System.Drawing.Bitmap mm_bitmap = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/mm.png"); 
            int mm_height = mm_bitmap.Height;

				// Widths 640 and 800 are treated as landscape forms of 480x640 and 480x800 and
				// remapped to portrait, so every layout below is computed in portrait coordinates.
				if ((w_org == 480) || (w_org == 640)	|| (w_org == 800))	// some constants for 480x640 || 640x480 || 480x800 
				{
					if (w_org == 640) 
					{
						w_org = 480; h_org = 640;
					}
					if (w_org == 800) 
					{
						w_org = 480; h_org = 800;
					}

					pp_h = 60;
					pp_w = 108; 
					distance_between = 10;
					vd_w = 68; 
					vt_w = 66;
				}
				else 
				{
					// Widths 320 and 400 are remapped to 240x320 and 240x400; any other width
					// keeps its own w_org and h_org but still gets the half-size constants.
					if ((w_org == 240) || (w_org == 320) || (w_org == 400))		// some constants for 240x320 || 240x400
					{
						if (w_org == 320) 
						{
							w_org = 240; h_org = 320;
						}
					}

					if (w_org == 400) 
					{
						w_org = 240; h_org = 400;
					}
					
					pp_h = 30;
					pp_w = 54; 
					vd_w = 34;
					distance_between = 5;
					vt_w = 33;
				}

            mm_bitmap.Dispose();
            // calculate locations
            int pp_y;
				// Centres play/pause in the left half and starts the volume controls at about the
				// middle; for width 480, pp_x = (240 - 108) / 2 = 66, vd_x = 66 + 108 + 66 = 240,
				// vi_x = 240 + 68 + 10 + 66 + 10 = 394.
				int pp_x = ((w_org / 2) - pp_w) / 2;
				int vd_x = pp_x + pp_w + pp_x;
				// For width 240 the same formulas give pp_x = 33, vd_x = 120 and vi_x = 120 + 34 +
				// 5 + 33 + 5 = 197, leaving a 33-pixel gap for the volume label between the two
				// volume buttons.
				int vi_x = vd_x + vd_w + distance_between + vt_w + distance_between;
				// Centres the button row between the header image and the bottom, with one menu
				// height taken off twice; for h_org 800, header height H and menu height M, pp_y =
				// H + (800 - 2M - H - 60) / 2.
				pp_y = mm_height + ((h_org - menu_height - mm_height - menu_height - pp_h) / 2);
				
				// The volume buttons reuse pp_y and pp_h, and the increase button reuses the
				// decrease button's width.
				player_buttons (pp_x, pp_y, pp_w, pp_h, vd_x, pp_y, vd_w, pp_h, vi_x, pp_y, vd_w, pp_h);

				// Zero means "read the player's current volume", so the label shows the value
				// restored from the file.
				volume (0);

            // Controls are added only after their bounds are set, inside one layout suspension.
            this.SuspendLayout();
			   this.Controls.Add(pause_btn);
			   this.Controls.Add(play_btn);
			   this.Controls.Add(vol_inc_btn);
			   this.Controls.Add(vol_dec_btn);
			   this.Controls.Add(vol_text);
				this.ResumeLayout();
			} 
			catch (Exception err) 
			{
			} 
			finally 
			{
				// Initial intervals of 10 s for data and 15 s for the display, so fresh data is
				// usually in place before the first rebuild; reload_data later lengthens both.
				reload_xml.Interval = 10000;
				reload_xml.Enabled = true;
            
            reload_stacja.Interval = 15000;
				reload_stacja.Enabled = true;
			}
		}


      

      
		/// <summary>
		/// Chooses the three upper rows of text, then draws either a full now-playing layout for
		/// four known portrait sizes or a text-only screen, all into memoryImage, and copies that
		/// image to the screen in one call.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
			// With fewer than three titles there is no entry 2, so the last complete text kept in
			// the *_tmp fields is reused.
			if (stationDetails.tytul_arr.Count < 3) 
			{
				plyta_cur = plyta_cur_tmp; 
				wykonawca_cur = wykonawca_cur_tmp; 
				tytul_cur = tytul_cur_tmp;
			} 
			else 
			{
				// A non-empty release year is appended in parentheses, giving for example "plyta
				// (rok)"; both the shown and the kept copy get the same string.
				if (stationDetails.plyta_rok_wydania_arr[2].ToString() == "") 
				{
					plyta_cur = stationDetails.plyta_arr[2].ToString();
					plyta_cur_tmp = stationDetails.plyta_arr[2].ToString();
				} 
				else 
				{
					plyta_cur = stationDetails.plyta_arr[2].ToString() + " (" + stationDetails.plyta_rok_wydania_arr[2].ToString() + ")";
					plyta_cur_tmp = stationDetails.plyta_arr[2].ToString() + " (" + stationDetails.plyta_rok_wydania_arr[2].ToString() + ")";
				}
				wykonawca_cur = stationDetails.wykonawca_arr[2].ToString();
				wykonawca_cur_tmp = stationDetails.wykonawca_arr[2].ToString();

				tytul_cur = stationDetails.tytul_arr[2].ToString();
				tytul_cur_tmp = stationDetails.tytul_arr[2].ToString();
			}

			// Fonts and brushes are created on every paint and disposed after the layout branches.
			System.Drawing.Font bold = new System.Drawing.Font("Tahoma",7,FontStyle.Bold);
			System.Drawing.Font regular = new System.Drawing.Font("Tahoma",7,FontStyle.Regular);
			System.Drawing.SolidBrush white = new SolidBrush (Color.White);
			System.Drawing.SolidBrush gold = new SolidBrush (Color.Gold); 
         System.Drawing.Bitmap mm_bitmap = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/mm.png"); 
			// Off-screen buffer the size of the client area; together with the empty
			// OnPaintBackground it lets the screen change in one copy instead of several visible
			// steps.
			System.Drawing.Bitmap memoryImage = new System.Drawing.Bitmap(this.ClientSize.Width, this.ClientSize.Height); 
			Graphics g = System.Drawing.Graphics.FromImage(memoryImage);

			// Landscape (only possible after Resize has restored raw bounds) shows two centred
			// text lines and disables both menus until a portrait paint enables them again.
			if (w_org > h_org) 
			{
            menu_left.Enabled = false;
            menu_right.Enabled = false;

            string mm_www = "www.music-portal.example";
            string brivaro_www = "www.radio-station.example";
            System.Drawing.Font large = new System.Drawing.Font("Tahoma", 12, FontStyle.Regular);
            System.Drawing.SolidBrush white2 = new SolidBrush (Color.White);
			   System.Drawing.SolidBrush gold2 = new SolidBrush (Color.Gold);

            // Splits the height between the menu bars into six bands and puts the lines at bands 2
            // and 4; if h_org were 240 and menu_height 26, parts = 188 / 6 = 31, giving y = 62 and
            // y = 124.
            int parts = (h_org - menu_height - menu_height) / 6;

            SizeF brivaro_size = g.MeasureString(brivaro_www, large);
            int brivaro_www_x = (int)brivaro_size.Width;
            int brivaro_www_y = (int)brivaro_size.Height;
            // Horizontal centring from the measured text width; the result is negative if the text
            // is wider than w_org.
            int cb_brivaro_x = (w_org - brivaro_www_x) / 2;
            int cb_brivaro_y = parts * 2;

            SizeF mm_size = g.MeasureString(mm_www, large);
            int mm_www_x = (int)mm_size.Width;
            int mm_www_y = (int)mm_size.Height;
            int cb_mm_x = (w_org - mm_www_x) / 2;
            int cb_mm_y = parts * 4;

            System.Drawing.RectangleF brivarowww = new RectangleF (cb_brivaro_x, cb_brivaro_y, brivaro_www_x, brivaro_www_y);
            System.Drawing.RectangleF mmwww = new RectangleF (cb_mm_x, cb_mm_y, mm_www_x, mm_www_y);

				try
				{
					g.Clear(this.BackColor);
					g.DrawString(brivaro_www, large, gold2, brivarowww);
					g.DrawString(mm_www, large, white2, mmwww);
				}
				catch (Exception ep)
				{
				}
				large.Dispose();
				white2.Dispose();
				gold2.Dispose();
				// Removing before adding keeps exactly one subscription no matter how many paints
				// pass through this branch.
				this.Click -= new System.EventHandler(this.StacjaForm_Click);
				this.Click += new System.EventHandler(this.StacjaForm_Click);
			} 
			else 
			{
            menu_left.Enabled = true;
            menu_right.Enabled = true;

            // Full layout for 480x800: three rows at x 190 for artist, title and album, then up to
            // eight list rows of 23 pixels below.
            if ((w_org == 480) && (h_org == 800))
				{
               int red_x = 190; 

               int red_y = 195; 
					int red_y_distance = 45; 
			      int red_x_width = 260;

               int yellow_x = 30; 
               int yellow_y = 350; 
               int yellow_y_distance = 23; 
			      int yellow_x_width = 420; 

					// center of the yellow rectangles
					int yellow_y_final = yellow_y + (230 - stationDetails.wykonawca_arr.Count * yellow_y_distance) / 2;
					// rectangles
					RectangleF red_r1 = new RectangleF (red_x, red_y, red_x_width, red_y_distance); 
					// Each row is a 45-pixel band; DrawString wraps or clips text inside its
					// rectangle.
					RectangleF red_r2 = new RectangleF (red_x, red_y + red_y_distance, red_x_width, red_y_distance); 
					RectangleF red_r3 = new RectangleF (red_x, red_y + 2 * red_y_distance, red_x_width, red_y_distance); 

               RectangleF yellow_r1 = new RectangleF (yellow_x, yellow_y_final, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r2 = new RectangleF (yellow_x, yellow_y_final + yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r3 = new RectangleF (yellow_x, yellow_y_final + 2 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r4 = new RectangleF (yellow_x, yellow_y_final + 3 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r5 = new RectangleF (yellow_x, yellow_y_final + 4 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r6 = new RectangleF (yellow_x, yellow_y_final + 5 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r7 = new RectangleF (yellow_x, yellow_y_final + 6 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r8 = new RectangleF (yellow_x, yellow_y_final + 7 * yellow_y_distance, yellow_x_width, yellow_y_distance); 

					try 
					{
						g.Clear(this.BackColor);
                  
                  // Header image at the origin, drawn before the logo so the logo lies on top of
                  // it.
                  g.DrawImage(mm_bitmap, 0, 0);
						
						//logo
						logo_string = "http://www.music-portal.example/pocket/img/logo2.php?id=" + sid;
      				// The logo is fetched again on every paint and right-aligned using the
      				// working-area width w.
      				tmp_image = url2img.get_img (logo_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, w - tmp_image.Width, 0);
							tmp_image.Dispose();
						}

						//okladka
						okladka_string = stationDetails.okladka_arr[2].ToString();
	      				tmp_image = url2img.get_img(okladka_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, 28, 194);
							tmp_image.Dispose();
						}
					
						g.DrawString(wykonawca_cur, bold, white, red_r1);
						g.DrawString(tytul_cur, regular, white, red_r2);
						g.DrawString(plyta_cur, regular, white, red_r3);

						// Because wykonawca_tytul_text pads wt, the gold row is always the source
						// entry at index 2: wt[2] for 8 entries, wt[3] for 7 or 6, wt[4] for 5 or
						// 4, wt[5] for 3.
						if (stationDetails.wykonawca_arr.Count == 8)
						{
							g.DrawString(wt[0].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[1].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[2].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r5);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r6);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r7);
							g.DrawString(wt[7].ToString(), regular, white, yellow_r8);
						}
						else if (stationDetails.wykonawca_arr.Count == 7 || stationDetails.wykonawca_arr.Count == 6)
						{
							g.DrawString(wt[1].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[2].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[3].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r5);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r6);
							g.DrawString(wt[7].ToString(), regular, white, yellow_r7);
						}
						else if (stationDetails.wykonawca_arr.Count == 5 || stationDetails.wykonawca_arr.Count == 4)
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r5);
						}
						else if (stationDetails.wykonawca_arr.Count == 3)
						{
							g.DrawString(wt[3].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[5].ToString(), regular, gold, yellow_r3);
						}
					} 
					catch (Exception ep) 
					{
					}
				} 
				else if (((w_org == 480) && (h_org == 640)) || ((w_org == 640) && (h_org == 480)) ) 
				{
					int red_x = 190; 
					int red_y = 195; 
					int red_y_distance = 45; 
					int red_x_width = 260;

					int yellow_x = 30; 
					int yellow_y = 350; 
					int yellow_y_distance = 21; 
					int yellow_x_width = 420;

					int yellow_y_final = yellow_y;
					// rectangles
					RectangleF red_r1 = new RectangleF (red_x, red_y, red_x_width, red_y_distance); 
					RectangleF red_r2 = new RectangleF (red_x, red_y + red_y_distance, red_x_width, red_y_distance); 
					RectangleF red_r3 = new RectangleF (red_x, red_y + 2 * red_y_distance, red_x_width, red_y_distance); 

					RectangleF yellow_r1 = new RectangleF (yellow_x, yellow_y_final, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r2 = new RectangleF (yellow_x, yellow_y_final + yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r3 = new RectangleF (yellow_x, yellow_y_final + 2 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r4 = new RectangleF (yellow_x, yellow_y_final + 3 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r5 = new RectangleF (yellow_x, yellow_y_final + 4 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r6 = new RectangleF (yellow_x, yellow_y_final + 5 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r7 = new RectangleF (yellow_x, yellow_y_final + 6 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r8 = new RectangleF (yellow_x, yellow_y_final + 7 * yellow_y_distance, yellow_x_width, yellow_y_distance); 

					try 
					{
						g.Clear(this.BackColor);

                  g.DrawImage(mm_bitmap, 0, 0);

						//logo
						logo_string = "http://www.music-portal.example/pocket/img/logo2.php?id=" + sid;
						tmp_image = url2img.get_img (logo_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, w - tmp_image.Width, 0);
							tmp_image.Dispose();
						}

						//okladka
						okladka_string = stationDetails.okladka_arr[2].ToString();
	      				tmp_image = url2img.get_img(okladka_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, 28, 194);
							tmp_image.Dispose();
						}


						g.DrawString(wykonawca_cur, bold, white, red_r1);
						g.DrawString(tytul_cur, regular, white, red_r2);
						g.DrawString(plyta_cur, regular, white, red_r3);

						// Four consecutive wt lines with the second one in gold; for 8 entries
						// that is wt[1] to wt[4] with wt[2] gold.
						if (stationDetails.wykonawca_arr.Count == 8)
						{
							g.DrawString(wt[1].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[2].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 7 || stationDetails.wykonawca_arr.Count == 6)
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 5 || stationDetails.wykonawca_arr.Count == 4)
						{
							g.DrawString(wt[3].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 3)
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r3);
						}
					} 
					catch (Exception ep) 
					{
					}
				}
				else if (((w_org == 240) && (h_org == 320)) || ((w_org == 320) && (h_org == 240)) ) 
				{
					int red_x = 95; 
					int red_y = 98; 
					int red_y_distance = 23; 
					int red_x_width = 130;

					int yellow_x = 15; 
					int yellow_y = 175; 
					int yellow_y_distance = 11; 
					int yellow_x_width = 210;

					int yellow_y_final = yellow_y;
					// rectangles
					RectangleF red_r1 = new RectangleF (red_x, red_y, red_x_width, red_y_distance); 
					RectangleF red_r2 = new RectangleF (red_x, red_y + red_y_distance, red_x_width, red_y_distance); 
					RectangleF red_r3 = new RectangleF (red_x, red_y + 2 * red_y_distance, red_x_width, red_y_distance); 

					RectangleF yellow_r1 = new RectangleF (yellow_x, yellow_y_final, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r2 = new RectangleF (yellow_x, yellow_y_final + yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r3 = new RectangleF (yellow_x, yellow_y_final + 2 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r4 = new RectangleF (yellow_x, yellow_y_final + 3 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r5 = new RectangleF (yellow_x, yellow_y_final + 4 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r6 = new RectangleF (yellow_x, yellow_y_final + 5 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r7 = new RectangleF (yellow_x, yellow_y_final + 6 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
					RectangleF yellow_r8 = new RectangleF (yellow_x, yellow_y_final + 7 * yellow_y_distance, yellow_x_width, yellow_y_distance); 

					try 
					{
						g.Clear(this.BackColor);

                  g.DrawImage(mm_bitmap, 0, 0);

						//logo
						logo_string = "http://www.music-portal.example/pocket/img/logo.php?id=" + sid;
						tmp_image = url2img.get_img (logo_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, w - tmp_image.Width, 0);
							tmp_image.Dispose();
						}

						//okladka
						okladka_string = stationDetails.okladka_arr[2].ToString();
	      				tmp_image = url2img.get_img(okladka_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, 14, 97);
							tmp_image.Dispose();
						}

						g.DrawString(wykonawca_cur, bold, white, red_r1);
						g.DrawString(tytul_cur, regular, white, red_r2);
						g.DrawString(plyta_cur, regular, white, red_r3);

						// The same four-line row selection as the 480x640 layout, only in smaller
						// rectangles.
						if (stationDetails.wykonawca_arr.Count == 8)
						{
							g.DrawString(wt[1].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[2].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 7 || stationDetails.wykonawca_arr.Count == 6)
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 5 || stationDetails.wykonawca_arr.Count == 4)
						{
							g.DrawString(wt[3].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r2);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r3);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r4);
						}
						else if (stationDetails.wykonawca_arr.Count == 3)
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r3);
						}
					} 
					catch (Exception ep) 
					{
					}
				}
				else if (((w_org == 240) && (h_org == 400)) || ((w_org == 400) && (h_org == 240)) ) 
				{
               int red_x = 95; 
               int red_y = 98; 
               int red_y_distance = 23; 
               int red_x_width = 130;

               int yellow_x = 15; 
               int yellow_y = 175; 
               int yellow_y_distance = 11; 
               int yellow_x_width = 210; 

               // center of the yellow rectangles
               int yellow_y_final = yellow_y + (115 - stationDetails.wykonawca_arr.Count * yellow_y_distance) / 2;


               // rectangles
               RectangleF red_r1 = new RectangleF (red_x, red_y, red_x_width, red_y_distance); 
               RectangleF red_r2 = new RectangleF (red_x, red_y + red_y_distance, red_x_width, red_y_distance); 
               RectangleF red_r3 = new RectangleF (red_x, red_y + 2 * red_y_distance, red_x_width, red_y_distance); 

               RectangleF yellow_r1 = new RectangleF (yellow_x, yellow_y_final, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r2 = new RectangleF (yellow_x, yellow_y_final + yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r3 = new RectangleF (yellow_x, yellow_y_final + 2 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r4 = new RectangleF (yellow_x, yellow_y_final + 3 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r5 = new RectangleF (yellow_x, yellow_y_final + 4 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r6 = new RectangleF (yellow_x, yellow_y_final + 5 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r7 = new RectangleF (yellow_x, yellow_y_final + 6 * yellow_y_distance, yellow_x_width, yellow_y_distance); 
               RectangleF yellow_r8 = new RectangleF (yellow_x, yellow_y_final + 7 * yellow_y_distance, yellow_x_width, yellow_y_distance); 

					try 
					{
						g.Clear(this.BackColor);

                  g.DrawImage(mm_bitmap, 0, 0);

						//logo
						logo_string = "http://www.music-portal.example/pocket/img/logo.php?id=" + sid;
						tmp_image = url2img.get_img (logo_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, w - tmp_image.Width, 0);
							tmp_image.Dispose();
						}

						//okladka
						okladka_string = stationDetails.okladka_arr[2].ToString();
	      				tmp_image = url2img.get_img(okladka_string);
						if (tmp_image != null) 
						{
							g.DrawImage(tmp_image, 14, 97);
							tmp_image.Dispose();
						}

						g.DrawString(wykonawca_cur, bold, white, red_r1);
						g.DrawString(tytul_cur, regular, white, red_r2);
						g.DrawString(plyta_cur, regular, white, red_r3);

						// Row selection matches the 480x800 branch, so the gold row is again the
						// source entry at index 2.
						if (stationDetails.wykonawca_arr.Count == 8)
						{
							g.DrawString(wt[0].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[1].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[2].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r5);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r6);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r7);
							g.DrawString(wt[7].ToString(), regular, white, yellow_r8);
						}
						else if (stationDetails.wykonawca_arr.Count == 7 || (stationDetails.wykonawca_arr.Count == 6))
						{
							g.DrawString(wt[1].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[2].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[3].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r5);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r6);
							g.DrawString(wt[7].ToString(), regular, white, yellow_r7);
						}
						else if ((stationDetails.wykonawca_arr.Count == 5) || (stationDetails.wykonawca_arr.Count == 4))
						{
							g.DrawString(wt[2].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[3].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[4].ToString(), regular, gold, yellow_r3);
							g.DrawString(wt[5].ToString(), regular, white, yellow_r4);
							g.DrawString(wt[6].ToString(), regular, white, yellow_r5);
						}
						else if (stationDetails.wykonawca_arr.Count == 3)
						{
							g.DrawString(wt[3].ToString(), regular, white, yellow_r1);
							g.DrawString(wt[4].ToString(), regular, white, yellow_r2);
							g.DrawString(wt[5].ToString(), regular, gold, yellow_r3);
						}
					} 
					catch (Exception ep) 
					{
					}
				} 
				else 
				{
					menu_left.Enabled = false;
					menu_right.Enabled = false;

            	string mm_www = "www.music-portal.example";
            	string brivaro_www = "www.radio-station.example";
            	System.Drawing.Font large = new System.Drawing.Font("Tahoma", 12, FontStyle.Regular);
            	System.Drawing.SolidBrush white2 = new SolidBrush (Color.White);
			   	System.Drawing.SolidBrush gold2 = new SolidBrush (Color.Gold);

            	int parts = (h_org - menu_height - menu_height) / 6;

            	SizeF brivaro_size = g.MeasureString(brivaro_www, large);
            	int brivaro_www_x = (int)brivaro_size.Width;
            	int brivaro_www_y = (int)brivaro_size.Height;
            	int cb_brivaro_x = (w_org - brivaro_www_x) / 2;
            	int cb_brivaro_y = parts * 2;

            	SizeF mm_size = g.MeasureString(mm_www, large);
            	int mm_www_x = (int)mm_size.Width;
            	int mm_www_y = (int)mm_size.Height;
            	int cb_mm_x = (w_org - mm_www_x) / 2;
            	int cb_mm_y = parts * 4;

            	System.Drawing.RectangleF brivarowww = new RectangleF (cb_brivaro_x, cb_brivaro_y, brivaro_www_x, brivaro_www_y);
            	System.Drawing.RectangleF mmwww = new RectangleF (cb_mm_x, cb_mm_y, mm_www_x, mm_www_y);


					try										
					{
						g.Clear(this.BackColor);
                  g.DrawString(brivaro_www, large, gold2, brivarowww);
   					g.DrawString(mm_www, large, white2, mmwww);
					}
					catch (Exception ep)
					{
					}
					large.Dispose();
					white2.Dispose();
					gold2.Dispose();
					// Same remove-then-add pairing as the landscape branch, keeping a single Click
					// subscription.
					this.Click -= new System.EventHandler(this.StacjaForm_Click);
					this.Click += new System.EventHandler(this.StacjaForm_Click);
				}
			}

			// The shared fonts and brushes are disposed here; the large font and extra brushes of
			// the text-only branches were disposed inside those branches.
			bold.Dispose();
			regular.Dispose();
			white.Dispose();
			gold.Dispose();

			try 
			{
				// One copy of the finished buffer; exceptions are ignored, and a failure skips the
				// disposals after it in this block.
				e.Graphics.DrawImage(memoryImage, 0, 0);
            e.Graphics.Dispose();
            g.Dispose();
			   mm_bitmap.Dispose();
				memoryImage.Dispose();
			} 
			catch (Exception ej) 
			{
			}			
		}

		/// <summary>
		/// Uses the event-handler signature so it can be attached to an event; it stops and
		/// releases the player and then calls Close, which raises StacjaForm_Closing.
		/// </summary>
		public void KillMe(object o, System.EventArgs e) 
		{
			if (stream_player != null) 
			{
				stream_player.controls.stop();
				stream_player.close();   
            // Releases the COM wrapper; stream_player is nulled right after, so
            // StacjaForm_Closing's player block, including save_volume_setting, is skipped for
            // this path.
            Marshal.FinalReleaseComObject(stream_player); 
				stream_player = null; 
				GC.Collect(); 
			}
			this.Close();
		}

		/// <summary>
		/// Measures text with an 8-point Tahoma font on the paint event's Graphics.
		/// </summary>
		private SizeF MeasureStringMin(PaintEventArgs e, string text)
		{
			Font drawFont = new System.Drawing.Font("Tahoma", 8, FontStyle.Regular);
			return e.Graphics.MeasureString(text, drawFont);
		}

		/// <summary>
		/// Event-handler form of Show, so it can be attached to an event.
		/// </summary>
		public void ShowMe(object o, System.EventArgs e) 
		{
			this.Show();
		}

		private void menu_right_Click(object sender, System.EventArgs e)
		{
		}

		protected override void OnPaintBackground(PaintEventArgs e) 
		{
			// this one does nothing, it is to just prevent flicker
		}

		/// <summary>
		/// "Lista" stops the player, saves the volume and stops both timers before Close, so no
		/// tick runs while the form is being hidden.
		/// </summary>
		private void menu_left_Click(object sender, System.EventArgs e)
		{
		   if(stream_player != null) 
		   {
            stream_player.controls.stop(); 
			   // close() does not null stream_player, so StacjaForm_Closing, raised by Close
			   // below, stops it again, saves the volume again and releases the COM object.
			   stream_player.close(); 
            save_volume_setting(); 
         } 

         reload_xml.Enabled = false;
         reload_stacja.Enabled = false;

         this.Close();
		}

      /// <summary>
      /// Every close request is cancelled and turned into a hide after the player and bitmaps are
      /// released.
      /// </summary>
      private void StacjaForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
           e.Cancel = true;
         if(stream_player != null) 
         {
            stream_player.controls.stop(); 
            stream_player.close(); 
            save_volume_setting(); 
            Marshal.FinalReleaseComObject(stream_player); 
            stream_player = null; 
            // Forces a collection after releasing the COM player.
            GC.Collect(); 
         } 
         reload_xml.Enabled = false;
        reload_stacja.Enabled = false;

			ishidden = true;
			// MM.counter is set to 1 here; this form does not read it back.
			MM.counter = 1;

			// The button bitmaps are disposed while the buttons still reference them, so the form
			// is not repainted with them after this.
			play_tmp.Dispose();
			play_tmp_on.Dispose();

			pause_tmp.Dispose();
			pause_tmp_on.Dispose();
			
			inc_tmp.Dispose();
			inc_tmp_on.Dispose();
			
			dec_tmp.Dispose();
			dec_tmp_on.Dispose();

			this.Hide();
		}

		/// <summary>
		/// MM.StartAbout runs on a new thread, so this handler returns at once and the UI thread is
		/// not held.
		/// </summary>
		private void menu_right_oprogramie_Click(object sender, System.EventArgs e)
		{
			System.Threading.Thread t = new Thread (new ThreadStart (MM.StartAbout));
			t.Start();
		}

		/// <summary>
		/// Timers are stopped before Application.Exit so none fires during shutdown.
		/// </summary>
		private void menu_right_zakoncz_Click(object sender, System.EventArgs e)
		{
         reload_xml.Enabled = false;
         reload_stacja.Enabled = false;
			System.Windows.Forms.Application.Exit();
		}

		private void menu_right_wylaczekran_Click(object sender, System.EventArgs e)
		{
			ScreenState.ScreenOff();
		}

		/// <summary>
		/// Toggles the mute check; mute and the red or white label colour follow the check in the
		/// same way as in StacjaForm_Load.
		/// </summary>
		private void menu_right_wycisz_Click(object sender, System.EventArgs e)
		{
			menu_right_wycisz.Checked = !menu_right_wycisz.Checked;

			if (menu_right_wycisz.Checked) 
			{
				stream_player.settings.mute = true;
				vol_text.ForeColor = Color.Red;
			} 
			else 
			{
				stream_player.settings.mute = false;
				vol_text.ForeColor = Color.White;
			}
		}

		/// <summary>
		/// Appends display lines to wt without clearing it, so callers must call
		/// wykonawca_tytul_text_clear first; each source count is padded with empty strings to
		/// exactly eight lines.
		/// </summary>
		void wykonawca_tytul_text ( ) 
		{
			if (stationDetails.wykonawca_arr.Count == 8) 
			{
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					// Line format: empty artist and title give "--", an empty artist gives "start
					// title", otherwise "start artist - title"; start_arr and tytul_arr are read
					// with the same index, so they need at least as many entries as wykonawca_arr.
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
			} 
			else if (stationDetails.wykonawca_arr.Count == 7) 
			{
				// One leading blank shifts entry i to wt[i + 1], which makes eight lines with
				// seven entries.
				wt.Add("");
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
			} 
			else if (stationDetails.wykonawca_arr.Count == 6) 
			{
				// One blank before and one after: 1 + 6 + 1 = 8 lines, with entry 2 at wt[3].
				wt.Add("");
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
				wt.Add("");
			} 
			else if (stationDetails.wykonawca_arr.Count == 5) 
			{
				// Two blanks before and one after: 2 + 5 + 1 = 8 lines, with entry 2 at wt[4].
				wt.Add("");
				wt.Add("");
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
				wt.Add("");
			} 
			else if (stationDetails.wykonawca_arr.Count == 4) 
			{
				// Two blanks on each side: 2 + 4 + 2 = 8 lines, with entry 2 again at wt[4].
				wt.Add("");
				wt.Add("");
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
				wt.Add("");
				wt.Add("");
			} 
			else if (stationDetails.wykonawca_arr.Count == 3) 
			{
				// Three blanks before and two after: 3 + 3 + 2 = 8 lines, with entry 2 at wt[5].
				wt.Add("");
				wt.Add("");
				wt.Add("");
				for (int i = 0; i < stationDetails.wykonawca_arr.Count; i++) 
				{
					if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() == "")) 
					{
						wt.Add("--");
					} 
					else if (((stationDetails.wykonawca_arr[i].ToString() == "")) && (stationDetails.tytul_arr[i].ToString() != "")) 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.tytul_arr[i].ToString());
					} 
					else 
					{
						wt.Add(stationDetails.start_arr[i].ToString() + " " + stationDetails.wykonawca_arr[i].ToString() + 
							" - " + stationDetails.tytul_arr[i].ToString());
					}
				}
				wt.Add("");
				wt.Add("");
			} 
			else 
			{
				// Any other count, including zero, yields eight empty lines, so OnPaint's indexes
				// into wt stay in range.
				for (int i = 0; i < 8; i++) 
				{
					wt.Add("");
				}
			}
		} 

		void wykonawca_tytul_text_clear ( ) 
		{
			wt.Clear();
		}

		/// <summary>
		/// vl is the value shown in the label and vlf the value sent to the player, one higher;
		/// from volume 50, vl = 45 and the player gets 46.
		/// </summary>
		private void vol_dec_btn_Click(object sender, System.EventArgs e)
		{
			vol_text.ForeColor = Color.White;
			menu_right_wycisz.Checked = false;
			
			int vl = stream_player.settings.volume;
			int vlf = stream_player.settings.volume;

			vlf = vlf + 1 - 5;
			vl -= 5;

			// From a volume below 10, vl drops under 5, so the player is set to 0 and volume(0)
			// reads back 0, showing "0%" and muting.
			if (vl < 5) 
			{ 
				stream_player.settings.volume = 0; 
				vl = 0;
			} 
			else 
			{
				stream_player.settings.volume = vlf;
			}

			volume (vl);
		}

		/// <summary>
		/// From volume 50, vl = 55 and the player gets 56; from 92, vl = 97 is above 95, so both
		/// the player and the label get 100.
		/// </summary>
		private void vol_inc_btn_Click(object sender, System.EventArgs e)
		{
			vol_text.ForeColor = Color.White;
			menu_right_wycisz.Checked = false;
			
			int vl = stream_player.settings.volume;
			int vlf = stream_player.settings.volume;

			vlf = vlf + 1 + 5;
			vl += 5;

			if (vl > 95) 
			{ 
				stream_player.settings.volume = 100; 
				vl = 100;
			} 
			else 
			{
				stream_player.settings.volume = vlf;
			}
			volume (vl);
		}

		/// <summary>
		/// Restarts the stream from the URL set in StacjaForm_Load and swaps the button back to
		/// pause.
		/// </summary>
		private void play_btn_Click(object sender, System.EventArgs e)
		{
			stream_player.controls.play();
			play_btn.Visible = false;
			pause_btn.Visible = true;
		}

		/// <summary>
		/// Uses stop rather than pause, so play_btn starts the stream again instead of resuming it.
		/// </summary>
		private void pause_btn_Click(object sender, System.EventArgs e)
		{
			stream_player.controls.stop();
			play_btn.Visible = true;
			pause_btn.Visible = false;
		}

		/// <summary>
		/// Repositions and rewrites the volume label; an argument of 0 means "read the player's
		/// volume", and a shown value of 0 turns mute on while any other value turns it off.
		/// </summary>
		private void volume (int volume) 
		{
			int pp_w, vd_w, distance_between;
			int vt_w, vt_h;

			// Repeats the portrait normalisation of StacjaForm_Load, so every volume change also
			// resets w_org and h_org after a Resize.
			if ((w_org == 480) || (w_org == 640)	|| (w_org == 800))	// some constants for 480x640 || 640x480 || 480x800 
			{
				if (w_org == 640) 
				{
					w_org = 480; h_org = 640;
				}
				if (w_org == 800) 
				{
					w_org = 480; h_org = 800;
				}

				pp_w = 108;
				vd_w = 68;
				distance_between = 10;
				vt_w = 68; vt_h = 26;
			}
			else 
			{
				if ((w_org == 240) || (w_org == 320) || (w_org == 400))		// some constants for 240x320 || 240x400
				{
					if (w_org == 320) 
					{
						w_org = 240; h_org = 320;
					}
				}
				if (w_org == 400) 
				{
					w_org = 240; h_org = 400;
				}
				pp_w = 54;
				vd_w = 34;
				distance_between = 5;
				vt_w = 34; vt_h = 13;
			}
         
         // calculate locations
			int vd_x = ((w_org / 2) - pp_w) / 2 + pp_w + ((w_org / 2) - pp_w) / 2;
			int vol_text_x = vd_x + vd_w + distance_between;
         System.Drawing.Bitmap mm_bitmap = new System.Drawing.Bitmap("Application Data/Miasto Muzyki/images/mm.png"); 
         int mm_height = mm_bitmap.Height;
			// Uses the same vertical centring as the buttons, but with the label height in place
			// of pp_h, so label and buttons share a centre line.
			int vol_text_y = mm_height + ((h_org - menu_height - mm_height - menu_height - vt_h) / 2);

         mm_bitmap.Dispose();

			vol_text.Location = new Point(vol_text_x, vol_text_y);
			vol_text.Size = new Size(vt_w, vt_h);

			string vol_string;
			int stream_volume;
			if (volume == 0) 
			{ 
				stream_volume = stream_player.settings.volume;
			} 
			else 
			{
				stream_volume = volume;
			}

			vol_string = stream_volume.ToString() + "%";

			// Mute is driven by the shown value, so any change to a non-zero volume also unmutes
			// and clears the menu check.
			if (stream_volume == 0) 
			{
				vol_text.ForeColor = Color.Red;
				stream_player.settings.mute = true;
				menu_right_wycisz.Checked = true;
			} 
			else 
			{
				vol_text.ForeColor = Color.White;
				stream_player.settings.mute = false;
				menu_right_wycisz.Checked = false;
			}

			vol_text.TextAlign = ContentAlignment.TopCenter;
			vol_text.Text = vol_string;
			vol_text.Refresh();
		}

		/// <summary>
		/// Play and pause get identical bounds, so only their Visible flags decide which one is
		/// seen.
		/// </summary>
		private void player_buttons (int pp_x, int pp_y, int pp_w, int pp_h, int vd_x, int vd_y, int vd_w, int vd_h, int vi_x, int vi_y, int vi_w, int vi_h) 
		{
			// play_btn (and pause_btn at the same position)
			// location properties
			pause_btn.Bounds = new System.Drawing.Rectangle(pp_x, pp_y, pp_w, pp_h);
			pause_btn.Image_Up = this.pause_tmp;
			pause_btn.Image_Down = this.pause_tmp_on;

			play_btn.Bounds = new System.Drawing.Rectangle(pp_x, pp_y, pp_w, pp_h);
			play_btn.Image_Up = this.play_tmp;
			play_btn.Image_Down = this.play_tmp_on;

			// vol_dec_btn
			vol_dec_btn.Bounds = new System.Drawing.Rectangle(vd_x, vd_y, vd_w, vd_h);
			vol_dec_btn.Image_Up = this.dec_tmp;
			vol_dec_btn.Image_Down = this.dec_tmp_on;

			// vol_inc_btn
			vol_inc_btn.Bounds = new System.Drawing.Rectangle(vi_x, vi_y, vi_w, vi_h);
			vol_inc_btn.Image_Up = this.inc_tmp;
			vol_inc_btn.Image_Down = this.inc_tmp_on;
		}

		/// <summary>
		/// File.CreateText overwrites the file, which ends up holding the player's current volume
		/// as its only line.
		/// </summary>
		private void save_volume_setting () 
		{
			string file_path, string_volume;
			file_path = "Application Data/Miasto Muzyki/volume.txt";
			string_volume = stream_player.settings.volume.ToString();

			using (StreamWriter sw = File.CreateText(file_path))
            {
                 sw.WriteLine(string_volume);
            }
		} 

		private void recall_volume_setting () 
		{
			// Only the last line read is kept.
			string file_path, string_line = null;
			int int_volume;
			file_path = "Application Data/Miasto Muzyki/volume.txt";
			
			if (File.Exists(file_path))
			{
				using (StreamReader sr = File.OpenText(file_path))
				{
					string s = "";
						while ((s = sr.ReadLine()) != null)
						{
							string_line = s;
						}
				}
				if (!int.TryParse(string_line, out int_volume))	// pusty lub uszkodzony plik - glosnosc bez zmian
				{
					return;
				}
				// Every stored value except 100 is applied one higher; a file holding "45" sets
				// the player to 46.
				if (int_volume == 100) 
				{
					stream_player.settings.volume = 100;
				} 
				else 
				{
					stream_player.settings.volume = int_volume + 1;
				}
			}
		}

      /// <summary>
      /// Any change of the caller-number property stops playback and shows the play button;
      /// playback resumes only when play_btn is pressed.
      /// </summary>
      private void incoming_call_Changed(object sender, Microsoft.WindowsMobile.Status.ChangeEventArgs args)
      {
         if(stream_player != null) 
         {
            stream_player.controls.stop(); 
            this.play_btn.Visible = true;
            this.pause_btn.Visible = false;
         } 
      }

      /// <summary>
      /// Rebuilds wt, repaints, and lengthens the intervals to 35 s for data and 40 s for the
      /// display; both values of isupdated run the same steps.
      /// </summary>
      void reload_data ( bool isupdated ) 
      {
         if (isupdated) 
         {
				wykonawca_tytul_text_clear();
				wykonawca_tytul_text();

				try 
				{
					// Refresh invalidates and paints at once, so OnPaint runs with the freshly
					// rebuilt wt.
					this.Refresh(); 
				} 
				catch (Exception e) 
				{
				} 
				finally 
				{
					// reload_xml's interval changes only here, so data is refreshed every 10 s
					// until the first display reload and every 35 s after it.
					reload_xml.Interval = 35000;
					reload_xml.Enabled = true;

               reload_stacja.Interval = 40000;
					reload_stacja.Enabled = true;
				}
         } 
         else 
         {
				wykonawca_tytul_text_clear();
				wykonawca_tytul_text();

				try 
				{
					this.Refresh(); 
				} 
				catch (Exception e) 
				{
				} 
				finally 
				{
					reload_xml.Interval = 35000;
					reload_xml.Enabled = true;

               reload_stacja.Interval = 40000;
					reload_stacja.Enabled = true;
				}
         }
      }

      /// <summary>
      /// One-shot: disables itself and, if the last Resize left w_org &gt; h_org, switches the
      /// screen back to portrait, ignoring any error.
      /// </summary>
      private void resize_timer_Tick(object sender, System.EventArgs e) 
      {
         resize_timer.Enabled = false;
         if (w_org > h_org)
         {
            try
            {
               SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
            }
            catch (Exception ex1)
            {
            }
         }
		}
		
		/// <summary>
		/// Creates a request for the station's data URL built from sid with default credentials;
		/// exceptions are swallowed and the result is true whenever the response field holds an
		/// object.
		/// </summary>
		bool detect_connection() 
		{
			try 
			{
				request = WebRequest.Create("http://www.music-portal.example/pocket/data/stations_gramy.php?stationid=" + sid);
				request.Credentials = CredentialCache.DefaultCredentials;
				response = (HttpWebResponse)request.GetResponse();
			} 
			catch (Exception e) 
			{
			} 
			finally 
			{
				if (response == null) 
				{
					isconnected = false;
				} 
				else 
				{
					isconnected = true;
				}
			}

			return isconnected;
		}

		/// <summary>
		/// fill_arr errors are swallowed, so stationDetails keeps whatever state fill_arr left and
		/// the timers keep running.
		/// </summary>
		private void ReloadXML() 
		{
			try 
			{
				stationDetails.fill_arr(sid);
			} 
			catch (Exception e)
			{
			} 
		}

		/// <summary>
		/// Uses the same threshold of three titles as OnPaint to choose the flag passed to
		/// reload_data.
		/// </summary>
		private void ReloadStacja () 
		{
			if (stationDetails.tytul_arr.Count < 3)
			{
				reload_data ( false );
			}
			else if (stationDetails.tytul_arr.Count >= 3) 
			{
				reload_data ( true );
			}
		}

		/// <summary>
		/// Display timer: rebuilds the list lines and repaints from whatever stationDetails
		/// currently holds.
		/// </summary>
		private void reload_stacja_Tick(object sender, System.EventArgs e)
		{
			ReloadStacja();
		}

		/// <summary>
		/// Data timer: only refreshes stationDetails, without touching wt or the screen.
		/// </summary>
		private void reload_xml_Tick(object sender, System.EventArgs e)
		{
			ReloadXML();
		}
	}
}
