/*
 * Handles Unity Vector4 for JSON: the override gives the PartialConverter base the component names
 * x, y, z and w.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class Vector4Converter : PartialConverter<Vector4>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Vector4Converter"/> class.
        /// </summary>
        public Vector4Converter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"x", "y", "z", "w"};
        }
    }
}
