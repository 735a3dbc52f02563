// Stand-in of the Facebook Unity SDK's example scenes (Facebook.Unity.Example): LogView keeps the log
// lines in a list and prints each with Debug.Log. See README.md.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class LogView
    {
        public static readonly List<string> Lines = new List<string>();

        public static void AddLog(string log)
        {
            Lines.Add(log);
            Debug.Log(log);
        }
    }
}
