/*
 * On Start, scales this object uniformly by the ratio of screen height to width measured against
 * 16:9, and multiplies its local position by the same factor so that its offset from the parent
 * grows or shrinks with it; the scale is computed the same way on both sides of the 2:1 aspect
 * check.
 */
using UnityEngine;

/// <summary>
/// 比率の変更に合わせて効果ビームのスケールを変更する処理
/// </summary>
public class SetSpriteBounds : MonoBehaviour
{
	void Start()
	{
		if (TerminalManager.aspect.x / TerminalManager.aspect.y >= 2f)
		{

			float ySize = TerminalManager.screenSize.y / TerminalManager.screenSize.x;

			float spArSize = 0.5625f;//16:9

			// Example: a screenSize of (2160, 1080) gives 0.5 / 0.5625 ≈ 0.889, which shrinks the
			// object and pulls it toward the parent origin by that factor; a 16:9 screen gives
			// exactly 1.
			ySize = ySize / spArSize;

			Debug.Log(ySize);

			Transform spTransform = this.GetComponent<Transform>();

			spTransform.localScale = new Vector3(1.0f * ySize, 1.0f * ySize, 1.0f * ySize);

			spTransform.localPosition *= ySize;
		}
		else
		{
			
			float ySize = TerminalManager.screenSize.y / TerminalManager.screenSize.x;

			float spArSize = 0.5625f;//16:9

			ySize = ySize / spArSize;

			Debug.Log(ySize);

			Transform spTransform = this.GetComponent<Transform>();

			spTransform.localScale = new Vector3(1.0f * ySize, 1.0f * ySize, 1.0f * ySize);

			spTransform.localPosition *= ySize;
		}
	}
}
