// Stand-in for the instrument PC's digital output lines (a device: barcode reader power and light,
// board reset): keeps each line's state and logs every change on standard output.
using System;
using System.Collections.Generic;

namespace ZaltaDex
{
    public class DIO
    {
        private readonly Dictionary<int, bool> lines = new Dictionary<int, bool>();

        public void Open()
        {
            Console.WriteLine("DIO: open");
        }

        public void Close()
        {
            Console.WriteLine("DIO: close");
        }

        public void SetOutput(int line, bool value)
        {
            bool old;
            if (!lines.TryGetValue(line, out old) || old != value)
            {
                Console.WriteLine("DIO: line {0} = {1}", line, value ? 1 : 0);
            }
            lines[line] = value;
        }
    }
}
