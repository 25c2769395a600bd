namespace CF
{
    /// <summary>
    /// Constants of the display protocol.
    /// </summary>
    public class CF
    {
        public const int cfIntWaitContextSwitch = LibM5Display.usrM5Display.cfIntWaitContextSwitch;
        public const int cfIntUdpMaxReceiveBufferSize = 8192;
        public const byte cfByte0x0F = 0x0F;
    }
}
