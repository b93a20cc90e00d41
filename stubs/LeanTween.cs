// Stand-in of the LeanTween tween library, not the library itself: value tweens sent each frame as a
// message with the linearly eased value, and their cancelling.
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	sealed class Tween
	{
		public GameObject target;
		public string message;
		public float from, to, time, elapsed;
	}

	// Advances the tweens from a hidden object in the scene; clearing the scene drops it with its tweens.
	sealed class Driver : MonoBehaviour
	{
		[System.NonSerialized] internal readonly List<Tween> tweens = new List<Tween>();

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!tweens.Contains(t)) continue;
				if (!t.target)
				{
					tweens.Remove(t);
					continue;
				}
				t.elapsed += Time.deltaTime;
				bool end = t.elapsed >= t.time;
				if (end) tweens.Remove(t);
				t.target.SendMessage(t.message, end ? t.to : t.from + (t.to - t.from) * (t.elapsed / t.time));
			}
		}
	}

	static Driver driver;

	public static void value(GameObject gameObject, string callOnUpdate, float from, float to, float time)
	{
		if (!driver) driver = new GameObject("~LeanTween").AddComponent<Driver>();
		driver.tweens.Add(new Tween { target = gameObject, message = callOnUpdate, from = from, to = to, time = time });
	}

	public static void cancel(GameObject gameObject)
	{
		if (driver) driver.tweens.RemoveAll(t => t.target == gameObject);
	}
}
