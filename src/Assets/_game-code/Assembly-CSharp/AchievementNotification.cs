/*
 * Keeps a persistent object that registers itself once with AchievementsFacade as the notification
 * receiver, then logs completed achievement names.
 */
using System;
using UnityEngine;

public class AchievementNotification : MonoBehaviour
{
	private bool init;

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		// The check runs every frame until the facade exists, and init then stops any further
		// registration.
		if (!init && AchievementsFacade.GetInstance() != null)
		{
			AchievementsFacade.GetInstance().RegisterNotificationObject(base.gameObject);
			init = true;
		}
	}

	public void OnAchievementComplete(Achievement achi)
	{
		Debug.Log("ACHI Met: " + achi.Name);
	}
}
