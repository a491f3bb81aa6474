/*
 * Holds a list of live shots; KillAllEnemyShots explodes each one and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShotKiller : MonoBehaviour
{

	public static ShotKiller me;

	private List<Shot> shots;

	private void Awake()
	{
		me = this;
		shots = new List<Shot>();
	}

	public void AddShot(Shot s)
	{
		shots.Add(s);
	}
	public void RemoveShot(Shot s)
	{
		if (shots.Contains(s))
		{
			shots.Remove(s);
		}
	}

	public void KillAllEnemyShots()
	{
		// Walking backwards keeps indices valid if an explosion removes its shot from the list.
		for (int i = shots.Count - 1; i >= 0; i--)
		{
			Shot s = shots[i];
			if (s != null)
			{
				s.Explode();
			}
		}

		shots.Clear();
	}
}
