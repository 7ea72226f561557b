namespace JalreTor
{
    /// <summary>
    /// The kind of an enemy. A wave track names the kind it spawns, and the spawner keeps one
    /// prefab per kind.
    /// </summary>
    public enum EnemyType
    {
        Regular,
        Charger,
        QueenWasp,
    }
}
