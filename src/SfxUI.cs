/// <summary>
/// UI sounds, where each value's number indexes SfxUIController.clips, so ClickBuy plays clips[2].
/// </summary>
public enum SfxUI
{
    ClickClose,
    ClickDefault,
    ClickBuy
}
