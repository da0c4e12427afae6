// Stand-in for the label printer, a device: socat joins its standard input and output to a
// pseudo-terminal. A job runs from STX to ETX; it answers ACK when the job begins with ESC A and
// ends with ESC Z, else NAK, and ACK to a CAN outside a job.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace printer
{
    static class Program
    {
        static void Main()
        {
            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            StringBuilder job = new StringBuilder();    // one char a byte
            int c;
            int image = 0;
            while ((c = input.ReadByte()) >= 0)
            {
                if (job.Length == 0 && c != 0x02)
                {
                    if (c == 0x18) Answer(output, 0x06);
                    continue;
                }
                job.Append((char)c);
                if (image > 0)
                {
                    image--;
                    continue;
                }
                // ESC "GM", five digits n and "," are followed by n bytes of image data.
                Match gm = Regex.Match(job.ToString(Math.Max(0, job.Length - 9), Math.Min(9, job.Length)), "^\x1bGM([0-9]{5}),$");
                if (gm.Success)
                {
                    image = int.Parse(gm.Groups[1].Value);
                }
                else if (c == 0x03)
                {
                    string text = job.ToString();
                    bool ok = text.StartsWith("\x02\u001bA", StringComparison.Ordinal) && text.EndsWith("\x1bZ\x03", StringComparison.Ordinal);
                    Answer(output, ok ? (byte)0x06 : (byte)0x15);
                    Console.Error.WriteLine("job of {0} bytes: {1}", text.Length, ok ? "ACK" : "NAK");
                    job.Clear();
                }
            }
        }

        static void Answer(Stream output, byte answer)
        {
            output.WriteByte(answer);
            output.Flush();
        }
    }
}
