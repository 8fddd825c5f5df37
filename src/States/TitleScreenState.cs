using Common.Managers.States;

/// <summary>
/// The title screen's state.
/// </summary>
public class TitleScreenState : State
{
}
