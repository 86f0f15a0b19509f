// Stand-in for the networked actuator device: no real device exists here. It speaks the
// program's 4-byte command protocol on TCP port 10001 and moves its outputs as a device would.
//   DeviceStub TYPE [ADDRESS]    TYPE 1 DC motor, 2 RGB LED, 3 lamp, 4 fan; ADDRESS 127.0.0.1
// Each accepted connection is one device of TYPE with its own state.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStub
{
    public static class Stub
    {
        public const int Port = 10001;

        static void Main(string[] args)
        {
            if (args.Length < 1 || args[0].Length != 1 || args[0][0] < '1' || args[0][0] > '4')
            {
                Console.WriteLine("usage: DeviceStub TYPE [ADDRESS]   (TYPE 1 to 4)");
                Environment.Exit(2);
            }
            string address = args.Length > 1 ? args[1] : "127.0.0.1";
            Start(args[0][0] - '0', address);
            Console.WriteLine("device stand-in, type {0}, listening on {1}:{2}", args[0], address, Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on address; every connection becomes a device of the given type.</summary>
        public static TcpListener Start(int type, string address)
        {
            var listener = new TcpListener(IPAddress.Parse(address), Port);
            listener.Start();
            var accept = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket s = listener.AcceptSocket();
                        var device = new Device(type);
                        new Thread(() => device.Serve(s)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }         // listener stopped
                catch (ObjectDisposedException) { }
            });
            accept.IsBackground = true;
            accept.Start();
            return listener;
        }
    }

    /// <summary>One output moving in a straight line from where it stood to its target.</summary>
    class Output
    {
        double from, to, secs;
        DateTime t0 = DateTime.UtcNow;

        public double Target { get { return to; } }

        public double Now
        {
            get
            {
                double done = secs <= 0 ? 1 : (DateTime.UtcNow - t0).TotalSeconds / secs;
                return done >= 1 ? to : from + (to - from) * done;
            }
        }

        public void MoveTo(double target, double seconds)
        {
            from = Now;
            to = target;
            secs = seconds;
            t0 = DateTime.UtcNow;
        }

        public void Sync()  // a change still under way starts again from here over its seconds
        {
            if (Now != to) MoveTo(to, secs);
        }
    }

    class Device
    {
        readonly int type;
        readonly int minDuty;
        readonly Output[] outputs = { new Output(), new Output(), new Output() };  // R, G, B on type 2
        bool reverse;

        public Device(int type)
        {
            this.type = type;
            minDuty = (type == 1 || type == 4) ? 10 : 1;
        }

        public void Serve(Socket s)
        {
            var msg = new byte[4];
            try
            {
                while (true)
                {
                    for (int got = 0; got < 4; )
                    {
                        int n = s.Receive(msg, got, 4 - got, SocketFlags.None);
                        if (n == 0) return;
                        got += n;
                    }
                    byte[] answer = Handle(msg[0], msg[1], msg[2]);
                    Console.WriteLine("type {0} got [{1}, {2}, {3}, {4}]", type, msg[0], msg[1], msg[2], msg[3]);
                    if (answer != null) s.Send(answer);
                }
            }
            catch (SocketException) { }
            finally { s.Close(); }
        }

        byte[] Handle(byte code, byte value, byte sec)
        {
            switch (code)
            {
                case 8: return new byte[] { (byte)type, (byte)minDuty, 0, 0, 0, 0 };
                case 9: return Readings();
                case 1:
                    if (type == 2) outputs[0].MoveTo(value, sec);
                    else
                    {
                        reverse = type == 1 && value >= 128;
                        outputs[0].MoveTo(reverse ? -(value - 128) : value, sec);
                    }
                    break;
                case 2:
                case 3:
                    if (type == 2) outputs[code - 1].MoveTo(value, sec);
                    else
                    {
                        double level = Math.Abs(outputs[0].Target) + (code == 2 ? value : -value);
                        level = Math.Max(0, Math.Min(100, level));
                        outputs[0].MoveTo(reverse ? -level : level, sec);
                    }
                    break;
                case 4:
                    foreach (Output o in outputs) o.MoveTo(0, 0);
                    break;
                case 5:
                    foreach (Output o in outputs) o.Sync();
                    break;
            }
            return null;
        }

        byte[] Readings()
        {
            if (type == 2)
                return new byte[] { Level(0), Level(1), Level(2), 0, 0, 0 };
            double now = outputs[0].Now;
            int level = Level(0);
            int rpm = (type != 3 && level >= minDuty) ? level * 30 : 0;
            int mA = level * 20;
            return new byte[] { (byte)(level + (now < 0 ? 128 : 0)), (byte)(rpm >> 8), (byte)rpm,
                                (byte)(mA >> 8), (byte)mA, 0 };
        }

        byte Level(int i)
        {
            return (byte)Math.Round(Math.Abs(outputs[i].Now));
        }
    }
}
