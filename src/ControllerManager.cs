using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using WiimoteLib;
using Point = System.Drawing.Point;

/// <summary>
/// WiiMouse controller manager class.
/// </summary>
internal sealed class ControllerManager : IDisposable
{
	#region Private Properties
	/// <summary>
	/// Command handler used to pass commands between instances.
	/// </summary>
	protected CommandHandler updater;

	/// <summary>
	/// The controller type name selected, empty if none.
	/// </summary>
	protected string controllerTypeName = String.Empty;

	/// <summary>
	/// The connected Wii Remotes.
	/// </summary>
	protected List<WiimoteHandle> wiimotes = new List<WiimoteHandle>();

	/// <summary>
	/// The active controllers.
	/// </summary>
	protected List<WiiMouseUtils.WiiMouseBaseController> controllers = new List<WiiMouseUtils.WiiMouseBaseController>();

	/// <summary>
	/// The stored controller settings.
	/// </summary>
	protected Dictionary<string, string> controllerSettings = new Dictionary<string, string>();
	#endregion

	#region Constructor
	/// <summary>
	/// Default constructor of the ControllerManager class.
	/// </summary>
	/// <param name="callback">Callback receiving commands.</param>
	internal ControllerManager(CommandHandler.Callback callback)
	{
		// The command handler is created before the help factory is registered. Both are undone
		// again in ReleaseResources and Dispose.
		InitializeUpdater(callback);
		InitializeHelp();
	}
	#endregion

	#region Public Members
	#region Public Constants
	/// <summary>
	/// The pointer origin.
	/// </summary>
	internal static readonly Point PointerOrigin = new Point(73, 35);

	/// <summary>
	/// The pointer sensitivity.
	/// </summary>
	internal static readonly float PointerSensitivity = 0.5f;
	#endregion
	#region Public Methods
	/// <summary>
	/// Dispose of the ControllerManager object.
	/// </summary>
	public void Dispose()
	{
		// ReleaseResources already disposes the updater. DisposeUpdater sets it to null, so the
		// second call does nothing.
		ReleaseResources(true);
		DisposeUpdater();
	}
	#endregion
	#endregion

	#region Protected Members
	#region Protected Methods
	/// <summary>
	/// Dispose of the ControllerManager object.
	/// </summary>
	/// <param name="disposing">True if being disposed by Dispose method call.</param>
	protected void ReleaseResources(bool disposing)
	{
		if (disposing)
		{
			// The finalizer passes false, so help and the updater are only released through
			// Dispose.
			ClearHelp();

			if (updater != null)
			{
				DisposeUpdater();
			}
		}
	}
	
	/// <summary>
	/// Destructor - using Dispose pattern implementation.
	/// </summary>
	~ControllerManager() { ReleaseResources(false); }

	/// <summary>
	/// Register the factory that creates the help viewer.
	/// </summary>
	protected void InitializeHelp()
	{
		// The factory builds the help form only when a viewer is asked for, and wires its link and
		// missing-topic handlers each time.
		HelpTopicProvider.SetViewerFactory(new Func<HelpViewer>(() =>
		{
			HelpViewerForm rtn = new HelpViewerForm(LocalizedResources.GetBinaryBytes(),
												 HelpViewerForm.ResourceImagesToDictionary(typeof(WiiMouse.HelpImages)),
												 500);

			rtn.StartPosition = FormStartPosition.CenterScreen;
			rtn.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
			rtn.Text = StringDecoder.Decode(-1375294836);

			rtn.AppLinkClicked += new AppLinkClickedHandler(OnHelpLinkClicked);
			rtn.TopicNotFound += new TopicNotFoundHandler(OnHelpTopicNotFound);

			return rtn;
		}));
	}

	/// <summary>
	/// Remove the help viewer and its factory.
	/// </summary>
	protected void ClearHelp()
	{
		HelpTopicProvider.SetViewer(null);
		HelpTopicProvider.SetViewerFactory(null);
	}

	/// <summary>
	/// Handle missing URL.
	/// </summary>
	/// <param name="sender">The help viewer.</param>
	/// <param name="args">Provides the URL that wasn't found.</param>
	protected void OnHelpTopicNotFound(object sender, TopicEventArgs args)
	{
		((HelpViewer)sender).NavigateToTopic(StringDecoder.Decode(-1375294831));
	}

