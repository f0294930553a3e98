namespace BoardPrg4.Biz {
    /// <summary>
    /// row argument of BrdFileManager.formatError for errors that belong to no line of the file
    /// </summary>
    public static class ErrorLevel {
        public const int Error = 0;
    }
}
