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
			if (Console.IsInputRedirected)
			{
				string line;
				while ((line = Console.ReadLine()) != null && Input.Play(line)) { }
			}
			PlayerLoop.Quit();
			return 0;
		}
	}

	/// <summary>
	/// The player's input, one action a line: "frames N", "tap Button", "quit".
	/// </summary>
	public static class Input
	{
		public static bool Play(string line)
		{
			string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return true;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "quit": return false;
				case "frames": PlayerLoop.RunFrames(int.Parse(w[1], CultureInfo.InvariantCulture)); break;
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
