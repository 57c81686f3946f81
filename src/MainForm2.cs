/*
 * Main window that scans for Wiimote inputs, gives each found input a tab and a controller, and
 * shows the selected controller's state in a status panel. Scans run through a DeviceScanner whose
 * callbacks write the status labels, show or release a progress tooltip and, when done, build the
 * tabs in CreateControllerTabs. Closing the window only hides it to the tray unless an exit was
 * requested. An exit goes through TryDisconnect, which confirms unsaved changes, saves controller
 * states, stops any scan and disposes controllers. Text commands from the ControllerManager's
 * callback can trigger the same reconnect, scan and exit paths. The flags pendingAutoHide,
 * wasShown and exitRequested are shared by these handlers and decide when the window hides itself.
 */
#pragma warning disable 108

#pragma warning disable 109



internal sealed class MainForm2 : global::System.Windows.Forms.Form {
    /// <summary>
    /// Set by RunScan and cleared by ClearScanTask, either from the scan's completion callback or
    /// from ResetStatus; WaitForScanToStop polls until it is null.
    /// </summary>
    protected DeviceScanner scanTask;
    /// <summary>
    /// Set once a command-driven TryDisconnect succeeds, so the FormClosing handler does not
    /// disconnect a second time.
    /// </summary>
    protected bool disconnected;
    /// <summary>
    /// The FormClosing handler lets the window close only when this is true; otherwise it cancels
    /// the close and hides the window. TryDisconnect sets it back to false when the user cancels.
    /// </summary>
    protected bool exitRequested;
    /// <summary>
    /// Until the form has been visible once, VisibleChanged neither notifies VisibilityNotifier nor
    /// toggles the tray icon.
    /// </summary>
    protected bool wasShown;
    /// <summary>
    /// When true, CreateControllerTabs leaves the window visible after a successful scan.
    /// </summary>
    protected bool alwaysShowWindow;
    /// <summary>
    /// Makes OnShown open the update page in automatic mode only on the first show.
    /// </summary>
    protected bool hasShown;
    /// <summary>
    /// Created lazily by the scan's progress callback and reused; ReleaseProgress disposes it and
    /// resets it to null.
    /// </summary>
    protected TooltipForm progressForm;
    /// <summary>
    /// Starts true, so OnFormShown starts a scan. It is cleared when the user hides the window,
    /// when a scan finds no input, and after OnControllerEvent auto-hides the window once.
    /// </summary>
    protected bool pendingAutoHide = true;
    protected ControllerManager controllerManager;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.Label labelStatusCaption;
    private System.Windows.Forms.Label labelInformation;
    private System.Windows.Forms.Label labelStatus;
    private System.Windows.Forms.TabControl tabControlControllers;
    private System.Windows.Forms.NotifyIcon notifyIcon;
    private System.Windows.Forms.Button buttonReconnect;
    private System.Windows.Forms.Button buttonScan;
    private System.Windows.Forms.Panel panelSettings;
    private WiimoteStatusControl statusControl;
    private System.Windows.Forms.ContextMenuStrip contextMenuTray;
    private System.Windows.Forms.ToolStripMenuItem menuOpenMainWindow;
    private System.Windows.Forms.ToolStripSeparator traySeparatorBottom;
    private System.Windows.Forms.ToolStripMenuItem menuTrayClose;
    private System.Windows.Forms.ComboBox comboControllerType;
    private System.Windows.Forms.Label labelControllerType;
    private System.Windows.Forms.Timer timerActivate;
    private System.Windows.Forms.LinkLabel linkUpdates;
    private System.Windows.Forms.ToolStripSeparator traySeparatorTop;
    private System.Windows.Forms.LinkLabel linkHelp;
    private HelpTopicProvider helpTopics;
    private System.Windows.Forms.Button buttonReset;
    private System.Windows.Forms.ToolStripMenuItem menuTrayHelp;
    /// <summary>
    /// Key passed to UpdateDialog by OpenPage.
    /// </summary>
    protected static string pageKey = StringDecoder.Decode(-1375331245);


    /// <summary>
    /// Holds the button of the last tray double-click. The next MouseUp with that same button shows
    /// the window and resets this to None, so a plain click does not show it.
    /// </summary>
    protected global::System.Windows.Forms.MouseButtons trayMouseButton;

