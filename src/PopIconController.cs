/*
 * Shows the enemy's sprite on the icon and sets its local height to 1.0 when the album marks that
 * enemy's pattern as Width, otherwise to 0.35.
 */
using Master;
using UnityEngine;

public class PopIconController : MonoBehaviour
{
    public SpriteRenderer icon;
    const float RAISE_HEIGHT = 1.0f;
    const float NORMAL_HEIGHT = 0.35f;

    public void SetData(int enemyId)
    {
        icon.sprite = SingletonBehaviour<GameManager>.Instance.GetSprite(enemyId);
        var pattern = SavableSingletonBase<EnemysAlbum>.Instance.GetEnemyAlbumDataByEnemyID(enemyId).albumCharaPattern;
        if (pattern == AlbumCharaPattern.Width)
        {
            icon.transform.localPosition = new Vector3(0, RAISE_HEIGHT, 0);
        }
        else
        {
            icon.transform.localPosition = new Vector3(0, NORMAL_HEIGHT, 0);
        }
    }
}
