/*
 * Lays out a protocol as equal columns, one per slice across all segments in order, and draws on
 * them the temperature profile, where each slice is a short ramp from the previous level into a
 * flat line at its own temperature. SliceCount, ColumnOf, SliceAt and ColumnAt translate between
 * segment and slice indices, flat column numbers and x positions, using the same proportional
 * split as Draw. Over the columns a band per segment gives its name and repeats, dashed lines part
 * the segments, and with a font each plateau carries its temperature above and its duration below.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MobileUI
{
    /// <summary>
    /// Draws a protocol as its temperature profile: one column per slice, in order, under a band
    /// that names each segment and its repeats.
    /// </summary>
    internal static class ProtocolGraph
    {
        /// <summary>
        /// Temperatures are clamped into this range and mapped linearly onto the plot height.
        /// </summary>
        private const double MinTemperature = 0;
        private const double MaxTemperature = 100;
        private static readonly Color ActiveFill = Color.FromArgb(255, 236, 150);

        internal static int SliceCount(ProtocolInfo protocol)
        {
            int count = 0;
            if (protocol != null)
            {
                foreach (ProtocolSegmentInfo segment in protocol.Segments)
                    count += segment.Slices.Count;
            }
            return count;
        }

        /// <summary>
        /// The column of a slice, counted through all segments.
        /// </summary>
        internal static int ColumnOf(ProtocolInfo protocol, int segmentIndex, int sliceIndex)
        {
            int column = 0;
            // Segment indices past the end count every slice, and sliceIndex is added as given.
            // Example: segments of 3 and 2 slices, segment 1 slice 1 gives column 4.
            for (int i = 0; i < segmentIndex && i < protocol.Segments.Count; i++)
                column += protocol.Segments[i].Slices.Count;
            return column + sliceIndex;
        }

        /// <summary>
        /// The segment and slice of a column; false past the last one.
        /// </summary>
        internal static bool SliceAt(ProtocolInfo protocol, int column, out int segmentIndex, out int sliceIndex)
        {
            segmentIndex = sliceIndex = -1;
            if (protocol == null || column < 0)
                return false;
            // Subtracts each segment's slice count until the column falls inside one. Example:
            // with 3 and 2 slices, column 4 gives segment 1, slice 1; column 5 runs past the end
            // and returns false with both indices -1.
            for (int i = 0; i < protocol.Segments.Count; i++)
            {
                int count = protocol.Segments[i].Slices.Count;
                if (column < count)
                {
                    segmentIndex = i;
                    sliceIndex = column;
                    return true;
                }
                column -= count;
            }
            return false;
        }

        internal static int ColumnAt(Rectangle area, ProtocolInfo protocol, int x)
        {
            int count = SliceCount(protocol);
            if (count == 0 || x < area.Left || x >= area.Right)
                return -1;
            // Scales the offset into count proportional parts, as Column does. Example: width 100,
            // 3 slices and x 40 from the left give 40 * 3 / 100 = 1.
            return (x - area.Left) * count / area.Width;
        }

        private static Rectangle Column(Rectangle area, int count, int index)
        {
            // Edges come from the running index rather than a fixed width, so rounding spreads the
            // leftover pixels and the columns tile the area without gaps. Example: width 100 in 3
            // columns gives edges 0, 33, 66 and 100.
            int left = area.Left + area.Width * index / count;
            int right = area.Left + area.Width * (index + 1) / count;
            return new Rectangle(left, area.Top, right - left, area.Height);
        }

        internal static string FormatDuration(int seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            // Under an hour shows m:ss, otherwise h:mm:ss with hours from TotalHours: 75 gives
            // 1:15 and 3725 gives 1:02:05.
            return (t.TotalHours >= 1)
                ? string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds)
                : string.Format("{0}:{1:00}", t.Minutes, t.Seconds);
        }

        /// <summary>
        /// headerHeight is the segment band, nameHeight the slice-name band below it (0 for none);
        /// the active slice is filled, and its segment shows the repeat under way when
        /// activeRepeat is not negative. Values are written when font is not null.
        /// </summary>
        internal static void Draw(Graphics g, Rectangle area, ProtocolInfo protocol, Font font,
            int headerHeight, int nameHeight, int activeSegment, int activeSlice, int activeRepeat)
        {
            // Nothing is drawn for a null protocol or one without slices.
            int count = SliceCount(protocol);
            if (count == 0)
                return;
            // One text line is kept above and below the plot for the plateau labels, or just 2
            // pixels when no font is given.
            int textHeight = (font != null) ? font.Height + 2 : 2;
            // Example: area height 200, header 23, no name band and font height 15 give textHeight
            // 17, a plot starting 40 below the top and 200 - 23 - 34 = 143 high.
            Rectangle plot = new Rectangle(area.Left, area.Top + headerHeight + nameHeight + textHeight,
                area.Width, area.Height - headerHeight - nameHeight - 2 * textHeight);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen line = new Pen(FluidControl.Blue, 3))
            using (Pen separator = new Pen(FluidControl.LightBlue))
            using (SolidBrush header = new SolidBrush(FluidControl.LightBlue))
            using (SolidBrush active = new SolidBrush(ActiveFill))
            {
                separator.DashStyle = DashStyle.Dash;
                int column = 0;
                // NaN marks that no slice has been drawn yet, so the first plateau starts at its
                // column's left edge with no ramp.
                float lastY = float.NaN;
                for (int s = 0; s < protocol.Segments.Count; s++)
                {
                    ProtocolSegmentInfo segment = protocol.Segments[s];
                    // Empty segments take no columns and get no band or separator.
                    if (segment.Slices.Count == 0)
                        continue;
                    Rectangle first = Column(area, count, column);
                    Rectangle last = Column(area, count, column + segment.Slices.Count - 1);
                    Rectangle band = new Rectangle(first.Left, area.Top, last.Right - first.Left, headerHeight);
                    // A dashed separator goes before each drawn segment but the first.
                    if (column > 0)
                        g.DrawLine(separator, first.Left, area.Top, first.Left, area.Bottom);
                    if (headerHeight > 0)
                    {
                        g.FillRectangle(header, band.Left + 1, band.Top, band.Width - 2, band.Height - 2);
                        if (font != null)
                        {
                            // During a run the active segment shows the repeat under way out of
                            // the total, counting from 1, such as 2/30; otherwise it shows x30.
                            string repeats = (s == activeSegment && activeRepeat >= 0)
                                ? string.Format("{0}/{1}", activeRepeat + 1, segment.Repeats)
                                : "x" + segment.Repeats;
                            FluidControl.DrawText(g, segment.Name + "  " + repeats, font, Color.White, band,
                                StringAlignment.Center, StringAlignment.Center, false);
                        }
                    }
                    for (int i = 0; i < segment.Slices.Count; i++, column++)
                    {
                        ProtocolSliceInfo slice = segment.Slices[i];
                        Rectangle c = Column(area, count, column);
                        // The highlight fills the whole column below the segment band.
                        if (s == activeSegment && i == activeSlice)
                            g.FillRectangle(active, c.Left + 1, c.Top + headerHeight, c.Width - 2, c.Height - headerHeight);
                        double t = Math.Max(MinTemperature, Math.Min(MaxTemperature, slice.Temperature));
                        // Example: plot bottom 183 and height 143 put 95 °C at y = 183 - 0.95 *
                        // 143 = 47.15.
                        float y = plot.Bottom - (float)((t - MinTemperature) / (MaxTemperature - MinTemperature) * plot.Height);
                        // The ramp takes the first quarter of the column: the line from the
                        // previous level reaches the new temperature there and stays flat to the
                        // right edge.
                        float ramp = c.Left + c.Width / 4f;
                        if (!float.IsNaN(lastY))
                            g.DrawLine(line, c.Left, lastY, ramp, y);
                        g.DrawLine(line, float.IsNaN(lastY) ? c.Left : ramp, y, c.Right, y);
                        lastY = y;
                        if (font == null)
                            continue;
                        // Labels sit over the flat part and show the temperature as set, even when
                        // the line was clamped into range.
                        Rectangle plateau = new Rectangle((int)ramp, 0, c.Right - (int)ramp, textHeight);
                        if (nameHeight > 0)
                        {
                            Rectangle name = new Rectangle(c.Left, area.Top + headerHeight, c.Width, nameHeight);
                            FluidControl.DrawText(g, slice.Name, font, Color.Black, name, StringAlignment.Center, StringAlignment.Center, false);
                        }
                        // The temperature goes just above the line, bottom-aligned, and the
                        // duration 3 pixels below it, top-aligned.
                        plateau.Y = (int)y - textHeight - 1;
                        FluidControl.DrawText(g, string.Format("{0:0.0}°C", slice.Temperature), font, Color.Black, plateau,
                            StringAlignment.Center, StringAlignment.Far, false);
                        plateau.Y = (int)y + 3;
                        FluidControl.DrawText(g, FormatDuration(slice.Duration), font, Color.DimGray, plateau,
                            StringAlignment.Center, StringAlignment.Near, false);
                    }
                }
            }
        }
    }
}
