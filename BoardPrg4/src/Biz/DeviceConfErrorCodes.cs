namespace BoardPrg4.Biz {
    /// <summary>
    /// result of loading and saving a device configuration, and of reading the controller id; the names are keys of the language section Result
    /// </summary>
    public enum DeviceConfErrorCodes { none, fileNotFound, errorLoading, errorSaving }
}
