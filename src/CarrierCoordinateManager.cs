/*
 * Loads every file in the Data folder beside the executable as a CarrierCoordinate and looks one
 * up by name. Init must run before lookups. It clears any earlier list and reads each file in
 * turn, so a file that fails to parse throws out of Init and leaves the list partly filled.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 标记编辑管理器
    /// </summary>
    internal class CarrierCoordinateManager
    {
        /// <summary>
        /// 已创建的一系列编辑数据文件
        /// </summary>
        private readonly List<CarrierCoordinate> _carrierCoordinates;
        private readonly string _dataFolder;
        /// <summary>
        /// Compares the name with each file name without its extension, ignoring case. The first
        /// match wins and null means no match; e.g. "carrier1" finds Data/Carrier1.txt.
        /// </summary>
        public CarrierCoordinate this[string name]
        {
            get
            {
                CarrierCoordinate carrierCoordinate = null;
                foreach (var coordinate in _carrierCoordinates)
                {
                    if (string.Equals(name, coordinate.Name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        carrierCoordinate = coordinate;
                        break;
                    }
                }
                return carrierCoordinate;
            }
        }

        public CarrierCoordinateManager()
        {
            _carrierCoordinates = new List<CarrierCoordinate>();
            _dataFolder = Path.Combine(MyEnvironment.ExePath, "Data");
        }

        public void Init()
        {
            _carrierCoordinates.Clear();

            if (!Directory.Exists(_dataFolder))
            {
                throw new DirectoryNotFoundException("坐标文件未找到");
            }

            // Takes every file directly in the folder, whatever its extension; subfolders are not
            // searched.
            var files = Directory.GetFiles(_dataFolder);

            foreach (var file in files)
            {
                var coordinate = new CarrierCoordinate(file);
                coordinate.ReadFile();
                _carrierCoordinates.Add(coordinate);
            }
        }
    }
}
