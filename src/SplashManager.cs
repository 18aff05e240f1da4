using UnityEngine;

public class SplashManager : MonoBehaviour {
	[SerializeField]
	int showInterval;
	int timeCount;
	float elapsedTime;
	// Use this for initialization
	void Start () {
		SingletonBehaviour<TerminalManager>.Instance.SetFps (30);
        Input.multiTouchEnabled = false;
    }

    bool isTransition = false;
	
    /// <summary>
    /// Time is counted in whole seconds: elapsedTime gathers deltaTime, and once it reaches 1 the
    /// counter goes up by one.
    /// </summary>
    void FixedUpdate()
    {
		// This guard stops SceneTransition(SceneData.Title) from being called again on later physics steps.
		if (isTransition) {return;}
		
		if (showInterval <= timeCount) {
			isTransition = true;
			SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Title);
		}
		if (1f <= elapsedTime) {
			timeCount++;
			elapsedTime = 0f;
		} else {
			elapsedTime += Time.deltaTime;
		}

    }
}
