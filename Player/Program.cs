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
			int frames = 120;
			if (scene != "main" && scene != "ai" || args.Length > 1 && !int.TryParse(args[1], out frames))
			{
				Console.Error.WriteLine("usage: Player [scene] [frames]; the scenes are main and ai, the frames a whole number");
				return 2;
			}
			SceneManager.AddBuilder("main", () => MainScene.Build());
			SceneManager.AddBuilder("ai", () => AiScene.Build());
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
	/// "tap Button", "type Field text", "slide Slider value", "touch x y", "move x y", "release",
	/// "quit"; after each, the texts that changed on screen are printed.
	/// </summary>
	public static class Input
	{
		static readonly System.Collections.Generic.Dictionary<Text, string> _shown = new System.Collections.Generic.Dictionary<Text, string>();

		static readonly System.Collections.Generic.Dictionary<Fentanor.AI.Controller.AbstractAgentController, string> _places = new System.Collections.Generic.Dictionary<Fentanor.AI.Controller.AbstractAgentController, string>();

		/// <summary>Prints the texts that changed on screen, and where the agents that moved stand.</summary>
		public static void ShowScreen()
		{
			foreach (Fentanor.AI.Controller.AbstractAgentController a in UnityEngine.Object.FindObjectsOfType<Fentanor.AI.Controller.AbstractAgentController>())
			{
				string place = a.transform.position.ToString();
				if (_places.TryGetValue(a, out string old) && old == place) continue;
				_places[a] = place;
				Console.WriteLine("[" + a.name + "] at " + place);
			}
			Text[] shown = UnityEngine.Object.FindObjectsOfType<Text>();
			// A text hidden since is shown again when it comes back.
			foreach (Text t in new System.Collections.Generic.List<Text>(_shown.Keys)) if (Array.IndexOf(shown, t) < 0) _shown.Remove(t);
			foreach (Text t in shown)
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
			string[] a = w.Length > 1 ? w[1].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			try
			{
				switch (w[0])
				{
					case "quit": return false;
					case "frames": PlayerLoop.RunFrames(int.Parse(w[1], CultureInfo.InvariantCulture)); return true;
					case "fps": PlayerLoop.frameTime = 1f / float.Parse(w[1], CultureInfo.InvariantCulture); return true;
					case "tap": Tap(Widget<Button>(w[1])); break;
					case "type": Widget<InputField>(a[0]).text = a.Length > 1 ? a[1] : ""; break;
					case "slide": Slide(Widget<Slider>(a[0]), float.Parse(a[1], CultureInfo.InvariantCulture)); break;
					case "touch": Touch(w[1], TouchPhase.Began); break;
					case "move": Touch(w[1], TouchPhase.Moved); break;
					case "release": Touch(w.Length > 1 ? w[1] : null, TouchPhase.Ended); break;
					default: Console.WriteLine("unknown action: " + w[0]); return true;
				}
			}
			catch (ArgumentException e) { Console.WriteLine(e.Message); return true; }
			catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException) { Console.WriteLine("not understood: " + line.Trim()); return true; }
			PlayerLoop.RunFrame();
			return true;
		}

		/// <summary>A click reaches a button only while it is interactable.</summary>
		static void Tap(Button button)
		{
			if (button.interactable) button.onClick.Invoke();
			else Console.WriteLine(button.name + " is not interactable");
		}

		/// <summary>Drags the slider to a value, then lifts the finger off it.</summary>
		static void Slide(Slider slider, float value)
		{
			slider.value = value;
			foreach (UnityEngine.EventSystems.IPointerUpHandler h in slider.gameObject.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>())
				h.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
		}

		static Vector2 _finger;

		/// <summary>One finger at screen coordinates "x y"; release keeps the last place if none is given.</summary>
		static void Touch(string xy, TouchPhase phase)
		{
			if (xy != null)
			{
				string[] p = xy.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				_finger = new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
			}
			UnityEngine.Input.SetTouch(0, _finger, phase);
		}

		/// <summary>The widget of the object named; a missing object and one without that widget are reported.</summary>
		static T Widget<T>(string name) where T : Component
		{
			GameObject go = GameObject.Find(name);
			if (go == null) throw new ArgumentException("no object named " + name);
			T widget = go.GetComponent<T>();
			if (widget == null) throw new ArgumentException(name + " has no " + typeof(T).Name);
			return widget;
		}
	}
}
