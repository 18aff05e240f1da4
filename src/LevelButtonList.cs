/*
 * Handles a level button press. Every button updates its highlight for the chosen id, and the
 * "ScrollOut" animation starts. The stage objects are swapped only in the end callback, so the new
 * stage appears when AnimationEvent.EndAction is called, while the button sound plays right away.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelButtonList : MonoBehaviour
{
    [SerializeField]
    private AnimationEvent scrollAnimEvent;

    [SerializeField]
    private LevelButton[] levelButtonList;

    [SerializeField]
    private GameObject[] stageList;

    public void PushLevelButton(int id)
    {
        for (int i = 0; i < levelButtonList.Length; i++)
        {
            levelButtonList[i].CheckActive(id);
        }

        scrollAnimEvent.StartAction(() =>
        {
            scrollAnimEvent.EventAnimation.Play("ScrollOut");
        },
        () =>
        {
            for (int i = 0; i < stageList.Length; i++)
            {
                // id is also the stage index: id 1 shows stageList[1] and hides the rest, and an
                // id beyond the list hides them all.
                if(id != i)
                {
                    stageList[i].SetActive(false);
                }
                else
                {
                    stageList[i].SetActive(true);
                }
            }
        });

        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
    }
}
