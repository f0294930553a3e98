/*
 * Loads every .brd file in a folder into Device objects and offers lookups over them: by device
 * name, by category, by firmware code, and by product code with 'X' wildcards. Add is hidden so
 * that each added device also records its category in a distinct list kept in first-seen order.
 * Matches come back as SpecificDevice values pairing a device with the product code found and the
 * software code's mask. createSpecificDevice combines the name and product-code lookups and falls
 * back to the product-code match when the two disagree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    public class Devices : List<Device>
    {
        // --------------------------------------------
        // vars

        private List<DeviceCategories> locCategories = null;
        private bool locClosing = false;

        // --------------------------------------------
        // const

        private const string ERR_OBJECT_CLOSED  = "'Devices' object already closed";

        // -------------------------------------------
        public Devices()
        {
            locClosing = false;
            locCategories = new List<DeviceCategories>();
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

            // Each device is closed before the list is cleared.
            foreach (Device item in this)
            {
                item.close();
            }
            this.Clear();
            if (locCategories != null)
                locCategories.Clear();
            locCategories = null;
        }

        // -------------------------------------------
        public List<DeviceCategories> categories
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCategories;
            }
        }

        // -------------------------------------------
        public Device this[string deviceName]
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (Device item in this)
                {
                    // Case-insensitive name comparison. The first device with that name wins, and
                    // null means not found, without logging.
                    if (String.Compare(item.name, deviceName, true) == 0)
                        return item;
                }
                return null;
            }
        }

        // -------------------------------------------
        public static Devices fromBrdFile(string folderName, ErrorUtil errorMessages, Languages languages)
        {
            if (folderName == null)
            {
                if (languages != null && errorMessages != null)
                    errorMessages.Add(languages.getMessage("MessageBrd", "FolderEmpty").Replace("%1", ""));
                return null;
            }

            Devices obj = new Devices();

            // A missing folder only logs and yields an empty collection, while a null folder name
            // yields null.
            if (!Directory.Exists(folderName))
            {
                if (languages != null)
                    Logger.LogError(languages.getMessage("MessageBrd", "FolderEmpty").Replace("%1", folderName));
                return obj;
            }

            // Devices whose file cannot be read, or whose required level is higher than the
            // running one, come back null and are left out.
            foreach (string filename in Directory.GetFiles(folderName, "*.brd"))
            {
                Device device = Device.fromBrdFile(filename, errorMessages, languages);
                if (device != null)
                    obj.Add(device);
            }

            return obj;
        }

        // -------------------------------------------
        public new void Add(Device device)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Declared with new, so it runs only when called through a Devices reference; adding
            // through a List<Device> reference skips category tracking.
            DeviceCategories currCat = device.category;
            if (!locCategories.Contains(currCat))
                locCategories.Add(currCat);
            base.Add(device);
        }

        // -------------------------------------------
        public Devices getDevicesByCategory(DeviceCategories category)
        {
            // The result is a new Devices built through the same Add, so its category list holds
            // only this category when any device matches.
            Devices devices = new Devices();
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return devices;
            }

            foreach (Device currDevice in this)
            {
                if (currDevice.category == category)
                    devices.Add(currDevice);
            }
            return devices;
        }

        // -------------------------------------------
        public List<SpecificDevice> findByProductCode(ref string productCode)
        {
            List<SpecificDevice> devices = new List<SpecificDevice>();
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return devices;
            }

            // Normalizes the caller's code through ref: only the first space-separated token is
            // kept, trimmed and upper-cased, so 'ab12x rev2' becomes 'AB12X'. The caller sees this
            // value even when nothing matches.
            productCode = productCode.Split(new char[] { ' ' })[0].Trim().ToUpper();

            foreach (Device currDevice in this)
            {
                bool findIt = false;
                foreach (SofwareCode item in currDevice)
                {
                    foreach (string val in item)
                    {
                        // Stored codes are normalized the same way before comparing.
                        string currCode = val.Split(new char[] { ' ' })[0].Trim().ToUpper();
                        if (currCode.Equals(productCode))
                        {
                            findIt = true;
                        }
                        else
                        {
                            // Filtro con X
                            string productCodeF = productCode;
                            // 'X' works as a wildcard on either side: wherever one code has 'X',
                            // the other code's character at that position becomes 'X' too, up to
                            // the shorter length. Product 'AB1X' against stored 'AB12' turns the
                            // stored code into 'AB1X' and matches. Product 'ABX2' against 'AB1X'
                            // makes both 'ABXX'. Codes of different length never compare equal.
                            if (productCodeF.Contains("X"))
                            {
                                if (currCode.Contains("X"))
                                {
                                    char[] barPF = productCodeF.ToCharArray();
                                    for (int leftIdx = 0; leftIdx < currCode.Length; leftIdx++)
                                    {
                                        if (leftIdx >= barPF.Length)
                                            break;
                                        if (currCode[leftIdx] == 'X')
                                            barPF[leftIdx] = 'X';
                                    }
                                    productCodeF = new string(barPF);
                                    // The second pass uses the product code already widened by the
                                    // first pass, so the stored code ends up with the 'X'
                                    // positions of both sides.
                                    barPF = currCode.ToCharArray();
                                    for (int leftIdx = 0; leftIdx < productCodeF.Length; leftIdx++)
                                    {
                                        if (leftIdx >= barPF.Length)
                                            break;
                                        if (productCodeF[leftIdx] == 'X')
                                            barPF[leftIdx] = 'X';
                                    }
                                    currCode = new string(barPF);
                                }
                                else
                                {
                                    char[] barPF = currCode.ToCharArray();
                                    for (int leftIdx = 0; leftIdx < productCodeF.Length; leftIdx++)
                                    {
                                        if (leftIdx >= barPF.Length)
                                            break;
                                        if (productCodeF[leftIdx] == 'X')
                                            barPF[leftIdx] = 'X';
                                    }
                                    currCode = new string(barPF);
                                }
                            }
                            else if (currCode.Contains("X"))
                            {
                                char[] barPF = productCodeF.ToCharArray();
                                for (int leftIdx = 0; leftIdx < currCode.Length; leftIdx++)
                                {
                                    if (leftIdx >= barPF.Length)
                                        break;
                                    if (currCode[leftIdx] == 'X')
                                        barPF[leftIdx] = 'X';
                                }
                                productCodeF = new string(barPF);
                            }

                            // Confronto
                            if (currCode.Equals(productCodeF))
                            {
                                findIt = true;
                            }
                        }

                        if (findIt)
                        {
                            // On a match, the ref argument is replaced by the stored product code
                            // as written in the file, wildcards included. Every loop then stops,
                            // so the list holds at most one device.
                            productCode = val;
                            devices.Add(new SpecificDevice(currDevice, productCode, item.mask));
                        }
                        if (findIt)
                            break;
                    }
                    if (findIt)
                        break;
                }
                if (findIt)
                    break;
            }
            return devices;
        }

        // -------------------------------------------
        public List<SpecificDevice> findBySwCode(string softCode)
        {
            List<SpecificDevice> devices = new List<SpecificDevice>();
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return devices;
            }

            // Upper-cased to match the stored codes, since String.Compare here is case-sensitive.
            // Every matching code in every device is returned, each paired with its first product
            // code.
            softCode = softCode.ToUpper();
            foreach (Device currDevice in this)
            {
                foreach (SofwareCode item in currDevice)
                {
                    if (String.Compare(softCode, item.code) == 0)
                    {
                        devices.Add(new SpecificDevice(currDevice, item[0], item.mask));
                    }
                }
            }
            return devices;
        }

        // -------------------------------------------
        /// <summary>
        /// Controlla che i parametri forniti siano armoniosi, risp a "Devices"
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public SpecificDevice createSpecificDevice(string productName, string productCode)
        {
            // Runs first so that productCode is normalized, or replaced by the matched stored
            // code, before the checks below use it.
            List<SpecificDevice> listPc = findByProductCode(ref productCode);
            Device dev = this[productName];

            // Check in base alla rappresentazione ProductName
            if (dev == null)
            {
                Logger.LogError("productName non valido");
                // With an unknown name, the product-code match, if any, decides the device.
                if (listPc.Count > 0)
                    return listPc[0];          // Caso in cui un codice sia corrispondente a più tipologie di device
                Logger.LogError("productName e productCode non validi");
                return null;
            }

            // Check productCode in base alla rappresentazione ProductName
            foreach (SofwareCode item in dev)
            {
                // Exact comparison. It succeeds when findByProductCode matched inside this same
                // device, or when the normalized code is stored here verbatim.
                foreach (string val in item)
                {
                    if (val.Equals(productCode))
                        return new SpecificDevice(dev, productCode, item.mask);
                }
            }
            Logger.LogError("productCode non valido per il productName indicato");
            // When name and code disagree, the product-code match wins over the named device.
            if (listPc.Count > 0)
                return listPc[0];
            return null;
        }
    }
}
