/*
 * Main window of the station browser. At construction it installs skin images from a temporary
 * folder and checks that the station list URL answers, offering Retry or Cancel until it does.
 * Once connected it has all_stations read the ids and compare them with the logo cache. start_form
 * then loads details and logos while a splash form runs on its own thread, builds the controls and
 * sets go, which gates OnPaint's layout of the header and list. Splash, about and station forms
 * each run their own message loop on a separate thread and are closed by invoking KillMe on them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Net;
using System.IO;
using System.Threading;


using Microsoft.WindowsCE.Forms;

namespace SmartDeviceProject1
{
    public class MM : System.Windows.Forms.Form
    {
		private String err_lbl = "BRIVARO FM Miasto Muzyki";
		private String err_msg_srb = "Brak połączenia z serwerem";

		DialogResult result;
		bool isconnected;
		/// <summary>
		/// go stays false until start_form has built the controls. exit marks that shutdown has
		/// begun, both on the Cancel path and so MM_Closing cancels the close and re-posts exit
		/// only once.
		/// </summary>
		bool go = false;
		bool exit = false;

		int worg = Screen.PrimaryScreen.Bounds.Width;
		int horg = Screen.PrimaryScreen.Bounds.Height;

       
		public MM()
		{
			
			Cursor.Current = Cursors.Default;
			
			//pobranie listy stacji
			allStations = new all_stations();
			allStations_ = allStations;
			
			copy_skins_buttons();
			
			detect_connection();
            
			if(isconnected)
			{
				// HttpStatusCode.OK.ToString() is "OK", so loading goes ahead only when the
				// server's status text is exactly that; otherwise the constructor returns without
				// calling start_form, and InitializeComponent is not run.
				if(response.StatusDescription == HttpStatusCode.OK.ToString())
				{
					allStations.get_station_ids();
					allStations.check_station_ids();
					start_form();
				}
				return;
			}
			
			while((isconnected == false) && (exit == false))
			{
				result = MessageBox.Show(err_msg_srb, err_lbl, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				
				if(result == DialogResult.Retry)
				{
					detect_connection();
					if(isconnected == false)
					{
						continue;
					}
					else
					{
						break;
					}
				}
				else
				{
					exit = true;
					break;
				}
			}
			
			if((isconnected == false) && (exit == true))
			{
				Application.Exit();
			}
			
			if((isconnected == true) && (response.StatusDescription == HttpStatusCode.OK.ToString()))
			{
				allStations.get_station_ids();
				allStations.check_station_ids();
				start_form();
			}
			
		}
		
		/// <summary>
		/// Any exception from creating or sending the request is swallowed, so connectivity is
		/// judged only by whether response is non-null; the open response stays in the field until
		/// start_form closes it.
		/// </summary>
		private bool detect_connection()
		{
			try
			{
				request = WebRequest.Create("http://www.radio-stations.example/pocket/data/wma_stations.php");
				request.Credentials = CredentialCache.DefaultCredentials;
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (Exception)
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
			
			return this.isconnected;
		}
		
		private void start_form()
		{
            try
            {
                // isthesame comes from check_station_ids: true means every expected logo file is
                // already cached, so only local files are loaded; otherwise missing logos are
                // downloaded first.
                if (allStations.isthesame == true)
				{
					Thread splashThread = new Thread(new ThreadStart(StartSplash));
					splashThread.Start();
					// The pause gives the splash thread time to create its form and assign the
					// static splash field, which update_progressbar dereferences.
					Thread.Sleep(1500);
					// get_station_details returns true once it has seen a station element, so this
					// repeats the download until the feed yields one.
					while (allStations.has_station_details == false)
					{
						allStations.get_station_details();
					}
					update_progressbar(50);
					allStations.get_station_logos_local();
					update_progressbar(100);
				}
				else
				{
					Thread splashThread = new Thread(new ThreadStart(StartSplash));
					splashThread.Start();
					Thread.Sleep(1500);
					while (allStations.has_station_details == false)
					{
						allStations.get_station_details();
					}
					update_progressbar(10);
					allStations.get_station_logos_url();
					allStations.get_station_logos_local();
					update_progressbar(100);
				}
            }
            catch (WebException)	//serwer przestal odpowiadac w trakcie pobierania listy
            {
				// Closes the splash before the message box, and sets exit so MM_Closing lets the
				// shutdown through instead of cancelling it.
				CloseSplash();
				MessageBox.Show(err_msg_srb, err_lbl, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				exit = true;
				Application.Exit();
            }
            catch (Exception)
            {
            }
            finally
            {
                // This block runs in every case, so the controls are built, the connection-check
                // response is closed, go is set for OnPaint and the splash is dismissed.
                InitializeComponent();
                response.Close();
				
				go = true;
				
				CloseSplash();
            }
		}

    	private System.ComponentModel.IContainer components;

    	private System.Windows.Forms.ListView listview;
        private System.Windows.Forms.Label header;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menu_left;
        private System.Windows.Forms.MenuItem menu_right;

        private System.Windows.Forms.MenuItem menu_right_zakoncz;
        private System.Windows.Forms.MenuItem menu_right_wylaczekran;
        private System.Windows.Forms.MenuItem menu_right_oprogramie;
        private System.Windows.Forms.MenuItem menu_right_wycisz;
        private System.Windows.Forms.MenuItem menu_right_separator;
        
        private int w;
        private int h;
		
        private int w_org;
        private int h_org;

		private int menu_height;

        private string sid;
        private int selected_item_index;
        public static int selected_item_index_;

		/// <summary>
		/// Orientation when InitializeComponent ran; OnPaint switches the screen back to it
		/// whenever it differs.
		/// </summary>
		private ScreenOrientation angle_org;

		WebRequest request;
		HttpWebResponse response;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the header, list view and soft-key menu and records working-area size,
		/// full-screen size and menu height for OnPaint. Controls start at 1x1 and get real bounds
		/// in OnPaint. AutoScaleDimensions is 192 DPI when either screen side is 480, 96 when
		/// either is 240.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MM));
			this.listview = new System.Windows.Forms.ListView();
			this.header = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menu_left = new System.Windows.Forms.MenuItem();
			this.menu_right = new System.Windows.Forms.MenuItem();
			this.menu_right_zakoncz = new System.Windows.Forms.MenuItem();
			this.menu_right_wylaczekran = new System.Windows.Forms.MenuItem();
			this.menu_right_oprogramie = new System.Windows.Forms.MenuItem();
			this.menu_right_wycisz = new System.Windows.Forms.MenuItem();
			this.menu_right_separator = new System.Windows.Forms.MenuItem();
			w = Screen.PrimaryScreen.WorkingArea.Width;
			h = Screen.PrimaryScreen.WorkingArea.Height;
			w_org = Screen.PrimaryScreen.Bounds.Width;
			h_org = Screen.PrimaryScreen.Bounds.Height;
			menu_height = SystemInformation.MenuHeight;
			angle_org = SystemSettings.ScreenOrientation;
			this.SuspendLayout();
			// 
			// listview
			// 
			this.listview.BackColor = Color.FromArgb(23, 40, 56);
			this.listview.Dock = System.Windows.Forms.DockStyle.None;
			this.listview.Size = new System.Drawing.Size(1,1);
			this.listview.ForeColor = System.Drawing.Color.Gold;
			this.listview.FullRowSelect = true;
			this.listview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listview.Name = "listview";
			this.listview.TabIndex = 0;
			this.listview.View = System.Windows.Forms.View.Details;
			this.listview.ItemActivate += new System.EventHandler(this.listview_ItemActivate);
			// 
			// header
			// 
			this.header.BackColor = Color.FromArgb(23, 40, 56);
			this.header.Dock = System.Windows.Forms.DockStyle.None;
			this.header.Size = new System.Drawing.Size(1,1);
			this.header.Font = new Font("Tahoma", 14f, System.Drawing.FontStyle.Regular);
			this.header.ForeColor = Color.FloralWhite;
			this.header.Name = "header";
			this.header.Text = "Miasto Muzyki";
			this.header.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menu_left);
			this.mainMenu1.MenuItems.Add(this.menu_right);
			this.menu_right.MenuItems.Add(this.menu_right_oprogramie);
			this.menu_right.MenuItems.Add(this.menu_right_zakoncz);
			this.menu_left.Text = "Lista";
			this.menu_right.Text = "Menu";
			this.menu_right_zakoncz.Text = "Zakończ";
			this.menu_right_zakoncz.Click += new System.EventHandler(this.menu_right_zakoncz_Click);
			this.menu_right_oprogramie.Text = "O programie";
			this.menu_right_oprogramie.Click += new System.EventHandler(this.menu_right_oprogramie_Click);
			if(w_org == 480 || h_org == 480)
			{
				this.AutoScaleDimensions = new System.Drawing.SizeF(192f, 192f);
			}
			else if (w_org == 240 || h_org == 240)
			{
				this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			}
			Cursor.Current = Cursors.Default;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = Color.FromArgb(23, 40, 56);
			this.ClientSize = new System.Drawing.Size(w, h);
			this.Controls.Add(this.header);
		
			this.Controls.Add(this.listview);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = true;
			this.Menu = this.mainMenu1;
			this.Name = "MM";
			this.Load += new System.EventHandler(this.MM_Load);
			this.Resize += new System.EventHandler(this.MM_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MM_Closing);
			this.GotFocus += new System.EventHandler(MM_GotFocus);
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Runs on its own thread: Application.Run gives the splash a message loop there until it
        /// closes, so it keeps painting while the other thread downloads.
        /// </summary>
        static public void StartSplash()
        {
            splash = new SplashForm();
            Application.Run(splash);
            Application.DoEvents();
        }
		
        private void update_progressbar(int proc)
        {
            splash.ShowProgress(proc);
        }

        /// <summary>
        /// Invoke runs KillMe on the thread that owns the splash form; clearing the field makes a
        /// second call a no-op.
        /// </summary>
        private void CloseSplash()
        {
            if (splash == null)
                return;
            splash.Invoke(new EventHandler(splash.KillMe));
            splash = null;
        }

        static public void StartAbout()
        {
            about = new AboutForm();
			Application.Run(about);
            Application.DoEvents();
        }

        private void CloseAbout()
        {
            if (about == null)
                return;
            about.Invoke(new EventHandler(about.KillMe));
            about = null;
        }

        static public void StartStacja()
        {
            stacja = new StacjaForm();
            Application.Run(stacja);
            Application.DoEvents();
        }

        private void CloseStacja()
        {
            if (stacja == null)
                return;
            stacja.Invoke(new EventHandler(stacja.KillMe));
            stacja = null;
        }
		
		private void ShowStacja()
		{
			if(stacja == null)
				return;
			
			if(stacja.ishidden == false)
			{
				stacja.Invoke(new EventHandler(stacja.ShowMe));
			}
		}

        public void KillMe(object o, EventArgs e)
        {
            Close();
            Dispose();
        }

        private static SplashForm splash = null;
        private static AboutForm about = null;
        private static StacjaForm stacja = null;
		
		private all_stations allStations;
		public static all_stations allStations_;
		public static int counter = 1;
		
		protected override void OnPaint(PaintEventArgs e)
        {
            if (SystemSettings.ScreenOrientation != angle_org)
            {
                try
                {
                    SystemSettings.ScreenOrientation = angle_org;
                }
                catch (Exception)
                {
                }
            }
			
			// Until go is set, painting does nothing past the orientation check, and
			// OnPaintBackground is empty, so nothing is drawn behind the form.
			if(go == true)
			{
			
				this.Text = "Miasto Muzyki";

				Bitmap bmp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
				Graphics offscreen = Graphics.FromImage(bmp);
				offscreen.Clear(BackColor);
				  
				Graphics g = e.Graphics;
				try
				{
					g.DrawImage(bmp, 0, 0);
					g.Dispose();
					offscreen.Dispose();
					bmp.Dispose();
				}

				catch (Exception)
				{
				}

				this.Location = new Point(0, 0);
				  
				this.ClientSize = new Size(w, h);
				
				// Header and list are stacked below a strip one menu_height tall; with menu_height
				// 26 and h 268 the header spans y 26 to 52 and the list starts at 52 with height
				// 216.
				header.Bounds = new Rectangle(0,menu_height,w,menu_height);
				listview.Bounds = new Rectangle(0,menu_height+menu_height,w,h-menu_height-menu_height);
				
				ColumnHeader ch = new ColumnHeader();
				
				// The column leaves 30 pixels spare on 480-pixel screens and 15 on 240-pixel ones;
				// other sizes keep a new ColumnHeader's width.
				if(w_org == 480 || h_org == 480)
				{
					ch.Width = w-30;
				}
				else if (w_org == 240 || h_org == 240)
				{
					ch.Width = w-15;
				}
				
				// The list is emptied and refilled on every paint, and Clear also removes the
				// column, which is why it is added again.
				listview.Clear();
				listview.BeginUpdate();
				listview.Columns.Add(ch);
				listview.SmallImageList = allStations.station_logos;
				
				for (int i = 0; i < allStations.station_names.Count; i++)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = allStations.station_names[i].ToString();
					listview.Items.Add(lvi);
					// Row i shows image i, which relies on station_logos holding one image per
					// station in the same order as station_names.
					listview.Items[i].ImageIndex = i;
				}

			 	listview.EndUpdate();
				listview.Invalidate();
				  
				listview.Activation = ItemActivation.OneClick;
				  
				gridlines.SetGridLines(this.listview);
            	gridlines.DoubleBuffering(this.listview);

				header.Show();
				listview.Show();
				listview.Focus();

          	}

        }

        private void MM_Resize(object sender, EventArgs e)
        {
            w = Screen.PrimaryScreen.WorkingArea.Width;
            h = Screen.PrimaryScreen.WorkingArea.Height;
            
            w_org = Screen.PrimaryScreen.Bounds.Width;
			h_org = Screen.PrimaryScreen.Bounds.Height;
			
            this.Refresh();
        }

		private void MM_GotFocus(object sender, EventArgs e)
		{
			ShowStacja();
		}



        private void MM_Load(object sender, EventArgs e)
        {
            menu_left.Enabled = false;
        }

        /// <summary>
        /// The first close is cancelled and Application.Exit is posted with BeginInvoke so it runs
        /// after this handler returns; exit then being true lets the next Closing event proceed.
        /// Errors closing child forms are ignored.
        /// </summary>
        private void MM_Closing(object sender, CancelEventArgs e)
        {
			try
			{
				CloseStacja();
				CloseAbout();
			}
			catch(Exception)
			{
			}
			finally
			{
				if(exit == false)	//zamykanie raz, w watku listy
				{
					exit = true;
					e.Cancel = true;
					BeginInvoke(new MethodInvoker(Application.Exit));
				}
			}
        }

        private void listview_ItemActivate(object sender, EventArgs e)
        {
			
			// counter starts at 1, so the first activation brings it to 0 and opens a station
			// form; later ones drive it negative and do nothing until counter is set back so it
			// can reach zero again. An empty selection throws on sic[0] and is swallowed.
			MM.counter -= 1;

			if( MM.counter == 0)
			{
				try
				{
					ListView.SelectedIndexCollection sic;
					sic = listview.SelectedIndices;
					selected_item_index = sic[0];
					selected_item_index_ = sic[0];
					sid = allStations.station_ids[selected_item_index].ToString();
					Thread stacjaThread = new Thread(new ThreadStart(StartStacja));
					stacjaThread.IsBackground = true;
					stacjaThread.Start();
				}
				catch(Exception)
				{
				}
			}
			
        }

        private void menu_right_Click(object sender, EventArgs e)
        {

        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }
		
		private void menu_right_zakoncz_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void menu_right_oprogramie_Click(object sender, EventArgs e)
        {
        	Thread aboutThread = new Thread(new ThreadStart(StartAbout));
        	aboutThread.Start();
        }
        
        /// <summary>
        /// Installs skins once, with mm.png marking the job done. Buttons come from the 480 set
        /// when either screen side is 480, otherwise the 240 set; the background is chosen by exact
        /// resolution in either orientation, so 800x480 takes 480800_mm.png, with 480640 or 240320
        /// as fallbacks. File.Copy without overwrite throws if a target already exists.
        /// </summary>
        private void copy_skins_buttons()
    	{
    		if(!Directory.Exists(@"Application Data/Miasto Muzyki/images/"))
    		{
    			Directory.CreateDirectory(@"Application Data/Miasto Muzyki");
    			Directory.CreateDirectory(@"Application Data/Miasto Muzyki/images");
    		}

    		if(!File.Exists(@"Application Data/Miasto Muzyki/images/mm.png"))
    		{
    			if(worg == 480 || horg == 480)
    			{
					File.Copy(@"Temp/mm_tmp/480/480_brivaro.png", @"Application Data/Miasto Muzyki/images/brivaro.png");
					File.Copy(@"Temp/mm_tmp/480/480_voldec.png", @"Application Data/Miasto Muzyki/images/voldec.png");
					File.Copy(@"Temp/mm_tmp/480/480_voldec_on.png", @"Application Data/Miasto Muzyki/images/voldec_on.png");
					File.Copy(@"Temp/mm_tmp/480/480_volinc.png", @"Application Data/Miasto Muzyki/images/volinc.png");
					File.Copy(@"Temp/mm_tmp/480/480_volinc_on.png", @"Application Data/Miasto Muzyki/images/volinc_on.png");
					File.Copy(@"Temp/mm_tmp/480/480_play.png", @"Application Data/Miasto Muzyki/images/play.png");
					File.Copy(@"Temp/mm_tmp/480/480_play_on.png", @"Application Data/Miasto Muzyki/images/play_on.png");
					File.Copy(@"Temp/mm_tmp/480/480_pause.png", @"Application Data/Miasto Muzyki/images/pause.png");
					File.Copy(@"Temp/mm_tmp/480/480_pause_on.png", @"Application Data/Miasto Muzyki/images/pause_on.png");
	        	}
				else
				{
					File.Copy(@"Temp/mm_tmp/240/240_brivaro.png", @"Application Data/Miasto Muzyki/images/brivaro.png");
					File.Copy(@"Temp/mm_tmp/240/240_voldec.png", @"Application Data/Miasto Muzyki/images/voldec.png");
					File.Copy(@"Temp/mm_tmp/240/240_voldec_on.png", @"Application Data/Miasto Muzyki/images/voldec_on.png");
					File.Copy(@"Temp/mm_tmp/240/240_volinc.png", @"Application Data/Miasto Muzyki/images/volinc.png");
					File.Copy(@"Temp/mm_tmp/240/240_volinc_on.png", @"Application Data/Miasto Muzyki/images/volinc_on.png");
					File.Copy(@"Temp/mm_tmp/240/240_play.png", @"Application Data/Miasto Muzyki/images/play.png");
					File.Copy(@"Temp/mm_tmp/240/240_play_on.png", @"Application Data/Miasto Muzyki/images/play_on.png");
					File.Copy(@"Temp/mm_tmp/240/240_pause.png", @"Application Data/Miasto Muzyki/images/pause.png");
					File.Copy(@"Temp/mm_tmp/240/240_pause_on.png", @"Application Data/Miasto Muzyki/images/pause_on.png");
				}
    			
    			if(worg == 480 && horg == 800 || worg == 800 && horg == 480)
    			{
					File.Copy(@"Temp/mm_tmp/480/480800_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");	
    			}
    			else if(worg == 480 && horg == 640 || worg == 640 && horg == 480)
    			{
    				File.Copy(@"Temp/mm_tmp/480/480640_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");
    			}
    			else if(worg == 240 && horg == 320 || worg == 320 && horg == 240)
    			{
    				File.Copy(@"Temp/mm_tmp/240/240320_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");
    			}
    			else if(worg == 240 && horg == 400 || worg == 400 && horg == 240)
    			{
    				File.Copy(@"Temp/mm_tmp/240/240400_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");
    			}
    			else if(worg == 480 || horg == 480)	//inne ekrany - tlo jak przyciski
    			{
    				File.Copy(@"Temp/mm_tmp/480/480640_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");
    			}
    			else
    			{
    				File.Copy(@"Temp/mm_tmp/240/240320_mm.png", @"Application Data/Miasto Muzyki/images/mm.png");
    			}
    			
    			//usuwanie
    			  			
    			String dir480 = @"Temp/mm_tmp/480/";
    			String dir240 = @"Temp/mm_tmp/240/";
    			String dir = @"Temp/mm_tmp/";
    			
    			// Files go first because Directory.Delete without recursion fails on a non-empty
    			// folder; the two size folders are removed before their parent for the same
    			// reason.
    			foreach(String sFile in Directory.GetFiles(dir480))
		        {
    				File.Delete(sFile);
        		}
    			
    			foreach(String sFile in Directory.GetFiles(dir240))
		        {
    				File.Delete(sFile);
        		}
    			
    			Directory.Delete(dir480);
    			Directory.Delete(dir240);
    			Directory.Delete(dir);
    			
    		}
    		
    	}

    }
}
