/*
 * Results are read back from the ScatterGraph that the control holds as a child, through each
 * plot's PlotData: one array of X values and one of Y values. The helpers build the same numbers
 * as VBScript or JavaScript arrays, so one test can compare the two script paths. Each helper
 * creates its own control, reads the plots and disposes the control.
 */
using System;
using System.Linq;
using GraphControl3;
using NationalInstruments.UI.WindowsForms;
using ScriptEngine;
using Xunit;

namespace GraphControl3.Tests
{
    /// <summary>
    /// Drives GraphControl3 as a host does: created with its constructor, called through
    /// _GraphControl3 with VBScript arrays (object[], a table as object[] of object[] rows) or
    /// JavaScript array objects.
    /// </summary>
    public class GraphControl3Tests
    {
        /// <summary>
        /// Columns is Rows transposed, so a column-based read of Columns should give the same
        /// series as a row-based read of Rows.
        /// </summary>
        private static readonly double[][] Rows = { new double[] { 1, 2, 4 }, new double[] { 5, 6, 7 }, new double[] { 8, 9, 10 } };
        private static readonly double[][] Columns = { new double[] { 1, 5, 8 }, new double[] { 2, 6, 9 }, new double[] { 4, 7, 10 } };

        private static ScatterGraph GraphOf(GraphControl3 control)
        {
            // Single throws if the control holds no ScatterGraph or more than one, which fails the
            // test.
            return control.Controls.OfType<ScatterGraph>().Single();
        }

        private static object VBScriptTable(double[][] rows)
        {
            // Each double is boxed into an object[] row, and the rows go into an outer object[],
            // so the control gets nested object arrays rather than double[].
            return rows.Select(row => (object)row.Cast<object>().ToArray()).ToArray();
        }

        private static object JavaScriptTable(double[][] rows)
        {
            return JavaScriptArray.Create(rows.Select(row => JavaScriptArray.Create(row.Cast<object>().ToArray())).ToArray());
        }

        private static double[] PlotY(object yData)
        {
            using (GraphControl3 control = new GraphControl3())
            {
                ((_GraphControl3)control).PlotY(yData, 1, 2);
                // This flattens the X values followed by the Y values into one array, so one
                // comparison covers both.
                return GraphOf(control).Plots.Single().PlotData.SelectMany(values => values).ToArray();
            }
        }

        /// <summary>
        /// The data of the plots that Plot2DArrayData added beside the template plot.
        /// </summary>
        private static double[][][] Plot2D(object table, string dataLayout, string dataOrientation, object legacyFlag, object xInc)
        {
            using (GraphControl3 control = new GraphControl3())
            {
                ((_GraphControl3)control).Plot2DArrayData(table, dataLayout, dataOrientation, legacyFlag, xInc);
                return GraphOf(control).Plots.Skip(1).Select(plot => plot.PlotData).ToArray();
            }
        }

        [Fact]
        public void PlotYPlotsEvenlySpacedXAndRoundsTheAxisMaximumUpToAStep()
        {
            using (GraphControl3 control = new GraphControl3())
            {
                ScatterGraph graph = GraphOf(control);
                _GraphControl3 script = control;
                // With xFirst 1 and xInc 2, the four Y values get X values 1, 3, 5 and 7.
                double[][] expected = { new double[] { 1, 3, 5, 7 }, new double[] { 3, 23, 8, 11 } };

                script.PlotY(new object[] { 3.0, 23.0, 8.0, 11.0 }, 1, 2);
                Assert.Equal(expected, graph.Plots.Single().PlotData);
                // Y runs up to 23 and the expected maximum is 25, the next multiple of 5. X runs
                // up to 7 and the expected maximum is 8, the next multiple of 2.
                Assert.Equal(25, graph.YAxes[0].Range.Maximum);
                Assert.Equal(8, graph.XAxes[0].Range.Maximum);

                // The assertion below expects that plotting an empty array leaves the earlier data
                // in place.
                script.PlotY(new object[0], 0, 1);
                Assert.Equal(expected, graph.Plots.Single().PlotData);
            }
        }

