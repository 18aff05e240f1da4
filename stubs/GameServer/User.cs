// Stand-in for the game's real server: one player's state, kept in memory by Server.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>One player's state. Server changes it only under lock (Server.Users).</summary>
    public class User
    {
        public string uuid;
        public string auth_token;
        public int user_id;
        public string username;
        public int coin;
        public int battery;
        public int album_ticket;
        /// <summary>Stages cleared (0..Server.StageMax): stages 1..open_stage + 1 are open, as the client's stage list reads it.</summary>
        public int open_stage;
        public bool open_marathon;

        /// <summary>Owned count per item_id; the battery item's count is the battery field.</summary>
        public Dictionary<int, int> items = new Dictionary<int, int>();

        /// <summary>Light points per type, 0..90; the level is points / 10 + 1.</summary>
        public int light_battery_count;
        public int light_range_count;
        public int light_angle_count;

        /// <summary>Best rank per (stage_id, difficulty_id); 0 is the best rank, 3 the lowest.</summary>
        public Dictionary<(int stage, int difficulty), int> stage_rank = new Dictionary<(int stage, int difficulty), int>();

        /// <summary>Album state per enemy_id; an enemy missing here is not found and has no hint open.</summary>
        public Dictionary<int, AlbumState> album = new Dictionary<int, AlbumState>();

        /// <summary>Done flag per tutorial column ((int)Tutorial_Type, see Server.TutMain...).</summary>
        public Dictionary<int, bool> tutorial = new Dictionary<int, bool>();

        /// <summary>Best marathon result, set by marathon/end.</summary>
        public int marathon_score;
        public int marathon_floor;
        /// <summary>The kept marathon run, or null.</summary>
        public MarathonSave marathon_save;

        /// <summary>The game started by game/start and not yet ended, or null.</summary>
        public string game_token;
        public int game_type;
        public bool double_reward;

        /// <summary>Server day of the last login bonus.</summary>
        public DateTime last_bonus_day;
    }

    public class AlbumState
    {
        public bool is_open;
        public int open_hint;
    }

    public class MarathonSave
    {
        public int reach_floor;
        public int coin;
        public int score;
    }
}
