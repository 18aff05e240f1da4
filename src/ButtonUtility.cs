using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ButtonUtility : MonoBehaviour
{
	public void Transition(int name) {
		SingletonBehaviour<TransitionManager>.Instance.SceneTransition(name, false, null, null);
	}
}
