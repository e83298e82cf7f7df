using UnityEngine;

public class PickupZone : MonoBehaviour
{
	public GameObject circleHighlight;

	/// <summary>
	/// Registers with GameController and stays shown.
	/// </summary>
	void Start ()
	{
		GameController.pickupZones.Add(this);
	}

	void OnTriggerStay(Collider other)
	{
		if (other.GetComponent<TruckBed>())
		{
			other.GetComponent<TruckBed>().InPickupZone(this);
		}
	}
}
