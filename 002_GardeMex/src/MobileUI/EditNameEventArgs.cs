/*
 * Carries the protocol segment, or a segment together with a slice, to the handlers of an event.
 * Both are fixed at construction and exposed read-only.
 */
using System;

namespace MobileUI
{
    public class EditSegmentNameEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor; a null argument is stored as given.
        /// </summary>
        private readonly ProtocolSegmentInfo segment;

        public EditSegmentNameEventArgs(ProtocolSegmentInfo segment)
        {
            this.segment = segment;
        }

        public ProtocolSegmentInfo Segment
        {
            get { return segment; }
        }
    }

    public class EditSliceNameEventArgs : EventArgs
    {
        /// <summary>
        /// Kept side by side, so handlers get the slice with the segment passed with it.
        /// </summary>
        private readonly ProtocolSegmentInfo segment;
        private readonly ProtocolSliceInfo slice;

        public EditSliceNameEventArgs(ProtocolSegmentInfo segment, ProtocolSliceInfo slice)
        {
            this.segment = segment;
            this.slice = slice;
        }

        public ProtocolSegmentInfo Segment
        {
            get { return segment; }
        }

        public ProtocolSliceInfo Slice
        {
            get { return slice; }
        }
    }
}
