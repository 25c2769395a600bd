namespace LibM5Ftdi
{
    /// <summary>
    /// The FTDI library's modem entry, as DialogSelectCom's CercaElementoUsb overload reads it: its
    /// COM port.
    /// </summary>
    public class ClassFTDI
    {
        public class ClassUsbM5
        {
            public string ComPort;
        }
    }
}
