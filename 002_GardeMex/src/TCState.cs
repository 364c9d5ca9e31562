/*
 * A serializable snapshot of protocol progress: the protocol file, the current instruction, the
 * last set-temperature instruction, the record time and the hold state.
 */
using System;

namespace GardeMex
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write the derived instruction types that are stored in the
    /// base-typed CurrentInstruction field.
    /// </summary>
    [Serializable, System.Xml.Serialization.XmlInclude(typeof(SetTemperatureInstruction)), System.Xml.Serialization.XmlInclude(typeof(WaitInstruction))]
    public class TCState
    {
        public String CurrentProtocolFile;
        public BioMarkInstruction CurrentInstruction;
        public SetTemperatureInstruction LastSetTemperatureInstruction;
        public DateTime RecordTime;
        public bool WasHolding;
        public double HoldingTemperature;

        public TCState()
        {
            CurrentProtocolFile = null;
            CurrentInstruction = null;
            LastSetTemperatureInstruction = null;
        }
    }
}
