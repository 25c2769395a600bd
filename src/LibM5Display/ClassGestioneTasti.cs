using System.Collections.Generic;

namespace LibM5Display
{
    /// <summary>
    /// The keys pressed on the display, queued for the key field of the next requests to the M5.
    /// </summary>
    public class ClassGestioneTasti
    {
        public class classkey
        {
            public byte vfByteKeyMSB;
            public byte vfByteKeyLSB;
        }

        private readonly Queue<classkey> _tasti = new Queue<classkey>();

        public void Add(byte vfByteKeyMSB, byte vfByteKeyLSB)
        {
            lock (_tasti)
                _tasti.Enqueue(new classkey { vfByteKeyMSB = vfByteKeyMSB, vfByteKeyLSB = vfByteKeyLSB });
        }

        /// <summary>
        /// The next key to send, or the empty key (0, 0) when none is waiting.
        /// </summary>
        public classkey Preleva()
        {
            lock (_tasti)
                return _tasti.Count > 0 ? _tasti.Dequeue() : new classkey();
        }
    }
}
