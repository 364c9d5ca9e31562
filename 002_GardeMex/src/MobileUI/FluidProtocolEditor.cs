/*
 * Edits a ProtocolInfo in place. Taps on the graph are mapped by ProtocolGraph to a segment and
 * slice, and then either ask for a rename, open the slice for the toolbar keys, or insert copies.
 * Every edit goes through Change, which pushes a Snapshot of the name, ramp rate and copied
 * segments onto the undo stack, clears redo, applies the edit, repaints and raises ActionDone.
 * Undo and Redo move snapshots between the two stacks. The eight keys are visible only while a
 * slice is open, and selectedSegment and selectedSlice are -1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// Edits the protocol instance it was given. A tap on a segment or slice name asks the
    /// application for a new name (EditSegmentName, EditSliceName; it comes back through
    /// SetSegmentName or SetSliceName). A tap on a slice opens it: keys below step its
    /// temperature, its duration and its segment's repeats, or delete it, until DONE; Lock is true
    /// meanwhile. In insert mode a tap copies the slice after itself, and a tap on a segment band
    /// adds a segment after it. Every change can be undone, and ActionDone follows each change,
    /// undo, redo and load.
    /// </summary>
    public class FluidProtocolEditor : FluidControl
    {
        /// <summary>
        /// A tap above 26 px hits a segment title, a tap from 26 to 47 px hits a slice name, and a
        /// tap below that hits the slice itself.
        /// </summary>
        private const int HeaderHeight = 26;
        private const int NameHeight = 22;
        private const int ToolbarHeight = 44;
        /// <summary>
        /// Temperature keys clamp to this range.
        /// </summary>
        private const double MinTemperature = 4;
        private const double MaxTemperature = 99;

        private ProtocolInfo protocol;
        private bool readOnly;
        private bool insertMode;
        private List<ProtocolRampRate> rampRates = new List<ProtocolRampRate>();
        private readonly Stack<Snapshot> undo = new Stack<Snapshot>();
        private readonly Stack<Snapshot> redo = new Stack<Snapshot>();
        private int selectedSegment = -1;
        private int selectedSlice = -1;
        private readonly List<FluidSingleKey> keys = new List<FluidSingleKey>();
        private readonly Font keyFont = new Font("Arial", 11F, FontStyle.Bold);

        public event EventHandler<EditSegmentNameEventArgs> EditSegmentName;
        public event EventHandler<EditSliceNameEventArgs> EditSliceName;
        public event EventHandler ActionDone;

        public FluidProtocolEditor()
        {
            BackColor = Color.White;
            Font = new Font("Arial", 10F, FontStyle.Bold);
            // The keys are added in this order, and OnResize lays them out left to right in the
            // same order.
            AddKey("T -", delegate { StepTemperature(-1); });
            AddKey("T +", delegate { StepTemperature(1); });
            AddKey("time -", delegate { StepDuration(-1); });
            AddKey("time +", delegate { StepDuration(1); });
            AddKey("rep -", delegate { StepRepeats(-1); });
            AddKey("rep +", delegate { StepRepeats(1); });
            AddKey("DEL", delegate { DeleteSlice(); });
            // CloseSlice raises no event, so DONE raises ActionDone itself to let listeners see
            // Lock turn false.
            AddKey("DONE", delegate { CloseSlice(); RaiseActionDone(); });
        }

        public ProtocolInfo ProtocolInfo
        {
            get { return protocol; }
        }

        public ProtocolRampRate ProtocolRampRate
        {
            get { return (protocol != null) ? protocol.RampRate : null; }
        }

        public bool CanUndo
        {
            get { return undo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redo.Count > 0; }
        }

        /// <summary>
        /// True while a slice is open for changes.
        /// </summary>
        public bool Lock
        {
            // CloseSlice sets both indices to -1, so this turns false as soon as a slice closes.
            get { return selectedSegment >= 0; }
        }

        public bool InsertMode
        {
            get { return insertMode; }
            set { insertMode = value; Invalidate(); }
        }

        internal int SelectedSegment
        {
            get { return selectedSegment; }
        }

        internal int SelectedSlice
        {
            get { return selectedSlice; }
        }

        /// <summary>
        /// The rates EditRampRate steps through; the protocol gets these very instances.
        /// </summary>
        public void SetRampRates(List<ProtocolRampRate> rates)
        {
            // A null list becomes empty, so EditRampRate then does nothing.
            rampRates = rates ?? new List<ProtocolRampRate>();
        }

        /// <summary>
        /// Edits this instance from now on; a read-only protocol is only shown.
        /// </summary>
        public void LoadProtocol(ProtocolInfo protocol, bool readOnly)
        {
            this.protocol = protocol;
            this.readOnly = readOnly;
            // The snapshots belong to the previous protocol, so keeping them would let Undo write
            // that state into this one.
            undo.Clear();
            redo.Clear();
            // Old selection indices may not exist in the new protocol, so the slice is closed and
            // the keys are hidden.
            CloseSlice();
            RaiseActionDone();
        }

        public void SetProtocolName(string name)
        {
            // The name setters go through Change like every other edit, so each rename can be
            // undone.
            Change(delegate { protocol.Name = name; });
        }

        public void SetSegmentName(ProtocolSegmentInfo segment, string name)
        {
            Change(delegate { segment.Name = name; });
        }

        public void SetSliceName(ProtocolSegmentInfo segment, ProtocolSliceInfo slice, string name)
        {
            Change(delegate { slice.Name = name; });
        }

        /// <summary>
        /// Gives the protocol the next ramp rate of the list.
        /// </summary>
        public void EditRampRate()
        {
            if (protocol == null || readOnly || rampRates.Count == 0)
                return;
            // The rate is found by reference first, then by equal StoredRampRate when the protocol
            // holds a different instance with the same value.
            int index = rampRates.IndexOf(protocol.RampRate);
            if (index < 0 && protocol.RampRate != null)
                index = rampRates.FindIndex(delegate(ProtocolRampRate r) { return r.StoredRampRate == protocol.RampRate.StoredRampRate; });
            // A rate that is missing or null gives index -1 and so the first rate; the last wraps
            // around, so with 3 rates index 2 gives (2 + 1) % 3 = 0.
            ProtocolRampRate next = rampRates[(index + 1) % rampRates.Count];
            Change(delegate { protocol.RampRate = next; });
        }

        public void Undo()
        {
            Restore(undo, redo);
        }

        public void Redo()
        {
            Restore(redo, undo);
        }

        private void Restore(Stack<Snapshot> from, Stack<Snapshot> to)
        {
            if (protocol == null || from.Count == 0)
                return;
            // The current state goes onto the opposite stack first, so the step can be reversed
            // again.
            to.Push(new Snapshot(protocol));
            from.Pop().Restore(protocol);
            // The restored segments may no longer contain the open slice, so the selection is
            // dropped.
            CloseSlice();
            RaiseActionDone();
        }

        private void Change(MethodInvoker change)
        {
            if (protocol == null)
                return;
            // The state is captured before the edit, and redo is cleared because a new edit
            // replaces the undone branch.
            undo.Push(new Snapshot(protocol));
            redo.Clear();
            change();
            Invalidate();
            RaiseActionDone();
        }

        private void RaiseActionDone()
        {
            if (ActionDone != null)
                ActionDone(this, EventArgs.Empty);
        }

        private ProtocolSegmentInfo SelectedSegmentInfo
        {
            // Valid only while a slice is open; at -1 the list indexer throws, and the toolbar
            // keys are hidden until OpenSlice sets the indices.
            get { return protocol.Segments[selectedSegment]; }
        }

        private ProtocolSliceInfo SelectedSliceInfo
        {
            get { return SelectedSegmentInfo.Slices[selectedSlice]; }
        }

        private void StepTemperature(int direction)
        {
            ProtocolSliceInfo slice = SelectedSliceInfo;
            // At 99 a step up stays 99, so no Change runs and no undo entry is pushed.
            double t = Math.Max(MinTemperature, Math.Min(MaxTemperature, slice.Temperature + direction));
            if (t != slice.Temperature)
                Change(delegate { slice.Temperature = t; });
        }

        /// <summary>
        /// Steps of 5 s under a minute, 15 s under ten minutes, a minute above; at least 1 s.
        /// </summary>
        private void StepDuration(int direction)
        {
            ProtocolSliceInfo slice = SelectedSliceInfo;
            int d = slice.Duration + direction;
            // The step size comes from the value one past the current one in the step's direction:
            // from 60 down, 59 gives a 5 s step to 55; from 60 up, 61 gives 15 s to 75; from 600
            // up, 601 gives 60 s to 660.
            int step = (d < 60) ? 5 : (d < 600) ? 15 : 60;
            // Short durations floor at 1 s: 3 minus 5 gives 1, and 1 stepped down stays 1, so
            // nothing changes.
            int duration = Math.Max(1, slice.Duration + direction * step);
            if (duration != slice.Duration)
                Change(delegate { slice.Duration = duration; });
        }

        private void StepRepeats(int direction)
        {
            ProtocolSegmentInfo segment = SelectedSegmentInfo;
            // A segment keeps at least one repeat.
            int repeats = Math.Max(1, segment.Repeats + direction);
            if (repeats != segment.Repeats)
                Change(delegate { segment.Repeats = repeats; });
        }

        /// <summary>
        /// The last slice of the protocol stays; a segment left empty goes.
        /// </summary>
        private void DeleteSlice()
        {
            if (ProtocolGraph.SliceCount(protocol) <= 1)
                return;
            ProtocolSegmentInfo segment = SelectedSegmentInfo;
            // The index is copied first because CloseSlice resets selectedSlice to -1 before the
            // deferred edit runs.
            int slice = selectedSlice;
            CloseSlice();
            Change(delegate
            {
                segment.Slices.RemoveAt(slice);
                // A segment left with no slices is removed.
                if (segment.Slices.Count == 0)
                    protocol.Segments.Remove(segment);
            });
        }

        private void OpenSlice(int segment, int slice)
        {
            selectedSegment = segment;
            selectedSlice = slice;
            foreach (FluidSingleKey key in keys)
                key.Visible = true;
            Invalidate();
            // ActionDone fires so listeners see Lock turn true.
            RaiseActionDone();
        }

        private void CloseSlice()
        {
            selectedSegment = selectedSlice = -1;
            foreach (FluidSingleKey key in keys)
                key.Visible = false;
            Invalidate();
        }

        private static ProtocolSliceInfo Copy(ProtocolSliceInfo slice)
        {
            // A new slice with the same name, duration and temperature.
            return new ProtocolSliceInfo { Name = slice.Name, Duration = slice.Duration, Temperature = slice.Temperature };
        }

        private Rectangle GraphArea
        {
            get { return new Rectangle(0, 0, Width, Height - ToolbarHeight); }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int segmentIndex, sliceIndex;
            // Taps do nothing with no protocol, in read-only mode, on the toolbar strip, or where
            // no slice lies under the column.
            if (protocol == null || readOnly || e.Y >= Height - ToolbarHeight
                || !ProtocolGraph.SliceAt(protocol, ProtocolGraph.ColumnAt(GraphArea, protocol, e.X), out segmentIndex, out sliceIndex))
                return;
            ProtocolSegmentInfo segment = protocol.Segments[segmentIndex];
            ProtocolSliceInfo slice = segment.Slices[sliceIndex];
            if (insertMode)
            {
                // An open slice is closed first, so a change made in insert mode never leaves
                // stale selection indices.
                CloseSlice();
                if (e.Y < HeaderHeight)
                {
                    // The new segment is named from the count plus one (with 3 segments, "Segment
                    // 4"), repeats once, and starts with a copy of the tapped segment's last
                    // slice.
                    ProtocolSegmentInfo added = new ProtocolSegmentInfo { Name = "Segment " + (protocol.Segments.Count + 1), Repeats = 1 };
                    added.Slices.Add(Copy(segment.Slices[segment.Slices.Count - 1]));
                    // The segment goes straight after the tapped one.
                    Change(delegate { protocol.Segments.Insert(segmentIndex + 1, added); });
                }
                else
                {
                    // The copy goes straight after the slice it was taken from.
                    Change(delegate { segment.Slices.Insert(sliceIndex + 1, Copy(slice)); });
                }
            }
            else if (e.Y < HeaderHeight)
            {
                if (EditSegmentName != null)
                    EditSegmentName(this, new EditSegmentNameEventArgs(segment));
            }
            else if (e.Y < HeaderHeight + NameHeight)
            {
                if (EditSliceName != null)
                    EditSliceName(this, new EditSliceNameEventArgs(segment, slice));
            }
            else
            {
                OpenSlice(segmentIndex, sliceIndex);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            for (int i = 0; i < keys.Count; i++)
                keys[i].Bounds = new Rectangle(i * Width / keys.Count, Height - ToolbarHeight + 2, Width / keys.Count - 2, ToolbarHeight - 4);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            ProtocolGraph.Draw(g, GraphArea, protocol, Font, HeaderHeight, NameHeight, selectedSegment, selectedSlice, -1);
            // The hint takes the toolbar strip only when the keys are hidden there and the
            // protocol can be edited.
            if (protocol == null || readOnly || Lock)
                return;
            string hint = insertMode
                ? "INSERT: tap a slice to copy it, a segment title to add a segment"
                : "Tap a slice to change it, a title to rename it";
            Rectangle bar = new Rectangle(0, Height - ToolbarHeight, Width, ToolbarHeight);
            // Insert mode shows its hint in the error colour so it stands out from the normal one.
            DrawText(g, hint, Font, insertMode ? ErrorColor : Color.DimGray, bar, StringAlignment.Center, StringAlignment.Center, false);
        }

        private void AddKey(string caption, EventHandler click)
        {
            FluidSingleKey key = new FluidSingleKey();
            key.Text = caption;
            key.Font = keyFont;
            // Keys stay hidden until OpenSlice shows them.
            key.Visible = false;
            key.Click += click;
            keys.Add(key);
            Controls.Add(key);
        }

        /// <summary>
        /// What undo and redo put back: the name, the ramp rate and copies of the segments.
        /// </summary>
        private class Snapshot
        {
            private readonly string name;
            private readonly ProtocolRampRate rampRate;
            private readonly List<ProtocolSegmentInfo> segments;

            /// <summary>
            /// The segments are deep-copied so later in-place edits leave the snapshot unchanged;
            /// the ramp rate keeps its instance, so EditRampRate can still find it by reference
            /// after a restore.
            /// </summary>
            public Snapshot(ProtocolInfo protocol)
            {
                name = protocol.Name;
                rampRate = protocol.RampRate;
                segments = CopySegments(protocol.Segments);
            }

            public void Restore(ProtocolInfo protocol)
            {
                protocol.Name = name;
                protocol.RampRate = rampRate;
                protocol.Segments.Clear();
                // The segments are copied again on restore, so the protocol never shares segment
                // or slice objects with a stored snapshot.
                protocol.Segments.AddRange(CopySegments(segments));
            }

            private static List<ProtocolSegmentInfo> CopySegments(List<ProtocolSegmentInfo> source)
            {
                List<ProtocolSegmentInfo> copy = new List<ProtocolSegmentInfo>();
                foreach (ProtocolSegmentInfo segment in source)
                {
                    ProtocolSegmentInfo s = new ProtocolSegmentInfo { Name = segment.Name, Repeats = segment.Repeats };
                    foreach (ProtocolSliceInfo slice in segment.Slices)
                        s.Slices.Add(Copy(slice));
                    copy.Add(s);
                }
                return copy;
            }
        }
    }
}
