// Stand-in for the M5 controller (a device): a small console program that answers on 127.0.0.1
// what Renrorix sends to the M5. It keeps real state; each side of it lives in its own file.
using System;
using System.Collections.Generic;
using System.Threading;

namespace M5Device
{
    public partial class Device
    {
        /// <summary>Guards the state below: the channels run on their own threads.</summary>
        public readonly object Lock = new object();

        /// <summary>The last command received on the command channel.</summary>
        public string LastCommand = "";

        public static void Main(string[] args)
        {
            new Device().Start(args);
            Console.WriteLine("M5Device ready");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts every side of the device that is built in.</summary>
        public void Start(string[] args)
        {
            StartCommand(args);
            StartFiles(args);
            StartDisplay(args);
            StartLoader(args);
        }

        partial void StartCommand(string[] args);
        partial void StartFiles(string[] args);
        partial void StartDisplay(string[] args);
        partial void StartLoader(string[] args);
    }
}
