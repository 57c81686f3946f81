using System;
using System.Collections.Generic;
using System.Windows.Forms;
#if VERSION32
using WiiMouse;
#endif
using WiimoteLib;

namespace WiiMouseUtils.WiiMouseSketchPen
{
	internal sealed class WiiMouseSketchPenController : WiiMouseBaseController
	{
		public enum PenButtonMode
		{
			RightClick,
			ShowKeyboard
		}
		private enum SettingNames
		{
			MappingData, Smoothing, AutoCalibrate, LEDLostTimeout, DualLEDRightClick, DualLEDRightClickMinDistance, JitterStop, AllowRightToLeftTransition, DualLEDMode, KeyboardLEDLostTimeout
		}

		private const uint MouseLeftDown = 0x0002;
		private const uint MouseLeftUp = 0x0004;
		private const uint MouseRightDown = 0x0008;
		private const uint MouseRightUp = 0x0010;
		private const uint MouseMiddleDown = 0x0020;
		private const uint MouseMiddleUp = 0x0040;

		// fields / constructors
		protected int ClickState;
		protected bool AutoCalibrate2;
		protected bool hasProcessedFrame;
		protected string DisplayName;
		protected IrPointerTracker Engine;
		protected bool AllowRightToLeft;
		protected PenButtonMode DualLedMode;
		protected System.Drawing.Point? LastPoint = null;
		protected int KeyboardLedLostTimeout = 20;
		protected int LedLostTimeout = 100;
		internal WiiMouseSketchPenController(WiimoteHandle wiimoteHandle, System.Windows.Forms.Control invControl, int screenIndex) : base(screenIndex)
		{
			Engine = new IrPointerTracker();
			ScreenCalibrationMap dMappingData = new ScreenCalibrationMap();
			ScreenInfo[] scrInfo = ScreenManager.AllScreens;
			for (int i = 0; i < scrInfo.Length; ++i)
			{
				if (scrInfo[i].Real)
					dMappingData.Add(i, default(QuadrilateralMapper));
			}
			Engine.SetScreenMappings(dMappingData);
			syncControl = invControl;
			SetWiimote(wiimoteHandle);
			DisplayName = SerializeSettings();
		}

