// The example host: starts the library, shows its two controls in one window and calls
// CleaningVisionFunctions from commands typed on standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using horizon.CleaningMachineLib;

namespace Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            CleaningVisionFunctions.Init();
            var display = new MainDisplay { Dock = DockStyle.Fill };
            // The designer's sizes are for a 6 x 12 font; Mono's default font would scale the controls up.
            var edit = new ProjectEdit { Dock = DockStyle.Fill, AutoScaleMode = AutoScaleMode.None };
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(display);
            split.Panel2.Controls.Add(edit);
            var form = new Form { Text = "CleaningMachineLib example", Width = 1560, Height = 820 };
            form.Controls.Add(split);
            form.Load += (s, e) => split.SplitterDistance = 780;
            CleaningVisionFunctions.SetMainForm(display);
            form.FormClosed += (s, e) => CleaningVisionFunctions.Finalizing();
            form.Shown += (s, e) => new Thread(() => ReadCommands(form, edit)) { IsBackground = true }.Start();
            Application.Run(form);
        }

        /// <summary>
        /// Runs each command on the window's thread; the end of the input closes the window.
        /// </summary>
        private static void ReadCommands(Form form, ProjectEdit edit)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine((string)form.Invoke(new Func<string>(() => Execute(line, edit))));
                }
            }
            form.BeginInvoke(new Action(form.Close));
        }

        /// <summary>
        /// "Method arg1 arg2 …": the overload is the one taking that many arguments (the most
        /// required ones when several do); prints the return value and the out values.
        /// </summary>
        private static string Execute(string line, ProjectEdit edit)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int count = words.Length - 1;
            MethodInfo method = typeof(CleaningVisionFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == words[0])
                .Select(m => new { Method = m, Inputs = m.GetParameters().Where(p => !p.IsOut).ToList() })
                .Where(m => m.Inputs.Count(p => !p.IsOptional) <= count && count <= m.Inputs.Count)
                .OrderByDescending(m => m.Inputs.Count(p => !p.IsOptional))
                .Select(m => m.Method).FirstOrDefault();
            if (method == null)
            {
                return string.Format("error: no {0} taking {1} arguments", words[0], count);
            }
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            int next = 1;
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (!parameters[i].IsOut)
                    {
                        args[i] = next <= count ? Parse(words[next++], parameters[i].ParameterType) : parameters[i].DefaultValue;
                    }
                }
                object result = method.Invoke(null, args);
                if (method.Name == nameof(CleaningVisionFunctions.LoadProject))
                {
                    edit.UpdateProject();
                }
                var sb = new StringBuilder(method.ReturnType == typeof(void) ? "ok" : "return = " + Format(result));
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].IsOut)
                    {
                        sb.AppendFormat(", {0} = {1}", parameters[i].Name, Format(args[i]));
                    }
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ? e.InnerException : e;
                return string.Format("error: {0}: {1}", inner.GetType().Name, inner.Message.Replace(Environment.NewLine, " "));
            }
        }

        /// <summary>
        /// PointD as x,y; a list of PointD as x,y;x,y; enums by name.
        /// </summary>
        private static object Parse(string text, Type type)
        {
            if (type == typeof(PointD))
            {
                double[] xy = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new PointD(xy[0], xy[1]);
            }
            if (type == typeof(List<PointD>))
            {
                return text.Split(';').Select(s => (PointD)Parse(s, typeof(PointD))).ToList();
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case double d: return d.ToString("0.###", CultureInfo.InvariantCulture);
                case string s: return "\"" + s + "\"";
                case PointD p: return Format(p.X) + "," + Format(p.Y);
                case IEnumerable<PointD> list: return string.Join(";", list.Select(p => Format(p)));
                default: return value.ToString();
            }
        }
    }
}
