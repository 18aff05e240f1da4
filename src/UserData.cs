/// <summary>
/// A serializable player profile that holds id, name, stage progress, marathon unlock and currency
/// counts; ToString prints only the id and coins.
/// </summary>
[System.Serializable]
public class UserData
{
    public int user_id;
    public string username;
    public int open_stage;
    public bool open_marathon;
    public int coin;
    public int battery;
    public int album_ticket;

    public override string ToString()
    {
        return $"user_id:{user_id},coin:{coin}";
    }
}
