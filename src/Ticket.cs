/*
 * Shows the user's remaining album tickets, taken from NetManager's userdata, as a row of icons
 * and a count label. Start draws it once, so UpdateTicket must be called again after the count
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;



public class Ticket : MonoBehaviour
{
    [SerializeField]
    Image[] ticketList;

    [SerializeField]
    Text countText;

    private void Start()
    {
        UpdateTicket();
    }

    public void UpdateTicket()
    {
        int albumTicket = SingletonBehaviour<NetManager>.Instance.userdata.album_ticket;
        AppDebug.Log("チケット更新：残り" + albumTicket + "枚");

        for (int i = 0; i < ticketList.Length; i++)
        {
            // With 2 tickets and 5 icons, icons 0 and 1 show and icons 2 to 4 hide; a count above
            // the number of icons shows every icon, while the label still gives the true count.
            if (albumTicket > i)
            {
                ticketList[i].enabled = true;
            }
            else
            {
                ticketList[i].enabled = false;
            }
        }

        countText.text = "残り" + albumTicket + "枚";
    }
}
