namespace BoardPrg4.Biz.Comm {
    /// <summary>
    /// results of the CommWrapper calls that succeeded
    /// </summary>
    public static class CommError {
        public const ModbusExceptionCode none = ModbusExceptionCode.ModbusOk;
    }

    public static class CommRetVal {
        public const ModbusExceptionCode ok = ModbusExceptionCode.ModbusOk;
    }
}
