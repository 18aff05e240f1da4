/*
 * Base for objects a Pool hands out: the pool stores itself in Pool when it clones one, and
 * ReturnToPool or either Destroy overload gives the object back, with ReturnToPool throwing when
 * no pool is set.
 */
using UnityEngine;

///<summary>
/// プールできるオブジェクト
/// </summary>
public abstract class PoolableObjectBase : MonoBehaviour
{
   	/// <summary>
    /// Poolクラス実体
    /// </summary>
	public Pool Pool { private get; set; }

    public abstract void Initialize();

    [System.Obsolete("ReturnToPool()を使用してください")]
    public void Destroy(Object obj) { Pool.Return(this); }

    [System.Obsolete("ReturnToPool()を使用してください")]
    public void Destroy(Object obj, float t) { Pool.Return(this); }

    public void ReturnToPool()
    {
        if (Pool)
        {
            Pool.Return(this);
        }
        else
        {
            throw new System.NullReferenceException();
        }
    }
}
