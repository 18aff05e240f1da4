/*
 * Opens a slide modal holding the tutorial pages stored for a type and step, and calls the given
 * callback when the modal invokes its completion action. If the prefab can't be loaded, nothing is
 * shown and the callback never runs.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Master;
using DG.Tweening;
using UnityEngine.UI;
public class TutorialManager : SingletonBehaviour<TutorialManager>
{

    [SerializeField]
    Transform parent;

    public void CreateModal(Tutorial_Type type, TutorialStep step = TutorialStep.Default, Action callback = null)
    {
        var slideModalPrefab = Resources.Load<SlideModal>("Prefabs/UI/Modal/Slide/SlideModal");
        if (null != slideModalPrefab)
        {
            var slidePanel = Instantiate(slideModalPrefab, parent);

            var tutorialData = SavableSingletonBase<TutotialDataList>.Instance.GetTutorialByStep(type, (int)step);

            slidePanel.CreateData(tutorialData, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            });


        }
    }
}
