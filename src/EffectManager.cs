/*
 * Hands out pooled particle effects by name: each EffectName maps to its own serialized Pool, and
 * the returned PoolableParticle can be attached to a parent. Every enum value needs a case here,
 * since an unknown value throws ArgumentOutOfRangeException instead of returning null.
 */
using System;
using UnityEngine;

public class EffectManager : SingletonBehaviour<EffectManager>
{
	[SerializeField]
	private Player player;

    #region localData
    [SerializeField]
    private Pool clearEffectPool;
    [SerializeField]
    private Pool getEffectPool;
    [SerializeField]
    private Pool setEffectPool;
    [SerializeField]
    private Pool weakenEffectPool;
    [SerializeField]
    private Pool footstampEffectPool;
    [SerializeField]
    private Pool unionEffectPool;
    [SerializeField]
    private Pool unionMaterialEffectPool;
    #endregion

    public PoolableParticle Effect(EffectName effectName, Vector3? position = null, Quaternion? quaternion = null, Vector3? scale = null, Transform parent = null)
    {
        PoolableParticle effect = null;

        switch (effectName)
        {
            case EffectName.ObjectClearEffect:
	            effect = clearEffectPool.Instantiate<PoolableParticle>(position, quaternion, scale);
                break;

            case EffectName.ObjectGetEffect:
	            effect = getEffectPool.Instantiate<PoolableParticle>(position, quaternion, scale);
                break;

            case EffectName.ObjectSetEffect:
	            effect = setEffectPool.Instantiate<PoolableParticle>(position, quaternion, scale);
                break;

            case EffectName.EnemyWeakenEffect:
	            effect = weakenEffectPool.Instantiate<PoolableParticle>(position, quaternion, scale);
                break;

            case EffectName.FootstampEffect:
	            // Footstamp, union and union material effects are taken from their pools without
	            // the scale argument, so a scale passed for them is ignored.
	            effect = footstampEffectPool.Instantiate<PoolableParticle>(position, quaternion);
                break;

            case EffectName.UnionEffect:
	            effect = unionEffectPool.Instantiate<PoolableParticle>(position, quaternion);
                break;

            case EffectName.UnionMaterialEffect:
	            effect = unionMaterialEffectPool.Instantiate<PoolableParticle>(position, quaternion);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(effectName), effectName, null);
        }

		// SetParent with its default keeps the world position, rotation and scale the pool gave
		// the effect instead of making them relative to parent.
		if (parent)
		{
			effect.transform.SetParent(parent);
		}

	    return effect;
    }
}
