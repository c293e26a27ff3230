// Stand-in for the graph library's scatter graph control (NationalInstruments.UI.WindowsForms),
// which no registry here serves: written from GraphControl3's calls, with only the members that
// it uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    /// <summary>
    /// A list of the graph's plots or axes that tells the graph of each item added.
    /// </summary>
    public class GraphCollection<T> : Collection<T>
    {
        private readonly Action<T> itemAdded;

        internal GraphCollection(Action<T> itemAdded)
        {
            this.itemAdded = itemAdded;
        }

        public void AddRange(T[] items)
        {
            foreach (T item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            itemAdded(item);
        }
    }

    /// <summary>
    /// Draws each plot as a line against its axes, with grid lines and tick labels; the axes
    /// range over the plots' data whenever it changes.
    /// </summary>
    public class ScatterGraph : Control, ISupportInitialize
    {
        #region Member Variables

        private static readonly Color[] GeneratedColors = { Color.Red, Color.Blue, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta };
        private bool initializing;

        #endregion

        public ScatterGraph()
        {
            Plots = new GraphCollection<ScatterPlot>(OnPlotAdded);
            XAxes = new GraphCollection<XAxis>(OnAxisAdded);
            YAxes = new GraphCollection<YAxis>(OnAxisAdded);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public GraphCollection<ScatterPlot> Plots { get; }
        public GraphCollection<XAxis> XAxes { get; }
        public GraphCollection<YAxis> YAxes { get; }

        /// <summary>
        /// When set, each plot added gets the next of a set of distinct line colours.
        /// </summary>
        public bool UseColorGenerator { get; set; }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            FitAxesToData();
        }

        #endregion

        private void OnPlotAdded(ScatterPlot plot)
        {
            if (UseColorGenerator)
                plot.LineColor = GeneratedColors[(Plots.Count - 1) % GeneratedColors.Length];
            plot.DataChanged += (sender, e) => FitAxesToData();
            FitAxesToData();
        }

        private void OnAxisAdded(Axis axis)
        {
            axis.RangeChanged += (sender, e) => Invalidate();
        }

        private void FitAxesToData()
        {
            if (initializing)
                return;
            foreach (XAxis axis in XAxes)
                axis.FitTo(Plots.Where(plot => plot.XAxis == axis).SelectMany(plot => plot.XData));
            foreach (YAxis axis in YAxes)
                axis.FitTo(Plots.Where(plot => plot.YAxis == axis).SelectMany(plot => plot.YData));
            Invalidate();
        }

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = Rectangle.FromLTRB(45, 8, Width - 12, Height - 22);
            if (area.Width <= 0 || area.Height <= 0)
                return;

            foreach (XAxis axis in XAxes)
                DrawAxis(e.Graphics, axis, area, true);
            foreach (YAxis axis in YAxes)
                DrawAxis(e.Graphics, axis, area, false);
            using (Pen framePen = new Pen(ForeColor))
                e.Graphics.DrawRectangle(framePen, area);

            e.Graphics.SetClip(area);
            foreach (ScatterPlot plot in Plots)
            {
                PointF[] points = new PointF[Math.Min(plot.XData.Length, plot.YData.Length)];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new PointF(Map(plot.XData[i], plot.XAxis.Range, area, true), Map(plot.YData[i], plot.YAxis.Range, area, false));
                using (Pen linePen = new Pen(plot.LineColor))
                {
                    if (points.Length > 1)
                        e.Graphics.DrawLines(linePen, points);
                    else if (points.Length == 1)
                        e.Graphics.DrawRectangle(linePen, points[0].X - 1, points[0].Y - 1, 2, 2);
                }
            }
        }

        /// <summary>
        /// Minor grid lines at a fifth of the major step, major ones at the step, then the labels
        /// of the major ticks, and of the range's ends when EndLabelsAlwaysVisible is set.
        /// </summary>
        private void DrawAxis(Graphics graphics, Axis axis, Rectangle area, bool horizontal)
        {
            double step = axis.AutoSpacingMajorInterval;
            DrawGrid(graphics, axis, axis.MinorDivisions, step / 5, area, horizontal);
            DrawGrid(graphics, axis, axis.MajorDivisions, step, area, horizontal);

            IEnumerable<double> labels = Ticks(axis.Range, step);
            if (axis.EndLabelsAlwaysVisible)
                labels = labels.Union(new[] { axis.Range.Minimum, axis.Range.Maximum });
            Font font = axis.MajorDivisions.LabelFont ?? Font;
            using (Brush labelBrush = new SolidBrush(ForeColor))
                foreach (double value in labels)
                {
                    string label = value.ToString("G6");
                    SizeF size = graphics.MeasureString(label, font);
                    float position = Map(value, axis.Range, area, horizontal);
                    PointF location = horizontal ? new PointF(position - size.Width / 2, area.Bottom + 2) : new PointF(area.Left - size.Width - 2, position - size.Height / 2);
                    graphics.DrawString(label, font, labelBrush, location);
                }
        }

        private static void DrawGrid(Graphics graphics, Axis axis, AxisDivisions divisions, double step, Rectangle area, bool horizontal)
        {
            if (!divisions.GridVisible || divisions.GridLineStyle == LineStyle.None)
                return;
            using (Pen gridPen = new Pen(divisions.GridColor))
                foreach (double value in Ticks(axis.Range, step))
                {
                    float position = Map(value, axis.Range, area, horizontal);
                    if (horizontal)
                        graphics.DrawLine(gridPen, position, area.Top, position, area.Bottom);
                    else
                        graphics.DrawLine(gridPen, area.Left, position, area.Right, position);
                }
        }

        private static IEnumerable<double> Ticks(Range range, double step)
        {
            for (double i = Math.Ceiling(range.Minimum / step); i * step <= range.Maximum + step * 1e-9; i++)
                yield return i * step;
        }

        private static float Map(double value, Range range, Rectangle area, bool horizontal)
        {
            double fraction = (value - range.Minimum) / (range.Maximum - range.Minimum);
            return (float)(horizontal ? area.Left + fraction * area.Width : area.Bottom - fraction * area.Height);
        }

        #endregion
    }
}
