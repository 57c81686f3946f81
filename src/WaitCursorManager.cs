/*
 * Static, process-wide state that decides which registered controller may move the mouse pointer
 * and swaps system cursors while controllers are not ready. One controller at a time owns the
 * pointer, with a priority and an expiry time, and CanOwnCursor drops an expired owner before each
 * check. ResetCursors replaces four system cursors and marks the caller not ready; MarkReady
 * restores the cursors once every registered controller is ready again. Entering the busy state
 * restores the cursors, and while busy ResetCursors does nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using WiiMouseUtils;

/// <summary>
/// Decides which controller may move the mouse and swaps the system cursors
/// while controllers are not ready.
/// </summary>
internal static class WaitCursorManager
{
    #region Fields

    private static int _busyCount = 0;
    private static WiiMouseBaseController _owner = null;
    private static int _ownerPriority = 0;
    private static DateTime _ownerExpiry = DateTime.MinValue;
    private static Dictionary<WiiMouseBaseController, bool> _controllers = new Dictionary<WiiMouseBaseController, bool>();

    #endregion

    #region Methods

    internal static bool IsBusy()
    {
        return _busyCount > 0;
    }

    internal static void SetBusy(bool busy)
    {
        // The count moves only when the requested state differs from the current one, so repeated
        // SetBusy(true) calls leave it at 1 and a single SetBusy(false) clears it.
        if (IsBusy() != busy)
        {
            if (busy)
            {
                _busyCount++;
            }
            else
            {
                _busyCount--;
            }
            if (IsBusy())
            {
                SystemCursorSwitcher.RestoreAll();
            }
        }
    }

    internal static void Register(WiiMouseBaseController controller)
    {
        if (!_controllers.ContainsKey(controller))
        {
            _controllers.Add(controller, true);
        }
    }

    internal static void Unregister(WiiMouseBaseController controller)
    {
        if (_controllers.ContainsKey(controller))
        {
            if (ReferenceEquals(_owner, controller))
            {
                _owner = null;
            }
            _controllers.Remove(controller);
        }
    }

    /// <summary>
    /// While an owner exists and at least one controller is registered, only the owner may move the
    /// pointer, unless the caller is the sole registered controller. Example: with A and B
    /// registered and A the owner, B gets false; with only B registered, B gets true.
    /// </summary>
    internal static bool CanOwnCursor(WiiMouseBaseController controller)
    {
        ExpireStaleOwner();
        if (_owner != null && _controllers.Count != 0)
        {
            if (_controllers.Count != 1 || !_controllers.ContainsKey(controller))
            {
                return ReferenceEquals(_owner, controller);
            }
        }
        return true;
    }

    internal static void ExpireStaleOwner()
    {
        if (_owner != null && DateTime.Now > _ownerExpiry)
        {
            ReleaseOwner(_owner);
        }
    }

    /// <summary>
    /// Gives the controller the cursor for the given time (uint.MaxValue: without end).
    /// A higher priority takes the cursor from the current owner.
    /// </summary>
    internal static void Claim(WiiMouseBaseController controller, uint durationMs, int priority)
    {
        // A higher priority clears the current owner first, so the CanOwnCursor check below lets
        // the caller in. An equal or lower priority succeeds only if CanOwnCursor already allows
        // it.
        if (_owner != null && priority > _ownerPriority)
        {
            ReleaseOwner(_owner);
        }
        if (CanOwnCursor(controller))
        {
            if (_owner == null || priority > _ownerPriority)
            {
                _ownerPriority = priority;
            }
            DateTime expiry;
            if (durationMs == uint.MaxValue)
            {
                expiry = DateTime.MaxValue;
            }
            else
            {
                expiry = DateTime.Now.AddMilliseconds(durationMs);
            }
            // While an owner exists, the priority only rises and the expiry only moves later. If
            // the owner claimed 5000 ms and then claims 1000 ms, the 5000 ms expiry stays.
            if (_owner == null || expiry > _ownerExpiry)
            {
                _ownerExpiry = expiry;
            }
            _owner = controller;
        }
    }

    internal static void ResetCursors(WiiMouseBaseController controller)
    {
        // While busy, both the cursors and the readiness flags are left unchanged.
        if (_busyCount == 0)
        {
            SystemCursorSwitcher.Replace(NativeCursorApi.SystemCursors.NormalArrow);
            SystemCursorSwitcher.Replace(NativeCursorApi.SystemCursors.Up);
            SystemCursorSwitcher.Replace(NativeCursorApi.SystemCursors.ApplicationStarting);
            SystemCursorSwitcher.Replace(NativeCursorApi.SystemCursors.Hand);
            if (_controllers.ContainsKey(controller))
            {
                _controllers[controller] = false;
            }
        }
    }

    internal static void MarkReady(WiiMouseBaseController controller)
    {
        if (_controllers.ContainsKey(controller))
        {
            _controllers[controller] = true;
        }
        // Any registered controller still marked not ready keeps the replaced cursors. With no
        // registered controllers, the cursors are restored at once.
        foreach (KeyValuePair<WiiMouseBaseController, bool> entry in _controllers)
        {
            if (!entry.Value)
            {
                return;
            }
        }
        SystemCursorSwitcher.RestoreAll();
    }

    internal static void ClaimWithPriority(WiiMouseBaseController controller, int priority)
    {
        Claim(controller, uint.MaxValue, priority);
    }

    internal static void ReleaseOwner(WiiMouseBaseController controller)
    {
        if (ReferenceEquals(_owner, controller))
        {
            _owner = null;
        }
    }

    internal static bool TryHandleMouse(WiiMouseBaseController controller, Point position, bool force)
    {
        if (CanOwnCursor(controller))
        {
            // force skips only the owner test; a controller that CanOwnCursor refuses never moves
            // the pointer.
            if (ReferenceEquals(controller, _owner) || _controllers.Count == 1 || force)
            {
                CursorHelper2.SetPosition(position);
                return true;
            }
        }
        return false;
    }

    #endregion
}
