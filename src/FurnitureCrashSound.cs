/*
 * Plays the soft clip for furniture, PlayerCar or Player hits with an impulse below 10, and the
 * hard clip otherwise; other hits are ignored.
 */
using UnityEngine;

public class FurnitureCrashSound : MonoBehaviour
{
	public AudioClip SoftImpact;
	public AudioClip HardImpact;
	
	void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag != "Furniture" && other.gameObject.tag != "PlayerCar" && other.gameObject.tag != "Player")
			return;
		
		if (other.impulse.magnitude < 10f)
		{
			GetComponent<AudioSource>().clip = SoftImpact;
		}
		else
		{
			GetComponent<AudioSource>().clip = HardImpact;
		}
		GetComponent<AudioSource>().Play();
	}
}
