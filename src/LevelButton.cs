/*
 * Marks one level-select button as chosen by showing its highlight image only when the id passed
 * to CheckActive equals its own levelId. animName, which defaults to "Easy", is exposed read-only.
 */
using UnityEngine;
using UnityEngine.UI;



public class LevelButton : MonoBehaviour
{
    [SerializeField]
    private int levelId;

    [SerializeField]
    private Image activeImage;

    [SerializeField]
    private Button button;

    [SerializeField]
    private string animName = "Easy";

    public string AnimName { get { return animName; } }
    


    public void CheckActive(int id)
    {
        if(id != levelId)
        {
            activeImage.enabled = false;
            return;
        }

        activeImage.enabled = true;
    }
}
