/*
 * Runs an action once on press and then repeatedly while held: StartPush fires it, Update counts
 * frames of delay before repeating, and StopPush ends the hold.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RepeatButton : MonoBehaviour
{
    private const int COUNT_UP_NUM = 20;
    private const int REPEAT_COUNT = 2;

    private System.Action action;
    int counter;
    int repeatCounter;
    private bool push;


    public void StartPush()
    {
        this.push = true;
        action();
    }

    public void StopPush()
    {
        this.push = false;
        counter = 0;
    }

    private void Update()
    {
        if (this.push)
        {
            if (COUNT_UP_NUM <= counter)
            {
                // After 20 counted frames, repeatCounter goes 0, 1, 2 over two frames and the
                // action fires on the third, then it restarts at 0; StopPush does not clear it.
                if (REPEAT_COUNT <= repeatCounter)
                {
                    action();
                    repeatCounter = 0;
                }
                else
                {
                    repeatCounter++;
                }
            }
            else
            {
                counter++;
            }

        }
    }

    /// <summary>
    /// 押したときのアクションを渡す(リピートで実行する)
    /// </summary>
    public void SetAction(System.Action action)
    {
        this.action = action;
    }


}
