// Stand-in for the printer maker's sato.pt library: the RS-232C calls that frmMainForm makes,
// done through libc on the device file that the port names.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace sato.pt
{
    public struct PtRs232cParam
    {
        public string ComPort;
        public int Baudrate;
        public int Parity;
        public int Timeout;
    }

    public struct PtOutputResult
    {
        public int Ret;
    }

    public struct PtReceiveData
    {
        public int Ret;
    }

    public class PtRs232c
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, EAGAIN = 11;
        const uint CSTOPB = 0x40, PARENB = 0x100, PARODD = 0x200;
        const byte ACK = 0x06, NAK = 0x15, CAN = 0x18;
        static readonly uint[] Speeds = { 9600, 19200, 38400, 57600 };
        int handle = -1;
        int timeout;
        int status;
        volatile bool stopped;

        public int open(PtRs232cParam param)
        {
            if (string.IsNullOrEmpty(param.ComPort) || param.Baudrate < 1 || param.Baudrate > 4
                || param.Parity < 0 || param.Parity > 2)
            {
                return -2;
            }
            handle = Libc.open(param.ComPort, O_RDWR | O_NOCTTY | O_NONBLOCK);
            if (handle < 0)
            {
                return -1;
            }
            // termios: raw, 8 data bits, 1 stop bit; c_cflag is the third 32-bit field.
            byte[] termios = new byte[64];
            if (Libc.tcgetattr(handle, termios) == 0)
            {
                Libc.cfmakeraw(termios);
                Libc.cfsetspeed(termios, Speeds[param.Baudrate - 1]);
                uint cflag = BitConverter.ToUInt32(termios, 8) & ~(CSTOPB | PARENB | PARODD);
                if (param.Parity == 1) cflag |= PARENB | PARODD;
                if (param.Parity == 2) cflag |= PARENB;
                BitConverter.GetBytes(cflag).CopyTo(termios, 8);
                if (Libc.tcsetattr(handle, 0, termios) == 0)
                {
                    timeout = param.Timeout;
                    return 0;
                }
            }
            close();
            return -1;
        }

        public PtOutputResult outputLabel(byte[] data)
        {
            return new PtOutputResult { Ret = handle < 0 ? 252 : Exchange(data) };
        }

        public int getOutputStatus()
        {
            return status;
        }

        public void stop()
        {
            stopped = true;
        }

        public PtReceiveData sendCancel()
        {
            int ret = handle < 0 ? 252 : Exchange(new byte[] { CAN });
            return new PtReceiveData { Ret = ret == ACK ? 0 : ret };
        }

        public bool close()
        {
            bool closed = handle >= 0 && Libc.close(handle) == 0;
            handle = -1;
            return closed;
        }

        // Writes the data, then waits for the printer's ACK or NAK and returns it; 253 when stopped,
        // 254 on timeout, 255 on an I/O error. The window stays alive throughout.
        int Exchange(byte[] data)
        {
            stopped = false;
            status = 2;
            Stopwatch clock = Stopwatch.StartNew();
            byte[] answer = new byte[1];
            try
            {
                int done = 0;
                while (!stopped && clock.ElapsedMilliseconds < timeout)
                {
                    int n = done < data.Length
                        ? Libc.write(handle, ref data[done], (IntPtr)(data.Length - done))
                        : Libc.read(handle, answer, (IntPtr)1);
                    if (n < 0 && Marshal.GetLastWin32Error() != EAGAIN)
                    {
                        return 255;
                    }
                    if (done == data.Length)
                    {
                        status = 3;
                        if (n == 1 && (answer[0] == ACK || answer[0] == NAK))
                        {
                            return answer[0];
                        }
                    }
                    else if (n > 0)
                    {
                        done += n;
                        continue;
                    }
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                return stopped ? 253 : 254;
            }
            finally
            {
                status = 0;
            }
        }

        static class Libc
        {
            [DllImport("libc", SetLastError = true)]
            internal static extern int open(string path, int flags);
            [DllImport("libc", SetLastError = true)]
            internal static extern int read(int fd, byte[] buffer, IntPtr count);
            [DllImport("libc", SetLastError = true)]
            internal static extern int write(int fd, ref byte buffer, IntPtr count);
            [DllImport("libc")]
            internal static extern int close(int fd);
            [DllImport("libc")]
            internal static extern int tcgetattr(int fd, byte[] termios);
            [DllImport("libc")]
            internal static extern void cfmakeraw(byte[] termios);
            [DllImport("libc")]
            internal static extern int cfsetspeed(byte[] termios, uint speed);
            [DllImport("libc")]
            internal static extern int tcsetattr(int fd, int when, byte[] termios);
        }
    }
}
