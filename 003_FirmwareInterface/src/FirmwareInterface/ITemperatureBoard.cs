/*
 * Contract for a temperature board that opens and closes, reads timestamped temperatures on demand
 * or raises them as events, loads its configuration and takes a time reference.
 */
using System;

namespace FirmwareInterface
{
    public interface ITemperatureBoard : ITimeReferenceTarget
    {
        event EventHandler<TemperaturePoint> TemperaturePointReceived;

        bool IsOpen { get; }

        void Open();
        void Close();

        bool IsBoardConnected();
        TemperaturePoint ReadTemperatures();
        void LoadConfiguration();

        void SetDataStreamOff(bool state);
        TemperatureBoardConfiguration Configuration { get; }
    }
}
