/*
 * Builds the Resources-relative asset paths as compile-time constants by joining folder prefixes
 * level by level, so each public constant is a full path that callers hand to Resources.Load, as
 * SlideModal does with SLIDE_IMAGE and SLIDE_TOGGLE. A private prefix constant at each nesting
 * level carries the folder part down to the classes inside it, so changing one prefix moves every
 * path beneath it. Prefab paths start from PREFABS and material paths from MATERIALS. Item.Image
 * adds a small lookup table from an int id to an image path.
 */
using System.Collections.Generic;
/// <summary>
/// Resources以下にあるPrefabsとMaterialsフォルダ配下のアセットパスを定数で持つ
/// アセットパスが変更されても型を合わせるだけで一発変換
/// </summary>
public class ResourceList
{
	/// <summary>
	/// Root prefixes keep their trailing slash because child prefixes and file names are appended
	/// directly, with no separator added.
	/// </summary>
	private const string PREFABS = "Prefabs/";
	private const string MATERIALS = "Materials/";

	public class Ui
	{
		private const string UI = PREFABS + "UI/";

		public class Modal
		{
			/// <summary>
			/// Resolves to "Prefabs/UI/Modal/", so for example PAUSE_MODAL becomes
			/// "Prefabs/UI/Modal/PauseModal".
			/// </summary>
			private const string MODAL = UI + "Modal/";
			public const string MODAL_CONTROLLER = MODAL + "ModalController";
			public const string PAUSE_MODAL = MODAL + "PauseModal";
			public const string CONFIRMATION_MODAL = MODAL + "ConfirmationModal";
			public const string STAGEITEM_MODAL = MODAL + "StageItemModal";
			public const string CONTRACT_MODAL = MODAL + "ContractModal";
			public const string USER_CREATE_MODAL = MODAL + "UserCreateModal";
			public const string BUY_ITEM_MODAL = MODAL + "BuyItemModal";
			public const string BUY_ITEM_ELEMENT = MODAL + "BuyItemElement";
			public const string LIGHT_UP_MODAL = MODAL + "LightUpModal";
			public const string LIGHT_UP_ELEMENT = MODAL + "LightUpElement";
			public const string CONFIG_MODAL = MODAL + "ConfigModal";
			public const string CREDIT_MODAL = MODAL + "CreditModal";
			public const string CONTRACTOTHER_MODAL = MODAL + "ContractOtherModal";
			public const string HOW_TO_PLAY_MODAL = MODAL + "HowToPlayModal";
			public const string MARATHON_SAVE_CHECK_MODAL = MODAL + "MarathonSaveCheckModal";
			public const string OPEN_ITEM_MODAL = MODAL + "OpenItemModal";
			public const string LOGIN_ITEM_MODAL = MODAL + "LoginItemModal";
			public const string LIGHT_UP_EFFECT_MODAL = MODAL + "LightUpEffectModal";

			/// <summary>
			/// Only the three SLIDE_ constants sit under "Prefabs/UI/Modal/Slide/"; the debug
			/// constants that follow are built from MODAL again, so they resolve directly inside
			/// Modal/.
			/// </summary>
			private const string SLIDE = MODAL + "Slide/";
			public const string SLIDE_MODAL = SLIDE + "SlideModal";
			public const string SLIDE_IMAGE = SLIDE + "SlideImage";
			public const string SLIDE_TOGGLE = SLIDE + "SlideToggle";
			public const string DEBUG_MENU_MODAL = MODAL + "DebugMenuModal";
			public const string DEBUG_OTHER_MODAL = MODAL + "DebugOtherModal";
			public const string DEBUG_ITEM_MODAL = MODAL + "DebugItemModal";
			/// <summary>
			/// These two resolve to "Prefabs/UI/Modal/ItemView" and "Prefabs/UI/Modal/LogText"; the
			/// asset names carry no Debug prefix even though the constants do.
			/// </summary>
			public const string DEBUG_ITEM_VIEW = MODAL + "ItemView";
			public const string DEBUG_LOG_MODAL = MODAL + "DebugLogModal";
			public const string DEBUG_LOG_TEXT = MODAL + "LogText";
			public const string DEBUG_LOG_DETAIL_MODAL = MODAL + "DebugLogDetailModal";
		}
	}

	public class Item
	{
		private const string ITEM = PREFABS + "Item/";
		public class Main
		{
			private const string MAIN = ITEM + "Main/";
			public const string GUIDE_LOG_ELEMENT = MAIN + "GuideLogElement";
		}

		public class Map
		{
			private const string MAP = ITEM + "Map/";
			public const string MAP_CHIP_TILE = MAP + "MapChipTile";
			public const string MAP_CHIP_WALL = MAP + "MapChipWall";
			public const string MAP_RESERVEBATTERY = MAP + "ReserveBattery";
			public const string MINIMAP_AREA_NAME = MAP + "MiniMapAreaName";

			public class Box
			{
				/// <summary>
				/// Nested inside Map, so BOX_ENEMY becomes
				/// "Prefabs/Item/Map/Box/BoxAndEnemyHolder".
				/// </summary>
				private const string BOX = MAP + "Box/";

				public const string BOX_ENEMY = BOX + "BoxAndEnemyHolder";
				public const string BOX_SEKUMET = BOX + "Box_Sekumet";
				public const string BOX_TUTANKHAMUN = BOX + "Box_Tutankhamun";
			}
				
		}

