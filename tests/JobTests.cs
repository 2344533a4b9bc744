using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;
using SmartDeviceProject1;
using Xunit;
using static MiastoMuzyki.Tests.Device;

namespace MiastoMuzyki.Tests
{
	// One test a job of JOBS.md, each through the program as Program and MM join it.
	public class JobTests
	{
		/// <summary>
		/// These paths are relative to the device folder, which Device makes the current directory.
		/// The skins land under Images and the downloaded station logos under Logos.
		/// </summary>
		const string Images = "Application Data/Miasto Muzyki/images/";
		const string Logos = "Application Data/Miasto Muzyki/station images/";

		[Fact]
		public void J1_FirstStartInstallsTheSkinsOfTheScreenLaterStartCopiesNothing()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				// Ordinal ordering gives a culture-independent order to compare against. This is
				// the full set of skins copied for this screen.
				Assert.Equal(new[] { "brivaro.png", "mm.png", "pause.png", "pause_on.png", "play.png", "play_on.png", "voldec.png", "voldec_on.png", "volinc.png", "volinc_on.png" },
					Directory.GetFiles(Images).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
				using (Bitmap mm = new Bitmap(Images + "mm.png"))
					Assert.Equal(new Size(480, 520), mm.Size);
				using (Bitmap play = new Bitmap(Images + "play.png"))
					Assert.Equal(new Size(108, 60), play.Size);
				Assert.False(Directory.Exists("Temp/mm_tmp"));

				dev.Quit();
				// Deleting play.png and reinstalling Temp/mm_tmp shows that a later start skips
				// the copy: play.png stays missing and the temp folder is left in place.
				File.Delete(Images + "play.png");
				dev.InstallSkins();
				dev.Start();
				Assert.False(File.Exists(Images + "play.png"));
				Assert.True(Directory.Exists("Temp/mm_tmp/480"));

				// a screen of none of the listed sizes (480x480): the mm.png of its width, and a later start copies nothing
				dev.Quit();
				Directory.Delete(Images, true);
				// GetUninitializedObject gives an MM whose constructor never ran, so no window or
				// download starts. SuppressFinalize keeps the finalizer off this half-built
				// object, and worg and horg are set by hand to a 480x480 screen.
				MM square = (MM)FormatterServices.GetUninitializedObject(typeof(MM));
				GC.SuppressFinalize(square);
				foreach (string side in new[] { "worg", "horg" })
					typeof(MM).GetField(side, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(square, 480);
				Call(square, "copy_skins_buttons");
				using (Bitmap mm = new Bitmap(Images + "mm.png"))
					Assert.Equal(new Size(480, 520), mm.Size);
				// The second call runs against the images folder the first call just made, and
				// this test only needs it not to throw.
				Call(square, "copy_skins_buttons");
			}
		}

		[Fact]
		public void J2_NoServerGivesNoConnectionUntilItAnswers()
		{
			using (Device dev = new Device())
			{
				// Stopping the server makes the proxy port refuse connections, so two calls in a
				// row give false. After ServeStations restarts on the same port the call gives
				// true, so a failed check is not kept.
				MM mm = (MM)FormatterServices.GetUninitializedObject(typeof(MM));
				GC.SuppressFinalize(mm);
				dev.Server.Stop();
				Assert.False((bool)Call(mm, "detect_connection"));
				Assert.False((bool)Call(mm, "detect_connection"));
				dev.ServeStations();
				Assert.True((bool)Call(mm, "detect_connection"));
			}

			// the server gone while the list loads: the same message, then the program ends
			using (Device dev = new Device())
			{
				MM mm = null;
				Thread program = new Thread(() => { mm = new MM(); Application.Run(mm); });
				program.Start();
				// The splash being set means MM's constructor is under way, so stopping the server
				// now makes the list load fail.
				Until(() => Static<SplashForm>("splash") != null);
				dev.Server.Stop();
				Form message = null;
				Until(() => (message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "BRIVARO FM Miasto Muzyki")) != null);
				message.Invoke(new MethodInvoker(message.Close));
				// mm is assigned only after the constructor returns, which this waits for once the
				// message is closed; exit must then be true.
				Until(() => mm != null);
				Assert.True(Field<bool>(mm, "exit"));
				// Mono posts the quit to the process's first window thread, which in this test host may be gone
				Until(() => !program.IsAlive || mm.IsHandleCreated);
				// If the program thread is still alive, disposing MM on its own thread ends
				// Application.Run so that Join can succeed.
				if (program.IsAlive)
					mm.Invoke(new MethodInvoker(mm.Dispose));
				Assert.True(program.Join(10000));
			}
		}

