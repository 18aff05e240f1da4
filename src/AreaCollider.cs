/*
 * Trigger volume that tags whatever enters it with its area. An entering enemy gets the area set
 * by SetAreaName, and so does an entering player, whose new area is also passed to the game
 * manager. A player leaving the volume is put back to the corridor area.
 */
using UnityEngine;

public class AreaCollider : MonoBehaviour
{
    [SerializeField]
    private BoxCollider boxCollider;

    private AreaName thisAreaName;
    private Player player;

    public void SetSize(Vector3 size)
    {
        boxCollider.size = size;
    }

    public void SetSize(float x, float y, float z)
    {
        boxCollider.size = new Vector3(x, y, z);
    }

    public void SetAreaName(AreaName areaName)
    {
        thisAreaName = areaName;
    }

    void OnTriggerEnter(Collider other)
    {
        // otherにコリジョンに入ってきたRigidbodyなどの情報が入る
        if (other.CompareTag("Enemy"))
        {
            var enemy = other.GetComponent<EnemyBase>();
            enemy.CurrentAreaName = thisAreaName;
        }

        if (other.CompareTag("Player"))
        {
            var manager = SingletonBehaviour<PlayerManager>.Instance;
            // The player's area is written first, so the value read back on the next line is this
            // trigger's area.
            manager.GetPlayer().CurrentAreaName = thisAreaName;

            SingletonBehaviour<GameManager>.Instance.SetAreaInfo(manager.GetPlayer().CurrentAreaName);

        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // The Player component is looked up on the first exit only and reused after that.
            // Enemy areas are not reset on exit.
            if (null == player)
            {
                player = other.GetComponent<Player>();
            }
            player.CurrentAreaName = AreaName.Corridor;
        }
    }



}
