// Stand-in for the game's real server: the answer of each API path of the client's ApiUrl,
// computed from the request and the player's state, in the keys and shapes the client's Api reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Tutorial columns: (int)Tutorial_Type. HowToPlayModal indexes its names by it from 1 ("null" at 0).</summary>
        public const int TutMain = 1, TutHome = 2, TutShop = 3, TutAlbum = 4, TutMarathon = 5;
        /// <summary>Stages of the stage list; clearing the last one at EXPERT (Difficulty 4) opens the marathon.</summary>
        public const int StageMax = 5, Expert = 4;
        public const int FirstOpenStage = 0;
        const int NameMax = 8, CountMax = 99, LightPointMax = 90, GameMarathon = 1;

        Dictionary<string, Func<Req, JObject>> Routes() => new Dictionary<string, Func<Req, JObject>>
        {
            ["login"] = Login,
            ["master/getmaster"] = GetMaster,
            ["shop/getitem"] = r => new JObject
            {
                ["userItemList"] = ItemList(r.u),
                ["stage_rank"] = new JArray(r.u.stage_rank.OrderBy(k => k.Key)
                    .Select(k => new JObject { ["stage_id"] = k.Key.stage, ["difficulty_id"] = k.Key.difficulty, ["rank"] = k.Value })),
                ["tutorial"] = Tut(r.u, TutHome),
            },
            ["shop/buyitem"] = BuyItem,
            ["shop/getlightdata"] = r => new JObject
            {
                ["lightGrowup"] = master["light_growup"].DeepClone(),
                ["userLightData"] = LightData(r.u),
                ["tutorial"] = Tut(r.u, TutShop),
            },
            ["shop/updatelight"] = UpdateLight,
            ["album/getalbum"] = r => new JObject { ["album"] = new JObject { ["albumList"] = AlbumList(r.u) }, ["tutorial"] = Tut(r.u, TutAlbum) },
            ["album/openhint"] = OpenHint,
            ["game/start"] = GameStart,
            ["game/end"] = GameEnd,
            ["game/over"] = r =>
            {
                r.u.battery = Math.Clamp(I(r.a["battery"], r.u.battery), 0, CountMax);
                EndSession(r.u);
                return new JObject { ["user_data"] = UserData(r.u) };
            },
            ["other/rename"] = r =>
            {
                r.u.username = CheckName(S(r.a["new_name"]));
                return new JObject { ["user_data"] = UserData(r.u) };
            },
            ["marathon/login"] = MarathonLogin,
            ["marathon/ranking"] = MarathonRanking,
            ["marathon/deletesave"] = r =>
            {
                r.u.marathon_save = null;
                return new JObject { ["is_success"] = 1 };
            },
            ["marathon/end"] = MarathonEnd,
            ["marathon/setsavedata"] = r =>
            {
                var d = r.a["user_data"] as JObject ?? throw new Refused("400", "セーブデータがありません。");
                r.u.marathon_save = new MarathonSave { reach_floor = I(d["reach_floor"]), coin = I(d["coin"]), score = I(d["score"]) };
                return new JObject { ["is_success"] = 1 };
            },
            ["tutorial/end"] = r =>
            {
                int column = I(r.a["column"], -1);
                if (column < 0) throw new Refused("400", "チュートリアルの種類がありません。");
                r.u.tutorial[column] = true;
                return new JObject { ["isSuccess"] = 1 };
            },
            ["tutorial/gettutorial"] = r => new JObject
            {
                ["main"] = Tut(r.u, TutMain), ["home"] = Tut(r.u, TutHome), ["shop"] = Tut(r.u, TutShop),
                ["album"] = Tut(r.u, TutAlbum), ["marathon"] = Tut(r.u, TutMarathon),
            },
            ["debug/stage/open"] = r =>
            {
                r.u.open_stage = StageMax;
                r.u.open_marathon = true;
                return new JObject { ["user_data"] = UserData(r.u) };
            },
            ["debug/stage/close"] = r =>
            {
                r.u.open_stage = FirstOpenStage;
                r.u.open_marathon = false;
                return new JObject { ["user_data"] = UserData(r.u) };
            },
            ["debug/coin"] = r =>
            {
                r.u.coin += Math.Max(0, I(r.a["coin"], 10000));
                return new JObject { ["coin"] = r.u.coin, ["user_data"] = UserData(r.u) };
            },
            ["debug/allopen"] = r =>
            {
                foreach (int id in AlbumIds) Album(r.u, id).is_open = true;
                return new JObject { ["user_data"] = UserData(r.u), ["album"] = new JObject { ["albumList"] = AlbumList(r.u) } };
            },
        };

        // ---- login and master ----

        JObject Login(Req r)
        {
            string uuid = S(r.a["uuid"]);
            if (string.IsNullOrEmpty(uuid)) throw new Refused("400", "端末IDがありません。");
            if (!Users.TryGetValue(uuid, out var u))
            {
                u = new User
                {
                    uuid = uuid, user_id = Users.Count + 1, username = CheckName(S(r.a["username"])),
                    coin = 1000, battery = 3, album_ticket = 3, open_stage = FirstOpenStage,
                };
                Users[uuid] = u;
            }
            if (u.auth_token != null) tokens.Remove(u.auth_token);
            u.auth_token = Guid.NewGuid().ToString("N");
            tokens[u.auth_token] = u;
            if (u.last_bonus_day != DateTime.Today)
            {
                u.last_bonus_day = DateTime.Today;
                r.common["is_login_bounus"] = true;
            }
            return new JObject { ["Userdata"] = UserData(u), ["auth_token"] = u.auth_token, ["tutorial"] = Tut(u, TutMain) };
        }

        JObject GetMaster(Req r)
        {
            var answer = new JObject();
            foreach (var p in master.Properties().Where(p => p.Name.StartsWith("m_"))) answer[p.Name] = p.Value.DeepClone();
            var sent = r.a["version"];
            answer["version"] = master["version"].DeepClone();
            answer["resourceUpdate"] = sent != null && sent.Type != JTokenType.Null && !JToken.DeepEquals(sent, master["version"]);
            return answer;
        }

        static string CheckName(string name)
        {
            name = name?.Trim();
            if (string.IsNullOrEmpty(name)) throw new Refused("400", "名前を入力してください。");
            if (name.Length > NameMax) throw new Refused("400", "名前は" + NameMax + "文字以内で入力してください。");
            return name;
        }

        // ---- shop ----

        JObject BuyItem(Req r)
        {
            var u = r.u;
            var buy = Map(r.a["item"]).Where(k => k.Value != 0).ToDictionary(k => k.Key, k => k.Value);
            int batteries = I(r.a["battery"]);
            var batteryRow = ItemRows.FirstOrDefault(x => (int)x["item_type"] == 0);
            if (batteryRow != null && buy.TryGetValue((int)batteryRow["item_id"], out int more))
            {
                batteries += more;
                buy.Remove((int)batteryRow["item_id"]);
            }
            int cost = 0;
            foreach (var k in buy)
            {
                var row = ItemRow(k.Key) ?? throw new Refused("400", "存在しないアイテムです。");
                if ((int)row["open_stage"] > u.open_stage) throw new Refused("400", "まだ開放されていないアイテムです。");
                if (k.Value < 0 || u.items.GetValueOrDefault(k.Key) + k.Value > CountMax) throw new Refused("400", "これ以上持てません。");
                cost += (int)row["price"] * k.Value;
            }
            if (batteries != 0)
            {
                if (batteryRow == null || batteries < 0 || u.battery + batteries > CountMax) throw new Refused("400", "これ以上持てません。");
                cost += (int)batteryRow["price"] * batteries;
            }
            if (r.a["cost"] != null && I(r.a["cost"]) != cost) throw new Refused("400", "金額が正しくありません。");
            if (cost > u.coin) throw new Refused("400", "コインが足りません。");
            u.coin -= cost;
            u.battery += batteries;
            foreach (var k in buy) u.items[k.Key] = u.items.GetValueOrDefault(k.Key) + k.Value;
            return new JObject { ["coin"] = u.coin, ["battery"] = u.battery, ["userItems"] = new JObject { ["userItemList"] = ItemList(u) } };
        }

        JObject UpdateLight(Req r)
        {
            var u = r.u;
            var up = Map(r.a["light_data"]);
            var counts = new[] { u.light_battery_count, u.light_range_count, u.light_angle_count };
            int cost = 0;
            foreach (var k in up)
            {
                if (k.Key < 0 || k.Key > 2 || k.Value < 0) throw new Refused("400", "強化内容が正しくありません。");
                if (counts[k.Key] + k.Value > LightPointMax) throw new Refused("400", "これ以上強化できません。");
                // Each point costs the price of the level it lands in.
                for (int i = 0; i < k.Value; i++) cost += (int)Growth(k.Key, (counts[k.Key] + i) / 10 + 1)["price"];
            }
            if (r.a["cost"] != null && I(r.a["cost"]) != cost) throw new Refused("400", "金額が正しくありません。");
            if (cost > u.coin) throw new Refused("400", "コインが足りません。");
            u.coin -= cost;
            u.light_battery_count += up.GetValueOrDefault(0);
            u.light_range_count += up.GetValueOrDefault(1);
            u.light_angle_count += up.GetValueOrDefault(2);
            return new JObject { ["coin"] = u.coin, ["userLightData"] = LightData(u) };
        }

        // ---- album ----

        JObject OpenHint(Req r)
        {
            var u = r.u;
            int id = I(r.a["enemy_id"]), hint = I(r.a["hint_number"], 1);
            if (!AlbumIds.Contains(id)) throw new Refused("400", "存在しない展示物です。");
            if (hint < 1 || hint > 3) throw new Refused("400", "ヒントの番号が正しくありません。");
            var state = Album(u, id);
            if (hint > state.open_hint)
            {
                if (hint > state.open_hint + 1) throw new Refused("400", "前のヒントを先に開いてください。");
                // Without tickets the client asks for the hint and then plays an ad for it: none is taken.
                if (u.album_ticket > 0) u.album_ticket--;
                state.open_hint = hint;
            }
            return new JObject { ["user_data"] = UserData(u), ["album_data"] = AlbumData(id, state) };
        }

        // ---- game ----

        JObject GameStart(Req r)
        {
            var u = r.u;
            var use = Map(r.a["use_item"]).Values.Where(id => id > 0).ToList();
            foreach (int id in use)
                if (ItemRow(id) == null) throw new Refused("400", "存在しないアイテムです。");
            bool owned = use.All(id => u.items.GetValueOrDefault(id) > 0);
            if (owned)
            {
                foreach (int id in use) u.items[id]--;
                u.game_token = Guid.NewGuid().ToString("N");
                u.game_type = I(r.a["game_type"]);
                u.double_reward = B(r.a["double_reward"]);
            }
            return new JObject
            {
                ["game_token"] = u.game_token,
                ["light_data"] = new JObject
                {
                    ["light_range"] = (int)Growth(1, Level(u.light_range_count))["value"],
                    ["light_angle"] = (int)Growth(2, Level(u.light_angle_count))["value"],
                    ["light_battery"] = (int)Growth(0, Level(u.light_battery_count))["value"],
                },
                ["isSuccess"] = owned ? 1 : 0,
            };
        }

        /// <summary>A cleared game: score, rank, coins, battery, stage progress and the exhibits found.</summary>
        JObject GameEnd(Req r)
        {
            var u = r.u;
            if (u.game_token == null || S(r.a["game_token"]) != u.game_token) throw new Refused("400", "ゲームが開始されていません。");
            int stage = I(r.a["stage_id"]), difficulty = I(r.a["difficulty_id"]);
            int time = Math.Max(0, I(r.a["time"])), battery = Math.Clamp(I(r.a["battery"]), 0, CountMax);
            var found = Ints(r.a["enemyList"]);
            var row = StageRow(stage, difficulty);
            int reward = row == null ? 0 : (int)row["reward_coin"], total = row == null ? 180 : Math.Max(1, (int)row["time"]);
            int score = reward + time * 10 + found.Count * 100 + battery * 10;
            double left = (double)time / total;
            int rank = left >= 0.5 ? 0 : left >= 0.3 ? 1 : left >= 0.1 ? 2 : 3;
            bool isDouble = u.double_reward, marathon = u.game_type == GameMarathon || r.a["score_list"] != null;
            u.coin += isDouble ? score * 2 : score;
            u.battery = battery;
            var answer = new JObject { ["score"] = score, ["rank"] = rank, ["is_double"] = isDouble ? 1 : 0 };
            if (marathon)
            {
                int run = Ints(r.a["score_list"]).Sum() + (isDouble ? score * 2 : score);
                answer["is_highscore"] = run > u.marathon_score ? 1 : 0;
                answer["is_rank_up"] = RankUpdate(u, run);
            }
            else if (stage >= 1 && stage <= StageMax)
            {
                var key = (stage, difficulty);
                u.stage_rank[key] = u.stage_rank.TryGetValue(key, out int best) ? Math.Min(best, rank) : rank;
                if (stage == StageMax && difficulty == Expert) u.open_marathon = true;
                if (stage > u.open_stage)
                {
                    int before = u.open_stage;
                    u.open_stage = stage;
                    var item = ItemRows.FirstOrDefault(x => (int)x["open_stage"] > before && (int)x["open_stage"] <= u.open_stage);
                    if (item != null) answer["open_item"] = (int)item["item_id"];
                }
            }
            var albumList = new JObject();
            foreach (int id in found.Distinct().Where(AlbumIds.Contains))
            {
                var state = Album(u, id);
                albumList[id.ToString()] = !state.is_open;
                state.is_open = true;
            }
            answer["albumList"] = albumList;
            answer["user_data"] = UserData(u);
            EndSession(u);
            return answer;
        }

        static void EndSession(User u)
        {
            u.game_token = null;
            u.double_reward = false;
        }

        // ---- marathon ----

        JObject MarathonLogin(Req r)
        {
            var u = r.u;
            var answer = new JObject
            {
                ["marathon_data"] = new JObject { ["reach_floor"] = u.marathon_floor, ["score"] = u.marathon_score, ["save_exist"] = u.marathon_save != null },
            };
            if (u.marathon_save != null)
                answer["marathon_save"] = new JObject
                {
                    ["reach_floor"] = u.marathon_save.reach_floor, ["coin"] = u.marathon_save.coin,
                    ["score"] = u.marathon_save.score, ["user_light"] = LightData(u),
                };
            return answer;
        }

        JObject MarathonRanking(Req r)
        {
            var ranked = Users.Values.Where(x => x.marathon_score > 0).OrderByDescending(x => x.marathon_score).ThenBy(x => x.user_id).Take(100);
            return new JObject
            {
                ["ranking"] = new JArray(ranked.Select(x => RankData(x, x.marathon_score))),
                ["myrank"] = RankData(r.u, r.u.marathon_score),
                ["tutorial"] = Tut(r.u, TutMarathon),
            };
        }

        JObject MarathonEnd(Req r)
        {
            var u = r.u;
            int score = Ints(r.a["scoreList"]).Sum(), floor = I(r.a["reach_floor"]);
            bool high = score > u.marathon_score, higher = floor > u.marathon_floor;
            int rankUp = RankUpdate(u, score);
            u.marathon_score = Math.Max(u.marathon_score, score);
            u.marathon_floor = Math.Max(u.marathon_floor, floor);
            return new JObject { ["score"] = score, ["is_highscore"] = high, ["reach_higher"] = higher, ["is_rank_up"] = rankUp };
        }

        /// <summary>Zero-based place of a marathon score among the players' best scores.</summary>
        int Place(User u, int score) => score <= 0 ? Users.Count : Users.Values.Count(x => x != u && x.marathon_score > score);

        JObject RankData(User u, int score) => new JObject { ["username"] = u.username, ["score"] = score, ["rank"] = Place(u, score) };

        /// <summary>DataInfoManager.RANK_UPDATE: 0 down, 1 stay, 2 up, if this run became the best.</summary>
        int RankUpdate(User u, int run) => Place(u, Math.Max(u.marathon_score, run)) < Place(u, u.marathon_score) ? 2 : 1;

        // ---- the player's data in the client's shapes ----

        static JObject UserData(User u) => new JObject
        {
            ["user_id"] = u.user_id, ["username"] = u.username, ["open_stage"] = u.open_stage, ["open_marathon"] = u.open_marathon,
            ["coin"] = u.coin, ["battery"] = u.battery, ["album_ticket"] = u.album_ticket,
        };

        static int Tut(User u, int column) => u.tutorial.GetValueOrDefault(column) ? 1 : 0;

        static int Level(int points) => Math.Min(10, points / 10 + 1);

        static JObject LightData(User u) => new JObject
        {
            ["light_range_level"] = Level(u.light_range_count), ["light_range_count"] = u.light_range_count,
            ["light_angle_level"] = Level(u.light_angle_count), ["light_angle_count"] = u.light_angle_count,
            ["light_battery_level"] = Level(u.light_battery_count), ["light_battery_count"] = u.light_battery_count,
        };

        /// <summary>Every master item in master order; the battery item (type 0) counts the user's battery.</summary>
        JArray ItemList(User u) => new JArray(ItemRows.Select(x => new JObject
        {
            ["item_id"] = (int)x["item_id"],
            ["count"] = (int)x["item_type"] == 0 ? u.battery : u.items.GetValueOrDefault((int)x["item_id"]),
            ["isLock"] = (int)x["open_stage"] > u.open_stage,
        }));

        static AlbumState Album(User u, int id)
        {
            if (!u.album.TryGetValue(id, out var s)) u.album[id] = s = new AlbumState();
            return s;
        }

        static JObject AlbumData(int id, AlbumState s) => new JObject { ["enemy_id"] = id, ["is_open"] = s.is_open, ["open_hint"] = s.open_hint };

        JArray AlbumList(User u) => new JArray(AlbumIds.Select(id => AlbumData(id, u.album.TryGetValue(id, out var s) ? s : new AlbumState())));
    }
}
