// Stand-in for HALCON's tuple (HALCON can't be had here): a list of doubles.
using System;
using System.Collections.Generic;

namespace HalconDotNet
{
    public class HTuple : IDisposable
    {
        private readonly List<double> _values = new List<double>();

        public HTuple()
        {
        }

        public HTuple(double value)
        {
            _values.Add(value);
        }

        public int Length => _values.Count;

        public double this[int index] => _values[index];

        public void Append(double value)
        {
            _values.Add(value);
        }

        /// <summary>
        /// The first value.
        /// </summary>
        public static implicit operator double(HTuple tuple)
        {
            return tuple._values[0];
        }

        public void Dispose()
        {
        }
    }
}
