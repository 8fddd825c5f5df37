/// <summary>
/// Turns a game state into an ad context id: an exact TitleScreenState becomes TITLESCREEN, and any
/// other state, subclasses included, becomes UNDEFINED, so PAUSE never comes from a state.
/// StateToStringId then lowercases the enum name, giving "titlescreen".
/// </summary>
public class AdsContext
{
    public enum ContextType
    {
        UNDEFINED,
        TITLESCREEN,
        PAUSE
    }

    public static ContextType StateToContextType(Common.Managers.States.State state)
    {
        if (state.GetType() == typeof(TitleScreenState))
        {
            return ContextType.TITLESCREEN;
        }
        else
        {
            return ContextType.UNDEFINED;
        }
    }

    public static string ContextTypeToStringId(ContextType contextType)
    {
        return contextType.ToString().ToLower();
    }

    public static string StateToStringId(Common.Managers.States.State state)
    {
        ContextType contextType = StateToContextType(state);

        return ContextTypeToStringId(contextType);
    }
}
