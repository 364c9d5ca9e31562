using System;

namespace ZaltaDex
{
    /// <summary>
    /// A heater of the chuck (Index from TCObject) and its corner on the sensor grid, X and Y -1 or 1.
    /// </summary>
    [Serializable]
    public class HeaterInfo : TCObject
    {
        private int x;
        private int y;

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }
    }
}
