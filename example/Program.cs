using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RalroZo.SaveToOldStreamTool.Example
{
    /// <summary>
    /// Saves words into a file through the UCOMIStream interface.
    /// There is no COM here, so this program stands in for the COM object that would save itself.
    /// </summary>
    public class Program
    {
        public static int Main( string[] args )
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SaveToOldStreamExample FILE WORD...");
                return 1;
            }

            using (FileStream file = File.Create(args[0]))
            {
                UCOMIStream stream = new StreamObjectWrapper(file);
                for (int i = 1; i < args.Length; i++)
                {
                    byte[] line = Encoding.UTF8.GetBytes(args[i] + "\n");
                    stream.Write(line, line.Length, IntPtr.Zero);
                }
            }

            Console.Write(File.ReadAllText(args[0]));
            return 0;
        }
    }
}
