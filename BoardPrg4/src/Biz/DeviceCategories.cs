namespace BoardPrg4.Biz {
    /// <summary>
    /// device category, the Category number of the device file ([CONFIG]); other numbers group devices apart
    /// </summary>
    public enum DeviceCategories { OTHER = 0 }
}
