namespace AlriLia.Configuration
{
    /// <summary>
    /// Where the terminal is and how long to wait for it.
    /// </summary>
    public class PosConfigurationInfo
    {
        /// <summary>
        /// Working folder of the bank: journal, logs.
        /// </summary>
        public string BankFolderPath { get; set; }

        public string IpAddress { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Connection timeout and pause between attempts, ms.
        /// </summary>
        public int TimerInterval { get; set; }

        /// <summary>
        /// How many times an exchange is tried while the terminal is busy or unreachable.
        /// </summary>
        public int AttemptCounts { get; set; }

        public bool IsLoging { get; set; }
    }
}
