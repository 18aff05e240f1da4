/*
 * Stores callbacks for an Animator's object. StartAction runs a play step and remembers one end
 * callback, which EndAction fires later. Named callbacks are kept by key so that PlayAction can
 * run them.
 */
using System.Collections.Generic;
using UnityEngine;


public class AnimationEvent : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    private Dictionary<string, System.Action> actionDic;

    private System.Action endAction;

    public Animator EventAnimation { get { return animator; } }



    private void Awake()
    {
        // Replaces any Animator set in the inspector with the one on this same object, or with
        // null if the object has none.
        animator = gameObject.GetComponent<Animator>();
    }

    public void EndAction()
    {
        if (endAction != null)
        {
            endAction();
        }
    }

    public void StartAction(System.Action play, System.Action action = null)
    {
        // Stored before play runs, so a play step that finishes at once still reaches the new end
        // callback; each call replaces the previous one, including with null.
        endAction = action;

        if (play != null)
        {
            play();
        }
    }

    public void SetAction(string key, System.Action action)
    {
        if (actionDic == null) actionDic = new Dictionary<string, System.Action>();

        // Dictionary.Add throws ArgumentException if the key is already registered, so each key
        // can be set only once.
        actionDic.Add(key, action);
    }

    public void PlayAction(string key)
    {
        if (actionDic == null) { return; }

        if (actionDic.ContainsKey(key) && actionDic[key] != null)
        {
            actionDic[key]();
        }
    }
}
