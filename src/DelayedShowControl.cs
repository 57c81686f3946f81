/*
 * Makes a control visible after a delay: activation with an int state starts a one-shot timer
 * whose callback sets Visible. Deactivate, reset and suspend dispose any pending timer so it
 * cannot fire later.
 */
using System.Threading;

public class DelayedShowControl : ActivatableControl {
  protected Timer showTimer;
  protected int delayMilliseconds = -1;
  public DelayedShowControl() {
  }
  public DelayedShowControl(bool active, int delay) : base(active, delay) {
  }
  private void StopTimer() {
    if (showTimer != null) {
      showTimer.Dispose();
      showTimer = null;
    }
  }
  private void StartTimer(int delay) {
    StopTimer();
    delayMilliseconds = delay;
    // A period of -1 makes the System.Threading timer fire once, and its callback runs on a
    // thread-pool thread.
    showTimer = new Timer(new TimerCallback(OnTimerElapsed), null, delayMilliseconds, -1);
  }
  protected override void OnDeactivate() {
    StopTimer();
    base.OnDeactivate();
  }
  protected override void OnReset() {
    StopTimer();
    base.OnReset();
  }
  protected override void OnSuspend() {
    StopTimer();
    base.OnSuspend();
  }
  protected override void OnActivate(object state) {
    if (state != null) {
      StartTimer((int)state);
    }
    base.OnActivate(state);
  }
  /// <summary>
  /// Before any delayed activation delayMilliseconds is still -1, which creates a timer that never
  /// fires.
  /// </summary>
  public void Restart() {
    StartTimer(delayMilliseconds);
  }
  private void OnTimerElapsed(object state) {
    this.Visible = true;
  }
}
