/*
 * Runs a 640×480 service screen where an operator drives a temperature-controlled chuck by hand.
 * It switches vacuum, board power, controller mode, heater, compensation and the live temperature
 * display, and it reads temperatures, vacuum level and ADC calibration on request. Initialize
 * caches the context's QUAROTO as ctc, and ShowScreen and HideScreen subscribe and unsubscribe the
 * board message handler around each visit, so Initialize must run before the first show. Click
 * handlers call the board synchronously; on any exception each stores the error on the context and
 * queues ManualControlError, while setpoint, ramp rate and overdrive are edited elsewhere through
 * queued executor events. Incoming "rtd" messages are formatted according to currentDisplayMode,
 * which the display buttons write, and are posted to the UI thread with BeginInvoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MobileUI;
using StateMachine;
using FirmwareInterface;

namespace GardeMex
{
	/// <summary>
	/// Service screen for manual control of the chuck. Board-specific actions act only when the
	/// application's QUAROTO is a TCController. Vacuum and ramp rate go through the generic QUAROTO.
	/// </summary>
	public class ManualControlScreen : FullScreenControl
	{
		/// <summary>
		/// Controls created, placed and wired to their Click handlers by InitializeComponent; the
		/// radio buttons get their groups and values in the constructor.
		/// </summary>
		private FluidLabel tempLabel;
		private FluidLabel chuckTempLabel;
		private FluidSingleKey ReadSingleKey;
		private FluidSingleKey SetSingleKey;
		private FluidButton ExitButton;
		private FluidLabel fluidLabel1;
        private FluidRadioButton VaccumOnRadioButton;
        private FluidRadioButton VaccumOffRadioButton;
        private FluidLabel wellTempLabel;
        private FluidLabel fluidLabel2;
        private FluidLabel fluidLabel3;
        private FluidLabel fluidLabel4;
        private FluidRadioButton nothingRadioButton;
        private FluidRadioButton directRadioButton;
        private FluidRadioButton simulatedRadioButton;
        private FluidLabel valuesLabel;
        private FluidLabel fluidLabel5;
        private FluidRadioButton powerOnRadioButton;
        private FluidRadioButton powerOffRadioButton;
        private FluidLabel fluidLabel6;
        private FluidRadioButton offRadioButton;
        private FluidRadioButton fanOnlyRadioButton;
        private FluidRadioButton fullRadioButton;
        private FluidLabel fluidLabel7;
        private FluidRadioButton heaterOffRadioButton;
        private FluidRadioButton heaterOnRadioButton;
        private FluidLabel fluidLabel8;
        private FluidRadioButton compOffRadioButton;
        private FluidRadioButton compOnRadioButton;

        /// <summary>
        /// One group per independent setting. Each group's Value is typed by the enum its buttons
        /// carry: VacuumStates, TempControllerPowerStates, TempControllerDisplayMode or
        /// TempControllerMode.
        /// </summary>
        private FluidRadioGroup vacuumGroup;
        private FluidRadioGroup powerGroup;
        private FluidRadioGroup displayGroup;
        private FluidRadioGroup heaterGroup;
        private FluidRadioGroup modeGroup;
        private FluidRadioGroup compGroup;
        private FluidSingleKey rampRateSingleKey;
        private FluidLabel fluidLabel9;
        private FluidLabel rampRateLabel;
        private FluidLabel fluidLabel10;
        private FluidLabel overdriveFactorLabel;
        private FluidSingleKey overdriveSingleKey;
        private FluidLabel fluidLabel11;
        private FluidLabel vacuumLabel;
        private FluidSingleKey readVacuumSingleKey;
        private FluidLabel fluidLabelADC;

        /// <summary>
        /// Null unless Initialize found a TCController. It is tested before every board call in the
        /// screen.
        /// </summary>
        private TCController ctc;
        /// <summary>
        /// Built once in the constructor and appended to both temperature readouts, for example
        /// "23.5 " followed by the unit text.
        /// </summary>
        private string tempUnit;
        /// <summary>
        /// Written on the UI thread by the display buttons, ShowScreen and ExitButton_Click, and
        /// read by Board_MessageReceived on whatever thread raises MessageReceived.
        /// </summary>
        private TempControllerDisplayMode currentDisplayMode;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Takes no context, so nothing here may touch context or the board; that waits for
		/// Initialize.
		/// </summary>
		public ManualControlScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The designer leaves every radio button's Group and Value null, so groups and values
            // are attached here. This must run after InitializeComponent, which creates the
            // buttons.
            vacuumGroup = new FluidRadioGroup();
            VaccumOffRadioButton.Group = vacuumGroup;
            VaccumOnRadioButton.Group = vacuumGroup;
            VaccumOffRadioButton.Value = VacuumStates.Off;
            VaccumOnRadioButton.Value = VacuumStates.On;

            displayGroup = new FluidRadioGroup();
            nothingRadioButton.Group = displayGroup;
            directRadioButton.Group = displayGroup;
            simulatedRadioButton.Group = displayGroup;
            // These enum members are the same ones ShowScreen later assigns to displayGroup.Value.
            nothingRadioButton.Value = TempControllerDisplayMode.Nothing;
            directRadioButton.Value = TempControllerDisplayMode.Direct;
            simulatedRadioButton.Value = TempControllerDisplayMode.Simulated;

            // Power, heater and compensation all carry TempControllerPowerStates values, but each
            // has its own group, so a choice in one does not clear the others.
            powerGroup = new FluidRadioGroup();
            powerOnRadioButton.Group = powerGroup;
            powerOffRadioButton.Group = powerGroup;
            powerOnRadioButton.Value = TempControllerPowerStates.On;
            powerOffRadioButton.Value = TempControllerPowerStates.Off;

            modeGroup = new FluidRadioGroup();
            offRadioButton.Group = modeGroup;
            // The mode group uses TempControllerMode rather than a power-state enum, and the same
            // members are passed straight to SetTempControllerMode by the mode handlers.
            offRadioButton.Value = TempControllerMode.Off;
            fanOnlyRadioButton.Group = modeGroup;
            fanOnlyRadioButton.Value = TempControllerMode.FanOnly;
            fullRadioButton.Group = modeGroup;
            fullRadioButton.Value = TempControllerMode.Full;

            heaterGroup = new FluidRadioGroup();
            heaterOffRadioButton.Group = heaterGroup;
            heaterOffRadioButton.Value = TempControllerPowerStates.Off;
            heaterOnRadioButton.Group = heaterGroup;
            heaterOnRadioButton.Value = TempControllerPowerStates.On;

            compGroup = new FluidRadioGroup();
            compOffRadioButton.Group = compGroup;
            compOffRadioButton.Value = TempControllerPowerStates.Off;
            compOnRadioButton.Group = compGroup;
            compOnRadioButton.Value = TempControllerPowerStates.On;

            // Degrees Celsius with no SI prefix. The ramp and vacuum labels use their own fixed
            // unit text instead.
            tempUnit = UnitHelper.ToString(SIUnits.DEGREES_CELCIUS, SIPrefixes.NONE);
		}
        
        /// <summary>
        /// Runs before ShowScreen, since ShowScreen reads both ctc and context.
        /// </summary>
        public override void Initialize(AppContext context)
		{
			// The base call comes first so that context is set before QUAROTO is read from it.
			base.Initialize (context);

			// ctc stays null for any other controller type. Every ctc-guarded handler then does
			// nothing rather than failing.
			if (context.QUAROTO is TCController) {
				// Cast once here so the handlers can reach Board without repeating the type test.
				ctc = (TCController)context.QUAROTO;
			}
        }
    
        /// <summary>
        /// Sets up the screen for each visit: base first, then the board subscription and overdrive
        /// label, then the group resets and the ramp label.
        /// </summary>
        public override void ShowScreen()
        {
            base.ShowScreen();

            if (ctc != null) {
                // Subscribed on every show and removed in HideScreen. Removing this pairing would
                // stack a duplicate handler each time the screen is shown.
                ctc.Board.MessageReceived += new MessageReceivedEventHandler(Board_MessageReceived);
                // LastOverdriveFactor is shown with an "x" suffix, so a factor of 2 reads "2x".
                overdriveFactorLabel.Text = String.Format("{0}x", ctc.Board.LastOverdriveFactor);
            } else {
                overdriveFactorLabel.Text = "N/A";
            }

            // The screen does not read the hardware state back, so the groups are reset on each
            // show. Only the mode group is put on OFF; the others are set to UNKNOWN.
            powerGroup.Value = TempControllerPowerStates.Unknown;
            // This is the one group that gets a real selectable value; vacuum, power, heater and
            // compensation get Unknown. No button in those groups carries Unknown, so their value
            // matches none of the buttons.
            displayGroup.Value = TempControllerDisplayMode.Nothing;
            // Kept in step with displayGroup so incoming "rtd" messages are not formatted until a
            // display mode is chosen again.
            currentDisplayMode = TempControllerDisplayMode.Nothing;
            vacuumGroup.Value = VacuumStates.Unknown;
            modeGroup.Value = TempControllerMode.Off;
            compGroup.Value = TempControllerPowerStates.Unknown;
            heaterGroup.Value = TempControllerPowerStates.Unknown;

            // Read through the generic QUAROTO, so this label is filled even when ctc is null,
            // unlike the overdrive label.
            rampRateLabel.Text = String.Format("{0} C/s", context.QUAROTO.GetLastRampRate());
        }
        
        /// <summary>
        /// Refreshes values that the ramp-rate and overdrive editor screens may have changed while
        /// this screen was away.
        /// </summary>
        public override void UpdateScreen()
        {
            // Unlike ShowScreen, this does not touch the subscription or the radio groups, so
            // selections made before an editor screen opened are kept.
            base.UpdateScreen();
            if (ctc != null) {
                overdriveFactorLabel.Text = String.Format("{0}x", ctc.Board.LastOverdriveFactor);
            } else {
                overdriveFactorLabel.Text = "N/A";
            }
            rampRateLabel.Text = String.Format("{0} C/s", context.QUAROTO.GetLastRampRate());
        }
        
        /// <summary>
        /// Undoes ShowScreen's subscription before the base hide runs.
        /// </summary>
        public override void HideScreen()
        {
            if (ctc != null) {
                // A new delegate instance still removes the earlier one, because delegate equality
                // compares target and method.
                ctc.Board.MessageReceived -= new MessageReceivedEventHandler(Board_MessageReceived);
            }
            // The base hide runs last, after the board no longer calls into this screen.
            base.HideScreen();
        }
      
        /// <summary>
        /// Handles every board message but uses only "rtd". Parameters 1 to 4 must be
        /// DecimalParameter; index 0 is not shown.
        /// </summary>
        private void Board_MessageReceived(object sender, MessageEventArgs e)
        {
            // An ordinal, case-sensitive match; every other message name falls through with no
            // effect on the label.
            if (e.Message.Name == "rtd") {
                // A missing parameter or one of another type throws here (index out of range, or
                // null from "as"). The label then shows "[Invalid temperatures]" instead of
                // partial values.
                try {
					// Declared inside the try so each message gets its own variable, and the
					// anonymous method below captures that value.
					string msg = null;
					// currentDisplayMode is written by the UI click handlers and read here when
					// the message arrives. In NONE mode msg stays null.
					if (currentDisplayMode == TempControllerDisplayMode.Direct) {
						// With parameters 1 to 4 holding 25, 30, 1 and 2, this gives "Tc:25 Th:30
						// D:1 H:2". Parameter 0 is skipped in both formats.
						msg = String.Format("Tc:{0} Th:{1} D:{2} H:{3}", 
							(e.Message.Parameters[1] as DecimalParameter).Value, 
							(e.Message.Parameters[2] as DecimalParameter).Value,
							(e.Message.Parameters[3] as DecimalParameter).Value,
							(e.Message.Parameters[4] as DecimalParameter).Value);
					} else if (currentDisplayMode == TempControllerDisplayMode.Simulated) {
                        // The same four parameter positions are read as in Direct; only the
                        // captions differ.
                        msg = String.Format("Tc:{0} Tw:{1} Tj:{2} wd:{3}",
                            (e.Message.Parameters[1] as DecimalParameter).Value,
                            (e.Message.Parameters[2] as DecimalParameter).Value,
                            (e.Message.Parameters[3] as DecimalParameter).Value,
                            (e.Message.Parameters[4] as DecimalParameter).Value);
                    }
                    // The label is updated through BeginInvoke so the write runs on the control's
                    // thread, not the thread that raised MessageReceived.
                    this.BeginInvoke(new MethodInvoker(delegate { valuesLabel.Text = msg; }));
                } catch {
                    // Reached for any exception in the try block, including a cast that yields
                    // null followed by a read of .Value.
                    this.BeginInvoke(new MethodInvoker(delegate { valuesLabel.Text = "[Invalid temperatures]"; }));
                }
            }
        }
        
        /// <summary>
        /// Shutdown order is power off, display off, vacuum off, then force the unloaded state,
        /// then queue the exit. If any step throws, the later steps are skipped and
        /// ManualControlError is queued instead of ExitManualControl.
        /// </summary>
        private void ExitButton_Click(object sender, System.EventArgs e)
		{
			// The whole sequence shares one try, so a failure in SetPower leaves display, vacuum
			// and executor state untouched.
			try {
                // Power and display steps need the board, so they run only for a TCController.
                if (ctc != null) {
                    ctc.Board.SetPower(false);
                    // Same arguments as the "Nothing" display button.
                    ctc.Board.SetTempControllerDisplayMode(-1, 8);
                    // Reset only after the board accepted the display command. This matches what
                    // nothingRadioButton_Click does.
                    currentDisplayMode = TempControllerDisplayMode.Nothing;
                }
                // Not guarded by ctc, so the vacuum is switched off for any QUAROTO type.
                context.QUAROTO.SwitchVacuum(false);

                // The executor's state is forced before the exit event is queued, so the forced
                // state is already in place when the event is handled.
                context.Executor.ManualModeForceUnloadedState();
                // Queuing the event does not hide the screen here. HideScreen, and with it the
                // unsubscribe, runs when the executor switches screens.
                context.Executor.QueueEvent(GUIEvents.ExitManualControl);
			} catch (Exception ex) {
				// Exception, title and details are stored on the context before the error event is
				// queued. Every handler on this screen follows the same pattern.
				context.LastException = ex;
				context.LastErrorTitle = "Unable to exit manual mode";
				// Exception.ToString includes the exception type, message and stack trace, so the
				// details text carries all three.
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
			}
		}

        /// <summary>
        /// Reads once on demand. Live values come only through the "rtd" messages.
        /// </summary>
        private void ReadSingleKey_Click(object sender, System.EventArgs e)
        {
            try {
                // With ctc null the click does nothing, and both labels keep their previous text.
                if (ctc != null) {
                    decimal plateTemp, wellTemp, dTemp;
                    // Only the plate and well values are shown.
                    ctc.Board.ReadTemperatures(out plateTemp, out wellTemp, out dTemp);

                    // The plate value fills the label beside the "chuck" caption, and the well
                    // value the one beside "well".
                    chuckTempLabel.Text = String.Format("{0} {1}", plateTemp, tempUnit);
                    wellTempLabel.Text = String.Format("{0} {1}", wellTemp, tempUnit);
                }
            } catch (Exception ex) {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to read temperature";
                context.LastError = "Details of error:\n" + ex.ToString();
                context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        /// <summary>
        /// Only queues an event; the setpoint is edited on another screen.
        /// </summary>
        private void SetSingleKey_Click(object sender, System.EventArgs e)
        {
            // No try/catch here, so an exception from QueueEvent propagates out of the click
            // handler.
            context.Executor.QueueEvent(GUIEvents.EditManualTemp);
        }

        /// <summary>
        /// Not guarded by ctc, so vacuum works for any QUAROTO type.
        /// </summary>
        private void VaccumOnRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                // The call is synchronous, so the UI thread waits until SwitchVacuum returns or
                // throws.
                context.QUAROTO.SwitchVacuum(true);
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to turn vacuum on";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void VaccumOffRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                context.QUAROTO.SwitchVacuum(false);
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to turn vacuum off";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        /// <summary>
        /// The three display handlers differ only in the first argument to
        /// SetTempControllerDisplayMode (-1, 0 or 2) and the mode they record; the second argument
        /// is 8 in all of them.
        /// </summary>
        private void nothingRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    ctc.Board.SetTempControllerDisplayMode(-1, 8);
                }
                // Reached only if the board call did not throw. On failure the previous display
                // mode stays in effect for message formatting. When ctc is null, the mode still
                // changes.
                currentDisplayMode = TempControllerDisplayMode.Nothing;
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set display mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void directRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // If this throws, currentDisplayMode keeps its old value. Incoming "rtd"
                    // messages are then still formatted in the previous style.
                    ctc.Board.SetTempControllerDisplayMode(0, 8);
                }
                currentDisplayMode = TempControllerDisplayMode.Direct;
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set display mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void simulatedRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Same ordering as the other display handlers: the board call comes first,
                    // then the recorded mode.
                    ctc.Board.SetTempControllerDisplayMode(2, 8);
                }
                currentDisplayMode = TempControllerDisplayMode.Simulated;
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set display mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        /// <summary>
        /// Both board calls share one try, so if ReadADCCalibration fails after SetPower succeeds,
        /// the power stays on but an error is still queued.
        /// </summary>
        private void powerOnRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // The ADC calibration is read only after power-on succeeds. The out arguments
                    // come back as gain, then offset.
                    ctc.Board.SetPower(true);
                    int offset, gain;
                    ctc.Board.ReadADCCalibration(out gain, out offset);
                    // For example, a gain of 120 and an offset of -3 give "ADC: g=120  o=-3".
                    fluidLabelADC.Text = String.Format("ADC: g={0}  o={1}", gain, offset);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to turn power on";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void powerOffRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Only powers the board down; the display, mode and heater settings are not
                    // changed here.
                    ctc.Board.SetPower(false);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to turn power off";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void offRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Each mode handler passes the same enum member that its button carries as its
                    // group Value.
                    ctc.Board.SetTempControllerMode(TempControllerMode.Off);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set controller in off mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void fanOnlyRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    ctc.Board.SetTempControllerMode(TempControllerMode.FanOnly);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set controller in fan-only mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void fullRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    ctc.Board.SetTempControllerMode(TempControllerMode.Full);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to set controller in full mode";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void heaterOffRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Disabling the heater also drives the ring duty cycle to 0. Turning the
                    // heater back on does not restore a duty cycle.
                    ctc.Board.SetUseHeater(false);
                    // Skipped if SetUseHeater throws, since both calls share the try.
                    ctc.Board.SetHeaterRingDutyCycle(0);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to disable heater";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void heaterOnRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Only the use flag is set here; no duty cycle is sent to the board.
                    ctc.Board.SetUseHeater(true);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to enable heater";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void compOffRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // Compensation has no follow-up call, unlike the heater off path.
                    ctc.Board.SetUseCompensation(false);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to disable compensation";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void compOnRadioButton_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    ctc.Board.SetUseCompensation(true);
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to enable compensation";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        private void rampRateSingleKey_Click(object sender, System.EventArgs e)
        {
            // Like the overdrive key, this only queues an event. The label changes when
            // UpdateScreen runs again.
            context.Executor.QueueEvent(GUIEvents.EditManualRampRate);
        }

        private void overdriveSingleKey_Click(object sender, System.EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditManualOverdrive);
        }

        private void readVacuumSingleKey_Click(object sender, System.EventArgs e)
        {
            try {
                if (ctc != null) {
                    // The raw reading is rounded to 2 decimals before conversion.
                    decimal psi = Math.Round(ctc.Board.ReadVacuum(), 2);
                    // Gauge pressure relative to 14.7 psi, converted to kPa
                    const decimal kPaPerPsi = 6.894757293168361m;
                    // The result is clamped to the range -101.5 to 0 kPa. A reading of 4.7 gives
                    // 6.8948 × -10 = -68.9 kPa after rounding. A reading of 0 gives -101.35, shown
                    // as -101.4. A reading of 15 gives +2.07, clamped to 0.
                    decimal vkPa = Math.Max(-101.5m, Math.Min(0m, kPaPerPsi * (psi - 14.7m)));

                    // Rounded only for display; the unrounded clamped value is not stored.
                    vacuumLabel.Text = String.Format("{0} kPa", Math.Round(vkPa, 1));
                }
            } catch (Exception ex) {
                context.LastException = ex;
				context.LastErrorTitle = "Unable to read vacuum";
				context.LastError = "Details of error:\n" + ex.ToString();
				context.Executor.QueueEvent(GUIEvents.ManualControlError);
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// When disposing is false the call comes from the finalizer, so other managed objects
			// must not be touched.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base dispose always runs, whatever the value of disposing.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tempLabel = new MobileUI.FluidLabel();
            this.chuckTempLabel = new MobileUI.FluidLabel();
            this.ReadSingleKey = new MobileUI.FluidSingleKey();
            this.SetSingleKey = new MobileUI.FluidSingleKey();
            this.ExitButton = new MobileUI.FluidButton();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.VaccumOnRadioButton = new MobileUI.FluidRadioButton();
            this.VaccumOffRadioButton = new MobileUI.FluidRadioButton();
            this.wellTempLabel = new MobileUI.FluidLabel();
            this.fluidLabel2 = new MobileUI.FluidLabel();
            this.fluidLabel3 = new MobileUI.FluidLabel();
            this.fluidLabel4 = new MobileUI.FluidLabel();
            this.nothingRadioButton = new MobileUI.FluidRadioButton();
            this.directRadioButton = new MobileUI.FluidRadioButton();
            this.simulatedRadioButton = new MobileUI.FluidRadioButton();
            this.valuesLabel = new MobileUI.FluidLabel();
            this.fluidLabel5 = new MobileUI.FluidLabel();
            this.powerOnRadioButton = new MobileUI.FluidRadioButton();
            this.powerOffRadioButton = new MobileUI.FluidRadioButton();
            this.fluidLabel6 = new MobileUI.FluidLabel();
            this.offRadioButton = new MobileUI.FluidRadioButton();
            this.fanOnlyRadioButton = new MobileUI.FluidRadioButton();
            this.fullRadioButton = new MobileUI.FluidRadioButton();
            this.fluidLabel7 = new MobileUI.FluidLabel();
            this.heaterOffRadioButton = new MobileUI.FluidRadioButton();
            this.heaterOnRadioButton = new MobileUI.FluidRadioButton();
            this.fluidLabel8 = new MobileUI.FluidLabel();
            this.compOffRadioButton = new MobileUI.FluidRadioButton();
            this.compOnRadioButton = new MobileUI.FluidRadioButton();
            this.rampRateSingleKey = new MobileUI.FluidSingleKey();
            this.fluidLabel9 = new MobileUI.FluidLabel();
            this.rampRateLabel = new MobileUI.FluidLabel();
            this.fluidLabel10 = new MobileUI.FluidLabel();
            this.overdriveFactorLabel = new MobileUI.FluidLabel();
            this.overdriveSingleKey = new MobileUI.FluidSingleKey();
            this.fluidLabel11 = new MobileUI.FluidLabel();
            this.vacuumLabel = new MobileUI.FluidLabel();
            this.readVacuumSingleKey = new MobileUI.FluidSingleKey();
            this.fluidLabelADC = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // tempLabel
            // 
            this.tempLabel.BackColor = System.Drawing.Color.White;
            this.tempLabel.BackgroundImage = null;
            this.tempLabel.DisabledBackgroundImage = null;
            this.tempLabel.FitBackgroundImage = false;
            this.tempLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tempLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.tempLabel.IsError = false;
            this.tempLabel.Location = new System.Drawing.Point(3, 101);
            this.tempLabel.Name = "tempLabel";
            this.tempLabel.PressedBackgroundImage = null;
            this.tempLabel.Size = new System.Drawing.Size(124, 50);
            this.tempLabel.TabIndex = 0;
            this.tempLabel.Text = "Temperatures:";
            this.tempLabel.UseForeColor = false;
            this.tempLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // chuckTempLabel
            // 
            this.chuckTempLabel.BackColor = System.Drawing.Color.White;
            this.chuckTempLabel.BackgroundImage = null;
            this.chuckTempLabel.DisabledBackgroundImage = null;
            this.chuckTempLabel.FitBackgroundImage = false;
            this.chuckTempLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chuckTempLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.chuckTempLabel.IsError = false;
            this.chuckTempLabel.Location = new System.Drawing.Point(251, 114);
            this.chuckTempLabel.Name = "chuckTempLabel";
            this.chuckTempLabel.PressedBackgroundImage = null;
            this.chuckTempLabel.Size = new System.Drawing.Size(100, 30);
            this.chuckTempLabel.TabIndex = 1;
            this.chuckTempLabel.UseForeColor = false;
            this.chuckTempLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ReadSingleKey
            // 
            this.ReadSingleKey.Location = new System.Drawing.Point(386, 86);
            this.ReadSingleKey.Name = "ReadSingleKey";
            this.ReadSingleKey.Size = new System.Drawing.Size(80, 45);
            this.ReadSingleKey.TabIndex = 2;
            this.ReadSingleKey.Text = "read";
            this.ReadSingleKey.Click += new System.EventHandler(this.ReadSingleKey_Click);
            // 
            // SetSingleKey
            // 
            this.SetSingleKey.Location = new System.Drawing.Point(503, 86);
            this.SetSingleKey.Name = "SetSingleKey";
            this.SetSingleKey.Size = new System.Drawing.Size(80, 45);
            this.SetSingleKey.TabIndex = 3;
            this.SetSingleKey.Text = "set";
            this.SetSingleKey.Click += new System.EventHandler(this.SetSingleKey_Click);
            // 
            // ExitButton
            // 
            this.ExitButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExitButton.Location = new System.Drawing.Point(342, 390);
            this.ExitButton.MultiLines = false;
            this.ExitButton.Name = "ExitButton";
            this.ExitButton.Size = new System.Drawing.Size(295, 87);
            this.ExitButton.TabIndex = 4;
            this.ExitButton.Text = "Exit Manual Mode";
            this.ExitButton.Click += new System.EventHandler(this.ExitButton_Click);
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.BackgroundImage = null;
            this.fluidLabel1.DisabledBackgroundImage = null;
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(141, 114);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = null;
            this.fluidLabel1.Size = new System.Drawing.Size(90, 30);
            this.fluidLabel1.TabIndex = 5;
            this.fluidLabel1.Text = "chuck";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // VaccumOnRadioButton
            // 
            this.VaccumOnRadioButton.BackColor = System.Drawing.Color.White;
            this.VaccumOnRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VaccumOnRadioButton.Group = null;
            this.VaccumOnRadioButton.IsChecked = false;
            this.VaccumOnRadioButton.Location = new System.Drawing.Point(97, 3);
            this.VaccumOnRadioButton.Name = "VaccumOnRadioButton";
            this.VaccumOnRadioButton.Size = new System.Drawing.Size(81, 50);
            this.VaccumOnRadioButton.TabIndex = 6;
            this.VaccumOnRadioButton.Text = "ON";
            this.VaccumOnRadioButton.Value = null;
            this.VaccumOnRadioButton.Click += new System.EventHandler(this.VaccumOnRadioButton_Click);
            // 
            // VaccumOffRadioButton
            // 
            this.VaccumOffRadioButton.BackColor = System.Drawing.Color.White;
            this.VaccumOffRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VaccumOffRadioButton.Group = null;
            this.VaccumOffRadioButton.IsChecked = true;
            this.VaccumOffRadioButton.Location = new System.Drawing.Point(184, 3);
            this.VaccumOffRadioButton.Name = "VaccumOffRadioButton";
            this.VaccumOffRadioButton.Size = new System.Drawing.Size(89, 50);
            this.VaccumOffRadioButton.TabIndex = 7;
            this.VaccumOffRadioButton.Text = "OFF";
            this.VaccumOffRadioButton.Value = null;
            this.VaccumOffRadioButton.Click += new System.EventHandler(this.VaccumOffRadioButton_Click);
            // 
            // wellTempLabel
            // 
            this.wellTempLabel.BackColor = System.Drawing.Color.White;
            this.wellTempLabel.BackgroundImage = null;
            this.wellTempLabel.DisabledBackgroundImage = null;
            this.wellTempLabel.FitBackgroundImage = false;
            this.wellTempLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wellTempLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.wellTempLabel.IsError = false;
            this.wellTempLabel.Location = new System.Drawing.Point(251, 150);
            this.wellTempLabel.Name = "wellTempLabel";
            this.wellTempLabel.PressedBackgroundImage = null;
            this.wellTempLabel.Size = new System.Drawing.Size(100, 31);
            this.wellTempLabel.TabIndex = 1;
            this.wellTempLabel.UseForeColor = false;
            this.wellTempLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.BackgroundImage = null;
            this.fluidLabel2.DisabledBackgroundImage = null;
            this.fluidLabel2.FitBackgroundImage = false;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel2.IsError = false;
            this.fluidLabel2.Location = new System.Drawing.Point(141, 150);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.PressedBackgroundImage = null;
            this.fluidLabel2.Size = new System.Drawing.Size(90, 31);
            this.fluidLabel2.TabIndex = 5;
            this.fluidLabel2.Text = "well";
            this.fluidLabel2.UseForeColor = false;
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel3
            // 
            this.fluidLabel3.BackColor = System.Drawing.Color.White;
            this.fluidLabel3.BackgroundImage = null;
            this.fluidLabel3.DisabledBackgroundImage = null;
            this.fluidLabel3.FitBackgroundImage = false;
            this.fluidLabel3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel3.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel3.IsError = false;
            this.fluidLabel3.Location = new System.Drawing.Point(3, 3);
            this.fluidLabel3.Name = "fluidLabel3";
            this.fluidLabel3.PressedBackgroundImage = null;
            this.fluidLabel3.Size = new System.Drawing.Size(88, 50);
            this.fluidLabel3.TabIndex = 0;
            this.fluidLabel3.Text = "Vacuum:";
            this.fluidLabel3.UseForeColor = false;
            this.fluidLabel3.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel4
            // 
            this.fluidLabel4.BackColor = System.Drawing.Color.White;
            this.fluidLabel4.BackgroundImage = null;
            this.fluidLabel4.DisabledBackgroundImage = null;
            this.fluidLabel4.FitBackgroundImage = false;
            this.fluidLabel4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel4.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel4.IsError = false;
            this.fluidLabel4.Location = new System.Drawing.Point(3, 188);
            this.fluidLabel4.Name = "fluidLabel4";
            this.fluidLabel4.PressedBackgroundImage = null;
            this.fluidLabel4.Size = new System.Drawing.Size(99, 50);
            this.fluidLabel4.TabIndex = 0;
            this.fluidLabel4.Text = "Display:";
            this.fluidLabel4.UseForeColor = false;
            this.fluidLabel4.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // nothingRadioButton
            // 
            this.nothingRadioButton.BackColor = System.Drawing.Color.White;
            this.nothingRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nothingRadioButton.Group = null;
            this.nothingRadioButton.IsChecked = true;
            this.nothingRadioButton.Location = new System.Drawing.Point(125, 188);
            this.nothingRadioButton.Name = "nothingRadioButton";
            this.nothingRadioButton.Size = new System.Drawing.Size(113, 50);
            this.nothingRadioButton.TabIndex = 6;
            this.nothingRadioButton.Text = "Nothing";
            this.nothingRadioButton.Value = null;
            this.nothingRadioButton.Click += new System.EventHandler(this.nothingRadioButton_Click);
            // 
            // directRadioButton
            // 
            this.directRadioButton.BackColor = System.Drawing.Color.White;
            this.directRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.directRadioButton.Group = null;
            this.directRadioButton.IsChecked = false;
            this.directRadioButton.Location = new System.Drawing.Point(254, 188);
            this.directRadioButton.Name = "directRadioButton";
            this.directRadioButton.Size = new System.Drawing.Size(168, 50);
            this.directRadioButton.TabIndex = 7;
            this.directRadioButton.Text = "Direct values";
            this.directRadioButton.Value = null;
            this.directRadioButton.Click += new System.EventHandler(this.directRadioButton_Click);
            // 
            // simulatedRadioButton
            // 
            this.simulatedRadioButton.BackColor = System.Drawing.Color.White;
            this.simulatedRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.simulatedRadioButton.Group = null;
            this.simulatedRadioButton.IsChecked = false;
            this.simulatedRadioButton.Location = new System.Drawing.Point(438, 188);
            this.simulatedRadioButton.Name = "simulatedRadioButton";
            this.simulatedRadioButton.Size = new System.Drawing.Size(199, 50);
            this.simulatedRadioButton.TabIndex = 7;
            this.simulatedRadioButton.Text = "Simulated values";
            this.simulatedRadioButton.Value = null;
            this.simulatedRadioButton.Click += new System.EventHandler(this.simulatedRadioButton_Click);
            // 
            // valuesLabel
            // 
            this.valuesLabel.BackColor = System.Drawing.Color.White;
            this.valuesLabel.BackgroundImage = null;
            this.valuesLabel.DisabledBackgroundImage = null;
            this.valuesLabel.FitBackgroundImage = false;
            this.valuesLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.valuesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.valuesLabel.IsError = false;
            this.valuesLabel.Location = new System.Drawing.Point(3, 242);
            this.valuesLabel.Name = "valuesLabel";
            this.valuesLabel.PressedBackgroundImage = null;
            this.valuesLabel.Size = new System.Drawing.Size(397, 35);
            this.valuesLabel.TabIndex = 0;
            this.valuesLabel.Text = "[empty]";
            this.valuesLabel.UseForeColor = false;
            this.valuesLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel5
            // 
            this.fluidLabel5.BackColor = System.Drawing.Color.White;
            this.fluidLabel5.BackgroundImage = null;
            this.fluidLabel5.DisabledBackgroundImage = null;
            this.fluidLabel5.FitBackgroundImage = false;
            this.fluidLabel5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel5.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel5.IsError = false;
            this.fluidLabel5.Location = new System.Drawing.Point(318, 3);
            this.fluidLabel5.Name = "fluidLabel5";
            this.fluidLabel5.PressedBackgroundImage = null;
            this.fluidLabel5.Size = new System.Drawing.Size(114, 50);
            this.fluidLabel5.TabIndex = 0;
            this.fluidLabel5.Text = "TEC Power:";
            this.fluidLabel5.UseForeColor = false;
            this.fluidLabel5.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // powerOnRadioButton
            // 
            this.powerOnRadioButton.BackColor = System.Drawing.Color.White;
            this.powerOnRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.powerOnRadioButton.Group = null;
            this.powerOnRadioButton.IsChecked = false;
            this.powerOnRadioButton.Location = new System.Drawing.Point(438, 3);
            this.powerOnRadioButton.Name = "powerOnRadioButton";
            this.powerOnRadioButton.Size = new System.Drawing.Size(81, 50);
            this.powerOnRadioButton.TabIndex = 6;
            this.powerOnRadioButton.Text = "ON";
            this.powerOnRadioButton.Value = null;
            this.powerOnRadioButton.Click += new System.EventHandler(this.powerOnRadioButton_Click);
            // 
            // powerOffRadioButton
            // 
            this.powerOffRadioButton.BackColor = System.Drawing.Color.White;
            this.powerOffRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.powerOffRadioButton.Group = null;
            this.powerOffRadioButton.IsChecked = true;
            this.powerOffRadioButton.Location = new System.Drawing.Point(525, 3);
            this.powerOffRadioButton.Name = "powerOffRadioButton";
            this.powerOffRadioButton.Size = new System.Drawing.Size(89, 50);
            this.powerOffRadioButton.TabIndex = 7;
            this.powerOffRadioButton.Text = "OFF";
            this.powerOffRadioButton.Value = null;
            this.powerOffRadioButton.Click += new System.EventHandler(this.powerOffRadioButton_Click);
            // 
            // fluidLabel6
            // 
            this.fluidLabel6.BackColor = System.Drawing.Color.White;
            this.fluidLabel6.BackgroundImage = null;
            this.fluidLabel6.DisabledBackgroundImage = null;
            this.fluidLabel6.FitBackgroundImage = false;
            this.fluidLabel6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel6.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel6.IsError = false;
            this.fluidLabel6.Location = new System.Drawing.Point(3, 283);
            this.fluidLabel6.Name = "fluidLabel6";
            this.fluidLabel6.PressedBackgroundImage = null;
            this.fluidLabel6.Size = new System.Drawing.Size(99, 36);
            this.fluidLabel6.TabIndex = 0;
            this.fluidLabel6.Text = "Mode:";
            this.fluidLabel6.UseForeColor = false;
            this.fluidLabel6.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // offRadioButton
            // 
            this.offRadioButton.BackColor = System.Drawing.Color.White;
            this.offRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.offRadioButton.Group = null;
            this.offRadioButton.IsChecked = true;
            this.offRadioButton.Location = new System.Drawing.Point(125, 283);
            this.offRadioButton.Name = "offRadioButton";
            this.offRadioButton.Size = new System.Drawing.Size(92, 36);
            this.offRadioButton.TabIndex = 6;
            this.offRadioButton.Text = "Off";
            this.offRadioButton.Value = null;
            this.offRadioButton.Click += new System.EventHandler(this.offRadioButton_Click);
            // 
            // fanOnlyRadioButton
            // 
            this.fanOnlyRadioButton.BackColor = System.Drawing.Color.White;
            this.fanOnlyRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fanOnlyRadioButton.Group = null;
            this.fanOnlyRadioButton.IsChecked = false;
            this.fanOnlyRadioButton.Location = new System.Drawing.Point(223, 283);
            this.fanOnlyRadioButton.Name = "fanOnlyRadioButton";
            this.fanOnlyRadioButton.Size = new System.Drawing.Size(124, 36);
            this.fanOnlyRadioButton.TabIndex = 7;
            this.fanOnlyRadioButton.Text = "Fan Only";
            this.fanOnlyRadioButton.Value = null;
            this.fanOnlyRadioButton.Click += new System.EventHandler(this.fanOnlyRadioButton_Click);
            // 
            // fullRadioButton
            // 
            this.fullRadioButton.BackColor = System.Drawing.Color.White;
            this.fullRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fullRadioButton.Group = null;
            this.fullRadioButton.IsChecked = false;
            this.fullRadioButton.Location = new System.Drawing.Point(353, 283);
            this.fullRadioButton.Name = "fullRadioButton";
            this.fullRadioButton.Size = new System.Drawing.Size(100, 36);
            this.fullRadioButton.TabIndex = 7;
            this.fullRadioButton.Text = "Full";
            this.fullRadioButton.Value = null;
            this.fullRadioButton.Click += new System.EventHandler(this.fullRadioButton_Click);
            // 
            // fluidLabel7
            // 
            this.fluidLabel7.BackColor = System.Drawing.Color.White;
            this.fluidLabel7.BackgroundImage = null;
            this.fluidLabel7.DisabledBackgroundImage = null;
            this.fluidLabel7.FitBackgroundImage = false;
            this.fluidLabel7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel7.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel7.IsError = false;
            this.fluidLabel7.Location = new System.Drawing.Point(3, 336);
            this.fluidLabel7.Name = "fluidLabel7";
            this.fluidLabel7.PressedBackgroundImage = null;
            this.fluidLabel7.Size = new System.Drawing.Size(99, 41);
            this.fluidLabel7.TabIndex = 0;
            this.fluidLabel7.Text = "Heater:";
            this.fluidLabel7.UseForeColor = false;
            this.fluidLabel7.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // heaterOffRadioButton
            // 
            this.heaterOffRadioButton.BackColor = System.Drawing.Color.White;
            this.heaterOffRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.heaterOffRadioButton.Group = null;
            this.heaterOffRadioButton.IsChecked = true;
            this.heaterOffRadioButton.Location = new System.Drawing.Point(125, 336);
            this.heaterOffRadioButton.Name = "heaterOffRadioButton";
            this.heaterOffRadioButton.Size = new System.Drawing.Size(92, 41);
            this.heaterOffRadioButton.TabIndex = 6;
            this.heaterOffRadioButton.Text = "Off";
            this.heaterOffRadioButton.Value = null;
            this.heaterOffRadioButton.Click += new System.EventHandler(this.heaterOffRadioButton_Click);
            // 
            // heaterOnRadioButton
            // 
            this.heaterOnRadioButton.BackColor = System.Drawing.Color.White;
            this.heaterOnRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.heaterOnRadioButton.Group = null;
            this.heaterOnRadioButton.IsChecked = false;
            this.heaterOnRadioButton.Location = new System.Drawing.Point(223, 336);
            this.heaterOnRadioButton.Name = "heaterOnRadioButton";
            this.heaterOnRadioButton.Size = new System.Drawing.Size(76, 41);
            this.heaterOnRadioButton.TabIndex = 7;
            this.heaterOnRadioButton.Text = "On";
            this.heaterOnRadioButton.Value = null;
            this.heaterOnRadioButton.Click += new System.EventHandler(this.heaterOnRadioButton_Click);
            // 
            // fluidLabel8
            // 
            this.fluidLabel8.BackColor = System.Drawing.Color.White;
            this.fluidLabel8.BackgroundImage = null;
            this.fluidLabel8.DisabledBackgroundImage = null;
            this.fluidLabel8.FitBackgroundImage = false;
            this.fluidLabel8.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel8.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel8.IsError = false;
            this.fluidLabel8.Location = new System.Drawing.Point(305, 336);
            this.fluidLabel8.Name = "fluidLabel8";
            this.fluidLabel8.PressedBackgroundImage = null;
            this.fluidLabel8.Size = new System.Drawing.Size(140, 41);
            this.fluidLabel8.TabIndex = 0;
            this.fluidLabel8.Text = "Compensation:";
            this.fluidLabel8.UseForeColor = false;
            this.fluidLabel8.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // compOffRadioButton
            // 
            this.compOffRadioButton.BackColor = System.Drawing.Color.White;
            this.compOffRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.compOffRadioButton.Group = null;
            this.compOffRadioButton.IsChecked = true;
            this.compOffRadioButton.Location = new System.Drawing.Point(451, 336);
            this.compOffRadioButton.Name = "compOffRadioButton";
            this.compOffRadioButton.Size = new System.Drawing.Size(92, 41);
            this.compOffRadioButton.TabIndex = 6;
            this.compOffRadioButton.Text = "Off";
            this.compOffRadioButton.Value = null;
            this.compOffRadioButton.Click += new System.EventHandler(this.compOffRadioButton_Click);
            // 
            // compOnRadioButton
            // 
            this.compOnRadioButton.BackColor = System.Drawing.Color.White;
            this.compOnRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.compOnRadioButton.Group = null;
            this.compOnRadioButton.IsChecked = false;
            this.compOnRadioButton.Location = new System.Drawing.Point(549, 336);
            this.compOnRadioButton.Name = "compOnRadioButton";
            this.compOnRadioButton.Size = new System.Drawing.Size(88, 41);
            this.compOnRadioButton.TabIndex = 7;
            this.compOnRadioButton.Text = "On";
            this.compOnRadioButton.Value = null;
            this.compOnRadioButton.Click += new System.EventHandler(this.compOnRadioButton_Click);
            // 
            // rampRateSingleKey
            // 
            this.rampRateSingleKey.Location = new System.Drawing.Point(542, 135);
            this.rampRateSingleKey.Name = "rampRateSingleKey";
            this.rampRateSingleKey.Size = new System.Drawing.Size(80, 45);
            this.rampRateSingleKey.TabIndex = 3;
            this.rampRateSingleKey.Text = "set";
            this.rampRateSingleKey.Click += new System.EventHandler(this.rampRateSingleKey_Click);
            // 
            // fluidLabel9
            // 
            this.fluidLabel9.BackColor = System.Drawing.Color.White;
            this.fluidLabel9.BackgroundImage = null;
            this.fluidLabel9.DisabledBackgroundImage = null;
            this.fluidLabel9.FitBackgroundImage = false;
            this.fluidLabel9.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel9.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel9.IsError = false;
            this.fluidLabel9.Location = new System.Drawing.Point(403, 135);
            this.fluidLabel9.Name = "fluidLabel9";
            this.fluidLabel9.PressedBackgroundImage = null;
            this.fluidLabel9.Size = new System.Drawing.Size(63, 45);
            this.fluidLabel9.TabIndex = 0;
            this.fluidLabel9.Text = "Ramp:";
            this.fluidLabel9.UseForeColor = false;
            this.fluidLabel9.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // rampRateLabel
            // 
            this.rampRateLabel.BackColor = System.Drawing.Color.White;
            this.rampRateLabel.BackgroundImage = null;
            this.rampRateLabel.DisabledBackgroundImage = null;
            this.rampRateLabel.FitBackgroundImage = false;
            this.rampRateLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rampRateLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.rampRateLabel.IsError = false;
            this.rampRateLabel.Location = new System.Drawing.Point(472, 135);
            this.rampRateLabel.Name = "rampRateLabel";
            this.rampRateLabel.PressedBackgroundImage = null;
            this.rampRateLabel.Size = new System.Drawing.Size(64, 45);
            this.rampRateLabel.TabIndex = 0;
            this.rampRateLabel.Text = "3 C/s";
            this.rampRateLabel.UseForeColor = false;
            this.rampRateLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel10
            // 
            this.fluidLabel10.BackColor = System.Drawing.Color.White;
            this.fluidLabel10.BackgroundImage = null;
            this.fluidLabel10.DisabledBackgroundImage = null;
            this.fluidLabel10.FitBackgroundImage = false;
            this.fluidLabel10.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel10.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel10.IsError = false;
            this.fluidLabel10.Location = new System.Drawing.Point(3, 408);
            this.fluidLabel10.Name = "fluidLabel10";
            this.fluidLabel10.PressedBackgroundImage = null;
            this.fluidLabel10.Size = new System.Drawing.Size(114, 45);
            this.fluidLabel10.TabIndex = 0;
            this.fluidLabel10.Text = "Overdrive:";
            this.fluidLabel10.UseForeColor = false;
            this.fluidLabel10.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // overdriveFactorLabel
            // 
            this.overdriveFactorLabel.BackColor = System.Drawing.Color.White;
            this.overdriveFactorLabel.BackgroundImage = null;
            this.overdriveFactorLabel.DisabledBackgroundImage = null;
            this.overdriveFactorLabel.FitBackgroundImage = false;
            this.overdriveFactorLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.overdriveFactorLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.overdriveFactorLabel.IsError = false;
            this.overdriveFactorLabel.Location = new System.Drawing.Point(134, 408);
            this.overdriveFactorLabel.Name = "overdriveFactorLabel";
            this.overdriveFactorLabel.PressedBackgroundImage = null;
            this.overdriveFactorLabel.Size = new System.Drawing.Size(57, 45);
            this.overdriveFactorLabel.TabIndex = 0;
            this.overdriveFactorLabel.Text = "1x";
            this.overdriveFactorLabel.UseForeColor = false;
            this.overdriveFactorLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // overdriveSingleKey
            // 
            this.overdriveSingleKey.Location = new System.Drawing.Point(219, 408);
            this.overdriveSingleKey.Name = "overdriveSingleKey";
            this.overdriveSingleKey.Size = new System.Drawing.Size(80, 45);
            this.overdriveSingleKey.TabIndex = 3;
            this.overdriveSingleKey.Text = "set";
            this.overdriveSingleKey.Click += new System.EventHandler(this.overdriveSingleKey_Click);
            // 
            // fluidLabel11
            // 
            this.fluidLabel11.BackColor = System.Drawing.Color.White;
            this.fluidLabel11.BackgroundImage = null;
            this.fluidLabel11.DisabledBackgroundImage = null;
            this.fluidLabel11.FitBackgroundImage = false;
            this.fluidLabel11.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabel11.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel11.IsError = false;
            this.fluidLabel11.Location = new System.Drawing.Point(3, 59);
            this.fluidLabel11.Name = "fluidLabel11";
            this.fluidLabel11.PressedBackgroundImage = null;
            this.fluidLabel11.Size = new System.Drawing.Size(78, 25);
            this.fluidLabel11.TabIndex = 5;
            this.fluidLabel11.Text = "Level:";
            this.fluidLabel11.UseForeColor = false;
            this.fluidLabel11.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // vacuumLabel
            // 
            this.vacuumLabel.BackColor = System.Drawing.Color.White;
            this.vacuumLabel.BackgroundImage = null;
            this.vacuumLabel.DisabledBackgroundImage = null;
            this.vacuumLabel.FitBackgroundImage = false;
            this.vacuumLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vacuumLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.vacuumLabel.IsError = false;
            this.vacuumLabel.Location = new System.Drawing.Point(87, 59);
            this.vacuumLabel.Name = "vacuumLabel";
            this.vacuumLabel.PressedBackgroundImage = null;
            this.vacuumLabel.Size = new System.Drawing.Size(100, 30);
            this.vacuumLabel.TabIndex = 1;
            this.vacuumLabel.UseForeColor = false;
            this.vacuumLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // readVacuumSingleKey
            // 
            this.readVacuumSingleKey.Location = new System.Drawing.Point(193, 57);
            this.readVacuumSingleKey.Name = "readVacuumSingleKey";
            this.readVacuumSingleKey.Size = new System.Drawing.Size(80, 45);
            this.readVacuumSingleKey.TabIndex = 2;
            this.readVacuumSingleKey.Text = "read";
            this.readVacuumSingleKey.Click += new System.EventHandler(this.readVacuumSingleKey_Click);
            // 
            // fluidLabelADC
            // 
            this.fluidLabelADC.BackColor = System.Drawing.Color.White;
            this.fluidLabelADC.BackgroundImage = null;
            this.fluidLabelADC.DisabledBackgroundImage = null;
            this.fluidLabelADC.FitBackgroundImage = false;
            this.fluidLabelADC.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fluidLabelADC.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabelADC.IsError = false;
            this.fluidLabelADC.Location = new System.Drawing.Point(318, 57);
            this.fluidLabelADC.Name = "fluidLabelADC";
            this.fluidLabelADC.PressedBackgroundImage = null;
            this.fluidLabelADC.Size = new System.Drawing.Size(319, 20);
            this.fluidLabelADC.TabIndex = 8;
            this.fluidLabelADC.Text = "ADC:";
            this.fluidLabelADC.UseForeColor = false;
            this.fluidLabelADC.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ManualControlScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fluidLabelADC);
            this.Controls.Add(this.fullRadioButton);
            this.Controls.Add(this.simulatedRadioButton);
            this.Controls.Add(this.compOnRadioButton);
            this.Controls.Add(this.heaterOnRadioButton);
            this.Controls.Add(this.fanOnlyRadioButton);
            this.Controls.Add(this.directRadioButton);
            this.Controls.Add(this.powerOffRadioButton);
            this.Controls.Add(this.VaccumOffRadioButton);
            this.Controls.Add(this.compOffRadioButton);
            this.Controls.Add(this.heaterOffRadioButton);
            this.Controls.Add(this.offRadioButton);
            this.Controls.Add(this.nothingRadioButton);
            this.Controls.Add(this.powerOnRadioButton);
            this.Controls.Add(this.VaccumOnRadioButton);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.fluidLabel11);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.ExitButton);
            this.Controls.Add(this.overdriveSingleKey);
            this.Controls.Add(this.rampRateSingleKey);
            this.Controls.Add(this.SetSingleKey);
            this.Controls.Add(this.readVacuumSingleKey);
            this.Controls.Add(this.ReadSingleKey);
            this.Controls.Add(this.wellTempLabel);
            this.Controls.Add(this.vacuumLabel);
            this.Controls.Add(this.chuckTempLabel);
            this.Controls.Add(this.valuesLabel);
            this.Controls.Add(this.fluidLabel5);
            this.Controls.Add(this.fluidLabel8);
            this.Controls.Add(this.fluidLabel7);
            this.Controls.Add(this.fluidLabel6);
            this.Controls.Add(this.fluidLabel4);
            this.Controls.Add(this.fluidLabel3);
            this.Controls.Add(this.overdriveFactorLabel);
            this.Controls.Add(this.rampRateLabel);
            this.Controls.Add(this.fluidLabel10);
            this.Controls.Add(this.fluidLabel9);
            this.Controls.Add(this.tempLabel);
            this.Name = "ManualControlScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

		}
		#endregion
        #endregion
    }
}
