/// <summary>
/// The on-screen keyboard overlay: an OverlayForm hosting the keyboard.
/// </summary>
internal sealed class CursorFactory : OverlayForm {
  protected override SceneControl CreateOverlayControl() {
    return new KeyboardForm();
  }
}
