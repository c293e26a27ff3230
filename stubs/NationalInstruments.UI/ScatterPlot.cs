// Stand-in for the graph library's scatter plot (NationalInstruments.UI), which no registry here
// serves: written from GraphControl3's calls, with only the members that it uses.
using System;
using System.Drawing;

namespace NationalInstruments.UI
{
    /// <summary>
    /// One curve of X/Y data drawn as a line against its two axes.
    /// </summary>
    public class ScatterPlot : ICloneable
    {
        internal double[] XData = new double[0];
        internal double[] YData = new double[0];

        internal event EventHandler DataChanged;

        public XAxis XAxis { get; set; }
        public YAxis YAxis { get; set; }
        public Color LineColor { get; set; } = Color.Red;
        public bool ToolTipsEnabled { get; set; }

        /// <summary>
        /// The X values and the Y values last plotted, as copies: for reading the plot back.
        /// </summary>
        public double[][] PlotData
        {
            get { return new double[][] { (double[])XData.Clone(), (double[])YData.Clone() }; }
        }

        /// <summary>
        /// Copies the axes and styling, not the data.
        /// </summary>
        public object Clone()
        {
            return new ScatterPlot { XAxis = XAxis, YAxis = YAxis, LineColor = LineColor, ToolTipsEnabled = ToolTipsEnabled };
        }

        /// <summary>
        /// Replaces the plot's data with copies of the two arrays; points are paired by index.
        /// </summary>
        public void PlotXY(double[] xData, double[] yData)
        {
            XData = (double[])xData.Clone();
            YData = (double[])yData.Clone();
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
