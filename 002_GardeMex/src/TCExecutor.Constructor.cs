/*
 * Builds the executor that joins the thermal-cycling environment, the GUI and the group slave
 * environment, each registered in AppContext, into one set of state machines. The constructor
 * registers itself and the three environments in the context, builds and wires states and events,
 * then adds the state machines to StateMachines. ExecuteSlaveCommand turns remote command strings
 * into GUI events only when the GUI is on the matching screen. BuildSlavesError and
 * AreLoadedChipsIncompatible build text and a yes/no check from the master's and slaves' records.
 */
using System;
using System.Collections.Generic;
using System.Text;
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// Streamlined state machine
    /// </summary>
    public partial class TCExecutor : AsynchronousExecutor
    {
        /// <summary>
        /// One line per entry: the master first when includeMaster is set, using CurrentSlaveStatus
        /// and context.LastError, then each slave. Absent slaves get only a "not present anymore"
        /// line; blank names show as "[No name]" and blank errors as "unspecified error".
        /// </summary>
        string BuildSlavesError(List<SlaveTC> list, bool includeMaster)
        {
            StringBuilder res = new StringBuilder();
            if (includeMaster)
            {
                if (CurrentSlaveStatus == SlaveStatus.MajorError)
                {
                    res.Append(String.Format("Master - Major error - {0}\n", context.LastError));
                }
                else
                {
                    res.Append(String.Format("Master - {0}\n", String.IsNullOrEmpty(context.LastError) ? "unspecified error" : context.LastError));
                }
            }
            foreach (SlaveTC slave in list)
            {
                if (!slave.IsPresent)
                {
                    res.Append(String.Format("{0} is not present anymore\n", String.IsNullOrEmpty(slave.Name) ? "[No name]" : slave.Name));
                    continue;
                }
                if (slave.Status == SlaveStatus.MajorError)
                {
                    res.Append(String.Format("{0} - Major error - {1}\n", String.IsNullOrEmpty(slave.Name) ? "[No name]" : slave.Name, slave.LastError));
                }
                else
                {
                    res.Append(String.Format("{0} - {1}\n", String.IsNullOrEmpty(slave.Name) ? "[No name]" : slave.Name, String.IsNullOrEmpty(slave.LastError) ? "unspecified error" : slave.LastError));
                }
            }
            return res.ToString();
        }

        /// <summary>
        /// True when two ten-character barcodes of the master and the locked slaves differ in their
        /// first three characters; other barcodes take no part.
        /// </summary>
        bool AreLoadedChipsIncompatible()
        {
            // The master's own barcode comes first, then only slaves with RequestLock set.
            List<string> barcodes = new List<string>();
            barcodes.Add(context.CurrentBarcode);
            foreach (SlaveTC slave in context.groupMaster.Slaves)
            {
                if (slave.RequestLock)
                    barcodes.Add(slave.ChipBarcode);
            }
            string firstChipGroup = null;
            foreach (string barcode in barcodes)
            {
                // "ABC0000001" and "ABC0000002" share "ABC" and give false; adding a locked slave
                // with "XYZ0000003" returns true as soon as that barcode is reached.
                if (barcode != null && barcode.Length == 10)
                {
                    if (firstChipGroup == null)
                        firstChipGroup = barcode.Substring(0, 3);
                    else if (firstChipGroup != barcode.Substring(0, 3))
                        return true;
                }
            }
            return false;
        }

        public void ExecuteSlaveCommand(string command)
        {
            // Unknown commands, and commands that arrive while the GUI is on another screen, are
            // ignored without error.
            if (command == "RunLoadingProtocol")
            {
                if (currentActiveStates[gui] == experimentScreen)
                {
                    QueueEvent(GUIEvents.ProtocolSelected);
                }
                return;
            }
            if (command == "RunParsingProtocol")
            {
                if (currentActiveStates[gui] == runProtocolConfirmScreen)
                {
                    QueueEvent(GUIEvents.ParseProtocol);
                }
                return;
            }
            if (command == "GotoUnloadedScreen")
            {
                if (currentActiveStates[gui] == startupUnloadedScreen)
                {
                    QueueEvent(GUIEvents.StartOperation);
                }
                return;
            }
        }

        public TCExecutor(AppContext context)
        {
            this.context = context;
            // Set before the environments are constructed, so anything reading context.Executor
            // from then on gets this instance.
            context.Executor = this;
            env = new TCController(context);
            guiEnv = new GUI(context);
            slaveEnv = new SlaveEnvironment();
            context.GUI = guiEnv;
            context.QUAROTO = env;
            context.SlaveEnv = slaveEnv;

            Environment = env;
            AddEnvironment(guiEnv);
            AddEnvironment(slaveEnv);

            // All three environments report unhandled exceptions through the same handler.
            env.UnhandledEnvironmentException += env_UnhandledEnvironmentException;
            guiEnv.UnhandledEnvironmentException += env_UnhandledEnvironmentException;
            slaveEnv.UnhandledEnvironmentException += env_UnhandledEnvironmentException;

            BuildTCStates();
            BuildGUIStates();
            BuildTCEvents();
            BuildGUIEvents();
            WireTC();
            WireGUI();
            WireGroupModeGUI();

            StateMachines.Add(progressTimer);
            StateMachines.Add(monitorTimer);
            StateMachines.Add(setTemperatureTimerWatchdog);
            StateMachines.Add(gui);
            StateMachines.Add(monitor);
            StateMachines.Add(progressMonitor);
            StateMachines.Add(tc);
            StateMachines.Add(groupMode);
        }

        void env_UnhandledEnvironmentException(object sender, UnhandledEnvironmentExceptionArgs e)
        {
            // Whichever environment failed, the thermal-cycling environment records the exception
            // and appends MajorError, and the executor also queues MajorError itself.
            env.HandleException("There was a totally unexpected error", e.Exception);
            QueueEvent(TCEvents.MajorError);
        }
    }
}
