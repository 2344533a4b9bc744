// Stand-in for Miasto Muzyki's station servers: the station list, what each station is
// playing, the station logos and the covers. The program reaches it as its HTTP proxy, so
// it answers by path, whatever the host. Its data (stations.txt) is read when it starts;
// every answer, pictures included, is made from it per request. Each station plays its
// songs in a loop, one after another, from midnight.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace StationServer
{
	public class Station
	{
		public string Id, Name, Url;
		public List<Song> Songs = new List<Song>();
	}

	public class Song
	{
		public string Artist, Title, Album, Year;
		public int Seconds;
	}

	public class Server
	{
		public static readonly string DataFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "stations.txt");

		// what the servers take as "now"
		public Func<DateTime> Clock = () => DateTime.Now;

		public readonly List<Station> Stations = new List<Station>();
		private readonly HttpListener listener = new HttpListener();

		public Server(string dataFile, int port)
		{
			foreach (string line in File.ReadAllLines(dataFile, Encoding.UTF8))
			{
				string[] f = line.Split('|');
				if (f[0] == "station")
					Stations.Add(new Station { Id = f[1], Name = f[2], Url = f[3] });
				else if (f[0] == "song")
					Stations[Stations.Count - 1].Songs.Add(new Song { Artist = f[1], Title = f[2], Album = f[3], Year = f[4], Seconds = int.Parse(f[5]) });
			}
			listener.Prefixes.Add("http://*:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(Answer, context);
			}
		}

		private void Answer(object state)
		{
			HttpListenerContext context = (HttpListenerContext)state;
			Uri url = context.Request.Url;
			string id = context.Request.QueryString["id"];
			string back = "http://" + url.Host + "/pocket/img/";
			byte[] body = null;
			string type = url.AbsolutePath.StartsWith("/pocket/data/") ? "text/xml; charset=utf-8" : "image/png";
			switch (url.AbsolutePath)
			{
				case "/pocket/data/wma_stations.php":
					body = StationList(back + "lista.php?id=");
					break;
				case "/pocket/data/wma_stations_240.php":
					body = StationList(back + "lista_240.php?id=");
					break;
				case "/pocket/data/stations_gramy.php":
					body = Playing(context.Request.QueryString["stationid"], back + "okladka.php");
					break;
				case "/pocket/data/stations_gramy_240.php":
					body = Playing(context.Request.QueryString["stationid"], back + "okladka_240.php");
					break;
				case "/pocket/img/logo2.php":
					body = StationPicture(id, 180, 90);
					break;
				case "/pocket/img/logo.php":
					body = StationPicture(id, 90, 45);
					break;
				case "/pocket/img/lista.php":
					body = StationPicture(id, 100, 79);
					break;
				case "/pocket/img/lista_240.php":
					body = StationPicture(id, 50, 39);
					break;
				case "/pocket/img/okladka.php":
					body = Cover(id, context.Request.QueryString["song"], 150);
					break;
				case "/pocket/img/okladka_240.php":
					body = Cover(id, context.Request.QueryString["song"], 75);
					break;
			}
			try
			{
				if (body == null)
				{
					context.Response.StatusCode = 404;
				}
				else
				{
					context.Response.ContentType = type;
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		private Station Find(string id)
		{
			return Stations.Find(s => s.Id == id);
		}

		private static string Element(string name, string text)
		{
			return "<" + name + ">" + SecurityElement.Escape(text) + "</" + name + ">";
		}

		private byte[] StationList(string logos)
		{
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<stations>\n");
			foreach (Station s in Stations)
				xml.Append("<station id=\"" + s.Id + "\">" + Element("name", s.Name) + Element("url", s.Url) + Element("logo", logos + s.Id) + "</station>\n");
			return Encoding.UTF8.GetBytes(xml.Append("</stations>\n").ToString());
		}

		// eight songs: the two before the one playing now, it, and the five after it
		private byte[] Playing(string id, string covers)
		{
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<station id=\"" + SecurityElement.Escape(id) + "\">\n");
			Station s = Find(id);
			if (s != null)
			{
				int loop = 0;
				foreach (Song song in s.Songs)
					loop += song.Seconds;
				DateTime now = Clock();
				double since_midnight = (now - now.Date).TotalSeconds;
				DateTime start = now.Date.AddSeconds(Math.Floor(since_midnight / loop) * loop);
				int i = 0;
				while (start.AddSeconds(s.Songs[i].Seconds) <= now)
				{
					start = start.AddSeconds(s.Songs[i].Seconds);
					i++;
				}
				for (int k = 0; k < 2; k++)
				{
					i = (i + s.Songs.Count - 1) % s.Songs.Count;
					start = start.AddSeconds(-s.Songs[i].Seconds);
				}
				for (int poz = 1; poz <= 8; poz++)
				{
					Song song = s.Songs[i];
					xml.Append("<poz id=\"" + poz + "\">" + Element("wykonawca", song.Artist) + Element("tytul", song.Title)
						+ Element("plyta", song.Album) + Element("plyta_rok_wydania", song.Year)
						+ Element("okladka", covers + "?id=" + s.Id + "&song=" + i) + Element("start", start.ToString("yyyy-MM-dd HH:mm:ss")) + "</poz>\n");
					start = start.AddSeconds(song.Seconds);
					i = (i + 1) % s.Songs.Count;
				}
			}
			return Encoding.UTF8.GetBytes(xml.Append("</station>\n").ToString());
		}

		private byte[] StationPicture(string id, int width, int height)
		{
			Station s = Find(id);
			return s == null ? null : Picture(s.Name, width, height, Color.FromArgb(180, 40, 40));
		}

		private byte[] Cover(string id, string song, int size)
		{
			Station s = Find(id);
			int i;
			if (s == null || !int.TryParse(song, out i) || i < 0 || i >= s.Songs.Count)
				return null;
			return Picture(s.Songs[i].Album, size, size, Color.FromArgb(60, 90, 140));
		}

		// a flat picture with the text in its middle
		private static byte[] Picture(string text, int width, int height, Color color)
		{
			using (Bitmap bmp = new Bitmap(width, height))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font("DejaVu Sans", height / 6f, FontStyle.Bold, GraphicsUnit.Pixel))
			using (MemoryStream png = new MemoryStream())
			{
				g.Clear(color);
				StringFormat centre = new StringFormat();
				centre.Alignment = StringAlignment.Center;
				centre.LineAlignment = StringAlignment.Center;
				g.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), centre);
				bmp.Save(png, ImageFormat.Png);
				return png.ToArray();
			}
		}
	}

	class Program
	{
		static void Main(string[] args)
		{
			Server server = new Server(Server.DataFile, int.Parse(args[0]));
			server.Start();
			Console.WriteLine("station servers' stand-in on port " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
