// Stand-in for the game On Together: only the types that PanelStack reads.
// Not the game; tests and the example set the UI manager themselves.

public enum HideUIState { Show, Hidden }

public class MonoSingleton<T> where T : class
{
    public static T I;
}

public class UIManager : MonoSingleton<UIManager>
{
    // Read by PanelStack through Harmony by this exact name; set by reflection.
    HideUIState _hideUIState;
}
