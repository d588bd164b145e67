/*
 * Handles Unity Vector3 for JSON: the override gives the PartialConverter base the component names
 * x, y and z.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class Vector3Converter : PartialConverter<Vector3>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Vector3Converter"/> class.
        /// </summary>
        public Vector3Converter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"x", "y", "z"};
        }
    }
}