		// methods
		protected void OnWiimoteStateChanged2(object sender, WiimoteReportArgs e)
		{
			Engine.SetDropoutTimeout(IsLastPointOnOverlay() ? GetKeyboardLedLostTimeout() : GetLedLostTimeout());
			Engine.ProcessState(wiimote, e.state);
			syncControl.BeginInvoke(new WiiMouseBaseController.StateChangedHandler(OnWiimoteState), this, e);
		}
		protected void OnExtensionStatusChanged(object sender, ExtensionEventArgs e)
		{
			if (e.isConnected)
				GetWiimote().SetReportType(InputReport.IRExtensionAccel, ReportPriority.Maximum, true);
			else
				GetWiimote().SetReportType(InputReport.IRAccel, ReportPriority.Maximum, true);
		}
		internal bool SetActive(bool doNotDisableMapping)
		{
			WaitCursorManager.ReleaseOwner(this);
			return Engine.StartCalibration(doNotDisableMapping);
		}
		private bool IsLastPointOnOverlay()
		{
			return LastPoint.HasValue && OverlayController.ContainsPoint(LastPoint.Value);
		}
		private string EncodeMappingData()
		{
			BinaryEncoder simpleData = new BinaryEncoder();
			ScreenCalibrationMap d = Engine.GetScreenMappingsSnapshot();
			simpleData.Write(d.Count);
			foreach (KeyValuePair<int, QuadrilateralMapper> x in d)
			{
				simpleData.Write(x.Key);
				QuadrilateralMappingExtensions.Write(simpleData, x.Value);
			}
			return EncodeTo64ForSettings(simpleData.ToString());
		}
		private void DecodeMappingData(string v)
		{
			HexStreamReader rd = new HexStreamReader(DecodeFrom64ForSettings(v));
			ScreenCalibrationMap d = new ScreenCalibrationMap();
			if (v.Length > 0)
			{
				int n = rd.ReadInt();
				for (int i = 0; i < n; ++i)
				{
					int k = rd.ReadInt();
					QuadrilateralMapper val = QuadrilateralMappingExtensions.ReadQuadrilateralMappingData(rd);
					d.Add(k, val);
				}
			}
			Engine.SetScreenMappings(d);
		}
		internal bool GetDualLedRightClick()
		{
			return Engine.GetClusterEnabled();
		}
		internal void SetDualLedRightClick(bool v)
		{
			Engine.SetClusterEnabled(v);
		}
		internal bool GetAllowRightToLeft()
		{
			return AllowRightToLeft;
		}
		internal void SetAllowRightToLeft(bool v)
		{
			AllowRightToLeft = v;
		}
		internal PenButtonMode GetDualLedMode()
		{
			return DualLedMode;
		}
		internal void SetDualLedMode(PenButtonMode v)
		{
			DualLedMode = v;
		}
		internal float GetDualLedRightClickMinDistance()
		{
			return Engine.GetClusterDistance();
		}
		internal void SetDualLedRightClickMinDistance(float v)
		{
			Engine.SetClusterDistance(v);
		}
		internal float GetJitterStop()
		{
			return (Engine.GetDeadZone().X + Engine.GetDeadZone().Y) / 2;
		}
		internal void SetJitterStop(float v)
		{
			Engine.SetDeadZone(new System.Drawing.PointF(v, v));
		}
		internal override WiimoteHandle GetWiimote()
		{
			return base.GetWiimote();
		}
		internal override void SetWiimote(WiimoteHandle value)
		{
			if (wiimote != null)
			{
				wiimote.WiimoteChanged -= OnWiimoteStateChanged2;
				wiimote.WiimoteExtensionChanged -= OnExtensionStatusChanged;
				WaitCursorManager.Unregister(this);
			}
			base.SetWiimote(value);
			if (wiimote != null)
			{
				WaitCursorManager.Register(this);
				wiimote.WiimoteChanged += OnWiimoteStateChanged2;
				wiimote.WiimoteExtensionChanged += OnExtensionStatusChanged;
			}
		}
		internal override string GetDisplayName()
		{
			return StringDecoder.Decode(-1375305984);
		}
		internal float GetSmoothing()
		{
			return Engine.GetSmoothing();
		}
		internal void SetSmoothing(float v)
		{
			Engine.SetSmoothing(v);
		}
		internal int[] GetButtonMap()
		{
			return Engine.GetScreenIndexes();
		}
		internal void SetButtonMap(int[] v)
		{
			Engine.SetScreenIndexes(v);
		}
		internal bool IsPenDown()
		{
			return Engine.IsCalibrating();
		}
		internal bool IsOutOfRange()
		{
			return !Engine.GetScreenMappingsValid();
		}
		internal bool GetAutoCalibrate()
		{
			return AutoCalibrate2;
		}
		internal void SetAutoCalibrate(bool v)
		{
			AutoCalibrate2 = v;
		}
		internal int GetKeyboardLedLostTimeout()
		{
			return KeyboardLedLostTimeout;
		}
		internal void SetKeyboardLedLostTimeout(int v)
		{
			KeyboardLedLostTimeout = v;
		}
		internal int GetLedLostTimeout()
		{
			return LedLostTimeout;
		}
		internal void SetLedLostTimeout(int v)
		{
			LedLostTimeout = v;
		}
		internal override ControllerRenderBase GetExtensionController()
		{
			return Engine;
		}
		internal override string GetFileExtension()
		{
			return StringDecoder.Decode(-1375305968);
		}
		protected override bool IsSensorEnabled()
		{
			return false;
		}
		protected override void OnWiimoteState(WiiMouseBaseController sender, WiimoteReportArgs e)
		{
			if (!HandleWiimoteState(e.state))
				UpdateDualLedState();
			base.OnWiimoteState(sender, e);
		}
		protected void UpdateDualLedState()
		{
			if (Engine.IsPointerTracked())
			{
				System.Drawing.Point mappedPoint = ScreenGeometry.ToAbsolutePoint(Engine.GetSelectedIndex(), Engine.GetSmoothedPoint().X, Engine.GetSmoothedPoint().Y);
				if (Engine.IsPointerTracked())
					WaitCursorManager.ClaimWithPriority(this, 1);
				if (WaitCursorManager.CanOwnCursor(this))
				{
					LastPoint = new System.Drawing.Point?(mappedPoint);
					InputSimulator.MoveMouseToAbsolute(mappedPoint.X, mappedPoint.Y);
				}
			}
			else
			{
				LastPoint = null;
				WaitCursorManager.ReleaseOwner(this);
			}
			if (ClickState > 0 && !Engine.IsPointerTracked() || WaitCursorManager.CanOwnCursor(this))
				ClickState = ApplyModeAction(CursorHelper2.GetCursorPosition(), ClickState);
		}
		protected int ApplyModeAction(System.Drawing.Point pt, int lastButtonSent)
		{
			int nv = (Engine.IsPointerTracked() ? (Engine.IsAnchored() ? 2 : 1) : 0);
			int nvOut = nv;
			switch (GetDualLedMode())
			{
			case PenButtonMode.ShowKeyboard:
				{
					if (lastButtonSent == 2 || nv == 2)
					{
						if (nv != 2)
						{
							if (OverlayController.IsOverlayVisible())
								OverlayController.HideOverlay();
							else
								OverlayController.ShowOverlay();
						}
						nvOut = lastButtonSent;
					}
					break;
				}
			case PenButtonMode.RightClick:
				{
					if (lastButtonSent == 2 || lastButtonSent == -1)
					{
						if (nv == 1)
						{
							nv = (AllowRightToLeft ? 1 : -1);
						}
					}
					nvOut = nv;
					break;
				}
			}
			if (nvOut != lastButtonSent)
			{
				if (lastButtonSent != 0)
					SendMouseButton(CursorHelper2.GetCursorPosition(), lastButtonSent, false);
				if (nvOut != 0)
					SendMouseButton(CursorHelper2.GetCursorPosition(), nvOut, true);
			}
			return nv;
		}
		protected bool HandleWiimoteState(WiimoteState state)
		{
			if ((GetAutoCalibrate() && !hasProcessedFrame) || state.ButtonState.A)
				SetActive(false);
			hasProcessedFrame = true;
			if (Engine.IsCalibrating())
			{
				Engine.AdvanceCalibrationPoint();
				return true;
			}
			return !Engine.IsReadyToCalibrate();
		}
		protected void SendMouseButton(System.Drawing.Point pt, int mouseButton, bool down)
		{
			UInt32 code;
			switch (mouseButton)
			{
			default:
				return;
			case 1:
				code = (down ? MouseLeftDown : MouseLeftUp);
				break;
			case 2:
				code = (down ? MouseRightDown : MouseRightUp);
				break;
			case 3:
				code = (down ? MouseMiddleDown : MouseMiddleUp);
				break;
			}
			OnMouseEvent(code, pt, 0, false);
		}
		internal override void ShowSettings2(string selTopic)
		{
			using (SketchPenSettingsForm f = new SketchPenSettingsForm())
			{
				f.SetController(this);
				if (selTopic.Length > 0)
					f.Text += string.Format(StringDecoder.Decode(-1375305942), selTopic);
				f.ShowDialog();
			}
		}
		protected override void ReadSettings(SettingsReader settings)
		{
			base.ReadSettings(settings);
			DecodeMappingData(settings.Read(SettingNames.MappingData, EncodeMappingData()));
			SetSmoothing(settings.Read(SettingNames.Smoothing, GetSmoothing()));
			SetAutoCalibrate(settings.Read(SettingNames.AutoCalibrate, GetAutoCalibrate()));
			SetLedLostTimeout(settings.Read(SettingNames.LEDLostTimeout, GetLedLostTimeout()));
			SetDualLedRightClick(settings.Read(SettingNames.DualLEDRightClick, GetDualLedRightClick()));
			SetDualLedRightClickMinDistance(settings.Read(SettingNames.DualLEDRightClickMinDistance, GetDualLedRightClickMinDistance()));
			SetJitterStop(settings.Read(SettingNames.JitterStop, GetJitterStop()));
			SetAllowRightToLeft(settings.Read(SettingNames.AllowRightToLeftTransition, GetAllowRightToLeft()));
			SetDualLedMode(settings.Read<PenButtonMode>(SettingNames.DualLEDMode, GetDualLedMode()));
			SetKeyboardLedLostTimeout(settings.Read(SettingNames.KeyboardLEDLostTimeout, GetKeyboardLedLostTimeout()));
		}
		protected override void WriteSettings(KeyValueWriter settings)
		{
			base.WriteSettings(settings);
			settings.Write(SettingNames.MappingData, EncodeMappingData());
			settings.Write(SettingNames.Smoothing, GetSmoothing());
			settings.Write(SettingNames.AutoCalibrate, GetAutoCalibrate());
			settings.Write(SettingNames.LEDLostTimeout, GetLedLostTimeout());
			settings.Write(SettingNames.DualLEDRightClick, GetDualLedRightClick());
			settings.Write(SettingNames.DualLEDRightClickMinDistance, GetDualLedRightClickMinDistance());
			settings.Write(SettingNames.JitterStop, GetJitterStop());
			settings.Write(SettingNames.AllowRightToLeftTransition, GetAllowRightToLeft());
			settings.Write<PenButtonMode>(SettingNames.DualLEDMode, GetDualLedMode());
			settings.Write(SettingNames.KeyboardLEDLostTimeout, GetKeyboardLedLostTimeout());
		}

		internal override bool SupportsSettings()
		{
			return true;
		}
		internal override string GetSettingsText()
		{
			return DisplayName;
		}

		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Engine.CancelActiveCalibration();
			}
			base.Dispose(disposing);
		}
	}
}
