/*
 * Holds a job number and job notes in four JobSingleInformation copies: a default, the one being
 * edited, the one read from the device and the last saved one. fromParFile and toParFile move the
 * edited copy to and from "@COMMESSA=" and "@NOTE=" text lines. The IEditableItem methods copy
 * between the copies and compare them to report whether the edit is unsent or unsaved. Both
 * classes keep a closed flag; once close has run, each member logs an error and returns a neutral
 * value instead of touching the released fields.
 */
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using System;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Plain holder for a number and notes pair. Equality, copy and clone are explicit IManage
    /// members, so callers must cast to the interface to reach them.
    /// </summary>
    public class JobSingleInformation : IManage<JobSingleInformation>
    {
        /// <summary>
        /// Set once by close. Every member tests it first, so nothing ever reads the fields after
        /// close has set them to null.
        /// </summary>
        private bool locClosing;

        private string locNumber;
        private string locNotes;

        /* errors */
        private const string ERR_OBJECT_CLOSED = "'JobSingleInformation' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";

        /// <summary>
        /// Both fields start as empty strings rather than null, so two fresh instances compare
        /// equal.
        /// </summary>
        public JobSingleInformation()
        {
            locClosing = false;
            locNumber = "";
            locNotes = "";
        }

        /// <summary>
        /// A second close only logs an error. The fields are nulled, but they stay unreachable
        /// because every accessor returns early once the flag is set.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locNumber = null;
            locNotes = null;
        }

        public string number
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumber;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locNumber = value;
            }
        }

        public string notes
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNotes;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locNotes = value;
            }
        }

        /* IManage<JobSingleInformation> */

        bool IManage<JobSingleInformation>.isEqualTo(JobSingleInformation item)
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

            // String.Compare is case-sensitive and treats null as equal only to null, so "A1" and
            // "a1" make the items differ.
            if (String.Compare(locNumber, item.locNumber) != 0)
            {
                return false;
            }
            if (String.Compare(locNotes, item.locNotes) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes through the target's public setters. If the target is already closed, those
        /// setters log an error and drop the values.
        /// </summary>
        void IManage<JobSingleInformation>.copyTo(JobSingleInformation item)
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

            item.number = this.locNumber;
            item.notes = this.locNotes;
        }

        /// <summary>
        /// The clone gets the same number and notes through copyTo, and it has its own open closed
        /// flag.
        /// </summary>
        JobSingleInformation IManage<JobSingleInformation>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            JobSingleInformation item = new JobSingleInformation();
            ((IManage<JobSingleInformation>)this).copyTo(item);
            return item;
        }
    }

    /* ******* */

    public class JobInformation : IValue, IEditableItem
    {
        private bool locClosing;

        /// <summary>
        /// Nothing in this class writes to locDefault after construction. locOnEdit takes parsed
        /// and user values, callers fill locOnDevice through onDevice, and locSaved keeps what
        /// copyEditToSaved last stored.
        /// </summary>
        private JobSingleInformation locDefault;
        private JobSingleInformation locOnEdit;
        private JobSingleInformation locOnDevice;
        private JobSingleInformation locSaved;

        /* errors */
        private const string ERR_OBJECT_CLOSED = "'JobInformation' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";

        public JobInformation()
        {
            locClosing = false;

            locDefault = new JobSingleInformation();
            locOnEdit = new JobSingleInformation();
            locOnDevice = new JobSingleInformation();
            locSaved = new JobSingleInformation();
        }

        /// <summary>
        /// Each holder is closed before the reference is dropped, so any reference a caller kept
        /// from onEdit or onDevice becomes closed as well.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locDefault.close();
            locDefault = null;

            locOnEdit.close();
            locOnEdit = null;

            locOnDevice.close();
            locOnDevice = null;

            locSaved.close();
            locSaved = null;
        }

        /// <summary>
        /// Returns the live edit copy, not a clone, so callers change it in place. With no setter,
        /// it stays the same instance until close.
        /// </summary>
        public JobSingleInformation onEdit
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnEdit;
            }
        }

        public JobSingleInformation onDevice
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnDevice;
            }
        }

        /// <summary>
        /// Fills only the edit copy. The device and saved copies are left untouched, and a key
        /// missing from lines keeps its previous value.
        /// </summary>
        public void fromParFile(string[] lines)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (lines == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "lines"));
                return;
            }

            // FOUND is a bit mask: 1 marks @COMMESSA, 2 marks @NOTE, and the loop stops at 3.
            // Until then a repeated key overwrites the earlier value, so @COMMESSA=A, @COMMESSA=B,
            // @NOTE=x leaves number B. A key line that splits into fewer than two pieces still
            // sets its bit but leaves the field unchanged. StartsWith is a prefix test, so a line
            // beginning @NOTES also counts as @NOTE.
            int FOUND = 0;
            foreach (string line in lines)
            {
                if (line.StartsWith("@COMMESSA"))
                {
                    FOUND |= 1;
                    string[] splits = StringUtil.splitOnFirstEqual(line);
                    if (splits.Length >= 2)
                    {
                        locOnEdit.number = splits[1].Trim();
                    }
                }
                if (line.StartsWith("@NOTE"))
                {
                    FOUND |= 2;
                    string[] splits = StringUtil.splitOnFirstEqual(line);
                    if (splits.Length >= 2)
                    {
                        locOnEdit.notes = splits[1].Trim();
                    }
                }
                if (FOUND == (1 | 2))
                {
                    break;
                }
            }
        }

        public string[] toParFile()
        {
            string[] ret = new string[2];
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return ret;
            }

            // Values are written untrimmed. fromParFile trims them when reading back, so leading
            // and trailing spaces are lost on a round trip.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("@COMMESSA");
            sb.Append("=");
            sb.Append(locOnEdit.number);
            ret[0] = sb.ToString();

            sb.Clear();
            sb.Append("@NOTE");
            sb.Append("=");
            sb.Append(locOnEdit.notes);
            ret[1] = sb.ToString();

            return ret;
        }

        /************/
        /* IValue   */
        /************/

        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
        }
        /// <summary>
        /// True when the edit copy equals locDefault, which keeps its constructor values because
        /// this class never writes to it afterwards.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IManage<JobSingleInformation>)locDefault).isEqualTo(locOnEdit);
        }

        /* IEditableItem */

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<JobSingleInformation>)locOnDevice).copyTo(locOnEdit);
        }
        /// <summary>
        /// After this call isSaved reports true until onEdit changes again. devConf is not used.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<JobSingleInformation>)locOnEdit).copyTo(locSaved);
        }
        /// <summary>
        /// True when the edit copy differs from the values read from the device. A closed object
        /// reports true, meaning different.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            return !((IManage<JobSingleInformation>)locOnEdit).isEqualTo(locOnDevice);
        }
        /// <summary>
        /// Compares the edit copy with the saved copy, so an edit copy that was never changed from
        /// its initial values reads as saved.
        /// </summary>
        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IManage<JobSingleInformation>)locOnEdit).isEqualTo(locSaved);
        }
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
        }
        /// <summary>
        /// While open, the item is always enabled and visible, and setEnabled ignores its
        /// arguments.
        /// </summary>
        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
    }
}
