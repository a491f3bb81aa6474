/*
 * Stores the first awakened instance in me; later instances leave it unchanged.
 */
using UnityEngine;

public class AdController : MonoBehaviour
{
	public static AdController me;

	private void Awake()
	{
		if (me != null)
		{
			return;
		}

		me = this;
	}
}