	/// <summary>
	/// Handle link clicks from the help viewer.
	/// </summary>
	/// <param name="sender">The help viewer form.</param>
	/// <param name="args">Provides details about the hyperlink clicked.</param>
	protected void OnHelpLinkClicked(object sender, AppLinkEventArgs args)
	{
		string linkText = args.LinkText;

		// Link texts that match none of the known values are ignored.
		if (linkText == StringDecoder.Decode(-1375314016))
		{
			ShowAboutDialog();
		}
		else if (linkText == StringDecoder.Decode(-1375294811))
		{
			((HelpViewerForm)sender).ActivateURL(AboutForm.DonateLink);
		}
		else if (linkText == StringDecoder.Decode(-1375294771))
		{
			((HelpViewerForm)sender).ActivateURL(AboutForm.EmailLink);
		}
	}

	/// <summary>
	/// Create the command handler and register the callback.
	/// </summary>
	/// <param name="callback">Callback receiving commands.</param>
	protected void InitializeUpdater(CommandHandler.Callback callback)
	{
		updater = new CommandHandler(Application.ProductName);
		updater.SetProperty(StringDecoder.Decode(-1375294764));
		// The callback is wrapped in a new delegate of the handler's own callback type.
		updater.AddHandler(new CommandHandler.Callback(callback.Invoke));
	}

	/// <summary>
	/// Dispose of the command handler.
	/// </summary>
	protected void DisposeUpdater()
	{
		if (updater != null)
		{
			updater.Dispose();
			updater = null;
		}
	}

	/// <summary>
	/// Store the state for the specified controller index.
	/// </summary>
	/// <param name="targetController">The controller whos state is being stored.</param>
	/// <param name="targetControllerIdx">The controller index whos state is being stored.</param>
	protected void SaveControllerState(WiiMouseUtils.WiiMouseBaseController targetController, int targetControllerIdx)
	{
		// The key is the controller's ToString, a separator and the index. RestoreControllerState
		// builds the same key, so the two must stay in step. Settings are kept per type and per
		// slot.
		controllerSettings[targetController.ToString() + StringDecoder.Decode(-1375321424) + targetControllerIdx.ToString()] = targetController.SerializeSettings();
	}
	
	/// <summary>
	/// Read the state for the specified controller index.
	/// </summary>
	/// <param name="targetController">The controller whos state is being restored.</param>
	/// <param name="targetControllerIdx">The controller index whos state is being restored.</param>
	protected void RestoreControllerState(WiiMouseUtils.WiiMouseBaseController targetController, int targetControllerIdx)
	{
		// If there is no stored entry, the controller keeps the defaults set by its constructor.
		if (controllerSettings.ContainsKey(targetController.ToString() + StringDecoder.Decode(-1375321424) + targetControllerIdx.ToString()))
		{
			targetController.DeserializeSettings(controllerSettings[targetController.ToString() + StringDecoder.Decode(-1375321424) + targetControllerIdx.ToString()]);
		}
	}
	#endregion
	#endregion

	#region Internal Methods
	/// <summary>
	/// Show the about dialog.
	/// </summary>
	internal void ShowAboutDialog()
	{
		using (AboutForm aboutForm = new AboutForm())
		{
			aboutForm.ShowDialog();
		}
	}

	/// <summary>
	/// Pass the command line arguments to the command handler.
	/// </summary>
	internal static void ReportCommandLine()
	{
		string[] args = Environment.GetCommandLineArgs();

		if (args.Length > 1)
		{
			StringBuilder commandLine = new StringBuilder();

			for (int argIdx = 1; argIdx < args.Length; argIdx++)
			{
				commandLine.Append(args[argIdx] + (argIdx == args.Length - 1 ? String.Empty : StringDecoder.Decode(-1375314764)));
			}

			CommandHandler.Broadcast(Application.ProductName, StringDecoder.Decode(-1375294764), commandLine.ToString());
		}
	}

