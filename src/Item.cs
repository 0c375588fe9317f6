/// <summary>
/// What an inventory slot holds. Empty is the default of an empty slot; the HUD shows the name.
/// </summary>
public enum Item
{
    Empty,
    Seed,
    Tooth,
    Threads
}
