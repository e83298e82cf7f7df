using UnityEngine;

public class CrashSound : MonoBehaviour
{
	bool played = false;
	void OnCollisionEnter(Collision other)
	{
		// Returns only for non-Car hits under 10 impulse, so any Car hit plays, once.
		if (other.gameObject.tag != "Car" && other.impulse.magnitude < 10f)
			return;
		
		if (played) return;


		GetComponent<AudioSource>().Play();
		played = true;
	}
}
