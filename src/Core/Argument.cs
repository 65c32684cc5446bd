/*
 * Holds the process command-line arguments, read once at subsystem registration before any scene
 * loads, and answers whether given flags appear among them. A single flag counts if it is given
 * bare or with a leading dash.
 */
using Core.Main;
using UnityEngine;

namespace Core
{
    public static class Argument
    {
        public static string[] Args { get; private set; }
        public static bool Exist(string arg) => Args.ContainsAny(arg, "-" + arg);
        public static bool Exist(params string[] args) => Args.ContainsAll(args);
        public static bool ExistAny(params string[] args) => Args.ContainsAny(args);
     
        #region Init
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {
            // GetCommandLineArgs puts the executable path first, so that path is also an entry of
            // Args.
            Args = System.Environment.GetCommandLineArgs();
        }
        private static void PrintArgs()
        {
            foreach (var VARIABLE in Args)
            {
                Debug.Log(VARIABLE);
            }
        }
        #endregion

        public static void Insert(params string[] values)
        {
            
        }
        public static void Insert(string values)
        {
        }
    }
}
