/// <summary>
/// Sets the enemy grade to Basic once the shared EnemyBase start-up has run.
/// </summary>
public class BasicEnemy : EnemyBase {
    
    protected override void Start()
    {
        base.Start();
        grade = EnemyGrade.Basic;
    }
}
