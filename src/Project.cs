/*
 * Holds a named list of vision jobs plus a nozzle pose and a photo pose, and stores them in an XML
 * file. Save creates a folder named after the project and writes Name.hvs there. Its root Project
 * element holds each job's own element, then NozzlePosition and PhotoPosition with X, Y and R.
 * LoadFromFile reverses this and rebuilds each job with a camera setting chosen from its name.
 * Jobs are looked up by trigger command.
 */
namespace horizon.CleaningMachineLib
{
  using horizon.CleaningMachineLib.Camera;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  internal class Project
  {
    private readonly List<VisionJob> _visionJobs;
    public List<VisionJob> VisionJobs => _visionJobs;
    public bool IsDirty { get; set; }
    public string Name { get; set; }
    public Pose2D NozzlePosition { get; set; }
    public Pose2D PhotoPosition { get; set; }

    /// <summary>
    /// Returns the first job whose TriggerCommand equals command, or null if none does; Add accepts
    /// duplicates, so later matches are unreachable here.
    /// </summary>
    public VisionJob this[string command]
    {
      get
      {
        return _visionJobs.FirstOrDefault(visionJob => visionJob.TriggerCommand == command);
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public Project()
    {
      _visionJobs = new List<VisionJob>();
      NozzlePosition = new Pose2D();
      PhotoPosition = new Pose2D();
    }

    /// <summary>
    /// 添加视觉序列
    /// </summary>
    /// <param name="toolGroup">视觉序列</param>
    public void Add(VisionJob toolGroup)
    {
      _visionJobs.Add(toolGroup);
    }

    /// <summary>
    /// 判断视觉序列是否已存在
    /// </summary>
    /// <param name="name">视觉序列名称</param>
    public bool Contains(string name)
    {
      // Checks TriggerCommand, not a job name, matching the indexer.
      return _visionJobs.Any(toolGroup => name == toolGroup.TriggerCommand);
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save(string directory)
    {
      // Example: directory "D:\prj" and Name "A" give folder D:\prj\A and file D:\prj\A\A.hvs.
      string prjPath = System.IO.Path.Combine(directory, Name);
      if (!System.IO.Directory.Exists(prjPath)) System.IO.Directory.CreateDirectory(prjPath);

      string name = System.IO.Path.Combine(prjPath, $"{Name}.hvs");

      XDocument xDoc = new XDocument();
      XDeclaration declaration = new XDeclaration("1.0", "utf-8", "yes");
      xDoc.Declaration = declaration;

      XElement xProject = new XElement("Project");
      xProject.Add(new XAttribute("Name", Name));

      for (int i = 0; i < _visionJobs.Count; ++i)
      {
        // Each job builds its own element and also receives the .hvs path.
        xProject.Add(_visionJobs[i].Save(name));
      }

      XElement xNozzle = new XElement("NozzlePosition");
      // F3 keeps three decimals, so 1.23456 is stored as "1.235".
      xNozzle.Add(new XAttribute("X", NozzlePosition.X.ToString("F3")),
        new XAttribute("Y", NozzlePosition.Y.ToString("F3")),
        new XAttribute("R", NozzlePosition.Rotation.ToString("F3")));
      xProject.Add(xNozzle);

      XElement xPhoto = new XElement("PhotoPosition");
      xPhoto.Add(new XAttribute("X", PhotoPosition.X.ToString("F3")),
          new XAttribute("Y", PhotoPosition.Y.ToString("F3")),
          new XAttribute("R", PhotoPosition.Rotation.ToString("F3")));
      xProject.Add(xPhoto);

      xDoc.Add(xProject);
      xDoc.Save(name);
    }


    /// <summary>
    /// Load project from file
    /// </summary>
    /// <param name="filename">file name</param>
    public void LoadFromFile(string filename)
    {
      // Jobs are dropped before parsing, so a failed load leaves no jobs while Name and poses keep
      // their old values.
      _visionJobs.Clear();

      // A file containing a DTD fails to read, and no external resources are resolved.
      XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
      XDocument xDoc;
      using (XmlReader reader = XmlReader.Create(filename, settings))
      {
        xDoc = XDocument.Load(reader);
      }
      XElement xProject = xDoc.Root;
      Name = xProject.Attribute("Name").Value;

      foreach (XElement x in xProject.Elements())
      {
        // Other element names are skipped; a missing pose element leaves the earlier pose in
        // place.
        if (x.Name.LocalName == "VisionJob")
        {
          string name = x.Attribute("Name").Value;
          // A job name shorter than two characters throws here.
          string id = name.Substring(0, 2);
          CameraSetting camSetting = CameraCollection.Instance.GetCameraSetting(id);

          VisionJob visionJob = new VisionJob(name, camSetting);
          visionJob.Load(filename, x);
          _visionJobs.Add(visionJob);
        }
        else if (x.Name.LocalName == "NozzlePosition")
        {
          NozzlePosition = new Pose2D(Convert.ToDouble(x.Attribute("X").Value),
            Convert.ToDouble(x.Attribute("Y").Value), Convert.ToDouble(x.Attribute("R").Value));
        }
        else if (x.Name.LocalName == "PhotoPosition")
        {
          PhotoPosition = new Pose2D(Convert.ToDouble(x.Attribute("X").Value),
            Convert.ToDouble(x.Attribute("Y").Value), Convert.ToDouble(x.Attribute("R").Value));
        }

      }
    }
  }
}
