using UnityEngine;
using System.Collections.Generic;

public class TruckBed : MonoBehaviour
{
	public static TruckBed instance;

	public GameObject furniturePrefab;
	public EVP.VehicleStandardInput truckInput;

	// A piece farther than this from the bed has fallen off.
	public float fallenOffDistance = 5f;

	List<GameObject> pieces = new List<GameObject>();

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// An empty truck in a pickup zone is loaded and sent to a drop-off.
	/// </summary>
	public void InPickupZone (PickupZone zone)
	{
		if (pieces.Count > 0) return;

		for (int i = 0; i < GameController.instance.amountOfFurniture; i++)
		{
			pieces.Add(Instantiate(furniturePrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity, transform));
		}
		GameController.instance.StartNewDelivary();
		GameController.instance.SetAllPickupHighlights(false);
		GameController.instance.SetArrowToDropoff();
	}

	/// <summary>
	/// A loaded truck in the shown drop-off zone delivers what is left on the bed.
	/// </summary>
	public void InDropOffZone (DropOffZone zone)
	{
		if (pieces.Count == 0) return;

		GameController.instance.CompleteDropOff(pieces.Count);
		foreach (GameObject piece in pieces)
		{
			Destroy(piece);
		}
		pieces.Clear();
		zone.gameObject.SetActive(false);
		GameController.instance.SetArrowToPickup();
	}

	void Update ()
	{
		for (int i = pieces.Count - 1; i >= 0; i--)
		{
			if ((pieces[i].transform.position - transform.position).magnitude > fallenOffDistance)
			{
				pieces.RemoveAt(i);
				GameController.instance.DroppedItem(pieces.Count == 0);

				if (pieces.Count == 0)
				{
					GameController.instance.SetArrowToPickup();
				}
			}
		}
	}

	public void DisableTruckControls ()
	{
		truckInput.enabled = false;
	}
}
