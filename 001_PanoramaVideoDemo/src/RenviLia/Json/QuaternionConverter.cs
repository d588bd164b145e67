/*
 * Handles Unity Quaternion for JSON: the override gives the PartialConverter base the four raw
 * components x, y, z and w rather than Euler angles.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class QuaternionConverter : PartialConverter<Quaternion>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuaternionConverter"/> class.
        /// </summary>
        public QuaternionConverter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"x", "y", "z", "w"};
        }
    }
}
