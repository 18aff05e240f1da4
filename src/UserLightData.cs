/*
 * Two serializable light records. One holds the player's level and count for range, angle and
 * battery. The other holds plain range, angle and battery values. Both types only print
 * themselves.
 */
using System;

[System.Serializable]
public class UserLightData
{
    public int light_range_level;
    public int light_range_count;
    public int light_angle_level;
    public int light_angle_count;
    public int light_battery_level;
    public int light_battery_count;

    public override string ToString()
    {
        return $"range[level:{light_range_level},count:{light_range_count}],angle[level:{light_angle_level},count:{light_angle_count}],battery[level:{light_battery_level},count:{light_battery_count}]";
    }
}

[System.Serializable]
public class UserLightValue
{
    /// <summary>
    /// Has the same three fields as LightData but is a separate type.
    /// </summary>
    public int light_range;
    public int light_angle;
    public int light_battery;

    public override string ToString()
    {
        return $"range:{light_range},angle:{light_angle},battery:{light_battery}";
    }
}
