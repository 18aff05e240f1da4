/*
 * Shows a random tip on enable and a new random one every 10 seconds, while ChangeNextTips steps
 * to the next tip in order.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsModal : MonoBehaviour
{
    /// <summary>
    /// Tipsタイトル
    /// </summary>
    [SerializeField] private Text title;
    /// <summary>
    /// Tips説明ボックス
    /// </summary>
    [SerializeField] private Text message;
    private int currentTipsNum;
    private const int SECONDSPERTIPS = 10;
    private float time;
    /// <summary>
    /// Tips準備
    /// </summary>
    private Tips[] tipsArray = new Tips[]
    {
        new Tips("豆知識","予備電池はステージに\n落ちていることもあるよ！"),
        new Tips("豆知識","図鑑で展示物をタップすると、\n展示物のエピソードが見れるよ！"),
        new Tips("豆知識","ショップではライトの強化と、\nアイテムの購入が出来るよ！"),
        new Tips("豆知識","高難易度のステージは、\n移動系と探知系アイテムを\n駆使しよう！"),
        new Tips("豆知識","設定は、ゲーム中の音量変更や、\n遊び方の説明が見れるよ！"),
        new Tips("豆知識","展示物にライトを当てると、\n逃げる速度が遅くなる！"),
        new Tips("豆知識","ライトを消すと、\n展示物に気づかれにくくなるよ！"),
        new Tips("豆知識","合体展示物の中には、\nとってもレアな展示物も！"),
        new Tips("豆知識","マラソンモードで順位を競おう！"),
        new Tips("豆知識","速く警備をこなして報酬アップ！"),
    };

    private void OnEnable()
    {
        ChangeTips();
    }

    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime gives the fixed step, so time counts seconds; ChangeTips
        // resets it and may draw the tip already shown.
        time += Time.deltaTime;
        if(time > SECONDSPERTIPS)
        {
            ChangeTips();
        }
    }
    
    public void ChangeTips()
    {
        // The int overload of Random.Range excludes its upper bound, so Length lets every tip be
        // drawn.
        int rand = Random.Range(0, tipsArray.Length);
        currentTipsNum = rand;
        var tips = tipsArray[rand];
        title.text = tips.title;
        message.text = tips.message;
        time = 0;
    }

    public void ChangeNextTips()
    {
        // Wraps from the last tip to the first: with 10 tips, index 9 becomes -1 and then 0.
        if(currentTipsNum == tipsArray.Length-1)
        {
            currentTipsNum = -1;
        }
        currentTipsNum++;
        var tips = tipsArray[currentTipsNum];
        title.text = tips.title;
        message.text = tips.message;
        // Resetting time here means a manual step also delays the next automatic change by the
        // full 10 seconds.
        time = 0;
    }
}

public class Tips
{
    public string title;
    public string message;

    public Tips(string title, string message)
    {
        this.title = title;
        this.message = message;
    }
}
