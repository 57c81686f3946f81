/*
 * A pen variant of the pointer controller that uses StatusOverlay as its tracker. It replaces the
 * inherited Home handling with a toggle that shows or hides a shared form through FormSingleton,
 * and the toggle is cleared whenever the controller is suspended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WiiMouseUtils.Processing;
using WiiMouseUtils.WiiMousePointer;
using WiiMouseUtils;
using WiimoteLib;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using ButtonState = WiimoteLib.ButtonState;
using Point = System.Drawing.Point;


namespace WiiMouseUtils.WiiMousePen
{
    sealed class WiiMousePenPointerController : WiiMousePointerController
    {
        #region Constructors
        protected Boolean PenModeActive;

        /// <summary>
        /// True while a Home press has shown the form and the form should stay up after release;
        /// the next Home press clears it.
        /// </summary>
        protected Boolean HomeToggled;
        internal WiiMousePenPointerController(WiimoteHandle source, Control owner, Image cursorImage, Point hotSpot, float scale, int index) : 
                base(source, owner, cursorImage, hotSpot, scale, index)
        {
        }
        #endregion

        #region Deconstructor
        ~WiiMousePenPointerController()
        {
        }
        #endregion

        #region Notify Icon Methods
        #region Menu
        internal override string GetDisplayName()
        {
            return StringDecoder.Decode(-1375305945);
        }

        internal override string GetFileExtension()
        {
            return StringDecoder.Decode(-1375305911);
        }
        #endregion
        #endregion

        #region Core Methods
        protected override void OnSuspended()
        {
            // Clearing the toggle on suspend makes the next Home press start again from the show
            // step.
            this.HomeToggled = false;
            base.OnSuspended();
        }
        #endregion

        #region Factory Methods
        protected override OffScreenPointerController CreateTracker()
        {
            return new StatusOverlay();
        }
        #endregion

        #region Wiimote Methods
        /// <summary>
        /// Left empty so the inherited Home reaction does not run; Home is handled in
        /// OnButtonStatesDispatched instead.
        /// </summary>
        protected override void HandleHomeButton(ButtonState changed, ButtonState current)
        {
        }

        protected override void OnButtonStatesDispatched(ButtonState changed, ButtonState current)
        {
            // The first press shows the form and sets the toggle, and its release does nothing.
            // The second press clears the toggle, and its release hides the form. If TryShow
            // fails, the toggle stays false and that press's release calls TryHide.
            if(changed.Home)
            {
                if(current.Home)
                {
                    if(this.HomeToggled)
                    {
                        this.HomeToggled = false;
                    } else if(FormSingleton.TryShow(this))
                    {
                        this.HomeToggled = true;
                    }
                } else if(!this.HomeToggled)
                {
                    FormSingleton.TryHide(this);
                }
            }
        }

        protected override void OnWiimoteState(WiiMouseBaseController sender, WiimoteReportArgs e)
        {
            base.OnWiimoteState(sender, e);
        }
        #endregion

        #region Settings Methods
        internal override void ShowSettings2(String title)
        {
            using(SettingsForm dialog = new SettingsForm())
            {
                dialog.SetController(this);
                if(title.Length > 0)
                {
                    dialog.Text = dialog.Text + StringDecoder.Decode(-1375337940) + title;
                }
                dialog.ShowDialog();
            }
        }
        #endregion
    }
}
