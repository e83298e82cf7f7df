// Stand-in for the NGUI HUD library: UILabel, UISprite, UIGrid, TweenAlpha and NGUITools.AddChild, with
// the values kept in fields instead of drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public float fillAmount = 1f;
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 30f;

	// Lays the children out in one column, cellHeight apart.
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).localPosition = new Vector3(0, -i * cellHeight, 0);
	}
}

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 0f;
	public float duration = 1f;
	public float value = 1f;
	float elapsed;

	public void PlayForward()
	{
		elapsed = 0;
		enabled = true;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		value = from + (to - from) * Mathf.Clamp01(elapsed / duration);
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Object.Instantiate(prefab, parent.transform.position, Quaternion.identity, parent.transform);
	}
}
