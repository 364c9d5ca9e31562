namespace Pelmemex.BioMark.DataModel.Protocol.Templates
{
    /// <summary>
    /// A step of a stored protocol: reach Temperature (°C) at the stored RampRate code, then hold it
    /// for Duration seconds.
    /// </summary>
    public class ProtocolSliceTemplate
    {
        public string Name { get; set; }
        public int Duration { get; set; }
        public double Temperature { get; set; }
        public int RampRate { get; set; }
        public bool WaitToReachTemp { get; set; }
        public eCaptureMode ImageCaptureMode { get; set; }
        public bool CaptureImage { get; set; }
    }
}
