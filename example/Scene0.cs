// Scene 0 laid out as its scene file would: prefabs under an inactive holder, the city generator with its
// serialized fields, the truck, traffic, and the game controller with its HUD.
using System.Reflection;
using UnityEngine;

public static class Scene0
{
	public static void Build()
	{
		Transform prefabs = new GameObject("prefabs").transform;
		prefabs.gameObject.SetActive(false);

		GameObject car = Make("car", prefabs, "Car");
		car.AddComponent<CrashSound>();
		car.AddComponent<AudioSource>().clip = new AudioClip { name = "crash" };

		GameObject[] tiles = new GameObject[4];
		string[] tileNames = { "straight", "corner", "tjunction", "cross" };
		for (int i = 0; i < tiles.Length; i++)
		{
			tiles[i] = Make(tileNames[i], prefabs);
			CarSpawner spawner = Add<CarSpawner>("spawner", tiles[i].transform);
			spawner.transform.localPosition = new Vector3(10, 0, 0);
			spawner.carPrefab = car;
		}

		GameObject pickup = Make("pickup", prefabs);
		pickup.AddComponent<PickupZone>().circleHighlight = Make("highlight", pickup.transform);
		GameObject dropOff = Make("dropoff", prefabs);
		dropOff.AddComponent<DropOffZone>().dropOffPoint = dropOff.transform;
		foreach (GameObject zone in new[] { pickup, dropOff })
		{
			Collider trigger = zone.AddComponent<Collider>();
			trigger.isTrigger = true;
			trigger.radius = 10;
		}

		GameObject furniture = Make("furniture", prefabs, "Furniture");
		FurnitureCrashSound sound = furniture.AddComponent<FurnitureCrashSound>();
		sound.SoftImpact = new AudioClip { name = "soft" };
		sound.HardImpact = new AudioClip { name = "hard" };
		furniture.AddComponent<AudioSource>();

		GameObject truck = Make("truck", null, "PlayerCar");
		truck.AddComponent<Collider>().radius = 2;
		TruckBed bed = truck.AddComponent<TruckBed>();
		bed.furniturePrefab = furniture;
		bed.truckInput = truck.AddComponent<EVP.VehicleStandardInput>();
		Arrow arrow = Add<Arrow>("arrow", truck.transform);
		arrow.transform.localPosition = new Vector3(0, 3, 0);

		CityGenerator city = Add<CityGenerator>("city");
		for (int i = 0; i < tiles.Length; i++)
		{
			Set(city, new[] { "straightTile", "cornerTile", "tJunctionTile", "crossTile" }[i], tiles[i]);
		}
		Set(city, "vehicle", truck);
		Set(city, "VehicleCamera", Add<EVP.VehicleCameraController>("camera"));
		Set(city, "specialAreaObjects", new[] { pickup, dropOff });

		Add<CarSpawnerOverlord>("traffic");

		GameController game = Add<GameController>("game");
		game.mArrow = arrow;
		game.circleHighlight = new GameObject("circle");
		game.ingamePanelTweenAlpha = Add<TweenAlpha>("hud");
		game.ingamePanelTweenAlpha.enabled = false;
		Transform hud = game.ingamePanelTweenAlpha.transform;
		game.timeLabel = Add<UILabel>("time", hud);
		game.scoreLabel = Add<UILabel>("score", hud);
		game.timeFillBarSprite = Add<UISprite>("bar", hud);
		game.timeGrid = Add<UIGrid>("timeGrid", hud);
		game.scoreGrid = Add<UIGrid>("scoreGrid", hud);
		game.timeAddPrefab = Add<UILabel>("timeAdd", prefabs).gameObject;
		game.timeMinusPrefab = Add<UILabel>("timeMinus", prefabs).gameObject;
		game.scoreAddPrefab = Add<UILabel>("scoreAdd", prefabs).gameObject;
		game.gameoverPanel = new GameObject("gameover");
		game.gameoverPanel.SetActive(false);
		game.gameoverScoreLabel = Add<UILabel>("gameoverScore", game.gameoverPanel.transform);
		game.gameoverHighScoreLabel = Add<UILabel>("gameoverHighScore", game.gameoverPanel.transform);
	}

	static GameObject Make(string name, Transform parent, string tag = "Untagged")
	{
		GameObject made = new GameObject(name) { tag = tag };
		made.transform.parent = parent;
		return made;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	// Fills a private [SerializeField] field, as Unity's serializer does.
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
