using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pizzarian.disp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Pizzarian.util {
	static class FileHandler {
		public const char Terminator = '\0';
		public const int MapDataSize = 57;
		public const int TileDataSize = 2;
		public const int ActorDataSize = 22;

		private const string CONFIG = "config.txt";
		private const string SAVEFOLDER = "savedata/";

		// '\\' becomes '/', and relative paths are taken from the program's folder
		private static string Resolve(string path) {
			return Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
		}

		#region Data files
		public static byte[] OpenFile(string path) {
			try {
				return File.ReadAllBytes(Resolve(path));
			} catch (IOException) {
				return null;
			} catch (UnauthorizedAccessException) {
				return null;
			}
		}

		public static bool FileExists(string path) {
			return File.Exists(Resolve(path));
		}

		// paths in the caller's form ("DATA/obj/NAME.ext"), sorted
		public static string[] GetFilesInFolder(string folder, string extension) {
			folder = folder.Replace('\\', '/');
			string[] files = Directory.GetFiles(Resolve(folder), "*." + extension);
			for (int i = 0; i < files.Length; i++) {
				// The folder is joined without a separator, so it must end in '/'.
				files[i] = folder + Path.GetFileName(files[i]);
			}
			// Ordinal order is the same in every culture, and it puts "save10" before "save2".
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		// big-endian
		public static int ByteToInt(byte a) { return a; }
		/// <summary>
		/// Example: (0x01, 0x02) gives 258.
		/// </summary>
		public static int ByteToInt(byte a, byte b) { return a << 8 | b; }
		public static int ByteToInt(byte a, byte b, byte c) { return a << 16 | b << 8 | c; }

		// two's complement
		public static int ByteToSignedInt(byte a) { return (sbyte)a; }
		/// <summary>
		/// Example: (0xFF, 0xFE) gives -2.
		/// </summary>
		public static int ByteToSignedInt(byte a, byte b) { return (short)(a << 8 | b); }

		// fixed point with three fraction bits
		public static float ByteToFloat(byte a) { return a / 8f; }
		/// <summary>
		/// Example: (0x01, 0x04) gives 260 / 8 = 32.5.
		/// </summary>
		public static float ByteToFloat(byte a, byte b) { return (a << 8 | b) / 8f; }
		#endregion

		#region Configuration
		public static void SaveConfig() {
			List<string> lines = new List<string>();
			lines.Add("color " + TheGame.SCREENCOLOR);
			lines.Add("multiplier " + TheGame.SCREENMULTIPLIER);
			lines.Add("fullscreen " + TheGame.FULLSCREEN);
			lines.Add("numpad " + TheGame.USENUMPAD);
			// Invariant culture keeps the decimal point as '.', matching the parse in LoadConfig.
			lines.Add("music " + MediaHandler.MusicVolume.ToString(CultureInfo.InvariantCulture));
			lines.Add("sound " + MediaHandler.SoundVolume.ToString(CultureInfo.InvariantCulture));
			// without this line the buttons are the defaults
			if (!InputHandler.UsingGamepadDefaults) {
				string buttons = "buttons";
				// Writes F_RIGHT + 1 numbers, the count LoadConfig reads from s[1] onward.
				for (int f = 0; f <= InputHandler.F_RIGHT; f++) { buttons += " " + InputHandler.GetButton(f); }
				lines.Add(buttons);
			}
			File.WriteAllLines(Resolve(CONFIG), lines);
		}

		public static void LoadConfig(bool b) {
			if (!File.Exists(Resolve(CONFIG))) { return; }

			foreach (string line in File.ReadAllLines(Resolve(CONFIG))) {
				// Lines are split on single spaces. An unknown key or an empty line matches no
				// case and is skipped.
				string[] s = line.Split(' ');
				switch (s[0]) {
					case "color": TheGame.SCREENCOLOR = int.Parse(s[1]); break;
					case "multiplier": TheGame.SCREENMULTIPLIER = int.Parse(s[1]); break;
					case "fullscreen": TheGame.FULLSCREEN = bool.Parse(s[1]); break;
					case "numpad": TheGame.USENUMPAD = bool.Parse(s[1]); break;
					case "music": MediaHandler.MusicVolume = float.Parse(s[1], CultureInfo.InvariantCulture); break;
					case "sound": MediaHandler.SoundVolume = float.Parse(s[1], CultureInfo.InvariantCulture); break;
					case "buttons":
						// The line must hold F_RIGHT + 1 numbers after "buttons".
						for (int f = 0; f <= InputHandler.F_RIGHT; f++) { InputHandler.SetButton(f, int.Parse(s[f + 1])); }
						break;
				}
			}

			// the keys OptionsMenu.SetControls(1) sets
			if (TheGame.USENUMPAD) {
				// These keys are set after the file is read, so the loaded "numpad" value decides.
				InputHandler.SetKey(InputHandler.F_UP, Keys.NumPad8);
				InputHandler.SetKey(InputHandler.F_LEFT, Keys.NumPad4);
				InputHandler.SetKey(InputHandler.F_DOWN, Keys.NumPad5);
				InputHandler.SetKey(InputHandler.F_RIGHT, Keys.NumPad6);
				InputHandler.SetKey(InputHandler.F_L, Keys.A);
				InputHandler.SetKey(InputHandler.F_R, Keys.F);
				InputHandler.SetKey(InputHandler.F_JUMP, Keys.S);
				InputHandler.SetKey(InputHandler.F_ACT, Keys.D);
			}
		}
		#endregion

		#region Save files
		// one "key value..." a line; LoadState applies them in this order, so upgrades
		// (whose Buy changes popularity and pizza prices) come before those values,
		// and vehicles (whose Buy/SetPaint... change their options) before the options
		public static bool SaveState(string name) {
			List<string> lines = new List<string>();
			lines.Add("mode " + (int)TheGame.Mode);
			lines.Add("playtime " + TheGame.PLAYTIME);
			// Only GetSaveInfo reads this line; LoadState has no case for "date".
			lines.Add("date " + DataStore.GetCurrentStardate());

			// Only ids 0 to 255 are probed here and in the next two loops.
			for (int id = 0; id < 256; id++) {
				if (DataStore.HaveUpgrade(id)) { lines.Add("upgrade " + id); }
			}
			for (int id = 0; id < 256; id++) {
				Vehicle v = DataStore.GetVehicleByID(id);
				if (v != null) {
					lines.Add("vehicle " + id + " " + v.Available + " " + v.Owned + " " + v.Miles.ToString(CultureInfo.InvariantCulture) + " "
						+ v.Paint.OptionID + " " + v.Engine.OptionID + " " + v.EngineMod.OptionID + " " + v.Weapon.OptionID + " " + v.CurrentDurability);
				}
			}
			for (int id = 0; id < 256; id++) {
				Option o = DataStore.GetOptionByID(id);
				if (o != null) { lines.Add("option " + id + " " + o.Owned + " " + o.Equipped); }
			}
			foreach (KeyValuePair<string, int> item in DataStore.GetInventory()) {
				lines.Add("item " + item.Value + " " + item.Key);
			}

			string values = "values";
			// Always 1024 numbers, the exact count LoadState's "values" case reads back.
			for (int i = 0; i < 1024; i++) { values += " " + DataStore.GetValue(i); }
			lines.Add(values);

			lines.Add("stardate " + DataStore.Stardate);
			lines.Add("currency " + DataStore.GetPlayerCurrency());
			lines.Add("popularity " + DataStore.GetPopularity());
			lines.Add("missiontime " + DataStore.GetMissionTime());
			lines.Add("printingprice " + DataStore.GetPizzaPrintingPrice());
			lines.Add("priceadjust " + DataStore.GetPizzaPriceAdjust());
			lines.Add("PilotLevel " + DataStore.PilotLevel);
			lines.Add("TotalEXP " + DataStore.TotalEXP);
			lines.Add("RemainingSkillPoints " + DataStore.RemainingSkillPoints);
			lines.Add("CloseCallLevel " + DataStore.CloseCallLevel);
			lines.Add("ToTheLimitLevel " + DataStore.ToTheLimitLevel);
			lines.Add("SickMovesLevel " + DataStore.SickMovesLevel);
			lines.Add("TutorialWrong " + DataStore.TutorialWrong);
			lines.Add("TotalMoneyEarned " + DataStore.TotalMoneyEarned);
			lines.Add("TotalCoolness " + DataStore.TotalCoolness);
			lines.Add("TotalDistance " + DataStore.TotalDistance);
			lines.Add("Missions " + DataStore.Missions);
			lines.Add("MissionsCompleted " + DataStore.MissionsCompleted);
			lines.Add("SuccessfulDeliveries " + DataStore.SuccessfulDeliveries);
			lines.Add("TotalDeliveries " + DataStore.TotalDeliveries);
			lines.Add("ItemsUsed " + DataStore.ItemsUsed);
			lines.Add("TimesPulledOver " + DataStore.TimesPulledOver);
			lines.Add("TimesEscaped " + DataStore.TimesEscaped);
			lines.Add("Wrecks " + DataStore.Wrecks);
			lines.Add("WrecksCaused " + DataStore.WrecksCaused);
			lines.Add("TotalLiabilities " + DataStore.TotalLiabilities);
			lines.Add("EnemiesDestroyed " + DataStore.EnemiesDestroyed);
			lines.Add("Sharks " + DataStore.Sharks);
			lines.Add("BestMissionDeliveries " + DataStore.BestMissionDeliveries);
			lines.Add("BestMissionDistance " + DataStore.BestMissionDistance);
			lines.Add("BestMissionLength " + DataStore.BestMissionLength);
			lines.Add("BestRateDeliveries " + DataStore.BestRateDeliveries);
			lines.Add("BestRateTime " + DataStore.BestRateTime);
			lines.Add("DefeatedBigPizza " + DataStore.DefeatedBigPizza);

			try {
				// WriteAllLines does not create folders, so the save folder is made first. Nothing
				// happens if it already exists.
				Directory.CreateDirectory(Resolve(SAVEFOLDER));
				File.WriteAllLines(Resolve(SAVEFOLDER + name), lines);
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}
			return true;
		}

		public static bool LoadState(string name) {
			string[] lines;
			try {
				lines = File.ReadAllLines(Resolve(SAVEFOLDER + name));
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}

			TheGame.LoadingFile = true; // TheGame clears it once the level is loaded
			// These run before any line is applied, so a value the file lacks is left as these two
			// calls set it.
			DataStore.LoadGameData();
			DataStore.ResetGameData();

			foreach (string line in lines) {
				string[] s = line.Split(' ');
				switch (s[0]) {
					case "mode": TheGame.Mode = (TheGame.GameMode)int.Parse(s[1]); break;
					case "playtime": TheGame.PLAYTIME = int.Parse(s[1]); break;
					// The upgrade lines come before popularity and prices in the file, so the
					// values set by Buy are later overwritten by the saved ones.
					case "upgrade": DataStore.GetUpgradeByID(int.Parse(s[1])).Buy(); break;
					case "vehicle":
						Vehicle v = DataStore.GetVehicleByID(int.Parse(s[1]));
						if (bool.Parse(s[2])) { v.OnTheMarket(); } else { v.OffTheMarket(); }
						if (bool.Parse(s[3])) { v.Buy(); } else { v.Sell(); }
						v.Miles = float.Parse(s[4], CultureInfo.InvariantCulture);
						v.ResetTripMeter();
						v.SetPaint(DataStore.GetOptionByID(int.Parse(s[5])));
						v.SetEngine(DataStore.GetOptionByID(int.Parse(s[6])));
						v.SetEngineMod(DataStore.GetOptionByID(int.Parse(s[7])));
						v.SetWeapon(DataStore.GetOptionByID(int.Parse(s[8])));
						v.Repair();
						// Repair first so the damage starts from full. With MaxDurability 100 and
						// a saved 70, this deals 30.
						v.Damage(v.MaxDurability - int.Parse(s[9]));
						break;
					case "option":
						Option o = DataStore.GetOptionByID(int.Parse(s[1]));
						if (bool.Parse(s[2])) { o.Buy(); } else { o.Sell(); }
						if (bool.Parse(s[3])) { o.Equip(); } else { o.Unequip(); }
						break;
					// The item name is the rest of the line after "item", the count and two
					// spaces, so a name with spaces survives. For example, "item 3 Big Pizza" adds
					// 3 of "Big Pizza". This is why SaveState writes the count before the name.
					case "item": DataStore.AddItemToInventory(line.Substring(s[0].Length + s[1].Length + 2), int.Parse(s[1])); break;
					case "values":
						for (int i = 0; i < 1024; i++) { DataStore.SetValue(i, int.Parse(s[i + 1])); }
						break;
					case "stardate": DataStore.Stardate = int.Parse(s[1]); break;
					case "currency": DataStore.SetPlayerCurrency(int.Parse(s[1])); break;
					case "popularity": DataStore.SetPopularity(int.Parse(s[1])); break;
					case "missiontime": DataStore.SetMissionTime(int.Parse(s[1])); break;
					case "printingprice": DataStore.SetPizzaPrintingPrice(int.Parse(s[1])); break;
					case "priceadjust": DataStore.SetPizzaPriceAdjust(int.Parse(s[1])); break;
					case "PilotLevel": DataStore.PilotLevel = int.Parse(s[1]); break;
					case "TotalEXP": DataStore.TotalEXP = int.Parse(s[1]); break;
					case "RemainingSkillPoints": DataStore.RemainingSkillPoints = int.Parse(s[1]); break;
					case "CloseCallLevel": DataStore.CloseCallLevel = int.Parse(s[1]); break;
					case "ToTheLimitLevel": DataStore.ToTheLimitLevel = int.Parse(s[1]); break;
					case "SickMovesLevel": DataStore.SickMovesLevel = int.Parse(s[1]); break;
					case "TutorialWrong": DataStore.TutorialWrong = bool.Parse(s[1]); break;
					case "TotalMoneyEarned": DataStore.TotalMoneyEarned = int.Parse(s[1]); break;
					case "TotalCoolness": DataStore.TotalCoolness = int.Parse(s[1]); break;
					case "TotalDistance": DataStore.TotalDistance = int.Parse(s[1]); break;
					case "Missions": DataStore.Missions = int.Parse(s[1]); break;
					case "MissionsCompleted": DataStore.MissionsCompleted = int.Parse(s[1]); break;
					case "SuccessfulDeliveries": DataStore.SuccessfulDeliveries = int.Parse(s[1]); break;
					case "TotalDeliveries": DataStore.TotalDeliveries = int.Parse(s[1]); break;
					case "ItemsUsed": DataStore.ItemsUsed = int.Parse(s[1]); break;
					case "TimesPulledOver": DataStore.TimesPulledOver = int.Parse(s[1]); break;
					case "TimesEscaped": DataStore.TimesEscaped = int.Parse(s[1]); break;
					case "Wrecks": DataStore.Wrecks = int.Parse(s[1]); break;
					case "WrecksCaused": DataStore.WrecksCaused = int.Parse(s[1]); break;
					case "TotalLiabilities": DataStore.TotalLiabilities = int.Parse(s[1]); break;
					case "EnemiesDestroyed": DataStore.EnemiesDestroyed = int.Parse(s[1]); break;
					case "Sharks": DataStore.Sharks = int.Parse(s[1]); break;
					case "BestMissionDeliveries": DataStore.BestMissionDeliveries = int.Parse(s[1]); break;
					case "BestMissionDistance": DataStore.BestMissionDistance = int.Parse(s[1]); break;
					case "BestMissionLength": DataStore.BestMissionLength = int.Parse(s[1]); break;
					case "BestRateDeliveries": DataStore.BestRateDeliveries = int.Parse(s[1]); break;
					case "BestRateTime": DataStore.BestRateTime = int.Parse(s[1]); break;
					case "DefeatedBigPizza": DataStore.DefeatedBigPizza = bool.Parse(s[1]); break;
				}
			}

			// The level load is requested only after every line has been applied.
			TheGame.RequestLevelLoad("Map");
			return true;
		}

		public static FileInfoBox GetSaveInfo(string name) {
			// When there is no file, mode -1 and "No Data" stand in for the save's details.
			if (!File.Exists(Resolve(SAVEFOLDER + name))) { return new FileInfoBox("No Data", "", 0, -1, Point.Zero); }

			int playtime = 0, currency = 0, mode = 0;
			string date = "";
			foreach (string line in File.ReadAllLines(Resolve(SAVEFOLDER + name))) {
				string[] s = line.Split(' ');
				switch (s[0]) {
					case "playtime": playtime = int.Parse(s[1]); break;
					case "date": date = s[1]; break;
					case "currency": currency = int.Parse(s[1]); break;
					case "mode": mode = int.Parse(s[1]); break;
				}
			}

			// as PizzariaMenu.OpenData shows it
			string ptime = playtime / 230400 + ":" + (playtime / 3840 % 60).ToString("00");
			return new FileInfoBox(ptime, date, currency, mode, Point.Zero);
		}

		public static bool SaveFilesExist() {
			// Only files whose names start with "save" count; other files in the folder are
			// ignored.
			return Directory.Exists(Resolve(SAVEFOLDER)) && Directory.GetFiles(Resolve(SAVEFOLDER), "save*").Length > 0;
		}
		#endregion
	}
}
