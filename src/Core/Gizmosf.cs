/*
 * Static drawing and handle helpers for circles, rectangles, spheres, cubes and lines. Every
 * method body is empty, so calls draw nothing.
 */
using UnityEngine;

namespace Core
{
    public static class Gizmosf
    {
        public static void DrawCircle(Vector3 position, Vector3 normal, float radius, Color fill, Color stroke)
        {
        }

        /// <summary>
        /// The Matrix4x4 overloads take a transform for the shape in addition to the plain-position
        /// parameters; they also do nothing.
        /// </summary>
        public static void DrawCircle(Vector3 position, Vector3 normal, float radius, Color fill, Color stroke, Matrix4x4 matrix)
        {
        }

        public static void DrawRectangle(Vector3 position, Vector2 size, Color fill, Color stroke)
        {
        }

        public static void DrawSphere(Vector3 position, float radius, Color color)
        {
        }

        public static void DrawRectangle(Vector3 position, Vector2 size, Color fill, Color stroke, Matrix4x4 matrix)
        {
        }

        public static void DrawSphere(Vector3 position, float radius, Color color, Matrix4x4 matrix)
        {
        }

        public static void DrawCube(Vector3 position, Vector3 size, Color color)
        {
        }

        public static void DrawCubeWithBorder(Vector3 position, Vector3 size, Color color, Color border)
        {
        }

        public static void DrawCubeWithBorder(Vector3 position, Vector3 size, Color color, Color border, Matrix4x4 matrix)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float thickness)
        {
        }

        /// <summary>
        /// worldPos is passed by ref, but the empty body leaves it exactly as passed.
        /// </summary>
        public static void TransformHandle(ref Vector3 worldPos)
        {
        }

        public static void TransformHandle(ref Vector2 worldPos)
        {
        }

        /// <summary>
        /// Takes the owning Transform with a local position; the ref value comes back unchanged.
        /// </summary>
        public static void LocalTransformHandle(Transform transform, ref Vector3 localPos)
        {
        }

        public static void LocalTransformHandle(Transform transform, ref Vector2 localPos)
        {
        }

    }
}
