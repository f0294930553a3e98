namespace BoardPrg4.UI {
    /// <summary>
    /// indexes of MainForm's display options: PROJECT is the old visual style, where New, Read and Write work on the project
    /// </summary>
    public enum AllDisplayOptions { PROJECT = 0 }
}