    /// <summary>
    /// InitializeComponent must run first, because the command callback and the settings load use
    /// the controls and the manager it creates.
    /// </summary>
    internal MainForm2() {
        this.InitializeComponent();
        this.InitializeControllerManager();
        this.controllerManager.LoadControllerSettings();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Besides layout, this wires the behaviour. On exit, FormClosing disconnects unless that
    /// already happened, telling TryDisconnect whether Windows is shutting down, and a cancelled
    /// disconnect cancels the close. Any other close is cancelled and the window is hidden. After
    /// the first show, VisibleChanged shows the tray icon only while the window is hidden. The 1 ms
    /// timer fires once, disables itself and applies LayeredWindowNative to the handle. Controller
    /// entries in the tray menu are rebuilt each time it opens.
    /// </summary>
    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::MainForm2));
        this.buttonClose = new System.Windows.Forms.Button();
        this.labelStatusCaption = new System.Windows.Forms.Label();
        this.labelInformation = new System.Windows.Forms.Label();
        this.labelStatus = new System.Windows.Forms.Label();
        this.tabControlControllers = new System.Windows.Forms.TabControl();
        this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
        this.contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.menuOpenMainWindow = new System.Windows.Forms.ToolStripMenuItem();
        this.traySeparatorTop = new System.Windows.Forms.ToolStripSeparator();
        this.traySeparatorBottom = new System.Windows.Forms.ToolStripSeparator();
        this.menuTrayHelp = new System.Windows.Forms.ToolStripMenuItem();
        this.menuTrayClose = new System.Windows.Forms.ToolStripMenuItem();
        this.buttonReconnect = new System.Windows.Forms.Button();
        this.buttonScan = new System.Windows.Forms.Button();
        this.panelSettings = new System.Windows.Forms.Panel();
        this.comboControllerType = new System.Windows.Forms.ComboBox();
        this.labelControllerType = new System.Windows.Forms.Label();
        this.buttonReset = new System.Windows.Forms.Button();
        this.timerActivate = new System.Windows.Forms.Timer(this.components);
        this.linkUpdates = new System.Windows.Forms.LinkLabel();
        this.linkHelp = new System.Windows.Forms.LinkLabel();
        this.statusControl = new WiimoteStatusControl();
        this.helpTopics = new HelpTopicProvider(this.components);
        this.contextMenuTray.SuspendLayout();
        this.panelSettings.SuspendLayout();
        this.SuspendLayout();
        this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
        this.buttonClose.Location = new System.Drawing.Point(12, 394);
        this.buttonClose.Name = StringDecoder.Decode(-1375332874);
        this.buttonClose.Size = new System.Drawing.Size(75, 23);
        this.buttonClose.TabIndex = 5;
        this.buttonClose.Text = StringDecoder.Decode(-1375331835);
        this.helpTopics.SetTopicName(this.buttonClose, StringDecoder.Decode(-1375331824));
        this.buttonClose.UseVisualStyleBackColor = true;
        this.buttonClose.Click += new System.EventHandler(this.OnExitClicked);
        this.labelStatusCaption.AutoSize = true;
        this.labelStatusCaption.Location = new System.Drawing.Point(12, 7);
        this.labelStatusCaption.Name = StringDecoder.Decode(-1375331788);
        this.labelStatusCaption.Size = new System.Drawing.Size(40, 13);
        this.labelStatusCaption.TabIndex = 0;
        this.labelStatusCaption.Text = StringDecoder.Decode(-1375331772);
        this.helpTopics.SetTopicName(this.labelStatusCaption, null);
        this.labelInformation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.labelInformation.BackColor = global::System.Drawing.SystemColors.Window;
        this.labelInformation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.labelInformation.Location = new System.Drawing.Point(12, 30);
        this.labelInformation.Name = StringDecoder.Decode(-1375331758);
        this.labelInformation.Size = new System.Drawing.Size(388, 337);
        this.labelInformation.TabIndex = 2;
        this.helpTopics.SetTopicName(this.labelInformation, null);
        this.labelStatus.AutoSize = true;
        this.labelStatus.Location = new System.Drawing.Point(59, 7);
        this.labelStatus.Name = StringDecoder.Decode(-1375331742);
        this.labelStatus.Size = new System.Drawing.Size(16, 13);
        this.labelStatus.TabIndex = 1;
        this.labelStatus.Text = StringDecoder.Decode(-1375337442);
        this.helpTopics.SetTopicName(this.labelStatus, null);
        this.tabControlControllers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.tabControlControllers.Location = new System.Drawing.Point(12, 25);
        this.tabControlControllers.Name = StringDecoder.Decode(-1375331703);
        this.tabControlControllers.SelectedIndex = 0;
        this.tabControlControllers.Size = new System.Drawing.Size(388, 342);
        this.tabControlControllers.TabIndex = 2;
        this.helpTopics.SetTopicName(this.tabControlControllers, StringDecoder.Decode(-1375331694));
        this.tabControlControllers.Selected += new System.Windows.Forms.TabControlEventHandler((object sender, global::System.Windows.Forms.TabControlEventArgs args) => {
                                                                                 this.PopulateTypeList();
                                                                             });
        this.tabControlControllers.SelectedIndexChanged += new System.EventHandler((object sender, global::System.EventArgs args) => {
                                                                     this.RefreshMapping();
                                                                 });
        this.notifyIcon.ContextMenuStrip = this.contextMenuTray;
        this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject(StringDecoder.Decode(-1375331648))));
        this.notifyIcon.Text = StringDecoder.Decode(-1375331630);
        this.notifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler((object sender, global::System.Windows.Forms.MouseEventArgs args) => {
                                                                           if (args.Button == this.trayMouseButton) {
                                                                               this.trayMouseButton = global::System.Windows.Forms.MouseButtons.None;
                                                                               this.Visible = true;
                                                                           }
                                                                       });
        this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler((object sender, global::System.Windows.Forms.MouseEventArgs args) => {
                                                                                    this.trayMouseButton = args.Button;
                                                                                });
        this.contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                             this.menuOpenMainWindow,
                                                                             this.traySeparatorTop,
                                                                             this.traySeparatorBottom,
                                                                             this.menuTrayHelp,
                                                                             this.menuTrayClose
                                                                        });
        this.contextMenuTray.Name = StringDecoder.Decode(-1375331610);
        this.contextMenuTray.Size = new System.Drawing.Size(152, 82);
        this.helpTopics.SetTopicName(this.contextMenuTray, null);
        this.contextMenuTray.Opening += new System.ComponentModel.CancelEventHandler((object sender, global::System.ComponentModel.CancelEventArgs args) => {
                                                                             this.RebuildTrayMenu();
                                                                         });
        this.menuOpenMainWindow.Font = new System.Drawing.Font(StringDecoder.Decode(-1375331597), 8.25F, System.Drawing.FontStyle.Bold);
        this.menuOpenMainWindow.Name = StringDecoder.Decode(-1375331584);
        this.menuOpenMainWindow.Size = new System.Drawing.Size(151, 22);
        this.menuOpenMainWindow.Text = StringDecoder.Decode(-1375331554);
        this.menuOpenMainWindow.Click += new System.EventHandler(this.ShowFromTray);
        this.traySeparatorTop.Name = StringDecoder.Decode(-1375331552);
        this.traySeparatorTop.Size = new System.Drawing.Size(148, 6);
        this.traySeparatorTop.Visible = false;
        this.traySeparatorBottom.Name = StringDecoder.Decode(-1375331522);
        this.traySeparatorBottom.Size = new System.Drawing.Size(148, 6);
        this.menuTrayHelp.Name = StringDecoder.Decode(-1375331508);
        this.menuTrayHelp.Size = new System.Drawing.Size(151, 22);
        this.menuTrayHelp.Text = StringDecoder.Decode(-1375335605);
        this.menuTrayHelp.Click += new System.EventHandler((object sender, global::System.EventArgs args) => {
                                                      HelpTopicProvider.DisplayHelp();
                                                  });
        this.menuTrayClose.Name = StringDecoder.Decode(-1375331494);
        this.menuTrayClose.Size = new System.Drawing.Size(151, 22);
        this.menuTrayClose.Text = StringDecoder.Decode(-1375331480);
        this.menuTrayClose.Click += new System.EventHandler((object sender, global::System.EventArgs args) => {
                                                       this.OnExitClicked(this.buttonClose, new global::System.EventArgs());
                                                   });
        this.buttonReconnect.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
        this.buttonReconnect.Location = new System.Drawing.Point(93, 394);
        this.buttonReconnect.Name = StringDecoder.Decode(-1375331484);
        this.buttonReconnect.Size = new System.Drawing.Size(121, 23);
        this.buttonReconnect.TabIndex = 6;
        this.buttonReconnect.Text = StringDecoder.Decode(-1375331466);
        this.helpTopics.SetTopicName(this.buttonReconnect, StringDecoder.Decode(-1375331440));
        this.buttonReconnect.UseVisualStyleBackColor = true;
        this.buttonReconnect.Click += new System.EventHandler(this.OnReconnectClicked);
        this.buttonScan.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
        this.buttonScan.Location = new System.Drawing.Point(220, 394);
        this.buttonScan.Name = StringDecoder.Decode(-1375331401);
        this.buttonScan.Size = new System.Drawing.Size(121, 23);
        this.buttonScan.TabIndex = 7;
        this.buttonScan.Text = StringDecoder.Decode(-1375331373);
        this.helpTopics.SetTopicName(this.buttonScan, StringDecoder.Decode(-1375331329));
        this.buttonScan.UseVisualStyleBackColor = true;
        this.buttonScan.Click += new System.EventHandler(this.OnScanClicked);
        this.panelSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.panelSettings.BackColor = global::System.Drawing.SystemColors.Window;
        this.panelSettings.Controls.Add(this.comboControllerType);
        this.panelSettings.Controls.Add(this.labelControllerType);
        this.panelSettings.Controls.Add(this.statusControl);
        this.panelSettings.Location = new System.Drawing.Point(15, 47);
        this.panelSettings.Name = StringDecoder.Decode(-1375332320);
        this.panelSettings.Size = new System.Drawing.Size(380, 315);
        this.panelSettings.TabIndex = 3;
        this.helpTopics.SetTopicName(this.panelSettings, null);
        this.comboControllerType.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
        this.comboControllerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboControllerType.FormattingEnabled = true;
        this.comboControllerType.Location = new System.Drawing.Point(48, 6);
        this.comboControllerType.Name = StringDecoder.Decode(-1375332290);
        this.comboControllerType.Size = new System.Drawing.Size(325, 21);
        this.comboControllerType.TabIndex = 1;
        this.helpTopics.SetTopicName(this.comboControllerType, StringDecoder.Decode(-1375332277));
        this.comboControllerType.SelectedIndexChanged += new System.EventHandler(this.OnTypeChanged);
        this.labelControllerType.AutoSize = true;
        this.labelControllerType.Location = new System.Drawing.Point(8, 9);
        this.labelControllerType.Name = StringDecoder.Decode(-1375332243);
        this.labelControllerType.Size = new System.Drawing.Size(34, 13);
        this.labelControllerType.TabIndex = 0;
        this.labelControllerType.Text = StringDecoder.Decode(-1375332229);
        this.helpTopics.SetTopicName(this.labelControllerType, StringDecoder.Decode(-1375332277));
        this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
        this.buttonReset.Location = new System.Drawing.Point(348, 394);
        this.buttonReset.Name = StringDecoder.Decode(-1375332234);
        this.buttonReset.Size = new System.Drawing.Size(50, 23);
        this.buttonReset.TabIndex = 8;
        this.buttonReset.Text = StringDecoder.Decode(-1375332219);
        this.helpTopics.SetTopicName(this.buttonReset, StringDecoder.Decode(-1375332206));
        this.buttonReset.UseVisualStyleBackColor = true;
        this.buttonReset.Click += new System.EventHandler(this.OnResetClicked);
        this.timerActivate.Interval = 1;
        this.timerActivate.Tick += new System.EventHandler((object sender, global::System.EventArgs args) => {
                                                     this.timerActivate.Enabled = false;
                                                     LayeredWindowNative.Apply(this.Handle);
                                                 });
        this.linkUpdates.AutoSize = true;
        this.linkUpdates.Location = new System.Drawing.Point(12, 373);
        this.linkUpdates.Name = StringDecoder.Decode(-1375332170);
        this.linkUpdates.Size = new System.Drawing.Size(122, 13);
        this.linkUpdates.TabIndex = 4;
        this.linkUpdates.TabStop = true;
        this.linkUpdates.Text = StringDecoder.Decode(-1375332133);
        this.linkUpdates.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
        this.helpTopics.SetTopicName(this.linkUpdates, StringDecoder.Decode(-1375332102));
        this.linkUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler((object sender, global::System.Windows.Forms.LinkLabelLinkClickedEventArgs args) => {
                                                                                              this.OpenPage(false);
                                                                                          });
        this.linkHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
        this.linkHelp.AutoSize = true;
        this.linkHelp.Location = new System.Drawing.Point(348, 373);
        this.linkHelp.Name = StringDecoder.Decode(-1375332076);
        this.linkHelp.Size = new System.Drawing.Size(50, 13);
        this.linkHelp.TabIndex = 9;
        this.linkHelp.TabStop = true;
        this.linkHelp.Text = StringDecoder.Decode(-1375332063);
        this.linkHelp.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
        this.helpTopics.SetTopicName(this.linkHelp, StringDecoder.Decode(-1375332047));
        this.linkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler((object sender, global::System.Windows.Forms.LinkLabelLinkClickedEventArgs args) => {
                                                                                              HelpTopicProvider.DisplayHelp();
                                                                                          });

        this.statusControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.statusControl.BackColor = global::System.Drawing.SystemColors.Window;
        this.statusControl.Location = new System.Drawing.Point(0, 33);
        this.statusControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this.statusControl.Name = StringDecoder.Decode(-1375332013);
        this.statusControl.Size = new System.Drawing.Size(380, 282);
        this.statusControl.TabIndex = 2;
        this.helpTopics.SetTopicName(this.statusControl, null);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(412, 429);
        this.Controls.Add(this.buttonReset);
        this.Controls.Add(this.buttonScan);
        this.Controls.Add(this.linkHelp);
        this.Controls.Add(this.buttonReconnect);
        this.Controls.Add(this.buttonClose);
        this.Controls.Add(this.panelSettings);
        this.Controls.Add(this.linkUpdates);
        this.Controls.Add(this.labelStatus);
        this.Controls.Add(this.tabControlControllers);
        this.Controls.Add(this.labelStatusCaption);
        this.Controls.Add(this.labelInformation);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringDecoder.Decode(-1375332000))));
        this.MaximizeBox = false;
        this.MinimumSize = new System.Drawing.Size(418, 391);
        this.Name = StringDecoder.Decode(-1375331983);
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringDecoder.Decode(-1375331630);
        this.helpTopics.SetTopicName(this, StringDecoder.Decode(-1375331983));
        this.Shown += new System.EventHandler(this.OnFormShown);
        this.VisibleChanged += new System.EventHandler((object sender, global::System.EventArgs args) => {
                                                           if (this.wasShown) {
                                                               if (!this.Visible) {
                                                                   this.pendingAutoHide = false;
                                                               }

                                                               VisibilityNotifier.Notify(this, this.Visible);
                                                               this.notifyIcon.Visible = !this.Visible;
                                                           }

                                                           if (this.Visible) {
                                                               this.wasShown = true;
                                                           }
                                                       });
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler((object sender, global::System.Windows.Forms.FormClosingEventArgs args) => {
                                                                                 if (this.exitRequested) {
                                                                                     if (!this.disconnected && !this.TryDisconnect(true, args.CloseReason == System.Windows.Forms.CloseReason.WindowsShutDown)) {
                                                                                         args.Cancel = true;
                                                                                     }
                                                                                 } else {
                                                                                     args.Cancel = true;
                                                                                     this.Visible = false;
                                                                                 }
                                                                             });
        this.contextMenuTray.ResumeLayout(false);
        this.panelSettings.ResumeLayout(false);
        this.panelSettings.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    protected void InitializeControllerManager() {
        // Command handler. The message is split on spaces: the first word picks the action and the
        // optional second word, uppercased, becomes the controller type name. For example, "cmd
        // abc" stores "ABC", and that is cleared again if it maps to ControllerType.Unknown.
        this.controllerManager = new ControllerManager(new CommandHandler.Callback((object sender, CommandHandler.CommandArgs args) => {
            string commandLine = args.Payload().Message();
            string[] parts = commandLine.Split(new char[] { ' ' });
            // The type name is always rewritten, so a command without a second word clears any
            // name left by an earlier command.
            if (parts.Length > 1) {
                this.controllerManager.SetControllerTypeName(parts[1].ToUpper());
                if (ControllerTypeHelper.TypeNameControllerType(this.controllerManager.GetControllerTypeName()) == WiiMouse.ControllerType.Unknown) {
                    this.controllerManager.SetControllerTypeName(string.Empty);
                }
            } else {
                this.controllerManager.SetControllerTypeName(string.Empty);
            }

            if (parts.Length > 0) {
                string command = parts[0];
                if (command != null) {
                    if (command == StringDecoder.Decode(-1375331316)) {
                        // The button's Enabled state is used as a guard: ShowPlaceholder disables
                        // it while a scan runs, so this command is ignored during scanning.
                        if (this.buttonReconnect.Enabled) {
                            this.OnReconnectClicked(this.buttonReconnect, new global::System.EventArgs());
                        }
                    } else if (command == StringDecoder.Decode(-1375331301)) {
                        if (this.buttonScan.Enabled) {
                            this.OnScanClicked(this.buttonScan, new global::System.EventArgs());
                        }
                    } else if (command == StringDecoder.Decode(-1375331292)) {
                        // Both flags are set after a successful disconnect so the Close call
                        // passes FormClosing without disconnecting again.
                        if (this.TryDisconnect(true, true)) {
                            this.disconnected = true;
                            this.exitRequested = true;
                            this.Close();
                        }
                    } else if (command == StringDecoder.Decode(-1375331275)) {
                        // Same as the previous branch, but passes false for the closing and
                        // shutdown flags to TryDisconnect.
                        if (this.TryDisconnect(false, false)) {
                            this.disconnected = true;
                            this.exitRequested = true;
                            this.Close();
                        }
                    } else if (command == StringDecoder.Decode(-1375331240)) {
                        // Exits without disconnecting here; FormClosing does the disconnect
                        // because disconnected is still false.
                        this.exitRequested = true;
                        this.Close();
                    }
                }
            }
        }));
    }

    /// <summary>
    /// The timer's Tick applies LayeredWindowNative on a later pass of the message loop, not inside
    /// the caller.
    /// </summary>
    protected void ScheduleStartup() {
        this.timerActivate.Enabled = true;
    }

    /// <summary>
    /// automatic is true only from the first OnShown, which selects Startup mode; the update link
    /// passes false, which selects Manual mode. Any exception from the dialog is swallowed.
    /// </summary>
    protected void OpenPage(bool automatic) {
        try {
            UpdateDialog.ShowUpdateDialogForApp(typeof(global::HelpViewerForm), automatic ? UpdateDialog.UpdateDisplayMode.Startup : UpdateDialog.UpdateDisplayMode.Manual, pageKey, false, true);
        } catch {
        }
    }


    protected void ShowTitleMessage() {
        this.labelStatus.Text = StringDecoder.Decode(-1375330419);
    }

    /// <summary>
    /// ShowPlaceholder disables Reconnect and Scan until CreateControllerTabs enables them again.
    /// </summary>
    protected void PrepareScan(bool fullScan, bool interactive) {
        this.ShowPlaceholder(true);
        this.RunScan(fullScan, interactive);
    }

    protected void RunScan(bool fullScan, bool interactive) {
        // Each run gets a new scanner. Its callbacks are, in order: title text, status text,
        // completion, show progress and release progress.
        this.scanTask = new DeviceScanner(new string[0]);
        this.scanTask.Configure(this.controllerManager.GetInputs(), fullScan, interactive, ControllerManager.HasSilentFlag() ? -2 : -1, new DeviceScanner.MessageCallback(this.SetTitleText), new DeviceScanner.MessageCallback(this.SetStatusText), new DeviceScanner.ScanCallback((DeviceScanner scanner) => {
                                                                                                                       // Cleared first so a WaitForScanToStop loop can end,
                                                                                                                       // even when the scan was cancelled.
                                                                                                                       this.ClearScanTask();
                                                                                                                       // A cancelled scan builds no tabs, but the input
                                                                                                                       // count below is still checked.
                                                                                                                       if (!scanner.IsCancelled()) {
                                                                                                                           this.CreateControllerTabs();
                                                                                                                       }

                                                                                                                       if (this.controllerManager.GetInputs().Count > 0) {
                                                                                                                           this.ShowPlaceholder(false);
                                                                                                                           this.ShowTitleMessage();
                                                                                                                       } else {
                                                                                                                           // With no inputs, auto-hide is turned off so the
                                                                                                                           // window stays up with the message, whose text
                                                                                                                           // depends on the silent flag.
                                                                                                                           this.pendingAutoHide = false;
                                                                                                                           this.labelStatus.Text = StringDecoder.Decode(-1375331940);
                                                                                                                           if (ControllerManager.HasSilentFlag()) {
                                                                                                                               this.labelInformation.Text = StringDecoder.Decode(-1375331910);
                                                                                                                           } else {
                                                                                                                               this.labelInformation.Text = StringDecoder.Decode(-1375330647);
                                                                                                                           }
                                                                                                                       }
                                                                                                                   }), new DeviceScanner.ScanCallback((DeviceScanner scanner) => {
                                                                                                                                     if (this.progressForm == null) {
                                                                                                                                         this.progressForm = new TooltipForm();
                                                                                                                                     }

                                                                                                                                     // The tooltip is positioned relative to this form
                                                                                                                                     // each time progress is reported.
                                                                                                                                     this.progressForm.ShowRelativeTo(this);
                                                                                                                                 }), new DeviceScanner.ScanCallback(this.ReleaseProgress), this);
    }


    /// <summary>
    /// Requests cancellation, then pumps window messages every 100 ms. It returns only after
    /// scanTask becomes null, which the completion callback or ResetStatus does.
    /// </summary>
    protected void WaitForScanToStop() {
        if (this.scanTask != null) {
            this.scanTask.SetCancelled(true);
        }

        while (this.scanTask != null) {
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
        }
    }

    protected void ClearScanTask() {
        this.scanTask = null;
    }

    protected void ResetStatus() {
        // Clearing both labels and the scan reference leaves the form in its idle state after the
        // tabs are built.
        this.SetTitleText(null, string.Empty);
        this.SetStatusText(null, string.Empty);
        this.ClearScanTask();
    }

    /// <summary>
    /// Returns false only when the user cancels in ConfirmUnsavedChanges, and then clears
    /// exitRequested so later closes hide the window again. Otherwise it saves all controller
    /// states, stops any scan, disposes controllers and clears the tabs. When the manager asks for
    /// a restart, it also releases every handle, shows the window (restoring it from minimized) and
    /// reconfigures the connection.
    /// </summary>
    protected bool TryDisconnect(bool closing, bool shutdown) {
        bool cancelled;
        bool restart = this.controllerManager.ConfirmUnsavedChanges(this.Text, closing, shutdown, out cancelled);
        if (cancelled) {
            this.exitRequested = false;
            return false;
        }

        this.controllerManager.SaveAllControllerStates(this.controllerManager.GetControllers());
        this.labelStatus.Text = StringDecoder.Decode(-1375330360);
        this.WaitForScanToStop();
        this.controllerManager.DisposeControllers();
        // Checked because OnFormClosed calls this while the form is being torn down.
        if (!this.tabControlControllers.IsDisposed) {
            this.tabControlControllers.TabPages.Clear();
        }

        if (restart) {
            WiimoteHandle.ReleaseAll();
            if (!this.IsDisposed && !this.Visible) {
                this.Visible = true;
                if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized) {
                    this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
            }

            this.ShowPlaceholder(true);
            this.controllerManager.ConfigureConnection(new DeviceScanner.MessageCallback(this.SetTitleText), new DeviceScanner.MessageCallback(this.SetStatusText));
        }

        // Hidden after every successful disconnect; ShowPlaceholder(false) shows it again after
        // the next scan.
        this.panelSettings.Visible = false;
        return true;
    }

    /// <summary>
    /// Showing the placeholder also disables Reconnect and Scan. Hiding it does not enable them
    /// again; CreateControllerTabs does that.
    /// </summary>
    protected void ShowPlaceholder(bool show) {
        if (show) {
            this.tabControlControllers.Visible = false;
            this.panelSettings.Visible = false;
            this.labelInformation.Visible = true;
            this.buttonReconnect.Enabled = false;
            this.buttonScan.Enabled = false;
        } else {
            this.tabControlControllers.Visible = true;
            this.panelSettings.Visible = true;
            this.labelInformation.Visible = false;
        }
    }

    protected WiiMouseUtils.WiiMouseBaseController GetSelectedController() {
        // Returns null when no tab is selected (index -1) or when there are more tabs than
        // controllers. For example, with 2 controllers and index 2 the result is null.
        if (this.controllerManager.GetControllers().Count > this.tabControlControllers.SelectedIndex && this.tabControlControllers.SelectedIndex >= 0) {
            return this.controllerManager.GetControllers()[this.tabControlControllers.SelectedIndex];
        }

        return null;
    }

    /// <summary>
    /// Adds one tab per input, labelled with its 1-based number and a different prefix for balance
    /// boards. It then attaches a controller to each input, all with one resolved type and each
    /// passed the current controller count as its index.
    /// </summary>
    protected void CreateControllerTabs() {
        for (int i = 0; i < this.controllerManager.GetInputs().Count; i++) {
            if (this.controllerManager.GetInputs()[i].GetState().Extension && this.controllerManager.GetInputs()[i].GetState().ExtensionType == WiimoteLib.ExtensionType.BalanceBoard) {
                this.tabControlControllers.TabPages.Add(StringDecoder.Decode(-1375330337) + (i + 1).ToString() + StringDecoder.Decode(-1375330332));
            } else {
                this.tabControlControllers.TabPages.Add(StringDecoder.Decode(-1375330308) + (i + 1).ToString() + StringDecoder.Decode(-1375330332));
            }

            this.tabControlControllers.TabPages[this.tabControlControllers.TabPages.Count - 1].BackColor = global::System.Drawing.SystemColors.Window;
        }

        WiiMouse.ControllerType type = this.controllerManager.ResolveControllerType();
        foreach (WiimoteHandle wiimote in this.controllerManager.GetInputs()) {
            this.AttachController(wiimote, type, this.controllerManager.GetControllers().Count);
        }

        this.ResetStatus();
        this.buttonReconnect.Enabled = true;
        // Scan stays disabled when the silent flag is set, matching the silent-mode message shown
        // when no input is found.
        this.buttonScan.Enabled = !ControllerManager.HasSilentFlag();
        this.tabControlControllers.SelectedIndex = 0;
        this.PopulateTypeList();
        // After a successful scan the window hides itself, unless alwaysShowWindow is set or the
        // user has already hidden it once.
        if (!this.alwaysShowWindow && this.pendingAutoHide && this.controllerManager.GetInputs().Count > 0) {
            this.pendingAutoHide = true;
            this.Visible = false;
        }
    }

    protected WiiMouseUtils.WiiMouseBaseController AttachController(WiimoteHandle wiimote, WiiMouse.ControllerType type, int index) {
        // State reports go to OnControllerEvent, and a controller change refreshes the status
        // panel.
        return this.controllerManager.CreateController(this, wiimote, type, index, new WiiMouseUtils.WiiMouseBaseController.StateChangedHandler(this.OnControllerEvent), new WiiMouseUtils.WiiMouseBaseController.ControllerChangedHandler((WiiMouseUtils.WiiMouseBaseController controller) => {
                                                                                                                                                  this.RefreshMapping();
                                                                                                                                              }));
    }

    protected void RebuildTrayMenu() {
        // Removes stale controller items, found by their Tag, walking backwards so that removals
        // do not shift indexes still to be visited.
        for (int i = this.contextMenuTray.Items.Count - 1; i >= 0; i--) {
            if (this.contextMenuTray.Items[i].Tag is WiiMouseUtils.WiiMouseBaseController) {
                this.contextMenuTray.Items.RemoveAt(i);
            }
        }

        int insertIndex = this.contextMenuTray.Items.IndexOf(this.traySeparatorBottom);
        // Inserting each item at the same index while counting down leaves them in ascending
        // order. With controllers 0 and 1, "2…" is inserted first and "1…" above it. Null slots
        // are skipped.
        for (int j = this.controllerManager.GetControllers().Count - 1; j >= 0; j--) {
            if (this.controllerManager.GetControllers()[j] == null) {
                continue;
            }

            global::System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem((j + 1).ToString() + StringDecoder.Decode(-1375337940) + this.controllerManager.GetControllers()[j].GetDisplayName());
            item.Tag = this.controllerManager.GetControllers()[j];
            this.controllerManager.GetControllers()[j].BuildImportMenu(item, System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath));
            this.contextMenuTray.Items.Insert(insertIndex, item);
        }

        // The upper separator shows only when at least one controller exists.
        this.traySeparatorTop.Visible = this.controllerManager.GetControllers().Count > 0;
    }

    /// <summary>
    /// Fills the type combo for the selected controller. A balance board is offered only compatible
    /// types. Exclusive types appear only if the current type is exclusive too or no controller has
    /// its pointer active. An Unknown type clears the selection.
    /// </summary>
    protected void PopulateTypeList() {
        WiiMouse.ControllerType current = ControllerManager.GetControllerType(this.GetSelectedController());
        if (current != WiiMouse.ControllerType.Unknown) {
            bool pointerActive = this.controllerManager.AnyControllerPointer();
            this.comboControllerType.Items.Clear();
            if (this.GetSelectedController().GetWiimote().GetState().ExtensionType == WiimoteLib.ExtensionType.BalanceBoard && this.GetSelectedController().GetWiimote().GetState().Extension) {
                foreach (WiiMouse.ControllerType type in ControllerTypeHelper.ControllerTypes) {
                    if (ControllerTypeHelper.BalanceBoardCompatible(type)) {
                        if (!ControllerTypeHelper.Exclusive(type) || ControllerTypeHelper.Exclusive(current) || !pointerActive) {
                            this.comboControllerType.Items.Add(ControllerTypeHelper.Name(type));
                        }
                    }
                }
            } else {
                foreach (WiiMouse.ControllerType type in ControllerTypeHelper.ControllerTypes) {
                    if (!ControllerTypeHelper.Exclusive(type) || ControllerTypeHelper.Exclusive(current) || !pointerActive) {
                        this.comboControllerType.Items.Add(ControllerTypeHelper.Name(type));
                    }
                }
            }

            // Setting SelectedIndex raises OnTypeChanged, which does nothing here because the
            // chosen type equals the current one.
            this.comboControllerType.SelectedIndex = this.comboControllerType.Items.IndexOf(ControllerTypeHelper.Name(current));
        } else {
            this.comboControllerType.SelectedIndex = -1;
        }
    }

    protected override void OnShown(global::System.EventArgs e) {
        base.OnShown(e);
        // hasShown makes the automatic update check happen once, even though hiding to the tray
        // and showing again raises Shown-related events repeatedly.
        if (!this.hasShown) {
            this.hasShown = true;
            this.OpenPage(true);
        }
    }

    protected void ShowFromTray(object sender, global::System.EventArgs e) {
        if (!this.Visible) {
            this.Visible = true;
        }
    }

    /// <summary>
    /// Shared by the Close button and the tray Close item. The flag makes FormClosing treat the
    /// close as a real exit.
    /// </summary>
    protected void OnExitClicked(object sender, global::System.EventArgs e) {
        this.exitRequested = true;
        this.Close();
    }

    protected void OnFormClosed(object sender, global::System.Windows.Forms.FormClosedEventArgs e) {
        // The tray icon is hidden so it does not linger after the window closes.
        this.TryDisconnect(false, false);
        this.notifyIcon.Visible = false;
    }

    protected void OnReconnectClicked(object sender, global::System.EventArgs e) {
        if (this.TryDisconnect(false, false)) {
            // Reconnect runs a non-full, non-interactive scan after disconnecting.
            this.PrepareScan(false, false);
        }
    }

    protected void OnScanClicked(object sender, global::System.EventArgs e) {
        if (this.TryDisconnect(false, false)) {
            // Scan runs a full, interactive scan after disconnecting.
            this.PrepareScan(true, true);
        }
    }

    protected void OnControllerEvent(WiiMouseUtils.WiiMouseBaseController controller, WiimoteReportArgs args) {
        // One-time auto-hide: once every input has a controller and none is active, the window
        // hides and the flag is cleared.
        if (this.pendingAutoHide && this.controllerManager.ControllersMatchInputs() && !this.controllerManager.AnyControllerActive()) {
            this.Visible = false;
            this.pendingAutoHide = false;
        }

        if (this.statusControl != null && this.Visible && this.WindowState != System.Windows.Forms.FormWindowState.Minimized) {
            WiiMouseUtils.WiiMouseBaseController selected = this.GetSelectedController();
            if (selected != null) {
                // The display refreshes for events from the selected controller, or for any event
                // while the selected Wiimote is not reporting. It only does so while the window is
                // visible and not minimized.
                if (selected == controller || !selected.GetWiimote().IsReporting()) {
                    this.RefreshMapping();
                }
            }
        }
    }

    protected void RefreshMapping() {
        this.LoadMapping(this.GetSelectedController());
    }

    protected void LoadMapping(WiiMouseUtils.WiiMouseBaseController controller) {
        // With a null controller (no valid tab) the panel keeps its last content.
        if (controller != null) {
            this.statusControl.UpdateDisplay(controller.GetWiimote().GetState(), controller.GetExtensionController(), controller, this.tabControlControllers.SelectedIndex, controller.GetWiimote());
        }
    }

    protected void SetStatusText(DeviceScanner scanner, string text) {
        this.labelInformation.Text = text;
        // Refresh repaints at once, so scan progress text appears while the UI thread is still
        // busy with the scan.
        this.labelInformation.Refresh();
    }

    protected void SetTitleText(DeviceScanner scanner, string text) {
        this.labelStatus.Text = text;
        this.labelStatus.Refresh();
    }

    protected void ReleaseProgress(DeviceScanner scanner) {
        // Safe to call repeatedly; after the first call progressForm is null.
        if (this.progressForm != null) {
            this.progressForm.Dispose();
            this.progressForm = null;
        }
    }

    protected void OnFormShown(object sender, global::System.EventArgs e) {
        // pendingAutoHide starts true, so the first show starts a non-full, interactive scan.
        if (this.pendingAutoHide) {
            this.PrepareScan(false, true);
        }
    }

    protected void OnResetClicked(object sender, global::System.EventArgs e) {
        // Opens the ControllerManager's about dialog.
        this.controllerManager.ShowAboutDialog();
    }

    protected void OnTypeChanged(object sender, global::System.EventArgs e) {
        if (this.comboControllerType.SelectedIndex < 0) {
            return;
        }

        WiiMouseUtils.WiiMouseBaseController selected = this.GetSelectedController();
        // Replaces the controller only when the chosen type differs from the current one. The
        // replacement is created on the same Wiimote, at the selected tab's index.
        if (selected != null && ControllerManager.GetControllerType(selected) != ControllerTypeHelper.ControllerTypeByName((string) this.comboControllerType.Items[this.comboControllerType.SelectedIndex])) {
            this.AttachController(selected.GetWiimote(), ControllerTypeHelper.ControllerTypeByName((string) this.comboControllerType.Items[this.comboControllerType.SelectedIndex]), this.tabControlControllers.SelectedIndex);
            // The list is rebuilt because the new type can change which exclusive types are
            // allowed. The repeated selection event stops at the equality check above.
            this.PopulateTypeList();
            this.ScheduleStartup();
        }
    }
}
