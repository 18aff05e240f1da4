/*
 * Gives buttons a one-argument hook that asks TransitionManager to change to the scene with the
 * given index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ButtonUtility : MonoBehaviour
{
	public void Transition(int scene) {
		SingletonBehaviour<TransitionManager>.Instance.SceneTransition(scene, false, null, null);
	}
}
