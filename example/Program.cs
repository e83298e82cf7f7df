// The start: loads scene 0, prints the city, then plays the engine's and the player's part for each
// command read from standard input, at 30 frames a second, and prints the HUD after each.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	const float frame = 1 / 30f;
	const float speed = 20f;
	const int tileSize = 45;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		Console.WriteLine(Map());
		Console.WriteLine(Hud());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float value = words.Length > 1 ? float.Parse(words[1]) : 0;
			switch (words.FirstOrDefault())
			{
				case "drive": Run(value, true); break;
				case "wait": Run(value, false); break;
				case "drop": Drop(); break;
				case "crash": Crash(value); break;
				case "again": GameController.instance.PlayAgain(); Loaded(); Console.WriteLine(Map()); break;
				case "generate": Generate(); Console.WriteLine(Map()); break;
				default: Console.WriteLine("commands: drive S, wait S, drop, crash I, again, generate"); continue;
			}
			Console.WriteLine(Hud());
		}
	}

	public static void Start(int seed)
	{
		UnityEngine.Random.InitState(seed);
		SceneManager.builders[0] = Scene0.Build;
		SceneManager.LoadScene(0);
		Loaded();
	}

	// The scene's first frames take no game time: the city is laid, and five frames on the arrow is set
	// and turns to its target the frame after.
	public static void Loaded()
	{
		for (int i = 0; i < 7; i++)
		{
			Engine.Frame(0);
		}
	}

	// Seconds of frames; driving turns the truck along the arrow while its input component is enabled.
	public static void Run(float seconds, bool drive)
	{
		Transform truck = TruckBed.instance.transform;
		for (int i = 0; i < Math.Round(seconds / frame); i++)
		{
			if (drive && TruckBed.instance.truckInput.enabled)
			{
				truck.rotation = GameController.instance.mArrow.transform.rotation;
				truck.position += truck.forward * (speed * frame);
			}
			Engine.Frame(frame);
		}
	}

	public static Transform[] Pieces()
	{
		Transform bed = TruckBed.instance.transform;
		return Enumerable.Range(0, bed.childCount).Select(bed.GetChild).Where(c => c.gameObject.tag == "Furniture").ToArray();
	}

	// One piece falls off behind the truck.
	public static void Drop()
	{
		foreach (Transform piece in Pieces().Take(1))
		{
			piece.parent = null;
			piece.position -= TruckBed.instance.transform.forward * 10;
		}
		Engine.Frame(frame);
	}

	// The truck hits the nearest car, and the pieces on its bed knock together.
	public static void Crash(float impulse)
	{
		GameObject truck = TruckBed.instance.gameObject;
		Vector3 push = new Vector3(impulse, 0, 0);
		GameObject car = GameObject.FindGameObjectsWithTag("Car").OrderBy(c => (c.transform.position - truck.transform.position).magnitude).FirstOrDefault();
		car?.SendMessage("OnCollisionEnter", new Collision(truck, push));
		Transform[] pieces = Pieces();
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].gameObject.SendMessage("OnCollisionEnter", new Collision(pieces[(i + 1) % pieces.Length].gameObject, push));
		}
		Engine.Frame(frame);
	}

	// The editor's context menu item "Generate!".
	public static void Generate()
	{
		typeof(CityGenerator).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == "Generate!").Invoke(CityGenerator.Instance, null);
	}

	// One character a cell, north at the top: road tiles - | L T +, pickup P, drop-off D, truck @.
	public static string Map()
	{
		char[,] cells = new char[64, 64];
		foreach (Transform child in Enumerable.Range(0, CityGenerator.Instance.transform.childCount).Select(CityGenerator.Instance.transform.GetChild))
		{
			int kind = Array.IndexOf(new[] { "straight", "corner", "tjunction", "cross", "pickup", "dropoff" }, child.gameObject.name);
			char symbol = kind == 0 && child.rotation.eulerAngles.y == 90 ? '|' : "-LT+PD"[kind];
			(int x, int y) = Cell(child.position);
			cells[x, y] = symbol;
		}
		(int truckX, int truckY) = Cell(TruckBed.instance.transform.position);
		cells[truckX, truckY] = '@';
		return string.Join("\n", Enumerable.Range(0, 64).Reverse().Select(y => new string(Enumerable.Range(0, 64).Select(x => cells[x, y] == 0 ? '.' : cells[x, y]).ToArray())));
	}

	public static (int, int) Cell(Vector3 position)
	{
		return ((int)Math.Round(position.x / tileSize), (int)Math.Round(position.z / tileSize));
	}

	public static string Hud()
	{
		GameController game = GameController.instance;
		string hud = $"time {game.timeLabel.text}  score {game.scoreLabel.text}  bar {game.timeFillBarSprite.fillAmount:F2}  grid [{Labels(game.timeGrid)}] [{Labels(game.scoreGrid)}]  bed {Pieces().Length}  truck {TruckBed.instance.transform.position}  arrow {game.mArrow.transform.rotation.eulerAngles.y:F0}  cars {GameObject.FindGameObjectsWithTag("Car").Length}";
		if (game.gameoverPanel.activeSelf)
		{
			hud += $"  GAME OVER score {game.gameoverScoreLabel.text} high score {game.gameoverHighScoreLabel.text}";
		}
		return hud;
	}

	public static string Labels(UIGrid grid)
	{
		return string.Join(" ", Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).GetComponent<UILabel>().text));
	}
}
