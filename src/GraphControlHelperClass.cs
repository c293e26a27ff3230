/*
 * Turns script-supplied arrays into double arrays and feeds them to the scatter graph.
 * GetScriptingLanguage picks the access path, which GetNumberOfElements and the Build methods then
 * follow: enumeration for ICollection arrays, late-bound "length" and numbered properties for
 * other objects. Transform2DArray reshapes a jagged array into per-series x and y arrays according
 * to layout and orientation. CreateScatterPlots clones the template plot for each series.
 * ScaleAxesForScatterGraph rounds each axis maximum up to a whole multiple of its major interval.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Globalization;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using static GraphControl3.GraphControl3BaseClass;

namespace GraphControl3
{
    static class GraphControlHelperClass
    {
        /// <summary>
        /// Any object that is not an ICollection counts as JavaScript, including null.
        /// </summary>
        internal static TS_ScriptingLanguage GetScriptingLanguage(object arrayObject)
        {
            TS_ScriptingLanguage scriptingLanguage = TS_ScriptingLanguage.VisualBasicScript;

            if (!(arrayObject is ICollection))
                scriptingLanguage = TS_ScriptingLanguage.JavaScript;

            return scriptingLanguage;

        }

        /// <summary>
        /// The JavaScript path asks the script object for its "length" property through reflection
        /// on the COM object and unboxes the result as int.
        /// </summary>
        internal static int GetNumberOfElements(object parentObject, TS_ScriptingLanguage scriptingLanguage)
        {
            int numberOfElements = 0;
            switch (scriptingLanguage)
            {
                case TS_ScriptingLanguage.JavaScript:
                    numberOfElements = (int)parentObject.GetType().InvokeMember("length", BindingFlags.GetProperty, null, parentObject, new object[] { }, CultureInfo.InvariantCulture);
                    break;

                case TS_ScriptingLanguage.VisualBasicScript:
                    numberOfElements = (parentObject as ICollection).Count;
                    break;
            }
            return numberOfElements;
        }

        internal static void Build1DArray(object arrayData, int rowCount, double xMinimum, double xIncrement, out double[] xDataPoints, out double[] yDataPoints, TS_ScriptingLanguage scriptingLanguage)
        {
            switch (scriptingLanguage)
            {
                case TS_ScriptingLanguage.JavaScript:
                    Build1DArrayForJavaScript(arrayData, rowCount, xMinimum, xIncrement, out xDataPoints, out yDataPoints);
                    break;

                case TS_ScriptingLanguage.VisualBasicScript:
                    Build1DArrayForVBScript(arrayData, rowCount, xMinimum, xIncrement, out xDataPoints, out yDataPoints);
                    break;

                default:
                    xDataPoints = new double[0];
                    yDataPoints = new double[0];
                    break;
            }
        }
        /// <summary>
        /// Enumeration follows element order, and the index advances only after the y value is
        /// stored. Ten elements with minimum 0 and increment 1 give x = 0..9.
        /// </summary>
        internal static void Build1DArrayForVBScript(object arrayData, int rowCount, double xMinimum, double xIncrement, out double[] xDataPoints, out double[] yDataPoints)
        {
            IEnumerable objectEnumerator = (IEnumerable)arrayData;
            int rowIndex = 0;

            xDataPoints = new double[rowCount];
            yDataPoints = new double[rowCount];

            foreach (var val in objectEnumerator)
            {
                xDataPoints[rowIndex] = xMinimum + rowIndex * xIncrement;
                yDataPoints[rowIndex++] = Convert.ToDouble(val);
            }
        }

        internal static void Build1DArrayForJavaScript(object arrayData, int rowCount, double xMinimum, double xIncrement, out double[] xDataPoints, out double[] yDataPoints)
        {
            xDataPoints = new double[rowCount];
            yDataPoints = new double[rowCount];

            for (int i = 0; i < rowCount; i++)
            {
                xDataPoints[i] = xMinimum + i * xIncrement;
                yDataPoints[i] = Convert.ToDouble(arrayData.GetType().InvokeMember(i.ToString(), BindingFlags.GetProperty, null, arrayData, new object[] { }, CultureInfo.InvariantCulture));
            }
        }

        internal static double[][] Build2DArray(object arrayData, int rowCount, TS_ScriptingLanguage scriptingLanguage)
        {
            double[][] dataPoints;
            switch (scriptingLanguage)
            {
                case TS_ScriptingLanguage.JavaScript:
                    dataPoints = Build2DArrayForJavaScript(arrayData, rowCount);
                    break;

                case TS_ScriptingLanguage.VisualBasicScript:
                    dataPoints = Build2DArrayForVBScript(arrayData, rowCount);
                    break;
                default:
                    dataPoints = new double[0][];
                    break;
            }
            return dataPoints;

        }
        /// <summary>
        /// Each row must itself be an enumerable ICollection, such as a nested array, and rows may
        /// differ in length. Row i's counter is advanced after its values are copied.
        /// </summary>
        internal static double[][] Build2DArrayForVBScript(object arrayData, int rowCount)
        {
            IEnumerable objectEnumerator = (IEnumerable)arrayData;
            double[][] dataPoints = new double[rowCount][];

            int i = 0;

            foreach (var row in objectEnumerator)
            {
                IEnumerable rowEnumerator = (IEnumerable)row;
                int colNumElements = (row as ICollection).Count;

                dataPoints[i] = new double[colNumElements];
                int j = 0;

                foreach (var val in rowEnumerator)
                {
                    dataPoints[i][j++] = Convert.ToDouble(val);
                }

                i++;
            }
            return dataPoints;
        }

        /// <summary>
        /// A null row leaves its slot in the result null. Otherwise the row's own "length" sets its
        /// width.
        /// </summary>
        internal static double[][] Build2DArrayForJavaScript(object arrayData, int rowCount)
        {
            double[][] dataPoints = new double[rowCount][];

            for (int i = 0; i < rowCount; i++)
            {
                object row = arrayData.GetType().InvokeMember(i.ToString(), BindingFlags.GetProperty,
                                                                            null, arrayData, new object[] { }, CultureInfo.InvariantCulture);
                if (row != null)
                {
                    int colNumElements = (int)row.GetType().InvokeMember("length", BindingFlags.GetProperty, null,
                                                                          row, new object[] { }, CultureInfo.InvariantCulture);
                    dataPoints[i] = new double[colNumElements];

                    for (int j = 0; j < colNumElements; j++)
                        dataPoints[i][j] = Convert.ToDouble(row.GetType().InvokeMember(j.ToString(), BindingFlags.GetProperty,
                                                                                        null, row, new object[] { }, CultureInfo.InvariantCulture));
                }
            }
            return dataPoints;
        }

        /// <summary>
        /// Row-based example: SingleXMultipleY with data [[0,1,2],[5,6,7],[8,9,10]] and start index
        /// 1 gives two series, both with x = 0,1,2 and with y = 5,6,7 and 8,9,10. With MultipleY
        /// and xIncrement 0.5, x is 0, 0.5, 1, always starting at zero.
        /// </summary>
        internal static void Transform2DArray(double[][] dataPoints, int startIndex, double xIncrement, TS_DataOrientation dataOrientation, TS_DataLayout dataLayout, out double[][] xDataPoints, out double[][] yDataPoints)
        {

            int dataArrayIndex = 0;
            if (dataOrientation == TS_DataOrientation.RowBased)
            {
                xDataPoints = new double[dataPoints.Length - startIndex][];
                yDataPoints = new double[dataPoints.Length - startIndex][];

                for (int i = startIndex; i < dataPoints.Length; i++)
                {
                    int length = dataPoints[i].Length;
                    xDataPoints[dataArrayIndex] = new double[length];
                    yDataPoints[dataArrayIndex] = new double[length];

                    for (int j = 0; j < length; j++)
                    {
                        xDataPoints[dataArrayIndex][j] = dataLayout == TS_DataLayout.SingleXMultipleY ? dataPoints[0][j] : j * xIncrement;
                        yDataPoints[dataArrayIndex][j] = dataPoints[i][j];
                    }
                    dataArrayIndex++;
                }
            }
            else
            {
                // Column-based data takes the series count from the first row's width and reads
                // column i of every row, so every row must be at least as long as the first. Under
                // SingleXMultipleY, x comes from column 0.
                xDataPoints = new double[dataPoints[0].Length - startIndex][];
                yDataPoints = new double[dataPoints[0].Length - startIndex][];

                for (int i = startIndex; i < dataPoints[0].Length; i++)
                {
                    int length = dataPoints.Length;
                    xDataPoints[dataArrayIndex] = new double[length];
                    yDataPoints[dataArrayIndex] = new double[length];

                    for (int j = 0; j < length; j++)
                    {
                        xDataPoints[dataArrayIndex][j] = dataLayout == TS_DataLayout.SingleXMultipleY ? dataPoints[j][0] : j * xIncrement;
                        yDataPoints[dataArrayIndex][j] = dataPoints[j][i];
                    }
                    dataArrayIndex++;
                }
            }

        }

        internal static void CreateScatterPlots(ScatterGraph scatterGraph, ScatterPlot templateScatterPlot, double[][] xDataPoints, double[][] yDataPoints)
        {
            for (int i = 0; i < xDataPoints.Length; i++)
                CreateScatterPlot(scatterGraph, templateScatterPlot, xDataPoints[i], yDataPoints[i]);
        }

        /// <summary>
        /// The clone copies the template's settings. LineColor is then assigned explicitly from the
        /// template before the plot is added and given its points.
        /// </summary>
        private static void CreateScatterPlot(ScatterGraph scatterGraph, ScatterPlot templateScatterPlot, double[] xDataPoints, double[] yDataPoints)
        {
            ScatterPlot newScatterPlot = (ScatterPlot)templateScatterPlot.Clone();
            newScatterPlot.LineColor = templateScatterPlot.LineColor;
            scatterGraph.Plots.Add(newScatterPlot);
            newScatterPlot.PlotXY(xDataPoints, yDataPoints);
        }

        /// <summary>
        /// Only the first axis of each direction is adjusted, and each minimum is kept.
        /// </summary>
        internal static void ScaleAxesForScatterGraph(ScatterGraph scatterGraph)
        {
            double axisMaximum = 0;

            if (GetAxisMaximum(scatterGraph.XAxes[0].Range.Maximum, scatterGraph.XAxes[0].AutoSpacingMajorInterval, out axisMaximum))
                scatterGraph.XAxes[0].Range = new Range(scatterGraph.XAxes[0].Range.Minimum, axisMaximum);

            // We have Y-axis along one side only, hence only one Y-axis present.
            if (GetAxisMaximum(scatterGraph.YAxes[0].Range.Maximum, scatterGraph.YAxes[0].AutoSpacingMajorInterval, out axisMaximum))
                scatterGraph.YAxes[0].Range = new Range(scatterGraph.YAxes[0].Range.Minimum, axisMaximum);
        }

        /// <summary>
        /// Rounds up only when the maximum exceeds the interval and is not an exact multiple.
        /// Maximum 97 with interval 10 gives 9.7 divisions, truncated to 9, so the new maximum is
        /// 100. Maximum 100 stays, and so does maximum 5 with interval 10.
        /// </summary>
        static bool GetAxisMaximum(double initialAxisMaximum, double axisInterval, out double newAxisMaximum)
        {
            bool axisMaximumWasChanged = false;
            newAxisMaximum = initialAxisMaximum;

            if (axisInterval < initialAxisMaximum)
            {
                double axisDivisions = initialAxisMaximum / axisInterval;
                long axisDivisionsWithoutRemainder = (long)axisDivisions;

                axisMaximumWasChanged = axisDivisions != axisDivisionsWithoutRemainder;
                if (axisMaximumWasChanged) newAxisMaximum = (axisDivisionsWithoutRemainder + 1) * axisInterval;
            }

            return axisMaximumWasChanged;
        }
    }
}
