/*
 * Builds the GUI half of the instrument's state machine. It places every screen state under one of
 * three parents: the top-level gui region, the guiOn composite that holds normal operation, and
 * the calibrationScreensOn composite nested inside guiOn. It then attaches entry, exit and
 * in-state event actions, which switch screens, open keyboards or confirmation dialogs, and queue
 * follow-up events, and it adds event- and condition-driven transitions between screens. Screens
 * pass data to one another through shared context keys such as "EditText", "LoginUser", "EditUser"
 * and "ActiveCalibrationInfo", which keyboard input or entry actions fill and later transition
 * actions read. Junction states have no screen; guarded transitions out of them choose a target
 * from context flags or from the TC machine's current state in CurrentActiveStates[tc].
 */
using System;
using System.Collections.Generic;
using StateMachine;
using MobileUI;
using ZaltaDex;
using Logger;
using System.IO;

namespace GardeMex
{
	/// <summary>
	/// Represents the behaviour of the QUAROTO Application.
	/// </summary>
	/// <remarks>Two hierarchical state machines are implemented : the gui state machine and the tc state machine.
	/// The gui state machine describes the appearance and behaviour of the GUI communicating with the user while the
	/// tc state machine mainly manages the communication and behaviour of the temperature controller.</remarks>
	public partial class TCExecutor : AsynchronousExecutor
	{
		/// <summary>
		/// Registers states before wiring them, and expects every state, event and environment
		/// field it uses to already hold its instance, since it only adds and connects them.
		/// </summary>
		private void WireGUI()
		{
			// errorScreen sits beside guiOn rather than inside it, so the majorError transition
			// from guiOn below takes the display out of any nested screen, calibration screens
			// included.
			gui.States.Add(startupScreen);
			gui.States.Add(guiOn);
			gui.States.Add(errorScreen);
			
			// Startup, load, run, pause and abort screens; the junctions in this group carry no
			// screen and only route through guarded transitions.
			guiOn.States.Add(startupUnloadedScreen);
			guiOn.States.Add(startupResumePendingScreen);
			guiOn.States.Add(startupResuming);
			guiOn.States.Add(startingRunJunction);
			guiOn.States.Add(startupResumeError);
			guiOn.States.Add(experimentScreen);
			guiOn.States.Add(unloadedScreen);
			guiOn.States.Add(unloadedErrorScreen);
			guiOn.States.Add(loadErrorScreen);
			guiOn.States.Add(loadBarcodeErrorScreen);
			guiOn.States.Add(loadEnterBarcodeScreen);
			guiOn.States.Add(runningScreen);
			guiOn.States.Add(loadingProtocolScreen);
			guiOn.States.Add(startingRunScreen);
			guiOn.States.Add(endingRunScreen);
			guiOn.States.Add(pausingScreen);
			guiOn.States.Add(pausedScreen);
			guiOn.States.Add(resumingScreen);
			guiOn.States.Add(resumingLoadErrorScreen);
			guiOn.States.Add(ejectedPauseScreen);
			guiOn.States.Add(ejectErrorPausedScreen);
			guiOn.States.Add(loadErrorPausedScreen);
			guiOn.States.Add(protocolLoadErrorScreen);
			guiOn.States.Add(runProtocolConfirmScreen);
			guiOn.States.Add(abortScriptConfirmEjectedScreen);
			guiOn.States.Add(abortProtocolConfirmScreen);
			guiOn.States.Add(abortProtocolConfirmPausedScreen);
			guiOn.States.Add(enterBarcodeScreen);
			guiOn.States.Add(runCompleteScreen);
			guiOn.States.Add(pausingAndAbortingProtocolScreen);
			
			// Login, logout and password states plus the junctions that decide where a user flow
			// enters and where it returns afterwards.
			guiOn.States.Add(runProtocolEnterPassword);
			guiOn.States.Add(runProtocolLoginScreen);
			guiOn.States.Add(chooseUserSourceScreen);
			guiOn.States.Add(loginUserScreen);
			guiOn.States.Add(logoutUserScreen);
			guiOn.States.Add(enterPasswordScreen);
			guiOn.States.Add(editPasswordScreen);
			guiOn.States.Add(exitUserScreenJunction);
			guiOn.States.Add(enterUserScreenJunction);
			guiOn.States.Add(abortProtocolAckJunction);
			guiOn.States.Add(abortProtocolCancelJunction);
			
			// Tools menu and user management screens, including the e-mail and SMS notification
			// editors.
			guiOn.States.Add(toolScreen);
			guiOn.States.Add(dateTimeScreen);
			guiOn.States.Add(manageUsersScreen);
			guiOn.States.Add(editNewUserNameScreen);
			guiOn.States.Add(editNewUserScreen);
			guiOn.States.Add(editUserScreen);
			guiOn.States.Add(confirmDeleteUserScreen);
			guiOn.States.Add(editUserPassword);
			guiOn.States.Add(editUserName);
			guiOn.States.Add(editNewUserPassword);
			guiOn.States.Add(chooseEditUserEmailNotification);
			guiOn.States.Add(editUserEmailNotification); 
			guiOn.States.Add(editUserSMSNotification);
			guiOn.States.Add(editUserCarrierNotification);	

			// Technical support tools; calibrationScreensOn is reached only through
			// techSupportToolScreen.
			guiOn.States.Add(techSupportToolScreen);
			guiOn.States.Add(burningToolScreen);
			guiOn.States.Add(modelToolScreen);
			guiOn.States.Add(currentCalibrationScreen);
			guiOn.States.Add(rampRateScreen);
			guiOn.States.Add(editSettingScreen);
			
			// Manual control states, which act directly on the controller board when env is a
			// TCController.
			guiOn.States.Add(manualControlScreen);
			guiOn.States.Add(confirmManualControlScreen);
			guiOn.States.Add(manualControlErrorScreen);
			guiOn.States.Add(editManualTempScreen);
			guiOn.States.Add(editManualOverdriveFactorScreen);	
			guiOn.States.Add(editManualRampRateScreen);	

			// Protocol manager, protocol editor and thumbdrive copy states.
			guiOn.States.Add(editProtocolNamePropertiesScreen);
			guiOn.States.Add(manageProtocolsScreen);
			guiOn.States.Add(newProtocolNameInputScreen);
			guiOn.States.Add(displayEditProtocolScreen);
			guiOn.States.Add(displayEditProtocolExitJunction);
			guiOn.States.Add(protocolDiscardConfirmScreen);
			guiOn.States.Add(confirmSaveProtocolJunction);
			guiOn.States.Add(confirmSaveProtocolScreen);
			guiOn.States.Add(savingProtocolsScreen);
			guiOn.States.Add(savingProtocolErrorScreen);
			guiOn.States.Add(protocolSavedScreen);
			guiOn.States.Add(protocolIOErrorScreen);
			guiOn.States.Add(addProtocolScreen);
			guiOn.States.Add(copyProtocolScreen);
			guiOn.States.Add(saveProtocolAs);
			guiOn.States.Add(editLocalProtocolScreen);
			guiOn.States.Add(editProtocolName);
			guiOn.States.Add(editUSBScriptScreen);
			
			guiOn.States.Add(confirmProtocolDelete);
			guiOn.States.Add(confirmProtocolAdd);
			guiOn.States.Add(confirmProtocolSave);
			
			guiOn.States.Add(confirmSynchronizeScript);
			guiOn.States.Add(confirmSynchronizeStep);
			guiOn.States.Add(protocolSynchronizingScreen);
			guiOn.States.Add(protocolSynchronizationDone);
			
			guiOn.States.Add(editProtocolTags);
			guiOn.States.Add(addProtocolTags);
			guiOn.States.Add(createProtocolTag);
			
			guiOn.States.Add(addProtocolSubTags);
			guiOn.States.Add(createProtocolSubTag);
			
			guiOn.States.Add(editProtocolHoldingTemp);
			guiOn.States.Add(clearProtocolHoldingTemp);
			
			// Log export flow: confirm, work, then success or error info screen.
			guiOn.States.Add(exportLogScreen);
			guiOn.States.Add(exportingLogScreen);
			guiOn.States.Add(exportLogSuccess);
			guiOn.States.Add(exportLogError);
			
			// Network and mail server settings, edited one field at a time through keyboard
			// screens.
			guiOn.States.Add(editNetworkErrorScreen);
			guiOn.States.Add(editNetworkScreen);
			guiOn.States.Add(editNetworkIPAddressScreen);
			guiOn.States.Add(editNetworkMaskAddressScreen);
			guiOn.States.Add(editNetworkDNSAddressScreen);
			guiOn.States.Add(editTopazAddressScreen);
			guiOn.States.Add(editNetworkNameScreen);			
			guiOn.States.Add(editMailServerAddress);
			guiOn.States.Add(editMailServerPort);
			guiOn.States.Add(editMailServerUsername);
			guiOn.States.Add(editMailServerPassword);
			guiOn.States.Add(editMailServerFrom);			
			guiOn.States.Add(testMailServer);	
			guiOn.States.Add(testMailServerDone);

			// Group mode and slave list editing screens.
			guiOn.States.Add(editGroupModeScreen);
			guiOn.States.Add(editSlaveListScreen);
			guiOn.States.Add(addMoreSlavesScreen);
			guiOn.States.Add(editSlaveScreen);
				
			guiOn.States.Add(protocolParseErrorScreen);
			guiOn.States.Add(readyProtocolState);
			guiOn.States.Add(protocolParseJunction);
			guiOn.States.Add(endingRunOnErrorScreen);
			
			guiOn.States.Add(protocolRuntimeErrorScreen);
			
			// calibrationScreensOn is itself a composite child of guiOn; its entry and exit
			// actions set and clear env.IsCalibrating, so every calibration screen runs with that
			// flag set.
			guiOn.States.Add(calibrationScreensOn);
			
			calibrationScreensOn.States.Add(calibrationTypeChooseScreen);
			calibrationScreensOn.States.Add(calibrationStartScreen);
			calibrationScreensOn.States.Add(calibrationSetTempScreen);
			calibrationScreensOn.States.Add(calibrationEndScreen);
			calibrationScreensOn.States.Add(calibrationEnterTempScreen);	
			calibrationScreensOn.States.Add(calibrationErrorScreen);
			calibrationScreensOn.States.Add(calibrationSetTempScreenStart);	
			calibrationScreensOn.States.Add(calibrationSetTemperatureJunction);
			calibrationScreensOn.States.Add(calibrationBackJunction);

			// Auto calibration screens share the calibrationScreensOn parent with the manual
			// calibration screens above.
			calibrationScreensOn.States.Add(autoCalibrationStartScreen);
			calibrationScreensOn.States.Add(autoCalibrationEndScreen);
			calibrationScreensOn.States.Add(autoCalibrationExecuteScreen);
			calibrationScreensOn.States.Add(autoCalibrationErrorScreen);
		
			
			//guiOn actions
			
			guiOn.AddEventAction(TCEvents.UpdateStatus, new CommandAction(guiEnv, new DelegateCommand("Update screen", delegate()
                      {
			          // Handled as an in-state event action on guiOn, so a status update refreshes
			          // the current screen without leaving or re-entering any nested screen.
			          guiEnv.UpdateScreen();
			      })));
			
			
			//startup screens.
			startupScreen.AddEventAction(TCEvents.UpdateStatus, new CommandAction(guiEnv, new DelegateCommand("Update screen", delegate()
                                  {
			                             // startupScreen is outside guiOn, so it gets its own
			                             // UpdateStatus handler to refresh the boot screen.
			                             guiEnv.UpdateScreen();
			                             })));
			startupUnloadedScreen.AddEventAction(TCEvents.UpdateStatus, new CommandAction(guiEnv, new DelegateCommand("Update screen", delegate()
                      {
			          guiEnv.UpdateScreen();
			      })));

			
			//gui transitions
			gui.Transitions.Add(new Transition(State.DefaultState, startupScreen));
			// majorError is wired from both startupScreen and guiOn, which together cover every
			// gui state except errorScreen itself.
			gui.Transitions.Add(new Transition(startupScreen, errorScreen, majorError));
			// Leaving the guiOn composite also leaves whichever nested screen was active, so one
			// transition covers every operating screen.
			Transition t = new Transition(guiOn, errorScreen, majorError);
			gui.Transitions.Add(t);
			

			// Raises both the pause and the abort request flags, which the run, abort and
			// run-complete paths in this method read, before showing the major error screen and
			// dispatching the MAJOR_ERROR string event.
			errorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show major error", delegate {context.IsPauseRequested = true; context.IsAbortRequested = true; guiEnv.SwitchScreen(Screens.MajorError); context.DispatchEvent("MAJOR_ERROR"); })));
			startupScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show startup", delegate {guiEnv.SwitchScreen(Screens.Boot); })));
			startupUnloadedScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show startup unloaded", delegate {guiEnv.SwitchScreen(Screens.BootStart, ScreenStates.StartUnload); })));
			
			
			// Boot completion picks the plain startup screen or the resume prompt, depending on
			// which boot event the TC side raises.
			gui.Transitions.Add(new Transition(startupScreen, startupUnloadedScreen, TCEvents.BootDone));
			gui.Transitions.Add(new Transition(startupScreen, startupResumePendingScreen, TCEvents.BootDoneWithResumePending));
			// The resume prompt offers Cancel, which drops back to the normal startup screen, or
			// ResumeProtocol, which reloads and restarts the interrupted run.
			startupResumePendingScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show resume pending", delegate {guiEnv.SwitchScreen(Screens.ProtocolResume); })));
			gui.Transitions.Add(new Transition(startupResumePendingScreen, startupUnloadedScreen, GUIEvents.Cancel));
			gui.Transitions.Add(new Transition(startupResumePendingScreen, startupResuming, GUIEvents.ResumeProtocol));
			// After a resume load, startingRunJunction decides between restarting the run and
			// going straight to the run-complete screen.
			gui.Transitions.Add(new Transition(startupResuming, startingRunJunction, TCEvents.LoadDone));
			t = new Transition(startingRunJunction, startingRunScreen);
			gui.Transitions.Add(t);
			// Taken when the saved TC state shows the instrument was holding temperature when
			// power was lost.
			t = new Transition(startingRunJunction, runCompleteScreen);
			t.Condition = new DelegateCondition(delegate() { return context.ResumedTcstate.WasHolding; });
			// Restores the hold: records an error for the run, copies the saved hold temperature
			// into the current protocol and sets it on the controller. With HoldingTemperature now
			// set, runCompleteScreen's entry saves the holding TC state and logs the hold, and its
			// UnloadDone transition back to startupUnloadedScreen becomes enabled.
			t.AddDelegateAction(delegate() { context.Errors.Add("The instrument lost power while holding temperature then resumed the hold once power came back"); context.CurrentProtocol.HoldingTemperature =  (decimal?)context.ResumedTcstate.HoldingTemperature; context.QUAROTO.SetTemperature((decimal)context.ResumedTcstate.HoldingTemperature,  3); });
			gui.Transitions.Add(t);
			// A load failure during resume uses the same load error screen as a normal load, and
			// that screen offers Cancel back to startup.
			gui.Transitions.Add(new Transition(startupResuming, loadErrorScreen, TCEvents.LoadError));
			gui.Transitions.Add(new Transition(startupResumePendingScreen, startupResumeError, ProtocolEvents.ProtocolLoadError));
			gui.Transitions.Add(new Transition(startupResumeError, startupUnloadedScreen, GUIEvents.Acknowledge));
			
			// Shows nothing itself; it only queues TCEvents.Load, and the LoadDone or LoadError
			// transitions above move the display on.
			startupResuming.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show resume pending", delegate {QueueEvent(TCEvents.Load); })));
			startupResumeError.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show resume pending", delegate {guiEnv.SwitchScreen(Screens.GenericError); })));
			
			// StartOperation and Cancel toggle between the startup screen and the unloaded screen
			// while nothing is loaded.
			gui.Transitions.Add(new Transition(startupUnloadedScreen, unloadedScreen, GUIEvents.StartOperation));
			gui.Transitions.Add(new Transition(unloadedScreen, startupUnloadedScreen, GUIEvents.Cancel));
			
			//Loaded transitions
			guiOn.Transitions.Add(new Transition(unloadedScreen, experimentScreen, loadDone));
			// These three use the event fields loadDone, loadError and loadBarcodeError rather
			// than TCEvents members, and the same fields are used by every load-result transition
			// in this block.
			guiOn.Transitions.Add(new Transition(unloadedScreen, loadErrorScreen, loadError));
			guiOn.Transitions.Add(new Transition(unloadedScreen, loadBarcodeErrorScreen, loadBarcodeError));
			
			//Loaded screens
			unloadedScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show unloaded", delegate {guiEnv.SwitchScreen(Screens.LoadUnload, ScreenStates.Unloaded); context.DispatchEvent("UNLOAD_DONE"); })));

			// The dispatched string events ("UNLOAD_DONE", "LOAD_ERROR" and so on) accompany each
			// of these screen switches alongside the state change.
			loadBarcodeErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show barcode error", delegate {guiEnv.SwitchScreen(Screens.LoadBarcodeError); context.DispatchEvent("LOAD_BARCODE_ERROR"); })));

			// The typed barcode comes back in context["EditText"] and is consumed by this state's
			// Acknowledge event action further down, not by a transition.
			loadEnterBarcodeScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Ask barcode", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Enter the 10 digits barcode", "", context.BarcodeValidator, "LOAD");})));
			// Each keyboard screen pairs InputText on entry with HideKeyboard on exit, so the
			// keyboard closes whichever transition leaves the state.
			loadEnterBarcodeScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			
			//Unloaded transitions
			unloadedErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show releasing error", delegate {guiEnv.SwitchScreen(Screens.LoadUnload, ScreenStates.UnloadError); context.DispatchEvent("UNLOAD_ERROR"); })));

			// From the unload error screen, a later unload success goes to the unloaded screen, a
			// repeated error targets the same screen, and Cancel goes to protocol selection.
			guiOn.Transitions.Add(new Transition(unloadedErrorScreen, unloadedScreen, unloadDone));
			guiOn.Transitions.Add(new Transition(unloadedErrorScreen, unloadedErrorScreen, unloadError));
			guiOn.Transitions.Add(new Transition(unloadedErrorScreen, experimentScreen, GUIEvents.Cancel));
			
			//Loaderror transitions
			loadErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show load error", delegate {guiEnv.SwitchScreen(Screens.LoadUnload, ScreenStates.LoadError); context.DispatchEvent("LOAD_ERROR"); })));
			// Cancel from a load error returns to the startup screen, while a loadDone arriving
			// later still reaches protocol selection.
			guiOn.Transitions.Add(new Transition(loadErrorScreen, startupUnloadedScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(loadErrorScreen, experimentScreen, loadDone));
			
			
			//Run transitions
			experimentScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show protocol selection", delegate {guiEnv.SwitchScreen(Screens.ExperimentSelection, ScreenStates.ProtocolNotSelected); context.DispatchEvent("LOAD_DONE"); })));
	
			// Repeated load and barcode errors move between the two error screens or onto
			// themselves, so whichever error arrived last decides the screen shown.
			guiOn.Transitions.Add(new Transition(loadErrorScreen, loadErrorScreen, loadError));
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, loadBarcodeErrorScreen, loadBarcodeError));
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, experimentScreen, loadDone));
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, loadErrorScreen, loadError));
			guiOn.Transitions.Add(new Transition(loadErrorScreen, loadBarcodeErrorScreen, loadBarcodeError));
			// EditBarcode opens the manual barcode keyboard; Cancel from it returns to the barcode
			// error screen.
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, loadEnterBarcodeScreen, GUIEvents.EditBarcode));
			guiOn.Transitions.Add(new Transition(loadEnterBarcodeScreen, loadBarcodeErrorScreen, GUIEvents.Cancel));
			// An in-state action, not a transition: it stores the typed text as ManualBarcode and
			// queues another Load. The display stays on this keyboard state until loadDone or
			// loadError arrives through the transitions below.
			loadEnterBarcodeScreen.AddEventAction(GUIEvents.Acknowledge, new CommandAction(guiEnv, new DelegateCommand("Set barcode and try load again", delegate {context.ManualBarcode = (string)context["EditText"]; QueueEvent(TCEvents.Load); })));
			// Clears both the scanned and the manual barcode and sets SkipBarcodeScan before
			// queuing Load, so the retry runs without any barcode. The screen stays put until the
			// load result arrives.
			loadBarcodeErrorScreen.AddEventAction(GUIEvents.SkipBarcode, new CommandAction(guiEnv, new DelegateCommand("Skip barcode scan", delegate {context.CurrentBarcode = null;context.ManualBarcode = null; context.SkipBarcodeScan = true; QueueEvent(TCEvents.Load); })));
			guiOn.Transitions.Add(new Transition(loadEnterBarcodeScreen, experimentScreen, loadDone));
			guiOn.Transitions.Add(new Transition(loadEnterBarcodeScreen, loadErrorScreen, loadError));
			
			// An unload finishing while the barcode error is shown leaves that screen for the
			// matching unloaded or unload-error screen.
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, unloadedScreen, unloadDone));
			guiOn.Transitions.Add(new Transition(loadBarcodeErrorScreen, unloadedErrorScreen, unloadError));
			
			guiOn.Transitions.Add(new Transition(experimentScreen, unloadedScreen, unloadDone));
			// Guard !LoginRequired || IsLoggedIn is the exact complement of the one on the
			// runProtocolLoginScreen transition below, so for any ProtocolSelected exactly one of
			// the two is enabled.
			t = new Transition(experimentScreen, loadingProtocolScreen, GUIEvents.ProtocolSelected);
			t.Condition = new DelegateCondition( delegate { return !context.UserManager.LoginRequired || context.IsLoggedIn; });
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(loadingProtocolScreen, runProtocolConfirmScreen, GUIEvents.ProtocolLoaded));
			runProtocolConfirmScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Confirm protocol selection", delegate {guiEnv.SwitchScreen(Screens.RunProtocolConfirm);})));
			
			// Example: login required and nobody logged in makes this guard true and the
			// direct-load guard false, so selecting a protocol first shows the login screen.
			t = new Transition(experimentScreen, runProtocolLoginScreen, GUIEvents.ProtocolSelected);
			t.Condition = new DelegateCondition( delegate { return context.UserManager.LoginRequired && !context.IsLoggedIn; });
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(runProtocolLoginScreen, experimentScreen, GUIEvents.Cancel));
			// LoginUser splits on whether the chosen user has an empty password: users with a
			// password are asked for it, and users without one are logged in right away.
			t = new Transition(runProtocolLoginScreen, runProtocolEnterPassword, GUIEvents.LoginUser);
			t.Condition = new DelegateCondition( delegate { return !((User)context["LoginUser"]).IsPasswordEmpty; });
			guiOn.Transitions.Add(t);
			// For a user with an empty password, Login runs in the transition action with whatever
			// context["LoginPassword"] holds, and the flow continues straight to loading the
			// protocol.
			t = new Transition(runProtocolLoginScreen, loadingProtocolScreen, GUIEvents.LoginUser);
			t.Condition = new DelegateCondition( delegate { return ((User)context["LoginUser"]).IsPasswordEmpty; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Login user", delegate {context.Login((User)context["LoginUser"], (string)context["LoginPassword"]); })));
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(runProtocolEnterPassword, runProtocolLoginScreen, GUIEvents.Cancel));
			// Login is called with the user and password taken from context; the password keyboard
			// on entry uses LoginValidator.
			t = new Transition(runProtocolEnterPassword, loadingProtocolScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Login user", delegate {context.Login((User)context["LoginUser"], (string)context["LoginPassword"]); })));
			guiOn.Transitions.Add(t);
			
			//Confirm run transitions
			
			runProtocolLoginScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show login", delegate {guiEnv.SwitchScreen(Screens.UserLogin); })));
			// Prompts with the selected user's name read from context["LoginUser"], so that key
			// must hold a User before this state is entered.
			runProtocolEnterPassword.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Ask password", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Enter password for " + ((User)context["LoginUser"]).Name, "", context.LoginValidator, "LOGIN", true);})));
			runProtocolEnterPassword.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			//Running transitions
			guiOn.Transitions.Add(new Transition(runningScreen, endingRunScreen, TCEvents.NoInstruction));
			// UnloadDone, ProtocolEnded and ProtocolAborted each end the run on the same screen,
			// so whichever of them arrives first moves endingRunScreen on.
			guiOn.Transitions.Add(new Transition(endingRunScreen, runCompleteScreen, TCEvents.UnloadDone));
			guiOn.Transitions.Add(new Transition(endingRunScreen, runCompleteScreen, TCEvents.ProtocolEnded));
			guiOn.Transitions.Add(new Transition(endingRunScreen, runCompleteScreen, ProtocolEvents.ProtocolAborted));		  
			
			// Acknowledge leaves the run-complete screen in every case; UnloadDone does too, but
			// only for a protocol that has a holding temperature.
			guiOn.Transitions.Add(new Transition(runCompleteScreen, startupUnloadedScreen, GUIEvents.Acknowledge));
			// Guard reads CurrentProtocol.HoldingTemperature, which is set either from the
			// protocol file or by the resume-while-holding transition above.
			t = new Transition(runCompleteScreen, startupUnloadedScreen, TCEvents.UnloadDone);
			t.Condition = new DelegateCondition( delegate { return context.CurrentProtocol.HoldingTemperature.HasValue; });
			guiOn.Transitions.Add(t);
			
			// The if guards only the try statement, because the statement ends at the empty
			// statement after catch, so every later call runs regardless. The mail is skipped for
			// slaves and aborted runs, and any exception from it is swallowed. The run count is
			// incremented, and with a holding temperature the TC state is saved and the hold is
			// logged before the sound and screen switch.
			runCompleteScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show run done screen", delegate {if(context.CurrentGroupMode != GroupMode.Slave && !context.IsAbortRequested) try { context.SendNotificationMail(); } catch {}; context.IncrementProtocolRunCount();Logger.Log.Append(LogEventLevel.Informational, string.Format("Protocol {0} ended at {1}", context.CurrentProtocol.Name, DateTime.Now)); if(context.CurrentProtocol.HoldingTemperature.HasValue) { context.QUAROTO.SaveHoldingTcState(context.CurrentProtocol.HoldingTemperature.Value); Logger.Log.Append(LogEventLevel.Informational, string.Format("Starting temperature hold at {0}C", context.CurrentProtocol.HoldingTemperature.Value)); } context.SoundManager.Play(SoundEventType.EndProtocol); guiEnv.SwitchScreen(Screens.RunComplete); })));

		
			//Confirm run
			guiOn.Transitions.Add(new Transition(runProtocolConfirmScreen, experimentScreen, GUIEvents.Cancel));
			// ParseProtocol starts the run; Cancel and GotoExperimentScreen both return to
			// protocol selection.
			guiOn.Transitions.Add(new Transition(runProtocolConfirmScreen, startingRunScreen, GUIEvents.ParseProtocol));
			guiOn.Transitions.Add(new Transition(runProtocolConfirmScreen, experimentScreen, GUIEvents.GotoExperimentScreen));
			
			// ack is an event field, used here next to GUIEvents.GotoExperimentScreen; either one
			// leaves the protocol load error screen.
			guiOn.Transitions.Add(new Transition(loadingProtocolScreen, protocolLoadErrorScreen, ProtocolEvents.ProtocolLoadError));
			guiOn.Transitions.Add(new Transition(loadingProtocolScreen, experimentScreen, GUIEvents.GotoExperimentScreen));
			guiOn.Transitions.Add(new Transition(protocolLoadErrorScreen , experimentScreen, ack));
			guiOn.Transitions.Add(new Transition(protocolLoadErrorScreen , experimentScreen, GUIEvents.GotoExperimentScreen));
			
			// Clears both request flags and immediately queues ProtocolLoaded, so the state passes
			// straight on to runProtocolConfirmScreen once that queued event is processed.
			loadingProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show loading protocol", delegate {context.IsPauseRequested = false;context.IsAbortRequested = false; QueueEvent(GUIEvents.ProtocolLoaded);})));
			protocolLoadErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show protocol load error", delegate {  guiEnv.SwitchScreen(Screens.GenericError);})));
			
			//Starting run transitions
			startingRunScreen.AddEntryCommandAction(env, "Disable pause/abort and parse the protocol", delegate{context.IsPauseRequested = false; context.IsAbortRequested = false; env.ParseProtocol();});
			
			// The outcome of env.ParseProtocol, called on entry to startingRunScreen, is expected
			// as ProtocolParsed, handled here, or ProtocolParseError, handled further down.
			guiOn.Transitions.Add(new Transition(startingRunScreen, protocolParseJunction, ProtocolEvents.ProtocolParsed));
			guiOn.Transitions.Add(new Transition(startingRunScreen, experimentScreen, GUIEvents.GotoExperimentScreen));
			
			
			// The two guards are complements: an instrument in a group and not in Single mode
			// waits in readyProtocolState, otherwise the run starts at once.
			t = new Transition(protocolParseJunction, readyProtocolState);
			t.Condition = new DelegateCondition( delegate { return context.GroupMembership != null && context.CurrentGroupMode != GroupMode.Single; }  );
			guiOn.Transitions.Add(t);
			// Example: GroupMembership null gives true here whatever the mode, so a standalone
			// unit goes directly to runningScreen and fires LoadInstruction.
			t = new Transition(protocolParseJunction, runningScreen);
			t.Condition = new DelegateCondition( delegate { return context.GroupMembership == null  || context.CurrentGroupMode == GroupMode.Single; } );
			t.TransitionActions.Add(new TriggerEventAction(TCEvents.LoadInstruction));
			guiOn.Transitions.Add(t);
			// A grouped instrument starts only when TCEvents.Ready arrives, and the transition
			// fires the same LoadInstruction as the standalone path.
			t = new Transition(readyProtocolState, runningScreen, TCEvents.Ready);
			t.TransitionActions.Add(new TriggerEventAction(TCEvents.LoadInstruction));
			guiOn.Transitions.Add(t);
			
			// A parse error shows the generic error screen and re-dispatches ProtocolParseError;
			// ack or GotoExperimentScreen returns to protocol selection.
			guiOn.Transitions.Add(new Transition(readyProtocolState, experimentScreen, GUIEvents.GotoExperimentScreen));
			guiOn.Transitions.Add(new Transition(startingRunScreen, protocolParseErrorScreen, ProtocolEvents.ProtocolParseError));
			protocolParseErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show protocol parse error", delegate {guiEnv.SwitchScreen(Screens.GenericError); context.DispatchEvent(ProtocolEvents.ProtocolParseError); })));
			
			guiOn.Transitions.Add(new Transition(protocolParseErrorScreen, experimentScreen, ack));
			guiOn.Transitions.Add(new Transition(protocolParseErrorScreen, experimentScreen, GUIEvents.GotoExperimentScreen));
			
			//Running screen
			runningScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show running screen", delegate { Logger.Log.Append(LogEventLevel.Informational, string.Format("Protocol {0} started at {1}", context.CurrentProtocol.Name, DateTime.Now)); guiEnv.SwitchScreen(Screens.ExperimentRunning); })));
			
			// Pausing only sets IsPauseRequested; the move to pausedScreen waits for the TC side
			// to report TCPaused.
			t = new Transition(runningScreen, pausingScreen, GUIEvents.PauseProtocol);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Request pause protocol", delegate { context.IsPauseRequested = true; })));
			guiOn.Transitions.Add(t);
			// ResumeProtocol from the paused screen goes through resumingScreen, whose entry asks
			// the TC to resume.
			guiOn.Transitions.Add(new Transition(pausingScreen, pausedScreen, TCEvents.TCPaused));
			t = new Transition(pausedScreen, resumingScreen, GUIEvents.ResumeProtocol);
			guiOn.Transitions.Add(t);
			
			// A load or barcode error while resuming parks the display on resumingLoadErrorScreen,
			// from which the user can retry the resume or abort.
			guiOn.Transitions.Add(new Transition(resumingScreen, runningScreen, TCEvents.TCResumed));
			t = new Transition(resumingScreen, resumingLoadErrorScreen, TCEvents.LoadError);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "pause run again", delegate { })));
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(resumingScreen, resumingLoadErrorScreen, TCEvents.LoadBarcodeError));
		
			// Retrying re-enters resumingScreen, so its entry action clears the pause flag and
			// queues ResumeTC again.
			guiOn.Transitions.Add(new Transition(resumingLoadErrorScreen, resumingScreen,  GUIEvents.ResumeProtocol));
			// Shared by the paused and resume-error paths; clearing IsPauseRequested before
			// ResumeTC means the run no longer sees a pending pause.
			resumingScreen.EntryActions.Add(new CommandAction(new DelegateCommand( "resume run", delegate {  context.IsPauseRequested = false; QueueEvent(TCEvents.ResumeTC);})));
			
			//Abort
			guiOn.Transitions.Add(new Transition(resumingLoadErrorScreen, abortProtocolConfirmPausedScreen, GUIEvents.AbortProtocol));
			// PauseAndAbortProtocol opens the abort confirmation directly from the running screen;
			// nothing is paused until the user confirms.
			guiOn.Transitions.Add(new Transition(runningScreen, abortProtocolConfirmScreen, GUIEvents.PauseAndAbortProtocol));
			// The dialog's two buttons map to GUIEvents.Cancel and GUIEvents.Acknowledge, which
			// the transitions from this screen handle.
			abortProtocolConfirmScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm abort", delegate {guiEnv.ShowConfirmScreen("Are you sure you want to abort this protocol?", "Press Cancel to return to previous screen\nPress Abort to confirm", null, "ABORT", GUIEvents.Cancel, GUIEvents.Acknowledge); })));
			// Cancel goes through a junction because the TC may have unloaded while the dialog was
			// open.
			guiOn.Transitions.Add(new Transition(abortProtocolConfirmScreen, abortProtocolCancelJunction, GUIEvents.Cancel));
			// Complementary guards on CurrentActiveStates[tc]: still loaded returns to the running
			// screen, and unloaded goes to the run-complete screen instead.
			t = new Transition(abortProtocolCancelJunction, runningScreen);
			t.Condition = new DelegateCondition( delegate { return CurrentActiveStates[tc] != unloaded; });
			guiOn.Transitions.Add(t);
			t = new Transition(abortProtocolCancelJunction, runCompleteScreen);
			t.Condition = new DelegateCondition( delegate { return CurrentActiveStates[tc] == unloaded; });
			guiOn.Transitions.Add(t);
			
			// Confirming also goes through a junction that checks the TC state before any abort
			// work is done.
			guiOn.Transitions.Add(new Transition(abortProtocolConfirmScreen, abortProtocolAckJunction, ack));
			
			// If the TC is already unloaded there is nothing to stop, so the display goes straight
			// to the run-complete screen.
			t = new Transition(abortProtocolAckJunction, runCompleteScreen);
			t.Condition = new DelegateCondition( delegate { return CurrentActiveStates[tc] == unloaded; });
			guiOn.Transitions.Add(t);
			// Otherwise the abort flag is set and PauseTC queued; the run ends once the TC reports
			// TCPaused.
			t = new Transition(abortProtocolAckJunction, pausingAndAbortingProtocolScreen);
			t.Condition = new DelegateCondition( delegate { return CurrentActiveStates[tc] != unloaded; });
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Aborting Protocol", delegate { context.IsAbortRequested = true; QueueEvent(TCEvents.PauseTC); })));
			guiOn.Transitions.Add(t);
			
			// Queuing ProtocolAborted on arrival at endingRunScreen triggers that screen's
			// ProtocolAborted transition, so the chain ends on runCompleteScreen, and
			// IsAbortRequested stops the notification mail there.
			t = new Transition(pausingAndAbortingProtocolScreen, endingRunScreen, TCEvents.TCPaused);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Aborted Protocol", delegate { QueueEvent(ProtocolEvents.ProtocolAborted); })));
			guiOn.Transitions.Add(t);
			
			// Cancelling the abort while paused splits on IsPauseRequested: set returns to
			// pausedScreen, clear returns to the resume error screen.
			t = new Transition(abortProtocolConfirmPausedScreen, pausedScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition( delegate { return context.IsPauseRequested; });
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Cancel Abort", delegate { guiEnv.SwitchScreen(Screens.ExperimentRunning); })));
			guiOn.Transitions.Add(t);

			// The resume error path is reached after resumingScreen cleared IsPauseRequested,
			// which is what this guard tests.
			t = new Transition(abortProtocolConfirmPausedScreen, resumingLoadErrorScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition( delegate { return !context.IsPauseRequested; });
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Cancel Abort", delegate { guiEnv.SwitchScreen(Screens.ExperimentRunning); })));
			guiOn.Transitions.Add(t);

			// AbortProtocol from the paused screen uses the paused variant of the confirmation,
			// with its own Cancel handling.
			guiOn.Transitions.Add(new Transition(pausedScreen, abortProtocolConfirmPausedScreen, GUIEvents.AbortProtocol));
			abortProtocolConfirmPausedScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm abort paused", delegate {guiEnv.ShowConfirmScreen("Are you sure you want to abort this protocol?", "Press Cancel to return to previous screen\nPress Abort to confirm", null, "ABORT", GUIEvents.Cancel, GUIEvents.Acknowledge); })));
			// Confirming an abort while paused sets the abort flag. The TC is already paused and
			// idle, so TCPaused is queued directly to end the run.
			t = new Transition(abortProtocolConfirmPausedScreen, pausingAndAbortingProtocolScreen, ack);
			// Setting IsAbortRequested here also means runCompleteScreen will skip the
			// notification mail for this run.
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Aborting Protocol", delegate { context.IsAbortRequested = true; QueueEvent(TCEvents.TCPaused); })));
			guiOn.Transitions.Add(t);
			
			//User login
			t = new Transition(startupUnloadedScreen, enterUserScreenJunction, GUIEvents.Users);
			// TransitScreenState records where the user flow started, so exitUserScreenJunction
			// can send the display back to the startup screen rather than the unloaded screen.
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Start up to user login", delegate { context.TransitScreenState = ScreenStates.StartUnload; })));
			guiOn.Transitions.Add(t);
			// Tools from the startup screen records the same origin, because leaving tools with
			// Cancel also ends at exitUserScreenJunction.
			t = new Transition(startupUnloadedScreen, toolScreen, GUIEvents.Tools);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Start up to tools", delegate { context.TransitScreenState = ScreenStates.StartUnload;})));
			guiOn.Transitions.Add(t);

			// From the unloaded screen the origin is recorded as Unloaded, selecting the
			// unloaded-screen return in the exit junction.
			t = new Transition(unloadedScreen, enterUserScreenJunction, GUIEvents.Users);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Unloaded to user login", delegate { context.TransitScreenState = ScreenStates.Unloaded; })));
			guiOn.Transitions.Add(t);
			// These three entries set no TransitScreenState, so any earlier value stays; the exit
			// junction reads it only while the TC state is unloaded.
			guiOn.Transitions.Add(new Transition(experimentScreen, enterUserScreenJunction, GUIEvents.Users));
			guiOn.Transitions.Add(new Transition(loadErrorScreen, enterUserScreenJunction, GUIEvents.Users));
			guiOn.Transitions.Add(new Transition(unloadedErrorScreen, enterUserScreenJunction, GUIEvents.Users));
			
			// Cancel on the login list ends the user flow through the same exit junction as a
			// finished login or logout.
			guiOn.Transitions.Add(new Transition(loginUserScreen, exitUserScreenJunction, GUIEvents.Cancel));
			// The guards are complements on IsLoggedIn: a logged-in user sees the logout screen,
			// and anyone else sees the login list.
			t = new Transition(enterUserScreenJunction, logoutUserScreen);
			t.Condition = new DelegateCondition( delegate { return context.IsLoggedIn; });
			guiOn.Transitions.Add(t);
			t = new Transition(enterUserScreenJunction, loginUserScreen);
			t.Condition = new DelegateCondition( delegate { return !context.IsLoggedIn; });
			guiOn.Transitions.Add(t);
			// Same empty-password split as the run login: a user with a password goes to the
			// password keyboard, and one without is logged in right away.
			t = new Transition(loginUserScreen, enterPasswordScreen, GUIEvents.LoginUser);
			t.Condition = new DelegateCondition( delegate { return !((User)context["LoginUser"]).IsPasswordEmpty; });
			guiOn.Transitions.Add(t);
			t = new Transition(loginUserScreen, exitUserScreenJunction, GUIEvents.LoginUser);
			t.Condition = new DelegateCondition( delegate { return ((User)context["LoginUser"]).IsPasswordEmpty; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Login user", delegate {context.Login((User)context["LoginUser"], (string)context["LoginPassword"]); })));
			guiOn.Transitions.Add(t);
			loginUserScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show login", delegate {guiEnv.SwitchScreen(Screens.UserLogin); })));
			
			// Cancel on the password keyboard returns to the login list; Acknowledge logs in and
			// leaves through the exit junction.
			guiOn.Transitions.Add(new Transition(enterPasswordScreen, loginUserScreen, GUIEvents.Cancel));
			t = new Transition(enterPasswordScreen, exitUserScreenJunction, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Login user", delegate {context.Login((User)context["LoginUser"], (string)context["LoginPassword"]); })));
			guiOn.Transitions.Add(t);
			
			// Cancel and LogoutUser both leave through the exit junction, but only LogoutUser
			// calls Logout.
			guiOn.Transitions.Add(new Transition(logoutUserScreen, exitUserScreenJunction, GUIEvents.Cancel));
			t = new Transition(logoutUserScreen, exitUserScreenJunction, GUIEvents.LogoutUser);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Logout user", delegate { context.Logout(); })));
			guiOn.Transitions.Add(t);
			
			// Example: Users from the startup screen stored StartUnload, so with the TC unloaded
			// the display returns there. If the login succeeded and wasGoingIntoMasterMode is set,
			// EnterMasterMode is queued as well.
			t = new Transition(exitUserScreenJunction, startupUnloadedScreen);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == unloaded && context.TransitScreenState == ScreenStates.StartUnload; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "active master mode", delegate { if(context.IsLoggedIn && wasGoingIntoMasterMode ) QueueEvent(GUIEvents.EnterMasterMode); })));
			guiOn.Transitions.Add(t);
			
			// The loading TC state returns to the unloaded screen whatever origin was recorded;
			// unloaded does so only with an Unloaded origin.
			t = new Transition(exitUserScreenJunction, unloadedScreen);
			t.Condition = new DelegateCondition( delegate { return (currentActiveStates[tc] == unloaded && context.TransitScreenState == ScreenStates.Unloaded) || currentActiveStates[tc] == loading; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "active master mode", delegate { if(context.IsLoggedIn && wasGoingIntoMasterMode ) QueueEvent(GUIEvents.EnterMasterMode); })));
			guiOn.Transitions.Add(t);
			// The remaining guards map the TC states unloadingError, loadingError and loaded to
			// their screens, so the user flow returns to the screen that matches the instrument.
			// Each carries the same master-mode action.
			t = new Transition(exitUserScreenJunction, unloadedErrorScreen);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == unloadingError; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "active master mode", delegate { if(context.IsLoggedIn && wasGoingIntoMasterMode ) QueueEvent(GUIEvents.EnterMasterMode); })));
			guiOn.Transitions.Add(t);
			t = new Transition(exitUserScreenJunction, loadErrorScreen);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == loadingError; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "active master mode", delegate { if(context.IsLoggedIn && wasGoingIntoMasterMode ) QueueEvent(GUIEvents.EnterMasterMode); })));
			guiOn.Transitions.Add(t);
			t = new Transition(exitUserScreenJunction, experimentScreen);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == loaded; });
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "active master mode", delegate { if(context.IsLoggedIn && wasGoingIntoMasterMode ) QueueEvent(GUIEvents.EnterMasterMode); })));
			guiOn.Transitions.Add(t);
			// Masked prompts use the user chosen on the login list, read from
			// context["LoginUser"].
			enterPasswordScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask password", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Enter password for " + ((User)context["LoginUser"]).Name, "", context.LoginValidator, "LOGIN", true);})));
			enterPasswordScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			logoutUserScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show logout", delegate {  guiEnv.SwitchScreen(Screens.UserLogout);})));
			
			//tools
			toolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate { guiEnv.SwitchScreen(Screens.Tools);})));
			
			// The unloaded and startup screens set TransitScreenState before opening tools, while
			// the error screens rely on the TC state checked by the Cancel guards below.
			t = new Transition(unloadedScreen, toolScreen, GUIEvents.Tools);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Unloaded to tools", delegate { context.TransitScreenState = ScreenStates.Unloaded; })));
			guiOn.Transitions.Add(t);
			// Tools from protocol selection records no origin, and its return depends on the TC
			// state through the exit junction.
			guiOn.Transitions.Add(new Transition(experimentScreen, toolScreen, GUIEvents.Tools));
			guiOn.Transitions.Add(new Transition(loadErrorScreen, toolScreen, GUIEvents.Tools));
			// Cancel from tools has two guarded returns to the error screens plus an unguarded one
			// to exitUserScreenJunction.
			t = new Transition(toolScreen, loadErrorScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == loadingError; });
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(unloadedErrorScreen, toolScreen, GUIEvents.Tools));
			t = new Transition(toolScreen, unloadedErrorScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition( delegate { return currentActiveStates[tc] == unloadingError; });
			guiOn.Transitions.Add(t);

			// The unguarded Cancel shares the user flow's exit junction, which picks the return
			// screen from the TC state and TransitScreenState.
			guiOn.Transitions.Add(new Transition(toolScreen, exitUserScreenJunction, GUIEvents.Cancel));
			// Reading context["EditUserOwner"] as null counts as false, so these two only fire
			// when the tools EditPassword path set it to true.
			t = new Transition(editUserScreen, toolScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition( delegate { object o = context["EditUserOwner"]; if(o == null) return false; return (bool)o;});
			guiOn.Transitions.Add(t);
			// Saving a personal edit updates the user and returns to tools, whereas the management
			// path's SaveUser below returns to the user list.
			t = new Transition(editUserScreen, toolScreen, GUIEvents.SaveUser);
			t.Condition = new DelegateCondition( delegate { object o = context["EditUserOwner"]; if(o == null) return false; return (bool)o;});
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update user", delegate { context.UserManager.UpdateUser((User)context["EditUser"]); })));
			guiOn.Transitions.Add(t);
			// Marks the edit as personal so Cancel and SaveUser on editUserScreen return to tools
			// instead of the user list.
			t = new Transition(toolScreen, editUserScreen, GUIEvents.EditPassword);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Set personal edit", delegate { context["EditUserOwner"] = true; })));
			guiOn.Transitions.Add(t);
			
			// The keyboard is seeded with the current user's stored password and checked by
			// PasswordValidator.
			editPasswordScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask password", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Edit password for " + context.CurrentUser.Name, context.CurrentUser.Password, context.PasswordValidator, "SAVE", true);})));
			editPasswordScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			// Log export starts with a confirmation screen whose buttons raise Cancel or
			// Acknowledge.
			guiOn.Transitions.Add(new Transition(toolScreen, exportLogScreen, GUIEvents.ExportLog));
			
			// The message shows PathManager.ExportLogPath, the same folder name the export creates
			// under the USB key root.
			exportLogScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Export logs", delegate {context.RootForm.ShowConfirmScreen("Export logs", "Please insert a USB key and press Export to copy the instrument logs on the USB key inside a directory named " + PathManager.ExportLogPath + ", or press Cancel", "CANCEL", "EXPORT", GUIEvents.Cancel,GUIEvents.Acknowledge);})));
			// Runs the export synchronously inside the entry action and reports through exactly
			// one queued event, ExportError or ExportSuccess. Each failure sets the error title,
			// message and exception first, then returns early.
			exportingLogScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Export logs",delegate { 
                                                                      	// A missing or unreadable thumbdrive is reported
                                                                      	// before any directory or file work is attempted.
                                                                      	if(!context.ProtocolManager.SearchOnlyForThumbdrive())
				{
					context.LastErrorTitle = "Unable to export log";
					context.LastError = "The USB key is missing or not properly inserted";
					context.Executor.QueueEvent(GUIEvents.ExportError);
					return;
				}
				// Directory.CreateDirectory succeeds when the folder already exists, so a repeat
				// export reuses it.
				try
				{
					Directory.CreateDirectory(Path.Combine(PathManager.USBKeyPath, PathManager.ExportLogPath));
				}
				catch(Exception e)
				{
					context.LastErrorTitle = "Unable to export log";
					context.LastError = "There was an error while trying to create the 'FC1_TC_Logs' directory on the USB key root";
					context.LastException = e;
					context.Executor.QueueEvent(GUIEvents.ExportError);
					return;
				}
								
				// Any exception while listing or copying stops the loop, so files copied before
				// the failure remain on the key.
				try
				{
				
					//first copy the logs in the supplied folder
					string exportLogs = Path.Combine(PathManager.USBKeyPath, PathManager.ExportLogPath);
					// Only files matching *.txt directly in PathManager.LogPath are exported;
					// subfolders are not searched.
					string[] logFiles = Directory.GetFiles(PathManager.LogPath, "*.txt");
					foreach(string logFile in logFiles)
					{
						// Each copy gets the serial number appended and overwrites an older
						// export; for example app.txt on serial 1234 becomes app_1234.txt.
						File.Copy(logFile, Path.Combine(exportLogs, string.Format("{0}_{1}.txt", Path.GetFileNameWithoutExtension(logFile), context.SoftwareConfiguration.SerialNumber)), true);
					}
				}
				catch(Exception e)
				{
					context.LastErrorTitle = "Unable to export log";
					context.LastError = "There was an error while copying logs on the UBS key";
					context.LastException = e;
					context.Executor.QueueEvent(GUIEvents.ExportError);
					return;
				}
				// Reached only when every copy succeeded.
				context.Executor.QueueEvent(GUIEvents.ExportSuccess);				                                                                      }
)));
			// Both export outcomes and a Cancel on the confirmation return to the tools screen.
			guiOn.Transitions.Add(new Transition(exportLogScreen , exportingLogScreen, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(exportLogScreen , toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(exportingLogScreen , exportLogError, GUIEvents.ExportError));
			guiOn.Transitions.Add(new Transition(exportingLogScreen , exportLogSuccess, GUIEvents.ExportSuccess));
			
			guiOn.Transitions.Add(new Transition(exportLogSuccess, toolScreen, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(exportLogError, toolScreen, GUIEvents.Acknowledge));
			// Puts the message in context["InfoMessage"] before switching to GenericInfo; the mail
			// test and protocol save screens use the same key with the same screen.
			exportLogSuccess.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("export success", delegate {context["InfoMessage"] = string.Format("The logs were successfully exported to the USB key inside '{0}'. You can now remove the USB key", PathManager.ExportLogPath); guiEnv.SwitchScreen(Screens.GenericInfo);})));
			exportLogError.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("export error", delegate { guiEnv.SwitchScreen(Screens.GenericError);})));
			
			// The settings editor returns to tools on either Cancel or Acknowledge, with no action
			// attached to either.
			guiOn.Transitions.Add(new Transition(toolScreen, editSettingScreen, GUIEvents.EditSettings));
			guiOn.Transitions.Add(new Transition(editSettingScreen, toolScreen, GUIEvents.Cancel));
			t = new Transition(editSettingScreen, toolScreen, GUIEvents.Acknowledge);
			guiOn.Transitions.Add(t);
			editSettingScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show settings", delegate {guiEnv.SwitchScreen(Screens.Settings); })));
			
			// Network errors from the tools screen and from the network editor share the generic
			// error screen, and Acknowledge returns from it to tools.
			editNetworkScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show settings", delegate {guiEnv.SwitchScreen(Screens.NetworkSettings); })));
			editNetworkErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show settings error", delegate {guiEnv.SwitchScreen(Screens.GenericError); })));
			guiOn.Transitions.Add(new Transition(toolScreen, editNetworkScreen, GUIEvents.EditNetwork));
			guiOn.Transitions.Add(new Transition(toolScreen, editNetworkErrorScreen, GUIEvents.EditNetworkError));
			
			guiOn.Transitions.Add(new Transition(editNetworkErrorScreen, toolScreen, GUIEvents.Acknowledge));
			
			// SaveNetwork and Cancel both return to tools without any transition action here.
			guiOn.Transitions.Add(new Transition(editNetworkScreen, toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editNetworkScreen, toolScreen, GUIEvents.SaveNetwork));
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editNetworkErrorScreen, GUIEvents.EditNetworkError));
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editNetworkIPAddressScreen, GUIEvents.EditNetworkIPAddress));
			guiOn.Transitions.Add(new Transition(editNetworkIPAddressScreen, editNetworkScreen, GUIEvents.Cancel));
			// Each network and mail field screen follows this pattern: Acknowledge copies
			// context["EditText"] into that field's own context key, and Cancel leaves the key
			// unchanged.
			t = new Transition(editNetworkIPAddressScreen, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update ip address", delegate { context["EditIPAddress"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editNetworkMaskAddressScreen, GUIEvents.EditNetworkMaskAddress));
			guiOn.Transitions.Add(new Transition(editNetworkMaskAddressScreen, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editNetworkMaskAddressScreen, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mask address", delegate { context["EditMaskAddress"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editNetworkDNSAddressScreen, GUIEvents.EditNetworkDNSAddress));
			guiOn.Transitions.Add(new Transition(editNetworkDNSAddressScreen, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editNetworkDNSAddressScreen, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update dns address", delegate { context["EditDNSAddress"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editNetworkNameScreen, GUIEvents.EditNetworkName));
			guiOn.Transitions.Add(new Transition(editNetworkNameScreen, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editNetworkNameScreen, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update network name", delegate { context["EditNetworkName"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editMailServerAddress, GUIEvents.EditMailServerAddress));
			guiOn.Transitions.Add(new Transition(editMailServerAddress, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editMailServerAddress, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mail server address", delegate { context["EditMailServerAddress"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editMailServerPort, GUIEvents.EditMailServerPort));
			guiOn.Transitions.Add(new Transition(editMailServerPort, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editMailServerPort, editNetworkScreen, GUIEvents.Acknowledge);
			// Text that int.Parse rejects (empty, non-numeric, out of range, or null) falls back
			// to port 465; for example "587" stores 587 and "abc" stores 465.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mail server port", delegate { string port = (string)context["EditText"]; try { context["EditMailServerPort"] = int.Parse(port);} catch { context["EditMailServerPort"] = 465;}})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editMailServerUsername, GUIEvents.EditMailServerUsername));
			guiOn.Transitions.Add(new Transition(editMailServerUsername, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editMailServerUsername, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mail server username", delegate { context["EditMailServerUsername"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editMailServerPassword, GUIEvents.EditMailServerPassword));
			guiOn.Transitions.Add(new Transition(editMailServerPassword, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editMailServerPassword, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mail server password", delegate { context["EditMailServerPassword"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editNetworkScreen, editMailServerFrom, GUIEvents.EditMailServerFrom));
			guiOn.Transitions.Add(new Transition(editMailServerFrom, editNetworkScreen, GUIEvents.Cancel));
			t = new Transition(editMailServerFrom, editNetworkScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update mail server from", delegate { context["EditMailServerFrom"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			// Pre-fills the keyboard from the field's context key, so the user edits the current
			// value rather than typing from empty.
			editNetworkIPAddressScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit ip address", delegate {context.RootForm.InputText(KeyboardMode.IPAddress, "Change static IP address", (string)context["EditIPAddress"], context.IPAddressValidator, "OK", false);})));
			editNetworkIPAddressScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			editNetworkMaskAddressScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mask address", delegate {context.RootForm.InputText(KeyboardMode.IPAddress, "Change subnet mask", (string)context["EditMaskAddress"], context.IPAddressValidator, "OK", false);})));
			editNetworkMaskAddressScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			editNetworkDNSAddressScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit dns address", delegate {context.RootForm.InputText(KeyboardMode.IPAddress, "Change dns address", (string)context["EditDNSAddress"], context.IPAddressValidator, "OK", false);})));
			editNetworkDNSAddressScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			editTopazAddressScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit topaz address", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change topaz address", (string)context["EditTopazAddress"], context.IPAddressValidator, "OK", false);})));
			editTopazAddressScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			editNetworkNameScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit network name", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change network unit name", (string)context["EditNetworkName"], context.IPAddressValidator, "OK", false);})));
			editNetworkNameScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
				
			editMailServerAddress.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mail server address", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change mail server address", (string)context["EditMailServerAddress"], context.IPAddressValidator, "OK", false);})));
			editMailServerAddress.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
		
			// Casts context["EditMailServerPort"] to int, so the key must already hold a boxed int
			// on entry; the Acknowledge action above stores an int on every path.
			editMailServerPort.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mail server port", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Change mail server port", ((int)context["EditMailServerPort"]).ToString(), context.IPPortValidator, "OK", false);})));
			editMailServerPort.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			// The username, password and From fields pass a null validator to InputText.
			editMailServerUsername.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mail server username", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change mail server username", (string)context["EditMailServerUsername"], null, "OK", false);})));
			editMailServerUsername.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			editMailServerPassword.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mail server password", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change mail server password", (string)context["EditMailServerPassword"], null, "OK", true);})));
			editMailServerPassword.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			editMailServerFrom.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit mail server from", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change mail server From address", (string)context["EditMailServerFrom"], null, "OK", false);})));
			editMailServerFrom.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			// Asks only for a recipient address; the server settings come from the edited context
			// keys.
			testMailServer.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "test mail server", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Enter an e-mail address", "", null, "OK", false);})));
			testMailServer.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			// Copies the edited, not yet saved, server settings into the shared
			// context.MailSender, so they stay on that sender after the test. The send result
			// picks between a success message and one that includes MailSender.LastError, and both
			// use GenericInfo.
			testMailServerDone.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "test mail server done", delegate {string to = (string)context["EditText"]; MailSender sender = context.MailSender;  sender.ServerName = (string)context["EditMailServerAddress"]; sender.Username = (string)context["EditMailServerUsername"]; sender.From = (string)context["EditMailServerFrom"]; sender.Password = (string)context["EditMailServerPassword"]; sender.ServerPort = (int)context["EditMailServerPort"]; bool b = sender.SendMail(to, "tc test", string.Format("This is a test e-mail sent from  {0}", context.SoftwareConfiguration.SerialNumber), false); if(b) {  context["InfoMessage"] = string.Format("A test e-mail was sent to {0}", (string)context["EditText"]); guiEnv.SwitchScreen(Screens.GenericInfo); } else { context["InfoMessage"] = string.Format("There was an error while trying to send a test-email to {0}:\n{1}\n\n\nPlease check the settings and try again", (string)context["EditText"], context.MailSender.LastError); guiEnv.SwitchScreen(Screens.GenericInfo); }})));
			
			
			// Acknowledge on the recipient keyboard enters testMailServerDone, whose entry sends
			// the mail; Acknowledge there returns to the network editor.
			guiOn.Transitions.Add(new Transition(editNetworkScreen, testMailServer, GUIEvents.TestMailServer));
			guiOn.Transitions.Add(new Transition(testMailServer, editNetworkScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(testMailServer, testMailServerDone, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(testMailServerDone, editNetworkScreen, GUIEvents.Acknowledge));
						
			// The date-time editor returns to tools on Cancel or Acknowledge with no action
			// attached.
			guiOn.Transitions.Add(new Transition(toolScreen, dateTimeScreen, GUIEvents.EditDateTime));
			guiOn.Transitions.Add(new Transition(dateTimeScreen, toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(dateTimeScreen, toolScreen, GUIEvents.Acknowledge));
			dateTimeScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show datetime editor", delegate {guiEnv.SwitchScreen(Screens.DateTime); })));
			
			// User management: the list screen leads to adding a user through name then details,
			// or to editing an existing user.
			manageUsersScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show user manager", delegate { guiEnv.SwitchScreen(Screens.ManagerUsers);})));
			
			// NewUserValidator checks the typed name before Acknowledge copies it into
			// context["EditUserName"].
			editNewUserNameScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask new user name", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Type new user name", "", context.NewUserValidator, "NEXT");})));
			editNewUserNameScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
						
			editNewUserScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Edit new user", delegate {guiEnv.SwitchScreen(Screens.EditUser);})));
			// The prompt reads the name from the User in context["EditUser"] and pre-fills from
			// context["EditUserPassword"].
			editNewUserPassword.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask password", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Edit password for " + ((User)context["EditUser"]).Name, (string)context["EditUserPassword"], context.PasswordValidator, "CHANGE", true);})));
			editNewUserPassword.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			editUserScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Edit user", delegate {guiEnv.SwitchScreen(Screens.EditUser);})));
			editUserName.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask user name", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Type new user name for " + (string)context["EditUserName"], (string)context["EditUserName"], context.UserValidator, "CHANGE");})));
			editUserName.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			editUserPassword.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Ask password", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Edit password for " + ((User)context["EditUser"]).Name, (string)context["EditUserPassword"], context.PasswordValidator, "CHANGE", true);})));
			editUserPassword.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			confirmDeleteUserScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm delete user", delegate { context.RootForm.ShowConfirmScreen("Confirm Delete", "Are you sure you want to delete user " + (string)context["EditUserName"] + " ?", "CANCEL", "DELETE", GUIEvents.Cancel,GUIEvents.Acknowledge); })));
			guiOn.Transitions.Add(new Transition(toolScreen, manageUsersScreen, GUIEvents.ManagerUsers));
			guiOn.Transitions.Add(new Transition(manageUsersScreen, toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(manageUsersScreen, editNewUserNameScreen, GUIEvents.AddUser));
			guiOn.Transitions.Add(new Transition(editNewUserNameScreen, manageUsersScreen, GUIEvents.Cancel));
			// Copies the raw object from EditText without a cast, unlike the rename action further
			// down, which casts to string.
			t = new Transition(editNewUserNameScreen, editNewUserScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update name", delegate {context["EditUserName"] = context["EditText"];})));
            guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(editNewUserScreen, manageUsersScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editNewUserScreen, editNewUserPassword, GUIEvents.EditPassword));
			guiOn.Transitions.Add(new Transition(editNewUserPassword, editNewUserScreen, GUIEvents.Cancel));
			// Reads the "Password" context key, not "EditText", into context["EditUserPassword"].
			t = new Transition(editNewUserPassword, editNewUserScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update password", delegate {context["EditUserPassword"] = (string)context["Password"];})));
			guiOn.Transitions.Add(t);
			// Adds whatever User object context["EditUser"] holds when SaveUser arrives.
			t = new Transition(editNewUserScreen, manageUsersScreen, GUIEvents.SaveUser);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Save new user", delegate { context.UserManager.AddUser((User)context["EditUser"]); })));
			guiOn.Transitions.Add(t);
			
			// Editing an existing user from the list; Cancel here has no guard, unlike the guarded
			// Cancel back to tools added earlier.
			guiOn.Transitions.Add(new Transition(manageUsersScreen, editUserScreen, GUIEvents.EditUser));
			guiOn.Transitions.Add(new Transition(editUserScreen, manageUsersScreen, GUIEvents.Cancel));
			t = new Transition(editUserScreen, manageUsersScreen, GUIEvents.SaveUser);
			// Complement of the personal-edit guard: null or false returns to the user list after
			// UpdateUser.
			t.Condition = new DelegateCondition( delegate { object o = context["EditUserOwner"]; if(o == null) return true; return !(bool)o;});
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update user", delegate { context.UserManager.UpdateUser((User)context["EditUser"]); })));
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(editUserScreen, editUserPassword, GUIEvents.EditPassword));
			guiOn.Transitions.Add(new Transition(editUserPassword, editUserScreen, GUIEvents.Cancel));
			t = new Transition(editUserPassword, editUserScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update pasword", delegate {context["EditUserPassword"] = (string)context["Password"];})));
			guiOn.Transitions.Add(t);
			// Rename writes the new name to context["EditUserName"]; it reaches the user only when
			// a later SaveUser runs UpdateUser.
			guiOn.Transitions.Add(new Transition(editUserScreen, editUserName, GUIEvents.EditUserName));
			guiOn.Transitions.Add(new Transition(editUserName, editUserScreen, GUIEvents.Cancel));
			t = new Transition(editUserName, editUserScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update name", delegate {context["EditUserName"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			
			// The notification chooser leads either to a direct e-mail address or to a phone
			// number followed by a cellular provider choice.
			guiOn.Transitions.Add(new Transition(editUserScreen, chooseEditUserEmailNotification, GUIEvents.EditEmailNotification));
			guiOn.Transitions.Add(new Transition(chooseEditUserEmailNotification, editUserScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(chooseEditUserEmailNotification, editUserSMSNotification, GUIEvents.EditSMSNotification));
			guiOn.Transitions.Add(new Transition(editUserSMSNotification, chooseEditUserEmailNotification, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editUserSMSNotification, editUserCarrierNotification, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(editUserCarrierNotification, chooseEditUserEmailNotification, GUIEvents.Cancel));
			
			chooseEditUserEmailNotification.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show email notification choose modes", delegate {guiEnv.SwitchScreen(Screens.ChooseEmailNotification); })));
			editUserCarrierNotification.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show cellular provider selection", delegate {guiEnv.SwitchScreen(Screens.ChooseCellularProvider); })));
			
			// Starts the phone number from empty with no validator; the typed number is read on
			// the carrier screen's Acknowledge.
			editUserSMSNotification.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit SMS notification", delegate {context.RootForm.InputText(KeyboardMode.Alpha, "Enter phone number", "", null, "OK", false);})));
			editUserSMSNotification.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			t = new Transition(editUserCarrierNotification, editUserScreen, GUIEvents.Acknowledge);
			// Combines the text in context["EditText"] with the provider in
			// context["EditCellularProvider"] through FormatSMSAddress and stores the result in
			// the same key the plain e-mail path writes.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update email notification", delegate {context["EditUserEmailNotification"] = context.MailSender.FormatSMSAddress((string)context["EditText"], (CellularProviders)context["EditCellularProvider"]);})));
			guiOn.Transitions.Add(t);

			// The direct e-mail path stores the typed text as-is in
			// context["EditUserEmailNotification"].
			guiOn.Transitions.Add(new Transition(chooseEditUserEmailNotification, editUserEmailNotification, GUIEvents.EditEmailNotification));
			guiOn.Transitions.Add(new Transition(editUserEmailNotification, editUserScreen, GUIEvents.Cancel));
			t = new Transition(editUserEmailNotification, editUserScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Update email notification", delegate {context["EditUserEmailNotification"] = (string)context["EditText"];})));
			guiOn.Transitions.Add(t);
			editUserEmailNotification.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit email notification", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Change email notification", (string)context["EditUserEmailNotification"], null, "OK", false);})));
			editUserEmailNotification.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			// Deleting asks for confirmation first, and only Acknowledge calls DeleteUser before
			// returning to the user list.
			guiOn.Transitions.Add(new Transition(editUserScreen, confirmDeleteUserScreen, GUIEvents.DeleteUser));
			guiOn.Transitions.Add(new Transition(confirmDeleteUserScreen, editUserScreen, GUIEvents.Cancel));
			t = new Transition(confirmDeleteUserScreen, manageUsersScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Delete user", delegate { context.UserManager.DeleteUser((User)context["EditUser"]); })));
			guiOn.Transitions.Add(t);

			
			// Protocol management: adding from or copying to the thumbdrive, creating, editing,
			// renaming and deleting protocols.
			guiOn.Transitions.Add(new Transition(toolScreen, manageProtocolsScreen, GUIEvents.ManagerProtocols));
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, addProtocolScreen, GUIEvents.AddProtocolsFromThumbdrive));
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, copyProtocolScreen, GUIEvents.CopyProtocolsToThumbdrive));
			guiOn.Transitions.Add(new Transition(copyProtocolScreen, manageProtocolsScreen, GUIEvents.Cancel));
			
			// Any protocol I/O error screen returns to the manager on Acknowledge, which reloads
			// the protocol list on entry.
			guiOn.Transitions.Add(new Transition(protocolIOErrorScreen, manageProtocolsScreen, GUIEvents.Acknowledge));
			
			//Copy protocol transitions
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, protocolIOErrorScreen, GUIEvents.ProtocolIOError));
			// Add-from-thumbdrive picks a protocol, confirms, then copies it and returns to the
			// manager.
			guiOn.Transitions.Add(new Transition(addProtocolScreen, manageProtocolsScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(addProtocolScreen, protocolIOErrorScreen, GUIEvents.ProtocolIOError));
			guiOn.Transitions.Add(new Transition(copyProtocolScreen, protocolIOErrorScreen, GUIEvents.ProtocolIOError));
			guiOn.Transitions.Add(new Transition(addProtocolScreen, confirmProtocolAdd, GUIEvents.AddProtocol));
			guiOn.Transitions.Add(new Transition(confirmProtocolAdd, addProtocolScreen, GUIEvents.Cancel));
			
			// Copies the file named by the Protocol in context["EditProtocol"], the same object
			// the confirmation's overwrite check used.
			t = new Transition(confirmProtocolAdd, manageProtocolsScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Add Protocol", delegate { context.ProtocolManager.CopyProtocolFromThumbdrive(((Protocol)context["EditProtocol"]).Filename); })));
			guiOn.Transitions.Add(t);
			
			// Reloads the protocol list on every entry, so changes made by add, delete, rename or
			// save show when the display returns here.
			manageProtocolsScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Manage Protocols", delegate { context.ProtocolManager.Load(); guiEnv.SwitchScreen(Screens.ManageProtocols, ScreenStates.ManageProtocols); })));
			protocolIOErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "IO error", delegate { guiEnv.SwitchScreen(Screens.GenericError); })));
			addProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Add Protocols", delegate { guiEnv.SwitchScreen(Screens.ManageProtocols, ScreenStates.AddProtocols); })));
			copyProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Copy Protocols", delegate { guiEnv.SwitchScreen(Screens.ManageProtocols, ScreenStates.CopyProtocols); })));
			// WillOverwrite selects the wording and button label: OVERWRITE when a same-named
			// protocol exists, ADD otherwise.
			confirmProtocolAdd.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm add Protocols", delegate { Protocol p = (Protocol)context["EditProtocol"]; string title, msg, accept;if(context.ProtocolManager.WillOverwrite(p)) {  title = "Confirm Overwrite Protocol"; msg = string.Format("There is already a protocol with the same name '{0}'.  Are you sure you want to overwrite it?", p.Name); accept = "OVERWRITE";} else {title = "Confirm Add Protocol"; msg = string.Format("Are you sure you want to add the protocol'{0}' ?", p.Name); accept = "ADD";} context.RootForm.ShowConfirmScreen(title, msg, "CANCEL", accept, GUIEvents.Cancel,GUIEvents.Acknowledge);  })));

			// New protocol: a name keyboard checked by ProtocolNameValidator, then the editor
			// opens on a generated protocol.
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, newProtocolNameInputScreen, GUIEvents.NewProtocol));
			newProtocolNameInputScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "input new protocol name", delegate { context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Enter name for new protocol ", null, context.ProtocolNameValidator, "OK");})));
			newProtocolNameInputScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			guiOn.Transitions.Add(new Transition(newProtocolNameInputScreen, manageProtocolsScreen, GUIEvents.Cancel));
			t = new Transition(newProtocolNameInputScreen, displayEditProtocolScreen, GUIEvents.Acknowledge);
			// Builds the protocol in memory only, with file name ProtocolPath/<name>.pcls. The
			// ramp rate index is Math.Min(1, Count - 1): three rates pick index 1, one rate picks
			// index 0, and no rates give index -1. It adds one segment with one default slice
			// (duration 60, temperature 25.0).
			t.AddDelegateAction(delegate {context.EditProtocolContext.Action = EditProtocolContext.EditAction.Protocol; Protocol p = new Protocol((string)context["EditText"]); p.Filename = Path.Combine(PathManager.ProtocolPath , p.Name + ".pcls"); p.RampRate = context.RampRatesConfiguration.Rates[Math.Min(1,context.RampRatesConfiguration.Rates.Count - 1)]; p.Segments.Add(new ProtocolSegmentInfo(){ Name = "Segment 1", Repeats = 1}); p.Segments[0].Slices.Add(new ProtocolSliceInfo(){ Name = "Slice 1", Duration = 60, Temperature = 25.0}); context.EditProtocolContext.Protocol = p;});
			guiOn.Transitions.Add(t);

			// The editor's property keyboard returns on Acknowledge; Cancel also resets
			// EditProtocolContext.Action to None.
			displayEditProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show protocol editor", delegate { guiEnv.SwitchScreen(Screens.ProtocolEditor);})));
			guiOn.Transitions.Add(new Transition(displayEditProtocolScreen, editProtocolNamePropertiesScreen, GUIEvents.EditProtocolProperties));
			guiOn.Transitions.Add(new Transition(editProtocolNamePropertiesScreen, displayEditProtocolScreen, GUIEvents.Acknowledge));
			t = new Transition(editProtocolNamePropertiesScreen, displayEditProtocolScreen, GUIEvents.Cancel);
			t.AddDelegateAction(delegate {context.EditProtocolContext.Action = EditProtocolContext.EditAction.None; });
			guiOn.Transitions.Add(t);

			// Builds the prompt from EditProtocolContext.Action; any other action leaves the title
			// and value null.
			editProtocolNamePropertiesScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter new name", delegate {
				string title = null;
				string value = null;
				// Only segment, slice and protocol names are handled, each reading the matching
				// object from EditProtocolContext.
				switch(context.EditProtocolContext.Action)
				{
					
					case EditProtocolContext.EditAction.SegmentName:
						title = string.Format("Edit segment name '{0}'", context.EditProtocolContext.EditSegment.Name);
						value = context.EditProtocolContext.EditSegment.Name;
						break;
					case EditProtocolContext.EditAction.SliceName:
						title = string.Format("Edit slice name '{0}'", context.EditProtocolContext.EditSlice.Name);
						value = context.EditProtocolContext.EditSlice.Name;
						break;
					case EditProtocolContext.EditAction.ProtocolName:
						title = string.Format("Edit protocol name '{0}'", context.EditProtocolContext.EditProtocolName);
						value = context.EditProtocolContext.EditProtocolName;
						break;
				}
				// Only protocol name edits get a validator; segment and slice names pass null.
				context.RootForm.InputText(KeyboardMode.AlphaNumeric, title, value, (context.EditProtocolContext.Action == EditProtocolContext.EditAction.ProtocolName) ? context.ProtocolNameValidator:null, "CHANGE");})));
			editProtocolNamePropertiesScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			// Cancel from the editor goes through displayEditProtocolExitJunction to decide
			// whether unsaved changes need confirming.
			guiOn.Transitions.Add(new Transition(displayEditProtocolScreen, displayEditProtocolExitJunction, GUIEvents.Cancel));
			// Besides its guard, this junction transition is keyed on GUIEvents.Cancel; the
			// transition to the discard prompt below has neither an event nor a guard.
			t = new Transition(displayEditProtocolExitJunction, manageProtocolsScreen, GUIEvents.Cancel);
			t.Condition = new DelegateCondition (delegate {return !context.EditProtocolContext.IsProtocolModified;});
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Reload Protocol", delegate {
				context.ProtocolManager.Load();})));
			guiOn.Transitions.Add(t);
			// Leads to the discard prompt, whose Acknowledge goes to the manager and whose Cancel
			// returns to the editor.
			guiOn.Transitions.Add(new Transition(displayEditProtocolExitJunction, protocolDiscardConfirmScreen));
			
			// Wording depends on whether a protocol with the edited name already exists on the
			// instrument.
			protocolDiscardConfirmScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show confirm discarding screen", delegate {
				string msg = "";
				if(context.ProtocolManager.ProtocolExist(context.EditProtocolContext.EditedProtocol.Name))
				{
					msg = string.Format("Protocol '{0}' has been modified. Do you want to discard the changes?", context.EditProtocolContext.EditedProtocol.Name);
				}
				else
				{
					msg = string.Format("Protocol '{0}' was not saved yet. Do you want to discard it?", context.EditProtocolContext.EditedProtocol.Name);
				}
				context.RootForm.ShowConfirmScreen("Confirm discard", msg, "CANCEL", "YES", GUIEvents.Cancel, GUIEvents.Acknowledge);})));
			t = new Transition(protocolDiscardConfirmScreen, manageProtocolsScreen, GUIEvents.Acknowledge);guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(protocolDiscardConfirmScreen, displayEditProtocolScreen, GUIEvents.Cancel));
			
			// SaveProtocol goes through confirmSaveProtocolJunction to choose between a
			// confirmation and saving right away.
			guiOn.Transitions.Add(new Transition(displayEditProtocolScreen, confirmSaveProtocolJunction, GUIEvents.SaveProtocol));
			// Example: a new, unmodified protocol whose name does not exist yet fails this guard,
			// while a modified protocol or an existing name goes to the confirmation.
			t = new Transition(confirmSaveProtocolJunction, confirmSaveProtocolScreen);
			t.Condition = new DelegateCondition(delegate { return context.EditProtocolContext.IsProtocolModified || context.ProtocolManager.ProtocolExist(context.EditProtocolContext.EditedProtocol.Name);});
			guiOn.Transitions.Add(t);
			
			// The unguarded path to saving.
			guiOn.Transitions.Add(new Transition(confirmSaveProtocolJunction, savingProtocolsScreen));
			// Shows a dialog only for renames: replace wording when the new name exists, rename
			// wording otherwise. With the name unchanged it queues Acknowledge itself, so it saves
			// with no prompt even over an existing file.
			confirmSaveProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show confirm saving screen", delegate {
				bool overwrite = context.ProtocolManager.ProtocolExist(context.EditProtocolContext.EditedProtocol.Name);
				bool rename = context.EditProtocolContext.EditedProtocol.Name != context.EditProtocolContext.Protocol.Name;
				// rename compares the edited name with the name the protocol was opened under.
				if(rename )
				{
					if(overwrite)
					{	
						context.RootForm.ShowConfirmScreen("Confirm rename and overwrite", string.Format("Another protocol file with the same name '{0}' already exists. Do you want to replace it?", context.EditProtocolContext.EditedProtocol.Name), "NO","YES", GUIEvents.Cancel, GUIEvents.Acknowledge);
						return;
					}
				}
				if(rename)
				{
					context.RootForm.ShowConfirmScreen("Confirm rename", string.Format("Do you want to rename the protocol from '{0}' to '{1}' ?", context.EditProtocolContext.Protocol.Name, context.EditProtocolContext.EditedProtocol.Name), "NO","YES", GUIEvents.Cancel, GUIEvents.Acknowledge);
					return;
				}
				// The self-queued Acknowledge takes this screen's transition to
				// savingProtocolsScreen.
				context.Executor.QueueEvent(GUIEvents.Acknowledge);})));
			guiOn.Transitions.Add(new Transition(confirmSaveProtocolScreen, savingProtocolsScreen, GUIEvents.Acknowledge));
			savingProtocolsScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show confirm saving screen", delegate {
				// Saves under the edited name and passes the old name too; the protocol manager
				// handles any rename.
				context.ProtocolManager.SaveProtocol(context.EditProtocolContext.EditedProtocol, context.EditProtocolContext.Protocol.Name, context.EditProtocolContext.EditedProtocol.Name);
				// After the save the edited copy becomes the reference protocol, so later rename
				// checks compare against the saved name.
				context.EditProtocolContext.Protocol = context.EditProtocolContext.EditedProtocol;
				// Queued only after SaveProtocol returns; an exception from it ends the action
				// before this call.
				QueueEvent(GUIEvents.ProtocolSaved);
				})));
			guiOn.Transitions.Add(new Transition(confirmSaveProtocolScreen, displayEditProtocolScreen, GUIEvents.Cancel));
			t= new Transition(savingProtocolsScreen, protocolSavedScreen, GUIEvents.ProtocolSaved);
			guiOn.Transitions.Add(t);
			guiOn.Transitions.Add(new Transition(protocolSavedScreen, editLocalProtocolScreen, GUIEvents.Acknowledge));
			protocolSavedScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show protocol editor", delegate {context["InfoMessage"] = string.Format("Protocol '{0}' has been saved",  context.EditProtocolContext.EditedProtocol.Name); guiEnv.SwitchScreen(Screens.GenericInfo);})));
			
			// ProtocolSaveError leads to an error screen that also resets
			// EditProtocolContext.Action before returning to the editor.
			guiOn.Transitions.Add(new Transition(savingProtocolsScreen, savingProtocolErrorScreen, GUIEvents.ProtocolSaveError));
			savingProtocolErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show protocol editor", delegate {context.EditProtocolContext.Action = EditProtocolContext.EditAction.None; guiEnv.SwitchScreen(Screens.GenericError);})));
			guiOn.Transitions.Add(new Transition(savingProtocolErrorScreen, displayEditProtocolScreen, GUIEvents.Acknowledge));
			
			//Edit protocol transitions
			guiOn.Transitions.Add(new Transition(manageProtocolsScreen, editLocalProtocolScreen, GUIEvents.ModifyProtocol));
			// The per-protocol screen offers delete, rename, holding temperature, tags, copy-as
			// and a full edit.
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, manageProtocolsScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, confirmProtocolDelete, GUIEvents.DeleteProtocol));
			guiOn.Transitions.Add(new Transition(confirmProtocolDelete, editLocalProtocolScreen, GUIEvents.Cancel));
			
			// Deletes EditProtocolContext.Protocol, then returns to the manager, which reloads the
			// list on entry.
			t = new Transition(confirmProtocolDelete, manageProtocolsScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Delete Protocol", delegate { context.ProtocolManager.DeleteProtocol(context.EditProtocolContext.Protocol); })));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, editProtocolName, GUIEvents.EditProtocolName));
			guiOn.Transitions.Add(new Transition(editProtocolName, editLocalProtocolScreen, GUIEvents.Cancel));
			t = new Transition(editProtocolName, editLocalProtocolScreen, GUIEvents.Acknowledge);
			// The rename is applied by the transition action itself, using the text typed on the
			// name keyboard.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Rename Protocol", delegate { context.ProtocolManager.RenameProtocol(context.EditProtocolContext.Protocol, (string)context["EditText"]); })));
			guiOn.Transitions.Add(t);
			editProtocolName.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter new name", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, string.Format("Rename protocol '{0}'", context.EditProtocolContext.Protocol.Name), context.EditProtocolContext.Protocol.Name, context.ProtocolNameValidator, "CHANGE");})));
			editProtocolName.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			
			
			// Setting or clearing the holding temperature saves the protocol immediately, with no
			// separate save step.
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, editProtocolHoldingTemp, GUIEvents.EditProtocolSetHoldingTemperature));
			guiOn.Transitions.Add(new Transition(editProtocolHoldingTemp, editLocalProtocolScreen, GUIEvents.Cancel));
			t = new Transition(editProtocolHoldingTemp, editLocalProtocolScreen, GUIEvents.Acknowledge);
			// decimal.Parse throws on text it cannot read; the keyboard uses TempValidator with
			// UseDefaultTemp turned off.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Set holding temp", delegate { decimal h = decimal.Parse((string)context["EditText"]);  context.EditProtocolContext.Protocol.HoldingTemperature = h; context.ProtocolManager.SaveProtocol(context.EditProtocolContext.Protocol); })));
			guiOn.Transitions.Add(t);
			// Turns off UseDefaultTemp, which calibration turns on for its own temperature entry,
			// before opening the numeric keyboard.
			editProtocolHoldingTemp.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter holding temperature", delegate {context.TempValidator.UseDefaultTemp = false; context.RootForm.InputText(KeyboardMode.Numeric, "Enter holding temperature", "", context.TempValidator, "SAVE");})));
			editProtocolHoldingTemp.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));

			// Clearing sets HoldingTemperature to null and saves, so later runs of this protocol
			// end with no hold.
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, clearProtocolHoldingTemp, GUIEvents.EditProtocolClearHoldingTemperature));
			guiOn.Transitions.Add(new Transition(clearProtocolHoldingTemp, editLocalProtocolScreen, GUIEvents.Cancel));
			t = new Transition(clearProtocolHoldingTemp, editLocalProtocolScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "clear holding temp", delegate { context.EditProtocolContext.Protocol.HoldingTemperature = null; context.ProtocolManager.SaveProtocol(context.EditProtocolContext.Protocol); })));
			guiOn.Transitions.Add(t);
			clearProtocolHoldingTemp.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter holding temperature", delegate {context.RootForm.ShowConfirmScreen("Confirm clear", "Are you sure you want to clear the holding temperature? Press 'Cancel' to keep the current holding temperature, or press 'OK' to clear the holding temperature and save the protocol.", "CANCEL", "OK", GUIEvents.Cancel, GUIEvents.Acknowledge);})));
			
			// Tags and sub-tags have separate add screens but both return to editProtocolTags.
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, editProtocolTags, GUIEvents.EditProtocolTags));
			guiOn.Transitions.Add(new Transition(editProtocolTags, editLocalProtocolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editProtocolTags, editLocalProtocolScreen, GUIEvents.Acknowledge));
			editProtocolTags.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "edit protocol tags", delegate {context.RootForm.SwitchScreen(Screens.EditProtocolTags);})));
			
			// Creating a tag opens a keyboard; Acknowledge adds the text and goes straight back to
			// the tag editor.
			guiOn.Transitions.Add(new Transition(editProtocolTags, addProtocolTags, GUIEvents.AddProtocolTag));
			guiOn.Transitions.Add(new Transition(addProtocolTags, editProtocolTags, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(addProtocolTags, editProtocolTags, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(addProtocolTags, createProtocolTag, GUIEvents.CreateProtocolTag));
			guiOn.Transitions.Add(new Transition(createProtocolTag, addProtocolTags, GUIEvents.Cancel));
			t = new Transition(createProtocolTag, editProtocolTags, GUIEvents.Acknowledge);
			// Trims the text and skips empty input and case-insensitive duplicates: with ["PCR"]
			// in the list, " pcr " trims to "pcr", matches, and is not added.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Add tag", delegate {bool editSubTags = (bool)context["EditSubTags"]; List<string> tagList = (List<string>)context["EditProtocolTags"]; string newTag = ((string)context["EditText"]).Trim(); if(newTag.Length > 0 && tagList.Find(delegate(string s) { return string.Compare(s, newTag, true) == 0; }) == null) { tagList.Add(newTag); } 			 })));
			guiOn.Transitions.Add(t);
			createProtocolTag.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter new category", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Enter a new category to add", "", null, "ADD");})));
			createProtocolTag.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			addProtocolTags.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "add protocol tags", delegate {context.RootForm.SwitchScreen(Screens.AddProtocolTag);})));
			
			// Sub-tags reuse the same CreateProtocolTag event as tags, but from
			// addProtocolSubTags.
			guiOn.Transitions.Add(new Transition(editProtocolTags, addProtocolSubTags, GUIEvents.AddProtocolSubTag));
			guiOn.Transitions.Add(new Transition(addProtocolSubTags, editProtocolTags, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(addProtocolSubTags, editProtocolTags, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(addProtocolSubTags, createProtocolSubTag, GUIEvents.CreateProtocolTag));
			guiOn.Transitions.Add(new Transition(createProtocolSubTag, addProtocolSubTags, GUIEvents.Cancel));
			t = new Transition(createProtocolSubTag, editProtocolTags, GUIEvents.Acknowledge);
			// Same trim and duplicate check as for tags, applied to the list in
			// context["EditProtocolSubTags"].
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Add tag", delegate {bool editSubTags = (bool)context["EditSubTags"]; List<string> tagList = (List<string>)context["EditProtocolSubTags"]; string newTag = ((string)context["EditText"]).Trim(); if(newTag.Length > 0 && tagList.Find(delegate(string s) { return string.Compare(s, newTag, true) == 0; }) == null) { tagList.Add(newTag); } 			 })));
			guiOn.Transitions.Add(t);
			createProtocolSubTag.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter new tag", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Enter a new tag to add", "", null, "ADD");})));
			createProtocolSubTag.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			addProtocolSubTags.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "add protocol subtags", delegate {context.RootForm.SwitchScreen(Screens.AddProtocolTag);})));
			
			// Save-as duplicates the protocol under the typed name and keeps the display on the
			// per-protocol screen.
			guiOn.Transitions.Add(new Transition(saveProtocolAs, editLocalProtocolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editLocalProtocolScreen, saveProtocolAs, GUIEvents.SaveProtocolAs));
			t = new Transition(saveProtocolAs, editLocalProtocolScreen, GUIEvents.Acknowledge);
			// The duplicate replaces EditProtocolContext.Protocol, so later actions on this screen
			// act on the copy.
			t.AddDelegateAction(delegate { Protocol p = context.ProtocolManager.DuplicateProtocol(context.EditProtocolContext.Protocol, (string)context["EditText"]); context.EditProtocolContext.Protocol = p; });
			guiOn.Transitions.Add(t);
			
			saveProtocolAs.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Enter new name", delegate {context.RootForm.InputText(KeyboardMode.AlphaNumeric, "Copy protocol " + context.EditProtocolContext.Protocol.Name + " as", context.EditProtocolContext.Protocol.Name, context.ProtocolNameValidator, "SAVE");})));
			saveProtocolAs.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
			// The per-protocol screen's EditProtocol event opens the full editor on the same
			// EditProtocolContext.
			editLocalProtocolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Edit local Protocol", delegate {guiEnv.SwitchScreen(Screens.EditProtocolName);})));
			t = new Transition(editLocalProtocolScreen, displayEditProtocolScreen, GUIEvents.EditProtocol);
			guiOn.Transitions.Add(t);
			
			// Confirmation before deleting; only Acknowledge reaches the delete action.
			confirmProtocolDelete.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm delete Protocol", delegate {  context.RootForm.ShowConfirmScreen("Confirm Delete", "Are you sure you want to delete protocol file " + context.EditProtocolContext.Protocol.Name + " ?", "CANCEL", "DELETE", GUIEvents.Cancel,GUIEvents.Acknowledge); })));


			
				//copy script
				//editing script is located onto usb transitions
			guiOn.Transitions.Add(new Transition(copyProtocolScreen, confirmProtocolSave, GUIEvents.CopyProtocol));
			// Copy-to-thumbdrive is confirmed on confirmProtocolSave, which stays active while the
			// copy runs.
			guiOn.Transitions.Add(new Transition(confirmProtocolSave, copyProtocolScreen, GUIEvents.Cancel));
			// In-state action rather than a transition: the copy runs here and queues
			// ProtocolCopiedOnThumbdrive on success or ProtocolIOError on any exception, and the
			// transitions below act on those events.
			confirmProtocolSave.AddEventAction(GUIEvents.Acknowledge, new CommandAction(guiEnv, new DelegateCommand( "Save Protocol on thumbdrive", delegate 
                                    { try { context.ProtocolManager.CopyProtocolOnThumbdrive(context.EditProtocolContext.Protocol); context.Executor.QueueEvent(GUIEvents.ProtocolCopiedOnThumbdrive);}catch(Exception e){context.LastErrorTitle = "Error Copying"; context.LastError = "There was an unexpected error while trying to copy the protocol on the thumbdrive\nVerify the thumbdrive is not full and properly formatted and inserted"; context.LastException = e; context.Executor.QueueEvent(GUIEvents.ProtocolIOError);}}
                                )));
			guiOn.Transitions.Add(new Transition(confirmProtocolSave, protocolIOErrorScreen, GUIEvents.ProtocolIOError));
			guiOn.Transitions.Add(new Transition(confirmProtocolSave, copyProtocolScreen, GUIEvents.ProtocolCopiedOnThumbdrive));
			// Checks for an existing file before showing the dialog, since the overwrite test
			// itself reads the thumbdrive.
			confirmProtocolSave.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm save protocol", delegate { 
				                   Protocol p = context.EditProtocolContext.Protocol; 
				                   string title, msg, accept;
				                   bool overwrite;
				                   // A thumbdrive exception records the error and queues
				                   // ProtocolIOError, returning before any dialog is shown.
				                   try { overwrite = context.ProtocolManager.WillOverwriteOnThumbdrive(p); } 
				                   catch(Exception e){context.LastErrorTitle = "Thumbdrive Error"; context.LastError = "There was an unexpected error while accessing the thumbdrive\nVerify the thumbdrive is properly formatted and inserted"; context.LastException = e; context.Executor.QueueEvent(GUIEvents.ProtocolIOError); return;}
				                   if(overwrite)
				                   {
				                   	title = "Confirm Overwrite Protocol";
				                   	msg = "There is already a protocol file with the same name '" + p.Name + "' on the thumbdrive";
				                   	accept = "OVERWRITE";
				                   }
				                   else
				                   {
				                   	title = "Confirm Copy Protocol";
				                   	msg = "Are you sure you want to copy the protocol file " + p.Name + " on the thumbdrive?";
				                   	accept = "YES";
				                   }
				                   context.RootForm.ShowConfirmScreen(title, msg, "CANCEL", accept, GUIEvents.Cancel,GUIEvents.Acknowledge); 
			})));
			
			//Synchronization transitions
			guiOn.Transitions.Add(new Transition(addProtocolScreen, protocolSynchronizingScreen, GUIEvents.SynchronizeProtocol));
			guiOn.Transitions.Add(new Transition(addProtocolScreen, protocolSynchronizationDone, GUIEvents.AllProtocolSynchronized));
			guiOn.Transitions.Add(new Transition(copyProtocolScreen, protocolSynchronizingScreen, GUIEvents.SynchronizeProtocol));
			guiOn.Transitions.Add(new Transition(copyProtocolScreen, protocolSynchronizationDone, GUIEvents.AllProtocolSynchronized));
			
			// Each ProtocolSynchronized re-targets the same screen, which keeps the step screen up
			// until AllProtocolSynchronized, Cancel or an I/O error arrives.
			guiOn.Transitions.Add(new Transition(protocolSynchronizingScreen, protocolSynchronizingScreen, GUIEvents.ProtocolSynchronized));
			guiOn.Transitions.Add(new Transition(protocolSynchronizingScreen, protocolIOErrorScreen, GUIEvents.ProtocolIOError));
			guiOn.Transitions.Add(new Transition(protocolSynchronizingScreen, manageProtocolsScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(protocolSynchronizingScreen, protocolSynchronizationDone, GUIEvents.AllProtocolSynchronized));
			guiOn.Transitions.Add(new Transition(protocolSynchronizationDone, manageProtocolsScreen, GUIEvents.Acknowledge));
			protocolSynchronizingScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "synchronize", delegate {guiEnv.SwitchScreen(Screens.SynchronizationStep);})));
			protocolSynchronizationDone.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Synchronization done message", delegate {guiEnv.SwitchScreen(Screens.GenericInfo);})));
			
			// Group mode settings return to tools on Cancel or SaveGroupMode, with no actions
			// attached here.
			guiOn.Transitions.Add(new Transition(toolScreen, editGroupModeScreen, GUIEvents.EditGroupMode));
			guiOn.Transitions.Add(new Transition(editGroupModeScreen, toolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editGroupModeScreen, toolScreen, GUIEvents.SaveGroupMode));
			
			// EditGroupSlave is used twice from different states: from group mode it opens the
			// slave list, and from the slave list it opens one slave.
			guiOn.Transitions.Add(new Transition(editGroupModeScreen, editSlaveListScreen, GUIEvents.EditGroupSlave));
			guiOn.Transitions.Add(new Transition(editSlaveListScreen, editGroupModeScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editSlaveListScreen, addMoreSlavesScreen, GUIEvents.AddGroupSlave));
			guiOn.Transitions.Add(new Transition(addMoreSlavesScreen, editSlaveListScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(addMoreSlavesScreen, editSlaveListScreen, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(editSlaveListScreen, editSlaveScreen, GUIEvents.EditGroupSlave));
			guiOn.Transitions.Add(new Transition(editSlaveScreen, editSlaveListScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editSlaveScreen, editSlaveListScreen, GUIEvents.Acknowledge));
			guiOn.Transitions.Add(new Transition(editSlaveScreen, editSlaveListScreen, GUIEvents.DeleteSlave));
			
			editGroupModeScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show group mode settings", delegate {guiEnv.SwitchScreen(Screens.EditGroupMode); })));
			editSlaveListScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show slave list", delegate {guiEnv.SwitchScreen(Screens.EditSlaveList); })));
			addMoreSlavesScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show add more slaves", delegate {guiEnv.SwitchScreen(Screens.AddMoreSlaves); })));
			editSlaveScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Edit slave", delegate {guiEnv.SwitchScreen(Screens.EditSlave); })));
			
			// Tech support tools reach ramp rate, burning, current calibration, model tool,
			// calibration and manual control.
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, rampRateScreen, GUIEvents.EnterRampRate));
			guiOn.Transitions.Add(new Transition(rampRateScreen, techSupportToolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(rampRateScreen, techSupportToolScreen, GUIEvents.Acknowledge));
			rampRateScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate {guiEnv.SwitchScreen(Screens.RampRate);})));
			
			// The tech support screen uses Back, not Cancel, to return to tools.
			guiOn.Transitions.Add(new Transition(toolScreen, techSupportToolScreen, GUIEvents.EnterTechSupportTools));
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, toolScreen, GUIEvents.Back));
			techSupportToolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate {guiEnv.SwitchScreen(Screens.TechSupportTools);})));
		
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, burningToolScreen, GUIEvents.EnterBurningTool));
			guiOn.Transitions.Add(new Transition(burningToolScreen, techSupportToolScreen, GUIEvents.Back));
			burningToolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate {guiEnv.SwitchScreen(Screens.BurningTool);})));
		
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, currentCalibrationScreen, GUIEvents.EnterCurrentCalibration));
			guiOn.Transitions.Add(new Transition(currentCalibrationScreen, techSupportToolScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(currentCalibrationScreen, techSupportToolScreen, GUIEvents.Acknowledge));
			currentCalibrationScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate {guiEnv.SwitchScreen(Screens.CurrentCalibration);})));
	
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, modelToolScreen, GUIEvents.EnterModelTool));
			// Leaving the model tool queues StartMonitor, pairing with the StopMonitor queued on
			// its entry.
			t = new Transition(modelToolScreen, techSupportToolScreen, GUIEvents.Back);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Restart monitoring", delegate { QueueEvent(TCEvents.StartMonitor);})));
			guiOn.Transitions.Add(t);
			// Stops monitoring before showing the model tool, the same way manual control does on
			// entry.
			modelToolScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show tools", delegate {  QueueEvent(TCEvents.StopMonitor); QueueEvent(TCEvents.StopMonitor); guiEnv.SwitchScreen(Screens.ModelTool);})));
				
			// The only way into calibrationScreensOn, which runs its entry action that turns on
			// calibration mode.
			calibrationScreensOn.Transitions.Add(new Transition(techSupportToolScreen, calibrationTypeChooseScreen, GUIEvents.EnterCalibration));
		
			
			// Uses env rather than guiEnv; any exit from calibrationScreensOn, including
			// majorError, runs the matching exit action that clears the flag.
			calibrationScreensOn.AddEntryCommandAction(guiEnv, "Enable calibration mode", delegate { env.IsCalibrating = true;});
		
			calibrationScreensOn.Transitions.Add(new Transition(calibrationStartScreen, techSupportToolScreen, GUIEvents.Back));
			calibrationScreensOn.AddExitCommandAction(guiEnv, "Disable calibration mode", delegate { env.IsCalibrating = false;});
			
		
			calibrationTypeChooseScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show calibration type choose screen", delegate {guiEnv.SwitchScreen(Screens.ChooseCalibrationTypeScreen);})));
			// The type chooser maps Acknowledge to auto calibration and Cancel to manual
			// calibration.
			calibrationScreensOn.Transitions.Add(new Transition(calibrationTypeChooseScreen, autoCalibrationStartScreen, GUIEvents.Acknowledge));

			//auto calibration
			autoCalibrationStartScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show auto calibration start", delegate { env.StopAutocal(); guiEnv.SwitchScreen(Screens.AutoCalibrationScreen, ScreenStates.AutoCalibrateStart); QueueEvent(TCEvents.Unload);})));
			// The start screen's entry stops any running auto calibration and queues Unload; the
			// run begins only when LoadDone arrives.
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationStartScreen, autoCalibrationExecuteScreen, TCEvents.LoadDone));
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationStartScreen, techSupportToolScreen, GUIEvents.Back));
			
			// Replaces context["ActiveCalibrationInfo"] with a fresh object built from the current
			// hardware configuration, then starts the auto calibration. The run reports
			// AutoCalDone or AutoCalError.
			autoCalibrationExecuteScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show auto calibration execute", delegate { ActiveHardwareCalibrationInfo info = new ActiveHardwareCalibrationInfo(context.HardwareConfiguration); context["ActiveCalibrationInfo"] = info; guiEnv.SwitchScreen(Screens.AutoCalibrationScreen, ScreenStates.AutoCalibrateExecute);  env.InitAutoCal();  env.RunAutoCal(); })));
			// Stopping on exit covers every way out of the execute screen, including abort and
			// major error.
			autoCalibrationExecuteScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Stop Autocal Timer", delegate { env.StopAutocal();})));
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationStartScreen, autoCalibrationErrorScreen, TCEvents.LoadError));
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationExecuteScreen, autoCalibrationErrorScreen, TCEvents.AutoCalError));
			// Abort also queues Unload after stopping, matching the error and end paths, which
			// unload as well.
			t = new Transition(autoCalibrationExecuteScreen, techSupportToolScreen, GUIEvents.AbortAutoCal);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Make sure unload", delegate { env.StopAutocal(); QueueEvent(TCEvents.Unload);})));
			calibrationScreensOn.Transitions.Add(t);
			// The error screen stops the auto calibration again on entry, and its Acknowledge
			// queues Unload.
			autoCalibrationErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show auto calibration error", delegate { env.StopAutocal(); guiEnv.SwitchScreen(Screens.AutoCalibrationScreen, ScreenStates.AutoCalibrateError); })));
			t = new Transition(autoCalibrationErrorScreen, techSupportToolScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Make sure unload", delegate { QueueEvent(TCEvents.Unload);})));
			calibrationScreensOn.Transitions.Add(t);
			
			// AutoCalDone shows the end screen, which stops and unloads; Acknowledge saves the
			// results and Cancel discards them.
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationExecuteScreen, autoCalibrationEndScreen, TCEvents.AutoCalDone));
			autoCalibrationEndScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "End of auto calibration", delegate {  env.StopAutocal(); guiEnv.SwitchScreen(Screens.AutoCalibrationScreen, ScreenStates.AutoCalibrateEnd); QueueEvent(TCEvents.Unload); })));
			// Turns the recorded per-heater corrections into a new calibration, saves it to the
			// board's calibration file and applies it.
			t = new Transition(autoCalibrationEndScreen, techSupportToolScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Update Auto Calibration Values", delegate{
				                                          ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                          HardwareCalibrationConfiguration config = new HardwareCalibrationConfiguration();
				                                          config.CoolingAdjust = info.CoolingAdjust;
				                                          config.HeatingAdjust = info.HeatingAdjust;
				                                          config.CoolingRampRateDelta = info.CoolingRampRateDelta;
				                                          config.HeatingRampRateDelta = info.HeatingRampRateDelta;
				                                          config.ChipTemps = info.ChipTemps;
				                                          config.ChuckTemps = info.ChuckTemps;
				                                          config.DefaultTemps = info.DefaultTemps;
				                                          config.AmbientTemp = info.AmbientTemp;
				                                          // Keeps the existing polynomial degree and falls
				                                          // back to 2 when it is zero or negative; for example
				                                          // 0 gives 2 and 3 stays 3.
				                                          config.PolynomialDegree = context.HardwareConfiguration.Calibration.PolynomialDegree;
				                                          if(config.PolynomialDegree <= 0)
				                                          config.PolynomialDegree = 2;
			                                          	// Rebuilt from scratch, one HeaterCalibration per
			                                          	// heater in info.Heaters.
			                                          	config.HeaterCalibrations.Clear();
				                                          foreach(ActiveHeaterCalibrationInfo heater in info.Heaters)
				                                          {
				                                          	HeaterCalibration calib = new HeaterCalibration();
				                                          	calib.Index = heater.Index;
				                                          	// x holds each recorded temperature offset by 35 and
				                                          	// y the correction recorded at that temperature, one
				                                          	// point per temperature in heater.Temps.
				                                          	double[] x = new double[heater.Temps.Count];
				                                          	double[] y = new double[heater.Temps.Count];
				                                          	for(int i = 0; i < x.Length;i++)
				                                          	{
				                                          		x[i] = (double)heater.Temps[i] - 35.0;
				                                          		y[i] = (double)heater.Corrections[i];
				                                          	}
				                                          	// Only result[0] and result[1] are read, stored as C
				                                          	// and B with A fixed at 0, so the formula on
				                                          	// calibrationSetTempScreen reduces to B * (t - 35) +
				                                          	// C. With B = 0.1 and C = 1.0, a target of 40 gives
				                                          	// 0.1 * 5 + 1.0 = 1.5.
				                                          	double [] result =  DotNetMatrix.LeastSquareSolver.Solve(x, y, 1);
				                                          	// Only result[0] and result[1] are kept; with A
				                                          	// fixed at 0 the quadratic term in the setpoint
				                                          	// formula drops out.
				                                          	calib.A = 0.0M;
				                                          	calib.B = (decimal)result[1];
				                                          	calib.C = (decimal)result[0];
				                                          	// Copies the fit back into the heater info as well,
				                                          	// so later set-temperature steps using the same info
				                                          	// see the new coefficients.
				                                          	heater.A = calib.A;
				                                          	heater.B = calib.B;
				                                          	heater.C = calib.C;
				                                          	config.HeaterCalibrations.Add(calib);
				                                          }
				                                          
			                                          	// The file name comes from a template whose
			                                          	// %BOARDSERIAL% token is replaced by the serial
			                                          	// number.
			                                          	string file = PathManager.CalibrationConfigurationFile.Replace("%BOARDSERIAL%", context.SoftwareConfiguration.SerialNumber);
				                                          // Saved before being applied; if SaveXml throws,
				                                          // ApplyCalibration is not reached and the running
				                                          // calibration stays as it was.
				                                          Storage.SaveXml(config, file);
				                                          context.HardwareConfiguration.ApplyCalibration(config);

			})));
			calibrationScreensOn.Transitions.Add(t);
			// Cancel leaves without saving or applying anything.
			calibrationScreensOn.Transitions.Add(new Transition(autoCalibrationEndScreen, techSupportToolScreen, GUIEvents.Cancel));
			
			//calibration
			
			calibrationScreensOn.Transitions.Add(new Transition(calibrationTypeChooseScreen, calibrationStartScreen, GUIEvents.Cancel));
			// Queues Unload on entry; the LoadDone transition below creates the calibration info
			// and enters the point loop.
			calibrationStartScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show calibration start", delegate { guiEnv.SwitchScreen(Screens.CalibrationScreen, ScreenStates.CalibrateStart); QueueEvent(TCEvents.Unload);})));
			
			calibrationErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Show calibration error", delegate { guiEnv.SwitchScreen(Screens.CalibrationScreen, ScreenStates.CalibrateError); })));
			// Errors during manual calibration unload again when acknowledged, like the auto
			// calibration error path.
			t = new Transition(calibrationErrorScreen, techSupportToolScreen, GUIEvents.Acknowledge);
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Make sure unload", delegate { QueueEvent(TCEvents.Unload);})));
			calibrationScreensOn.Transitions.Add(t);
			calibrationScreensOn.Transitions.Add(new Transition(calibrationStartScreen, calibrationErrorScreen, TCEvents.LoadError));
			
			// Unloads on entry; Acknowledge runs the same fit, save and apply as auto calibration,
			// and Cancel goes to toolScreen.
			calibrationEndScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "End of calibration", delegate { guiEnv.SwitchScreen(Screens.CalibrationScreen, ScreenStates.CalibrateEnd); QueueEvent(TCEvents.Unload); })));
			t = new Transition(calibrationEndScreen, techSupportToolScreen, GUIEvents.Acknowledge);
			// Same fit, file save and apply as the auto calibration end transition, using the
			// corrections gathered point by point.
			t.TransitionActions.Add(new CommandAction(new DelegateCommand( "Update Calibration", delegate{
				                                          ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                          HardwareCalibrationConfiguration config = new HardwareCalibrationConfiguration();
				                                          config.CoolingAdjust = info.CoolingAdjust;
				                                          config.HeatingAdjust = info.HeatingAdjust;
				                                          config.CoolingRampRateDelta = info.CoolingRampRateDelta;
				                                          config.HeatingRampRateDelta = info.HeatingRampRateDelta;
				                                          config.ChipTemps = info.ChipTemps;
				                                          config.ChuckTemps = info.ChuckTemps;
				                                          config.DefaultTemps = info.DefaultTemps;
				                                          config.AmbientTemp = info.AmbientTemp;
				                                          config.PolynomialDegree = context.HardwareConfiguration.Calibration.PolynomialDegree;
				                                          if(config.PolynomialDegree <= 0)
				                                          config.PolynomialDegree = 2;
			                                          	config.HeaterCalibrations.Clear();
				                                          foreach(ActiveHeaterCalibrationInfo heater in info.Heaters)
				                                          {
				                                          	HeaterCalibration calib = new HeaterCalibration();
				                                          	calib.Index = heater.Index;
				                                          	double[] x = new double[heater.Temps.Count];
				                                          	double[] y = new double[heater.Temps.Count];
				                                          	for(int i = 0; i < x.Length;i++)
				                                          	{
				                                          		x[i] = (double)heater.Temps[i] - 35.0;
				                                          		y[i] = (double)heater.Corrections[i];
				                                          	}
				                                          	double [] result =  DotNetMatrix.LeastSquareSolver.Solve(x, y, 1);
				                                          	calib.A = 0.0M;
				                                          	calib.B = (decimal)result[1];
				                                          	calib.C = (decimal)result[0];
				                                          	heater.A = calib.A;
				                                          	heater.B = calib.B;
				                                          	heater.C = calib.C;
				                                          	config.HeaterCalibrations.Add(calib);
				                                          }
				                                          
			                                          	string file = PathManager.CalibrationConfigurationFile.Replace("%BOARDSERIAL%", context.SoftwareConfiguration.SerialNumber);
				                                          Storage.SaveXml(config, file);
				                                          context.HardwareConfiguration.ApplyCalibration(config);

			})));
			calibrationScreensOn.Transitions.Add(t);
			// Cancel here leaves for toolScreen, while the other calibration exits return to
			// techSupportToolScreen.
			calibrationScreensOn.Transitions.Add(new Transition(calibrationEndScreen, toolScreen, GUIEvents.Cancel));
			// A fresh ActiveHardwareCalibrationInfo is created and stored before the junction
			// checks CurrentIndex, so each manual calibration run starts from the index that
			// object starts with.
			t = new Transition(calibrationStartScreen, calibrationSetTemperatureJunction, TCEvents.LoadDone);
			t.TransitionActions.Add(new DelegateAction("Init Calibration steps", delegate(StateMachineEnvironment e,
			                                                                              TriggerEvent ev)
			                                           {
			                                           	ActiveHardwareCalibrationInfo info = new ActiveHardwareCalibrationInfo(context.HardwareConfiguration);
			                                           	context["ActiveCalibrationInfo" ] = info;
			                                           }));
			calibrationScreensOn.Transitions.Add(t);
	
			// Loops while CurrentIndex is inside DefaultTemps, or when no info exists. With three
			// temperatures, indices 0, 1 and 2 each visit the set-temperature start, and after the
			// third reading index 3 goes to the end screen.
			t = new Transition(calibrationSetTemperatureJunction, calibrationSetTempScreenStart);
			t.Condition = new DelegateCondition(delegate()
				                                    		{
				                                    			ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                    			
				                                    			if(info != null && info.CurrentIndex >= info.DefaultTemps.Length)
				                                    				return false;
			                                    	  				return true;
			                                    	  });
			guiOn.Transitions.Add(t);
				                    		
			// The unguarded path to the end screen.
			calibrationScreensOn.Transitions.Add(new Transition(calibrationSetTemperatureJunction, calibrationEndScreen));
				                    		
			// Back from a point returns to the start screen when the index, already decremented,
			// is below 0 (Back from the first point) or the info is missing. Otherwise it stays on the
			// set-temperature start for the earlier point.
			t = new Transition(calibrationBackJunction, calibrationStartScreen);
			t.Condition = new DelegateCondition(delegate()
				                                    		{
				                                    			ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                    			
				                                    			if(info != null && info.CurrentIndex >= 0)
				                                    				return false;
			                                    	  				return true;
			                                    	  });
			guiOn.Transitions.Add(t);

			// The unguarded path back to the set-temperature start for the earlier point.
			calibrationScreensOn.Transitions.Add(new Transition(calibrationBackJunction, calibrationSetTempScreenStart));
				                    		

			calibrationSetTempScreenStart.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Set temperature start", delegate {   guiEnv.SwitchScreen(Screens.CalibrationScreen, ScreenStates.CalibrateSetTempStart);})));
			
			t = new Transition(calibrationSetTempScreenStart, calibrationBackJunction, GUIEvents.Back);
			// Decrements before the back junction evaluates. From index 2, Back gives 1 and repeats
			// point 1; from index 1 it gives 0 and repeats point 0. From index 0 it gives -1 and the
			// junction returns to calibrationStartScreen, whose entry queues Unload again.
			t.TransitionActions.Add(new DelegateAction("Decrement current index", delegate(StateMachineEnvironment e,
				                                                                              TriggerEvent ev)
			                                           {
			                                           	ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
			                                           	info.CurrentIndex--;
			                                           }));
			calibrationScreensOn.Transitions.Add(t);
			// Next from the start screen moves on to setting the temperature for the current
			// point.
			calibrationScreensOn.Transitions.Add(new Transition(calibrationSetTempScreenStart, calibrationSetTempScreen, GUIEvents.Next));
			
			// Computes each heater's correction for the current point, sets that temperature on
			// the controller and records ambient temperature before showing the done state.
			calibrationSetTempScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Set temperature", delegate {   ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                          decimal targetTemp;
				                                          foreach(ActiveHeaterCalibrationInfo heater in info.Heaters)
				                                          {
			                                          		targetTemp = info.DefaultTemps[info.CurrentIndex];
			                                          		// Evaluates A*(t-35)^2 + B*(t-35) + C at the target,
			                                          		// using the same 35 offset the fit applies.
			                                          		heater.CurrentCorrection = heater.A * (targetTemp - 35M) * (targetTemp - 35M) + heater.B * (targetTemp - 35M) + heater.C;
				                                          		// A correction already recorded for exactly this
				                                          		// temperature replaces the formula value; for
				                                          		// example, Temps [40] with Corrections [1.2] at
				                                          		// target 40 gives 1.2.
				                                          		for(int i = 0; i < heater.Temps.Count; i++)
				                                          		{
				                                          			if(heater.Temps[i] == targetTemp)
				                                          				heater.CurrentCorrection = heater.Corrections[i];
				                                          		}
				                                          		
				                                          }
				                                          // Ambient is read on each point, so the stored value
				                                          // is the one read at the last point before saving.
				                                          info.AmbientTemp = env.ReadAmbientTemp();
				                                          env.SetTemperature(info.DefaultTemps[info.CurrentIndex], 3M);
				                                          context.TempValidator.DefaultTemp = info.DefaultTemps[info.CurrentIndex];
				                                          guiEnv.SwitchScreen(Screens.CalibrationScreen, ScreenStates.CalibrateSetTempDone);})));
			calibrationScreensOn.Transitions.Add(new Transition(calibrationSetTempScreen, calibrationSetTempScreenStart, GUIEvents.Back));
			calibrationScreensOn.Transitions.Add(new Transition(calibrationSetTempScreen, calibrationErrorScreen, TCEvents.SetTemperatureError));
			// In-state action: Next on this screen opens the numeric keyboard with UseDefaultTemp
			// on, after DefaultTemp was set to this point's temperature on entry.
			calibrationSetTempScreen.AddEventAction(GUIEvents.Next, new CommandAction(new DelegateCommand( "Show keyboard", delegate {   context.TempValidator.UseDefaultTemp = true; context.RootForm.InputText(KeyboardMode.Numeric, "Enter temperature from sensor unit ", null, context.TempValidator, "DONE", false);})));
			
			// ack records the reading and returns to the set-temperature junction, which either
			// repeats for the next point or ends.
			t = new Transition(calibrationSetTempScreen, calibrationSetTemperatureJunction, ack);
			t.TransitionActions.Add(new DelegateAction("Record temperature reading", delegate(StateMachineEnvironment e,
			                                                                                TriggerEvent ev)
			                                           {
			                                           	ActiveHardwareCalibrationInfo info = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
				                                          // Convert.ToDecimal throws on text it cannot
				                                          // convert, which stops the action before the index
				                                          // advances.
				                                          info.ChipTemps[info.CurrentIndex] = Convert.ToDecimal(context["EditText"]);
			                                          	info.ChuckTemps[info.CurrentIndex] = env.ReadTemperature();
				                                          bool found;
				                                          foreach(ActiveHeaterCalibrationInfo heater in info.Heaters)
				                                          {
				                                          	found = false;
				                                          	// Stores the current correction in the slot for this
				                                          	// temperature, or appends a new temperature and
				                                          	// correction pair. For example, with DefaultTemps
				                                          	// [40, 60] at index 0 and no entries, 40 and its
				                                          	// correction are appended.
				                                          	for(int i = 0; i < heater.Temps.Count; i++)
				                                          	{
				                                          		
				                                          		if(heater.Temps[i] == info.DefaultTemps[info.CurrentIndex])
				                                          		{
				                                          			heater.Corrections[i] = heater.CurrentCorrection;
				                                          			found = true;
				                                          		}
				                                          	}
				                                          	// Appended only when no existing entry matched this
				                                          	// temperature exactly.
				                                          	if(!found)
				                                          	{
				                                          		heater.Temps.Add(info.DefaultTemps[info.CurrentIndex]);
				                                          		heater.Corrections.Add(heater.CurrentCorrection);
				                                          	}
				                                          }
				                                          // Advancing here is what lets the junction move to
				                                          // the next point or to the end screen.
				                                          info.CurrentIndex++;
				                                          // Closes the keyboard opened by this screen's Next
				                                          // action.
				                                          context.RootForm.HideKeyboard();
			                                          }));
			calibrationScreensOn.Transitions.Add(t);																																		
			
			//Manual controle
			guiOn.Transitions.Add(new Transition(techSupportToolScreen, confirmManualControlScreen, GUIEvents.EnterManualControl));
			guiOn.Transitions.Add(new Transition(confirmManualControlScreen, techSupportToolScreen, GUIEvents.Cancel));
			// Acknowledge opens the manual control screen, whose entry stops monitoring.
			guiOn.Transitions.Add(new Transition(confirmManualControlScreen, manualControlScreen, GUIEvents.Acknowledge));
			
			confirmManualControlScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand( "Confirm manual control", delegate { context.RootForm.ShowConfirmScreen("Are you sure you want to use manual control?", "Warning! Once manual control is used, you could have to reboot the instrument to be able to continue run", "CANCEL", "YES", GUIEvents.Cancel,GUIEvents.Acknowledge);})));
			guiOn.Transitions.Add(new Transition(manualControlScreen, manualControlErrorScreen, GUIEvents.ManualControlError));
			guiOn.Transitions.Add(new Transition(manualControlErrorScreen, manualControlScreen, GUIEvents.Acknowledge));
			manualControlErrorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show manual control error", delegate {  guiEnv.SwitchScreen(Screens.GenericError);})));
	
			// Stops monitoring while manual control is in use; ExitManualControl queues
			// StartMonitor again on its way to the unloaded screen.
			manualControlScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Show manual control", delegate { QueueEvent(TCEvents.StopMonitor); QueueEvent(TCEvents.StopMonitor); guiEnv.SwitchScreen(Screens.ManualControl);})));
			guiOn.Transitions.Add(new Transition(manualControlScreen, editManualTempScreen, GUIEvents.EditManualTemp));
			guiOn.Transitions.Add(new Transition(editManualTempScreen, manualControlScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editManualTempScreen, manualControlErrorScreen, GUIEvents.ManualControlError));
			// The range in the prompt matches the clamp applied by the Acknowledge action below.
			editManualTempScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Ask pressure", delegate {context.RootForm.InputText(KeyboardMode.Numeric, "Enter new target temperature (4C to 99C)", "", null, "SET");})));
			editManualTempScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
	
			t = new Transition(editManualTempScreen, manualControlScreen, GUIEvents.Acknowledge);
			// Acts only when env is a TCController; otherwise the transition still returns to the
			// manual control screen with nothing set. The value is clamped to 4..99, so 120
			// becomes 99 and 2 becomes 4. Conversion or board errors are caught and reported
			// through ManualControlError.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Set temp", delegate {if(env is TCController) { TCController controller = env as TCController; try { decimal value = Convert.ToDecimal(context["EditText"]);  value = Math.Min(99.0M, Math.Max(4.0M, value)); ((FirmwareInterface.MicrocontrollerDevice)controller.Board).SetTargetTemp(value); }catch(Exception e){context.LastException = e; context.LastErrorTitle = "Unable to set target temperature"; context.LastError = "Details of error:\n" + e.ToString(); QueueEvent(GUIEvents.ManualControlError); }  } })));
			guiOn.Transitions.Add(t);
			
			guiOn.Transitions.Add(new Transition(manualControlScreen, editManualRampRateScreen, GUIEvents.EditManualRampRate));
			guiOn.Transitions.Add(new Transition(editManualRampRateScreen, manualControlScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editManualRampRateScreen, manualControlErrorScreen, GUIEvents.ManualControlError));
			editManualRampRateScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Ask ramp rate", delegate {context.RootForm.InputText(KeyboardMode.Numeric, "Enter new ramp rate (from 0.5 to 9 C/s)", "", null, "SET");})));
			editManualRampRateScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
	
			t = new Transition(editManualRampRateScreen, manualControlScreen, GUIEvents.Acknowledge);
			// Clamped to 0.5..9, so 12 becomes 9; after SetRampRate it queues UpdateScreen, and
			// errors go to the manual control error screen.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Set ramp rate", delegate {if(env is TCController) { TCController controller = env as TCController; try { decimal value = Convert.ToDecimal(context["EditText"]);  value = Math.Min(9.0M, Math.Max(0.5M, value)); controller.SetRampRate(value);  QueueEvent(GUIEvents.UpdateScreen);}catch(Exception e){context.LastException = e; context.LastErrorTitle = "Unable to set ramp rate"; context.LastError = "Details of error:\n" + e.ToString(); QueueEvent(GUIEvents.ManualControlError); }  } })));
			guiOn.Transitions.Add(t);

			
			guiOn.Transitions.Add(new Transition(manualControlScreen, editManualOverdriveFactorScreen, GUIEvents.EditManualOverdrive));
			guiOn.Transitions.Add(new Transition(editManualOverdriveFactorScreen, manualControlScreen, GUIEvents.Cancel));
			guiOn.Transitions.Add(new Transition(editManualOverdriveFactorScreen, manualControlErrorScreen, GUIEvents.ManualControlError));
			editManualOverdriveFactorScreen.EntryActions.Add(new CommandAction(guiEnv, new DelegateCommand("Ask ramp rate", delegate {context.RootForm.InputText(KeyboardMode.Numeric, "Enter new overdrive factor (from 0 to 0.4) - Use with care", "", null, "SET");})));
			editManualOverdriveFactorScreen.ExitActions.Add(new CommandAction(guiEnv, new DelegateCommand("Hide keyboard", delegate {context.RootForm.HideKeyboard();})));
	
			t = new Transition(editManualOverdriveFactorScreen, manualControlScreen, GUIEvents.Acknowledge);
			// Clamped to 0..0.4, so 1 becomes 0.4; the value goes to the board, and errors are
			// reported the same way as for temperature.
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Set overdrive factor", delegate {if(env is TCController) { TCController controller = env as TCController; try { decimal value = Convert.ToDecimal(context["EditText"]);  value = Math.Min(0.4M, Math.Max(0.0M, value)); ((FirmwareInterface.MicrocontrollerDevice)controller.Board).SetOverdriveFactor(value);  QueueEvent(GUIEvents.UpdateScreen);}catch(Exception e){context.LastException = e; context.LastErrorTitle = "Unable to set overdrive factor"; context.LastError = "Details of error:\n" + e.ToString(); QueueEvent(GUIEvents.ManualControlError); }  } })));
			guiOn.Transitions.Add(t);
			
			// Leaving manual control lands on the unloaded screen whatever screen led into tools,
			// and queues StartMonitor.
			t = new Transition(manualControlScreen, unloadedScreen, GUIEvents.ExitManualControl);
			t.TransitionActions.Add(new CommandAction(guiEnv, new DelegateCommand("Restart monitoring", delegate { QueueEvent(TCEvents.StartMonitor);})));
			guiOn.Transitions.Add(t);
		}
		
	}
}
