using UnityEngine;

/// <summary>
/// Base of the managers: Instance is the one live component of type T, found in the scene when
/// first asked for. A second copy destroys itself in Awake. Managers that the scene marks with
/// dontDestroyOnLoad (NetManager, TransitionManager, AudioManager, DataInfoManager,
/// TerminalManager) outlive scene loads; the others go with their scene.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	static T instance;

	[SerializeField] bool dontDestroyOnLoad = false;

	public static T Instance
	{
		get
		{
			if (instance == null) { instance = FindObjectOfType<T>(); }
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = (T)this;
		if (dontDestroyOnLoad) { DontDestroyOnLoad(gameObject); }
	}
}
