/*
 * Handles Unity Color for JSON: the override gives the PartialConverter base the four channel
 * names r, g, b and a, in that order.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class ColorConverter : PartialConverter<Color>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorConverter"/> class.
        /// </summary>
        public ColorConverter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"r", "g", "b", "a"};
        }
    }
}
