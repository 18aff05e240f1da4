/*
 * Bobs this object by looping a one-second linear tween of its local Y toward -45. The tween is
 * created on the first enable, restarted from its start on later enables, paused on disable and
 * killed on destroy.
 */
using DG.Tweening;
using UnityEngine;

public class ClickWaitingIndicator : MonoBehaviour
{
	private Tweener tweener;

	private void OnEnable() {
		if (tweener == null) {
			tweener = transform.DOLocalMoveY(-45, 1f)
							   .SetEase(Ease.Linear)
							   .SetLoops(-1);
		} else {
			tweener.Restart();
		}
	}

	private void OnDisable() {
		tweener.Pause();
	}

	private void OnDestroy() {
		tweener.Kill();
	}
}
