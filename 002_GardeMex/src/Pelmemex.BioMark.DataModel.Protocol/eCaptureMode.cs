namespace Pelmemex.BioMark.DataModel.Protocol
{
    /// <summary>
    /// Whether a slice captures an image; this instrument captures none.
    /// </summary>
    public enum eCaptureMode
    {
        NoImage
    }
}
