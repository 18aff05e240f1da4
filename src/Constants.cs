/*
 * Collects the string and integer constants that other code uses to name audio clips, scenes,
 * tags, sorting layers and physics layers, so callers refer to one definition instead of repeating
 * literals. SceneData pairs each scene index with a scene name in its name array, and the two must
 * stay in step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// The values match the strings other files pass to AudioManager.PlaySE, such as "se_button_4".
/// </summary>
public class AudioList
{
	/// <summary>
	/// Keys follow the pattern bgm_, then an area, then a screen; BGM_INGAME is the only one
	/// without a screen part.
	/// </summary>
	public class BGM
	{
		public const string BGM_GAME_RAIN = "bgm_game_rain";
		public const string BGM_OUTGAME_TITLE = "bgm_outGame_title";
		public const string BGM_OUTGAME_HOME = "bgm_outGame_home";
		public const string BGM_OUTGAME_ALBUM = "bgm_outGame_album";
		public const string BGM_OUTGAME_SHOP = "bgm_outGame_shop";
		public const string BGM_OUTGAME_OTHER = "bgm_outGame_other";
		public const string BGM_OUTGAME_MARATHON = "bgm_outGame_marathon";
		public const string BGM_OUTGAME_RESULT = "bgm_outGame_result";
		public const string BGM_INGAME = "bgm_inGame";
		public const string BGM_INGAME_GAMEOVER = "bgm_inGame_gameOver";
	}

	/// <summary>
	/// Button sounds are numbered 2, 3, 4, 5, 6 and 8; the numbers are simply part of the key
	/// strings.
	/// </summary>
	public class SE
	{
		public const string SE_BUTTON_2 = "se_button_2";
		public const string SE_BUTTON_3 = "se_button_3";
		public const string SE_BUTTON_4 = "se_button_4";
		public const string SE_BUTTON_5 = "se_button_5";
		public const string SE_BUTTON_6 = "se_button_6";
		public const string SE_BUTTON_8 = "se_button_8";

		public const string SE_SHOP_INPUTUP = "se_shop_inputUp";
		public const string SE_SHOP_INPUTDOWN = "se_shop_inputDown";
		public const string SE_ALBUM_PAGE = "se_album_page";


		public const string SE_GAME_THUNDER = "se_game_thunder";
		public const string SE_OUTGAME_FIRE = "se_outGame_fire";
		public const string SE_OUTGAME_CHAIN = "se_outGame_chain";

		public const string SE_OUTGAME_KEY = "se_outGame_key";
		public const string SE_OUTGAME_KEYDROP = "se_outGame_keyDrop";
		public const string SE_OUTGAME_ITEMOPEN = "se_outGame_itemOpen";
		public const string SE_OUTGAME_CHEER = "se_outGame_cheer";

		public const string SE_INGAME_GET = "se_inGame_get";
		public const string SE_INGAME_RETURN = "se_inGame_return";
		public const string SE_INGAME_DOWN = "se_inGame_down";
		public const string SE_INGAME_COUNTDOWN_1 = "se_inGame_countDown_1";
		public const string SE_INGAME_COUNTDOWN_2 = "se_inGame_countDown_2";
		public const string SE_INGAME_COUNTDOWN_3 = "se_inGame_countDown_3";
		public const string SE_INGAME_COUNTDOWN_DEFAULT = "se_inGame_countDown_default";
		public const string SE_INGAME_RANK = "se_inGame_rank";
		public const string SE_INGAME_RESULT = "se_inGame_result";
		public const string SE_INGAME_CLEAR = "se_inGame_clear";
		public const string SE_INGAME_FAILD = "se_inGame_faild";
		public const string SE_INGAME_FAILDDOWN = "se_inGame_faildDown";
		public const string SE_INGAME_BATTERYGET = "se_inGame_batteryGet";
		public const string SE_INGAME_CUTIN = "se_inGame_cutIn";
		public const string SE_INGAME_ENTRY = "se_inGame_entry";
		public const string SE_INGAME_UNION = "se_inGame_union";
		public const string SE_INGAME_APPEARANCE = "se_inGame_appearance";
		public const string SE_INGAME_HAPPENING = "se_inGame_happening";
		public const string SE_INGAME_SWITCH = "se_inGame_switch";
		public const string SE_INGAME_START = "se_inGame_start";
		public const string SE_INGAME_MOVEWALK = "se_inGame_moveWalk";
		public const string SE_INGAME_MOVESKATES = "se_inGame_moveSkates";
		public const string SE_INGAME_MOVETRANSPORTER = "se_inGame_moveTransporter";
		public const string SE_INGAME_MOVEBEAR = "se_inGame_moveBear";
		public const string SE_INGAME_MOVEBOGIE = "se_inGame_moveBogie";
		public const string SE_INGAME_WALKENEMY = "se_inGame_walkEnemy";
	}
}

/// <summary>
/// Each scene index is also the position of its name in the name array:
/// SceneData.name[SceneData.Home] is "scene_Home".
/// </summary>
public static class SceneData
{
	public const int Splash = 0;
	public const int Title = 1;
	public const int Home = 2;
	public const int Main = 3;
	public const int Result = 4;
	public const int Shop = 5;
	public const int Album = 6;
	public const int Marathon = 7;
	public const int MarathonResult = 8;
	public const int Other = 9;
	public const int Tutorial = 10;

	/// <summary>
	/// The order must match the constants above, so inserting a scene means renumbering every index
	/// after it.
	/// </summary>
	public static string[] name = new[]
	{
		"scene_Splash",
		"scene_Title",
		"scene_Home",
		"scene_Main",
		"scene_Result",
		"scene_Shop",
		"scene_Album",
		"scene_Marathon",
		"scene_MarathonResult",
		"scene_Other",
		"scene_Tutorial"
	};
}

/// <summary>
/// Tag names, where each value is the same as its field name.
/// </summary>
public class Tags
{
	public const string Player = "Player";
	public const string GameController = "GameController";
	public const string Ground = "Ground";
	public const string Enemy = "Enemy";
	public const string Box = "Box";
	public const string Wall = "Wall";
	public const string Light = "Light";
	public const string Battery = "Battery";
	public const string Tutorial = "Tutorial";
	public const string Area = "Area";
}

/// <summary>
/// Sorting layer names for renderers, kept separate from the physics Layers below even where a name
/// such as Ground appears in both.
/// </summary>
public class SortingLayers
{
	public const string Ground = "Ground";
	public const string Arrow = "Arrow";
	public const string Player = "Player";
	public const string Line = "Line";
}

/// <summary>
/// Layers are named here, not numbered; the caller turns a name into a mask, for instance with
/// LayerMask.GetMask(Layers.Enemy).
/// </summary>
public class Layers
{
	public const string Ground = "Ground";
	public const string Enemy = "Enemy";
	public const string Area = "Area";
}
