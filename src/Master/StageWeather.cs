/*
 * Picks a stage weather at random from a weighted deck. The deck row is found by id, and its four
 * weights choose sun, rain, storm or thunder in proportion to their values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Master
{
    public class StagesWeather : SavableSingletonBase<StagesWeather>
    {
        [UnityEngine.SerializeField] private List<StageWeather> m_stageweatherList;
        public List<StageWeather> weatherList => m_stageweatherList;

        public WEATHERTYPE GetWeather(int id)
        {
            // First throws when no deck has the id.
            return weatherList.First(x => x.deck_id == id).SelectWeather();
        }
    }
}

[System.Serializable]
public class StageWeather
{
    public int deck_id;
    public int sun_weight;
    public int rain_weight;
    public int storm_weight;
    public int thunder_weight;

    public WEATHERTYPE SelectWeather()
    {
        int[] deck = {sun_weight, rain_weight, storm_weight, thunder_weight};
        AppDebug.LogError(deck.Sum());
        int sum = deck.Sum();
        // Draws a number from 1 to the sum inclusive, then subtracts the weights in order. For
        // example, with weights 5,3,2,0 a draw of 7 passes sun (7>5), leaves 2, and picks rain
        // (2<=3).
        int select = UnityEngine.Random.Range(1, sum+1);

        for (int i = 0; i < deck.Length; i++)
        {
            if (select <= deck[i])
            {
                return (WEATHERTYPE)i;
            }
            select -= deck[i];
        }
        // Reached only when no weight absorbs the draw, for example when every weight is zero: the
        // draw is then 1 and no weight reaches it.
        return WEATHERTYPE.SUN;
    }

    public override string ToString()
    {
        return $"id:{deck_id},sun:{sun_weight},rain:{rain_weight},storm{storm_weight},tunder:{thunder_weight}";
    }
}
