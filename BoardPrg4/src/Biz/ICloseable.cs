namespace BoardPrg4.Biz {
    /// <summary>
    /// an object that releases what it holds when its owner closes it (see ListWithClose)
    /// </summary>
    public interface ICloseable {
        void close();
    }
}
