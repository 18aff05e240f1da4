/*
 * Each Initialize starts a coroutine that waits until the particle system, children included, is
 * no longer alive and then returns this object to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// プール可能なパーティクル
/// </summary>
public class PoolableParticle : PoolableObjectBase
{
    [SerializeField]
    private ParticleSystem particle = null;

    public ParticleSystem Particle { get { return particle; } }

    public override void Initialize()
    {

        if (particle)
        {
            StartCoroutine(StartParticle());
        }
    }

    IEnumerator StartParticle()

    {
        yield return new WaitWhile(() => particle.IsAlive(true));
        ReturnToPool();
    }
}
