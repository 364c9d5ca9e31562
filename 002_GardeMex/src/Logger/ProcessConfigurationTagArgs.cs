using System;

namespace Logger
{
    /// <summary>
    /// A tag of the line layout, e.g. "BARCODE", and the text a handler gives for it.
    /// </summary>
    public class ProcessConfigurationTagArgs : EventArgs
    {
        private string tag;
        private string tagValue;

        public ProcessConfigurationTagArgs(string tag)
        {
            this.tag = tag;
        }

        public string Tag
        {
            get { return tag; }
        }

        public string TagValue
        {
            get { return tagValue; }
            set { tagValue = value; }
        }
    }
}
