/*
 * Shows one album entry as a character image, with a shadow copy of the same sprite covering it
 * while the entry's is_open flag is false. A tap plays a button sound and asks AlbumManager to
 * open the detail view, keeping whatever entry the detail view hands back.
 */
using UnityEngine;
using UnityEngine.UI;



public class AlbumCharaData : MonoBehaviour
{
    [SerializeField]
    private UserAlbumData userAlbumData;

    [SerializeField]
    private Image charaImage;

    [SerializeField]
    private Image shadowImage;

    [SerializeField]
    private Button button;



    public void SetData(UserAlbumData userAlbumData)
    {
        // Only logs whether the argument is null; the next line still dereferences it.
        AppDebug.Log(userAlbumData == null);

        Sprite sprite = SingletonBehaviour<AlbumManager>.Instance.GetSprite(userAlbumData.enemy_id);
        charaImage.sprite = sprite;
        
        this.userAlbumData = userAlbumData;

        if (shadowImage != null)
        {
            shadowImage.sprite = sprite;
            shadowImage.gameObject.SetActive(!userAlbumData.is_open);
        }
    }

    public void OnPush()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
        SingletonBehaviour<AlbumManager>.Instance.OpenDetail(userAlbumData, (album) =>
        {
            // Replacing the stored entry means a later tap opens the detail view with the entry it
            // last returned.
            userAlbumData = album;
        });
    }

}
