using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.Text;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Elements Condition storages for AND-OR logic.
    /// </summary>
    public class AndOrCondition : IValue, IManage<AndOrCondition>
    {
        private bool locClosing;

        private bool locReverse;
        private IResource locResource;

        #region Constructors
        /// <summary>
        /// Makes an empty condition.
        /// </summary>
        public AndOrCondition()
        {
            realCtor();
        }

        /// <summary>
        /// Makes a condition with the specified values.
        /// </summary>
        /// <param name="reverse">Invert state.</param>
        /// <param name="resource">Resource to use.</param>
        public AndOrCondition(bool reverse, IResource resource)
        {
            realCtor();

            locReverse = reverse;
            locResource = resource;
        }

        /// <summary>
        /// Initialize member variables.
        /// </summary>
        private void realCtor()
        {
            locClosing = false;
            locReverse = false;
            locResource = null;
        }
        #endregion // Constructors

        #region Private constants
        private const string ERR_OBJECT_CLOSED = "'AndOrCondition' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion // Private constants

        #region Public methods
        /// <summary>
        /// Close the object.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locResource = null;
        }
        #endregion // Public methods

        #region IValue methods
        /// <summary>
        /// Sets the value to default one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            Res_Menu menu = (Res_Menu)devConf.ResourcesMenu.getLeave(0);
            locResource = menu.underlyingItem;
            locReverse = false;
        }

        /// <summary>
        /// Sets the value to minimum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            Res_Menu menu = (Res_Menu)devConf.ResourcesMenu.getLeave(0);
            locResource = menu.underlyingItem;
            locReverse = false;
        }

        /// <summary>
        /// Sets the value to maximum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            int resNumber = devConf.ResourcesMenu.getNumberOfLeaves();
            resNumber--;
            Res_Menu menu = (Res_Menu)devConf.ResourcesMenu.getLeave(resNumber);
            locResource = menu.underlyingItem;
            locReverse = true;
        }

        /// <summary>
        /// Sets the value to a random one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            int val = (int)(random.NextDouble() * (2 - 0) + 0);
            int resNumber = devConf.ResourcesMenu.getNumberOfLeaves();
            resNumber--;
            int res = (int)(random.NextDouble() * (resNumber + 1 - 0) + 0);
            Res_Menu menu = (Res_Menu)devConf.ResourcesMenu.getLeave(res);
            locResource = menu.underlyingItem;
            locReverse = val != 0;
        }

        /// <summary>
        /// Checks if the value is the default one.
        /// </summary>
        /// <returns>true if it's the default value, else otherwise</returns>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locReverse)
            {
                return false;
            }
            Res_Menu menu = (Res_Menu)devConf.ResourcesMenu.getLeave(0);
            if (!ReferenceEquals(locResource, menu.underlyingItem))
            {
                return false;
            }

            return true;
        }
        #endregion // IValue methods

        #region IManage<AndOrCondition> methods
        /// <summary>
        /// Sees if the object is equal to 'item' data.
        /// </summary>
        /// <param name="item">An object with data to compare</param>
        /// <returns>true if they are equal, false otherwise</returns>
        bool IManage<AndOrCondition>.isEqualTo(AndOrCondition item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return false;
            }
            if (locReverse != item.locReverse)
            {
                return false;
            }
            if (!ReferenceEquals(locResource, item.locResource))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies 'this' data into 'item' data.
        /// </summary>
        /// <param name="item">the destination object</param>
        void IManage<AndOrCondition>.copyTo(AndOrCondition item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return;
            }

            item.locReverse = locReverse;
            item.locResource = locResource;
        }

        /// <summary>
        /// Returns a new object containing the same data as 'this'.
        /// </summary>
        /// <returns>A new copy</returns>
        AndOrCondition IManage<AndOrCondition>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            return new AndOrCondition(locReverse, locResource);
        }
        #endregion // IManage<AndOrCondition> methods

        #region Public properties
        /// <summary>
        /// Invert source value.
        /// </summary>
        public bool reverse
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locReverse;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locReverse = value;
            }
        }

        /// <summary>
        /// Source resource.
        /// </summary>
        public IResource resource
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locResource;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locResource = value;
            }
        }
        #endregion  // Public properties

        #region Public methods
        /// <summary>
        /// Text representation format.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return (locResource == null ? "" : locResource.description()) + " (" + (locReverse ? "1" : "0") + ")";
        }
        #endregion // Public methods

        //------------
        // Attributes
        //------------
        #region Private Attributes
        /// <summary>
        /// Random number generator.
        /// </summary>
        static Random random = new Random();
        #endregion // Private Attributes
    }

    /// <summary>
    /// Class to compare AndOrCondition objects
    /// </summary>
    public class AndOrConditionComparer : IComparer<AndOrCondition>
    {
        #region Private constants
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion // Private constants

        #region IComparer<AndOrCondition> methods
        /// <summary>
        /// Compares two AndOrCondition objects.
        /// </summary>
        /// <param name="x">First item</param>
        /// <param name="y">Second item</param>
        /// <returns>
        /// A signed number indicating the relative values.
        /// </returns>
        int IComparer<AndOrCondition>.Compare(AndOrCondition x, AndOrCondition y)
        {
            if (x == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "X"));
            }
            if (y == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "Y"));
            }

            if (x == null)
            {
                if (y == null)
                {
                    return (0);
                }
                return (-1);
            }
            if (y == null)
            {
                return (1);
            }

            if (x.reverse != y.reverse)
            {
                if (!x.reverse)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            if (x.resource == null)
            {
                if (y.resource == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            if (y.resource == null)
            {
                return 1;
            }
            return x.resource.description().CompareTo(y.resource.description());
        }
        #endregion //IComparer<AndOrCondition> methods
    }

    /// <summary>
    /// Set of elements with AND-OR logic
    /// </summary>
    public class AndOrLogic : List<AndOrCondition>, IValue, IManage<AndOrLogic>
    {
        private bool locClosing;

        private bool locOrOperation;
        private String locMessageKey;

        #region Public Constants
        /// <summary>
        /// Maximum number of conditions.
        /// </summary>
        public const int MAX_ITEMS = 30;
        #endregion // Public Constants

        #region Private constants
        private const int OR_MASK = 0x0001;
        private const int INVERT_MASK = 0x8000;

        private const string ERR_OBJECT_CLOSED = "'AndOrLogic' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion // Private constants

        /// <summary>
        /// Constructor that creates an empty list.
        /// </summary>
        public AndOrLogic()
        {
            locClosing = false;

            locOrOperation = false;
            locMessageKey = "";
        }

        #region Public methods
        /// <summary>
        /// Close the object.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            foreach (AndOrCondition andOrCondition in this)
            {
                andOrCondition.close();
            }
            base.Clear();
            locMessageKey = null;
        }
        #endregion // Public methods

        #region IValue methods
        /// <summary>
        /// Sets the value to default one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locOrOperation = false;
            Clear();
        }

        /// <summary>
        /// Sets the value to minimum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            ((IValue)this).setToDefaultValue(devConf);
        }

        /// <summary>
        /// Sets the value to maximum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            ((IValue)this).setToDefaultValue(devConf);
            locOrOperation = true;
            for (int i = 0; i < MAX_ITEMS; ++i)
            {
                AndOrCondition point = new AndOrCondition();
                ((IValue)point).setToMaximumValue(devConf);
                addCondition(point);
            }
        }

        /// <summary>
        /// Sets the value to a random one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            ((IValue)this).setToDefaultValue(devConf);
            int val = random.Next(2);
            locOrOperation = val != 0;
            int size = random.Next(MAX_ITEMS);
            for (int i = 0; i < size; ++i)
            {
                AndOrCondition point = new AndOrCondition();
                ((IValue)point).setToRandomValue(devConf);

                addCondition(point);
            }
        }

        /// <summary>
        /// Checks if the value is the default one.
        /// </summary>
        /// <returns>true if it's the default value, else otherwise</returns>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (Count > 0)
            {
                return false;
            }
            if (locOrOperation)
            {
                return false;
            }

            return true;
        }
        #endregion // IValue methods

        #region IManage<AndOrLogic> methods
        /// <summary>
        /// Sees if the object is equal to 'item' data.
        /// </summary>
        /// <param name="item">An object with data to compare</param>
        /// <returns>true if they are equal, false otherwise</returns>
        bool IManage<AndOrLogic>.isEqualTo(AndOrLogic item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return false;
            }

            if (locOrOperation != item.locOrOperation)
            {
                return false;
            }
            if (Count != item.Count)
            {
                return false;
            }
            for (int i = 0; i < Count; ++i)
            {
                if (!((IManage<AndOrCondition>)this[i]).isEqualTo(item[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies 'this' data into 'item' data.
        /// </summary>
        /// <param name="item">The destination object</param>
        void IManage<AndOrLogic>.copyTo(AndOrLogic item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return;
            }

            item.locOrOperation = locOrOperation;
            item.Clear();
            for (int i = 0; i < Count; ++i)
            {
                item.addCondition(((IManage<AndOrCondition>)this[i]).clone());
            }
        }

        /// <summary>
        /// Returns a new object containing the same data as 'this'.
        /// </summary>
        /// <returns>A new copy</returns>
        AndOrLogic IManage<AndOrLogic>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            AndOrLogic newData = new AndOrLogic();
            ((IManage<AndOrLogic>)this).copyTo(newData);
            return newData;
        }
        #endregion // IManage<AndOrLogic> methods

        #region Public properties
        /// <summary>
        /// And/Or operation.
        /// </summary>
        public bool orOperation
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locOrOperation;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locOrOperation = value;
            }
        }

        /// <summary>
        /// Gets the member in an index position.
        /// </summary>
        /// <param name="index">An index value</param>
        /// <returns>The member</returns>
        public new AndOrCondition this[int index]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (index < 0)
                {
                    Logger.LogError("index less than zero");
                    return null;
                }
                if (index >= Count)
                {
                    Logger.LogError("index bigger than size");
                    return null;
                }

                return base[index];
            }
        }

        /// <summary>
        /// Language resource with the text to show.
        /// </summary>
        public String messageKey
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locMessageKey;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                if (!locMessageKey.Equals(value))
                {
                    locMessageKey = value;
                }
            }
        }
        #endregion  // Public properties

        #region Public methods
        /// <summary>
        /// Adds, if possible, a new point.
        /// </summary>
        /// <param name="item">New point to add.</param>
        /// <returns>
        /// Returns the index of new item.
        /// </returns>
        public int addCondition(AndOrCondition item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if(Count >= MAX_ITEMS)
            {
                Logger.LogError("Maximum number of conditions");
                return 0;
            }
            Add(item);
            return IndexOf(item);
        }

        /// <summary>
        /// Inserts, if possible, a new point.
        /// </summary>
        /// <param name="index">Index in list where new point is to be inserted.</param>
        /// <param name="item">New point to insert.</param>
        public int insertCondition(int index, AndOrCondition item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (Count >= MAX_ITEMS)
            {
                Logger.LogError("Maximum number of conditions");
                return 0;
            }

            Insert(index, item);
            return IndexOf(item);
        }

        /// <summary>
        /// Removes the point in a given position.
        /// </summary>
        /// <param name="pointIndex">index for the point that is to be removed</param>
        public int removeCondition(int pointIndex)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (pointIndex >= Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }

            AndOrCondition item = this[pointIndex];
            Remove(item);

            if (pointIndex >= Count)
            {
                pointIndex = Count - 1;
            }

            return pointIndex;
        }


        /// <summary>
        /// Removes all members in the list
        /// </summary>
        public new void Clear()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            for (int i = 0; i < Count; ++i)
            {
                this[i].close();
            }
            base.Clear();
        }
        #endregion // Public methods

        #region Public properties
        /// <summary>
        /// Simple comparer for use with Sort
        /// </summary>
        public static AndOrConditionComparer logicsComparer = new AndOrConditionComparer();
        #endregion 

        #region String format for parameters file
        /// <summary>
        /// Reads (reformats) the object
        /// </summary>
        /// <param name="stringValue">Data to read with file format</param>
        /// <param name="devConfig">The device configuraion</param>
        public void fromParFile(String stringValue, DeviceConfiguration devConfig)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            Clear();

            String[] items = stringValue.Split(';');
            if(items.Length >= 2)
            {
                locOrOperation = items[0].Trim().Equals("OR");
                int num = 0;
                if (int.TryParse(items[1], out num) && items.Length >= (2 + 2 * num))
                {
                    int index = 2;
                    for (int i = 0; i < num; ++i)
                    {
                        String resTag = items[index++];
                        IResource res = devConfig.findResourceByTag(resTag);
                        AndOrCondition item = new AndOrCondition(!items[index++].Trim().Equals("0"), res);
                        if (res == null)
                        {
                            Logger.LogError($"Wrong AndOrLogic operand '{resTag}'");
                        }
                        else
                        {
                            addCondition(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes (reformats) the object.
        /// </summary>
        /// <returns>Object data in file format.</returns>
        public String toParFile()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            StringBuilder result = new StringBuilder();
            if (locOrOperation)
            {
                result.Append("OR");
            }
            else
            {
                result.Append("AND");
            }

            result.Append(";");
            result.Append(Count.ToString("00"));

            for (int i = 0; i < Count; ++i)
            {
                result.Append(";");

                AndOrCondition item = this[i];
                result.Append(item.resource.codeName());
                result.Append(";");
                result.Append(item.reverse ? "1" : "0");
            }

            return result.ToString();
        }
        #endregion // String format for file

        #region Byte format for device
        /// <summary>
        /// Reads data from array of bytes.
        /// </summary>
        /// <param name="data">Byte array with data.</param>
        /// <param name="start">Index to where start reading.</param>
        /// <param name="size">Number of bytes to read</param>
        /// <param name="bigEndian">Endianness.</param>
        /// <param name="resType">Resource type.</param>
        /// <param name="resIndex">Index for resource type.</param>
        /// <param name="devConfig">The device configuration.</param>
        public void fromBynary(List<byte> data, ref int start, ref int size, bool bigEndian,
                               out int resType, out int resIndex, DeviceConfiguration devConfig)
        {
            resType = 0xFFFF;
            resIndex = 0xFFFF;
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                size = 0;
                return;
            }

            int len = 2 + // ResType + ResIndex
                      1 + // Logical OR/And
                      1 + // Logic elements
                      MAX_ITEMS * 2; // Logic elements
            if (size < len)
            {
                size = 0;
                return;
            }

            if(BinaryUtil.Sum(data, start, len) != 0)
            {
                int sIndex = start;
                Clear();

                int header = BinaryUtil.getUnsignedInt(data, sIndex, bigEndian);
                sIndex += 2;

                resType = header & 0x7C00;
                resIndex = header & 0x03FF;

                byte control = data[sIndex++];
                locOrOperation = (control & OR_MASK) != 0;

                int count = data[sIndex++];
                if (count > MAX_ITEMS)
                {
                    Logger.LogError("Too much elements in AndOrLogic");
                }
                else
                {
                    for (int i = 0; i < count; ++i)
                    {
                        int res = BinaryUtil.getUnsignedInt(data, sIndex, bigEndian);
                        sIndex += 2;

                        bool reverse = (res & INVERT_MASK) != 0;
                        int resCode = res & ~INVERT_MASK;

                        IResource resource = devConfig.findSourceResourceByNumericCode(resCode);
                        if (resource == null)
                        {
                            Logger.LogError($"Wrong AndOrLogic operand '0x{res.ToString("X4")}'");
                        }
                        else
                        {
                            AndOrCondition item = new AndOrCondition(reverse, resource);
                            addCondition(item);
                        }
                    }
                }
            }

            start += len;
            size -= len;
        }

        /// <summary>
        /// Writes data into byte array.
        /// </summary>
        /// <param name="bigEndian">Endianness.</param>
        /// <param name="resType">Resource type.</param>
        /// <param name="resIndex">Index for resource type.</param>
        /// <returns>Byte array with new data.</returns>
        public List<byte> toBynary(bool bigEndian, int resType, int resIndex)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            const int LEN = 2 + // ResType + ResIndex
                            1 + // Logical OR/And
                            1 + // Logic elements
                            MAX_ITEMS * 2; // Logic elements

            List<byte> result = ListOfByteUtil.createEmpty(LEN);
            int start = 0;

            BinaryUtil.setUnsignedInt(resType | resIndex, result, start, bigEndian);
            start += 2;

            byte control = 0;
            if (locOrOperation) control |= OR_MASK;
            result[start++] = control;

            result[start++] = (byte)Count;

            foreach (var item in this)
            {
                if (item.resource == null)
                {
                    Logger.LogError("'item.resource' is null");
                    continue;
                }

                int res = item.resource.numericCode();
                if (item.reverse)
                {
                    res |= INVERT_MASK;
                }
                BinaryUtil.setUnsignedInt(res, result, start, bigEndian);
                start += 2;
            }

            for (int i = Count; i < MAX_ITEMS; ++i)
            {
                BinaryUtil.setUnsignedInt(0, result, start, bigEndian);
                start += 2;
            }

            return result;
        }
        #endregion // Byte format for device

        #region Private Attributes
        /// <summary>
        /// Random number generator.
        /// </summary>
        static Random random = new Random();
        #endregion // Private Attributes
    }
}
