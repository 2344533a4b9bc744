/*
 * Fetches the station feed as XML, keeps ids, names, stream URLs and logo URLs in parallel lists,
 * and maintains a folder of cached logo PNGs named from the prefix and station id. get_station_ids
 * must run before check_station_ids, which prunes cached files absent from the feed and records
 * indexes of missing logos in new_sids. get_station_details fills station_logos_urls before
 * get_station_logos_url downloads all logos or only missing ones, and get_station_logos_local then
 * builds station_logos in feed order.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;

namespace SmartDeviceProject1
{
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	
    public class all_stations
    {		
		public ArrayList station_names;
		public ArrayList station_urls;

		public ArrayList station_ids;

		public ArrayList station_logos_urls;

		private ArrayList sids;
		private ArrayList new_sids;

        private String url_480 = "http://www.radio-stations.example/pocket/data/wma_stations.php";
        private String url_240 = "http://www.radio-stations.example/pocket/data/wma_stations_240.php";
		private String URLstring = string.Empty;

		public ImageList station_logos; //tutaj sa przechowywane logotypy stacji

		HttpWebRequest wreq;
		HttpWebResponse wresp;
		Stream mystream;

		public string station_name = string.Empty;
		public string station_url = string.Empty;
		public string station_id = string.Empty;
		public string station_logo_url = string.Empty;
		public string file_id = string.Empty;
		private Bitmap bmp;

		private String src = @"Application Data/Miasto Muzyki/station images/";
		private String nofile = @"Application Data/Miasto Muzyki/station images/album.cache";
		private String prefix = "station";

		private int w = Screen.PrimaryScreen.Bounds.Width;
		private int h = Screen.PrimaryScreen.Bounds.Height;

		public all_stations()
		{
			station_names = new ArrayList();
			station_urls = new ArrayList();
			station_ids = new ArrayList();
			sids = new ArrayList();
			new_sids = new ArrayList();
			station_logos_urls = new ArrayList();

			station_logos = new ImageList();

			this.isdownloaded = false;
			this.isthesame = true;

			has_station_details = false;
		}
			
		public bool has_station_details;
		
        public bool get_station_details()
        {
			
            station_names.Clear();
            station_urls.Clear();
            station_ids.Clear();
            station_logos_urls.Clear();
			
			// Feed and logo size follow the full-screen size: either side 480 selects the larger
			// set, 240 the smaller; any other size leaves URLstring as it was, initially empty.
			if(w == 480 || h == 480)
			{
				URLstring = url_480;
				station_logos.ImageSize = new Size(100,79);
			}
			else if (w == 240 || h == 240)
			{
				URLstring = url_240;
				station_logos.ImageSize = new Size(50,39);
			}

            XmlTextReader reader = new XmlTextReader(URLstring);
			
            using (reader)
            while (reader.Read())
            {
                // A self-closing element anywhere ends parsing and empties station_ids.
                if (reader.IsEmptyElement)
                {
                    station_ids.Clear();
                    break;
                }

                if (reader.IsStartElement())
                {
                    if (reader.Name == "station")
                    {
                        station_id = reader.GetAttribute("id");
                        station_ids.Add(station_id);

                        // Reads to the matching end tag, appending each name, url and logo text;
                        // the lists stay aligned by index only if every station has exactly one of
                        // each.
                        while (reader.Read())
                        {
                            if (reader.Name == "name")
                            {
                                station_name = reader.ReadString();	// odczytujemy wartość tagu
                                station_names.Add(station_name);
                            }
                            else if (reader.Name == "url")
                            {
                                station_url = reader.ReadString();
                                station_urls.Add(station_url);
                            }
                            else if (reader.Name == "logo")
                            {
                                station_logo_url = reader.ReadString();
                                station_logos_urls.Add(station_logo_url);
                            }
                            else if (reader.Name == "station" && reader.NodeType == XmlNodeType.EndElement)
							{
								break;
							}
                        }
						
						// Set once any station element is seen, so MM's retry loop stops after the
						// first feed containing a station.
						has_station_details = true;

                    } // if reader.Name=="station"

                } // if reader.IsStartElement

            } // while reader.Read
			
			if(reader != null)
			{
				reader.Close();
			}

			return has_station_details;
			
        } //get_station_details
		
		public bool isthesame;

		public void get_station_ids()
		{
			station_ids.Clear();
			sids.Clear();

			if(w == 480 || h == 480)
			{
				URLstring = url_480;
				station_logos.ImageSize = new Size(100,79);
			}
			else if (w == 240 || h == 240)
			{
				URLstring = url_240;
				station_logos.ImageSize = new Size(50,39);
			}
            
			
			XmlTextReader reader = new XmlTextReader(URLstring);
			
			using (reader)
			while (reader.Read())
			{
				if (reader.IsEmptyElement)
				{
					station_ids.Clear();
					sids.Clear();
					break;
				}

				if (reader.IsStartElement())
				{
					if (reader.Name == "station")
					{
						station_id = reader.GetAttribute("id");
						station_ids.Add(station_id);
						// sids holds the file name each station's cached logo should have, in feed
						// order.
						sids.Add(prefix + station_id + ".png");

						while (reader.Read())
						{
							if (reader.Name == "station" && reader.NodeType == XmlNodeType.EndElement)
							{
								break;
							}
						}
					} // if reader.Name=="station"
				} // if reader.IsStartElement
			} // while reader.Read
			
			if(reader != null)
			{
				reader.Close();
			}
			
		} // get_station_ids
		
		private void download_images(string logoUrl, string stationId)
		{
			// Cleared first so the finally block never closes objects left from an earlier call.
			bmp = null;
			mystream = null;
			wresp = null;

			string plik = prefix + stationId + ".png";
			// Rejects an id that would put directory separators into the name, keeping the file
			// inside src.
			if (Path.GetFileName(plik) != plik)
			{
				return;
			}
			
			// Any failure to fetch, decode or save is ignored, leaving that logo absent from the
			// cache.
			try
			{
				wreq = (HttpWebRequest)WebRequest.Create(logoUrl);
				wreq.AllowWriteStreamBuffering = true;

				wresp = (HttpWebResponse)wreq.GetResponse();

				string nazwa;
				if ((mystream = wresp.GetResponseStream()) != null)
				{
					bmp = new Bitmap(mystream);
					nazwa = src + plik;
					bmp.Save(nazwa, System.Drawing.Imaging.ImageFormat.Png);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (bmp != null)
				{
					bmp.Dispose();
				}
				if (mystream != null)
				{
					mystream.Close();
				}
				if (wresp != null)
				{
					wresp.Close();
				}
			}
		}

		public bool check_station_ids()
		{
			
			new_sids.Clear();
			isthesame = true;
			ArrayList sids_local = new ArrayList();

			// A missing or empty cache sets isthesame false with new_sids empty, which
			// get_station_logos_url treats as download all.
			if (!Directory.Exists(src) || (Directory.GetFiles(src).Length == 0) )
			{
				isthesame = false;   //jesli nie istnieje lub pusty
			}
			else
			{
				//KROK 0. Usuwamy nofile
				if (File.Exists(nofile))
				{
					File.Delete(nofile);
				}

				//KROK 1. Aby znalazly sie takie, ktore zostaly
				sids_local.Clear();

				foreach (String sFile in Directory.GetFiles(src))
				{
					// Element 3 of the split path is the file name only while returned paths keep
					// src's three '/'-separated folder levels.
					string[] temp_splitted = sFile.Split('/');
					sids_local.Add(temp_splitted[3]);
				}

				// Removes every cached file whose name is not in sids, including stray non-logo
				// files.
				for (int k = 0; k < sids_local.Count; k++)
				{
					if (!sids.Contains(sids_local[k].ToString())) //jesli ids nie ma w sids
					{
						if (File.Exists(src + sids_local[k])) { File.Delete(src + sids_local[k]); } //to je tez kasujemy
					}
				}

				//KROK 2. Aby od razu zaczely sie porownywac wzgledem ew. pociagnietych nowosci
				sids_local.Clear();
			
				foreach (String sFile in Directory.GetFiles(src))
				{
					string[] temp_splitted = sFile.Split('/');
					sids_local.Add(temp_splitted[3]);
				}

				// Records index k of each expected file still missing; sids [station5.png,
				// station7.png] with only station5.png on disk gives new_sids ["1"] and isthesame
				// false.
				for (int k = 0; k < sids.Count; k++)
				{
					if (!sids_local.Contains(sids[k].ToString()))
					{
						new_sids.Add(k.ToString());
						isthesame = false;
					}
				}
			}
			return isthesame;
		} //check_station_ids

		public int count;
		public int count_all;
		public float perc_;
		public int perc;

		public void get_station_logos_url() //pobranie i zapisanie loga do lokalnej pamieci
		{
			if (!Directory.Exists(src))
			{
				Directory.CreateDirectory(src);
			}

			if (File.Exists(nofile))
			{
				File.Delete(nofile);
			}

			if (new_sids.Count == 0)
			{
				count = 0;
				count_all = station_logos_urls.Count;

				// Progress runs from 10 to 80 as perc = 10 + 70 * count / count_all, so 5 of 10
				// gives 45.
				for (int k = 0; k < station_ids.Count; k++)
				{
					download_images(station_logos_urls[k].ToString(), station_ids[k].ToString());
					count = count + 1;
					perc_ = ((float)count / (float)count_all);
					perc = (int)(10 + 70 * perc_);
				}
			}
			else
			{
				if (new_sids.Count > 0)
				{
					count_all = station_logos_urls.Count; //alle ilustracje
					int diff; // czyli roznica, a w tym przypadku ilustracje ktorych NIE pobieramy
					diff = new_sids.Count;
					// Counting starts from the logos already cached: with 10 logos and 2 missing,
					// count starts at 8 and the first download gives 10 + 70 * 0.9 = 73.
					count = count_all - diff; //licznik
					
					for (int k = 0; k < new_sids.Count; k++)
					{
						// These indexes come from sids built by get_station_ids but index lists
						// refilled by get_station_details, so both reads must list stations in the
						// same order.
						int j = short.Parse(new_sids[k].ToString());
						download_images(station_logos_urls[j].ToString(), station_ids[j].ToString());
						count = count + 1;
						perc_ = ((float)count / (float)count_all);
						perc = (int)(10 + 70 * perc_);
					}
				}
			}
		} // get_station_logos_url

		public bool isdownloaded;

		public bool get_station_logos_local()
		{
			station_logos.Images.Clear();

			// Walks sids rather than the directory so image i matches station i from
			// get_station_ids.
			foreach (String sfile in sids)
			{
				if (File.Exists(src + sfile))
				{
					using (Bitmap plik = new Bitmap(src + sfile))	//kopia, aby plik nie pozostal zablokowany
					{
						bmp = new Bitmap(plik);
					}
				}
				else
				{
					bmp = new Bitmap(station_logos.ImageSize.Width, station_logos.ImageSize.Height); //nie pobrane - puste, aby indeksy sie zgadzaly
				}
				station_logos.Images.Add(bmp);
			}
			
			isdownloaded = true;

			return isdownloaded;
		}		
    } // end class all_stations
}
