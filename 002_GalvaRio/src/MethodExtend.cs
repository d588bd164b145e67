/*
 * Adds extension methods for Unity and .NET types. They cover signed rotation and vector angles,
 * one-axis vector edits chosen by CoordinateAxis, colour tweaks, array filling and sorting,
 * enumerable printing, a clamped linear range mapping and a multi-substring test. No state is
 * shared between them. The int array helpers change the array passed in and return that same
 * array, while the Vector3 sort returns a new array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvaRio
{
    public static class MethodExtend
    {
        #region Quaternion
        /// <summary>
        /// Turns the 0..360 z Euler angle into a signed angle with its sign flipped. For example,
        /// 30 becomes -30, 180 becomes -180, and 270 becomes 90.
        /// </summary>
        public static float GetZRotationAngle(this Quaternion _quat)
        {
            float angle = _quat.eulerAngles.z;
            if (angle > 180f)
            {
                angle = 360f - angle;
            }
            else
            {
                angle = -angle;
            }

            return angle;
        }
        #endregion

        #region Vector2 & Vector3
        /// <summary>
        /// Get angle between 2 vector and judge left/right side
        /// 
        /// return "-=" or "+=" to transform 
        /// </summary>
        /// <param name="_vector"></param>
        /// <param name="_baseVector"></param>
        /// <returns></returns>
        public static float GetVectorAngle(this Vector2 _vector, Vector2 _baseVector)
        {
            float angle = Vector2.Angle(_baseVector, _vector);

            // The Vector2 arguments convert to Vector3 with z 0, so the cross product's z is
            // positive when _vector lies counterclockwise of _baseVector, and such angles come out
            // negative. For example, base (1,0) and vector (0,1) give 90, which becomes -90.
            float vectorCross = Vector3.Cross(_baseVector, _vector).z;
            if (angle > 180f)
            {
                angle = 360f - angle;
            }
            if (vectorCross > 0f)
            {
                angle = -angle;
            }

            return angle;
        }

        public static Vector2 ToVector2(this Vector3 _v3)
        {
            return new Vector2(_v3.x, _v3.y);
        }

        /// <summary>
        /// valueZ for new z position
        /// </summary>
        /// <param name="_v2"></param>
        /// <param name="valueZ"></param>
        /// <returns></returns>
        public static Vector3 ToVector3(this Vector2 _v2, float valueZ)
        {
            return new Vector3(_v2.x, _v2.y, valueZ);
        }

        /// <summary>
        /// SetOneValue and AddOneValue compare a value with == against one axis, so a combined
        /// value such as x|y matches no branch and leaves the vector unchanged.
        /// </summary>
        public enum CoordinateAxis
        {
            x = 0b_0000_0000_0001,
            y = 0b_0000_0000_0010,
            z = 0b_0000_0000_0100
        }

        /// <summary>
        /// Overwrite Vector Value in one axis
        /// helper method to facilitate the way of changing 1 value in Position
        /// </summary>
        public static Vector3 SetOneValue(this Vector3 _v3, CoordinateAxis _axis, float value)
        {
            float x = _v3.x;
            float y = _v3.y;
            float z = _v3.z;
            // Starting from a copy of the input means an unmatched axis returns the vector as it
            // was. For example, (1,2,3) with y and 9 gives (1,9,3).
            Vector3 newPosition = _v3;
            if (_axis == CoordinateAxis.x)
            {
                newPosition = new Vector3(value, y, z);
            }
            else if (_axis == CoordinateAxis.y)
            {
                newPosition = new Vector3(x, value, z);
            }
            else if (_axis == CoordinateAxis.z)
            {
                newPosition = new Vector3(x, y, value);
            }

            return newPosition;
        }

        /// <summary>
        /// Add value in one of the axis
        /// </summary>
        public static Vector3 AddOneValue(this Vector3 _v3, CoordinateAxis _axis, float value)
        {
            float x = _v3.x;
            float y = _v3.y;
            float z = _v3.z;
            // For example, (1,2,3) with z and 2 gives (1,2,5).
            Vector3 newPosition = _v3;
            if (_axis == CoordinateAxis.x)
            {
                newPosition = new Vector3(x + value, y, z);
            }
            else if (_axis == CoordinateAxis.y)
            {
                newPosition = new Vector3(x, y + value, z);
            }
            else if (_axis == CoordinateAxis.z)
            {
                newPosition = new Vector3(x, y, z + value);
            }

            return newPosition;
        }
        #endregion

        #region Color
        public static Color SetAlpha(this Color _color, float value)
        {
            return new Color(_color.r, _color.g, _color.b, value);
        }

        /// <summary>
        /// Compares all four channels as exact floats, unlike Unity's approximate Color ==
        /// operator, so colours that differ only by rounding are reported as unequal.
        /// </summary>
        public static bool EqualColor(this Color _color, Color targetColor)
        {
            if (_color.r == targetColor.r && _color.g == targetColor.g && _color.b == targetColor.b && _color.a == targetColor.a)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Array
        /// <summary>
        /// Fills the array in place and returns the same array so that calls can be chained; a null
        /// array throws when its Length is read.
        /// </summary>
        public static int[] InitIntArray(this int[] _arr, int _value = 0)
        {
            for (int i = 0; i < _arr.Length; i++)
            {
                _arr[i] = _value;
            }
            return _arr;
        }

        public static int[] SortArray(this int[] _arr)
        {
            // Array.Sort works in place, so the caller's array is reordered as well as returned.
            Array.Sort(_arr);
            return _arr;
        }

        public static Vector3[] SortVector3Array(this Vector3[] _arr, CoordinateAxis _axis, bool _reverse = false)
        {
            // Copying into a list leaves the input array in its original order. An unmatched axis
            // skips sorting and returns the copy in input order, reversed if _reverse is set.
            List<Vector3> vectorList = new List<Vector3>(_arr);

            if (_axis == CoordinateAxis.x)
            {
                vectorList.Sort(delegate (Vector3 x, Vector3 y)
                {
                    return x.x.CompareTo(y.x);
                });
            }
            if (_axis == CoordinateAxis.y)
            {
                vectorList.Sort(delegate (Vector3 x, Vector3 y)
                {
                    return x.y.CompareTo(y.y);
                });
            }
            if (_axis == CoordinateAxis.z)
            {
                vectorList.Sort(delegate (Vector3 x, Vector3 y)
                {
                    return x.z.CompareTo(y.z);
                });
            }

            // Reversing after the ascending sort gives descending order.
            if (_reverse)
            {
                vectorList.Reverse();
            }

            return vectorList.ToArray();
        }
        #endregion

        #region IEnumerable
        public static void PrintEnumerable<T>(this IEnumerable<T> _li, bool eachItemNewLine = false)
        {
            Debug.LogFormat("Enumerable: \r\n{0}", EnumerableToString(_li, eachItemNewLine));
        }

        /// <summary>
        /// A null sequence gives an empty string, but a null element throws in ToString. For
        /// example, [1,2,3] gives "1, 2, 3", or "1,\r\n2,\r\n3" with eachItemNewLine.
        /// </summary>
        public static string EnumerableToString<T>(this IEnumerable<T> _li, bool eachItemNewLine = false)
        {
            if (_li == null)
            {
                return string.Empty;
            }

            string[] strArray = _li.Select(x => x.ToString()).ToArray();

            if (eachItemNewLine)
            {
                return string.Join(",\r\n", strArray);
            }
            else
            {
                return string.Join(", ", strArray);
            }
        }
        #endregion

        #region STL Notice
        /// <summary>
        /// Maps value linearly from the origin range to the new range and clamps it at the ends;
        /// either range may run in either direction. For example, 5 in 0..10 mapped to 100..200
        /// gives 100 + 5·100/10 = 150, and 12 gives 200. When both origin ends are equal, one of
        /// the clamps always returns first, so the division is never reached with a zero
        /// denominator.
        /// </summary>
        public static float Mapping(this float value, float originRangeLeft, float originRangeRight, float newRangeLeft, float newRangeRight)
        {
            if (originRangeRight >= originRangeLeft) // increasing
            {
                if (value <= originRangeLeft)
                {
                    return newRangeLeft;
                }
                else if (value >= originRangeRight)
                {
                    return newRangeRight;
                }
            }
            else // decreasing
            {
                // For a decreasing range such as 10..0, a value of 12 returns newRangeLeft and -1
                // returns newRangeRight.
                if (value >= originRangeLeft)
                {
                    return newRangeLeft;
                }
                else if (value <= originRangeRight)
                {
                    return newRangeRight;
                }
            }

            return newRangeLeft + ((value - originRangeLeft) * (newRangeRight - newRangeLeft) / (originRangeRight - originRangeLeft));
        }

        /// <summary>
        /// In C# the remainder keeps the dividend's sign, so -3 gives -1 (odd) and -4 gives 0
        /// (even).
        /// </summary>
        public static bool IsEven(this int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// With isEither, one matching substring is enough; otherwise all of them must match. A
        /// null or empty value returns false before testValue is read. An empty testValue gives
        /// false in either-mode and true in all-mode.
        /// </summary>
        public static bool Contains(this string value, IEnumerable<string> testValue, bool isEither = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (isEither)
            {
                foreach (string test in testValue)
                {
                    if (value.Contains(test))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                foreach (string test in testValue)
                {
                    if (!value.Contains(test))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion
    }
}
