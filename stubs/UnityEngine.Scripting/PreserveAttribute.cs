// Stand-in for the Unity engine (UnityEngine.Scripting): PreserveAttribute (nothing is stripped here).
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
