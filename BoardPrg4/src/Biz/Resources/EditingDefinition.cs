namespace BoardPrg4.Biz.Resources {
    /// <summary>
    /// editing mode of a parameter in the device file; EditString and EditBits are followed by the size (EditString + 12: 12 characters), EditList to EditSetOfBits are lists of texts
    /// </summary>
    public enum EditingDefinition {
        EditNumeric = 0,
        EditNumericList = 1,
        EditNumericTextList = 2,
        EditTime = 3,
        EditIP = 4,
        EditMacAddress = 5,
        EditList = 10,
        EditSetOfBits = 19,
        EditString = 100,
        EditBits = 200
    }
}
