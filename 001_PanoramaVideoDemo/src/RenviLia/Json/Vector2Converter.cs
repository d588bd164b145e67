/*
 * Handles Unity Vector2 for JSON: the override gives the PartialConverter base the two component
 * names x and y.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace RenviLia.Json
{
    public class Vector2Converter : PartialConverter<Vector2>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Vector2Converter"/> class.
        /// </summary>
        public Vector2Converter()
        {
        }

        protected override string[] GetPropertyNames()
        {
            return new[] {"x", "y"};
        }
    }
}
