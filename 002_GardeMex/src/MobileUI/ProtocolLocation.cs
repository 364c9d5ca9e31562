namespace MobileUI
{
    /// <summary>
    /// Where an instruction stands in the protocol it was expanded from; kept with the run state.
    /// </summary>
    public struct ProtocolLocation
    {
        public int OriginalProtocolRepeat;
        public int OriginalProtocolSegmentIndex;
        public int OriginalProtocolSliceIndex;
    }
}
