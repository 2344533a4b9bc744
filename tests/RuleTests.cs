/*
 * Checks three rules: fill_arr fills eight parallel song lists from the device's server,
 * wykonawca_tytul_text turns those lists into eight screen lines, and the volume plus button stops
 * at 100%. The first and last tests run inside a Device; the middle one builds its form through
 * Lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using SmartDeviceProject1;
using Xunit;
using static MiastoMuzyki.Tests.Device;

namespace MiastoMuzyki.Tests
{
	// The rules the jobs rest on.
	public class RuleTests
	{
		[Fact]
		public void FillArr_ReadsTheEightSongsWithStartTimesAsHourAndMinute()
		{
			using (Device dev = new Device())
			{
				// The clock is set to 10:02, between the third song's 10:01 start and the fourth's
				// 10:03.
				dev.Server.Clock = () => DateTime.Today.AddHours(10).AddSeconds(120);
				stations_details details = new stations_details();
				details.fill_arr("1");
				// The second call replaces the lists rather than appending to them, so each count
				// stays 8.
				details.fill_arr("1");
				Assert.Equal(new[] { "09:58  ", "09:59  ", "10:01  ", "10:03  ", "10:05  ", "10:08  ", "10:09  ", "10:12  " }, details.start_arr.ToArray());
				foreach (ArrayList songs in new[] { details.wykonawca_arr, details.tytul_arr, details.plyta_arr, details.plyta_rok_wydania_arr, details.okladka_arr })
					Assert.Equal(8, songs.Count);
				Assert.Equal("Trio Rynek", details.wykonawca_arr[2]);
				Assert.Equal("1998", details.plyta_rok_wydania_arr[2]);
				Assert.Equal("", details.plyta_rok_wydania_arr[3]);

				// An unknown station id leaves every list empty.
				details.fill_arr("99");
				Assert.Empty(details.wykonawca_arr);
				Assert.Empty(details.start_arr);
			}
		}

		static ArrayList Lines(stations_details details)
		{
			// The form is made without running its constructor, and its finalizer is suppressed so
			// the half-built object is never finalized.
			StacjaForm st = (StacjaForm)FormatterServices.GetUninitializedObject(typeof(StacjaForm));
			GC.SuppressFinalize(st);
			// Only the two private fields the method reads are set: wt gets a fresh list to fill.
			typeof(StacjaForm).GetField("wt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(st, new ArrayList());
			typeof(StacjaForm).GetField("stationDetails", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(st, details);
			Call(st, "wykonawca_tytul_text");
			return Field<ArrayList>(st, "wt");
		}

		[Fact]
		public void WykonawcaTytulText_PadsThreeToEightSongsToEightLines()
		{
			// where the first song of n lands, so that the current one (the third) is where the screen shows it
			Dictionary<int, int> first = new Dictionary<int, int> { { 8, 0 }, { 7, 1 }, { 6, 1 }, { 5, 2 }, { 4, 2 }, { 3, 3 } };
			foreach (KeyValuePair<int, int> n in first)
			{
				stations_details details = new stations_details();
				for (int i = 0; i < n.Key; i++)
				{
					details.wykonawca_arr.Add("A" + i);
					details.tytul_arr.Add("T" + i);
					details.start_arr.Add("10:0" + i + "  ");
				}
				ArrayList wt = Lines(details);
				Assert.Equal(8, wt.Count);
				Assert.Equal("10:00   A0 - T0", wt[n.Value]);
				Assert.Equal("10:02   A2 - T2", wt[n.Value + 2]);
			}

			stations_details odd = new stations_details();
			odd.wykonawca_arr.AddRange(new[] { "", "", "A2" });
			odd.tytul_arr.AddRange(new[] { "", "Sygnał", "T2" });
			odd.start_arr.AddRange(new[] { "10:00  ", "10:01  ", "10:02  " });
			// An empty artist and title give "--", and an empty artist alone gives just the title.
			Assert.Equal(new object[] { "", "", "", "--", "10:01   Sygnał", "10:02   A2 - T2", "", "" }, Lines(odd).ToArray());

			// With two artists against three titles, all eight lines come out empty.
			odd.wykonawca_arr.RemoveAt(2);
			Assert.Equal(new object[] { "", "", "", "", "", "", "", "" }, Lines(odd).ToArray());
		}

		[Fact]
		public void Volume_PlusStopsAtTheTop()
		{
			using (Device dev = new Device())
			{
				dev.Start();
				File.WriteAllText("Application Data/Miasto Muzyki/volume.txt", "92\n");
				StacjaForm st = dev.Open(0);
				// A stored 92 shows as 93%, and one tap goes to 100% and no further.
				Assert.Equal("93%", VolumeText(st));
				dev.Log();
				Tap(Field<System.Windows.Forms.Control>(st, "vol_inc_btn"));
				Assert.Equal("100%", VolumeText(st));
				Assert.Contains("wmp: volume 100\n", dev.Log());
			}
		}
	}
}
