/*
 * Hosts a scatter graph in a COM-visible WinForms user control so that script callers can plot
 * numeric arrays. PlotY and Plot2DArrayData each classify the incoming array through
 * GraphControlHelperClass and copy it into double arrays. They then draw the points and round the
 * axis maxima up. Plot2DArrayData also normalizes its layout and orientation strings, then chooses
 * between the legacy boolean orientation argument and the named options. The IObjectSafety methods
 * tell a host which option bits each interface group supports and enables.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace GraphControl3
{
    /// <summary>
    /// COM-creatable class. Its public default constructor reaches the internal base constructor,
    /// and ClassInterfaceType.None exposes only _GraphControl3 (the default) and IObjectSafety, not
    /// the inherited UserControl members.
    /// </summary>
    [ComVisible(true)]
    [ProgId("TSGraphControl3.GraphControl3"), Guid("1CB7D7EF-7ED3-4D6F-A2AC-F54DCA641862")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(_GraphControl3))]
    sealed public class GraphControl3 : GraphControl3BaseClass, _GraphControl3, IObjectSafety
    {
    }

    /// <summary>
    /// Dual interface, so callers can bind early or through IDispatch as scripts do. Its members
    /// are carried out by the public methods of the same signature in GraphControl3BaseClass.
    /// </summary>
    [ComVisible(true)]
    [Guid("3879BEC8-9A6F-4C1B-8929-32950E6DDFCD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface _GraphControl3
    {
        [Description("Plots Y data evenly spaced on the X axis. xFirst parameter specifies the first X co-ordinate and the xInc parameter specifies the spacing of the X co-ordinates.")]
        void PlotY(Object YData, object xFirst, object xInc);
        /// <summary>
        /// The fourth argument is legacyDataOrientation in the implementation. It is read only on
        /// the legacy path, where the string "False" selects column-based data.
        /// </summary>
        [Description("Plots 2 dimentional measurement array data honoring the DataLayout, DataOrientation, defaultForPlotPerRow and xInc parameters.")]
        void Plot2DArrayData(Object arrayData, string dataLayout, string dataOrientation, Object defaultForPlotPerRow, object xInc);
    }

    public class GraphControl3BaseClass : UserControl, IObjectSafety
    {
        #region Enumerators

        /// <summary>
        /// Chosen from the argument's runtime type, not from the script. VisualBasicScript means
        /// the argument is an ICollection, and JavaScript means anything else, read through
        /// late-bound "length" and index properties.
        /// </summary>
        protected internal enum TS_ScriptingLanguage
        {
            JavaScript = 0,
            VisualBasicScript = 1,
        }

        /// <summary>
        /// Values double as indexes into the matching string arrays below, so member order and
        /// array order must stay in step.
        /// </summary>
        internal enum TS_DataOrientation
        {
            RowBased = 0,
            ColumnBased = 1,
        }

        internal enum TS_DataLayout
        {
            MultipleY = 0,
            SingleXMultipleY = 1,
        }

        #endregion

        #region Constants

        /// <summary>
        /// Compared case-insensitively, so "false" and "FALSE" also select column-based data.
        /// </summary>
        private static readonly string FALSE = "False";
        private static readonly LineStyle GridLineStyle = LineStyle.None;
        /// <summary>
        /// The layout text keeps its hyphen, and whitespace normalization never adds one, so
        /// "SingleX MultipleY" does not match.
        /// </summary>
        internal static readonly string[] TS_DataLayoutStrings = new string[] { "MultipleY", "SingleX-MultipleY" };
        internal static readonly string[] TS_DataOrientationStrings = new string[] { "Row Based", "Column Based" };

        /// <summary>
        /// These are lowercase and braced because Guid.ToString("B") produces that form and the
        /// switch compares ordinally. Any other casing would send every lookup to the default case.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        #endregion

        #region Member Variables

        /// <summary>
        /// Both IObjectSafety methods read these flags. When a flag is false, Get enables no option
        /// for that interface group and Set keeps E_FAIL.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        #endregion

        #region IObjectSafety Members

        /// <summary>
        /// Reports both option bits as supported for any riid, then sets pdwEnabledOptions by
        /// interface group. An unrecognized IID returns E_NOINTERFACE and leaves pdwEnabledOptions
        /// as passed in.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int retVal = E_FAIL;

            string guid = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (guid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Succeeds only when the masked request is exactly the one bit belonging to the group. For
        /// IDispatch, mask 3 with enabled 1 gives 1, so S_OK; mask 3 with enabled 3 gives 3, so the
        /// initial E_FAIL is returned.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int retVal = E_FAIL;

            string guid = riid.ToString("B");
            switch (guid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && (_fSafeForScripting == true))
                        retVal = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && (_fSafeForInitializing == true))
                        retVal = S_OK;
                    break;
                default:
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first: it creates scatterGraph and its axes, which
        /// InitializeCustomProperties dereferences, and the later call lets GridLineStyle override
        /// the designer's grid settings.
        /// </summary>
        internal GraphControl3BaseClass()
        {
            InitializeComponent();
            InitializeCustomProperties();
        }

        private void InitializeCustomProperties()
        {
            scatterGraph.XAxes[0].MajorDivisions.GridLineStyle = GridLineStyle;
            scatterGraph.XAxes[0].MinorDivisions.GridLineStyle = GridLineStyle;
            scatterGraph.YAxes[0].MajorDivisions.GridLineStyle = GridLineStyle;
            scatterGraph.YAxes[0].MinorDivisions.GridLineStyle = GridLineStyle;
        }

        /// <summary>
        /// Splits the parsed array into one x/y series per plotted row or column, adds a cloned
        /// plot for each series, then rounds the axis maxima. Nothing here removes plots added by
        /// earlier calls.
        /// </summary>
        private void Plot2DArrayXYGraph(double[][] datapoints, int startYArrayIndex, double xIncrement, TS_DataOrientation dataOrientation, TS_DataLayout dataLayout)
        {
            double[][] xDataPoints = null;
            double[][] yDataPoints = null;

            GraphControlHelperClass.Transform2DArray(datapoints, startYArrayIndex, xIncrement, dataOrientation, dataLayout, out xDataPoints, out yDataPoints);
            GraphControlHelperClass.CreateScatterPlots(scatterGraph, scatterPlot, xDataPoints, yDataPoints);
            GraphControlHelperClass.ScaleAxesForScatterGraph(scatterGraph);
        }

        /// <summary>
        /// A blank orientation defaults to "Row Based". Runs of whitespace collapse to one space and
        /// leading or trailing spaces are trimmed, so "  Column   Based " compares equal.
        /// </summary>
        private void InitializeDefaultValuesForPlotOptions(ref string dataLayout, ref string dataOrientation)
        {
            // After this step dataOrientation is non-null, which the Regex call below requires.
            // dataLayout gets no default and stays null or empty, so that
            // ProcessArrayInLegacyFashion can detect it.
            if (string.IsNullOrEmpty(dataOrientation) || string.IsNullOrWhiteSpace(dataOrientation))
                dataOrientation = TS_DataOrientationStrings[(int)TS_DataOrientation.RowBased];

            if (dataLayout != null)
                dataLayout = Regex.Replace(dataLayout, @"\s+", " ").Trim(); // To handle passing '  MultipleY  ' variant from VBScript where spaces may be inadvertently passed in as parameter.
            dataOrientation = Regex.Replace(dataOrientation, @"\s+", " ").Trim(); // To handle passing '   Column   Based' variant from VBScript.
        }

        /// <summary>
        /// Returns true when the layout is empty, or when neither the layout nor the orientation is
        /// known. Orientation is defaulted beforehand, so layout "Foo" with a blank orientation
        /// becomes "Row Based", is recognized, and returns false. Layout "Foo" with orientation
        /// "Diagonal" returns true.
        /// </summary>
        private bool ProcessArrayInLegacyFashion(string dataLayout, string dataOrientation)
        {
            return (string.IsNullOrEmpty(dataLayout) ||
                    (((string.Equals(dataLayout, TS_DataLayoutStrings[(int)TS_DataLayout.MultipleY], StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(dataLayout, TS_DataLayoutStrings[(int)TS_DataLayout.SingleXMultipleY], StringComparison.OrdinalIgnoreCase)) == false) &&
                     ((string.Equals(dataOrientation, TS_DataOrientationStrings[(int)TS_DataOrientation.RowBased], StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(dataOrientation, TS_DataOrientationStrings[(int)TS_DataOrientation.ColumnBased], StringComparison.OrdinalIgnoreCase)) == false)));
        }

        private void scatterGraph_Layout(object sender, LayoutEventArgs e)
        {
            GraphControlHelperClass.ScaleAxesForScatterGraph(scatterGraph);
        }

        /// <summary>
        /// Each x value is xOrigin + i * xIncrement, and the template plot itself receives the
        /// arrays. For example, origin 2, increment 0.5 and three values give x = 2, 2.5, 3. An
        /// empty array draws nothing, and the x arguments are not even converted.
        /// </summary>
        public void PlotY(object arrayData, object xOrigin, object xIncrement)
        {
            TS_ScriptingLanguage scriptingLanguage = GraphControlHelperClass.GetScriptingLanguage(arrayData);

            int rowCount = GraphControlHelperClass.GetNumberOfElements(arrayData, scriptingLanguage);
            if (rowCount > 0)
            {
                double xMinimum = Convert.ToDouble(xOrigin);
                double xIncrementValue = Convert.ToDouble(xIncrement);

                double[] xDataPoints;
                double[] yDataPoints;

                GraphControlHelperClass.Build1DArray(arrayData, rowCount, xMinimum, xIncrementValue, out xDataPoints,
                                                     out yDataPoints, scriptingLanguage);

                scatterPlot.PlotXY(xDataPoints, yDataPoints);
                GraphControlHelperClass.ScaleAxesForScatterGraph(scatterGraph);
            }
        }

        public void Plot2DArrayData(object arrayData, string dataLayout, string dataOrientation, object legacyDataOrientation, object xIncrement)
        {
            TS_ScriptingLanguage scriptingLanguage = GraphControlHelperClass.GetScriptingLanguage(arrayData);

            int rowCount = GraphControlHelperClass.GetNumberOfElements(arrayData, scriptingLanguage);
            if (rowCount > 0)
            {
                // The array is parsed before the option strings are examined, so malformed data
                // fails regardless of layout.
                double[][] xyDataPoints = GraphControlHelperClass.Build2DArray(arrayData, rowCount, scriptingLanguage);
                InitializeDefaultValuesForPlotOptions(ref dataLayout, ref dataOrientation);

                double xIncrementToPlot = 0.0;
                int startYArrayIndex = 0;
                TS_DataOrientation dataOrientationToPlot = TS_DataOrientation.RowBased;
                TS_DataLayout dataLayoutToPlot = TS_DataLayout.MultipleY;
                // On the legacy path, layout stays MultipleY, so x is the index times xIncrement.
                // Convert.ToString of a null argument gives an empty string, which means
                // row-based.
                if (ProcessArrayInLegacyFashion(dataLayout, dataOrientation))
                {
                    xIncrementToPlot = Convert.ToDouble(xIncrement);
                    if (string.Equals(Convert.ToString(legacyDataOrientation), FALSE, StringComparison.OrdinalIgnoreCase))
                        dataOrientationToPlot = TS_DataOrientation.ColumnBased;
                }
                else
                {
                    xIncrementToPlot = Convert.ToDouble(xIncrement);
                    // For SingleX-MultipleY, startYArrayIndex 1 makes row or column 0 the shared x
                    // values instead of a drawn series. A recognized orientation with an unknown
                    // layout plots as MultipleY.
                    if (string.Equals(dataLayout, TS_DataLayoutStrings[(int)TS_DataLayout.SingleXMultipleY], StringComparison.OrdinalIgnoreCase))
                    {
                        startYArrayIndex = 1;
                        dataLayoutToPlot = TS_DataLayout.SingleXMultipleY;
                    }
                    if (string.Equals(dataOrientation, TS_DataOrientationStrings[(int)TS_DataOrientation.ColumnBased], StringComparison.OrdinalIgnoreCase))
                        dataOrientationToPlot = TS_DataOrientation.ColumnBased;
                }

                Plot2DArrayXYGraph(xyDataPoints, startYArrayIndex, xIncrementToPlot, dataOrientationToPlot, dataLayoutToPlot);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.scatterGraph = new NationalInstruments.UI.WindowsForms.ScatterGraph();
            this.scatterPlot = new NationalInstruments.UI.ScatterPlot();
            this.xAxis = new NationalInstruments.UI.XAxis();
            this.yAxis = new NationalInstruments.UI.YAxis();
            ((System.ComponentModel.ISupportInitialize)(this.scatterGraph)).BeginInit();
            this.SuspendLayout();
            // 
            // scatterGraph
            // 
            this.scatterGraph.BackColor = System.Drawing.SystemColors.ControlLight;
            this.scatterGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scatterGraph.Location = new System.Drawing.Point(0, 0);
            this.scatterGraph.Name = "scatterGraph";
            this.scatterGraph.Plots.AddRange(new NationalInstruments.UI.ScatterPlot[] {
            this.scatterPlot});
            this.scatterGraph.Size = new System.Drawing.Size(325, 155);
            this.scatterGraph.TabIndex = 0;
            this.scatterGraph.UseColorGenerator = true;
            this.scatterGraph.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis});
            this.scatterGraph.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis});
            this.scatterGraph.Layout += new System.Windows.Forms.LayoutEventHandler(this.scatterGraph_Layout);
            // 
            // scatterPlot
            // 
            this.scatterPlot.ToolTipsEnabled = true;
            this.scatterPlot.XAxis = this.xAxis;
            this.scatterPlot.YAxis = this.yAxis;
            // 
            // xAxis
            // 
            this.xAxis.EndLabelsAlwaysVisible = false;
            this.xAxis.MajorDivisions.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.xAxis.MajorDivisions.GridVisible = true;
            this.xAxis.MajorDivisions.LabelFont = new System.Drawing.Font("Century", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xAxis.MinorDivisions.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.xAxis.MinorDivisions.GridVisible = true;
            // 
            // yAxis
            // 
            this.yAxis.EndLabelsAlwaysVisible = false;
            this.yAxis.MajorDivisions.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.yAxis.MajorDivisions.GridVisible = true;
            this.yAxis.MajorDivisions.LabelFont = new System.Drawing.Font("Century", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.yAxis.MinorDivisions.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.yAxis.MinorDivisions.GridVisible = true;
            // 
            // GraphControl3BaseClass
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(70, 0);
            this.Controls.Add(this.scatterGraph);
            this.Name = "GraphControl3BaseClass";
            this.Size = new System.Drawing.Size(325, 155);
            ((System.ComponentModel.ISupportInitialize)(this.scatterGraph)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private NationalInstruments.UI.WindowsForms.ScatterGraph scatterGraph;
        /// <summary>
        /// The template plot: PlotY draws into it, and CreateScatterPlot clones it for each 2D
        /// series.
        /// </summary>
        private NationalInstruments.UI.ScatterPlot scatterPlot;
        private NationalInstruments.UI.XAxis xAxis;
        private NationalInstruments.UI.YAxis yAxis;
    }
}
