using UnityEngine;
using System.Collections;

public class Helper : MonoBehaviour
{
	/// <summary>
	/// Runs the action that many frames later, on a small object of its own.
	/// </summary>
	public static void DelayForFrames (System.Action action, int frames)
	{
		Helper helper = new GameObject("Helper").AddComponent<Helper>();
		helper.StartCoroutine(helper.Delay(action, frames));
	}

	IEnumerator Delay (System.Action action, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		action();
		Destroy(gameObject);
	}
}
