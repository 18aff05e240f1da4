/*
 * Recycles copies of one prefab. Instantiate takes a previously returned copy from the queue when
 * there is one, otherwise it clones the prefab; in both cases it places the copy and calls
 * Initialize. Return deactivates a copy and queues it for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームオブジェクトのプールクラス
/// </summary>
public class Pool : MonoBehaviour
{
    [SerializeField]
    private PoolableObjectBase poolObject = null;

    /// <summary>
    /// This is only the queue's starting capacity; the queue grows past it as more copies are
    /// returned.
    /// </summary>
    private const int poolSize = 3;

    private readonly Queue<PoolableObjectBase> poolQueue = new Queue<PoolableObjectBase>(poolSize);

    /// <summary>
    /// Tを設定するバージョン
    /// </summary>
    public T Instantiate<T>(Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null) where T : PoolableObjectBase
    {
        //リサイクル品の特性上T:Componentでは受け取れなかったので、無理やりキャストで返してます
        return (T)(object)Instantiate(position, rotation, scale);

    }

    /// <summary>
    /// メソッドの使い方は本物のInstantiateと同じ
    /// </summary>
    public PoolableObjectBase Instantiate(Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null)
    {
        // A null argument falls back to the prefab's own transform value.
        position = position != null ? position : poolObject.transform.position;
        rotation = rotation != null ? rotation : poolObject.transform.rotation;
        scale = scale != null ? scale : poolObject.transform.localScale;

        PoolableObjectBase poolInstance;
        if (poolQueue.Count > 0)
        {
            poolInstance = poolQueue.Dequeue();
            poolInstance.gameObject.SetActive(true);
            poolInstance.transform.position = (Vector3)position;
            poolInstance.transform.rotation = (Quaternion)rotation;
            poolInstance.transform.localScale = (Vector3)scale;

            poolInstance.Initialize();
        }
        else
        {
            // プールが空いていなかったら Instantiate して使用する
            poolInstance = Instantiate(poolObject, (Vector3)position, (Quaternion)rotation);
            poolInstance.transform.localScale = (Vector3)scale;

            // Only fresh clones get their Pool set; a reused copy keeps the one it got when
            // cloned, so ReturnToPool works for both.
            poolInstance.Pool = this;
            poolInstance.Initialize();
        }
        return poolInstance;
    }

    public void Return(PoolableObjectBase returnObject)
    {
        returnObject.gameObject.SetActive(false);
        poolQueue.Enqueue(returnObject);
    }
}
