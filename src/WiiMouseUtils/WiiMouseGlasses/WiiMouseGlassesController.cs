using System;
using System.Drawing;
using System.Windows.Forms;

using WiiMouseUtils.WiiMouseFingers;

namespace WiiMouseUtils.WiiMouseGlasses
{
    /// <summary>
    /// The camera sees two LEDs worn on the head: they move the pointer, and a third dot presses.
    /// </summary>
    class WiiMouseGlassesController : WiiMouseFingersController
    {
        internal WiiMouseGlassesController(WiimoteHandle source, Control owner, Bitmap icon, Bitmap cursor, Bitmap overlay, Bitmap background, int index) :
                base(source, owner, icon, cursor, overlay, background, index)
        {
        }

        protected override OffScreenPointerController CreateTracker()
        {
            return new TwoFingerGesture();
        }

        protected override FingersSettingsForm CreateSettingsForm()
        {
            return new MainForm();
        }
    }
}
