/*
 * Casts a fan of rayNum NavMesh rays from the enemy, the first aimed at the player and each next
 * one turned further around the vertical axis, yielding a frame after every ray so one scan is
 * spread over several frames. Each ray's hit distance becomes a score, with the ray toward the
 * player scored zero and its two neighbours halved. The index of the highest score is kept so
 * GetBestFarPoint can hand the enemy a far NavMesh point that lies away from the player. Trigger
 * contacts are passed on to the owning EnemyBase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// プレイヤー探知
/// </summary>
public class EnemySensor : MonoBehaviour {
    [SerializeField] EnemyBase enemy;
    [SerializeField] Transform target = null;

    NavMeshHit[] hits;
    bool[] isHits;
    float[] points;
    int maxDisNum;

    [SerializeField, Range(5, 15)] int rayNum = 8;

    public Transform Target {
        set => target = value;
        get => target;
    }

    public int RayNum {
        get => rayNum;
        set => rayNum = value;
    }

    void Start() {
        if (!enemy) {
            enemy = GetComponentInParent<EnemyBase>();
        }
        StartCoroutine(RaycastCoroutine());
    }

    IEnumerator RaycastCoroutine() {
        // The arrays are sized from rayNum once, when the coroutine starts.
        hits = new NavMeshHit[rayNum];
        isHits = new bool[rayNum];
        points = new float[rayNum];

        // 360 / rayNum is integer division: 8 rays give 45 degrees each, while 7 give 51.
        Quaternion directionOffset = Quaternion.Euler(0, 360 / rayNum, 0);
        while (true) {
            // Until PlayerManager has a player registered, the coroutine retries once per frame
            // without scanning.
            if (!target) {
                var player = SingletonBehaviour<PlayerManager>.Instance.GetPlayer();
                if (player) {
                    target = player.transform;
                }

                yield return null;
                continue;
            }

            // Both points are flattened to y = 5, so the direction is horizontal no matter what
            // height difference there is.
            Vector3 playerPosition = new Vector3(target.position.x, 5, target.position.z);
            Vector3 enemyPosition =
                new Vector3(transform.position.x, 5, transform.position.z);
            Vector3 playerDirection = playerPosition - enemyPosition;
            playerDirection.Normalize();

            for (int i = 0; i < rayNum; ++i) {
                // The end point is taken before the direction is rotated, so ray 0 aims straight
                // at the player and ray i is turned by i steps.
                Vector3 targetPosition = transform.position + playerDirection * 10000.0f;
                playerDirection = directionOffset * playerDirection;
                isHits[i] = NavMesh.Raycast(transform.position, targetPosition, out hits[i],
                    NavMesh.AllAreas);

                // Ray 0 points at the player and scores 0. Rays 1 and rayNum-1 sit beside it
                // around the circle and score half their distance. For example, a 400-unit hit on
                // ray 1 scores 200.
                if (i == 0) {
                    points[i] = 0;
                } else if (i == 1 || i == hits.Length - 1) {
                    points[i] = hits[i].distance * 0.5f;
                }
                else {
                    points[i] = hits[i].distance; 
                }

                yield return null;
            }

            maxDisNum = 0;
            for (int i = 0; i < rayNum; i++) {
                // Because the comparison is <=, a tie goes to the later index. The coroutine
                // yields only when the best index changes.
                if (points[maxDisNum] <= points[i]) {
                    maxDisNum = i;
                    yield return null;
                }
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Returns the NavMesh hit position of the ray that currently holds the best score.
    /// </summary>
    public Vector3 GetBestFarPoint() {
        return hits[maxDisNum].position;
    }

    private void OnTriggerEnter(Collider other) {
        if (enemy) {
            enemy.OnHitSensor(other);
        }
    }
}
