using UnityEngine;

public class Arrow : MonoBehaviour
{
	Vector3 target;

	public void SetTarget (Vector3 target)
	{
		this.target = target;
	}

	void Update ()
	{
		transform.LookAt(target);
	}
}
