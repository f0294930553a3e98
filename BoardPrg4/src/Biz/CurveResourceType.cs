namespace BoardPrg4.Biz {
    /// <summary>
    /// the kind of I/O a curve belongs to
    /// </summary>
    public enum CurveResourceType { AI, AO }
}
