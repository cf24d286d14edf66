/*
 * Carries a list of file names as event data; the constructor keeps the given list itself, not a
 * copy.
 */
namespace Melmevan.Events
{
	using System;
	using System.Collections.Generic;

    public class FilesEventArgs : EventArgs
    {
        public List<string> Filenames { get; private set; }

        public FilesEventArgs(List<string> filenames)
        {
            this.Filenames = filenames;
        }
    }
}
