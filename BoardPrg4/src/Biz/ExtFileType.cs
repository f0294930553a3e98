namespace BoardPrg4.Biz {
    /// <summary>
    /// kind of external file, the TT number of its file name and of the device's register
    /// </summary>
    public enum ExtFileType : byte {
        CAN_EngineControlUnit = 1,
        CAN_AutomaticVoltageRegulator = 2,
        MBUS_RenewableInverter = 3,
        WebPage = 4
    }
}
