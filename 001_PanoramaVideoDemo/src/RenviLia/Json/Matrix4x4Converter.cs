/*
 * Gives the PartialConverter base all 16 Matrix4x4 element names in row-major order: row 0 yields
 * m00, m01, m02 and m03, then row 1 yields m10 to m13, and so on up to m33.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace RenviLia.Json
{
    public class Matrix4x4Converter : PartialConverter<Matrix4x4>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix4x4Converter"/> class.
        /// </summary>
        public Matrix4x4Converter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            var _indexes = new[] { "0", "1", "2", "3" };
            return _indexes.SelectMany(row => _indexes.Select(column => "m" + row + column)).ToArray();
        }
    }
}
