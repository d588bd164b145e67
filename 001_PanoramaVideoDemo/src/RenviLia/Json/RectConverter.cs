/*
 * Handles Unity Rect for JSON: the override gives the PartialConverter base x, y, width and
 * height, so position and size are listed rather than min and max corners.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class RectConverter : PartialConverter<Rect>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RectConverter"/> class.
        /// </summary>
        public RectConverter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] { "x", "y", "width", "height" };
        }
    }
}
