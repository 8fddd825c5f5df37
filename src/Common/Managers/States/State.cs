namespace Common.Managers.States
{
    /// <summary>
    /// Base of the game's states.
    /// </summary>
    public abstract class State
    {
    }

    /// <summary>
    /// Base of the parameters that a state starts with.
    /// </summary>
    public abstract class StartParameter
    {
    }
}
