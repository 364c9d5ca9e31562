/*
 * Hosts the application's screens and routes user actions to the executor. The constructor builds
 * the designer controls, then an AppContext and its TCExecutor, then creates and initializes every
 * screen object. One screen at a time is shown in the main area, and group-master screens are
 * shown inside the master overlay. Public methods may be called from any thread: DoInvoke runs
 * their work on the UI thread. Buttons and the on-screen keyboard only queue GUIEvents on
 * context.Executor, and UpdateScreen redraws the header, footer label and buttons from context
 * state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace GardeMex
{
    public partial class RootForm : Form, MobileUI.ICreateTimer
    {
        #region External Windows Methods Stuff
        /// <summary>
        /// Read form of SystemParametersInfo, which returns the setting through the out parameter.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern int SystemParametersInfo(int uiAction, int uiParam, out int pvParam, int fWinIni);

        /// <summary>
        /// Native font registration; AddFont discards its return value.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "AddFontResource")]
        private static extern int AddFontResource(string path);

        /// <summary>
        /// Write form of SystemParametersInfo; the font-smoothing methods pass the on/off value in
        /// uiParam and IntPtr.Zero as the pointer.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern int SystemParametersInfo(int uiAction, int uiParam, IntPtr pvParam, int fWinIni);

        /// <summary>
        /// SetLastError lets the Win32 error code be read with Marshal.GetLastWin32Error after a
        /// failed flush.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint="RegFlushKey", SetLastError=true)]
        private static extern uint RegFlushKey(uint hKey);

        /// <summary>
        /// Standard Win32 SystemParametersInfo action codes for reading and writing font smoothing.
        /// </summary>
        private const int SPI_GETFONTSMOOTHING = 0x004A;
        private const int SPI_SETFONTSMOOTHING = 0x004B;
        /// <summary>
        /// Predefined root key handle for HKEY_LOCAL_MACHINE, passed straight to RegFlushKey.
        /// </summary>
        private const uint HKEY_LOCAL_MACHINE = 0x80000002;
        #endregion

        #region Screen Stuff
        /// <summary>
        /// Overlay used while the unit runs as a group worker; UpdateScreen refreshes it only when
        /// it is visible and the mode is Slave.
        /// </summary>
        private SlaveModeScreen slaveModeOverlay;
        /// <summary>
        /// Overlay that contains the master screens; InternalSwitchMasterScreen suspends this
        /// control's layout rather than the form's.
        /// </summary>
        private MasterModeScreen masterModeOverlay;
        /// <summary>
        /// Starts as Unknown so the first switch never takes the same-screen shortcut, and with
        /// currentIScreen null nothing is hidden first.
        /// </summary>
        private Screens currentScreen = Screens.Unknown;
        private Screens currentMasterScreen = Screens.Unknown;
        /// <summary>
        /// Screen object for currentScreen; it is null until the first switch, so every user of it
        /// checks for null.
        /// </summary>
        private IScreen currentIScreen = null;
        private IScreen currentMasterIScreen = null;
        /// <summary>
        /// Shared state handed to every screen's Initialize; it is built in the constructor once
        /// panelMain exists.
        /// </summary>
        private AppContext context;
        /// <summary>
        /// A single keyboard instance is reused for every prompt: it is shown by adding it to
        /// Controls and hidden by removing it, so Controls.Contains tells whether it is up.
        /// </summary>
        private MobileUI.FluidKeyboard keyboard;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each Screens value can be registered only
        /// once. ProtocolError and GenericError get two separate GenericErrorScreen instances.
        /// </summary>
        private Dictionary<Screens, IScreen> screenControls = new Dictionary<Screens, IScreen>();
        /// <summary>
        /// None of these ids is in screenControls, so passing one of them to SwitchScreen throws
        /// KeyNotFoundException; they go through SwitchMasterScreen.
        /// </summary>
        private Dictionary<Screens, IScreen> masterScreenControls = new Dictionary<Screens, IScreen>();
        /// <summary>
        /// Tells InputText whether to put the keyboard at the very top of the z-order or one step
        /// below it.
        /// </summary>
        private bool isOverlayShowing = false;

        public MasterModeScreen MasterModeOverlay
        {
            get { return masterModeOverlay; }
        }

        /// <summary>
        /// Written only inside delegates that run on the UI thread, but read here from any thread.
        /// </summary>
        public bool IsOverlayShowing
        {
            get { return isOverlayShowing; }
        }
        #endregion

        /// <summary>
        /// Order matters: InitializeComponent creates panelMain, which AppContext takes, and
        /// TCExecutor takes the finished context. The screens are built last because their
        /// Initialize receives that context.
        /// </summary>
        public RootForm()
        {
            try
            {
                //not 100% necessary, but this does slow down the redraw of forms
                DeactiveFontSmoothing();
                InitializeComponent();
                context = new AppContext(this, panelMain);
                context.Executor = new TCExecutor(context);
                LoadAllScreenControls();   
            }
            catch (Exception e)
            {
                // Any error from building the form is shown in a message box instead of leaving
                // the constructor.
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Two passes: every screen is constructed and registered first, and then each one is
        /// initialized with the shared context.
        /// </summary>
        private void LoadAllScreenControls()
        {
            try
            {
                //standalone mode screens
                screenControls.Add(Screens.Boot, new BootScreen());
                screenControls.Add(Screens.LoadUnload, new LoadUnloadScreen());
                screenControls.Add(Screens.LoadBarcodeError, new LoadBarcodeErrorScreen());
                screenControls.Add(Screens.ExperimentSelection, new ExperimentSelectionScreen());
                screenControls.Add(Screens.ProtocolResume, new ProtocolResumeScreen());
                screenControls.Add(Screens.GenericError, new GenericErrorScreen());
                screenControls.Add(Screens.GenericConfirm, new GenericConfirmScreen());
                screenControls.Add(Screens.GenericInfo, new GenericInfoScreen());
                screenControls.Add(Screens.UserLogin, new UserLoginScreen());
                screenControls.Add(Screens.UserLogout, new UserLogoutScreen());
                screenControls.Add(Screens.Tools, new ToolsScreen());
                screenControls.Add(Screens.MajorError, new MajorGenericErrorScreen());
                screenControls.Add(Screens.Settings, new SettingScreen());
                screenControls.Add(Screens.NetworkSettings, new NetworkConfigurationScreen());
                screenControls.Add(Screens.DateTime, new DateTimeScreen());
                screenControls.Add(Screens.ManagerUsers, new UsersScreen());
                screenControls.Add(Screens.EditUser, new EditUserScreen());
                screenControls.Add(Screens.ChooseEmailNotification, new ChooseEmailNotificationScreen());
                screenControls.Add(Screens.ChooseCellularProvider, new ChooseCellularProviderScreen());
                screenControls.Add(Screens.SynchronizationStep, new SynchronizationStepScreen());
                screenControls.Add(Screens.ManageProtocols, new ProtocolScreen());
                screenControls.Add(Screens.EditProtocolName, new EditProtocolNameScreen());
                screenControls.Add(Screens.EditProtocolTags, new EditProtocolTagsScreen());
                screenControls.Add(Screens.AddProtocolTag, new AddProtocolTagScreen());
                screenControls.Add(Screens.EditGroupMode, new GroupModeConfigurationScreen());
                screenControls.Add(Screens.EditSlaveList, new EditSlavesListScreen());
                screenControls.Add(Screens.AddMoreSlaves, new AddMoreSlavesScreen());
                screenControls.Add(Screens.EditSlave, new EditSlaveScreen());
                screenControls.Add(Screens.RunProtocolConfirm, new RunProtocolConfirmScreen());
                screenControls.Add(Screens.ExperimentRunning, new RunningScreen());
                screenControls.Add(Screens.RunComplete, new RunCompleteScreen());
                screenControls.Add(Screens.BootStart, new StartScreen());
                screenControls.Add(Screens.ChooseCalibrationTypeScreen, new ChooseCalibrationTypeScreen());
                screenControls.Add(Screens.CalibrationScreen, new CalibrationScreen());
                screenControls.Add(Screens.AutoCalibrationScreen, new AutoCalibrationScreen());
                screenControls.Add(Screens.ManualControl, new ManualControlScreen());
                screenControls.Add(Screens.TechSupportTools, new TechSupportToolsScreen());
                screenControls.Add(Screens.BurningTool, new BurningToolScreen());
                screenControls.Add(Screens.CurrentCalibration, new CurrentCalibrationScreen());
                screenControls.Add(Screens.RampRate, new RampRateScreen());
                screenControls.Add(Screens.ModelTool, new ModelToolScreen());
                screenControls.Add(Screens.ProtocolError, new GenericErrorScreen());
                screenControls.Add(Screens.ProtocolEditor, new ProtocolEditorScreen());
                
                
                //group mode screens (make sure to also look for SlaveModeOverlay and MasterModeOverlay)
                masterScreenControls.Add(Screens.SelectChipCount, new SelectChipCountPage());
                masterScreenControls.Add(Screens.UnloadLoadSlaves, new SlaveLoadUnloadScreen());
                masterScreenControls.Add(Screens.GenericSlavesError, new GenericErrorSlavesPage());
                masterScreenControls.Add(Screens.SelectSlavesProtocol, new SlaveExperimentSelectionScreen());
                masterScreenControls.Add(Screens.GenericSlavesConfirm, new GenericConfirmSlavesPage());
                masterScreenControls.Add(Screens.SlavesRunning, new SlavesRunningScreen());
                masterScreenControls.Add(Screens.SlavesDone, new SlavesDonePage());
                masterScreenControls.Add(Screens.SlaveRunProtocolConfirmScreen, new SlaveRunProtocolConfirmPage());


                // Dictionary order is not specified, so no screen's Initialize may depend on
                // another screen having been initialized first.
                foreach (IScreen controller in screenControls.Values)
                {
                    controller.Initialize(context);
                }

                foreach (IScreen controller in masterScreenControls.Values)
                {
                    controller.Initialize(context);
                }

                // The overlays are not in either dictionary, so they are built and initialized
                // separately.
                slaveModeOverlay = new SlaveModeScreen();
                slaveModeOverlay.Initialize(context);

                masterModeOverlay = new MasterModeScreen();
                masterModeOverlay.Initialize(context);

                // OK and Cancel from the keyboard become executor events, handled below.
                keyboard = new MobileUI.FluidKeyboard();
                keyboard.Cancel += new EventHandler(keyboard_Cancel);
                keyboard.OK += new EventHandler(keyboard_OK);

                // Hides the mouse pointer for the life of the application.
                Cursor.Hide();

                //initially the user isn't logged in and we don't want to be able to access the tools menu
                toolButton.Visible = context.IsLoggedIn;

            }
            catch (Exception e)
            {
                // Passes only the message on, which the constructor's catch then shows.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Stores the typed text under the "EditText" context key before queuing Acknowledge, so
        /// whatever handles the event can read it. The keyboard stays on the form until
        /// HideKeyboard removes it.
        /// </summary>
        void keyboard_OK(object sender, EventArgs e)
        {
            context["EditText"] = keyboard.EditText;
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }

        /// <summary>
        /// Unlike OK, Cancel takes the keyboard off the form at once, before the Cancel event is
        /// handled.
        /// </summary>
        void keyboard_Cancel(object sender, EventArgs e)
        {
            this.Controls.Remove(keyboard);
            context.Executor.QueueEvent(GUIEvents.Cancel);
        }
        #region ICreateTimer Members

        /// <summary>
        /// Gives MobileUI a Windows Forms timer, which raises Tick on the UI thread.
        /// </summary>
        public System.Windows.Forms.Timer CreateTimer()
        {
            return new System.Windows.Forms.Timer();
        }

        /// <summary>
        /// Has no body, so nothing here releases a timer made by CreateTimer.
        /// </summary>
        public void DestroyTimer()
        {
        }

        #endregion
        
        // New method to allow any thread to update this object.
        private void DoInvoke(MethodInvoker method)
        {
            // When called from another thread, BeginInvoke posts the work and returns without
            // waiting. Posted calls run on the UI thread in the order they were posted, so a
            // worker's SwitchScreen followed by DisableActionButtons runs in that order. On the UI
            // thread the work runs immediately.
            if (this.InvokeRequired)
                this.BeginInvoke(method);
            else
                method();
        }

        /// <summary>
        /// Recomputes the whole display from context on every call. Text is only assigned when it
        /// has changed, which avoids needless redraws.
        /// </summary>
        public void UpdateScreen()
        {
            DoInvoke(delegate
            {
                headerControl.IsBusy = context.IsBusy;
                if (currentIScreen != null)
                {
                    // false marks a periodic refresh; the switch methods pass true when a screen
                    // is shown or shown again.
                    currentIScreen.UpdateScreen(false);
                }
                headerControl.DisplayValue = context.CurrentUser.IsTechnicalSupport;

                headerControl.VacuumThreshold = context.VacuumThreshold;
                headerControl.VacuumPsi = context.CurrentVacuum;
                // The plate counts as in when the vacuum reading is at or below the threshold:
                // with a threshold of 5, a reading of 3 gives true and 6 gives false.
                headerControl.IsPlateIn = (context.CurrentVacuum <= context.VacuumThreshold);

                if (labelUserName.Text != context.CurrentUser.Name)
                {
                    labelUserName.Text = context.CurrentUser.Name;
                }
                // The button's own text records the last login state seen. The LOGIN/LOGOUT swap,
                // and the matching tools-button visibility, therefore happen once per login or
                // logout, not on every refresh.
                if (context.IsLoggedIn && userButton.Text == "LOGIN")
                {
                    userButton.Text = "LOGOUT";
                    toolButton.Visible = true;
                }
                else if (context.IsLoggedIn == false && userButton.Text == "LOGOUT")
                {
                    userButton.Text = "LOGIN";
                    toolButton.Visible = false;
                }

                // The mode button is hidden while there is no group membership. With one, it reads
                // WORKER for a SlaveTC and MASTER for a GroupMaster, and any other membership type
                // keeps its current text.
                if ((context.GroupMembership == null)
                    && (modeButton.Visible == true))
                {
                    modeButton.Visible = false;
                }

                if (context.GroupMembership != null)
                {
                    if (modeButton.Visible == false)
                    {
                        modeButton.Visible = true;
                    }

                    if ((context.GroupMembership is SlaveTC) && (modeButton.Text != "WORKER"))
                    {
                        modeButton.Text = "WORKER";
                    }
                    else if ((context.GroupMembership is GroupMaster) && (modeButton.Text != "MASTER"))
                    {
                        modeButton.Text = "MASTER";
                    }
                }

                // Each overlay is refreshed only while its own mode is active and it is visible.
                // The current master screen is refreshed only together with the master overlay.
                if (context.CurrentGroupMode == GroupMode.Slave
                    && slaveModeOverlay.Visible == true)
                {
                    slaveModeOverlay.UpdateScreen(false);
                }

                if (context.CurrentGroupMode == GroupMode.Master
                    && masterModeOverlay.Visible == true)
                {
                    masterModeOverlay.UpdateScreen(false);

                    if (currentMasterIScreen != null)
                    {
                        currentMasterIScreen.UpdateScreen(false);
                    }
                }
            });
        }

        /// <summary>
        /// Same as EnableActionButtons but without DoInvoke, so it must be called on the UI thread.
        /// </summary>
        void InternalEnableActionButtons()
        {
            if (currentIScreen != null)
            {
                currentIScreen.EnableActionButtons();
            }
        }

        /// <summary>
        /// Switching to the screen already shown only refreshes it and re-enables its buttons, with
        /// no hide or show. Otherwise the old screen is hidden and the new one is shown, refreshed
        /// and enabled, in that order.
        /// </summary>
        void InternalSwitchScreen(Screens newScreen)
        {
            if (currentScreen == newScreen)
            {
                if (currentIScreen != null)
                {
                    currentIScreen.UpdateScreen(true);
                    currentIScreen.EnableActionButtons();
                }
                return;
            }

            // Suspending layout batches the hide and show into one layout pass.
            this.SuspendLayout();

            if (currentIScreen != null)
            {
                currentIScreen.HideScreen();
            }

            currentScreen = newScreen;
            currentIScreen = screenControls[currentScreen];

            currentIScreen.ShowScreen();
            currentIScreen.UpdateScreen(true);
            currentIScreen.EnableActionButtons();

            this.ResumeLayout();
        }

        /// <summary>
        /// Sets the flag before showing, so the flag is already set when the overlay appears.
        /// </summary>
        public void ShowSlaveOverlay()
        {
            // The flag is set and cleared on the UI thread, in the order the show and hide were
            // asked for. Both overlays share this one flag, so hiding either overlay clears it.
            DoInvoke(delegate
            {
                isOverlayShowing = true;
                this.SuspendLayout();

                slaveModeOverlay.ShowScreen();

                this.ResumeLayout();

            });
        }

        /// <summary>
        /// Clears the flag only after the overlay is hidden.
        /// </summary>
        public void HideSlaveOverlay()
        {
            DoInvoke(delegate
            {
                this.SuspendLayout();

                slaveModeOverlay.HideScreen();

                this.ResumeLayout();

                isOverlayShowing = false;
            });
        }

        public void ShowMasterOverlay()
        {
            DoInvoke(delegate
            {
                isOverlayShowing = true;
                this.SuspendLayout();

                masterModeOverlay.ShowScreen();

                this.ResumeLayout();
            });
        }

        public void HideMasterOverlay()
        {
            DoInvoke(delegate
            {
                this.SuspendLayout();

                masterModeOverlay.HideScreen();

                this.ResumeLayout();

                isOverlayShowing = false;
            });
        }

        /// <summary>
        /// Callable from any thread; the switch itself runs on the UI thread through DoInvoke.
        /// </summary>
        public void SwitchScreen(Screens newScreen)
        {
            DoInvoke(delegate
            {
                InternalSwitchScreen(newScreen);
            });
        }

        /// <summary>
        /// Same rules as InternalSwitchScreen, but it uses the master screen set and the master
        /// screen state, which are kept apart from the main screen's.
        /// </summary>
        void InternalSwitchMasterScreen(Screens newScreen)
        {
            if (currentMasterScreen == newScreen)
            {
                if (currentMasterIScreen != null)
                {
                    currentMasterIScreen.UpdateScreen(true);
                    currentMasterIScreen.EnableActionButtons();
                }
                return;
            }

            MasterModeOverlay.SuspendLayout();

            if (currentMasterIScreen != null)
            {
                currentMasterIScreen.HideScreen();
            }

            currentMasterScreen = newScreen;
            currentMasterIScreen = masterScreenControls[currentMasterScreen];

            currentMasterIScreen.ShowScreen();
            currentMasterIScreen.UpdateScreen(true);
            currentMasterIScreen.EnableActionButtons();

            MasterModeOverlay.ResumeLayout();
        }

        public void SwitchMasterScreen(Screens newScreen)
        {
            DoInvoke(delegate
            {
                InternalSwitchMasterScreen(newScreen);
            });
        }

        /// <summary>
        /// Also disables the keyboard's buttons while it is on the form. EnableActionButtons does
        /// not re-enable the keyboard.
        /// </summary>
        public void DisableActionButtons()
        {
            DoInvoke(delegate
            {
                if (currentIScreen != null)
                {
                    currentIScreen.DisableActionButtons();
                }

                if (this.Controls.Contains(keyboard))
                {
                    keyboard.DisableActionButtons();
                }
            });
        }

        public void EnableActionButtons()
        {
            DoInvoke(delegate()
            {
                if (currentIScreen != null)
                {
                    currentIScreen.EnableActionButtons();
                }
            });
        }

        /// <summary>
        /// Passes null for both button labels and both trigger events.
        /// </summary>
        public void ShowConfirmScreen(string message, string details)
        {
            ShowConfirmScreen(message, details, null, null, null, null);
        }
        public void ShowConfirmScreen(string message, string details, string cancelButtonLabel, string okButtonLabel, string cancelTriggerEvent, string okTriggerEvent)
        {
            DoInvoke(delegate()
            {
                // Switching first makes currentIScreen the GenericConfirmScreen, so the cast finds
                // it and the detailed ShowScreen overload fills in the text. If that screen was
                // already showing, the switch only refreshes it before the new text replaces the
                // old.
                InternalSwitchScreen(Screens.GenericConfirm);
                (currentIScreen as GenericConfirmScreen).ShowScreen(message, details, cancelButtonLabel, okButtonLabel, cancelTriggerEvent, okTriggerEvent);
            });
        }

        /// <summary>
        /// The overloads chain down with these defaults: Symbolic mode, no initial text, no
        /// validator, an "OK" label and not a password.
        /// </summary>
        public void InputText(string message)
        {
            InputText(MobileUI.KeyboardMode.Symbolic, message, null, null);
        }
        public void InputText(MobileUI.KeyboardMode mode, string message, string initialText, MobileUI.IKeyboardValidator validator)
        {
            InputText(mode, message, initialText, validator, "OK");
        }
        public void InputText(MobileUI.KeyboardMode mode, string message, string initialText, MobileUI.IKeyboardValidator validator, string okButtonLabel)
        {
            InputText(mode, message, initialText, validator, okButtonLabel, false);
        }
        public void InputText(MobileUI.KeyboardMode mode, string message, string initialText, MobileUI.IKeyboardValidator validator, string okButtonLabel, bool isPassword)
        {
            DoInvoke(delegate()
            {
                // The keyboard is filled in, added to the form and placed in the z-order within
                // one layout pass.
                this.SuspendLayout();
                keyboard.InputText(mode, message, initialText, validator, okButtonLabel);
                keyboard.IsPassword = isPassword;
                this.Controls.Add(keyboard);

                // Index 0 is the top-most child. With no overlay the keyboard goes on top; with
                // one it goes just below the top-most control. Math.Min keeps the index valid when
                // the keyboard is the only control: a count of 9 gives index 1, a count of 1 gives
                // index 0.
                if (isOverlayShowing == false)
                {
                    this.Controls.SetChildIndex(keyboard, 0);
                }
                else
                {
                    this.Controls.SetChildIndex(keyboard, Math.Min(1, this.Controls.Count - 1));
                }

                // HideKeyboard turns blinking off again.
                keyboard.IsBlinking = true;

                this.ResumeLayout();
            });
        }

        /// <summary>
        /// When the keyboard is not on the form, this only clears blinking.
        /// </summary>
        public void HideKeyboard()
        {
            DoInvoke(delegate()
            {
                keyboard.IsBlinking = false;

                if (this.Controls.Contains(keyboard))
                {
                    this.Controls.Remove(keyboard);
                }
            });
        }

        /// <summary>
        /// An fWinIni of 0 means the setting is neither written to the user profile nor broadcast
        /// to other windows.
        /// </summary>
        public void ActiveFontSmoothing()
        {
            SystemParametersInfo(SPI_SETFONTSMOOTHING, -1, IntPtr.Zero, 0);
        }

        public void DeactiveFontSmoothing()
        {
            SystemParametersInfo(SPI_SETFONTSMOOTHING, 0, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Static, so it can be called without a form instance; the native result is ignored.
        /// </summary>
        public static void AddFont(string path)
        {
            AddFontResource(path);
        }

        /// <summary>
        /// RegFlushKey returns 0 (ERROR_SUCCESS) on success, so any other code becomes false.
        /// </summary>
        public static bool SaveRegistry()
        {
            // Saves the registry and returns false if we fail.
            return RegFlushKey(HKEY_LOCAL_MACHINE) == 0;
        }

        #region Event Handlers
        /// <summary>
        /// Load runs after the window handle exists, so BeginInvoke calls made by the workers
        /// started here have somewhere to post to. The workers start in this fixed order.
        /// </summary>
        private void RootForm_Load(object sender, EventArgs e)
        {
            MobileUI.Resources.EnableAnimations(this);
            context.QUAROTO.Start("QUAROTO");
            context.GUI.Start("GUI");
            context.SlaveEnv.Start("SLAVE");
            context.Executor.Start("Executor");
        }

        /// <summary>
        /// The buttons never change screens themselves; they only queue events for the executor.
        /// </summary>
        private void userButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Users);
        }

        private void toolButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Tools);
        }

        /// <summary>
        /// With no group membership a click does nothing. A worker enters slave mode from Single
        /// and leaves it otherwise. A master in Single mode enters master mode if a user is logged
        /// in; if not, it sets wasGoingIntoMasterMode and queues the Users event, so login comes
        /// first. Outside Single mode, a master leaves master mode.
        /// </summary>
        private void modeButton_Click(object sender, EventArgs e)
        {
            if (context.GroupMembership != null)
            {
                if (context.GroupMembership is SlaveTC)
                {
                    if (context.CurrentGroupMode == GroupMode.Single)
                    {
                        context.Executor.QueueEvent(GUIEvents.EnterSlaveMode);
                    }
                    else
                    {
                        context.Executor.QueueEvent(GUIEvents.ExitSlaveMode);
                    }
                }
                else if (context.GroupMembership is GroupMaster)
                {
                    if (context.CurrentGroupMode == GroupMode.Single)
                    {
                        if (context.IsLoggedIn)
                        {
                            context.Executor.QueueEvent(GUIEvents.EnterMasterMode);
                        }
                        else
                        {
                            context.Executor.wasGoingIntoMasterMode = true;
                            context.Executor.QueueEvent(GUIEvents.Users);
                        }
                    }
                    else
                    {
                        context.Executor.QueueEvent(GUIEvents.ExitMasterMode);
                    }
                }
            }
        }
        #endregion
    }


}
