/*
 * Every half second, fades the compass sprites out while the player carries an enemy and in
 * otherwise, then turns the needle toward the nearest enemy on the horizontal plane. Each fade
 * runs to completion before the needle is updated, so one cycle takes the fade time plus the 0.5
 * second wait. EnemyManager is fetched once in Start and queried on every cycle.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Compass : MonoBehaviour
{
    EnemyManager enemyManager;

    [SerializeField]
    private Player player;

    [SerializeField]
    private GameObject needlePivot;

    [SerializeField]
    private SpriteRenderer[] sprites;

    /// <summary>
    /// Only the alpha channel is non-zero, so adding or subtracting this changes transparency by
    /// 0.1 and leaves RGB unchanged.
    /// </summary>
    Color fadeRacio = new Color(0, 0, 0, 0.1f);

    private void Start()
    {
        enemyManager = SingletonBehaviour<EnemyManager>.Instance;

        StartCoroutine(UpdateCoroutine());
    }

    IEnumerator UpdateCoroutine()
    {
        EnemyBase nearestEnemy = null;
        Transform playerTransform = null;
        Transform enemyTransform = null;
        Vector3 enemyPosition = Vector3.zero;
        Vector3 playerPosition = Vector3.zero;
        Vector3 difference = Vector3.zero;
        Vector3 axis = Vector3.zero;
        float angle = 0;

        var compassInterval = new WaitForSeconds(0.5f);

        while (true)
        {
            if (player.CarriedEnemy)
            {
                yield return StartCoroutine(FadeOutCoroutine());
            }
            else
            {
                yield return StartCoroutine(FadeInCoroutine());
            }

            nearestEnemy = enemyManager.GetNearestEnemy(player.transform);

            if (nearestEnemy)
            {
                enemyTransform = nearestEnemy.transform;
                playerTransform = player.transform;
                // Heights are dropped so the angle to the enemy is measured in the XZ plane.
                enemyPosition = new Vector3(enemyTransform.position.x, 0.0f, enemyTransform.position.z);
                playerPosition = new Vector3(playerTransform.position.x, 0.0f, playerTransform.position.z);
                difference = enemyPosition - playerPosition;
                axis = Vector3.Cross(playerTransform.forward, difference);
                // Vector3.Angle is unsigned, from 0 to 180, so the sign comes from the cross
                // product's y. Example: forward (0,0,1) and an enemy straight to the right at
                // (1,0,0) give a cross of (0,1,0), so the angle is +90; an enemy to the left gives
                // -90.
                angle = Vector3.Angle(playerTransform.forward, difference) * (axis.y < 0.0f ? -1 : 1);

                // Rotates the needle about its local Z over 0.5 seconds; when there is no enemy
                // the needle keeps its last angle.
                needlePivot.transform.DOLocalRotate(new Vector3(0f, 0f, angle), 0.5f);
            }

            yield return compassInterval;
        }
    }
    IEnumerator FadeOutCoroutine()
    {
        // Each pass lowers the alpha of every still-visible sprite by 0.1 and waits two frames
        // after each one. The loop ends once the first two sprites are below 0.1, so sprites needs
        // at least two entries; starting from full alpha this takes about ten passes.
        while (true)
        {
            foreach (var c in sprites)
            {
                if (c.color.a > 0)
                {
                    c.color = c.color - fadeRacio;

                    yield return null; //次のフレームに処理が戻ってくるのを待つ
                    yield return null; //次のフレームに処理が戻ってくるのを待つ
                }
            }

            if (sprites[0].color.a < 0.1f)
            {
                if (sprites[1].color.a < 0.1f)
                {
                    yield break;
                }
            }
        }
    }

    IEnumerator FadeInCoroutine()
    {
        // Mirror of the fade out; when every sprite is already opaque, it returns in the same
        // frame without waiting.
        while (true)
        {
            foreach (var c in sprites)
            {
                if (c.color.a < 1)
                {
                    c.color = c.color + fadeRacio;

                    yield return null; //次のフレームに処理が戻ってくるのを待つ
                    yield return null; //次のフレームに処理が戻ってくるのを待つ
                }
            }

            if (sprites[0].color.a >= 1f)
            {
                if (sprites[1].color.a >= 1f)
                {
                    yield break;
                }
            }
        }
    }
}
