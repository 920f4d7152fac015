using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Player.Scenes;

namespace Player
{
	/// <summary>
	/// Starts a scene, runs the player loop for the frames given on the command line, then plays the
	/// input lines read from standard input, one action a line, and quits.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "main";
			int frames = args.Length > 1 ? int.Parse(args[1]) : 120;
			SceneManager.AddBuilder("main", () => MainScene.Build());
			SceneManager.LoadScene(scene);
			PlayerLoop.RunFrames(frames);
			Input.ShowScreen();
			if (Console.IsInputRedirected)
			{
				string line;
				while ((line = Console.ReadLine()) != null && Input.Play(line)) Input.ShowScreen();
			}
			PlayerLoop.Quit();
			return 0;
		}
	}

	/// <summary>
	/// The player's input, one action a line: "frames N", "fps N" (the device's frame rate),
	/// "tap Button", "quit"; after each, the texts that changed on screen are printed.
	/// </summary>
	public static class Input
	{
		static readonly System.Collections.Generic.Dictionary<Text, string> _shown = new System.Collections.Generic.Dictionary<Text, string>();

		public static void ShowScreen()
		{
			foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
			{
				if (_shown.TryGetValue(t, out string old) && old == t.text) continue;
				_shown[t] = t.text;
				Console.WriteLine("[" + t.name + "] " + t.text.TrimEnd().Replace("\n", " | "));
			}
		}

		public static bool Play(string line)
		{
			string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return true;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "quit": return false;
				case "frames": PlayerLoop.RunFrames(int.Parse(w[1], CultureInfo.InvariantCulture)); break;
				case "fps": PlayerLoop.frameTime = 1f / float.Parse(w[1], CultureInfo.InvariantCulture); break;
				case "tap": Find(w[1]).GetComponent<Button>().onClick.Invoke(); PlayerLoop.RunFrame(); break;
				default: Console.WriteLine("unknown action: " + w[0]); break;
			}
			return true;
		}

		static GameObject Find(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null) throw new ArgumentException("no object named " + name);
			return go;
		}
	}
}
