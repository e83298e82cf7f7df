using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	static GameController Game => GameController.instance;
	static Transform Truck => TruckBed.instance.transform;
	static GameObject[] Cars => GameObject.FindGameObjectsWithTag("Car");
	static bool Loaded() => Program.Pieces().Length > 0;

	static int DriveUntil(Func<bool> done)
	{
		int seconds = 0;
		for (; seconds < 200 && !done(); seconds++)
			Program.Run(1, true);
		Assert.True(done());
		return seconds;
	}

	// What the stand-in speakers play while the action runs.
	static string[] Sounds(Action act)
	{
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		act();
		Console.SetOut(console);
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	static object Private(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(target) ?? target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
	static bool ArrowPointsAt(Component target)
	{
		Vector3 to = target.transform.position - Truck.position;
		return Math.Abs(Math.IEEERemainder(Game.mArrow.transform.rotation.eulerAngles.y - Math.Atan2(to.x, to.z) * 180 / Math.PI, 360)) < 0.5;
	}

	// The roads out of each tile at rotation 0, one tile long: south, west, north, east.
	static readonly Vector3 S = new Vector3(0, 0, -45), W = new Vector3(-45, 0, 0), N = new Vector3(0, 0, 45), E = new Vector3(45, 0, 0);
	static readonly Dictionary<string, Vector3[]> roads = new Dictionary<string, Vector3[]>
	{
		["straight"] = new[] { W, E }, ["corner"] = new[] { W, N }, ["tjunction"] = new[] { S, W, N }, ["cross"] = new[] { S, W, N, E },
	};

	static IEnumerable<(int, int)> Around(Transform tile, IEnumerable<Vector3> roads) => roads.Select(d => Program.Cell(tile.position + d));

	// Seed 48 leaves a city block with no street.
	[Fact(Timeout = 20000)]
	public async System.Threading.Tasks.Task CityIsConnectedAndTiledWithSitesOutsideTheTrucksBlock()
	{
		await System.Threading.Tasks.Task.Run(() => Program.Start(48));
		for (int generation = 0; generation < 2; generation++)
		{
			bool[,] street = (bool[,])Private(CityGenerator.Instance, "matrix");
			var cells = (from x in Enumerable.Range(0, 64) from y in Enumerable.Range(0, 64) where street[x, y] select (x, y)).ToList();
			Transform[] children = Enumerable.Range(0, CityGenerator.Instance.transform.childCount).Select(CityGenerator.Instance.transform.GetChild).ToArray();
			var tiles = children.Where(c => roads.ContainsKey(c.gameObject.name)).ToDictionary(c => Program.Cell(c.position));
			Assert.Equal(cells, tiles.Keys.OrderBy(c => c));
			foreach (Transform tile in tiles.Values)
				Assert.Equal(Around(tile, new[] { S, W, N, E }).Where(cells.Contains).OrderBy(c => c), Around(tile, roads[tile.gameObject.name].Select(d => tile.rotation * d)).OrderBy(c => c));
			Assert.Equal(32, children.Count(c => c.GetComponent<PickupZone>() || c.GetComponent<DropOffZone>()));
			Assert.Equal(cells[0], Program.Cell(Truck.position));
			(int, int) block((int x, int y) c) => (c.x / 16, c.y / 16);
			Assert.DoesNotContain(block(cells[0]), children.Where(c => !roads.ContainsKey(c.gameObject.name)).Select(c => block(Program.Cell(c.position))));
			var reached = new HashSet<(int, int)> { cells[0] };
			for (int added = 1; added > 0;)
				added = tiles.Count(t => !reached.Contains(t.Key) && Around(t.Value, new[] { S, W, N, E }).Any(reached.Contains) && reached.Add(t.Key));
			Assert.Equal(cells.Count, reached.Count);
			if (generation == 0)
				Program.Generate();
		}
	}

	[Fact]
	public void CarsStandAheadOfTheNearTruckAndGoWhenItIsFar()
	{
		Program.Start(5);
		Program.Run(1, false);
		Assert.NotEmpty(Cars);
		foreach (CarSpawner spawner in CarSpawnerOverlord.allOS)
		{
			Vector3 offset = spawner.transform.position - Truck.position;
			bool wanted = offset.magnitude < spawner.spawnDistance && Vector3.Dot(Truck.forward, offset) > 0;
			Assert.Equal(wanted, Cars.Any(c => c.transform.position == spawner.transform.position));
		}
		Truck.position += new Vector3(10000, 0, 0);
		Program.Run(1.1f, false);
		Assert.Empty(Cars);
	}

	[Fact]
	public void EachSpawnerIsCheckedInItsWorkFrame()
	{
		Program.Start(5);
		int spawned = 0;
		for (int i = 0; i < 30; i++)
		{
			GameObject[] before = Cars;
			Engine.Frame(1 / 30f);
			foreach (GameObject car in Cars.Except(before))
			{
				Assert.Equal(Time.frameCount % 30, CarSpawnerOverlord.allOS.Single(s => s.transform.position == car.transform.position).workFrame);
				spawned++;
			}
		}
		Assert.True(spawned > 1);
	}

	[Fact]
	public void CarCrashSoundsForCarsAndFromImpulseTen()
	{
		Program.Start(5);
		Program.Run(1, false);
		Assert.Empty(Sounds(() => Program.Crash(9)));
		Assert.Equal(new[] { "sound: car plays crash" }, Sounds(() => Program.Crash(10)));
		Assert.Equal(new[] { "sound: car plays crash" }, Sounds(() => Cars[0].SendMessage("OnCollisionEnter", new Collision(Cars[1], new Vector3(1, 0, 0)))));
	}

	[Fact]
	public void FurnitureKnocksSoftUnderTenHardFromTen()
	{
		Program.Start(5);
		DriveUntil(Loaded);
		Assert.Equal(Enumerable.Repeat("sound: furniture plays soft", 3), Sounds(() => Program.Crash(9)));
		Assert.Equal(Enumerable.Repeat("sound: furniture plays hard", 3), Sounds(() => Program.Crash(10)).Skip(1));
		Assert.Empty(Sounds(() => Program.Pieces()[0].gameObject.SendMessage("OnCollisionEnter", new Collision(Cars[0], new Vector3(20, 0, 0)))));
	}

	[Fact]
	public void PickupLoadsTheEmptyTruckAndShowsADropOff()
	{
		Program.Start(5);
		Assert.True(ArrowPointsAt(GameController.pickupZones.OrderBy(p => (p.transform.position - Truck.position).magnitude).First()));
		Assert.All(GameController.pickupZones, p => Assert.True(p.circleHighlight.activeSelf));
		int seconds = DriveUntil(Loaded);
		Assert.Equal(3, Program.Pieces().Length);
		Assert.Contains(Program.Labels(Game.timeGrid), new[] { "+60s", "+70s" });
		Assert.Equal(120 - seconds + int.Parse(Program.Labels(Game.timeGrid).Trim('+', 's')), Game.timeRemaining, 0.05);
		Assert.All(GameController.pickupZones, p => Assert.False(p.circleHighlight.activeSelf));
		DropOffZone shown = GameController.dropOffZones.Single(z => z.gameObject.activeSelf);
		Assert.True(ArrowPointsAt(shown));
		Assert.Equal(shown.transform.position, Game.circleHighlight.transform.position);
	}

	[Fact]
	public void DropOffScoresAndAddsAPieceNextTime()
	{
		Program.Start(5);
		DriveUntil(Loaded);
		DropOffZone shown = GameController.dropOffZones.Single(z => z.gameObject.activeSelf);
		DriveUntil(() => !Loaded());
		Assert.Equal(900, Game.score);
		Assert.Equal("+£900", Program.Labels(Game.scoreGrid));
		Assert.False(shown.gameObject.activeSelf);
		Assert.Contains(GameController.pickupZones, ArrowPointsAt);
		DriveUntil(Loaded);
		Assert.Equal(4, Program.Pieces().Length);
	}

	[Fact]
	public void FallenPiecesCostTime()
	{
		Program.Start(5);
		DriveUntil(Loaded);
		Program.Run(2.1f, false);
		float time = Game.timeRemaining;
		Program.Drop();
		Assert.Equal(time - 6 - 1 / 30f, Game.timeRemaining, 0.001);
		Assert.Equal("-6s", Program.Labels(Game.timeGrid));
		Program.Drop();
		Program.Drop();
		Assert.Equal("-6s -6s -18s", Program.Labels(Game.timeGrid));
		Assert.Empty(Program.Pieces());
		Assert.False(Game.circleHighlight.activeSelf);
		Assert.Contains(GameController.pickupZones, ArrowPointsAt);
	}

	[Fact]
	public void HudShowsTimeScoreAndBar()
	{
		Program.Start(5);
		Game.timeRemaining = 65.5f;
		Game.score = 1234;
		Engine.Frame(0);
		Assert.Equal(("1:05", "£1234", 65.5f / 120), (Game.timeLabel.text, Game.scoreLabel.text, Game.timeFillBarSprite.fillAmount));
		Game.StartNewDelivary();
		Program.Run(1.9f, false);
		Assert.Equal(1f, Game.timeFillBarSprite.fillAmount);
		Assert.NotEmpty(Program.Labels(Game.timeGrid));
		Program.Run(0.2f, false);
		Assert.Empty(Program.Labels(Game.timeGrid));
	}

	[Fact]
	public void GameOverKeepsTheHighScore()
	{
		PlayerPrefs.SetInt("score", 500);
		foreach (int score in new[] { 900, 400 })
		{
			Program.Start(5);
			Game.score = score;
			Game.timeRemaining = 1;
			Program.Run(2.1f, false);
			Assert.True(Game.gameoverPanel.activeSelf);
			Assert.Equal((score.ToString(), "900"), (Game.gameoverScoreLabel.text, Game.gameoverHighScoreLabel.text));
			Assert.Equal(0f, Game.ingamePanelTweenAlpha.value);
			Vector3 at = Truck.position;
			Program.Run(1, true);
			Assert.Equal(at, Truck.position);
		}
		Assert.Equal("score=900", File.ReadAllText("PlayerPrefs.txt").Trim());
	}

	[Fact]
	public void PlayAgainStartsANewCityAndGame()
	{
		Program.Start(5);
		Game.timeRemaining = 0.5f;
		Program.Run(1, false);
		Assert.True(Game.gameoverPanel.activeSelf);
		string map = Program.Map();
		Component[] Registered() => GameController.pickupZones.Concat<Component>(GameController.dropOffZones).Concat(CarSpawnerOverlord.allOS).ToArray();
		Component[] old = Registered();
		Game.PlayAgain();
		Program.Loaded();
		Assert.NotEqual(map, Program.Map());
		Assert.Equal(("2:00", 0, false), (Game.timeLabel.text, Game.score, Game.gameoverPanel.activeSelf));
		Assert.NotEmpty(GameController.pickupZones);
		Assert.NotEmpty(CarSpawnerOverlord.allOS);
		Assert.Empty(old.Intersect(Registered()));
	}

	[Fact]
	public void DropOffChoiceAndPickupHistory()
	{
		Program.Start(5);
		Game.NewGame();
		Truck.position = Vector3.zero;
		T Zone<T>(int distance) where T : Component, new()
		{
			T zone = new GameObject().AddComponent<T>();
			zone.transform.position = new Vector3(distance, 0, 0);
			return zone;
		}
		float Chosen(string method) => ((Component)Private(Game, method)).transform.position.x;
		GameController.dropOffZones.Clear();
		GameController.dropOffZones.AddRange(new[] { 50, 200, 130, 120 }.Select(Zone<DropOffZone>));
		Assert.Equal(130, Chosen("GetDropOffZone"));
		GameController.dropOffZones.RemoveRange(2, 2);
		GameController.dropOffZones.Add(Zone<DropOffZone>(180));
		Assert.Equal(180, Chosen("GetDropOffZone"));
		Assert.Equal(200, Chosen("GetDropOffZone"));
		// None unused lies beyond 100: the first unused is taken; then every zone is used and the history starts again.
		GameController.dropOffZones.Add(Zone<DropOffZone>(60));
		Assert.Equal(50, Chosen("GetDropOffZone"));
		Assert.Equal(180, Chosen("GetDropOffZone"));

		GameController.pickupZones.Clear();
		GameController.pickupZones.AddRange(Enumerable.Range(1, 22).Select(d => Zone<PickupZone>(d)));
		for (int call = 1; call <= 21; call++)
			Assert.Equal(call, Chosen("GetClosestPickupZone"));
		Assert.Equal(1, Chosen("GetClosestPickupZone"));
		GameController.pickupZones.RemoveRange(2, 20);
		Assert.Equal(2, Chosen("GetClosestPickupZone"));
		Assert.Equal(1, Chosen("GetClosestPickupZone"));
	}
}
