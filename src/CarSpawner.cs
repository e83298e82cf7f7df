using UnityEngine;

public class CarSpawner : MonoBehaviour
{
	public GameObject carPrefab;
	public float spawnDistance = 200f;

	// The frame of the overlord's 30 in which this spawner is checked.
	public int workFrame;

	GameObject car;

	void Awake ()
	{
		workFrame = Random.Range(0, 30);
		CarSpawnerOverlord.allOS.Add(this);
	}

	/// <summary>
	/// Puts the car on the road when the truck is near and heading this way, and removes it when the
	/// truck is far.
	/// </summary>
	public void DoCheck (Vector3 player, Vector3 forwards)
	{
		Vector3 offset = transform.position - player;

		if (!car && offset.magnitude < spawnDistance && Vector3.Dot(forwards, offset) > 0)
		{
			car = Instantiate(carPrefab, transform.position, transform.rotation);
		}
		else if (car && offset.magnitude > spawnDistance)
		{
			Destroy(car);
		}
	}
}
