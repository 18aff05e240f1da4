/// <summary>
/// Plain data for one queued guide log, read by GuideLogElement.SetData.
/// </summary>
public class GuideLogData
{
    public AreaName areaName;
    public LogMode mode;
    public EnemyBase.EnemyGrade grade;
    public int activeTime;
    public bool isActive;
}
