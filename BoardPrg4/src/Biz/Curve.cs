/*
 * Holds one sensor linearisation curve: a resource type, a sensor name, unit and decimal settings
 * for the original (x) and converted (y) sides, and a list of original/converted point pairs.
 * Curves are read from a parameter string, an INI-style sensor file, an XML curve file or a binary
 * record, and written back by the matching writers. When a reader finds a unit equal to a
 * converter's destination unit, it stores the converter's source unit instead and converts the
 * matching values back into it. The resource type decides which side's unit and decimals those
 * formats carry, and which side the decimals setters leave adjustable. draw plots the points,
 * converted forward for display, after gestXAxis and gestYAxis have chosen tick steps and filled
 * the range fields that getx and gety read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Implements IValue (default check and default, minimum, maximum and random fill) and
    /// IManage&lt;Curve&gt; (comparison, copy and clone) explicitly, so those members are reached
    /// only through an interface reference; each passes the point list on to the matching
    /// CurvePoints member.
    /// </summary>
    public class Curve : IValue, IManage<Curve>
    {
        /// <summary>
        /// The name and unit limits are one less than the 40-byte and 8-byte fields of the format-0
        /// binary record. The setters trim input and cut it to these lengths, logging an error. The
        /// variable-length binary layout stores one byte more than the characters kept.
        /// </summary>
        public const int MAX_NAME_SIZE = 39;
        public const int MAX_UNIT_SIZE = 7;
        /// <summary>
        /// Range enforced by the originalDecimals and convertedDecimals setters: values below 0
        /// become 0 and values above 3 become 3, each logging an error, so 5 is stored as 3.
        /// </summary>
        public const int MIN_DECIMALS = 0;
        public const int MAX_DECIMALS = 3;
        /// <summary>
        /// Splits the fields of a parameter string and the two numbers of an INI point entry;
        /// toParFile replaces it with '-' inside the name and unit so that splitting the written
        /// string on read yields the same field positions.
        /// </summary>
        public const char FIELD_SEP = ';';

        /// <summary>
        /// Section and key names shared by fromSnsFile and toSnsFile; point entries use KEY_ITEM
        /// followed by a two-digit, 1-based number, so the third point is stored under Point03.
        /// </summary>
        private const string SECT_CONFIG = "CONFIG";
        private const string KEY_LEVEL = "FileLevel";
        private const string SECT_SENS = "SENSOR";
        private const string KEY_NAME = "Name";
        private const string KEY_NUMDECIMAL = "NumDecimal";
        private const string KEY_UNITX = "Unit_X";
        private const string KEY_UNITY = "Unit_Y";
        private const string KEY_NUMPOINTS = "NumberOfPoints";
        private const string KEY_ITEM = "Point";
        /// <summary>
        /// The %1 placeholder is replaced with the parameter name before logging, e.g. "'filename'
        /// field is null".
        /// </summary>
        private const string ERR_OBJECT_CLOSED = "'SingleCurve' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";

        /// <summary>
        /// Set once by close and never reset; each guarded member tests it first and logs
        /// ERR_OBJECT_CLOSED instead of using fields that close has set to null.
        /// </summary>
        private bool locClosing = false;

        /// <summary>
        /// For AI the converted (y) unit and decimals are the ones persisted and editable, for AO
        /// the original (x) ones; the decimals setters pin the other side to MAX_DECIMALS.
        /// </summary>
        private CurveResourceType locResType;
        private String locSensorName;          // MAX_NAME_SIZE
        /// <summary>
        /// A non-empty base unit locks its side: its setter clears the plain unit, the plain unit's
        /// getter returns the base, and the plain unit's setter ignores new values.
        /// </summary>
        private String locBaseOriginalUnit;    // MAX_UNIT_SIZE e' il fattore base del convertitore
        private String locOriginalUnit;        // MAX_UNIT_SIZE
        private int locOriginalDecimals;
        /// <summary>
        /// Both format strings are rebuilt together by updateFormats whenever either decimal count
        /// changes, and are used for the numbers printed and measured by draw and the axis helpers.
        /// </summary>
        private String locOriginalFormat;          // formato derivato da originalDecimals
        private String locBaseConvertedUnit;   // MAX_UNIT_SIZE e' il fattore base del convertitore
        private String locConvertedUnit;       // MAX_UNIT_SIZE
        private int locConvertedDecimals;
        private String locConvertedFormat;         // formato derivato da convertedDecimals
        /// <summary>
        /// Owned by this curve: close closes it and sets it to null, and the loaders clear and
        /// refill it rather than replacing it.
        /// </summary>
        private CurvePoints locPoints;

        /// <summary>
        /// Axis bounds in data units and pixels-per-unit scales, written by draw and read by getx
        /// and gety; they hold meaningful values only after draw has run on a curve with at least
        /// one point.
        /// </summary>
        private float locLeft;
        private float locRight;
        private float locTop;
        private float locBottom;
        private float locXScale;
        private float locYScale;
        private Panel locPanel;

        /// <summary>
        /// A 1-2-5 sequence of candidate tick steps from 0.001 to 5,000,000 (30 entries); the axis
        /// helpers start at index 9, the step 1, and move one entry finer or coarser at a time.
        /// </summary>
        private float[] tickIntervals = new float[] { 0.001f, 0.002f, 0.005f, 0.01f, 0.02f, 0.05f, 0.1f, 0.2f, 0.5f, 1f, 2f, 5f, 10f, 20f, 50f, 100f, 200f, 500f, 1000f, 2000f, 5000f, 10000f, 20000f, 50000f, 100000f, 200000f, 500000f, 1e+06f, 2e+06f, 5e+06f };

        /// <summary>
        /// A new curve has an empty name and empty units, and both decimal counts at MAX_DECIMALS,
        /// which are the values isDefault checks for. updateFormats runs last so both format
        /// strings start as "######0.000" instead of null.
        /// </summary>
        public Curve(CurveResourceType resourceType)
        {
            locClosing = false;

            locResType = resourceType;
            locSensorName = "";
            locBaseOriginalUnit = "";
            locOriginalUnit = "";
            locOriginalDecimals = MAX_DECIMALS;
            locBaseConvertedUnit = "";
            locConvertedUnit = "";
            locConvertedDecimals = MAX_DECIMALS;

            locPoints = new CurvePoints();  // lista di punti per definire lo spezzato

            updateFormats();
        }

        /// <summary>
        /// Releases the curve: string fields and the point list become null, so after this only the
        /// closed-state guards keep members from dereferencing them.
        /// </summary>
        public void close()
        {
            // A second call only logs, so the point list is not closed twice.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locSensorName = null;
            locBaseOriginalUnit = null;
            locOriginalUnit = null;
            locOriginalFormat = null;
            locBaseConvertedUnit = null;
            locConvertedUnit = null;
            locConvertedFormat = null;

            if (locPoints != null)
            {
                locPoints.close();
            }
            locPoints = null;
        }

        public CurveResourceType resType
        {
            get
            {
                // A closed curve reports AI rather than its stored type.
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return CurveResourceType.AI;
                }
                return locResType;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                // Changing the type does not re-clamp the decimals already stored. The type
                // affects only the next decimals assignment and which unit and decimals the file
                // formats choose.
                locResType = value;
            }
        }

        /// <summary>
        /// Nome del sensore
        /// </summary>
        public String sensorName
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locSensorName;
            }
            set {

                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // The value must not be null, since Trim is called on it; surrounding blanks are
                // dropped before the length check, so "  Tank  " is stored as "Tank".
                value = value.Trim();

                // For example, a 45-character name is logged as wrong and cut to its first 39
                // characters.
                if (value.Length > MAX_NAME_SIZE)
                {
                    Logger.LogError("Wrong name size");
                    value = value.Substring(0, MAX_NAME_SIZE);
                }
                locSensorName = value;
            }
        }

        /// <summary>
        /// Unita 'base' originale; unica quando a configurazione bloccante
        /// (ossia quando viene settata, originalUnit non e' piu' settabile)
        /// </summary>
        public String baseOriginalUnit
        {
            get {

                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locBaseOriginalUnit;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // Same trimming and cutting as the name but with MAX_UNIT_SIZE, so a 10-character
                // "kilopascal" is stored as "kilopas".
                value = value.Trim();

                if (value.Length > MAX_UNIT_SIZE)
                {
                    Logger.LogError("Wrong unit size");
                    value = value.Substring(0, MAX_UNIT_SIZE);
                }
                locBaseOriginalUnit = value;
                // A non-empty base unit clears the plain original unit, so the plain unit cannot
                // keep a stale value while locked; assigning "" unlocks the side but leaves the
                // plain unit empty.
                if (locBaseOriginalUnit.Length != 0)
                {
                    locOriginalUnit = "";
                }
            }
        }

        /// <summary>
        /// Unita originale: settabile solo se baseOriginalUnit e' a "" (configurazione non bloccante)
        /// </summary>
        public String originalUnit
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                // While a base unit is set, callers see it in place of the plain unit, so draw and
                // the writers, which read this property, pick up the base.
                if (locBaseOriginalUnit.Length != 0)
                {
                    return locBaseOriginalUnit;
                }
                else
                {
                    return locOriginalUnit;
                }
            }
            set {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // Assignments are silently dropped while a base unit is set, so the readers that
                // assign originalUnit leave a locked unit as it is.
                if (locBaseOriginalUnit.Length == 0)
                {
                    value = value.Trim();

                    if (value.Length > MAX_UNIT_SIZE)
                    {
                        value = value.Substring(0, MAX_UNIT_SIZE);
                        Logger.LogError("Wrong unit size");
                    }
                    locOriginalUnit = value;
                }
            }
        }

        /// <summary>
        /// Decimali unita originale; siegue 'originalUnit'
        /// </summary>
        public int originalDecimals
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locOriginalDecimals;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // For AI the original side is fixed, and any value, e.g. 1, is replaced by
                // MAX_DECIMALS; for other types the value is clamped into
                // MIN_DECIMALS..MAX_DECIMALS.
                if (locResType == CurveResourceType.AI)
                {
                    value = MAX_DECIMALS;
                }
                else
                {
                    if (value < MIN_DECIMALS)
                    {
                        value = MIN_DECIMALS;
                        Logger.LogError("Wrong decimals");
                    }
                    if (value > MAX_DECIMALS)
                    {
                        value = MAX_DECIMALS;
                        Logger.LogError("Wrong decimals");
                    }
                }

                // Formats are rebuilt only when the stored count actually changes.
                if (locOriginalDecimals != value)
                {
                    locOriginalDecimals = value;
                    updateFormats();
                }
            }
        }

        /// <summary>
        /// formato unita originale; solo ritorno
        /// </summary>
        public String originalFormat
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locOriginalFormat;
            }
        }

        /// <summary>
        /// Unita convertita 'base' originale; unica quando a configurazione bloccante
        /// (ossia quando viene settata, convertedUnit non e' piu' settabile)
        /// </summary>
        public String baseConvertedUnit
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locBaseConvertedUnit;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                value = value.Trim();

                if (value.Length > MAX_UNIT_SIZE)
                {
                    Logger.LogError("Wrong unit size");
                    value = value.Substring(0, MAX_UNIT_SIZE);
                }
                locBaseConvertedUnit = value;
                // Same locking as baseOriginalUnit: a non-empty converted base clears the plain
                // converted unit, and the convertedUnit getter then returns the base.
                if (locBaseConvertedUnit.Length != 0)
                {
                    locConvertedUnit = "";
                }
            }
        }

        /// <summary>
        /// Unita convertita; settabile solo se baseConvertedUnit e' a "" (configurazione non bloccante)
        /// </summary>
        public String convertedUnit
        {
            get {

                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                if (locBaseConvertedUnit.Length != 0)
                {
                    return locBaseConvertedUnit;
                }
                else
                {
                    return locConvertedUnit;
                }
            }
            set
            {

                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // Ignored while baseConvertedUnit is non-empty; otherwise trimmed and cut to
                // MAX_UNIT_SIZE like the original unit.
                if (locBaseConvertedUnit.Length == 0)
                {
                    value = value.Trim();

                    if (value.Length > MAX_UNIT_SIZE)
                    {
                        Logger.LogError("Wrong unit size");
                        value = value.Substring(0, MAX_UNIT_SIZE);
                    }
                    locConvertedUnit = value;
                }
            }
        }

        /// <summary>
        /// Decimali unita convertita; siegue 'convertedUnit'
        /// </summary>
        public int convertedDecimals
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locConvertedDecimals;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // Mirror of originalDecimals: for AO the converted side is pinned to MAX_DECIMALS,
                // and for other types the value is clamped to 0..3.
                if (locResType == CurveResourceType.AO)
                {
                    value = MAX_DECIMALS;
                }
                else
                {
                    if (value < MIN_DECIMALS)
                    {
                        value = MIN_DECIMALS;
                        Logger.LogError("Wrong decimals");
                    }
                    if (value > MAX_DECIMALS)
                    {
                        value = MAX_DECIMALS;
                        Logger.LogError("Wrong decimals");
                    }
                }

                if (locConvertedDecimals != value)
                {
                    locConvertedDecimals = value;
                    updateFormats();
                }
            }
        }

        /// <summary>
        /// formato unita convertita; solo ritorno
        /// </summary>
        public String convertedFormat
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locConvertedFormat;
            }
        }

        /// <summary>
        /// Numero dei punti
        /// </summary>
        public int numPoints
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                // Counts the pairs in the point list; draw joins them into one polyline.
                return locPoints.Count;
            }
        }

        public float getOriginalPoint(int pointIndex)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            // Indexes outside 0..Count-1 log an error and return 0.
            if (pointIndex >= locPoints.Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }
            return locPoints[pointIndex].original;
        }

        public int setOriginalPoint(int pointIndex, float newValue)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (pointIndex >= locPoints.Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }
            // The new value is snapped to the nearest multiple of 1/256 before the comparison,
            // e.g. 0.1 becomes 0.1015625, so storing the same input twice does not re-sort.
            newValue = adjustInternalFormat(newValue);

            CurvePoint point = locPoints[pointIndex];
            if (point.original != newValue)
            {
                point.original = newValue;
                // The list is re-sorted only when the value changed. The point's position after
                // that is returned because the edit may have moved it, so callers should continue
                // with the returned index, not the one they passed.
                locPoints.Sort();
            }
            return locPoints.IndexOf(point);
        }

        public float getConvertedPoint(int pointIndex)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (pointIndex >= locPoints.Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }
            return locPoints[pointIndex].converted;
        }

        public int setConvertedPoint(int pointIndex, float newValue)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (pointIndex >= locPoints.Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }
            // Same steps as setOriginalPoint for the converted value: snap to 1/256, re-sort on
            // change, and return the point's new index.
            newValue = adjustInternalFormat(newValue);

            CurvePoint point = locPoints[pointIndex];
            if (point.converted != newValue)
            {
                point.converted = newValue;
                locPoints.Sort();
            }
            return locPoints.IndexOf(point);
        }

        public int newPoint()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            // At most 32 points can be added here, matching the 32 pairs the binary formats hold;
            // when the list is full this logs and returns 0 without adding.
            if (locPoints.Count >= 32)
            {
                Logger.LogError("Too much points");
                return 0;
            }

            CurvePoint point = new CurvePoint();
            // The new point takes CurvePoint's initial values, and the result of CurvePoints.Add
            // is passed back to the caller.
            return locPoints.Add(point);
        }

        public int removePoint(int pointIndex)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (pointIndex >= locPoints.Count || pointIndex < 0)
            {
                Logger.LogError("Wrong point index");
                return 0;
            }

            CurvePoint point = locPoints[pointIndex];
            locPoints.Remove(point);

            // Returns the index a caller can select next: the same position when a later point
            // slid into it, otherwise the new last index. For example, removing index 4 of 5
            // returns 3, and removing the only point returns -1.
            if (pointIndex >= locPoints.Count)
            {
                pointIndex = locPoints.Count - 1;
            }
            return pointIndex;
        }

        /// <summary>
        /// Plots the curve on panel p through g in this order: converter lookup, value ranges, axis
        /// layout, grid with labels, axes, unit labels, title, then the point polyline. It must run
        /// before getx and gety give meaningful pixels, because it stores the ranges, scales and
        /// panel they use. A curve with no points draws nothing and leaves those fields unchanged.
        /// </summary>
        public void draw(Graphics g, Panel p, Color lineColor, ConfigurableUnits confUnits)
        {
            // se non ci sono punti...esce
            if (locPoints.Count == 0)
            {
                return;
            }

            //recupero eventuale unita unita originali
            ConfigurableUnit originalUnitConverter = null;
            // Display conversion runs from sourceUnit to destUnit, the reverse of the readers,
            // which match the file's unit against destUnit. The first entry whose source equals
            // the curve's unit wins; when none is found, values are drawn as stored.
            foreach (ConfigurableUnit item in confUnits)
            {
                if (item.sourceUnit.Equals(originalUnit))
                {
                    originalUnitConverter = item;
                    break;
                }
            }

            //recupero eventuale unita unita convertite
            ConfigurableUnit convertedUnitConverter = null;
            foreach (ConfigurableUnit item in confUnits)
            {
                if (item.sourceUnit.Equals(convertedUnit))
                {
                    convertedUnitConverter = item;
                    break;
                }
            }

            // prendo il minimo e il massimo di x e y in base ai converter
            float min_x = 1e+09f, min_y = 1e+09f, max_x = -1e+09f, max_y = -1e+09f;
            // The sentinels of plus and minus 1e9 are replaced by the first point whose values lie
            // inside them. Every point is checked on both axes, so the list order does not matter
            // here.
            for (int i = 0; i < locPoints.Count; i++)
            {
                float px = locPoints[i].original;
                if (originalUnitConverter != null)
                {
                    px = (float)ConfigurableUnits.convert(px, originalUnitConverter.sourceUnit, originalUnitConverter.destUnit);
                }
                if (min_x > px) min_x = px;
                if (max_x < px) max_x = px;

                px = locPoints[i].converted;
                if (convertedUnitConverter != null)
                {
                    px = (float)ConfigurableUnits.convert(px, convertedUnitConverter.sourceUnit, convertedUnitConverter.destUnit);
                }
                if (min_y > px) min_y = px;
                if (max_y < px) max_y = px;
            }

            // calcolo asse x e y
            float tick_interval_x;
            int num_ticks_x;
            // Both helpers round the passed min and max outward to multiples of the chosen tick
            // step through ref, and return the padded bounds stored in locLeft, locRight, locTop
            // and locBottom, so the grid loops below start on a tick.
            gestXAxis(ref min_x, ref max_x, min_y, max_y, null, p, g, out locLeft, out locRight, out tick_interval_x, out num_ticks_x);
            float tick_interval_y;
            int num_ticks_y;
            gestYAxis(ref min_y, ref max_y, min_x, originalUnitConverter, p, g, out locTop, out locBottom, out tick_interval_y, out num_ticks_y);
            // Pixels per data unit. The padded bounds make the data range fill w pixels and the
            // margins fill the rest, e.g. a 500-pixel panel with locLeft -18.4 and locRight 113.2
            // gives about 3.8 pixels per unit.
            locXScale = p.Width / (locRight - locLeft);
            locYScale = p.Height / (locTop - locBottom);
            locPanel = p;

            Pen orangePen = new Pen(lineColor, 1);
            Pen blackPen = new Pen(Color.Black, 1);
            Pen boldBlackPen = new Pen(Color.Black, 2);
            Pen dottedBlackPen = new Pen(Color.Black, 1);
            dottedBlackPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

            // disegno la griglia
            for (float vx = min_x; vx <= max_x; vx += tick_interval_x)
            {
                // Each step draws a vertical dotted grid line, a 4-pixel tick below the x axis and
                // a label centred under it, printed with the original-side format. vx accumulates
                // tick_interval_x from min_x up to max_x.
                g.DrawLine(dottedBlackPen, getx(vx), gety(min_y), getx(vx), gety(max_y));
                g.DrawLine(blackPen, getx(vx), gety(min_y) + 4, getx(vx), gety(min_y));

                String str = vx.ToString(locOriginalFormat);
                int width = (int)(g.MeasureString(str, p.Font).Width / 2);
                g.DrawString(str, p.Font, blackPen.Brush, getx(vx) - width, gety(min_y) + 7);
            }
            // Horizontal grid lines, with labels right-aligned 7 pixels left of the y axis and
            // centred vertically on their line, printed with the converted-side format.
            for (float vy = min_y; vy <= max_y; vy += tick_interval_y)
            {
                g.DrawLine(dottedBlackPen, getx(min_x), gety(vy), getx(max_x), gety(vy));
                g.DrawLine(blackPen, getx(min_x) - 4, gety(vy), getx(min_x), gety(vy));

                String str = vy.ToString(locConvertedFormat);
                int width = (int)(g.MeasureString(str, p.Font).Width);
                int height = (int)(g.MeasureString(str, p.Font).Height / 2);
                g.DrawString(str, p.Font, blackPen.Brush, getx(min_x) - width - 7, gety(vy) + -height);
            }

            // The two solid axes are drawn after the dotted grid, so the grid lines along min_x
            // and min_y are overdrawn.
            g.DrawLine(boldBlackPen, getx(min_x), gety(min_y), getx(min_x), gety(max_y));
            g.DrawLine(boldBlackPen, getx(min_x), gety(min_y), getx(max_x), gety(min_y));

            // Unit labels show the converter's destination unit when one was found, since the
            // plotted numbers are in that unit. The x unit sits right of the end of the x axis,
            // and the y unit is centred above the top of the y axis.
            String strX = originalUnit;
            if (originalUnitConverter != null)
            {
                strX = originalUnitConverter.destUnit;
            }
            int hH = (int)(g.MeasureString(strX, p.Font).Height / 2);
            g.DrawString(strX, p.Font, blackPen.Brush, getx(max_x) + 7, gety(min_y) - hH);

            String strY = convertedUnit;
            if (convertedUnitConverter != null)
            {
                strY = convertedUnitConverter.destUnit;
            }
            int w = (int)(g.MeasureString(strY, p.Font).Width / 2);
            hH = (int)(g.MeasureString(strY, p.Font).Height / 2);
            g.DrawString(strY, p.Font, blackPen.Brush, getx(min_x) - w, gety(max_y) - 3*hH);

            // The sensor name is centred horizontally, 2 pixels below the top of the panel.
            String titleStr = locSensorName;
            int TitleW = (int)(g.MeasureString(titleStr, p.Font).Width / 2);
            g.DrawString(titleStr, p.Font, blackPen.Brush, (float)(p.Width / 2 - TitleW), 2f);


            // disegno i punti
            float prev_x = 0, prev_y = 0;
            // Points are joined in list order, so the polyline follows the order CurvePoints keeps
            // after sorting. Each point is converted exactly as in the range pass, so it lands
            // inside the computed axes.
            for (int i = 0; i < locPoints.Count; i++)
            {
                float px = locPoints[i].original;
                if (originalUnitConverter != null)
                {
                    px = (float)ConfigurableUnits.convert(px, originalUnitConverter.sourceUnit, originalUnitConverter.destUnit);
                }
                float py = locPoints[i].converted;
                if (convertedUnitConverter != null)
                {
                    py = (float)ConfigurableUnits.convert(py, convertedUnitConverter.sourceUnit, convertedUnitConverter.destUnit);
                }
                if (i > 0)
                {
                    g.DrawLine(orangePen, getx(prev_x), gety(prev_y), getx(px), gety(py));
                }
                prev_x = px;
                prev_y = py;
                // pallino
                int x_pixel = (int)getx(px);
                int y_pixel = (int)gety(py);
                // A 5x5 square centred on the point: it starts 2 pixels left of and above the
                // pixel and ends 2 pixels past it.
                Rectangle rect = new Rectangle(x_pixel - 2, y_pixel - 2, 5, 5);
                g.FillRectangle(orangePen.Brush, rect);
            }
            orangePen.Dispose();
            blackPen.Dispose();
            boldBlackPen.Dispose();
            dottedBlackPen.Dispose();
        }

        /// <summary>
        /// Builds "######0" and, for a positive count, adds a dot and that many zeros: 2 decimals
        /// give "######0.00" and 0 gives "######0". Both sides are rebuilt on every call.
        /// </summary>
        private void updateFormats()
        {
            StringBuilder strF = new StringBuilder("######0");
            if (locOriginalDecimals > 0)
            {
                strF.Append(".");
                strF.Append(new string('0', locOriginalDecimals));
            }
            locOriginalFormat = strF.ToString();

            strF = new StringBuilder("######0");
            if (locConvertedDecimals > 0)
            {
                strF.Append(".");
                strF.Append(new string('0', locConvertedDecimals));
            }
            locConvertedFormat = strF.ToString();
        }

        /// <summary>
        /// Chooses the x-axis tick step and the padded horizontal bounds. The width of the y-axis
        /// numbers sets the left margin and the width of the x unit sets the right margin. The x
        /// range is rounded outward to whole steps, and the step is moved through tickIntervals
        /// until there are 4 to 19 ticks and the widest x label fits in one tick slot. The rounded
        /// range goes back through originalMin and originalMax, and left and right extend it by the
        /// margins converted to data units.
        /// </summary>
        private void gestXAxis(ref float originalMin, ref float originalMax, float convertedMin, float convertedMax,
                                ConfigurableUnit confUnit, Panel p, Graphics g,
                                out float left, out float right, out float tickInterval, out int numTicks)
        {
            if (confUnit != null)
            {
                convertedMin = (float)ConfigurableUnits.convert(convertedMin, confUnit.sourceUnit, confUnit.destUnit);
                convertedMax = (float)ConfigurableUnits.convert(convertedMax, confUnit.sourceUnit, confUnit.destUnit);
            }

            float maxWidthOfNumbers;
            float convertedMinWidth = g.MeasureString(convertedMin.ToString(locConvertedFormat), p.Font).Width;
            float convertedMaxWidth = g.MeasureString(convertedMax.ToString(locConvertedFormat), p.Font).Width;
            if (convertedMinWidth < convertedMaxWidth)
            {
                maxWidthOfNumbers = convertedMaxWidth;
            }
            else
            {
                maxWidthOfNumbers = convertedMinWidth;
            }
            // w is the pixel width left for the data: the panel width minus 30 pixels on each
            // side, minus the widest y label and the x unit text, e.g. 500 - 60 - 40 - 20 = 380.
            float originalUnitWidth = g.MeasureString(originalUnit, p.Font).Width;
            float w = p.Width - 30 - 30 - maxWidthOfNumbers - originalUnitWidth;
            float deltaYUnit = originalMax - originalMin;

            int index = 9; // 1
            numTicks = (int)(deltaYUnit / tickIntervals[index]);
            // A flat range, such as every point at x = 5, is widened to 4..6 and keeps the step of
            // 1, skipping the refinement.
            if (deltaYUnit == 0)
            {
                originalMin = originalMin - 1;
                originalMax = originalMax + 1;
            }
            else
            {
                // mantengo gli estremi aggiustati
                int min = (int)(originalMin / tickIntervals[index]);
                // The casts truncate toward zero, so the extra step down or up turns them into
                // floor and ceiling. For -2.5 the cast gives -2, and -2 > -2.5, so the minimum
                // becomes -3; for a maximum of 7.2 the result is 8.
                if (min * tickIntervals[index] > originalMin)
                {
                    min--;
                }
                float computedOriginalMin = min * tickIntervals[index];

                int max = (int)(originalMax / tickIntervals[index]);
                if (max * tickIntervals[index] < originalMax)
                {
                    max++;
                }
                float computedOriginalMax = max * tickIntervals[index];

                float deltaYUnitComputed = computedOriginalMax - computedOriginalMin;

                bool notFirst = false;
                bool notLast = false;

                // affino il greduamento
                bool looping = true;
                // Each pass counts whole steps in the range rounded to step 1; that range is not
                // re-rounded for each step. Fewer than 4 ticks move to a finer step and 20 or more
                // to a coarser one. With 4 to 19 ticks, the loop stops when the wider end label is
                // narrower than w / numTicks; with w = 380 and 10 ticks, a label must be under 38
                // pixels.
                while (looping)
                {
                    numTicks = (int)(deltaYUnitComputed / tickIntervals[index]);
                    if (numTicks < 20)
                    {
                        if (numTicks >= 4)
                        {
                            // guardo se procedere
                            float tmpWidth1 = g.MeasureString(computedOriginalMin.ToString(locOriginalFormat), p.Font).Width;
                            float tmpWidth2 = g.MeasureString(computedOriginalMax.ToString(locOriginalFormat), p.Font).Width;
                            float tmpWidth;
                            if (tmpWidth1 < tmpWidth2)
                            {
                                tmpWidth = tmpWidth2;
                            }
                            else
                            {
                                tmpWidth = tmpWidth1;
                            }

                            if (tmpWidth < w / numTicks || notLast)
                            {
                                break;
                            }
                            // notFirst records that the step has grown, and notLast (set below)
                            // that it has shrunk. Once the search has moved one way, a condition
                            // asking for the other way ends the loop, so the step does not
                            // oscillate between two neighbours.
                            notFirst = true;

                            // Reaching either end of tickIntervals also ends the loop, which keeps
                            // index inside the table.
                            if (index >= tickIntervals.Length - 1)
                            {
                                break;
                            }
                            index++;
                        }
                        else
                        {
                            // provo con maggiori graduazioni
                            if (notFirst)
                            {
                                break;
                            }
                            notLast = true;

                            if (index <= 0)
                            {
                                break;
                            }
                            index--;
                        }
                    }
                    else
                    {
                        if (notLast)
                        {
                            break;
                        }
                        notFirst = true;

                        if (index >= tickIntervals.Length - 1)
                        {
                            break;
                        }
                        index++;
                    }
                }
            }

            tickInterval = tickIntervals[index];

            // ripristino gli estremi in base al tick scelto
            int min_index = (int)(originalMin / tickInterval);
            // The real ends are rounded outward to the chosen step, e.g. 3.3..96 with step 20
            // becomes 0..100; draw's grid loop runs over these values.
            if ((min_index * tickInterval) > originalMin)
            {
                min_index--;
            }
            originalMin = min_index * tickInterval;
            int max_index = (int)(originalMax / tickInterval);
            if (max_index * tickInterval < originalMax)
            {
                max_index++;
            }
            originalMax = max_index * tickInterval;

            numTicks = (int)((originalMax - originalMin) / tickInterval);

            // The margins are turned from pixels into data units using the range per pixel. With
            // range 0..100 and w = 380, left is 0 - (100/380)(40+30), about -18.4, and right is
            // 100 + (100/380)(20+30), about 113.2.
            deltaYUnit = originalMax - originalMin;
            deltaYUnit /= w;
            left = deltaYUnit * (maxWidthOfNumbers + 30);
            left = originalMin - left;
            right = deltaYUnit * (originalUnitWidth + 30);
            right = right + originalMax;
        }

        /// <summary>
        /// Same search as gestXAxis for the y axis, with text heights instead of widths. h is the
        /// panel height minus 60 pixels and three text heights reserved for numbers, title and
        /// unit, e.g. 300 - 60 - 3×13 = 201. The label-fit test compares one text height with h /
        /// numTicks.
        /// </summary>
        private void gestYAxis(ref float convertedMin, ref float convertedMax, float originalMin,
                                ConfigurableUnit confUnit, Panel p, Graphics g,
                                out float top, out float bottom, out float tickInterval, out int numTicks)
        {
            if (confUnit != null)
            {
                originalMin = (float)ConfigurableUnits.convert(originalMin, confUnit.sourceUnit, confUnit.destUnit);
            }

            float numberHeight;
            float titleHeight;
            float unitHeight;
            //gestione lo spazio
            {
                numberHeight = g.MeasureString(originalMin.ToString(locOriginalFormat), p.Font).Height;
                titleHeight = numberHeight;
                unitHeight = numberHeight;
            }
            float h = p.Height - 30 - 30 - numberHeight - titleHeight - unitHeight;
            float deltaYUnit = convertedMax - convertedMin;

            int index = 9; // 1
            numTicks = (int)(deltaYUnit / tickIntervals[index]);
            // Same flat-range widening and floor/ceiling rounding as the x axis, so y values that
            // are all 0 give -1..1 with step 1.
            if (deltaYUnit == 0)
            {
                convertedMin = convertedMin - 1;
                convertedMax = convertedMax + 1;
            }
            else
            {
                // mantengo gli estremi aggiustati
                int min = (int)(convertedMin / tickIntervals[index]);
                if (min * tickIntervals[index] > convertedMin)
                {
                    min--;
                }
                float computedConvertedMin = min * tickIntervals[index];

                int max = (int)(convertedMax / tickIntervals[index]);
                if (max * tickIntervals[index] < convertedMax)
                {
                    max++;
                }
                float computedConvertedMax = max * tickIntervals[index];

                float deltaYUnitComputed = computedConvertedMax - computedConvertedMin;

                bool notFirst = false;
                bool notLast = false;

                // affino il greduamento
                bool looping = true;
                while (looping)
                {
                    numTicks = (int)(deltaYUnitComputed / tickIntervals[index]);
                    if (numTicks < 20)
                    {
                        if (numTicks >= 4)
                        {
                            // guardo se procedere
                            float tmpHeight1 = g.MeasureString(computedConvertedMin.ToString(locOriginalFormat), p.Font).Height;
                            float tmpHeight2 = g.MeasureString(computedConvertedMax.ToString(locOriginalFormat), p.Font).Height;
                            float tmpHeight;
                            if (tmpHeight1 < tmpHeight2)
                            {
                                tmpHeight = tmpHeight2;
                            }
                            else
                            {
                                tmpHeight = tmpHeight1;
                            }

                            if (tmpHeight < h / numTicks || notLast)
                            {
                                break;
                            }
                            notFirst = true;

                            if (index >= tickIntervals.Length - 1)
                            {
                                break;
                            }
                            index++;
                        }
                        else
                        {
                            // provo con maggiori graduazioni
                            if (notFirst)
                            {
                                break;
                            }
                            notLast = true;

                            if (index <= 0)
                            {
                                break;
                            }
                            index--;
                        }
                    }
                    else
                    {
                        if (notLast)
                        {
                            break;
                        }
                        notFirst = true;

                        if (index >= tickIntervals.Length - 1)
                        {
                            break;
                        }
                        index++;
                    }
                }
            }

            // Final outward rounding of the real y range to the chosen step, written back through
            // convertedMin and convertedMax for draw's grid loop.
            tickInterval = tickIntervals[index];

            // ripristino gli estremi in base al tick scelto
            int min_index = (int)(convertedMin / tickInterval);
            if ((min_index * tickInterval) > convertedMin)
            {
                min_index--;
            }
            convertedMin = min_index * tickInterval;
            int max_index = (int)(convertedMax / tickInterval);
            if (max_index * tickInterval < convertedMax)
            {
                max_index++;
                numTicks = max_index;
            }
            convertedMax = max_index * tickInterval;

            // The top gets title, number and 30 pixels of headroom, and the bottom gets a unit
            // height plus 30 pixels, both converted to data units. With range 0..10 and h = 201
            // there are about 0.05 units per pixel, so 56 pixels above become about 2.8 units.
            deltaYUnit = convertedMax - convertedMin;
            deltaYUnit /= h;
            top = deltaYUnit * (titleHeight + numberHeight + 30);
            top = top + convertedMax;
            bottom = deltaYUnit * (unitHeight + 30);
            bottom = convertedMin - bottom;
        }

        /// <summary>
        /// Maps a data value to a panel x pixel as (value - locLeft) * locXScale; value 0 with
        /// locLeft -18.4 and 3.8 pixels per unit gives about 70 pixels, the reserved left margin.
        /// </summary>
        private float getx(float value)
        {
            float px = value;
            px -= locLeft;
            px *= locXScale;
            return px;
        }

        /// <summary>
        /// Maps a data value to a panel y pixel, flipped because panel y grows downward: height -
        /// (value - locBottom) * locYScale. With height 300, locBottom -2 and scale 10, value 0
        /// gives 280 and value 10 gives 180.
        /// </summary>
        private float gety(float value)
        {
            float py = value;
            py -= locBottom;
            py *= locYScale;
            py = locPanel.Height - py;
            return py;
        }

        /// <summary>
        /// Loads the curve from "name;decimals;unit;count;x1;y1;x2;y2;...". Decimals and unit go to
        /// the converted side for AI and to the original side for AO. A unit matching a converter's
        /// destUnit is replaced by its sourceUnit, and the values of that side are converted back.
        /// Every value is then snapped to 1/256. Format errors are appended to errorMessages when
        /// it is given.
        /// </summary>
        public void fromParFile(String stringValue, ConfigurableUnits units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (stringValue == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "stringValue"));
                return;
            }
            String packetErrorStr = "";
            // The error text is built up front, with the whole input in place of %1, so both
            // format checks below can report it; without languages an empty message is added.
            if (languages != null)
            {
                packetErrorStr = languages.getMessage("MessagePar", "WrongValue").Replace("%1", stringValue);
            }

            String[] splStrVal = stringValue.Split(FIELD_SEP);
            // Fewer than four fields are rejected before anything is changed, so the curve keeps
            // its previous content.
            if (splStrVal.Length < 4)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(packetErrorStr);
                }
                return;
            }

            // The name passes through the sensorName setter, so it is trimmed and cut to
            // MAX_NAME_SIZE.
            sensorName = StringUtil.notNull(splStrVal[0]);

            int decimals;
            NumberUtil.TryParse(splStrVal[1], out decimals);
            if (locResType == CurveResourceType.AI)
            {
                convertedDecimals = decimals;
            }
            if (locResType == CurveResourceType.AO)
            {
                originalDecimals = decimals;
            }

            String unit = StringUtil.notNull(splStrVal[2]);
            ConfigurableUnit converter = null;
            if (units != null)
            {
                foreach (ConfigurableUnit item in units)
                {
                    if (unit.Equals(item.destUnit))
                    {
                        // found converter
                        converter = item;
                        // save source units
                        unit = converter.sourceUnit;
                        break;
                    }
                }
            }
            if (locResType == CurveResourceType.AI)
            {
                convertedUnit = unit;
            }
            if (locResType == CurveResourceType.AO)
            {
                originalUnit = unit;
            }

            // Points are cleared before the count is checked, so a string with too few point
            // fields leaves the new name, decimals and unit in place with an empty point list.
            locPoints.Clear();

            int numOfPoints;
            NumberUtil.TryParse(splStrVal[3], out numOfPoints);
            // Each point needs two fields after the four header fields, so a count of 3 requires
            // at least 10 fields; extra trailing fields are ignored.
            if (splStrVal.Length < (4 + (2 * numOfPoints)))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(packetErrorStr);
                }
                return;
            }

            int i = 4;
            for (int k = 0; k < numOfPoints; k++)
            {
                float original;
                NumberUtil.TryParse(splStrVal[i++], out original);
                // Only the side the resource type owns is converted, since the single unit field
                // describes only that side; an AO curve converts x values and leaves y as written.
                if (locResType == CurveResourceType.AO && converter != null)
                {
                    original = (float)ConfigurableUnits.convert(original, converter.destUnit, converter.sourceUnit);
                }
                original = adjustInternalFormat(original);
                float converted;
                NumberUtil.TryParse(splStrVal[i++], out converted);
                if (locResType == CurveResourceType.AI && converter != null)
                {
                    converted = (float)ConfigurableUnits.convert(converted, converter.destUnit, converter.sourceUnit);
                }
                converted = adjustInternalFormat(converted);

                CurvePoint addPoint = new CurvePoint();
                addPoint.original = original;
                addPoint.converted = converted;
                locPoints.Add(addPoint);
            }
        }

        /// <summary>
        /// Writes the layout fromParFile reads, using the decimals and unit of the side the
        /// resource type owns; other types write decimals 0 and an empty unit. Values are written
        /// as stored, without conversion to a converter's destination unit, and always with three
        /// decimals.
        /// </summary>
        public String toParFile()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            StringBuilder strVal = new StringBuilder();
            // '-' replaces FIELD_SEP inside the name so the count and point fields keep their
            // positions, e.g. "Tank;A" is written as "Tank-A".
            strVal.Append(locSensorName.Replace(FIELD_SEP, '-'));

            strVal.Append(FIELD_SEP);
            int decimals = 0;
            if (locResType == CurveResourceType.AI)
            {
                decimals = locConvertedDecimals;
            }
            if (locResType == CurveResourceType.AO)
            {
                decimals = locOriginalDecimals;
            }
            strVal.Append(decimals.ToString());

            strVal.Append(FIELD_SEP);
            String unit = "";
            if (locResType == CurveResourceType.AI)
            {
                unit = convertedUnit;
            }
            if (locResType == CurveResourceType.AO)
            {
                unit = originalUnit;
            }
            strVal.Append(unit.Replace(FIELD_SEP, '-'));

            strVal.Append(FIELD_SEP);
            // No separator follows the last value, so a non-empty list of n points gives exactly 4
            // + 2n fields, the count fromParFile checks.
            strVal.Append(locPoints.Count.ToString());
            strVal.Append(FIELD_SEP);

            for (int k = 0; k < locPoints.Count; k++)
            {
                strVal.Append(locPoints[k].original.ToString("######0.000"));
                strVal.Append(FIELD_SEP);
                strVal.Append(locPoints[k].converted.ToString("######0.000"));
                if (k < locPoints.Count - 1)
                {
                    strVal.Append(FIELD_SEP);
                }
            }

            return strVal.ToString();
        }

        /// <summary>
        /// Loads from a sensor file chosen by extension: .crv and .idk, in any case, go to
        /// fromCrvFile, and any other extension is read as an INI file with a SENSOR section. Each
        /// missing key is reported and skipped, so a partial file still loads the keys it has.
        /// </summary>
        public void fromSnsFile(String filename, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (filename == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "filename"));
                return;
            }

            String ext = "";
            try
            {
                // GetExtension returns the extension with its dot, e.g. ".Sns", and the dot is
                // stripped. A name without an extension, or one that makes GetExtension throw,
                // ends with an empty extension and only a log entry.
                ext = System.IO.Path.GetExtension(filename);
                int i = ext.IndexOf('.');
                if (i < 0)
                {
                    ext = "";
                }
                else
                {
                    ext = ext.Substring(i + 1);
                }
            }
            catch (Exception)
            {
                ext = "";
            }
            if ("".Equals(ext))
            {
                Logger.LogError("Wrong file extension");
                return;
            }

            if (ext.ToLower().Equals("crv") || ext.ToLower().Equals("idk"))
            {
                fromCrvFile(filename, units, errorMessages, languages);
                return;
            }

            // When fromFile returns null nothing is changed. A missing SENSOR section is reported
            // and also leaves the curve unchanged, because points are cleared only after the
            // section is found.
            IniFileManager iniFileManager = IniFileManager.fromFile(filename, errorMessages, languages);
            if (iniFileManager != null)
            {
                IniFileSection sensSection = iniFileManager[SECT_SENS];
                if (sensSection == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingSection").Replace("%1", SECT_SENS).Replace("%2", filename));
                    }
                    return;
                }

                int numberOfPoint = 0;
                locPoints.Clear();

                IniFileEntry iniFileEntry = sensSection[KEY_NAME];
                if (iniFileEntry == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", KEY_NAME).Replace("%2", sensSection.name).Replace("%3", filename));
                    }
                }
                else
                {
                    sensorName = iniFileEntry.item;
                }

                iniFileEntry = sensSection[KEY_NUMDECIMAL];
                if (iniFileEntry == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", KEY_NUMDECIMAL).Replace("%2", sensSection.name).Replace("%3", filename));
                    }
                }
                else
                {
                    int decimals;
                    // The decimals go to the converted side for AI and the original side for AO,
                    // through the setters that clamp them to 0..3.
                    NumberUtil.TryParse(iniFileEntry.item, out decimals);
                    if (locResType == CurveResourceType.AI)
                    {
                        convertedDecimals = decimals;
                    }
                    if (locResType == CurveResourceType.AO)
                    {
                        originalDecimals = decimals;
                    }
                }

                // Unlike the parameter string, this format carries both units. Unit_X sets the
                // original unit only for AO and Unit_Y sets the converted unit only for AI, but a
                // converter matched on either key still converts that axis's point values.
                ConfigurableUnit converterX = null;
                iniFileEntry = sensSection[KEY_UNITX];
                if (iniFileEntry == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", KEY_UNITX).Replace("%2", sensSection.name).Replace("%3", filename));
                    }
                }
                else
                {
                    String unit = iniFileEntry.item;
                    if (units != null)
                    {
                        foreach (ConfigurableUnit item in units)
                        {
                            if (unit.Equals(item.destUnit))
                            {
                                // found converter
                                converterX = item;
                                // save source units
                                unit = converterX.sourceUnit;
                                break;
                            }
                        }
                    }
                    if (locResType == CurveResourceType.AO)
                    {
                        originalUnit = unit;
                    }
                }

                ConfigurableUnit converterY = null;
                iniFileEntry = sensSection[KEY_UNITY];
                if (iniFileEntry == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", KEY_UNITY).Replace("%2", sensSection.name).Replace("%3", filename));
                    }
                }
                else
                {
                    String unit = iniFileEntry.item;
                    if (units != null)
                    {
                        foreach (ConfigurableUnit item in units)
                        {
                            if (unit.Equals(item.destUnit))
                            {
                                // found converter
                                converterY = item;
                                // save source units
                                unit = converterY.sourceUnit;
                                break;
                            }
                        }
                    }
                    if (locResType == CurveResourceType.AI)
                    {
                        convertedUnit = unit;
                    }
                }

                iniFileEntry = sensSection[KEY_NUMPOINTS];
                if (iniFileEntry == null)
                {
                    if (languages != null && errorMessages != null)
                    {
                        errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", KEY_NUMPOINTS).Replace("%2", sensSection.name).Replace("%3", filename));
                    }
                }
                else
                {
                    NumberUtil.TryParse(iniFileEntry.item, out numberOfPoint);
                }

                // Keys are looked up as Point01, Point02 and onward up to the declared count. A
                // missing key is reported and skipped, and an entry with fewer than two fields
                // still adds a point holding CurvePoint's initial values.
                for(int i=1; i <= numberOfPoint; i++)
                {
                    String key = (KEY_ITEM + (i).ToString("00"));
                    iniFileEntry = sensSection[key];
                    if (iniFileEntry == null)
                    {
                        if (languages != null && errorMessages != null)
                        {
                            errorMessages.Add(languages.getMessage("MessageCrv", "MissingKey").Replace("%1", key).Replace("%2", sensSection.name).Replace("%3", filename));
                        }
                        continue;
                    }

                    CurvePoint addPoint = new CurvePoint();
                    String[] splStrVal = iniFileEntry.item.Split(FIELD_SEP);
                    if (splStrVal.Length >= 2)
                    {
                        float val;
                        NumberUtil.TryParse(splStrVal[0], out val);
                        if (converterX != null)
                        {
                            val = (float)ConfigurableUnits.convert(val, converterX.destUnit, converterX.sourceUnit);
                        }
                        val = adjustInternalFormat(val);
                        addPoint.original = val;
                        NumberUtil.TryParse(splStrVal[1], out val);
                        if (converterY != null)
                        {
                            val = (float)ConfigurableUnits.convert(val, converterY.destUnit, converterY.sourceUnit);
                        }
                        val = adjustInternalFormat(val);
                        addPoint.converted = val;
                    }
                    locPoints.Add(addPoint);
                }
            }
        }

        /// <summary>
        /// Snaps a value to the nearest multiple of 1/256, the resolution of the binary record's
        /// points, so the value passes through the binary write (value × 256, truncated) unchanged.
        /// For example, 0.3 gives 76.8, rounds to 77 and becomes 0.30078125. Math.Round sends exact
        /// halves to the even neighbour.
        /// </summary>
        private static float adjustInternalFormat(float value)
        {
            // adatto la cifra per la conversioni precedenti
            value = value * 256f;
            value = (long)Math.Round(value);
            value = value / 256;

            return value;
        }

        /// <summary>
        /// Loads from an XML document whose CURVE root carries name, decprim, decconv, unitprim and
        /// unitconv attributes and whose POINT children carry integer-scaled x and y. The
        /// attributes are read first because the decimal counts they set decide how the point
        /// values are scaled. Missing attributes leave the current values, and load failures or a
        /// missing root are reported and leave the curve unchanged.
        /// </summary>
        public void fromCrvFile(String filename, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (filename == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "filename"));
                return;
            }

            XmlDocument curveDoc = new XmlDocument();
            // With no resolver, external resources the document refers to, such as an external
            // DTD, are not fetched while loading.
            curveDoc.XmlResolver = null;
            try
            {
                curveDoc.Load(filename);
            }
            catch (Exception)
            {
                if (languages != null && errorMessages != null)
                {
                    errorMessages.Add(languages.getMessage("MessageCrv", "ErrorLoadingXml").Replace("%1", filename));
                }
                return;
            }

            XmlNode rootNode = curveDoc.SelectSingleNode("CURVE");
            if (rootNode == null)
            {
                if (languages != null && errorMessages != null)
                {
                    errorMessages.Add(languages.getMessage("MessageCrv", "ErrorLoadingXml").Replace("%1", "CURVE"));
                }
                return;
            }

            XmlAttribute attributeNode = rootNode.Attributes["name"];
            if (attributeNode != null)
            {
                sensorName = StringUtil.notNull(attributeNode.Value);
            }

            // decprim is applied only for AO and decconv only for AI, the sides whose decimals the
            // setters leave adjustable.
            attributeNode = rootNode.Attributes["decprim"];
            if (attributeNode != null)
            {
                int decimals;
                NumberUtil.TryParse(attributeNode.Value, out decimals);
                if (resType == CurveResourceType.AO)
                {
                    originalDecimals = decimals;
                }
            }

            attributeNode = rootNode.Attributes["decconv"];
            if (attributeNode != null)
            {
                int decimals;
                NumberUtil.TryParse(attributeNode.Value, out decimals);
                if (locResType == CurveResourceType.AI)
                {
                    convertedDecimals = decimals;
                }
            }

            ConfigurableUnit converterX = null;
            attributeNode = rootNode.Attributes["unitprim"];
            if (attributeNode != null)
            {
                String unit = StringUtil.notNull(attributeNode.Value);
                if (units != null)
                {
                    foreach (ConfigurableUnit item in units)
                    {
                        if (unit.Equals(item.destUnit))
                        {
                            // found converter
                            converterX = item;
                            // save source units
                            unit = converterX.sourceUnit;
                            break;
                        }
                    }
                }
                if (resType == CurveResourceType.AO)
                {
                    originalUnit = unit;
                }
            }

            ConfigurableUnit converterY = null;
            attributeNode = rootNode.Attributes["unitconv"];
            if (attributeNode != null)
            {
                String unit = StringUtil.notNull(attributeNode.Value);
                if (units != null)
                {
                    foreach (ConfigurableUnit item in units)
                    {
                        if (unit.Equals(item.destUnit))
                        {
                            // found converter
                            converterY = item;
                            // save source units
                            unit = converterY.sourceUnit;
                            break;
                        }
                    }
                }
                if (locResType == CurveResourceType.AI)
                {
                    convertedUnit = unit;
                }
            }

            locPoints.Clear();

            // Each POINT's x is divided by 10 to the power of the original decimals, and its y by
            // 10 to the power of the converted decimals, so x="1250" with 2 decimals gives 12.5.
            // The value is then converted back from a matched destUnit and snapped to 1/256. A
            // missing attribute leaves that coordinate at CurvePoint's initial value.
            XmlNodeList nodeListPoint = rootNode.SelectNodes("POINT");
            foreach (XmlNode nodePoint in nodeListPoint)
            {
                CurvePoint addPoint = new CurvePoint();
                attributeNode = nodePoint.Attributes["x"];
                if (attributeNode != null)
                {
                    float val;
                    NumberUtil.TryParse(attributeNode.Value, out val);
                    val = (float)(val / Math.Pow(10, locOriginalDecimals));
                    if (converterX != null)
                    {
                        val = (float)ConfigurableUnits.convert(val, converterX.destUnit, converterX.sourceUnit);
                    }
                    val = adjustInternalFormat(val);
                    addPoint.original = val;
                }
                attributeNode = nodePoint.Attributes["y"];
                if (attributeNode != null)
                {
                    float val;
                    NumberUtil.TryParse(attributeNode.Value, out val);
                    val = (float)(val / Math.Pow(10, locConvertedDecimals));
                    if (converterY != null)
                    {
                        val = (float)ConfigurableUnits.convert(val, converterY.destUnit, converterY.sourceUnit);
                    }
                    val = adjustInternalFormat(val);
                    addPoint.converted = val;
                }
                locPoints.Add(addPoint);
            }
        }

        /// <summary>
        /// Writes the curve as an INI file with a CONFIG section holding FileLevel and a SENSOR
        /// section holding name, decimals, both units, the point count and the Point01.. entries.
        /// Only FileLevel is read from an existing file; the rest is built fresh from this curve.
        /// </summary>
        public void toSnsFile(String filename, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (filename == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "filename"));
                return;
            }

            // FileLevel starts at 100, or is the existing file's value plus one, so 104 becomes
            // 105; an existing file without the CONFIG section or without the key also gets 100.
            int config_level = 100;
            if (File.Exists(filename))
            {
                IniFileManager oldFile = IniFileManager.fromFile(filename, errorMessages, languages);
                if (oldFile != null)
                {
                    IniFileSection ifsO = oldFile[SECT_CONFIG];
                    if (ifsO == null)
                    {
                        Logger.LogError("Missing section '" + SECT_CONFIG + "' in file '" + filename + "'");
                    }
                    else
                    {
                        IniFileEntry ife = ifsO[KEY_LEVEL];
                        if (ife != null)
                        {
                            NumberUtil.TryParse(ife.item, out config_level);
                            config_level++;
                        }
                    }
                    // The old file's manager is closed before the new content is built.
                    oldFile.close();
                }
            }

            IniFileManager iniFileManager = new IniFileManager();
            iniFileManager.addSection(SECT_CONFIG).addItem(KEY_LEVEL, config_level.ToString());

            IniFileSection ifsN = iniFileManager.addSection(SECT_SENS);
            ifsN.addItem(KEY_NAME, locSensorName);
            int decimals = 0;
            // Decimals follow the side the resource type owns, as in the other writers. Both units
            // are written regardless of type, and fromSnsFile applies each one only to its
            // matching type.
            if (resType == CurveResourceType.AI)
            {
                decimals = locConvertedDecimals;
            }
            if (resType == CurveResourceType.AO)
            {
                decimals = locOriginalDecimals;
            }
            ifsN.addItem(KEY_NUMDECIMAL, decimals.ToString());
            ifsN.addItem(KEY_UNITX, originalUnit);
            ifsN.addItem(KEY_UNITY, convertedUnit);
            ifsN.addItem(KEY_NUMPOINTS, locPoints.Count.ToString());
            for (int i = 0; i < locPoints.Count; i++)
            {
                CurvePoint point = locPoints[i];
                String key = (KEY_ITEM + (i + 1).ToString("00"));
                // Values are written in stored units with three decimals and any ',' turned into
                // '.', giving entries such as "12.500;4.000".
                String value = point.original.ToString("######0.000").Replace(',', '.') + FIELD_SEP + point.converted.ToString("######0.000").Replace(',', '.');
                ifsN.addItem(key, value);
            }

            iniFileManager.toFile(filename);
        }

        /// <summary>
        /// Reads one curve record from data at start, where size is the number of bytes still
        /// available. On success, start moves past the record and size shrinks by its length. On a
        /// layout error, size becomes 0 and start is unchanged. resIndex stays 255 when the record
        /// is rejected before its type bytes or is empty.
        /// </summary>
        public void fromBynary(List<byte> data, ref int start, ref int size, int format, bool bigEndian, out byte resIndex,
                                CustomCharSets customCharsets, List<ConfigurableUnit> units,
                                String currentLanguage, ErrorUtil errorMessages, Languages languages)
        {
            resIndex = 255;
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                size = 0;
                return;
            }
            int pos = start;

            // Format-0 records are always 308 bytes: 1 type + 1 index + 40 name + 8 unit + 1
            // decimals + 1 count + 32 points × 8. Other formats start with a 2-byte length that
            // counts those 2 bytes too.
            int objectSize = 308;
            if (format != 0)
            {
                objectSize = BinaryUtil.getUnsignedInt(data, pos, bigEndian);
                pos += 2;
            }

            if (objectSize > size)
            {
                size = 0;
                return;
            }

            int endPos = start + objectSize; // start of next object

            // A record whose bytes sum to zero is treated as an unused slot: it is skipped, and
            // the curve keeps its current content.
            if (BinaryUtil.Sum(data, start, objectSize) == 0)
            {
                // empty linearisation point
                start = start + objectSize;
                size = size - objectSize;
                return;
            }

            locPoints.Clear();

            // The type byte is cast straight into the field, bypassing the resType setter, so the
            // unit and decimals assignments below follow the record's type.
            locResType = (CurveResourceType)data[pos++];
            resIndex = data[pos++];
            // The name field is 40 bytes in format 0, or has a leading length byte in other
            // formats. Each field is checked against endPos so it cannot run past this record.
            int size32 = 40;
            if (format != 0)
            {
                size32 = data[pos++];
            }
            CustomCharSets charSets = null;
            if (size32 <= 0)
            {
                sensorName = "";
            }
            else
            {
                if (pos + size32 > endPos)
                {
                    Logger.LogError("Wrong curve");
                    size = 0;
                    return;
                }
                sensorName = BinaryUtil.getString(data, pos, size32, charSets, currentLanguage, errorMessages, languages);
                pos += size32;
            }

            if (pos >= endPos)
            {
                Logger.LogError("Wrong curve");
                size = 0;
                return;
            }

            String unit = "";
            ConfigurableUnit converter = null;
            // The unit field is 8 bytes in format 0 and length-prefixed otherwise. A unit matching
            // a converter's destUnit is replaced by its sourceUnit, and that converter is then
            // used for the point values.
            int sizeOfUnit = 8;
            if (format != 0)
            {
                sizeOfUnit = data[pos++];
            }
            if (sizeOfUnit > 0)
            {
                if (pos + sizeOfUnit > endPos)
                {
                    Logger.LogError("Wrong curve");
                    size = 0;
                    return;
                }
                unit = BinaryUtil.getString(data, pos, sizeOfUnit, charSets, currentLanguage, errorMessages, languages);
                pos += sizeOfUnit;

                if (pos >= endPos)
                {
                    Logger.LogError("Wrong curve");
                    size = 0;
                    return;
                }
                if (units != null)
                {
                    foreach (ConfigurableUnit item in units)
                    {
                        if (unit.Equals(item.destUnit))
                        {
                            // found converter
                            converter = item;
                            // save source units
                            unit = converter.sourceUnit;
                            break;
                        }
                    }
                }
            }
            if (locResType == CurveResourceType.AI)
            {
                convertedUnit = unit;
            }
            if (locResType == CurveResourceType.AO)
            {
                originalUnit = unit;
            }

            if (pos >= endPos)
            {
                Logger.LogError("Wrong curve");
                size = 0;
                return;
            }
            // The decimals go through the setters, so they are clamped to 0..3 on the side the
            // type owns.
            byte decimals = data[pos++];
            if (locResType == CurveResourceType.AI)
            {
                convertedDecimals = decimals;
            }
            if (locResType == CurveResourceType.AO)
            {
                originalDecimals = decimals;
            }

            if (pos >= endPos)
            {
                Logger.LogError("Wrong curve");
                size = 0;
                return;
            }
            // At most 32 points are read, even if the byte holds a larger count.
            int numberOfPoint = data[pos++];
            if (numberOfPoint < 0)
            {
                numberOfPoint = 0;
            }
            if (numberOfPoint > 32)
            {
                numberOfPoint = 32;
            }

            // Each point is two signed 32-bit values holding the number times 256, so 640 reads as
            // 2.5, and the owned side is converted back from a matched destUnit. A record cut
            // short inside the points keeps the points read so far and sets size to 0.
            for (int i = 0; i < numberOfPoint; i++)
            {
                CurvePoint addPoint = new CurvePoint();
                if (pos + 4 > endPos)
                {
                    Logger.LogError("Wrong curve");
                    size = 0;
                    return;
                }
                float val;
                val = BinaryUtil.getSignedLong(data, pos, bigEndian);
                pos += 4;
                val = val / 256;
                if (locResType == CurveResourceType.AO && converter != null)
                {
                    val = (float)ConfigurableUnits.convert(val, converter.destUnit, converter.sourceUnit);
                }
                addPoint.original = val;

                if (pos + 4 > endPos)
                {
                    Logger.LogError("Wrong curve");
                    size = 0;
                    return;
                }
                val = BinaryUtil.getSignedLong(data, pos, bigEndian);
                pos += 4;
                val = val / 256;
                if (locResType == CurveResourceType.AI && converter != null)
                {
                    val = (float)ConfigurableUnits.convert(val, converter.destUnit, converter.sourceUnit);
                }
                addPoint.converted = val;

                locPoints.Add(addPoint);
            }

            // The position moves by the declared record length, not by the bytes parsed, so
            // padding such as format 0's unused point slots is skipped.
            start = start + objectSize;
            size = size - objectSize;
        }

        /// <summary>
        /// Returns the byte length toBynary produces: 308 for format 0. Otherwise it is 8 fixed
        /// bytes (2 length, type, index, name length, unit length, decimals, count), plus the name
        /// and unit with one extra byte each when not empty, plus 8 per point. For example, "Tank",
        /// "mA" and 3 points give 8 + 5 + 3 + 24 = 40.
        /// </summary>
        public int getBinarySize(int format)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (format == 0)
            {
                return 308;
            }

            int sizeOfName = locSensorName.Length;
            if (sizeOfName > 0)
            {
                if (sizeOfName > MAX_NAME_SIZE)
                {
                    sizeOfName = MAX_NAME_SIZE;
                }
                sizeOfName++;
            }
            int sizeOfUnit = 0;
            if (locResType == CurveResourceType.AI)
            {
                sizeOfUnit = convertedUnit.Length;
            }
            if (locResType == CurveResourceType.AO)
            {
                sizeOfUnit = originalUnit.Length;
            }
            if (sizeOfUnit > 0)
            {
                if (sizeOfUnit > MAX_UNIT_SIZE)
                {
                    sizeOfUnit = MAX_UNIT_SIZE;
                }
                sizeOfUnit++;
            }
            return 8 + sizeOfName + sizeOfUnit + (locPoints.Count * 8);
        }

        /// <summary>
        /// Builds a binary record in the layout fromBynary reads, sized by getBinarySize and filled
        /// field by field. For format 0 every field has a fixed width and unused point slots are
        /// written as zeros, which gives 308 bytes.
        /// </summary>
        public List<byte> toBynary(int format, bool bigEndian, byte resIndex,
                                    CustomCharSets customCharsets, String currentLanguage, 
                                    ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            int objectSize = getBinarySize(format);

            // The buffer is allocated at the final size up front and written by position, so every
            // length computed below must agree with getBinarySize.
            List<byte> data = ListOfByteUtil.createEmpty(objectSize);
            int pos = 0;

            if (format != 0)
            {
                BinaryUtil.setUnsignedInt(objectSize, data, pos, bigEndian);
                pos += 2;
            }

            data[pos++] = (byte)locResType;
            data[pos++] = resIndex;

            CustomCharSets customCharSets = null;
            if (format == 0)
            {
                // In format 0 the name goes into a fixed 40-byte field. In other formats it
                // follows its length byte, in a field one byte longer than the characters kept,
                // the same count getBinarySize uses for the record length header.
                BinaryUtil.setString(locSensorName, data, pos, 40, customCharSets, currentLanguage, errorMessages, languages);
                pos += 40;
            }
            else
            {
                int sizeOfName = locSensorName.Length;
                if (sizeOfName > 0)
                {
                    if (sizeOfName > MAX_NAME_SIZE)
                    {
                        sizeOfName = MAX_NAME_SIZE;
                    }
                    sizeOfName++;
                }
                data[pos++] = (byte)sizeOfName;
                if (sizeOfName > 0)
                {
                    BinaryUtil.setString(locSensorName, data, pos, sizeOfName, customCharSets, currentLanguage, errorMessages, languages);
                    pos += sizeOfName;
                }
            }

            // The unit is the one of the side the type owns, read through the getter so that a
            // locked base unit is the one written.
            String unit = "";
            if (locResType == CurveResourceType.AI)
            {
                unit = convertedUnit;
            }
            if (locResType == CurveResourceType.AO)
            {
                unit = originalUnit;
            }
            if (format == 0)
            {
                BinaryUtil.setString(unit, data, pos, 8, customCharSets, currentLanguage, errorMessages, languages);
                pos += 8;
            }
            else
            {
                int sizeOfUnit = unit.Length;
                if (sizeOfUnit > 0)
                {
                    if (sizeOfUnit > MAX_UNIT_SIZE)
                    {
                        sizeOfUnit = MAX_UNIT_SIZE;
                    }
                    sizeOfUnit++;
                }
                data[pos++] = (byte)sizeOfUnit;
                if (sizeOfUnit > 0)
                {
                    BinaryUtil.setString(unit, data, pos, sizeOfUnit, customCharSets, currentLanguage, errorMessages, languages);
                    pos += sizeOfUnit;
                }
            }

            byte decimals = 0;
            if (locResType == CurveResourceType.AI)
            {
                decimals = (byte)locConvertedDecimals;
            }
            if (locResType == CurveResourceType.AO)
            {
                decimals = (byte)locOriginalDecimals;
            }
            data[pos++] = decimals;

            // numero di punti
            int numberOfPoint = locPoints.Count;
            // Only the first 32 points are written, matching the count byte's use in fromBynary.
            if (numberOfPoint < 0)
            {
                numberOfPoint = 0;
            }
            if (numberOfPoint > 32)
            {
                numberOfPoint = 32;
            }
            data[pos++] = (byte)numberOfPoint;

            // i punti della curva, longs a 32 bit
            for (int i = 0; i < numberOfPoint; i++)
            {
                // Points are stored as value × 256 truncated to a long, so 1.5 becomes 384; values
                // snapped by adjustInternalFormat convert exactly.
                CurvePoint point = locPoints[i];
                // il valore originale
                BinaryUtil.setSignedLong((long)(point.original*256), data, pos, bigEndian);
                pos += 4;

                // il valore convertito
                BinaryUtil.setSignedLong((long)(point.converted*256), data, pos, bigEndian);
                pos += 4;
            }

            // quelli non presenti, zeri
            if (format == 0)
            {
                // Format 0 pads with zero pairs up to 32 points so the record always reaches 308
                // bytes.
                for (int i = numberOfPoint; i < 32; i++)
                {
                    BinaryUtil.setSignedLong(0, data, pos, bigEndian);
                    pos += 4;

                    BinaryUtil.setSignedLong(0, data, pos, bigEndian);
                    pos += 4;
                }
            }

            return data;
        }

        /// <summary>
        /// A curve counts as default when its name is empty, each side's effective unit equals its
        /// base unit, both decimal counts are MAX_DECIMALS and the points report default. With base
        /// unit "bar" a locked side passes, while an unlocked side needs an empty unit.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (String.Compare(locSensorName, "") != 0)
            {
                return false;
            }
            if (String.Compare(originalUnit, locBaseOriginalUnit) != 0)
            {
                return false;
            }
            if (locOriginalDecimals != MAX_DECIMALS)
            {
                return false;
            }
            if (String.Compare(convertedUnit, locBaseConvertedUnit) != 0)
            {
                return false;
            }
            if (locConvertedDecimals != MAX_DECIMALS)
            {
                return false;
            }
            return ((IValue)locPoints).isDefault(devConf);
        }
        /// <summary>
        /// The fill goes through the property setters, so trimming, locking and type rules apply:
        /// an empty unit is ignored on a locked side, and the pinned side's decimals stay at
        /// MAX_DECIMALS. A missing point list is recreated before it is reset.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
            sensorName = "";
            originalUnit = "";
            originalDecimals = MAX_DECIMALS;
            convertedUnit = "";
            convertedDecimals = MAX_DECIMALS;
            if (locPoints == null)
            {
                locPoints = new CurvePoints();
            }
            ((IValue)locPoints).setToDefaultValue(devConf);
        }
        /// <summary>
        /// Lower boundary fill: name and units at full length in 'A', and both decimals at
        /// MIN_DECIMALS, though the side pinned by the resource type keeps MAX_DECIMALS.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
            sensorName = new string('A', MAX_NAME_SIZE);
            originalUnit = new string('A', MAX_UNIT_SIZE);
            originalDecimals = MIN_DECIMALS;
            convertedUnit = new string('A', MAX_UNIT_SIZE);
            convertedDecimals = MIN_DECIMALS;
            if (locPoints == null)
            {
                locPoints = new CurvePoints();
            }
            ((IValue)locPoints).setToMinimunValue(devConf);
        }
        /// <summary>
        /// Upper boundary fill: full-length 'Z' strings and MAX_DECIMALS on both sides.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
            sensorName = new string('Z', MAX_NAME_SIZE);
            originalUnit = new string('Z', MAX_UNIT_SIZE);
            originalDecimals = MAX_DECIMALS;
            convertedUnit = new string('Z', MAX_UNIT_SIZE);
            convertedDecimals = MAX_DECIMALS;
            if (locPoints == null)
            {
                locPoints = new CurvePoints();
            }
            ((IValue)locPoints).setToMaximumValue(devConf);
        }
        /// <summary>
        /// random.Next(MAX_DECIMALS) yields 0, 1 or 2, so the converted side gets 3 only when an AO
        /// type pins it; the original side is set to MAX_DECIMALS.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
            sensorName = StringUtil.random(MAX_NAME_SIZE);
            originalUnit = StringUtil.random(MAX_UNIT_SIZE);
            originalDecimals = MAX_DECIMALS;
            convertedUnit = StringUtil.random(MAX_UNIT_SIZE);
            convertedDecimals = random.Next(MAX_DECIMALS);
            if (locPoints == null)
            {
                locPoints = new CurvePoints();
            }
            ((IValue)locPoints).setToRandomValue(devConf);
        }

        /// <summary>
        /// Compares stored fields rather than getters, so base and plain units are compared
        /// separately. The point counts are compared before the pairwise check is passed to
        /// CurvePoints.
        /// </summary>
        bool IManage<Curve>.isEqualTo(Curve item)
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

            if (locResType != item.locResType)
            {
                return false;
            }
            if (String.Compare(locSensorName, item.locSensorName) != 0)
            {
                return false;
            }
            if (locBaseOriginalUnit != item.locBaseOriginalUnit)
            {
                return false;
            }
            if (String.Compare(locOriginalUnit, item.locOriginalUnit) != 0)
            {
                return false;
            }
            if (locOriginalDecimals != item.locOriginalDecimals)
            {
                return false;
            }
            if (locBaseConvertedUnit != item.locBaseConvertedUnit)
            {
                return false;
            }
            if (String.Compare(locConvertedUnit, item.locConvertedUnit) != 0)
            {
                return false;
            }
            if (locConvertedDecimals != item.locConvertedDecimals)
            {
                return false;
            }
            if (locPoints.Count != item.locPoints.Count)
            {
                return false;
            }
            if (!((IManage<CurvePoints>)locPoints).isEqualTo(item.locPoints))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies through item's setters, starting with the resource type because the decimals
        /// setters clamp according to it. Each base unit is copied before its plain unit, so a
        /// non-empty base clears item's plain unit and the following plain assignment is ignored,
        /// as in this curve.
        /// </summary>
        void IManage<Curve>.copyTo(Curve item)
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

            item.resType = resType; // set all fields!!
            item.sensorName = locSensorName;
            item.baseOriginalUnit = baseOriginalUnit;
            item.originalUnit = locOriginalUnit;
            item.originalDecimals = locOriginalDecimals;
            item.baseConvertedUnit = locBaseConvertedUnit;
            item.convertedUnit = locConvertedUnit;
            item.convertedDecimals = locConvertedDecimals;
            if (item.locPoints == null)
            {
                item.locPoints = new CurvePoints();
            }
            ((IManage<CurvePoints>)locPoints).copyTo(item.locPoints);
        }
        /// <summary>
        /// A closed curve returns null. Otherwise a new curve of the same type, with its own
        /// CurvePoints list, is filled through copyTo.
        /// </summary>
        Curve IManage<Curve>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            Curve item = new Curve(locResType);
            ((IManage<Curve>)this).copyTo(item);
            return item;
        }

        /// <summary>
        /// One generator shared by every Curve, used only by setToRandomValue.
        /// </summary>
        private static Random random = new Random();
    }
}
