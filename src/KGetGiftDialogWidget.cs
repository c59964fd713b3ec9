/*
 * The gift dialog that KNGUIController.OpenGetGiftDialog opens: a KDialogWidget (one button, the
 * content, the title, ClickOkAction, needRetry) under a prefab of its own.
 */
public class KGetGiftDialogWidget : KDialogWidget
{
}
