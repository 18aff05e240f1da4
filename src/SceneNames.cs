/// <summary>
/// Other names under which the code asks for SceneData's build indexes.
/// </summary>
public class DirectoryManager
{
	public enum SCENE_ID
	{
		Room = SceneData.Home,
		StageSelect = SceneData.Home,
		Game = SceneData.Tutorial,
		Field = SceneData.Home,
	}
}

public class Define
{
	public enum SceneNameToInt
	{
		Home = SceneData.Home,
		HomeSurvival = SceneData.Marathon,
	}
}

public enum SceneList { GameMain = SceneData.Main, HardEvent = SceneData.Marathon }

public enum GameScene { SceneHome = SceneData.Home }

public enum GameMode { MainScene = TransitionManager.Mode.Stage }
