/*
 * Loads the scenes named in levelNames additively at startup, ordered around the ResourceLoader
 * components on the same object: loaders flagged highPriorityList run first, then the scenes, then
 * the other loaders. Awake loads everything at once when noDelayYielding is set. Start otherwise
 * runs the same steps as a coroutine that waits between them. The two conditions exclude each
 * other, so at most one of these paths runs automatically. With waitForStartCommand set, neither
 * runs and loading waits for IssueStartCommand.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Utility to load a scene additively on start..
/// </summary>
[RequireComponent(typeof(ResourceLoader))]
public class AdditiveSceneLoaderOnStart : MonoBehaviour {
    public bool waitForStartCommand = false;
	public string[] levelNames;							//name of scenes to load
	public bool noDelayYielding = false;				// fix for Android crash - prevents FIRST LEVEL delay
	public float initialDelay = 1.0f;
	
    void Awake()
    {
        // Awake runs before Start, so the blocking path finishes before any other component's
        // Start.
        if (!this.waitForStartCommand && this.noDelayYielding)
        {
            this.LoadLevelBlocking();
        }
    }

	void Start () {
        if (!this.waitForStartCommand && !this.noDelayYielding)
        {
            StartCoroutine(LoadLevel());
        }
	}

    public void IssueStartCommand()
    {
        this.LoadLevelBlocking_Force();
    }

    /// <summary>
    /// Same order as LoadLevelBlocking, but calls DoLoadForce, and runs whatever the flags say.
    /// </summary>
    private void LoadLevelBlocking_Force()
    {
        ResourceLoader[] rls = this.GetComponents<ResourceLoader>();
        if (rls.Length > 0)
        {
            foreach (ResourceLoader rl in rls)
            {
                if (rl != null)
                {
                    if (rl.highPriorityList)
                    {
                        rl.DoLoadForce();
                    }
                }
            }
        }

        for (int i = 0; i < levelNames.Length; i++)
        {
            // Empty entries in levelNames are skipped rather than passed to the loader.
            if (levelNames[i] == string.Empty)
            {
                continue;
            }

            Application.LoadLevelAdditive(levelNames[i]);
        }

        if (rls.Length > 0)
        {
            foreach (ResourceLoader rl in rls)
            {
                if (rl != null)
                {
                    if (!rl.highPriorityList)
                    {
                        rl.DoLoadForce();
                    }
                }
            }
        }
    }

    private void LoadLevelBlocking()
    {
		ResourceLoader[] rls = this.GetComponents<ResourceLoader>();
		if(rls.Length > 0)
		{
			foreach(ResourceLoader rl in rls)
			{
				if(rl != null)
				{
                    if (rl.highPriorityList)
                    {
                        rl.DoLoad();
                    }
				}
			}
		}

		for(int i=0; i < levelNames.Length; i++)
		{
			if(levelNames[i] == string.Empty)
			{
				continue;
			}
			
			Application.LoadLevelAdditive(levelNames[i]);
		}
			
		if(rls.Length > 0)
		{
			foreach(ResourceLoader rl in rls)
			{
				if(rl != null)
				{
                    if (!rl.highPriorityList)
					{
						rl.DoLoad();
					}
				}
			}
		}
    }

	/// <summary>
	/// Each high-priority loader is polled until LoadComplete before the next one starts. The pause
	/// comes after those loaders and before any scene, and each scene finishes before the next
	/// begins.
	/// </summary>
	IEnumerator LoadLevel () {

		ResourceLoader[] rls = this.GetComponents<ResourceLoader>();
		if(rls.Length > 0)
		{
			foreach(ResourceLoader rl in rls)
			{
				if(rl != null)
				{
					if(rl.highPriorityList)
					{
						rl.DoLoad();
						while(!rl.LoadComplete)
						{
							yield return null;
						}
					}
				}
			}
		}

		//delay loading of any level - to allow for animation frame rate to be smooth at application start.
		yield return new WaitForSeconds (this.initialDelay);

		//Ensure background loading level is applied
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
		
		int i = 0;
		while(i < levelNames.Length)
		{
			if(levelNames[i] == string.Empty)
			{
				// Incremented before continue; without it an empty name would loop forever.
				i ++;
				continue;
			}
			
			AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync(levelNames[i]);
			
			//Load the scene
			yield return levelLoader;
			
			i ++;
		}
		
		if(rls.Length > 0)
		{
			foreach(ResourceLoader rl in rls)
			{
				if(rl != null)
				{
					if(!rl.highPriorityList)
					{
						rl.DoLoad();
						while(!rl.LoadComplete)
						{
							yield return null;
						}
					}
				}
			}
		}
    }
}
