/// <summary>
/// State handed between the stage game and the event scenes. Trial is always true: this build
/// is the trial, and nothing turns the check off.
/// </summary>
public static class GameState
{
    public static bool Trial { get; } = true;

    /// <summary>
    /// Set when a started event is locked in the trial.
    /// </summary>
    public static bool scenarioLock;

    /// <summary>
    /// The event the TS scene is to play.
    /// </summary>
    public static int Event_no;

    /// <summary>
    /// Tells the TS scene whether it was opened to exit the game (true) or to play an event.
    /// </summary>
    public static bool Game_end;
}
