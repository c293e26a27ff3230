using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GraphControl3;
using ScriptEngine;

namespace GraphHost
{
    /// <summary>
    /// Does a page's script host's part: creates GraphControl3 as COM activation would, asks it
    /// whether it may be scripted, shows it in a window and calls the method named on the command
    /// line with the arguments as strings, as a script may.
    /// </summary>
    static class Program
    {
        private const string Usage = "usage: GraphHost.exe [--js] PlotY \"<y values>\" <xFirst> <xInc>\n" +
                                     "       GraphHost.exe [--js] Plot2DArrayData \"<rows>\" \"<dataLayout>\" \"<dataOrientation>\" <legacy flag> <xInc>\n" +
                                     "values are separated by spaces or commas, rows by ';'";
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        private static bool javaScript;

        [STAThread]
        static int Main(string[] args)
        {
            javaScript = args.Length > 0 && args[0] == "--js";
            args = args.Skip(javaScript ? 1 : 0).ToArray();
            if (!(args.Length == 4 && args[0] == "PlotY") && !(args.Length == 6 && args[0] == "Plot2DArrayData"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var control = new GraphControl3.GraphControl3();
            Guid riid = IID_IDispatch;
            if (((IObjectSafety)control).SetInterfaceSafetyOptions(ref riid, INTERFACESAFE_FOR_UNTRUSTED_CALLER, INTERFACESAFE_FOR_UNTRUSTED_CALLER) != 0)
            {
                Console.Error.WriteLine("GraphControl3 refuses to be scripted by an untrusted caller; the host does not script it.");
                return 1;
            }

            Form form = new Form { Text = "GraphControl3 - " + args[0], ClientSize = new Size(480, 300) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);

            _GraphControl3 script = control;
            if (args[0] == "PlotY")
                script.PlotY(ScriptArray(Values(args[1])), args[2], args[3]);
            else
                script.Plot2DArrayData(ScriptArray(args[1].Split(';').Select(row => ScriptArray(Values(row))).ToArray()), args[2], args[3], args[4], args[5]);

            Application.Run(form);
            return 0;
        }

        private static object[] Values(string text)
        {
            return text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(value => (object)double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// A VBScript array reaches the control as object[], a JavaScript one as the script
        /// engine's array object.
        /// </summary>
        private static object ScriptArray(object[] items)
        {
            return javaScript ? JavaScriptArray.Create(items) : items;
        }
    }
}
