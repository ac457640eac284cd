namespace SELVETIX
{
    /// <summary>
    /// Represents a serial port input signal.
    /// </summary>
    public enum InputSignals : byte
    {
        /// <summary>
        /// CTS is 0, so a default InputSignals value reads as CTS.
        /// </summary>
        CTS,
        DSR,
        DCD,
        RI,
        RX,
    }
}
