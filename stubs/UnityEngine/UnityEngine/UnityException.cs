// Stand-in for the Unity engine (UnityException): not the project's own code.
using System;

namespace UnityEngine
{
    /// <summary>What the engine throws on a misuse, e.g. comparing with a tag that is not defined.</summary>
    public class UnityException : Exception
    {
    }
}