        [Fact]
        public void Plot2DArrayDataSplitsTheTableByLayoutAndOrientation()
        {
            double[] x = Rows[0];
            double[] jx = { 0, 0.5, 1 };
            // With SingleX-MultipleY, the first row is the X data shared by the others, so three
            // rows give two plots.
            double[][][] sharedX = { new[] { x, Rows[1] }, new[] { x, Rows[2] } };
            // With MultipleY, every row is Y data, and X starts at 0 and steps by the xInc of 0.5.
            double[][][] multipleY = { new[] { jx, Rows[0] }, new[] { jx, Rows[1] }, new[] { jx, Rows[2] } };
            object rows = VBScriptTable(Rows);
            object columns = VBScriptTable(Columns);

            Assert.Equal(sharedX, Plot2D(rows, "SingleX-MultipleY", "Row Based", null, 1));
            Assert.Equal(sharedX, Plot2D(columns, "SingleX-MultipleY", "Column Based", null, 1));
            // An orientation of a single space is expected to read the table as rows.
            Assert.Equal(sharedX, Plot2D(rows, "SingleX-MultipleY", " ", null, 1));
            Assert.Equal(multipleY, Plot2D(rows, "MultipleY", "Row Based", null, 0.5));
            Assert.Equal(multipleY, Plot2D(columns, "MultipleY", "Column Based", null, 0.5));
            // With an empty layout and orientation, a legacy flag of false is expected to read the
            // table as columns and true to read it as rows, in both cases as MultipleY.
            Assert.Equal(multipleY, Plot2D(columns, "", "", false, 0.5));
            Assert.Equal(multipleY, Plot2D(rows, "", "", true, 0.5));
        }

        [Fact]
        public void Plot2DArrayDataAddsToThePlotsAlreadyThere()
        {
            using (GraphControl3 control = new GraphControl3())
            {
                _GraphControl3 script = control;
                script.Plot2DArrayData(VBScriptTable(Rows), "SingleX-MultipleY", "Row Based", null, 1);
                script.Plot2DArrayData(VBScriptTable(Rows), "MultipleY", "Row Based", null, 1);
                // The template plot, plus two plots from the first call and three from the second.
                Assert.Equal(1 + 2 + 3, GraphOf(control).Plots.Count);
            }
        }

        [Fact]
        public void ObjectSafetyMarksTheDispatchInterfacesSafeToScriptAndThePersistenceOnesToInitialize()
        {
            using (GraphControl3 control = new GraphControl3())
            {
                IObjectSafety safety = control;
                Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
                Guid propertyBag = new Guid("37D84F60-42CB-11CE-8135-00AA004BB851");
                Guid other = Guid.NewGuid();
                int supported = 0, enabled = 0;

                Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled));
                // Supported 3 means both option bits 1 and 2; only bit 1, safe for an untrusted
                // caller, is enabled on the dispatch interface.
                Assert.Equal(new[] { 3, 1 }, new[] { supported, enabled });
                Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref propertyBag, ref supported, ref enabled));
                // Only bit 2 is enabled for the property bag interface.
                Assert.Equal(2, enabled);
                // 0x80004002 is the COM E_NOINTERFACE result, returned for an interface the
                // control does not know.
                Assert.Equal(unchecked((int)0x80004002), safety.GetInterfaceSafetyOptions(ref other, ref supported, ref enabled));
                Assert.Equal(0, safety.SetInterfaceSafetyOptions(ref dispatch, 1, 1));
                // The dispatch interface accepts bit 1 but refuses a request to enable bit 2.
                Assert.Equal(unchecked((int)0x80004005), safety.SetInterfaceSafetyOptions(ref dispatch, 2, 2));
            }
        }

        [Fact]
        public void JavaScriptArraysPlotLikeTheSameValuesAsVBScriptArrays()
        {
            object[] yData = { 3.0, 23.0, 8.0 };
            // A JavaScript array object built from the same items must give the same flattened X
            // and Y values as the object[] form.
            Assert.Equal(PlotY(yData), PlotY(JavaScriptArray.Create(yData)));
            Assert.Equal(Plot2D(VBScriptTable(Rows), "SingleX-MultipleY", "Row Based", null, 1),
                         Plot2D(JavaScriptTable(Rows), "SingleX-MultipleY", "Row Based", null, 1));
        }
    }
}
