/*
 * Named unit vectors for the eight directions, plus zero.
 */
using UnityEngine;

namespace VirtualInput
{
    public class NormalDirection2D
    {
        public static Vector2 ZERO = Vector2.zero;
        public static Vector2 UP = Vector2.up;
        /// <summary>
        /// Diagonals are normalized to length 1, about (0.707, 0.707), so they match the length of
        /// the axis vectors.
        /// </summary>
        public static Vector2 RIGHT_UP = (Vector2.right + Vector2.up).normalized;
        public static Vector2 RIGHT = Vector2.right;
        public static Vector2 RIGHT_DOWN = (Vector2.right + Vector2.down).normalized;
        public static Vector2 DOWN = Vector2.down;
        public static Vector2 LEFT_DOWN = (Vector2.left + Vector2.down).normalized;
        public static Vector2 LEFT = Vector2.left;
        public static Vector2 LEFT_UP = (Vector2.left + Vector2.up).normalized;
    }
}
