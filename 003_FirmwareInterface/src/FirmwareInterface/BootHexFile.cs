/*
 * Reads a text file in which each value is written as two hex digits plus one separator character,
 * and collects the values in order into a byte array trimmed to the number read. The result's Data
 * is sent byte by byte, with each byte checked by echo, by BootInterface.WriteBootHexFile.
 */
using System;
using System.IO;

namespace FirmwareInterface
{
    public class BootHexFile
    {
        public Byte[] Data;

        public static BootHexFile Load(String path)
        {
            BootHexFile result = new BootHexFile();

            // Fixed staging capacity of 524288 bytes; a file holding more values would index past
            // the end and throw.
            byte[] data = new byte[524288];
            int length = 0;

            using (StreamReader r = new StreamReader(path))
            {
                while (!r.EndOfStream)
                {
                    String line = r.ReadLine();
                    // Decode format: AA -+
                    //                BB  +-One value
                    //                CC -+
                    if (line.Length >= 3)
                    {
                        // Steps of 3 move from one two-digit value to the next, skipping its
                        // separator.
                        for (int i = 0; i < line.Length; i += 3)
                        {
                            data[length] = (byte)(HexFile.ParseByte(line, i));
                            length++;
                        }
                    }
                }
            }

            // Realloc the good length
            result.Data = new byte[length];
            Array.Copy(data, result.Data, length);

            return result;
        }
    }
}
