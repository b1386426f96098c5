// Stand-in for the vendor's vision library (it can't be had here): a group of tools run in order,
// with output links "ToolName.Result", kept as plain XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using HorizonVisionLib.Basic;

namespace HorizonVisionLib.Tools
{
    public class ToolGroup
    {
        protected bool _flag;
        protected string _message = "";
        protected int _elapsedTime;
        protected GraphicCollection _graphics = new GraphicCollection();
        protected List<ITool> _tools = new List<ITool>();
        protected OutputLinks _outputs;
        private CeImage _inputImage;

        public ToolGroup(string name)
        {
            Name = name;
            _outputs = new OutputLinks(_tools);
        }

        /// <summary>
        /// A copy with its own tools.
        /// </summary>
        public ToolGroup(ToolGroup toolGroup)
            : this(toolGroup.Name)
        {
            FromXml(toolGroup.ToXml());
            InputImage = toolGroup.InputImage;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Handed to every image tool.
        /// </summary>
        public CeImage InputImage
        {
            get { return _inputImage; }
            set
            {
                _inputImage = value;
                foreach (var tool in _tools.OfType<IImageTool>())
                {
                    tool.InputImage = value;
                }
            }
        }

        public bool Flag => _flag;

        public string Message => _message;

        public IReadOnlyList<ITool> Tools => _tools;

        public OutputLinks Outputs => _outputs;

        public int Count => _tools.Count;

        public GraphicCollection Graphics => _graphics;

        /// <summary>
        /// Runs every tool; passes when every tool accepts and every output has a value.
        /// </summary>
        public virtual void Run()
        {
            _flag = true;
            _message = "";
            _graphics.Flush();
            foreach (var t in _tools)
            {
                t.Run();
                AddToolGraphics(t);
                if (!IsAccept(t))
                {
                    _flag = false;
                    _message += string.Format("{0}: {1}\r\n", t.Name, (t as IImageTool).RunStatus.Message);
                }
            }
            _flag = _flag && _outputs.Flag;
        }

        public bool IsAccept(ITool tool)
        {
            return (tool as IImageTool)?.RunStatus.Result ?? true;
        }

        protected void AddToolGraphics(ITool tool)
        {
            if (tool is ImageTool imageTool)
            {
                _graphics.AddRange(imageTool.Graphics);
            }
        }

        public object GetOutput(int index)
        {
            return _outputs.GetValue(index);
        }

        public void LoadFromFile(string fileName)
        {
            FromXml(XElement.Load(fileName));
        }

        public void SaveToFile(string fileName)
        {
            ToXml().Save(fileName);
        }

        /// <summary>
        /// The tools, each an element named after its class with its parameters as attributes, then
        /// the output links.
        /// </summary>
        public XElement ToXml()
        {
            var x = new XElement("ToolGroup", new XAttribute("Name", Name ?? ""));
            foreach (var tool in _tools)
            {
                x.Add(new XElement(tool.GetType().Name, Parameters(tool.GetType())
                    .Select(p => new XAttribute(p.Name, Convert.ToString(p.GetValue(tool), CultureInfo.InvariantCulture)))));
            }
            foreach (string link in _outputs)
            {
                x.Add(new XElement("Output", new XAttribute("Link", link)));
            }
            return x;
        }

        /// <summary>
        /// Replaces the tools and links; on a bad element or link it throws and changes nothing.
        /// </summary>
        public void FromXml(XElement element)
        {
            var tools = new List<ITool>();
            var links = new List<string>();
            foreach (XElement x in element.Elements())
            {
                if (x.Name.LocalName == "Output")
                {
                    links.Add((string)x.Attribute("Link") ?? throw new FormatException("Output without Link"));
                    continue;
                }
                Type type = typeof(ImageTool).Assembly.GetType(typeof(ImageTool).Namespace + "." + x.Name.LocalName);
                if (type == null || !type.IsSubclassOf(typeof(ImageTool)) || type.IsAbstract)
                {
                    throw new FormatException("Unknown tool " + x.Name.LocalName);
                }
                var tool = (ImageTool)Activator.CreateInstance(type);
                foreach (XAttribute a in x.Attributes())
                {
                    PropertyInfo p = Parameters(type).FirstOrDefault(q => q.Name == a.Name.LocalName)
                        ?? throw new FormatException(x.Name.LocalName + " has no parameter " + a.Name.LocalName);
                    p.SetValue(tool, Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture));
                }
                tools.Add(tool);
            }
            foreach (string link in links)
            {
                int dot = link.LastIndexOf('.');
                if (dot < 0 || !tools.Any(t => t.Name == link.Substring(0, dot)))
                {
                    throw new FormatException("Output " + link + " names no tool");
                }
            }
            Name = (string)element.Attribute("Name") ?? Name;
            _tools.Clear();
            _tools.AddRange(tools);
            _outputs.Clear();
            _outputs.AddRange(links);
            InputImage = InputImage;
        }

        private static IEnumerable<PropertyInfo> Parameters(Type type)
        {
            return type.GetProperties()
                .Where(p => p.CanWrite && (p.PropertyType == typeof(int) || p.PropertyType == typeof(double) || p.PropertyType == typeof(string)))
                .OrderBy(p => p.Name != "Name");
        }
    }

    /// <summary>
    /// The group's output links, "ToolName.Result".
    /// </summary>
    public class OutputLinks : List<string>
    {
        private readonly List<ITool> _tools;

        internal OutputLinks(List<ITool> tools)
        {
            _tools = tools;
        }

        /// <summary>
        /// True when every link has a value.
        /// </summary>
        public bool Flag => this.All(link => TryGetValue(link, out _));

        public object GetValue(int index)
        {
            if (!TryGetValue(this[index], out object value))
            {
                throw new InvalidOperationException("Output " + this[index] + " has no value");
            }
            return value;
        }

        private bool TryGetValue(string link, out object value)
        {
            value = null;
            int dot = link.LastIndexOf('.');
            var tool = _tools.OfType<ImageTool>().FirstOrDefault(t => t.Name == link.Substring(0, dot));
            return tool != null && tool.Results.TryGetValue(link.Substring(dot + 1), out value);
        }
    }
}
