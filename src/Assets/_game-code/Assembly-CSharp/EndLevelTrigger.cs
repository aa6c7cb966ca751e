/*
 * Ends the level through GameDataFacade when OnAnimationEnd is called, doing nothing if no facade
 * instance exists.
 */
using UnityEngine;

public class EndLevelTrigger : MonoBehaviour
{
	public void OnAnimationEnd()
	{
		if (Facades<GameDataFacade>.Instance != null)
		{
			Facades<GameDataFacade>.Instance.EndLevel();
		}
	}
}
