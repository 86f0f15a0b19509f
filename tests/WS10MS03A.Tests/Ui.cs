using System;
using System.Drawing;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WS10MS03A;
using Xunit;

namespace WS10MS03A.Tests
{
    /// <summary>The device stand-ins: a DC motor (type 1) on 127.0.0.1 and an RGB LED (type 2) on 127.0.0.2.</summary>
    public sealed class Devices : IDisposable
    {
        public const string Motor = "127.0.0.1", Led = "127.0.0.2", Nobody = "127.0.0.9";
        readonly TcpListener motor = DeviceStub.Stub.Start(1, Motor);
        readonly TcpListener led = DeviceStub.Stub.Start(2, Led);

        public void Dispose()
        {
            motor.Stop();
            led.Stop();
        }
    }

    [CollectionDefinition("form")]
    public class FormCollection : ICollectionFixture<Devices> { }

    /// <summary>Drives a shown Form1 the way a user would: boxes, clicks and its own timers.</summary>
    public sealed class Ui : IDisposable
    {
        public readonly Form1 Form = new Form1();

        public Ui()
        {
            Form.Show();
            Pump(100);
        }

        public T C<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, false)[0];
        }

        public string Text(string name) { return C<Control>(name).Text; }
        public bool Enabled(string name) { return C<Control>(name).Enabled; }
        public void Type(string name, string text) { C<Control>(name).Text = text; }
        public void Num(string name, int value) { C<NumericUpDown>(name).Value = value; }
        /// <summary>Clicks, then gives timer1 time to send the command before the next click.</summary>
        public void Click(string name)
        {
            C<Button>(name).PerformClick();
            Pump(250);
        }

        /// <summary>Calls a handler whose button only a file dialog enables.</summary>
        public void Handler(string name)
        {
            typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { Form, EventArgs.Empty });
        }

        public object Field(string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Link(int slot, string address)
        {
            Type("devAdr" + slot, address);
            Click("buttLnk" + slot);
        }

        /// <summary>Sets the slot's output over 0 seconds, optionally reversed.</summary>
        public void Set(int slot, int duty, bool reverse = false)
        {
            C<CheckBox>("devRev" + slot).Checked = reverse;
            Num("numPwm" + slot, duty);
            Num("numSat" + slot, 0);
            Click("buttSet" + slot);
        }

        public void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>Lets the form run until cond holds, for a few seconds at most.</summary>
        public void Until(Func<bool> cond, string what)
        {
            var end = DateTime.Now.AddSeconds(8);
            while (!cond() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            Assert.True(cond(), what);
        }

        public void Shows(string name, string text)
        {
            Until(() => Text(name) == text, name + " shows " + Text(name) + ", not " + text);
        }

        /// <summary>Waits until no poll of a slot below 'after' is still being answered.</summary>
        public void Quiet(int after)
        {
            Until(() => (int)Field("timeTick") == after + 4, "timer1 ticks");
        }

        public bool Linked(int slot)
        {
            return ((bool[])Field("devLink"))[slot] && C<TextBox>("devAdr" + slot).BackColor == Color.Lime;
        }

        public void Dispose()
        {
            Handler("button1_Click");
            Pump(300);
            Handler("button2_Click");
            Pump(100);
            Form.Dispose();
        }
    }
}
