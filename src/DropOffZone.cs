/*
 * Registers in the static list of GameController, hides itself, and reports itself to any TruckBed
 * staying in its trigger.
 */
using UnityEngine;

public class DropOffZone : MonoBehaviour
{
	public Transform dropOffPoint;

	void Start ()
	{
		GameController.dropOffZones.Add(this);
        gameObject.SetActive(false);
	}

	void OnTriggerStay(Collider other)
	{
		if (other.GetComponent<TruckBed>())
		{
			other.GetComponent<TruckBed>().InDropOffZone(this);
		}
	}
}
