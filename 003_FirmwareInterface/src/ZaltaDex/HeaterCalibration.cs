using System;

namespace ZaltaDex
{
    /// <summary>
    /// One heater's correction polynomial A(T-35)^2 + B(T-35) + C, sent to the board with
    /// MicrocontrollerDevice.SetHeaterFactors.
    /// </summary>
    [Serializable]
    public class HeaterCalibration : TCObject
    {
        private decimal a;
        private decimal b;
        private decimal c;

        public decimal A
        {
            get { return a; }
            set { a = value; }
        }

        public decimal B
        {
            get { return b; }
            set { b = value; }
        }

        public decimal C
        {
            get { return c; }
            set { c = value; }
        }
    }
}
