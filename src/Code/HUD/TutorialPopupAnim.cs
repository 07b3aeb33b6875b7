using UnityEngine;

public class TutorialPopupAnim : MonoBehaviour
{
	float lastRealTime;

	// Use this for initialization
	void Start()
	{
	}

	void OnDisable()
	{
		// Clearing the baseline stops the first frame after re-enabling from adding the time spent
		// disabled.
		lastRealTime = 0f;
	}

	// Update is called once per frame
	void Update()
	{
		// only animate when we're not transitioning
		UIScreen currentScreen = UIScreenManager.GetInstance().GetCurrentScreen();
		if( currentScreen != null && !currentScreen.IsFading() )
		{
			// The first frame only records a baseline, because there is no previous time to
			// measure from.
			if( lastRealTime > 0f )
			{
				// make animation work even if game is paused while screen is showing
				foreach( AnimationState state in animation )
				{
					state.weight = 1.0f;
					state.enabled = true;
					state.time += Time.realtimeSinceStartup - lastRealTime;
				}
			}
			lastRealTime = Time.realtimeSinceStartup;
		}
	}
}
