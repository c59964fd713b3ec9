// The host's part of the start: it boots the stand-in engine with the launch script, runs the
// frames, and turns typed lines into input: click NAME, type NAME TEXT, swipe left|right|up|down,
// tilt X Y (the accelerometer), wait SECONDS, show, quit. A click on an object outside the UI is a tap on the screen where it shows.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main()
	{
		Engine.Reset();
		new GameObject("KLaunch").AddComponent<KLaunch>();
		Engine.Run(1f);

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			switch (words[0])
			{
			case "show":
				Console.WriteLine(UICamera.Show());
				break;
			case "wait":
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "click":
				Click(line.Trim().Substring(6).Trim());
				break;
			case "type":
				GameObject input = UICamera.Find(words[1]);
				if (input == null)
					Console.WriteLine("no " + words[1]);
				else
					UICamera.Type(input, words.Length > 2 ? words[2] : string.Empty);
				Engine.Frame();
				break;
			case "swipe":
				Swipe(words[1]);
				break;
			case "tilt":
				// x and y as a phone held in the hand reads them; z stays
				Input.SetAcceleration(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), Input.acceleration.z));
				break;
			case "quit":
				Engine.Reset();
				return 0;
			default:
				Console.WriteLine("unknown: " + line);
				break;
			}
		}
		// quitting destroys every object, as the engine does (OnDisable saves the game)
		Engine.Reset();
		return 0;
	}

	static void Click(string name)
	{
		GameObject go = UICamera.Find(name);
		if (go != null && go.GetComponentInParent<UIRoot>() == null && Camera.main != null)
			Tap(Nearest(go));
		else if (go == null || !UICamera.Click(go))
			Console.WriteLine("no " + name);
		Engine.Frame();
	}

	// Of the active objects outside the UI named as go is, the nearest one in front of the camera:
	// the one a player sees and taps.
	static GameObject Nearest(GameObject go)
	{
		GameObject best = go;
		float bestZ = float.MaxValue;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject other = (GameObject)o;
			float z = Camera.main.WorldToScreenPoint(other.transform.position).z;
			if (other.name == go.name && z > 0f && z < bestZ && other.GetComponentInParent<UIRoot>() == null)
			{
				best = other;
				bestZ = z;
			}
		}
		return best;
	}

	// A finger's tap on the screen where the object shows (the middle of its box, if it has one):
	// press, a frame, release.
	static void Tap(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		Vector3 at = Camera.main.WorldToScreenPoint(box != null ? go.transform.TransformPoint(box.center) : go.transform.position);
		Input.SetMouse(at, true);
		Engine.Frame();
		Input.SetMouse(at, false);
	}

	static void Swipe(string direction)
	{
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 way;
		switch (direction)
		{
		case "left": way = new Vector2(-200, 0); break;
		case "right": way = new Vector2(200, 0); break;
		// a finger's stroke is never quite straight
		case "up": way = new Vector2(10, 200); break;
		case "down": way = new Vector2(10, -200); break;
		default: Console.WriteLine("unknown: swipe " + direction); return;
		}
		Engine.Drag(centre, centre + way);
	}
}
