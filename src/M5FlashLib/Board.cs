namespace M5FlashLib
{
    /// <summary>
    /// The board being programmed: its descriptor (product, micros fitted, their boot names, USB
    /// speed) and the id its FTDI adapter's card lines give.
    /// </summary>
    public class Board
    {
        public enum EnumMicroType
        {
            RX21A = 0,
            RX64M = 1
        }

        public enum EnumSpeedType
        {
            FS,
            HS
        }

        public enum microOnBoard
        {
            NONE,
            RX21A_ONLY,
            RX64M_ONLY,
            RX21A_AND_RX64M
        }

        public struct Board_desc
        {
            /// <summary>Product name, e.g. "MV255-HW05"; one starting "UNKWN" is an unknown card.</summary>
            public string Product;
            /// <summary>Nonzero when the board has that micro.</summary>
            public byte RX21A;
            public byte RX64M;
            /// <summary>Boot name (8 chars) a .mot file for that micro must carry in its S0 record.</summary>
            public string BootRX21A;
            public string BootRX64M;
            public EnumSpeedType ComSpeedType;
        }

        /// <summary>Board id 0..15 read from the adapter's card lines (RI, DSR, DCD, CTS).</summary>
        public static byte BoardConnected;

        /// <summary>Micro names, indexed by EnumMicroType.</summary>
        public static string[] micro_str = { "RX21A", "RX64M" };

        public static microOnBoard Check_micro_board(ref Board_desc board)
        {
            if (board.RX21A != 0 && board.RX64M != 0)
                return microOnBoard.RX21A_AND_RX64M;
            if (board.RX21A != 0)
                return microOnBoard.RX21A_ONLY;
            if (board.RX64M != 0)
                return microOnBoard.RX64M_ONLY;
            return microOnBoard.NONE;
        }
    }
}
