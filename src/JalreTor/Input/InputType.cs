namespace JalreTor.Input
{
    /// <summary>
    /// The way the player is playing: keyboard and mouse, a gamepad, or the on-screen joystick of
    /// a touch screen.
    /// </summary>
    public enum InputType
    {
        Keyboard,
        Gamepad,
        UIJoystick,
    }
}
