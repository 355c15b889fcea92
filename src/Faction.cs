/// <summary>
/// Factions are numbered from 1, so Orcs is 2, Elves is 4, and 0 names none.
/// </summary>
public enum Faction
{
    Humans = 1,
    Orcs,
    Undead,
    Elves
}
