/*
 * One button row in the how-to-play list. SetData stores the tutorial type, label and parent, then
 * registers a click listener. The listener plays a sound and opens a SlideModal under the parent.
 * It fills that modal with the master tutorial entries for the stored type.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayElement : MonoBehaviour {
    [SerializeField] Text name;
    Transform parent;
    Tutorial_Type type;

    public void SetData(Tutorial_Type type,string name,Transform parent) {
        this.type = type;
        this.name.text = name;
        this.parent = parent;
        // Each SetData call adds another listener, so a row set up twice opens two slide modals
        // per click.
        GetComponent<Button>().onClick.AddListener(
            () => {
               AudioManager.Instance.PlaySE("se_button_3");                
                var slideModal = Resources.Load<SlideModal>("Prefabs/UI/Modal/Slide/SlideModal");
                AppDebug.Log(slideModal==null);
                if (null != slideModal) {
                    var item = Instantiate(slideModal,parent);
                    AppDebug.Log(type);
                    var list = Master.TutotialDataList.Instance.GetTutorialByType( type);
                    // Indexing entry 0 requires the master data to hold at least one tutorial for
                    // this type.
                    AppDebug.Log(list[0].ToString());
                    item.CreateData(list, null);
                }
               
            });
    }
}
