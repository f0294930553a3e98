using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Per permettere l'utilizzo di "duplicazioni" all'interno dell'elenco "Codici SW e Tipologie" (Device)
    /// alcune voci devono poter appartenere a più classi di SpecificDevice contemporaneamente, questo in quanto
    /// il record che deve essere riportato deve contenere (parametro productCode della classe), oltre alla maschera
    /// di compatibilità (parametro versionMask senza significato se la classe esiste nella lista Devices).
    /// In sintesi, in questi casi, sarà presente una classe SpecificDevice con un SSD2011 e un'altro SpecificDevice
    /// con un SSD2019, e sarà cura dell'applicazione chiamante riportare il codice corretto dell'HW con i sottoinsiemi
    /// aggiuntivi.
    /// </summary>
    public class SpecificDevice
    {
        private Device locDevice;             // Può essere null se non riconosciuto (in queste condizioni l'individuazione
                                              // della categoria di device avverrà in base al codice di firmware)
        private string locProductCode;
        private int locVersionMask;
        private bool locClosing = false;

        // -------------------------------------------
        // const
        
        private const string ERR_OBJECT_CLOSED  = "'SpecificDevice' object already closed";

        // -------------------------------------------
        public SpecificDevice(Device device, string productCode, int versionMask)
        {
            locClosing      = false;
            locDevice       = device;
            locProductCode  = productCode;
            locVersionMask  = versionMask;
        }

        // -------------------------------------------
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locDevice = null;
            locProductCode = null;
        }

        // -------------------------------------------
        public Device device
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locDevice;
            }
        }

        // -------------------------------------------
        public int versionMask
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locVersionMask;
            }
        }

        // -------------------------------------------
        public string productCode
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locProductCode;
            }
        }
    }
}
