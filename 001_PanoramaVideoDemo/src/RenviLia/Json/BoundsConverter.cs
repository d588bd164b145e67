/*
 * Handles Unity Bounds for JSON: the override returns center and extents, the only member names
 * the PartialConverter base is given for a Bounds, so min, max and size are not listed.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class BoundsConverter: PartialConverter<Bounds>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoundsConverter"/> class.
        /// </summary>
        public BoundsConverter()
        {
        }

        void PreserveProperties()
        {
            var bounds = new Bounds();
            bounds.center = bounds.center;
            bounds.extents = bounds.extents;
        }

        protected override string[] GetPropertyNames()
        {
            return new[] { "center", "extents" };
        }
    }
}
