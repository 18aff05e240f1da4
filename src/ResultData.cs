/// <summary>
/// Holds an enemy id and whether that entry is marked new.
/// </summary>
public class ResultData
{
    public int enemy_id;
    public bool isNew;
}
