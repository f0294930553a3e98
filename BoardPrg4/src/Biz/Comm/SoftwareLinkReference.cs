/*
 * Holds an ID, a hardware ID and a CommResource created on construction; close() drops only the
 * resource reference.
 */
namespace BoardPrg4.Biz.Comm
{
    public class SoftwareLinkReference : ICloseable
    {
        public uint ID;
        public uint HardwareID;
        public CommResource Resource;
        
        public SoftwareLinkReference()
        {
            this.ID = 0;
            this.HardwareID = 0;
            this.Resource = new CommResource();
        }

        public void close()
        {
            this.Resource = null;
        }
    }
}
