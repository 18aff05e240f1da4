using UnityEngine;
using UnityEngine.UI;

/// <summary> 探照灯レベルアップ演出要素クラス </summary>
public class LightUpEffectElement : MonoBehaviour {
	//=== 定数 ===
	/// <summary> 加算値 </summary>
	private float fillCount = 0.05f; 

	//=== 変数 ===
	/// <summary> ゲージ </summary>
	[SerializeField] private Image gage = default;
	/// <summary> 前レベルテキスト </summary>
	[SerializeField] private Text beforeLevelText = default;
	/// <summary> 後レベルテキスト </summary>
	[SerializeField] private Text afterLevelText = default;
	/// <summary> 矢印アニメータ― </summary>
	[SerializeField] private Animator arrowAnim = default;
	/// <summary> 変更前レベル </summary>
	private int beforeLevel = 1;
	/// <summary> last表示レベル </summary>
	private int finishLevel = 10;
	/// <summary> last表示割合 </summary>
	private float finishFill = 1.0f;
	/// <summary> 現在の所持レベル </summary>
	private int nowLevel;
	/// <summary> スタートフラグ </summary>
	private bool isStart;
	/// <summary> 演出親 </summary>
	[SerializeField] private Transform levelUpParent = default;
	/// <summary> 演出イメージ </summary>
	private AnimationEvent levelUpImage;

	//=== 関数 ===
	/// <summary> Start </summary>
	private void Start() {
		// Loaded once here; if the load fails, LevelUp would fail at the first filled gauge.
		levelUpImage = Resources.Load<AnimationEvent>( "Prefabs/Item/Shop/LevelUpImage" );
		if (null == levelUpImage) { AppDebug.LogError( "PathNull:LevelUpImage" ); }
	}


	/// <summary> FixedUpdate </summary>
	private void FixedUpdate() {
		if (isStart) {
			// The gauge fills up and rolls over once for each level still to gain, then fills to
			// the final fraction.
			if (finishLevel > nowLevel) {
				LevelUp();
			} else if (finishFill >= gage.fillAmount) {			// 最終レベル演出
				LevelUp();
				// Clamped so the overshoot from the fixed step does not leave it past finishFill.
				if (gage.fillAmount >= finishFill) {
					gage.fillAmount = finishFill;
					arrowAnim.Play( "anim_ArrowLevelUpEnd" );
					isStart = false;
				}
			}
		}
	}


	/// <summary> データ設定 </summary>
	/// <param name="data"> 探照灯表示要素データ </param>
	public void SetData(LightElementData data) {
		beforeLevel = (data.userPoint / 10) + 1;
		beforeLevelText.text = "Lv " + beforeLevel.ToString();

		finishLevel = (data.userPoint + data.upPoint) / 10 + 1;
		// The final gauge position is the fraction within the last level, e.g. 37 + 5 = 42 points
		// gives level 5 at 0.2.
		finishFill = ( (data.userPoint + data.upPoint) % 10 ) / 10.0f;

		nowLevel = beforeLevel;
		gage.fillAmount = 0;
		beforeLevelText.text = "Lv " + beforeLevel.ToString();
		afterLevelText.text = "Lv " + nowLevel.ToString();
		isStart = true;
	}


	/// <summary> レベルアップ演出 </summary>
	private void LevelUp() {
		// Adds 0.05 per fixed step, so a full level takes 20 steps.
		gage.fillAmount += fillCount;
		if (gage.fillAmount >= 1) {
			AnimationEvent levelUpEffect = Instantiate( levelUpImage, levelUpParent );
			SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_button_5" );
			levelUpEffect.StartAction( null, () => Destroy( levelUpEffect.gameObject ) );

			arrowAnim.Play( "anim_ArrowLevelUp" );

			nowLevel++;
			gage.fillAmount = 0;

			// パーフェクトレベル判定
			if (nowLevel == 10) {
				afterLevelText.text = "Lv MAX";
				afterLevelText.color = new Color( 1, 1, 0, 1 );
				gage.fillAmount = 1;
				gage.color = new Color( 1, 1, 0, 1 );
				arrowAnim.Play( "anim_ArrowLevelUpEnd" );
				isStart = false;
				return;
			}

			// レベルアップか確認
			if (beforeLevel < nowLevel) {
				afterLevelText.color = new Color( 0, 1, 0, 1 );
			}

			// レベル表記処理
			afterLevelText.text = "Lv " + nowLevel.ToString();
		}
	}
}
