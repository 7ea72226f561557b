namespace JalreTor.Enemy.States
{
    /// <summary>
    /// Where an enemy is in its life: Idle in the pool, Alive from Play, Dying from Die until its
    /// object is given back.
    /// </summary>
    public enum EnemyState
    {
        Idle,
        Alive,
        Dying,
    }
}
