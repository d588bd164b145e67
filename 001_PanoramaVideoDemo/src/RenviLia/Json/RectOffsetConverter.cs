/*
 * Handles Unity RectOffset, a class unlike the other types here: the override gives the
 * PartialConverter base left, right, top and bottom.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class RectOffsetConverter : PartialConverter<RectOffset>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RectOffsetConverter"/> class.
        /// </summary>
        public RectOffsetConverter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"left", "right", "top", "bottom"};
        }
    }
}
