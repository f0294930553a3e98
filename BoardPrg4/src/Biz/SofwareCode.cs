/*
 * Parses one SWCode_n value of a board file into a firmware code, a bit mask derived from n, and
 * the product codes it applies to, all upper-cased. The object is itself the list of those product
 * codes, so callers enumerate it directly when matching. The description is filled in later by
 * Device from a SWDescr_ line. close clears the list and strings, after which the getters log and
 * return defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    public class SofwareCode : List<string>
    {
        private string locCode;
        private string locDescription = "";
        /// <summary>
        /// A single bit taken from the SWCode_ index, and 0 until fromBrdFile sets it.
        /// </summary>
        private int locMask = 0;
        private bool locClosing = false;

        // -------------------------------------------
        // const
        
        private const string ERR_OBJECT_CLOSED  = "'SofwareCode' object already closed";
        private const string ERR_FIELD_NULL     = "'%1' field is null";

        // -------------------------------------------
        public SofwareCode()
        {
            locClosing  = false;
            locCode     = "";
            locDescription = "";
            locMask     = 0;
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

            locCode = null;
            locDescription = null;
            this.Clear();
        }

        // -------------------------------------------
        public string code
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCode;
            }
        }

        // -------------------------------------------
        public string description
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locDescription;
            }
            // Written by Device when a SWDescr_ line refers to this code's position.
            set {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locDescription = value.notNull();
            }
        }

        // -------------------------------------------
        public int mask
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locMask;
            }
        }

        // -------------------------------------------
        public static SofwareCode fromBrdFile(int codeIndex, string line)
        {
            if (line == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "line"));
                return null;
            }

            // Expects 'code, products'. For example, codeIndex 2 with 'fw12, ab1 - cd2' gives code
            // 'FW12', mask 2 and products 'AB1' and 'CD2'. Anything after a second comma is
            // ignored.
            string[] split = line.Split(new char[] { ',' });
            // A value without a comma yields null, which Device reports as a wrong line.
            if (split.Length < 2)
                return null;

            SofwareCode obj = new SofwareCode();
            obj.locCode = split[0].Trim().ToUpper();
            obj.locMask = 1 << (codeIndex-1);

            // Products are separated by '-', so a product code cannot contain a dash. Empty
            // pieces, such as the one in 'A--B', are skipped.
            string[] swList = split[1].Trim().Split(new char[] { '-' });
            foreach (string relItem in swList)
            {
                string item = relItem.Trim().ToUpper();
                if (item.Equals(""))
                    continue;
                // A repeated product within one code rejects the whole code, not just the
                // duplicate.
                if (obj.Contains(item))
                    return null;
                obj.Add(item);
            }
            return obj;
        }

        // -------------------------------------------
        public override string ToString()
        {
            string ret;
            if (locClosing)
            {
                ret = ERR_OBJECT_CLOSED;
                Logger.LogError(ret);
                return ret;
            }

            // Gives, for example, 'FW12 (0x0002) -> AB1 - CD2'. The final Substring drops the
            // trailing ' - '. With no products it cuts '-> ' instead, leaving 'FW12 (0x0002) '.
            ret = locCode + " (0x" + locMask.ToString("X4") + ") -> ";
            foreach (string item in this)
            {
                ret += item + " - ";
            }
            ret = ret.Substring(0, ret.Length - 3);
            return ret;
        }
    }
}
