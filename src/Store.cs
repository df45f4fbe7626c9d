/// <summary>
/// Names the stores the manager can target.
/// </summary>
public enum Store
{
    AppStore,
    GooglePlay,
    Tstore,
    SamSung
}
