/// <summary>
/// Which windows are open over the battle's touch input.
/// </summary>
public static class Touch_Battle
{
    public static bool IsWindowBigOpen;
    public static bool IsWindowSmallOpen;
}
