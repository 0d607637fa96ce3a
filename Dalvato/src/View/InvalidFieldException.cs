using System;
using System.Collections.Generic;

namespace Dalvato.View
{
    /// <summary>
    /// A form check that failed, with the entries to mark.
    /// </summary>
    public class InvalidFieldException : Exception
    {
        private readonly List<MaterialEntry> entries;

        public InvalidFieldException(string message, params MaterialEntry[] entries) : base(message)
        {
            this.entries = new List<MaterialEntry>(entries);
        }

        public List<MaterialEntry> getEntries()
        {
            return entries;
        }
    }
}
