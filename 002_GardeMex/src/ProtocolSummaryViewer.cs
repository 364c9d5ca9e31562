/*
 * Shows one protocol's name, ramp rate name and holding temperature above a large graphical
 * viewer, and passes active-slice updates through to that viewer.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    public partial class ProtocolSummaryViewer : UserControl
    {
        public ProtocolSummaryViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null protocol clears the display. The holding temperature keeps at most one decimal,
        /// e.g. 4.0 shows "End &amp; hold at 4°C" and 72.5 shows "72.5°C"; a missing temperature or
        /// ramp rate leaves its label empty.
        /// </summary>
        public void LoadProtocol(Protocol protocol, List<ProtocolRampRate> rampRates)
        {
            if (protocol == null)
            {
                ClearProtocol();
                return;
            }

            if (protocol.HoldingTemperature.HasValue)
                holdingTempLabel.Text = string.Format("End & hold at {0:0.#}°C", protocol.HoldingTemperature.Value);
            else 
                holdingTempLabel.Text = "";

            titleLabel.Text = protocol.Name;
            if (protocol.RampRate != null)
                rampRateLabel.Text = protocol.RampRate.Name;
            else 
                rampRateLabel.Text = "";
            largeViewer.LoadProtocol(protocol, true);
        }

        /// <summary>
        /// Resets the viewer and every label, with a placeholder title rather than an empty one.
        /// </summary>
        public void ClearProtocol()
        {
            largeViewer.ClearProtocol();
            rampRateLabel.Text = "";
            titleLabel.Text = "[No protocol]";
            holdingTempLabel.Text = "";
        }

        public void UpdateActiveSlice(int segmentIndex, int sliceIndex, int repeat)
        {
            largeViewer.UpdateActiveSlice(segmentIndex, sliceIndex, repeat);
        }
    }
}
