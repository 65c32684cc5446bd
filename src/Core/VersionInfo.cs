/*
 * Serializable version record with a version string and a creation date, which prints itself as
 * pretty JSON.
 */
using System;
using UnityEngine;

namespace Core
{
    [Serializable]
    public class VersionInfo
    {
        public string Version;
        public string CreatedAt;

        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
