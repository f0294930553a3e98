/*
 * Holds the units read from the UNITS section of a board file, passing each unit's change
 * notification out through one collection-level event, and offers a static helper that converts a
 * number between temperature, pressure and volume units. fromBrdFile builds the list and
 * subscribes to every unit it adds. close unsubscribes and closes each unit. A second close call
 * is only logged.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class ConfigurableUnits : List<ConfigurableUnit> {

        #region Public interface

        public delegate void UnitsModifiedEventHandler();
        public event UnitsModifiedEventHandler onModified;

        public ConfigurableUnits() { locClosing = false; }

        /// <summary>
        /// The closed flag is set before any unit is touched, so a repeated call returns at once.
        /// Each unit is unsubscribed before it is closed, so that closing it cannot raise this
        /// collection's onModified, and the list is emptied last.
        /// </summary>
        public void close() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locClosing = true;
            foreach (ConfigurableUnit unit in this) {
                unit.onModified -= someUnitModified;
                unit.close();
            }
            this.Clear();
        }

        /// <summary>
        /// Returns null only when the file manager or the parameters are missing. A missing UNITS
        /// section gives an empty collection. Each entry key in the section is handed to
        /// ConfigurableUnit.fromBrdFile, and entries for which that returns null are skipped.
        /// </summary>
        public static ConfigurableUnits fromBrdFile(BrdFileManager brdFileManager, Parameters parameters, Biz.Utility.ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) { Logger.LogError("brdFileManager is null"); return null; }
            if (parameters == null) { Logger.LogError("parameters is null"); return null; }

            ConfigurableUnits units = new ConfigurableUnits();

            BrdFileSection section = brdFileManager.getSection("UNITS", false, errorMessages, languages);
            if (section != null) {
                foreach (BrdFileEntry entry in section.Values) {
                    ConfigurableUnit unit = ConfigurableUnit.fromBrdFile(entry.key, brdFileManager, parameters, errorMessages, languages);
                    if (unit != null) {
                        // The subscription targets the new collection's handler, so a change in
                        // any loaded unit raises units.onModified.
                        unit.onModified += units.someUnitModified;
                        units.Add(unit);
                    }
                }
            }

            return units;
        }

        #endregion

        #region Private fields

        private bool locClosing;

        #endregion

        #region Private methods

        /// <summary>
        /// Forwards a single unit's change to whoever listens on the collection; with no listeners
        /// nothing happens.
        /// </summary>
        private void someUnitModified() {
            if (onModified != null) {
                onModified();
            }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Matching is exact and case-sensitive. A source unit that is not listed, or a destination
        /// that is not the partner of the source, returns the value unchanged. Examples: 100 °C to
        /// °F gives 100/5*9+32 = 212, 1 bar to psi gives 14.5037738, and 10 gal to lt gives
        /// 37.85437596.
        /// </summary>
        public static double convert(double value, string sourceUnit, string destUnit) {
            if ("°C".Equals(sourceUnit)) {
                if ("°F".Equals(destUnit)) {
                    value = (value / 5.0 * 9.0) + 32.0;
                }

                return value;
            }

            if ("°F".Equals(sourceUnit)) {
                if ("°C".Equals(destUnit)) {
                    value = (value - 32.0) / 9.0 * 5.0;
                }

                return value;
            }

            if ("bar".Equals(sourceUnit)) {
                if ("psi".Equals(destUnit)) {
                    value *= 14.5037738;
                }

                return value;
            }

            if ("psi".Equals(sourceUnit)) {
                if ("bar".Equals(destUnit)) {
                    value /= 14.5037738;
                }

                return value;
            }

            if ("lt".Equals(sourceUnit)) {
                if ("gal".Equals(destUnit)) {
                    value /= 3.785437596;
                }

                return value;
            }

            if ("gal".Equals(sourceUnit)) {
                if ("lt".Equals(destUnit)) {
                    value *= 3.785437596;
                }

                return value;
            }

            return value;
        }

        #endregion

        #region Error messages

        private const string ERR_OBJECT_CLOSED = "'ConfigurableUnits' object already closed";

        #endregion
    }
}
