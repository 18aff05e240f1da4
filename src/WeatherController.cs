/*
 * Runs in-game weather. SetData builds a Weather for the stage type: sun and rain switch this
 * controller and the thunder light off, while storm and thunder set a check interval and weights.
 * While the game has started, FixedUpdate adds up time and, each time it passes the interval,
 * rolls for thunder; on a hit it picks small, medium or big by weight, plays the sound and flashes
 * the light. OnFinishGame disables the component, which stops these checks.
 */
using UnityEngine;

/// <summary>
/// 天候コントローラー
/// </summary>
public class WeatherController : MonoBehaviour
{
    [SerializeField]
    private ThunderLight thunder;
    /// <summary>
    /// Stays null until SetData, which must run before IsStart turns true, since FixedUpdate then
    /// reads it every step.
    /// </summary>
    Weather weather;
    float count;
    private bool isStart;
    
    /// <summary>
    /// 天候クラス
    /// </summary>
    public class Weather
    {
        private bool isRain;
        public int interval;
        private int thunderWeight;
        private int smallThunderWeight;
        private int mediumThunderWeight;
        private int bigThunderWeight;

        /// <summary>
        /// 晴れ/雨のみ
        /// </summary>
        public Weather(bool isRain)
        {
            this.isRain = isRain;
            this.interval = 0;
            this.thunderWeight = 0;
            this.smallThunderWeight = 0;
            this.mediumThunderWeight = 0;
            this.bigThunderWeight = 0;
        }

        /// <summary>
        /// 雨/雷雨
        /// </summary>
        public Weather(int interval, int thunderWeight, int smallThunderWeight, int mediumThunderWeight, int bigThunderWeight)
        {
            this.isRain = true;
            this.interval = interval;
            this.thunderWeight = thunderWeight;
            this.smallThunderWeight = smallThunderWeight;
            this.mediumThunderWeight = mediumThunderWeight;
            this.bigThunderWeight = bigThunderWeight;
        }

        public bool CheckThunder()
        {
            // rand covers 0 to 99 and the test is <, so a weight of 50 gives a 50 in 100 chance.
            int rand = Random.Range(0, 100);
            if (rand < this.thunderWeight)
            {
                AppDebug.Log("thunder!");
                return true;
            }
            AppDebug.Log("not thunder!");
            return false;
        }

        /// <summary>
        /// 雷の大きさを抽選
        /// </summary>
        private int CheckThunderSize()
        {
            int[] weightArray = new int[3]
            {
                this.smallThunderWeight,
                mediumThunderWeight,
                bigThunderWeight
            };
            int totalWeight = smallThunderWeight + mediumThunderWeight + bigThunderWeight;
            // rand spans 0 to total-1; with weights 70,20,10, values 0-69 give small, 70-89
            // medium, 90-99 big.
            int rand = Random.Range(0, totalWeight);


            for (int i = 0; i < weightArray.Length; i++)
            {
                if (rand < weightArray[i])
                {
                    return i;
                }
                else
                {
                    rand -= weightArray[i];
                }
            }
            // Reached when all weights are zero: Random.Range(0, 0) returns 0, no weight exceeds
            // it, and the small size is chosen.
            return 0;
        }

        public void Thunder(ThunderLight thunder)
        {
            // CheckThunderSize returns only 0, 1 or 2.
            switch (CheckThunderSize())
            {
                case 0:
                    AppDebug.Log("LOW!");
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_game_thunder");
                    thunder.FlashLow();
                    break;
                case 1:
                    AppDebug.Log("Midium!");
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_game_thunder");
                    thunder.FlashMidium();
                    break;
                case 2:
                    AppDebug.Log("High!");
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_game_thunder");
                    thunder.FlashHigh();
                    break;
                default:
                    AppDebug.Log("error!?");
                    thunder.FlashLow();
                    break;
            }
        }
    }

    private void OnEnable()
    {
        // 終了時
        if (null!=SingletonBehaviour<GameManager>.Instance && SingletonBehaviour<GameManager>.Instance.onFinishGame != null)
        {
            SingletonBehaviour<GameManager>.Instance.onFinishGame += OnFinishGame;
        }
    }

    private void OnDisable()
    {
        // 終了時
        if (null != SingletonBehaviour<GameManager>.Instance && SingletonBehaviour<GameManager>.Instance.onFinishGame != null)
        {
            SingletonBehaviour<GameManager>.Instance.onFinishGame -= OnFinishGame;
        }
    }
 public void SetData(WEATHERTYPE weather_type)
    {
        AppDebug.Log(weather_type);
        switch (weather_type)
        {
            case WEATHERTYPE.SUN:
                weather = new Weather(false);
                // Deactivating the GameObject stops FixedUpdate, so these weathers never roll for
                // thunder.
                gameObject.SetActive(false);
                thunder.gameObject.SetActive(false);
                break;
            case WEATHERTYPE.RAIN:
                weather = new Weather(true);
                gameObject.SetActive(false);
                thunder.gameObject.SetActive(false);
                break;
            case WEATHERTYPE.STORM:
                // Storm checks every 5 seconds at 50 in 100, with sizes weighted 70, 20 and 10;
                // thunder below checks every second at 20 in 100, with sizes 30, 30 and 40.
                weather = new Weather(5, 50, 70, 20, 10);
                break;
            case WEATHERTYPE.THUNDER:
                weather = new Weather(1, 20, 30, 30, 40);
                break;
            default:
                Debug.LogError("weather_typeが設定されていません");
                break;
        }
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void OnFinishGame()
    {
        // Turning enabled off stops FixedUpdate and runs OnDisable, which removes this handler.
        enabled = false;
    }

    private void FixedUpdate()
    {
        if(SingletonBehaviour<GameManager>.Instance.IsStart)
        {
            count += Time.deltaTime;

            // The roll happens on the first step where count exceeds interval, e.g. just after 5
            // seconds for a storm.
            if (count <= weather.interval)
            {
                return;
            }
            else
            {
                if (weather.CheckThunder())
                {
                    weather.Thunder(thunder);
                }
                // count restarts after every roll, hit or miss.
                count = 0;
            }


        }

       
    }

}