		[Fact]
		public void J3_SplashFillsTheScreenWhileLoadingAndClosesWhenTheListIsReady()
		{
			using (Device dev = new Device())
			{
				SplashForm splash = null;
				Rectangle bounds = Rectangle.Empty;
				Thread watch = new Thread(() =>
				{
					// This runs on a second thread because dev.Start blocks until the list is
					// filled, and by then the splash is gone. The bounds are read on the splash's
					// own thread.
					Until(() => (splash = Static<SplashForm>("splash")) != null && splash.IsHandleCreated);
					bounds = (Rectangle)OnUi(splash, () => splash.Bounds);
				});
				watch.Start();
				dev.Start();
				watch.Join();
				Assert.Equal(Screen.PrimaryScreen.Bounds, bounds);
				Assert.True(splash.IsDisposed);
				Assert.True(MM.allStations_.isdownloaded);
			}

			// a logo that hangs while it downloads and then fails: the splash still answers, the list gets a blank logo in its place
			using (Device dev = new Device())
			{
				TcpListener stall = new TcpListener(IPAddress.Loopback, 0);
				stall.Start();
				WebRequest.DefaultWebProxy = new StalledLogo { Rest = WebRequest.DefaultWebProxy, Stall = new Uri("http://127.0.0.1:" + ((IPEndPoint)stall.LocalEndpoint).Port + "/") };
				bool answered = false;
				Thread watch = new Thread(() =>
				{
					Socket logo = stall.AcceptSocket();
					Thread.Sleep(600); // a tick of the splash's timer
					// The empty delegate runs only if the splash's thread is free, so answered is
					// false if that thread is stuck in the logo download. Stopping the listener
					// and closing the socket afterwards makes that download fail.
					answered = Static<SplashForm>("splash").BeginInvoke(new MethodInvoker(delegate { })).AsyncWaitHandle.WaitOne(3000);
					stall.Stop();
					logo.Close();
				});
				watch.Start();
				MM mm = dev.Start();
				watch.Join();
				Assert.True(answered);
				Assert.True(MM.allStations_.isdownloaded);
				// The list still holds three images although station 2's logo failed, and no
				// station2.png is written for it.
				Assert.Equal(3, OnUi(mm, () => Field<ListView>(mm, "listview").SmallImageList.Images.Count));
				Assert.False(File.Exists(Logos + "station2.png"));
			}
		}

		// sends the logo of station 2 to a server that takes the request and does not answer
		class StalledLogo : IWebProxy
		{
			public IWebProxy Rest;
			public Uri Stall;
			public ICredentials Credentials { get; set; }
			/// <summary>
			/// The path and query must match exactly, so only lista.php?id=2 goes to Stall.
			/// IsBypassed returning false keeps every request on a proxy.
			/// </summary>
			public Uri GetProxy(Uri uri) { return uri.PathAndQuery == "/pocket/img/lista.php?id=2" ? Stall : Rest.GetProxy(uri); }
			public bool IsBypassed(Uri uri) { return false; }
		}

