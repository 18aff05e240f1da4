/// <summary>
/// A concrete combined enemy that adds nothing beyond CombinedEnemyBase.
/// </summary>
public class CombinedEnemy : CombinedEnemyBase
{
    protected override void Awake()
    {
        base.Awake();
    }
}
