using System.Windows.Forms;

/// <summary>
/// Control with activation hooks; created active, it is activated at once with the given state.
/// </summary>
public class ActivatableControl : Control {
  public ActivatableControl() {
  }
  public ActivatableControl(bool active, object state) {
    if (active) {
      OnActivate(state);
    }
  }
  protected virtual void OnActivate(object state) {
  }
  protected virtual void OnDeactivate() {
  }
  protected virtual void OnReset() {
  }
  protected virtual void OnSuspend() {
  }
}
