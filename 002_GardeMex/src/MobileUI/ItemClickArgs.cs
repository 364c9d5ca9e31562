using System;

namespace MobileUI
{
    public delegate void ItemClickEventHandler(object sender, ItemClickArgs e);

    public class ItemClickArgs : EventArgs
    {
        private readonly object data;

        public ItemClickArgs(object data)
        {
            this.data = data;
        }

        /// <summary>
        /// The item as it was handed to the control.
        /// </summary>
        public object Data
        {
            get { return data; }
        }
    }
}
