// Stand-in for the graph library's axes (NationalInstruments.UI), which no registry here serves:
// written from GraphControl3's calls, with only the members that it uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NationalInstruments.UI
{
    /// <summary>
    /// How grid lines are drawn; None draws none.
    /// </summary>
    public enum LineStyle
    {
        Solid,
        None,
    }

    /// <summary>
    /// An immutable span of an axis, from Minimum to Maximum.
    /// </summary>
    public class Range
    {
        public Range(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; }
        public double Maximum { get; }
    }

    /// <summary>
    /// Grid lines of one kind of division along an axis.
    /// </summary>
    public class AxisDivisions
    {
        public Color GridColor { get; set; } = Color.Gray;
        public bool GridVisible { get; set; }
        public LineStyle GridLineStyle { get; set; } = LineStyle.Solid;
    }

    /// <summary>
    /// Major divisions also carry the tick labels; a null LabelFont takes the graph's font.
    /// </summary>
    public class AxisMajorDivisions : AxisDivisions
    {
        public Font LabelFont { get; set; }
    }

    /// <summary>
    /// An axis ranges over the data of the plots on it whenever that data changes; a Range that
    /// is set stays until then.
    /// </summary>
    public abstract class Axis
    {
        private Range range = new Range(0, 10);

        internal event EventHandler RangeChanged;

        public Range Range
        {
            get { return range; }
            set
            {
                range = value;
                RangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool EndLabelsAlwaysVisible { get; set; } = true;
        public AxisMajorDivisions MajorDivisions { get; } = new AxisMajorDivisions();
        public AxisDivisions MinorDivisions { get; } = new AxisDivisions();

        /// <summary>
        /// A readable major step of 1, 2 or 5 times a power of ten, giving about five divisions
        /// over the range: 0 to 23 gives 5.
        /// </summary>
        public double AutoSpacingMajorInterval
        {
            get
            {
                double rawStep = (range.Maximum - range.Minimum) / 5;
                double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
                double normalized = rawStep / magnitude;
                return magnitude * (normalized <= 1 ? 1 : normalized <= 2 ? 2 : normalized <= 5 ? 5 : 10);
            }
        }

        /// <summary>
        /// Ranges over the values; a single value gets one unit on each side, and no values leave
        /// the range as it is.
        /// </summary>
        internal void FitTo(IEnumerable<double> values)
        {
            double[] data = values.ToArray();
            if (data.Length == 0)
                return;

            double minimum = data.Min();
            double maximum = data.Max();
            Range = minimum < maximum ? new Range(minimum, maximum) : new Range(minimum - 1, maximum + 1);
        }
    }

    public class XAxis : Axis
    {
    }

    public class YAxis : Axis
    {
    }
}
