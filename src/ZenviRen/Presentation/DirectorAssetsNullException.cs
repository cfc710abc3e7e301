using System;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A timeline object misses its PlayableDirector or the director's asset.
    /// </summary>
    public class DirectorAssetsNullException : Exception
    {
        public DirectorAssetsNullException(string message) : base(message)
        {
        }
    }
}
