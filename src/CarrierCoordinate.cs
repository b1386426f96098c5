using System.IO;
using System.Collections.Generic;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 坐标数栈
    /// </summary>
    public class CarrierCoordinate
    {
        /// <summary>
        /// Points keep the order they appear in the file, and GetMark and GetHole index into that
        /// order. An index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        private readonly List<PointD> _marks;
        private readonly List<PointD> _holes;
        private readonly string _filename;
        private readonly string _name;

        public int HolesCount => _holes.Count;

        public int MarksCount => _marks.Count;
        public string Name => _name;

        public IEnumerable<PointD> Marks => _marks;

        public IEnumerable<PointD> Holes => _holes;

        public PointD GetHole(int index)
        {
            return _holes[index];
        }

        public PointD GetMark(int index)
        {
            return _marks[index];
        }

        private enum ContentType
        {
            Mark,
            Hole
        }
        /// <summary>
        /// 构造一个标记编辑文件
        /// </summary>
        /// <param name="filename"></param>
        public CarrierCoordinate(string filename)
        {
            _filename = filename;

            _name = Path.GetFileNameWithoutExtension(_filename);

            _marks = new List<PointD>();
            _holes = new List<PointD>();
        }

        /// <summary>
        /// Reading appends to the existing lists, so calling this twice duplicates every point.
        /// </summary>
        public void ReadFile()
        {
            if (!File.Exists(_filename))
            {
                throw new FileNotFoundException("坐标文件", _filename);
            }

            // Lines before any section header are treated as marks.
            ContentType currentType = ContentType.Mark;
            using (var sr = new StreamReader(_filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (string.Equals(line, "Mark", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentType = ContentType.Mark;
                    }
                    else if (string.Equals(line, "Hole", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentType = ContentType.Hole;
                    }

                    // Header lines also reach this split, but they yield one field and are
                    // skipped. Only lines with at least two fields become points, and any extra
                    // fields are ignored. Empty fields, as from a leading space or a ", "
                    // separator, are dropped.
                    var sp = line.Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

                    if (sp.Length >= 2)
                    {
                        switch (currentType)
                        {
                            case ContentType.Mark:
                                _marks.Add(GetPointD(sp));
                                break;
                            case ContentType.Hole:
                                _holes.Add(GetPointD(sp));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        private PointD GetPointD(string[] data)
        {
            // Parsed with the invariant culture, so "1.5" reads the same under every locale.
            // Non-numeric text throws FormatException.
            var x = System.Convert.ToDouble(data[0], System.Globalization.CultureInfo.InvariantCulture);
            var y = System.Convert.ToDouble(data[1], System.Globalization.CultureInfo.InvariantCulture);

            return new PointD(x, y);
        }
    }
}
