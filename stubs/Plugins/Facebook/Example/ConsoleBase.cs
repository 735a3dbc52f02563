// Stand-in of the Facebook Unity SDK's example scenes (Facebook.Unity.Example): ConsoleBase draws no GUI;
// Button(label) is true once after Press(label). See README.md.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        private List<string> pendingPresses = new List<string>();

        public string Status { get; protected set; }
        public string LastResponse { get; protected set; }

        public void Press(string label) { pendingPresses.Add(label); }

        protected bool Button(string label) { return pendingPresses.Remove(label); }
    }
}