	/// <summary>
	/// Get the controller type of a controller.
	/// </summary>
	/// <param name="controller">The controller.</param>
	/// <returns>Returns the controller type.</returns>
	internal static WiiMouse.ControllerType GetControllerType(WiiMouseUtils.WiiMouseBaseController controller)
	{
		return ControllerTypeHelper.ControllerTypeFromControllerObject(controller);
	}

	/// <summary>
	/// Test if any controller reports being off screen.
	/// </summary>
	/// <returns>Returns true if any controller is off screen.</returns>
	internal bool AnyControllerActive()
	{
		bool retVal = false;

		// Every non-null controller is checked, and the result is true if any of them reports off
		// screen through its extension controller.
		for (int controllerIdx = 0; controllerIdx < GetControllers().Count; controllerIdx++)
		{
			if (GetControllers()[controllerIdx] != null && GetControllers()[controllerIdx].GetExtensionController().IsOffScreen())
			{
				retVal = true;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Test if any controller has disabled input.
	/// </summary>
	/// <returns>Returns true if any controller has disabled input.</returns>
	internal bool AnyControllerPointer()
	{
		for (int controllerIdx = 0; controllerIdx < GetControllers().Count; controllerIdx++)
		{
			if (GetControllers()[controllerIdx] != null && GetControllers()[controllerIdx].IsDisabledInput())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Load the controller settings.
	/// </summary>
	internal void LoadControllerSettings()
	{
		//Load the last used controller settings.
		string controllerSettingsString = WiiMouse.Properties.Settings.Default.ControllerSettings;
		// Entries are split on '|' and then on ':'. An entry that does not split into exactly two
		// parts is skipped, and a later duplicate key overwrites an earlier one.
		string[] settingsEntries = controllerSettingsString.Split('|');

		foreach(var stateEntry in settingsEntries)
		{
			string[] tokenState = stateEntry.Split(':');

			if (tokenState.Length == 2)
			{
				controllerSettings[tokenState[0]] = tokenState[1];
			}
		}
	}

	/// <summary>
	/// Search for devices once.
	/// </summary>
	/// <param name="statusCallback">Callback for status messages.</param>
	/// <param name="detailCallback">Callback for detail messages.</param>
	internal void ConfigureConnection(DeviceScanner.MessageCallback statusCallback, DeviceScanner.MessageCallback detailCallback)
	{
		DeviceScanner scanner = new DeviceScanner(new string[] { StringDecoder.Decode(-1375326083), StringDecoder.Decode(-1375326073) });
		scanner.AddStatusMessage(statusCallback);
		scanner.AddDetailMessage(detailCallback);
		scanner.SearchOnce();
	}

	/// <summary>
	/// Save the controller settings.
	/// </summary>
	internal void SaveControllerSettings()
	{
		//Save the last used controller settings.
		StringBuilder settingsText = new StringBuilder();

		// Keys and values must not contain ':' or the separator, or the entry is dropped when
		// loaded.
		foreach (KeyValuePair<string, string> stateEntry in controllerSettings)
		{
			settingsText.Append(stateEntry.Key);
			settingsText.Append(':');
			settingsText.Append(stateEntry.Value);
			settingsText.Append(StringDecoder.Decode(-1375306222));
		}

		if (settingsText.Length > 0)
		{
			// This removes the one-character separator added after the last entry. With no
			// entries, an empty string is saved.
			settingsText.Remove(settingsText.Length - 1, 1);
		}

		WiiMouse.Properties.Settings.Default.ControllerSettings = settingsText.ToString();
		WiiMouse.Properties.Settings.Default.Save();
	}

	/// <summary>
	/// Store the states of all controllers and save them.
	/// </summary>
	/// <param name="targetControllers">The controllers we are saving.</param>
	internal void SaveAllControllerStates(List<WiiMouseUtils.WiiMouseBaseController> targetControllers)
	{
		for (int index = 0; index < targetControllers.Count; index++)
		{
			if (targetControllers[index] != null)
			{
				SaveControllerState(targetControllers[index], index);
			}
		}

		SaveControllerSettings();
	}

	/// <summary>
	/// Restore the state of specified controllers.
	/// </summary>
	/// <param name="targetControllers">The controllers we are restoring.</param>
	internal void RestoreAllControllerStates(List<WiiMouseUtils.WiiMouseBaseController> targetControllers)
	{
		for (int index = 0; index < targetControllers.Count; index++)
		{
			RestoreControllerState(targetControllers[index], index);
		}
	}

	/// <summary>
	/// Create the controller of the specified type at the specified index, replacing any other controller there.
	/// </summary>
	/// <param name="form">The form the controller is attached to.</param>
	/// <param name="wiimote">The Wii Remote used by the controller.</param>
	/// <param name="type">The controller type to create.</param>
	/// <param name="index">The controller index.</param>
	/// <param name="stateChanged">Handler for state changes.</param>
	/// <param name="controllerChanged">Handler for controller changes.</param>
	/// <returns>Returns the controller, or null if the type is not supported.</returns>
	internal WiiMouseUtils.WiiMouseBaseController CreateController(Form form, WiimoteHandle wiimote, WiiMouse.ControllerType type, int index, WiiMouseUtils.WiiMouseBaseController.StateChangedHandler stateChanged, WiiMouseUtils.WiiMouseBaseController.ControllerChangedHandler controllerChanged)
	{
		Dictionary<string, object> previousState = null;
		WiimoteForm controllerForm = null;

		// If the slot already holds a controller of the requested type, it is returned unchanged,
		// and no settings are saved or restored.
		if (index < GetControllers().Count && GetControllers()[index] != null)
		{
			if (GetControllerType(GetControllers()[index]) == type)
			{
				return GetControllers()[index];
			}

			// Settings and the state dictionary are captured before Dispose, and the form is
			// detached so it can be handed to the replacement controller.
			SaveControllerState(GetControllers()[index], index);
			previousState = GetControllers()[index].GetExtensionController().CreateStateDictionary();
			controllerForm = GetControllers()[index].GetControllerForm();
			GetControllers()[index].SetControllerForm(null);
			GetControllers()[index].RemoveStateChanged(stateChanged);
			GetControllers()[index].Dispose();
			GetControllers()[index].SetWiimote(null);
			GetControllers()[index] = null;
		}

		// While any controller has disabled input, every new controller is forced to the plain
		// pointer type.
		if (type != WiiMouse.ControllerType.Pointer && AnyControllerPointer())
		{
			type = WiiMouse.ControllerType.Pointer;
		}

		// A Balance Board extension forces the joystick type for any controller type that is not
		// compatible with it.
		if (!ControllerTypeHelper.BalanceBoardCompatible(type) && wiimote.GetState().Extension && wiimote.GetState().ExtensionType == ExtensionType.BalanceBoard)
		{
			type = WiiMouse.ControllerType.PPJoystick;
		}

		// Either one fixed LED pattern is used, or the LED matching the slot is lit. An index of 4
		// or more lights none.
		if (WiimoteHandle.IsBalanceBoard(wiimote.GetState().ExtensionType))
		{
			wiimote.SetLEDs(true, false, false, false);
		}
		else
		{
			wiimote.SetLEDs(index == 0, index == 1, index == 2, index == 3);
		}

		WiiMouseUtils.WiiMouseBaseController controller;
		Image pointerImage;

		switch (type)
		{
			case WiiMouse.ControllerType.SketchPen:
				controller = new WiiMouseUtils.WiiMouseSketchPen.WiiMouseSketchPenController(wiimote, form, index + 1);
				break;

			case WiiMouse.ControllerType.Fingers:
				controller = new WiiMouseUtils.WiiMouseFingers.WiiMouseFingersController(wiimote, form, LocalizedResources.GetIconBitmap(), LocalizedResources.GetCursorBitmap(), LocalizedResources.GetOverlayBitmap(), LocalizedResources.GetBackgroundBitmap(), index + 1);
				break;

			case WiiMouse.ControllerType.Glasses:
				controller = new WiiMouseUtils.WiiMouseGlasses.WiiMouseGlassesController(wiimote, form, LocalizedResources.GetIconBitmap(), LocalizedResources.GetCursorBitmap(), LocalizedResources.GetOverlayBitmap(), LocalizedResources.GetBackgroundBitmap(), index + 1);
				break;

			case WiiMouse.ControllerType.GlassesSingleLED:
				controller = new WiiMouseUtils.WiiMouseGlassesSingleLED.WiiMouseGlassesSingleLEDController(wiimote, form, LocalizedResources.GetIconBitmap(), LocalizedResources.GetCursorBitmap(), LocalizedResources.GetOverlayBitmap(), LocalizedResources.GetBackgroundBitmap(), index + 1);
				break;

			case WiiMouse.ControllerType.PPJoystick:
				// The joystick controller receives the zero-based index as well as the one-based
				// number that every controller gets.
				controller = new WiiMouseUtils.WiiMousePPJoy.WiiMousePPJoyController(wiimote, form, index, index + 1);
				break;

			case WiiMouse.ControllerType.NamedPipe:
				controller = new WiiMouseUtils.WiiMouseNamedPipe.WiiMouseNamedPipeController(wiimote, form, index + 1);
				break;

			case WiiMouse.ControllerType.Pointer:
			case WiiMouse.ControllerType.MPPointer:
			case WiiMouse.ControllerType.PenPointer:
				switch (index)
				{
					case 0:
						pointerImage = LocalizedResources.GetPrimaryBitmap();
						break;

					case 1:
						pointerImage = LocalizedResources.GetSecondaryBitmap();
						break;

					case 2:
						pointerImage = LocalizedResources.GetTertiaryBitmap();
						break;

					case 3:
						pointerImage = LocalizedResources.GetQuaternaryBitmap();
						break;

					// Slots beyond the fourth share the highlight image.
					default:
						pointerImage = LocalizedResources.GetHighlightBitmap();
						break;
				}

				if (type == WiiMouse.ControllerType.Pointer)
				{
					controller = new WiiMouseUtils.WiiMousePointer.WiiMousePointerController(wiimote, form, pointerImage, PointerOrigin, PointerSensitivity, index + 1);
				}
				else if (type == WiiMouse.ControllerType.MPPointer)
				{
					controller = new WiiMouseUtils.WiiMouseMPPointer.WiiMouseMPPointerController(wiimote, form, pointerImage, PointerOrigin, PointerSensitivity, index + 1);
				}
				else
				{
					controller = new WiiMouseUtils.WiiMousePen.WiiMousePenPointerController(wiimote, form, pointerImage, PointerOrigin, PointerSensitivity, index + 1);
				}
				break;

			// Any old controller in the slot has already been removed, so an unsupported type
			// leaves the slot null.
			default:
				return null;
		}

		controller.AddStateChanged(stateChanged);
		controller.AddControllerChanged(controllerChanged);

		// The list is padded with nulls so the slot index can be assigned directly.
		while (index >= GetControllers().Count)
		{
			GetControllers().Add(null);
		}

		GetControllers()[index] = controller;
		// Saved settings are applied first, then the state dictionary from the replaced
		// controller, which is null when there was none.
		RestoreControllerState(controller, index);
		controller.GetExtensionController().RestoreState(previousState);
		controller.SetControllerForm(controllerForm);
		GetControllers()[index].AttachToForm(form);

		return controller;
	}

	/// <summary>
	/// Release all Wii Remotes and clear the list.
	/// </summary>
	internal void ClearInputs()
	{
		foreach (WiimoteHandle wiimote in GetInputs())
		{
			// Each remote is released before the list is cleared.
			wiimote.Close();
		}

		GetInputs().Clear();
	}

	/// <summary>
	/// Dispose of any and all controllers, then release the Wii Remotes.
	/// </summary>
	internal void DisposeControllers()
	{
		foreach (WiiMouseUtils.WiiMouseBaseController controller in GetControllers())
		{
			if (controller == null)
			{
				continue;
			}

			controller.Dispose();
			controller.SetWiimote(null);
		}

		// Controllers are disposed before the remotes they use are released.
		GetControllers().Clear();
		ClearInputs();
	}

	/// <summary>
	/// Ask the user whether to continue while controllers or inputs are in use.
	/// </summary>
	/// <param name="ownerText">Form's title text.</param>
	/// <param name="commandLineActive">True if command line processing.</param>
	/// <param name="noDialogs">True if no dialogs are allowed, otherwise false.</param>
	/// <param name="cancelPressed">Gets set to true if operation cancelled.</param>
	/// <returns>Returns true if the user confirmed.</returns>
	internal bool ConfirmUnsavedChanges(string ownerText, bool commandLineActive, bool noDialogs, out bool cancelPressed)
	{
		bool proceed = false;
		cancelPressed = false;

		// A prompt is only considered while processing the command line and something is in use.
		// The silent flag means no, noDialogs means yes, and otherwise the user is asked.
		if (commandLineActive && (NamedItemCollection.CountEntries() + GetControllers().Count) > 0)
		{
			if (HasSilentFlag())
			{
				// The silent flag is checked first, so it wins over noDialogs.
				return false;
			}

			if (noDialogs)
			{
				return true;
			}

			DialogResult pressedButton = MessageBox.Show(StringDecoder.Decode(-1375294751), ownerText, MessageBoxButtons.YesNoCancel);
			proceed = pressedButton == DialogResult.Yes;
			cancelPressed = pressedButton == DialogResult.Cancel;
		}

		return proceed;
	}

	/// <summary>
	/// Test if the silent flag was passed on the command line.
	/// </summary>
	/// <returns>Returns true if the flag is present.</returns>
	internal static bool HasSilentFlag()
	{
		string[] args = Environment.GetCommandLineArgs();

		if (args.Length > 1)
		{
			for (int argIdx = 1; argIdx < args.Length; argIdx++)
			{
				// Arguments are upper-cased before comparing, so the flag is matched
				// case-insensitively.
				if (args[argIdx].ToUpper() == StringDecoder.Decode(-1375294676))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Determine the controller type from the selected type name or the command line.
	/// </summary>
	/// <returns>Returns the controller type, Pointer if none was found.</returns>
	internal WiiMouse.ControllerType ResolveControllerType()
	{
		WiiMouse.ControllerType type = WiiMouse.ControllerType.Unknown;

		// A selected type name takes precedence over the command line. On the command line, the
		// first argument that names a known type wins.
		if (controllerTypeName.Length > 0)
		{
			type = ControllerTypeHelper.TypeNameControllerType(controllerTypeName);
		}
		else
		{
			string[] args = Environment.GetCommandLineArgs();

			if (args.Length > 1)
			{
				for (int argIdx = 1; argIdx < args.Length; argIdx++)
				{
					type = ControllerTypeHelper.TypeNameControllerType(args[argIdx]);

					if (type != WiiMouse.ControllerType.Unknown)
					{
						break;
					}
				}
			}
		}

		// An unrecognized or missing type falls back to the pointer type.
		if (type == WiiMouse.ControllerType.Unknown)
		{
			type = WiiMouse.ControllerType.Pointer;
		}

		return type;
	}

	/// <summary>
	/// Test if there is a controller for each input.
	/// </summary>
	/// <returns>Returns true if the counts match.</returns>
	internal bool ControllersMatchInputs()
	{
		// Only the counts are compared, and null entries in the controller list still count as
		// controllers.
		return controllers.Count == wiimotes.Count;
	}

	/// <summary>
	/// Get the selected controller type name.
	/// </summary>
	/// <returns>Returns the type name.</returns>
	internal string GetControllerTypeName()
	{
		return controllerTypeName;
	}

	/// <summary>
	/// Set the selected controller type name.
	/// </summary>
	/// <param name="typeName">The type name.</param>
	internal void SetControllerTypeName(string typeName)
	{
		controllerTypeName = typeName;
	}

	/// <summary>
	/// Get the list of Wii Remotes.
	/// </summary>
	/// <returns>Returns the list of Wii Remotes.</returns>
	internal List<WiimoteHandle> GetInputs()
	{
		return wiimotes;
	}

	/// <summary>
	/// Get the list of controllers.
	/// </summary>
	/// <returns>Returns the list of controllers.</returns>
	internal List<WiiMouseUtils.WiiMouseBaseController> GetControllers()
	{
		return controllers;
	}
	#endregion
}
