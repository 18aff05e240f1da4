/*
 * Pooled marker that shows its sprite for effectTime seconds when a collider tagged targetTag
 * enters its trigger or Effect is called, then hides it and, if onlyOneShot is set, returns to the
 * pool.
 */
using System.Collections;
using UnityEngine;

public class DiscoverEffect : PoolableObjectBase
{
    [SerializeField]
    private string targetTag;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private float effectTime = 2f;
    private float defaultEffectTime;
    [SerializeField]
    private bool onlyOneShot;

    private Coroutine effectCoroutine;

    public override void Initialize()
    {
        defaultEffectTime = effectTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(targetTag))
        {
            Effect();
        }
    }

    public void Effect()
    {
        spriteRenderer.enabled = true;
        // Calls while the timer runs only re-enable the sprite; the running coroutine still hides
        // it when its original wait ends.
        if(effectCoroutine == null)
        {
            effectCoroutine = StartCoroutine(EffectCoroutine());
        }
    }

    private IEnumerator EffectCoroutine()
    {
        yield return new WaitForSeconds(effectTime);
        spriteRenderer.enabled = false;
        // Restores the value captured in Initialize, so each run waits the configured time.
        effectTime = defaultEffectTime;
        effectCoroutine = null;
        if (onlyOneShot)
        {
            ReturnToPool();
        }
    }
}
