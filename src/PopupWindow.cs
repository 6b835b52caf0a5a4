/// <summary>
/// Shows the message it is given.
/// </summary>
public class PopupWindow : DialogBase
{
    public UILabel message;

    protected override void OnShow()
    {
        base.OnShow();
        message.text = (string)args[0];
    }
}
