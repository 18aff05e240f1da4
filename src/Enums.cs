/// <summary>
/// Museum areas. The first six index the area arrays of MapManager and AreaInfo in this order.
/// </summary>
public enum AreaName { Art, Japan, Western, Nature, Lobby, Egypt, Corridor, AllArea, None }

/// <summary>Indexes Battery's colour arrays.</summary>
public enum BatteryColor { None, Green, Red, Yellow }

/// <summary>Battery charge levels; full is Battery's maxBatteryPower.</summary>
public enum BatteryRemainLevel { FULL = 1000 }

public enum EffectName { ObjectClearEffect, ObjectGetEffect, ObjectSetEffect, EnemyWeakenEffect, FootstampEffect, UnionEffect, UnionMaterialEffect }

public enum GameState { Start, Prepare, Playing, End }

/// <summary>Master m_item item_id values; None is DataInfoManager's -1, no item chosen.</summary>
public enum ItemId { None = -1, Skates = 1, Transporter, Bear, Monocle = 31, Compass }

/// <summary>Light growth types; MAX is their count.</summary>
public enum LIGHTTYPE { BATTERY, RANGE, ANGLE, MAX }

/// <summary>Item label in the stage item modal; StageItem's image list has no Lock entry.</summary>
public enum LabelType { Have, Buy, Lock }

public enum LogMode { Arrive, Move, Union }

/// <summary>(int)step is matched against master m_tutorial step.</summary>
public enum TutorialStep { Default, Step02, Step03, Step04 }

/// <summary>
/// Tutorial columns, sent to the server as (int) and read from master tutorial_type. 0 is no
/// tutorial, as HowToPlayModal's name list starts with "null"; Num is the count.
/// </summary>
public enum Tutorial_Type { MAIN = 1, HOME, SHOP, ALBUM, MARATHON, Num }

/// <summary>Weather in StageWeather's weight order.</summary>
public enum WEATHERTYPE { SUN, RAIN, STORM, THUNDER }

public enum AlbumCharaPattern { Default, Width, Height }

/// <summary>Difficulty ids of the master stages.</summary>
public enum Difficulty { Tutorial, Easy, Normal, Hard, Expert }

/// <summary>TerminalManager.Graphic values.</summary>
public enum GraphicSetting { Low, Midium, High }

public delegate void AddLogDataList(LogData logData);