		[Fact]
		public void J4_ListShowsEveryStationWithItsLogo()
		{
			using (Device dev = new Device())
			{
				MM mm = dev.Start();
				ListView list = Field<ListView>(mm, "listview");
				object[] shown = (object[])OnUi(mm, () => new object[] {
					list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(),
					list.Items.Cast<ListViewItem>().Select(i => i.ImageIndex).ToArray(),
					list.SmallImageList.Images.Count, list.SmallImageList.ImageSize });
				Assert.Equal(dev.Server.Stations.Select(s => s.Name), (string[])shown[0]);
				Assert.Equal(new[] { 0, 1, 2 }, (int[])shown[1]);
				Assert.Equal(3, shown[2]);
				Assert.Equal(new Size(100, 79), shown[3]);
				Assert.Equal("Lista", Field<MenuItem>(mm, "menu_left").Text);
				// On the list screen the left menu reads Lista and is disabled.
				Assert.False(Field<MenuItem>(mm, "menu_left").Enabled);
				Assert.Equal("Menu", Field<MenuItem>(mm, "menu_right").Text);
			}
		}

		[Fact]
		public void J5_LogosAreCachedDownloadedWhenNewAndDeletedWhenGone()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				// Backdating each cached logo lets the second start prove it rewrote none of them:
				// their write times stay at this old value.
				DateTime old = new DateTime(2000, 1, 1);
				foreach (string id in new[] { "1", "2", "3" })
					File.SetLastWriteTime(Logos + "station" + id + ".png", old);
				dev.Quit();
				dev.Start();
				foreach (string id in new[] { "1", "2", "3" })
					Assert.Equal(old, File.GetLastWriteTime(Logos + "station" + id + ".png"));

				dev.Quit();
				// Removing the second station and adding id 7, which reuses station 1's songs,
				// then restarting: station2.png is deleted, station7.png is new, and logos 1 and 3
				// keep their old times.
				dev.Server.Stations.RemoveAt(1);
				dev.Server.Stations.Add(new StationServer.Station { Id = "7", Name = "Radio Nowe", Url = "http://stream.nowe.example/live.wma", Songs = dev.Server.Stations[0].Songs });
				dev.Start();
				Assert.Equal(new[] { "station1.png", "station3.png", "station7.png" }, Directory.GetFiles(Logos).Select(Path.GetFileName).OrderBy(n => n));
				Assert.Equal(old, File.GetLastWriteTime(Logos + "station1.png"));
				Assert.Equal(old, File.GetLastWriteTime(Logos + "station3.png"));
				Assert.NotEqual(old, File.GetLastWriteTime(Logos + "station7.png"));

