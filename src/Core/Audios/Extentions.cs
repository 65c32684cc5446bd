/*
 * Fallback helpers: HasValue returns the given default when a nullable struct has no value or a
 * class reference is null, and returns the target itself otherwise.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Core.Audios
{
    internal static class Extentions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static T HasValue<T>(this T? target, T @default) where T : struct => !target.HasValue ? @default : target.Value;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static T HasValue<T>(this T target, T @default) where T : class => target == null ? @default : target;
    }
}
