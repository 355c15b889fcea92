/// <summary>
/// Army kinds; UIUnlockCharacter builds terms such as "Heroe/name_2" from them.
/// </summary>
public enum ArmyType
{
    Heroe
}
