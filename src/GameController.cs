/*
 * Runs a delivery round made of a countdown starting at 120 seconds, a score, and a furniture
 * count that grows with each load. Zones are held in static lists. The arrow is steered to the
 * nearest unused pickup, then to a drop-off zone preferably 100 to 150 units from the truck.
 * StartNewDelivary, DroppedItem and CompleteDropOff adjust time and score. When time runs out,
 * GameOver stops the truck, shows the panel and stores the high score in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	public static GameController instance;

	/// <summary>
	/// Static lists outlive the scene reload done by PlayAgain, so OnDestroy clears them.
	/// </summary>
	public static List<PickupZone> pickupZones = new List<PickupZone>();
	public static List<DropOffZone> dropOffZones = new List<DropOffZone>();

	List<PickupZone> prevPickups = new List<PickupZone>();

	public Arrow mArrow;
	public GameObject circleHighlight;
	public float timeRemaining;
	public int score;
	public int amountOfFurniture;

	public UILabel timeLabel;
	public UILabel scoreLabel;

	public UIGrid timeGrid;
	public UIGrid scoreGrid;
	public GameObject timeAddPrefab;
	public GameObject timeMinusPrefab;
	public GameObject scoreAddPrefab;

	public TweenAlpha ingamePanelTweenAlpha;

	public UISprite timeFillBarSprite;

	public GameObject gameoverPanel;
	public UILabel gameoverScoreLabel;
	public UILabel gameoverHighScoreLabel;



	bool doneGameover = false;

    float minDropOff = 100f;
    float maxDropOff = 150f;

    List<DropOffZone> prevDropOffZones = new List<DropOffZone>();

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		Helper.DelayForFrames(SetArrowToPickup, 5);
        NewGame();
	}

	void Update ()
	{
		timeRemaining -= Time.deltaTime;

		int iTime;
		int iSeconds;
		int iMinutes;
		// Negative time shows as 0:00; 75.4 seconds becomes 75, shown as 1:15.
		iTime = Mathf.FloorToInt(Mathf.Max(timeRemaining, 0));
		iMinutes = Mathf.FloorToInt(iTime / 60f);
		iSeconds = iTime % 60;
		timeLabel.text = iMinutes.ToString() + ":" + iSeconds.ToString("00");

		scoreLabel.text = "£" + score.ToString();


		// The bar is measured against 120 seconds and clamped, so bonus time above that shows a
		// full bar.
		float ratio = Mathf.Clamp01(timeRemaining / 120f);

		timeFillBarSprite.fillAmount = ratio;

		if (timeRemaining <= 0)
		{
			timeRemaining = 0;
			GameOver();
		}
	}

	public void NewGame()
	{
		timeRemaining = 120f;
		score = 0;
		amountOfFurniture = 3;

		prevPickups.Clear();
        prevDropOffZones.Clear();
	}

	void AddPrefabLabelToGrid(GameObject prefab, UIGrid grid, string labelText)
	{
		GameObject t = NGUITools.AddChild (grid.gameObject, prefab);
		if (t.GetComponentInChildren<UILabel>())
		{
			t.GetComponentInChildren<UILabel> ().text = labelText;
		}
		Object.Destroy (t, 2);
		grid.Reposition ();
	}

	public void GameOver()
	{
		// Update calls this every frame once time reaches zero; the flag lets it run once.
		if (doneGameover) return;

		if (ingamePanelTweenAlpha != null)
		{
			ingamePanelTweenAlpha.PlayForward();
		}

		doneGameover = true;
		
		TruckBed.instance.DisableTruckControls ();

		gameoverPanel.SetActive (true);

		gameoverScoreLabel.text = score.ToString();

		// The stored high score under the key "score" is only ever raised.
		if (score > PlayerPrefs.GetInt("score", 0))
		{
			PlayerPrefs.SetInt("score", score);
		}
		gameoverHighScoreLabel.text = PlayerPrefs.GetInt("score", 0).ToString();

		PlayerPrefs.Save();

	}

	public void PlayAgain()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	public void CompleteDropOff (int furnitureRemaining)
	{
		float furniturePercent = (float) furnitureRemaining / amountOfFurniture;

		// This works out to furnitureRemaining squared times 100, truncated: 2 of 3 items left
		// gives 2 * (2 / 3) * 3 * 100 = 400.
		int finalScore = (int) ((furnitureRemaining * furniturePercent * amountOfFurniture) * 100);

		score += finalScore;

		AddPrefabLabelToGrid(scoreAddPrefab, scoreGrid, "+£" + finalScore.ToString());

		amountOfFurniture++;


	}

	public void StartNewDelivary()
	{
		// The integer Range excludes 8, so the result is 60 or 70 seconds.
		int time = Random.Range(6, 8) * 10;
		timeRemaining += time;
		AddPrefabLabelToGrid(timeAddPrefab, timeGrid, "+" + time.ToString() + "s");
	}
	
	public void DroppedItem(bool lastItem = false)
	{
		// The penalty is 2 seconds per item in the load, tripled for the last item: with 4 items,
		// 8 seconds, or 24 for the last one.
		int time = (amountOfFurniture * 2) * (lastItem ? 3 : 1);
		timeRemaining -= time;
		AddPrefabLabelToGrid(timeMinusPrefab, timeGrid, "-" + time.ToString() + "s");
		
		if (lastItem)
		{
			amountOfFurniture++;
		}
	}

	PickupZone GetClosestPickupZone ()
	{
		// Resets the history once it has over 20 entries, or every zone, so old zones can be chosen again.
		if (prevPickups.Count > 20 || prevPickups.Count >= pickupZones.Count)
		{
			prevPickups.Clear();
		}
		
		float closestDistance = Mathf.Infinity;
		
		PickupZone closestPickup = new PickupZone();

		foreach (PickupZone p in pickupZones)
		{
			if (prevPickups.Contains(p)) continue;

			var sqrDistance = (p.transform.position - TruckBed.instance.transform.position).sqrMagnitude;
			// Comparing squared distances keeps the same order as comparing distances, without a
			// square root.
			if (sqrDistance < closestDistance)
			{
				closestPickup = p;
				closestDistance = sqrDistance;
			}	
		}



		prevPickups.Add(closestPickup);
		return closestPickup;
	}

	DropOffZone GetDropOffZone ()
	{
		if(prevDropOffZones.Count > 20 || prevDropOffZones.Count >= dropOffZones.Count)
		{
			prevDropOffZones.Clear();
		}

		float closestDistance = Mathf.Infinity;
		// With no unused zone beyond 100, the first unused one is taken.
		DropOffZone closestDropOff = dropOffZones.Find(p => !prevDropOffZones.Contains(p));

        foreach (DropOffZone p in dropOffZones)
        {
            if (prevDropOffZones.Contains(p)) continue;

            var sqrDistance = (p.transform.position - TruckBed.instance.transform.position).sqrMagnitude;

            // Only unused zones beyond 100 units count. The first one that beats the current best
            // and lies within 150 is returned at once, so list order decides: zones at 120 and
            // then 110 return the one at 120.
            if (sqrDistance < closestDistance && sqrDistance > minDropOff*minDropOff)
            {
                closestDropOff = p;
                closestDistance = sqrDistance;

                if (sqrDistance < maxDropOff * maxDropOff)
                {
                    prevDropOffZones.Add(closestDropOff);
                    return closestDropOff;
                }
            }
        }

        prevDropOffZones.Add(closestDropOff);
        return closestDropOff;

	}

	public void SetArrowToPickup()
	{
		Vector3 vec = GetClosestPickupZone().transform.position;
		mArrow.SetTarget(vec);
		circleHighlight.SetActive(false);
		// The arrow targets the closest pickup, while every pickup's own highlight is turned on
		// and the single circle is hidden.
		SetAllPickupHighlights(true);
	}

	public void SetArrowToDropoff()
	{
		Component closestDrop = GetDropOffZone();
		// Drop-off zones deactivate themselves in Start, so the chosen one is shown here.
		closestDrop.gameObject.SetActive(true);

		Vector3 vec = closestDrop.transform.position;
		mArrow.SetTarget(vec);
		SetCircleHighlightPos(vec);
	}

	public void SetAllPickupHighlights (bool on)
	{
		foreach (PickupZone p in pickupZones)
		{
			p.circleHighlight.SetActive(on);
		}
	}

	public void SetCircleHighlightPos(Vector3 pos)
	{
		pos.y = 0;
		circleHighlight.transform.position = pos;
		circleHighlight.SetActive(true);
	}

    private void OnDestroy()
    {
        pickupZones.Clear();
        dropOffZones.Clear();
    }
}