		public class Home
		{
			private const string HOME = ITEM + "Home/";
			public const string STAGE_ITEM = HOME + "StageItem";
		}

		public class Shop
		{
			private const string SHOP = ITEM + "Shop/";
			public const string SHOP_ITEM_ELEMENT = SHOP + "ItemElement";
			public const string SHOP_LIGHT_ELEMENT = SHOP + "LightElement";
			public const string SHOP_LEVEL_UP_IMAGE = SHOP + "LevelUpImage";
		}

		public class Result
		{
			private const string RESULT = ITEM + "Result/";
			public const string RESUT_ALBUM_ELEMENT = RESULT + "ResultAlbumElement";

		}

		public class Marathon
		{
			private const string MARATHON = ITEM + "Marathon/";
			public const string MARATHON_RANKING_ELEMENT = MARATHON + "RankingElement";

		}

		public class Other
		{
			private const string OTHER = ITEM + "Other/";
			public const string OTHER_HOW_TO_PLAY_ELEMENT = OTHER + "HowToPlayElement";
		}

		public class Image
		{
			private const string IMAGE = ITEM + "Image";
			/// <summary>
			/// 主に個人戦リザルト画面のCloudの隙間から出すやつで使う
			/// </summary>
			public static readonly Dictionary<int, string> item = new Dictionary<int, string>
			{
			 { 0, ITEM + "Imageitem001" },
			 { 1, ITEM + "Imageitem002" },
			 { 2, ITEM + "Imageitem001" },
			 { 3, ITEM + "Imageitem002" },
			 { 4, ITEM + "Imageitem001" },
			 { 5, ITEM + "Imageitem002" },
			 { 6, ITEM + "Imageitem001" },
			 { 7, ITEM + "Imageitem002" },
			 { 8, ITEM + "Imageitem001" },
			 { 9, ITEM + "Imageitem002" }
			};
			/// <summary>
			/// アイテムのアセットパスを返す
			/// </summary>
			/// <param name="id">アイテムID</param>
			/// <returns></returns>
			public static string GetItemImage(int id)
			{
				// Reads the table above, where even ids map to "Prefabs/Item/Imageitem001" and odd
				// ids to "Prefabs/Item/Imageitem002" (id 3 gives 002); any id outside 0 to 9 makes
				// the Dictionary indexer throw KeyNotFoundException.
				return item[id];
			}
		}
	}

	public class FieldMaterial
	{
		/// <summary>
		/// Resolves to "Materials/Field/"; the tile, wall and minimap groups below each add their
		/// own subfolder.
		/// </summary>
		private const string FIELD = MATERIALS + "Field/";
		public class TileMaterial
		{
			private const string TILE = FIELD + "Tile/";

			//区画内共通マテリアル
			public const string MATERIAL_PATHWAY_TILE = TILE + "Tile000";
			/// <summary>
			/// Numbering is shared with the wall and minimap groups: 000 is pathway, 001 lobby,
			/// then 002 to 006 are Egypt, Japan, West, Art and Natural in that order.
			/// </summary>
			public const string MATERIAL_LOBBY_TILE = TILE + "Tile001";

			//各区画ごとの床
			public const string MATERIAL_EGYPT_TILE = TILE + "Tile002";
			public const string MATERIAL_JAPAN_TILE = TILE + "Tile003";
			public const string MATERIAL_WEST_TILE = TILE + "Tile004";
			public const string MATERIAL_ART_TILE = TILE + "Tile005";
			public const string MATERIAL_NATURAL_TILE = TILE + "Tile006";
		}

		public class WallMaterial
		{
			/// <summary>
			/// Wall files follow the same 000 to 006 numbering as the tiles, so Wall002 is the
			/// Egypt wall, matching Tile002.
			/// </summary>
			private const string WALL = FIELD + "Wall/";

			//区画内共通マテリアル

			public const string MATERIAL_PATHWAY_WALL = WALL + "Wall000";

			public const string MATERIAL_LOBBY_WALL = WALL + "Wall001";
			//各区画ごとの壁

			public const string MATERIAL_EGYPT_WALL = WALL + "Wall002";


			public const string MATERIAL_JAPAN_WALL = WALL + "Wall003";


			public const string MATERIAL_WEST_WALL = WALL + "Wall004";


			public const string MATERIAL_ART_WALL = WALL + "Wall005";


			public const string MATERIAL_NATURAL_WALL = WALL + "Wall006";
		}

		public class MiniMapMaterial
		{
			/// <summary>
			/// These constants are named ..._WALL but resolve to
			/// "Materials/Field/MiniMap/MiniMapTileNNN", using the same area numbering as the tile
			/// and wall groups.
			/// </summary>
			private const string MINIMAP = FIELD + "MiniMap/";

			public const string MATERIAL_PATHWAY_WALL = MINIMAP + "MiniMapTile000";

			public const string MATERIAL_LOBBY_WALL = MINIMAP + "MiniMapTile001";
			//各区画ごとの床

			public const string MATERIAL_EGYPT_WALL = MINIMAP + "MiniMapTile002";


			public const string MATERIAL_JAPAN_WALL = MINIMAP + "MiniMapTile003";


			public const string MATERIAL_WEST_WALL = MINIMAP + "MiniMapTile004";


			public const string MATERIAL_ART_WALL = MINIMAP + "MiniMapTile005";


			public const string MATERIAL_NATURAL_WALL = MINIMAP + "MiniMapTile006";

		}
	}
}
