/*
 * Event arguments that carry one string, set at construction and read through String.
 */
using System;

namespace TorvaTia
{
    public class StringEventArgs : EventArgs
    {
        private string text;

        public StringEventArgs(string text)
        {
            this.text = text;
        }

        public string String { get { return this.text; } }
    }
}
