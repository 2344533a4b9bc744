using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using SmartDeviceProject1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiastoMuzyki.Tests
{
	// A fresh device folder with the skins where the installer put them, the station servers'
	// stand-in as the HTTP proxy, and the program started as Program.Main starts it.
	public class Device : IDisposable
	{
		static readonly string here = Path.GetDirectoryName(typeof(Device).Assembly.Location);
		static readonly string log = Path.Combine(Path.GetTempPath(), "mm-stderr-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".log");
		static readonly List<Exception> errors = new List<Exception>();

		[DllImport("libc")] static extern int open(string path, int flags, int mode);
		[DllImport("libc")] static extern int dup2(int oldfd, int newfd);

		// the native stand-ins (player, coredll) write what they are asked to stderr
		static Device()
		{
			// The mode 420 is octal 0644. Stderr of the whole process goes to one log shared by
			// every Device, which is why Log reads on from logMark.
			dup2(open(log, 0x441, 420), 2); // O_WRONLY | O_CREAT | O_APPEND
			// Exceptions on any UI thread are collected here and fail the test in Dispose.
			Application.ThreadException += (s, e) => { lock (errors) errors.Add(e.Exception); };
		}

		public readonly string Folder = Path.Combine(Path.GetTempPath(), "mm-device-" + Guid.NewGuid().ToString("N"));
		public StationServer.Server Server;
		public MM List;
		public Thread Running;
		readonly List<Thread> programs = new List<Thread>();
		readonly List<Form> forms = new List<Form>();
		readonly string cwd = Environment.CurrentDirectory;
		readonly int port;
		long logMark;

		public Device()
		{
			Directory.CreateDirectory(Folder);
			// The program's relative paths, such as "Application Data/...", now resolve inside
			// Folder. The setting is process-wide, which is why test parallelization is disabled.
			Environment.CurrentDirectory = Folder;
			InstallSkins();
			port = FreePort();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
			ServeStations();
			// Statics of MM outlive a Device, so each test resets them.
			MM.counter = 1;
			foreach (string name in new[] { "splash", "about", "stacja" })
				typeof(MM).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
			// Ignores log output written before this device started.
			logMark = new FileInfo(log).Length;
		}

		public void ServeStations()
		{
			Server = new StationServer.Server(StationServer.Server.DataFile, port);
			Server.Start();
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		public void InstallSkins()
		{
			foreach (string f in Directory.GetFiles(Path.Combine(here, "mm_tmp"), "*.png", SearchOption.AllDirectories))
			{
				string to = Path.Combine(Folder, "Temp/mm_tmp", f.Substring(Path.Combine(here, "mm_tmp").Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
		}

		// what the native stand-ins wrote since the last call
		public string Log()
		{
			using (FileStream s = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				s.Position = logMark;
				string text = new StreamReader(s).ReadToEnd();
				logMark = s.Length;
				return text;
			}
		}

		// Program.Main: new MM(), then Application.Run; returns once the list is filled
		public MM Start()
		{
			MM mm = null;
			// Application.Run gets its own thread, so OnUi must marshal onto it with Invoke.
			Thread t = new Thread(() => { mm = new MM(); Application.Run(mm); });
			t.Start();
			programs.Add(Running = t);
			Until(() => mm != null && mm.IsHandleCreated && (bool)OnUi(mm, () => Field<ListView>(mm, "listview").Items.Count > 0));
			forms.Add(mm);
			return List = mm;
		}

		// a tap on the list's station number index
		public StacjaForm Open(int index)
		{
			// The previous form is compared against so that a leftover station screen is not taken
			// as the new one.
			StacjaForm before = Static<StacjaForm>("stacja"), stacja = null;
			Until(() => MM.counter == 1);
			OnUi(List, () =>
			{
				foreach (ListViewItem item in Field<ListView>(List, "listview").Items)
					item.Selected = item.Index == index;
				return Call(List, "listview_ItemActivate", List, EventArgs.Empty);
			});
			// the station screen is up once its Load has started the reload timers
			Until(() => (stacja = Static<StacjaForm>("stacja")) != before && stacja.IsHandleCreated
				&& Field<System.Windows.Forms.Timer>(stacja, "reload_stacja").Enabled);
			forms.Add(stacja);
			return stacja;
		}

		public static T Static<T>(string name)
		{
			return (T)typeof(MM).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		// runs on the control's own thread, as the device would
		public static object OnUi(Control c, Func<object> f)
		{
			return c.Invoke(f);
		}

		// a tap on a control: its Click as a tap raises it
		public static void Tap(Control c)
		{
			// OnClick is protected, so it is reached through reflection.
			OnUi(c, () => Call(c, "OnClick", EventArgs.Empty));
		}

		public static void Click(Form form, string menuItem)
		{
			MenuItem item = Field<MenuItem>(form, menuItem);
			OnUi(form, () => { item.PerformClick(); return null; });
		}

		public static string VolumeText(StacjaForm st)
		{
			return (string)OnUi(st, () => Field<Label>(st, "vol_text").Text);
		}

		public static bool Shown(StacjaForm st, string button)
		{
			return (bool)OnUi(st, () => Field<Control>(st, button).Visible);
		}

		public static void Until(Func<bool> condition)
		{
			// Polls every 50 ms and gives up after 20 s.
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException();
				Thread.Sleep(50);
			}
		}

		// ends what the program left running, as a power-off of the device would
		public void Quit()
		{
			// The about form may be null. Null and disposed forms are skipped below.
			forms.Add(Static<AboutForm>("about"));
			foreach (Form f in forms)
			{
				try
				{
					if (f != null && !f.IsDisposed)
						f.Invoke(new MethodInvoker(f.Dispose));
				}
				catch (Exception)
				{
				}
			}
			foreach (Thread t in programs)
				t.Join(10000);
			forms.Clear();
			programs.Clear();
		}

		public void Dispose()
		{
			Quit();
			Server.Stop();
			Environment.CurrentDirectory = cwd;
			Directory.Delete(Folder, true);
			lock (errors)
			{
				Exception[] seen = errors.ToArray();
				errors.Clear();
				// This assert runs after cleanup, so the folder is deleted even when the test
				// fails.
				Assert.True(seen.Length == 0, string.Join("\n", seen.Select(e => e.ToString())));
			}
		}
	}
}
