namespace FenreMex
{
    /// <summary>
    /// A channel opened by OPEN_LINK on a hardware link; messages are added on it. The tag holds
    /// the Modbus slave id of its last message. It keeps its own counters, the ones of HardwareLink.
    /// </summary>
    public class SoftwareLink : HardwareLink
    {
        public string tag = "";
    }
}