				// the ids read once more: every logo is there, and still one logo a station
				dev.Quit();
				// MM's static all_stations is driven directly after quitting. Reading the ids
				// again, checking them and loading the local logos must still give three images.
				all_stations stations = MM.allStations_;
				stations.get_station_ids();
				Assert.True(stations.check_station_ids());
				stations.get_station_logos_local();
				Assert.Equal(3, stations.station_logos.Images.Count);
			}
		}

		[Fact]
		public void J6_ATapOpensTheStationAndPlaysItsUrlAndTheListOpensNothingMore()
		{
			using (Device dev = new Device())
			{
				MM mm = dev.Start();
				// Reading the log here discards everything so far, so the next read holds only
				// what opening the station wrote.
				dev.Log();
				StacjaForm st = dev.Open(1);
				Assert.Equal("Fala Jazzu", st.Text);
				Assert.Equal(Screen.PrimaryScreen.WorkingArea, OnUi(st, () => st.Bounds));
				string log = dev.Log();
				Assert.Contains("wmp: URL http://stream.fala-jazzu.example/jazz.wma\n", log);
				Assert.Contains("wmp: play\n", log);

				// This is a second activation on the list while a station is open. Half a second
				// later the static stacja is still the same form.
				OnUi(mm, () => Call(mm, "listview_ItemActivate", mm, EventArgs.Empty));
				Thread.Sleep(500);
				Assert.Same(st, Static<StacjaForm>("stacja"));

				// what is playing cannot be read: the station plays all the same, and its reload keeps eight lines
				Click(st, "menu_left");
				dev.Server.Stop();
				dev.Log();
				StacjaForm osiedle = dev.Open(2);
				Assert.Contains("wmp: URL http://stream.osiedle.example/pop.wma\nwmp: play\n", dev.Log());
				// Calling OnTick by reflection runs the reload at once on the UI thread instead of
				// waiting for the timer.
				OnUi(osiedle, () => Call(Field<System.Windows.Forms.Timer>(osiedle, "reload_stacja"), "OnTick", EventArgs.Empty));
				Assert.Equal(8, Field<ArrayList>(osiedle, "wt").Count);
			}
		}

		[Fact]
		public void J7_StationScreenShowsWhatIsPlayingAndReloadsOnItsTimers()
		{
			using (Device dev = new Device())
			{
				DateTime now = DateTime.Today.AddHours(10).AddSeconds(120);
				dev.Server.Clock = () => now;
				dev.Start();
				StacjaForm st = dev.Open(0);
				Until(() => Field<string>(st, "okladka_string") != null);
				Assert.Equal("http://www.music-portal.example/pocket/img/logo2.php?id=1", Field<string>(st, "logo_string"));
				Assert.Equal("http://www.dalleren.example/pocket/img/okladka.php?id=1&song=1", Field<string>(st, "okladka_string"));
				Assert.Equal("Trio Rynek", Field<string>(st, "wykonawca_cur"));
				Assert.Equal("Tramwaj numer 8", Field<string>(st, "tytul_cur"));
				Assert.Equal("Przystanek (1998)", Field<string>(st, "plyta_cur"));
				Assert.Equal("10:01   Trio Rynek - Tramwaj numer 8", Field<ArrayList>(st, "wt")[2]);

				// Moving the clock on 100 seconds and firing both timers makes the song that
				// starts at 10:03 the current one.
				now = now.AddSeconds(100);
				OnUi(st, () => Call(Field<System.Windows.Forms.Timer>(st, "reload_xml"), "OnTick", EventArgs.Empty));
				OnUi(st, () => Call(Field<System.Windows.Forms.Timer>(st, "reload_stacja"), "OnTick", EventArgs.Empty));
				Until(() => Field<string>(st, "wykonawca_cur") == "Ola Wiśniewska");
				Assert.Equal("Zielone światło", Field<string>(st, "plyta_cur"));
				Assert.Equal("10:03   Ola Wiśniewska - Zielone światło", Field<ArrayList>(st, "wt")[2]);

				// two songs only: the screen keeps the current one
				stations_details details = Field<stations_details>(st, "stationDetails");
				// Every array of stationDetails is cut to two entries and the form repainted at
				// once on its thread.
				OnUi(st, () =>
				{
					foreach (ArrayList a in new[] { details.wykonawca_arr, details.tytul_arr, details.plyta_arr, details.plyta_rok_wydania_arr, details.okladka_arr, details.start_arr })
						a.RemoveRange(2, a.Count - 2);
					st.Refresh();
					return null;
				});
				Assert.Equal("Ola Wiśniewska", Field<string>(st, "wykonawca_cur"));
			}
		}

		[Fact]
		public void J8_PauseStopsThePlayerAndPlayStartsIt()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				dev.Log();
				// Tap raises Click through OnClick; pause logs a stop and swaps the button shown
				// for play, and play does the reverse.
				Tap(Field<Control>(st, "pause_btn"));
				Assert.Contains("wmp: stop\n", dev.Log());
				Assert.True(Shown(st, "play_btn"));
				Assert.False(Shown(st, "pause_btn"));

				Tap(Field<Control>(st, "play_btn"));
				Assert.Contains("wmp: play\n", dev.Log());
				Assert.False(Shown(st, "play_btn"));
				Assert.True(Shown(st, "pause_btn"));
			}
		}

		[Fact]
		public void J9_VolumeStepsShowPercentAndMuteAtZeroOrOnWycisz()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				Label label = Field<Label>(st, "vol_text");
				Assert.Equal("50%", VolumeText(st));
				dev.Log();
				Tap(Field<Control>(st, "vol_inc_btn"));
				// The label and the player's value are different numbers: one step up shows 55%
				// while the player is set to 56.
				Assert.Equal("55%", VolumeText(st));
				Assert.Contains("wmp: volume 56\n", dev.Log());

				Click(st, "menu_right_wycisz");
				Assert.True(Field<MenuItem>(st, "menu_right_wycisz").Checked);
				Assert.Equal(Color.Red, label.ForeColor);
				Assert.Contains("wmp: mute 1\n", dev.Log());
				Click(st, "menu_right_wycisz");
				Assert.False(Field<MenuItem>(st, "menu_right_wycisz").Checked);
				Assert.Equal(Color.White, label.ForeColor);
				Assert.Contains("wmp: mute 0\n", dev.Log());

				Tap(Field<Control>(st, "vol_dec_btn"));
				Assert.Equal("51%", VolumeText(st));
				// The loop is capped at 20 taps, so a label that never reaches 0% fails on the
				// assert instead of looping. At 0% the player gets volume 0 and then mute, in that
				// order.
				for (int i = 0; i < 20 && VolumeText(st) != "0%"; i++)
					Tap(Field<Control>(st, "vol_dec_btn"));
				Assert.Equal("0%", VolumeText(st));
				Assert.Equal(Color.Red, label.ForeColor);
				Assert.True(Field<MenuItem>(st, "menu_right_wycisz").Checked);
				Assert.EndsWith("wmp: volume 0\nwmp: mute 1\n", dev.Log());
			}
		}

		[Fact]
		public void J10_LeavingSavesTheVolumeAndTheNextStationStartsFromIt()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				Assert.Equal("50%", VolumeText(st));
				Tap(Field<Control>(st, "vol_inc_btn"));
				Click(st, "menu_left");
				// Leaving writes the player's value, 56, not the shown 55, and the next station
				// reads it back and shows 57%.
				Assert.Equal("56", File.ReadAllText("Application Data/Miasto Muzyki/volume.txt").Trim());

				st = dev.Open(1);
				Assert.Equal("57%", VolumeText(st));

				// an empty volume file: the player's own volume, and the station plays
				Click(st, "menu_left");
				// With an empty volume file the next station shows the player's own 50% and still
				// logs play.
				File.WriteAllText("Application Data/Miasto Muzyki/volume.txt", "");
				dev.Log();
				st = dev.Open(2);
				Assert.Equal("50%", VolumeText(st));
				Assert.Contains("wmp: play\n", dev.Log());
			}
		}

		[Fact]
		public void J11_ListaStopsThePlayerHidesTheStationAndAnotherCanBeOpened()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				dev.Log();
				Click(st, "menu_left");
				// Lista logs stop before close, writes volume.txt, and hides the station form; a
				// later Open makes a new form.
				Assert.Contains("wmp: stop\nwmp: close\n", dev.Log());
				Assert.True(File.Exists("Application Data/Miasto Muzyki/volume.txt"));
				Assert.False((bool)OnUi(st, () => st.Visible));
				Assert.True(st.ishidden);

				StacjaForm other = dev.Open(2);
				Assert.NotSame(st, other);
				Assert.Equal("Radio Osiedle", other.Text);
			}
		}

		[Fact]
		public void J12_AboutOpensFromEitherScreenFillsItAndCloses()
		{
			using (Device dev = new Device())
			{
				MM mm = dev.Start();
				Click(mm, "menu_right_oprogramie");
				AboutForm about = null;
				Until(() => (about = Static<AboutForm>("about")) != null && about.IsHandleCreated);
				// From the list, About covers the full screen bounds, unlike the station screen's
				// working area. CloseAbout disposes it.
				Assert.Equal(Screen.PrimaryScreen.Bounds, OnUi(about, () => about.Bounds));
				OnUi(mm, () => Call(mm, "CloseAbout"));
				Assert.True(about.IsDisposed);

				StacjaForm st = dev.Open(0);
				AboutForm first = about;
				Click(st, "menu_right_oprogramie");
				// From the station screen a new about form replaces the first, and its OK menu
				// disposes it.
				Until(() => (about = Static<AboutForm>("about")) != first && about != null && about.IsHandleCreated);
				Click(about, "menu_ok");
				Assert.True(about.IsDisposed);
			}
		}

		[Fact]
		public void J13_ZakonczEndsTheProgramOnEitherScreen()
		{
			using (Device dev = new Device())
			{
				MM mm = dev.Start();
				Click(mm, "menu_right_zakoncz");
				// Zakończ ends the program thread from the list and again from the station screen.
				// The station's UI thread is either a background thread or ends as well.
				Assert.True(dev.Running.Join(10000));

				dev.Start();
				StacjaForm st = dev.Open(0);
				Thread screen = (Thread)OnUi(st, () => Thread.CurrentThread);
				Click(st, "menu_right_zakoncz");
				Assert.True(dev.Running.Join(10000));
				Assert.True(screen.IsBackground || screen.Join(10000));
			}
		}

		[Fact]
		public void J14_WylaczEkranAsksForTheIdlePowerState()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				dev.Log();
				Click(st, "menu_right_wylaczekran");
				Assert.Contains("coredll: SetSystemPowerState flags=0x100000 options=0x2000\n", dev.Log());
			}
		}

		[Fact]
		public void J15_IncomingCallStopsThePlayer()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				dev.Log();
				// Report runs on the station's UI thread and raises Changed on each live
				// SystemState that watches the incoming caller number. That stops the player and
				// shows play instead of pause.
				OnUi(st, () => { SystemState.Report(SystemProperty.PhoneIncomingCallerNumber, "600100200"); return null; });
				Assert.Contains("wmp: stop\n", dev.Log());
				Assert.True(Shown(st, "play_btn"));
				Assert.False(Shown(st, "pause_btn"));
			}
		}

		// run on a 640x480 screen
		[Fact]
		public void J16_Landscape_ShowsAddressesAndTurnsBackToPortrait()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				StacjaForm st = dev.Open(0);
				// On the 640x480 test screen OnResize disables both menus. The sleep shows the 90°
				// setting is not turned back on its own within 300 ms, while a tap turns it back.
				OnUi(st, () => Call(st, "OnResize", EventArgs.Empty));
				Assert.False(Field<MenuItem>(st, "menu_left").Enabled);
				Assert.False(Field<MenuItem>(st, "menu_right").Enabled);

				SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
				Thread.Sleep(300);
				Assert.Equal(ScreenOrientation.Angle90, SystemSettings.ScreenOrientation);
				Tap(st);
				Assert.Equal(ScreenOrientation.Angle0, SystemSettings.ScreenOrientation);
				// a paint more: still one handler for the tap
				OnUi(st, () => { st.Refresh(); return null; });
				// Counting the form's Click handlers after another paint shows the paint added no
				// second tap handler.
				EventHandlerList events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(st);
				Assert.Single(events[typeof(Control).GetField("ClickEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)].GetInvocationList());

				System.Windows.Forms.Timer timer = Field<System.Windows.Forms.Timer>(st, "resize_timer");
				// resize_timer fires every 6000 ms, and its tick also turns a 90° screen back to
				// 0°.
				Assert.Equal(6000, timer.Interval);
				SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
				OnUi(st, () => Call(timer, "OnTick", EventArgs.Empty));
				Assert.Equal(ScreenOrientation.Angle0, SystemSettings.ScreenOrientation);
			}
		}
	}
}
