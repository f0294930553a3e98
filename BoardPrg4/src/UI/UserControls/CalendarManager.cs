/*
 * Shows and edits a calendar schedule held in a Calendar object: a weekly/monthly mode bit, a
 * months bit mask, a days bit mask shared by several control groups, and begin and end time
 * parameters. The host first calls assigInfos to supply the device configuration, settings,
 * languages and the Calendar, then calls updateUI. updateUI reads each parameter's edit value and
 * device value, fills the controls from them, and colors every control whose edit bit differs from
 * the device bit while the device is connected. User clicks pass through guarded handlers into the
 * on... methods, which set or clear one bit of an edit value and raise onModified; the time boxes
 * instead hand editing to the parameter and refresh on its callbacks. The counter locDisableUpdate
 * mutes the handlers whenever the code itself changes control state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI.UserControls
{
    /// <summary>
    /// Implements Ilocalized for control texts and IUiManager for the host's life cycle. After
    /// close() every guarded entry point only logs an error and returns.
    /// </summary>
    public class CalendarManager : UserControl, Ilocalized, IUiManager
    {
        /// <summary>
        /// Set once by close(); from then on every guarded method logs and does nothing.
        /// </summary>
        private bool locClosing;

        /// <summary>
        /// A nesting counter rather than a flag: handlers act only while it is zero. Each
        /// disableUpdate must be paired with one enableUpdate, so that nested muting (for example
        /// updateUI called from inside a button handler) returns to the right level.
        /// </summary>
        private int locDisableUpdate;

        /// <summary>
        /// Last options passed to updateUI, kept so that internal refreshes can repeat the call;
        /// only element 0 is read.
        /// </summary>
        private bool[] locDisplayOptions;

        /// <summary>
        /// Taken from display option 0. When true, the On PC / On Device buttons are shown, and the
        /// On Device view shows device values with editing disabled.
        /// </summary>
        private bool locOpt_OldStyleUI;

        /// <summary>
        /// Supplies the connected state, access code, access level and char sets for every color,
        /// enable and write decision. It is set only in assigInfos, together with locCalendar.
        /// </summary>
        private DeviceConfiguration locDevConf;

        private SpecificSettings locSettings;

        private Languages locLanguages;

        /// <summary>
        /// Edit level required for these parameters; it is passed to MainForm.getEditingInfos with
        /// the device's current access level.
        /// </summary>
        private ProtectionLevel locRequiredLevel;

        /// <summary>
        /// Stored by enableUi and applied only on the next updateUI.
        /// </summary>
        private bool locUiEnabled;

        /// <summary>
        /// True shows edit values and false shows device values; the value matters only in the
        /// old-style UI.
        /// </summary>
        private bool locOnPc;

        /// <summary>
        /// Holds the parameters this panel edits. It is null until assigInfos runs, and updateUI
        /// hides the panel while it is null.
        /// </summary>
        private Calendar locCalendar;

        /// <summary>
        /// Time box that started the latest edit; focus returns to it when the edit ends.
        /// </summary>
        private EnhancedTextBox lastTextBox;

        private const string ERR_OBJECT_CLOSED = "'CalendarManager' object already closed";

        private IContainer components;
        private ToolStrip toolStripCalendar;
        private ToolStripButton toolStripButtonMonthly;
        private ToolStripButton toolStripButtonWeekly;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonOnPc;
        private ToolStripButton toolStripButtonOnDevice;
        private GroupBox groupBoxMonths;
        private CheckBox checkBoxDecember;
        private CheckBox checkBoxNovember;
        private CheckBox checkBoxOctober;
        private CheckBox checkBoxSeptember;
        private CheckBox checkBoxAugust;
        private CheckBox checkBoxJuly;
        private CheckBox checkBoxJune;
        private CheckBox checkBoxMay;
        private CheckBox checkBoxApril;
        private CheckBox checkBoxMarch;
        private CheckBox checkBoxFebrary;
        private CheckBox checkBoxJanuary;
        private GroupBox groupBoxWeekdays;
        private CheckBox checkBoxSaturday;
        private CheckBox checkBoxFriday;
        private CheckBox checkBoxThursday;
        private CheckBox checkBoxWednesday;
        private CheckBox checkBoxTuesday;
        private CheckBox checkBoxMonday;
        private CheckBox checkBoxSunday;
        private GroupBox groupBoxWeeks;
        private CheckBox checkBoxLast;
        private CheckBox checkBoxForth;
        private CheckBox checkBoxThird;
        private CheckBox checkBoxSecond;
        private CheckBox checkBoxFirst;
        private GroupBox groupBoxMonthDays;
        private Label labelDay31;
        private Label labelDay30;
        private Label labelDay29;
        private Label labelDay28;
        private Label labelDay27;
        private Label labelDay26;
        private Label labelDay25;
        private Label labelDay24;
        private Label labelDay23;
        private Label labelDay22;
        private Label labelDay21;
        private Label labelDay20;
        private Label labelDay19;
        private Label labelDay18;
        private Label labelDay17;
        private Label labelDay16;
        private Label labelDay15;
        private Label labelDay14;
        private Label labelDay13;
        private Label labelDay12;
        private Label labelDay11;
        private Label labelDay10;
        private Label labelDay9;
        private Label labelDay8;
        private Label labelDay7;
        private Label labelDay6;
        private Label labelDay5;
        private Label labelDay4;
        private Label labelDay3;
        private Label labelDay2;
        private Label labelDay1;
        private GroupBox groupBoxTimes;
        private Label labelEnd;
        private Label labelBegin;
        private EnhancedTextBox enhancedTextBoxEnd;
        private EnhancedTextBox enhancedTextBoxBegin;
        
        /// <summary>
        /// Raised when a time edit begins, with a message key for the status text.
        /// </summary>
        public event MainForm.StartEditDelegate onStartEdit;

        /// <summary>
        /// Raised with true when a time edit was accepted and with false when it was aborted.
        /// </summary>
        public event MainForm.StopEditDelegate onStopEdit;

        /// <summary>
        /// Raised after each bit change written into an edit value.
        /// </summary>
        public event MainForm.ModifiedDelegate onModified;
        
        public CalendarManager()
        {
            locClosing = false;

            // Held at 1 while the designer code sets the initial Checked states, so no setup-time
            // change reaches a handler.
            locDisableUpdate = 1;

            InitializeComponent();

            locDisplayOptions = null;

            locOpt_OldStyleUI = false;

            toolStripCalendar.Renderer = new MyRenderer();

            locDisableUpdate = 0;

            locDevConf = null;

            locSettings = null;

            locLanguages = null;

            locRequiredLevel = ProtectionLevel.None;

            locUiEnabled = true;

            locOnPc = true;

            locCalendar = null;

            lastTextBox = null;
        }

        /// <summary>
        /// Marks the panel closed and drops its references; a second call only logs. It disposes no
        /// controls, which is left to Dispose.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            locClosing = true;

            locDisplayOptions = null;

            locDevConf = null;

            locSettings = null;

            locLanguages = null;

            locCalendar = null;

            lastTextBox = null;
        }

        /// <summary>
        /// Every toolstrip and check box handler follows this pattern: check for closed, then
        /// ignore the event while locDisableUpdate is above zero, because at such times the change
        /// came from code rather than from the user.
        /// </summary>
        private void toolStripButtonOnPc_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogicOnPcSelected(toolStripButtonOnPc.Checked);
        }

        private void toolStripButtonOnDevice_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogicOnDeviceSelected(toolStripButtonOnDevice.Checked);
        }

        private void toolStripButtonMonthly_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            onMontlySelected(toolStripButtonMonthly.Checked);
        }

        private void toolStripButtonWeekly_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            onWeeklySelected(toolStripButtonWeekly.Checked);
        }

        /// <summary>
        /// The check box Tag holds the bit index as a string. For example, Tag "2" on the March box
        /// sets or clears bit 2 of the months mask. A non-numeric Tag is logged and the click is
        /// ignored.
        /// </summary>
        private void checkBoxMonth_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            bool isChecked = ((CheckBox)sender).Checked;
            int bitIndex;
            if (!int.TryParse((string)((CheckBox)sender).Tag, out bitIndex))
            {
                Logger.LogError("Wrong 'checkBoxMonth' tag");
                return;
            }
            onMonthCheck(bitIndex, isChecked);
        }

        /// <summary>
        /// Weekday boxes carry tags 16 to 22, Sunday to Saturday, in the days mask.
        /// </summary>
        private void checkBoxWeekDays_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            bool isChecked = ((CheckBox)sender).Checked;
            int bitIndex;
            if (!int.TryParse((string)((CheckBox)sender).Tag, out bitIndex))
            {
                Logger.LogError("Wrong 'checkBoxWeekDays' tag");
                return;
            }
            onWeekDayCheck(bitIndex, isChecked);
        }

        /// <summary>
        /// Week boxes carry tags 0 to 4, first to last, in the same days mask that the weekday
        /// boxes use.
        /// </summary>
        private void checkBoxWeeks_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;

            bool isChecked = ((CheckBox)sender).Checked;
            int bitIndex;
            if (!int.TryParse((string)((CheckBox)sender).Tag, out bitIndex))
            {
                Logger.LogError("Wrong 'checkBoxWeeks' tag");
                return;
            }
            onWeeksCheck(bitIndex, isChecked);
        }

        /// <summary>
        /// Day labels report no checked state, so a click toggles the bit instead. A label that
        /// updateUI has disabled is skipped explicitly.
        /// </summary>
        private void labelDay_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (locDisableUpdate > 0) return;
            if (!((Label)sender).Enabled) return;

            int bitIndex;
            if (!int.TryParse((string)((Label)sender).Tag, out bitIndex))
            {
                Logger.LogError("Wrong 'labelDay' tag");
                return;
            }
            onDaysClick(bitIndex);
        }

        /// <summary>
        /// Any key pressed in the read-only time box opens the parameter's editor, and the key is
        /// passed on to that editor.
        /// </summary>
        private void enhancedTextBoxBeginEnd_KeyDown(object sender, KeyEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            StartEdit((EnhancedTextBox)sender, e);
        }

        /// <summary>
        /// A double click opens the editor without a key.
        /// </summary>
        private void enhancedTextBoxBeginEnd_DoubleClick(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            StartEdit((EnhancedTextBox)sender, null);
        }

        /// <summary>
        /// A null languages argument keeps the previous object. Texts load only if some languages
        /// object is known, and updates are muted so nothing triggered by the text load writes back
        /// into the parameters.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, Biz.Utility.ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("languages is null");
            }
            else
            {
                locLanguages = languages;
            }
            if (locLanguages == null) return;

            disableUpdate();

            locLanguages.loadControlText("Calendar", "", "CalendarManager", this);

            enableUpdate();
        }

        /// <summary>
        /// Only keeps a non-null settings object; nothing is written.
        /// </summary>
        void IUiManager.saveSettings(SpecificSettings settings, string tag)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (settings == null)
            {
                Logger.LogError("settings is null");
            }
            else
            {
                locSettings = settings;
            }
            if (locSettings == null) return;
        }

        /// <summary>
        /// Like saveSettings, this stores the settings object and reads nothing from it.
        /// </summary>
        void IUiManager.loadSettings(SpecificSettings settings, string tag)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (settings == null)
            {
                Logger.LogError("settings is null");
            }
            else
            {
                locSettings = settings;
            }
            if (locSettings == null) return;
        }

        void IUiManager.setVisible(bool value)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            Visible = value;
        }

        /// <summary>
        /// Rebuilds every control from the Calendar parameters. For each bit mask it parses the
        /// edit value and the device value into unsigned integers. It then picks the value to
        /// display, which is the edit value unless the old-style UI is on the device view. For each
        /// control it tests bit 1 &lt;&lt; Tag and asks MainForm.getEditingInfos for colors and the
        /// enabled state.
        /// </summary>
        void IUiManager.updateUI(bool[] displayOptions)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            // Options are stored before the visibility check, so a hidden panel still uses them
            // once it is shown and refreshed.
            locDisplayOptions = displayOptions;

            // Only option 0 is read; a null or empty array keeps the current style.
            if (locDisplayOptions != null && locDisplayOptions.Length > 0)
            {
                if (locOpt_OldStyleUI != locDisplayOptions[(int)AllDisplayOptions.PROJECT])
                {
                    locOpt_OldStyleUI = locDisplayOptions[(int)AllDisplayOptions.PROJECT];
                }
            }

            // A hidden panel is not refreshed, so updateUI must run again after the panel is
            // shown.
            if (!Visible)
            {
                return;
            }
            // locCalendar is set only together with locDevConf, so past this check locDevConf is
            // usable as well.
            if (locCalendar == null)
            {
                Visible = false;
                Logger.LogError("'locCalendar' is null");
                return;
            }
            if (locDisableUpdate > 0) return;

            // Muted so that setting Checked on buttons and boxes below does not write those values
            // back into the parameters.
            disableUpdate();

            bool enabled = false;
            // Editing is always allowed in the new UI; in the old UI it is allowed only on the PC
            // view, and the device view is read-only.
            if (locOnPc || !locOpt_OldStyleUI)
            {
                enabled = true;
            }
            toolStripButtonMonthly.Enabled = enabled;
            toolStripButtonWeekly.Enabled = enabled;
            groupBoxMonths.Enabled = enabled;
            groupBoxWeekdays.Enabled = enabled;
            groupBoxWeeks.Enabled = enabled;
            groupBoxMonthDays.Enabled = enabled;
            groupBoxTimes.Enabled = enabled;

            toolStripButtonOnPc.Visible = locOpt_OldStyleUI;
            toolStripButtonOnDevice.Visible = locOpt_OldStyleUI;

            int weeklyMontlyBitIndex = locCalendar.weeklyMontlyBitIndex;

            uint weeklyMontlyEdit = 0;
            uint weeklyMontlyDevice = 0;
            uint weeklyMontlyPc = 0;
            // parseNumeric fills a double that is cast to uint, so a mask holds at most 32 bits. A
            // missing parameter leaves both values at 0, which means no bits are set.
            BitsParameter bitsParameter = locCalendar.weeklyMontlyParameter;
            if (bitsParameter != null)
            {
                double tempResult = 0;
                bitsParameter.parseNumeric(bitsParameter.editValue, out tempResult);
                weeklyMontlyEdit = (uint)tempResult;
                bitsParameter.parseNumeric(bitsParameter.deviceValue, out tempResult);
                weeklyMontlyDevice = (uint)tempResult;
            }

            uint monthsEdit = 0;
            uint monthsDevice = 0;
            uint monthsPc = 0;
            bitsParameter = locCalendar.monthsParameter;
            if (bitsParameter != null)
            {
                double tempResult = 0;
                bitsParameter.parseNumeric(bitsParameter.editValue, out tempResult);
                monthsEdit = (uint)tempResult;
                bitsParameter.parseNumeric(bitsParameter.deviceValue, out tempResult);
                monthsDevice = (uint)tempResult;
            }

            uint daysEdit = 0;
            uint daysDevice = 0;
            uint daysPc = 0;
            bitsParameter = locCalendar.daysParameter;
            if (bitsParameter != null)
            {
                double tempResult = 0;
                bitsParameter.parseNumeric(bitsParameter.editValue, out tempResult);
                daysEdit = (uint)tempResult;
                bitsParameter.parseNumeric(bitsParameter.deviceValue, out tempResult);
                daysDevice = (uint)tempResult;
            }

            // A missing time parameter shows as "00:00" on both sides, so it never counts as
            // different.
            string beginTimeEdit = "00:00";
            string beginTimeDevice = "00:00";
            string beginTimePc = "00:00";
            TimeParameter timeParameter = locCalendar.beginTimeParameter;
            if (timeParameter != null)
            {
                beginTimeEdit = timeParameter.editValue;
                beginTimeDevice = timeParameter.deviceValue;
            }
            string endTimeEdit = "00:00";
            string endTimeDevice = "00:00";
            string endTimePc = "00:00";
            timeParameter = locCalendar.endTimeParameter;
            if (timeParameter != null)
            {
                endTimeEdit = timeParameter.editValue;
                endTimeDevice = timeParameter.deviceValue;
            }

            // Chooses which set of values the controls display: edit values normally, device
            // values only on the old-style device view.
            if (locOnPc || !locOpt_OldStyleUI)
            {
            weeklyMontlyPc = weeklyMontlyEdit;
            monthsPc = monthsEdit;
            daysPc = daysEdit;
            beginTimePc = beginTimeEdit;
            endTimePc = endTimeEdit;
            }
            else
            {
            weeklyMontlyPc = weeklyMontlyDevice;
            monthsPc = monthsDevice;
            daysPc = daysDevice;
            beginTimePc = beginTimeDevice;
            endTimePc = endTimeDevice;
            }

            toolStripButtonOnPc.Checked = locOnPc;
            toolStripButtonOnDevice.Checked = !locOnPc;

            // A set mode bit means weekly. For example, with bit index 5 and a displayed value of
            // 32, isChecked is true, so Weekly is checked and Monthly is cleared.
            bool isChecked = ((weeklyMontlyPc & (1 << weeklyMontlyBitIndex)) != 0);
            toolStripButtonMonthly.Checked = !isChecked;
            toolStripButtonWeekly.Checked = isChecked;
            // Despite their names, monthly and weekly hold the edit bit and the device bit here
            // and in the loops below. diferent is true only when these differ and the device is
            // connected.
            bool monthly = ((weeklyMontlyEdit & (1 << weeklyMontlyBitIndex)) != 0);
            bool weekly = ((weeklyMontlyDevice & (1 << weeklyMontlyBitIndex)) != 0);
            bool diferent = (monthly != weekly) && locDevConf.connected;
            Color backColor = SystemColors.Control;
            Color foreColor = SystemColors.ControlText;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                locDevConf.accessLevel);

            // Both mode buttons receive the same two-item list in Tag, back color then fore color.
            // The enabled value from getEditingInfos is combined with the read-only state of the
            // old-style device view that was set on these buttons above.
            List<Color> colors = new List<Color>();
            colors.Add(backColor);
            colors.Add(foreColor);
            toolStripButtonMonthly.Tag = colors;

            toolStripButtonMonthly.Enabled = enabled && (locOnPc || !locOpt_OldStyleUI);

            toolStripButtonWeekly.Tag = colors;
            toolStripButtonWeekly.Enabled = enabled && (locOnPc || !locOpt_OldStyleUI);

            // Monthly mode shows the 31 day labels, and weekly mode shows the weekday and week
            // boxes instead. The day grid and the weekday box occupy the same position.
            groupBoxMonthDays.Visible = !isChecked;
            groupBoxWeekdays.Visible = isChecked;
            groupBoxWeeks.Visible = isChecked;

            // Every child of groupBoxMonths must be a check box, or the cast throws. Tag n tests
            // bit n; for example, monthsPc 5 (binary 101) checks January (0) and March (2).
            foreach (object item in groupBoxMonths.Controls)
            {
                CheckBox tempCheckBox = (CheckBox)item;
                int bitIndex = 0;
                if (!int.TryParse((string)tempCheckBox.Tag, out bitIndex))
                {
                    Logger.LogError("Wrong 'checkBoxMonths' tag");
                    continue;
                }
                bool isChecked2 = ((monthsPc & (1 << bitIndex)) != 0);
                tempCheckBox.Checked = isChecked2;

                monthly = ((monthsEdit & (1 << bitIndex)) != 0);
                weekly = ((monthsDevice & (1 << bitIndex)) != 0);
                diferent = (monthly != weekly) && locDevConf.connected;
                backColor = SystemColors.Control;
                foreColor = SystemColors.ControlText;
                MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                    diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                    locDevConf.accessLevel);

                tempCheckBox.BackColor = backColor;
                tempCheckBox.ForeColor = foreColor;
                tempCheckBox.Enabled = enabled;
            }

            // Only the visible groups are refreshed; the hidden ones keep their old state until
            // the mode changes and updateUI runs.
            if (isChecked)
            {
                foreach (object item in groupBoxWeekdays.Controls)
                {
                    CheckBox tempCheckBox = (CheckBox)item;
                    int bitIndex = 0;
                    if (!int.TryParse((string)tempCheckBox.Tag, out bitIndex))
                    {
                        Logger.LogError("Wrong 'checkBoxWeekDays' tag");
                        continue;
                    }
                    bool isChecked2 = ((daysPc & (1 << bitIndex)) != 0);
                    tempCheckBox.Checked = isChecked2;

                    monthly = ((daysEdit & (1 << bitIndex)) != 0);
                    weekly = ((daysDevice & (1 << bitIndex)) != 0);
                    diferent = (monthly != weekly) && locDevConf.connected;
                    backColor = SystemColors.Control;
                    foreColor = SystemColors.ControlText;
                    MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                        diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                        locDevConf.accessLevel);

                    tempCheckBox.BackColor = backColor;
                    tempCheckBox.ForeColor = foreColor;
                    tempCheckBox.Enabled = enabled;
                }

                // Weeks use the low bits of the days mask, the same bits that monthly mode shows
                // as days 1 to 5.
                foreach (object item in groupBoxWeeks.Controls)
                {
                    CheckBox tempCheckBox = (CheckBox)item;
                    int bitIndex = 0;
                    if (!int.TryParse((string)tempCheckBox.Tag, out bitIndex))
                    {
                        Logger.LogError("Wrong 'checkBoxWeeks' tag");
                        continue;
                    }
                    bool isChecked2 = ((daysPc & (1 << bitIndex)) != 0);
                    tempCheckBox.Checked = isChecked2;

                    monthly = ((daysEdit & (1 << bitIndex)) != 0);
                    weekly = ((daysDevice & (1 << bitIndex)) != 0);
                    diferent = (monthly != weekly) && locDevConf.connected;
                    backColor = SystemColors.Control;
                    foreColor = SystemColors.ControlText;
                    MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                        diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                        locDevConf.accessLevel);

                    tempCheckBox.BackColor = backColor;
                    tempCheckBox.ForeColor = foreColor;
                    tempCheckBox.Enabled = enabled;
                }
            }
            else
            {
                // A selected day is shown in bold rather than as checked, and a new Font is built
                // only when the style changes. A label's Tag is its day minus one, so day 31 tests bit 30.
                foreach (object item in groupBoxMonthDays.Controls)
                {
                    Label tempLabel = (Label)item;
                    int bitIndex = 0;
                    if (!int.TryParse((string)tempLabel.Tag, out bitIndex))
                    {
                        Logger.LogError("Wrong 'checkBoxMonthDays' tag");
                        continue;
                    }
                    bool isChecked2 = ((daysPc & (1 << bitIndex)) != 0);
                    if (tempLabel.Font.Bold != isChecked2)
                    {
                        Font oldFont = tempLabel.Font;
                        tempLabel.Font = new Font(Control.DefaultFont, isChecked2 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
                        oldFont.Dispose();
                    }

                    monthly = ((daysEdit & (1 << bitIndex)) != 0);
                    weekly = ((daysDevice & (1 << bitIndex)) != 0);
                    diferent = (monthly != weekly) && locDevConf.connected;
                    backColor = SystemColors.Control;
                    foreColor = SystemColors.ControlText;
                    MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                        diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                        locDevConf.accessLevel);

                    tempLabel.BackColor = backColor;
                    tempLabel.ForeColor = foreColor;
                    tempLabel.Enabled = enabled;
                }
            }

            // Times are compared as strings: like the bit masks, a time counts as different only
            // when the two texts differ while the device is connected. The tooltip names
            // the device value only in the new UI.
            diferent = string.Compare(beginTimeEdit, beginTimeDevice) != 0 && locDevConf.connected;
            string infoText = "";
            if (diferent && !locOpt_OldStyleUI)
            {
                if (locLanguages != null) infoText = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";
                infoText += beginTimeDevice;
            }

            backColor = SystemColors.Control;
            foreColor = SystemColors.ControlText;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                locDevConf.accessLevel);
            enhancedTextBoxBegin.BackColor = backColor;
            enhancedTextBoxBegin.ForeColor = foreColor;
            enhancedTextBoxBegin.Enabled = enabled;
            // The read-only box just displays the chosen value; changes go through the parameter's
            // editor opened by StartEdit.
            enhancedTextBoxBegin.Text = beginTimePc;
            enhancedTextBoxBegin.ToolTipText = infoText;

            diferent = string.Compare(endTimeEdit, endTimeDevice) != 0 && locDevConf.connected;
            infoText = "";
            if (diferent && !locOpt_OldStyleUI)
            {
                if (locLanguages != null) infoText = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";
                infoText += endTimeDevice;
            }

            backColor = SystemColors.Control;
            foreColor = SystemColors.ControlText;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                diferent, locDevConf.accessCodeReg > 0, locRequiredLevel,
                locDevConf.accessLevel);
            enhancedTextBoxEnd.BackColor = backColor;
            enhancedTextBoxEnd.ForeColor = foreColor;
            enhancedTextBoxEnd.Enabled = enabled;
            enhancedTextBoxEnd.Text = endTimePc;
            enhancedTextBoxEnd.ToolTipText = infoText;

            // Forces the two mode buttons to repaint after their Tag colors changed.
            toolStripButtonMonthly.Invalidate();
            toolStripButtonWeekly.Invalidate();

            enableUpdate();
        }

        /// <summary>
        /// Must run before updateUI. Any null among the checked arguments aborts without changing
        /// state. specificObject2 must be a Calendar, or the cast throws. The time boxes' Tags
        /// receive their parameters, which StartEdit later reads.
        /// </summary>
        void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, string settingsTag,
            Languages languages, ProtectionLevel requiredLevel, object specificObject1, object specificObject2)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (settings == null)
            {
                Logger.LogError("settings is null");
                return;
            }
            if (devConf == null)
            {
                Logger.LogError("devConf is null");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("languages is null");
                return;
            }
            if (specificObject2 == null)
            {
                Logger.LogError("specificObject2 is null");
                return;
            }

            locDevConf = devConf;

            locSettings = settings;

            locLanguages = languages;

            locRequiredLevel = requiredLevel;

            locCalendar = (Calendar)specificObject2;

            enhancedTextBoxBegin.Tag = locCalendar.beginTimeParameter;
            enhancedTextBoxEnd.Tag = locCalendar.endTimeParameter;
        }

        /// <summary>
        /// Only stores the flag; updateUI applies it.
        /// </summary>
        void IUiManager.enableUi(bool value)
        {
            locUiEnabled = value;
        }

        /// <summary>
        /// Turns all inputs on or off together while a time editor is open. Unlike most entry
        /// points, it runs even after close.
        /// </summary>
        void IUiManager.enableControls(bool value)
        {
            toolStripCalendar.Enabled = value;
            groupBoxMonths.Enabled = value;
            groupBoxMonthDays.Enabled = value;
            groupBoxWeekdays.Enabled = value;
            groupBoxWeeks.Enabled = value;
            groupBoxTimes.Enabled = value;
        }

        /// <summary>
        /// Focuses the time box whose parameter matches the one given; other parameters are
        /// ignored. locCalendar must already be set.
        /// </summary>
        void IUiManager.selectItem(AMenu menu, Parameter parameter)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            if (parameter == locCalendar.beginTimeParameter)
            {
                enhancedTextBoxBegin.Focus();
            }
            if (parameter == locCalendar.endTimeParameter)
            {
                enhancedTextBoxEnd.Focus();
            }
        }

        /// <summary>
        /// Each call raises the muting level by one. A call without a matching enableUpdate leaves
        /// the handlers muted for good.
        /// </summary>
        private void disableUpdate()
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            locDisableUpdate++;
        }

        private void enableUpdate()
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            locDisableUpdate--;
        }

        /// <summary>
        /// Makes the two view buttons behave like radio buttons: clicking the already checked
        /// button unchecks it through CheckOnClick, so it is checked again. These changes are
        /// muted; then the view is switched and the panel redrawn.
        /// </summary>
        private void onLogicOnPcSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonOnPc.Checked = true;
            }
            toolStripButtonOnDevice.Checked = false;
            enableUpdate();

            locOnPc = true;

            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        /// <summary>
        /// Mirror of onLogicOnPcSelected for the device view.
        /// </summary>
        private void onLogicOnDeviceSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonOnDevice.Checked = true;
            }
            toolStripButtonOnPc.Checked = false;
            enableUpdate();

            locOnPc = false;

            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        /// <summary>
        /// Applies the same radio behaviour to the mode buttons, then clears the mode bit, which
        /// updateUI reads as monthly. No updateUI call happens here, so the visible groups stay as
        /// they are until the next refresh.
        /// </summary>
        private void onMontlySelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonMonthly.Checked = true;
            }
            toolStripButtonWeekly.Checked = false;
            enableUpdate();

            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.weeklyMontlyParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'weeklyMontlyParameter' is null");
                return;
            }
            int weeklyMontlyBitIndex = locCalendar.weeklyMontlyBitIndex;
            // The bit helpers change a copy of the edit string passed by ref; setEditValue then
            // stores that copy using the device char sets.
            string temp = bitsParameter.editValue;
            bitsParameter.resBit(weeklyMontlyBitIndex, ref temp);
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Sets the mode bit, which updateUI reads as weekly; otherwise this works like
        /// onMontlySelected.
        /// </summary>
        private void onWeeklySelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonWeekly.Checked = true;
            }
            toolStripButtonMonthly.Checked = false;
            enableUpdate();

            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.weeklyMontlyParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'weeklyMontlyParameter' is null");
                return;
            }
            int weeklyMontlyBitIndex = locCalendar.weeklyMontlyBitIndex;
            string temp = bitsParameter.editValue;
            bitsParameter.setBit(weeklyMontlyBitIndex, ref temp);
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Writes the box's new state as bit bitIndex of the months edit value; for example,
        /// checking May (Tag 4) sets bit 4.
        /// </summary>
        private void onMonthCheck(int bitIndex, bool isChecked)
        {
            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.monthsParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'monthsParameter' is null");
                return;
            }
            string temp = bitsParameter.editValue;
            if (isChecked)
            {
                bitsParameter.setBit(bitIndex, ref temp);
            }
            else
            {
                bitsParameter.resBit(bitIndex, ref temp);
            }
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Writes weekday bits 16 to 22 of the days edit value.
        /// </summary>
        private void onWeekDayCheck(int bitIndex, bool isChecked)
        {
            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.daysParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'daysParameter' is null");
                return;
            }
            string temp = bitsParameter.editValue;
            if (isChecked)
            {
                bitsParameter.setBit(bitIndex, ref temp);
            }
            else
            {
                bitsParameter.resBit(bitIndex, ref temp);
            }
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Writes week bits 0 to 4 of the days edit value, the same bits that monthly mode shows as
        /// days 1 to 5.
        /// </summary>
        private void onWeeksCheck(int bitIndex, bool isChecked)
        {
            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.daysParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'daysParameter' is null");
                return;
            }
            string temp = bitsParameter.editValue;
            if (isChecked)
            {
                bitsParameter.setBit(bitIndex, ref temp);
            }
            else
            {
                bitsParameter.resBit(bitIndex, ref temp);
            }
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Toggles by reading the current edit bit and writing its inverse. For example, clicking
        /// day 10 (bit 9) sets bit 9 if it is clear and clears it if it is set.
        /// </summary>
        private void onDaysClick(int bitIndex)
        {
            if (locDevConf == null)
            {
                Logger.LogError("'locDevConf' is null");
                return;
            }
            BitsParameter bitsParameter = locCalendar.daysParameter;
            if (bitsParameter == null)
            {
                Logger.LogError("'daysParameter' is null");
                return;
            }
            string temp = bitsParameter.editValue;
            if (!bitsParameter.getBit(bitIndex, temp))
            {
                bitsParameter.setBit(bitIndex, ref temp);
            }
            else
            {
                bitsParameter.resBit(bitIndex, ref temp);
            }
            bitsParameter.setEditValue(temp, locDevConf.charSets);
            onModified?.Invoke();
        }

        /// <summary>
        /// Opens the parameter's own editor over the box. The box position is converted to form
        /// coordinates for the editor's placement, and three callbacks report start, accept and
        /// abort. A box whose Tag holds no parameter opens nothing.
        /// </summary>
        private void StartEdit(EnhancedTextBox textBox, KeyEventArgs e)
        {
            if (textBox == null)
            {
                return;
            }
            lastTextBox = textBox;

            Rectangle rect = new Rectangle();
            Point tempPoint = textBox.Location;
            rect.Location = Biz.Utility.FormsUtil.RelativeToForm(tempPoint, textBox);
            rect.Size = textBox.Size;
            Parameter parameter = (Parameter)textBox.Tag;
            if (parameter != null)
            {
                ((IGridEditing)parameter).startEdit(locSettings, locLanguages, FindForm(), rect, e, locDevConf.charSets,
                    new IGridEditingRefresh(editStarted), new IGridEditingRefresh(editDone),
                    new IGridEditingRefresh(editAborted));
            }
        }

        /// <summary>
        /// Locks all inputs while the editor is open and raises onStartEdit with a status message
        /// key.
        /// </summary>
        private void editStarted(object sender)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            ((IUiManager)this).enableControls(false);

            onStartEdit?.Invoke("MessageStatus#EditingParameter");
        }

        /// <summary>
        /// Reports acceptance, unlocks the inputs, refreshes so the new time and colors appear,
        /// then returns focus to the box that started the edit.
        /// </summary>
        private void editDone(object sender)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            onStopEdit?.Invoke(true);

            ((IUiManager)this).enableControls(true);

            ((IUiManager)this).updateUI(locDisplayOptions);

            if (lastTextBox != null) lastTextBox.Focus();
        }

        /// <summary>
        /// Same steps as editDone, except that it reports false.
        /// </summary>
        private void editAborted(object sender)
        {
            if (locClosing)
            {
                Logger.LogError("'CalendarManager' object already closed");
                return;
            }
            onStopEdit?.Invoke(false);

            ((IUiManager)this).enableControls(true);

            ((IUiManager)this).updateUI(locDisplayOptions);

            if (lastTextBox != null) lastTextBox.Focus();
        }

        /// <summary>
        /// Disposes the designer components; close() is separate and disposes nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Tags hold the bit indexes read by the handlers and by updateUI:
        /// months 0 to 11, weekdays 16 to 22 starting from Sunday, weeks 0 to 4 from First to Last,
        /// and day labels day minus one. Event handlers are attached after the initial Checked
        /// values are set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CalendarManager));
            toolStripCalendar = new ToolStrip();
            toolStripButtonMonthly = new ToolStripButton();
            toolStripButtonWeekly = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButtonOnPc = new ToolStripButton();
            toolStripButtonOnDevice = new ToolStripButton();
            groupBoxMonths = new GroupBox();
            checkBoxDecember = new CheckBox();
            checkBoxNovember = new CheckBox();
            checkBoxOctober = new CheckBox();
            checkBoxSeptember = new CheckBox();
            checkBoxAugust = new CheckBox();
            checkBoxJuly = new CheckBox();
            checkBoxJune = new CheckBox();
            checkBoxMay = new CheckBox();
            checkBoxApril = new CheckBox();
            checkBoxMarch = new CheckBox();
            checkBoxFebrary = new CheckBox();
            checkBoxJanuary = new CheckBox();
            groupBoxWeekdays = new GroupBox();
            checkBoxSaturday = new CheckBox();
            checkBoxFriday = new CheckBox();
            checkBoxThursday = new CheckBox();
            checkBoxWednesday = new CheckBox();
            checkBoxTuesday = new CheckBox();
            checkBoxMonday = new CheckBox();
            checkBoxSunday = new CheckBox();
            groupBoxWeeks = new GroupBox();
            checkBoxLast = new CheckBox();
            checkBoxForth = new CheckBox();
            checkBoxThird = new CheckBox();
            checkBoxSecond = new CheckBox();
            checkBoxFirst = new CheckBox();
            groupBoxMonthDays = new GroupBox();
            labelDay31 = new Label();
            labelDay30 = new Label();
            labelDay29 = new Label();
            labelDay28 = new Label();
            labelDay27 = new Label();
            labelDay26 = new Label();
            labelDay25 = new Label();
            labelDay24 = new Label();
            labelDay23 = new Label();
            labelDay22 = new Label();
            labelDay21 = new Label();
            labelDay20 = new Label();
            labelDay19 = new Label();
            labelDay18 = new Label();
            labelDay17 = new Label();
            labelDay16 = new Label();
            labelDay15 = new Label();
            labelDay14 = new Label();
            labelDay13 = new Label();
            labelDay12 = new Label();
            labelDay11 = new Label();
            labelDay10 = new Label();
            labelDay9 = new Label();
            labelDay8 = new Label();
            labelDay7 = new Label();
            labelDay6 = new Label();
            labelDay5 = new Label();
            labelDay4 = new Label();
            labelDay3 = new Label();
            labelDay2 = new Label();
            labelDay1 = new Label();
            groupBoxTimes = new GroupBox();
            labelEnd = new Label();
            labelBegin = new Label();
            enhancedTextBoxEnd = new EnhancedTextBox();
            enhancedTextBoxBegin = new EnhancedTextBox();
            toolStripCalendar.SuspendLayout();
            groupBoxMonths.SuspendLayout();
            groupBoxWeekdays.SuspendLayout();
            groupBoxWeeks.SuspendLayout();
            groupBoxMonthDays.SuspendLayout();
            groupBoxTimes.SuspendLayout();
            SuspendLayout();
            //
            // toolStripCalendar
            //
            toolStripCalendar.AutoSize = false;
            toolStripCalendar.BackColor = SystemColors.Control;
            toolStripCalendar.CanOverflow = false;
            toolStripCalendar.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            toolStripCalendar.GripStyle = ToolStripGripStyle.Hidden;
            toolStripCalendar.ImageScalingSize = new Size(24, 24);
            toolStripCalendar.Items.AddRange(new ToolStripItem[] {
            toolStripButtonMonthly,
            toolStripButtonWeekly,
            toolStripSeparator2,
            toolStripButtonOnPc,
            toolStripButtonOnDevice});
            toolStripCalendar.Location = new Point(0, 0);
            toolStripCalendar.Name = "toolStripCalendar";
            toolStripCalendar.Size = new Size(628, 31);
            toolStripCalendar.TabIndex = 0;
            toolStripCalendar.Text = "toolStripCalendar";
            //
            // toolStripButtonMonthly
            //
            toolStripButtonMonthly.BackColor = SystemColors.Control;
            toolStripButtonMonthly.Checked = true;
            toolStripButtonMonthly.CheckOnClick = true;
            toolStripButtonMonthly.CheckState = CheckState.Checked;
            toolStripButtonMonthly.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonMonthly.ImageTransparentColor = Color.Magenta;
            toolStripButtonMonthly.Name = "toolStripButtonMonthly";
            toolStripButtonMonthly.Size = new Size(117, 28);
            toolStripButtonMonthly.Text = "toolStripButtonMonthly";
            toolStripButtonMonthly.CheckedChanged += toolStripButtonMonthly_CheckedChanged;
            //
            // toolStripButtonWeekly
            //
            toolStripButtonWeekly.BackColor = SystemColors.Control;
            toolStripButtonWeekly.CheckOnClick = true;
            toolStripButtonWeekly.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonWeekly.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            toolStripButtonWeekly.ImageTransparentColor = Color.Magenta;
            toolStripButtonWeekly.Name = "toolStripButtonWeekly";
            toolStripButtonWeekly.Size = new Size(116, 28);
            toolStripButtonWeekly.Text = "toolStripButtonWeekly";
            toolStripButtonWeekly.CheckedChanged += toolStripButtonWeekly_CheckedChanged;
            //
            // toolStripSeparator2
            //
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 31);
            //
            // toolStripButtonOnPc
            //
            toolStripButtonOnPc.Checked = true;
            toolStripButtonOnPc.CheckOnClick = true;
            toolStripButtonOnPc.CheckState = CheckState.Checked;
            toolStripButtonOnPc.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonOnPc.ImageTransparentColor = Color.Magenta;
            toolStripButtonOnPc.Name = "toolStripButtonOnPc";
            toolStripButtonOnPc.Size = new Size(107, 28);
            toolStripButtonOnPc.Text = "toolStripButtonOnPc";
            toolStripButtonOnPc.CheckedChanged += toolStripButtonOnPc_CheckedChanged;
            //
            // toolStripButtonOnDevice
            //
            toolStripButtonOnDevice.CheckOnClick = true;
            toolStripButtonOnDevice.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonOnDevice.Image = ((Image)(resources.GetObject("toolStripButtonOnDevice.Image")));
            toolStripButtonOnDevice.ImageTransparentColor = Color.Magenta;
            toolStripButtonOnDevice.Name = "toolStripButtonOnDevice";
            toolStripButtonOnDevice.Size = new Size(128, 28);
            toolStripButtonOnDevice.Text = "toolStripButtonOnDevice";
            toolStripButtonOnDevice.CheckedChanged += toolStripButtonOnDevice_CheckedChanged;
            //
            // groupBoxMonths
            //
            groupBoxMonths.Controls.Add(checkBoxDecember);
            groupBoxMonths.Controls.Add(checkBoxNovember);
            groupBoxMonths.Controls.Add(checkBoxOctober);
            groupBoxMonths.Controls.Add(checkBoxSeptember);
            groupBoxMonths.Controls.Add(checkBoxAugust);
            groupBoxMonths.Controls.Add(checkBoxJuly);
            groupBoxMonths.Controls.Add(checkBoxJune);
            groupBoxMonths.Controls.Add(checkBoxMay);
            groupBoxMonths.Controls.Add(checkBoxApril);
            groupBoxMonths.Controls.Add(checkBoxMarch);
            groupBoxMonths.Controls.Add(checkBoxFebrary);
            groupBoxMonths.Controls.Add(checkBoxJanuary);
            groupBoxMonths.Location = new Point(3, 34);
            groupBoxMonths.Name = "groupBoxMonths";
            groupBoxMonths.Size = new Size(200, 297);
            groupBoxMonths.TabIndex = 1;
            groupBoxMonths.TabStop = false;
            groupBoxMonths.Text = "groupBoxMonths";
            //
            // checkBoxDecember
            //
            checkBoxDecember.AutoSize = true;
            checkBoxDecember.Location = new Point(7, 272);
            checkBoxDecember.Name = "checkBoxDecember";
            checkBoxDecember.Size = new Size(123, 17);
            checkBoxDecember.TabIndex = 11;
            checkBoxDecember.Tag = "11";
            checkBoxDecember.Text = "checkBoxDecember";
            checkBoxDecember.UseVisualStyleBackColor = true;
            checkBoxDecember.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxNovember
            //
            checkBoxNovember.AutoSize = true;
            checkBoxNovember.Location = new Point(7, 249);
            checkBoxNovember.Name = "checkBoxNovember";
            checkBoxNovember.Size = new Size(123, 17);
            checkBoxNovember.TabIndex = 10;
            checkBoxNovember.Tag = "10";
            checkBoxNovember.Text = "checkBoxNovember";
            checkBoxNovember.UseVisualStyleBackColor = true;
            checkBoxNovember.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxOctober
            //
            checkBoxOctober.AutoSize = true;
            checkBoxOctober.Location = new Point(7, 226);
            checkBoxOctober.Name = "checkBoxOctober";
            checkBoxOctober.Size = new Size(112, 17);
            checkBoxOctober.TabIndex = 9;
            checkBoxOctober.Tag = "9";
            checkBoxOctober.Text = "checkBoxOctober";
            checkBoxOctober.UseVisualStyleBackColor = true;
            checkBoxOctober.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxSeptember
            //
            checkBoxSeptember.AutoSize = true;
            checkBoxSeptember.Location = new Point(7, 203);
            checkBoxSeptember.Name = "checkBoxSeptember";
            checkBoxSeptember.Size = new Size(125, 17);
            checkBoxSeptember.TabIndex = 8;
            checkBoxSeptember.Tag = "8";
            checkBoxSeptember.Text = "checkBoxSeptember";
            checkBoxSeptember.UseVisualStyleBackColor = true;
            checkBoxSeptember.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxAugust
            //
            checkBoxAugust.AutoSize = true;
            checkBoxAugust.Location = new Point(7, 180);
            checkBoxAugust.Name = "checkBoxAugust";
            checkBoxAugust.Size = new Size(107, 17);
            checkBoxAugust.TabIndex = 7;
            checkBoxAugust.Tag = "7";
            checkBoxAugust.Text = "checkBoxAugust";
            checkBoxAugust.UseVisualStyleBackColor = true;
            checkBoxAugust.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxJuly
            //
            checkBoxJuly.AutoSize = true;
            checkBoxJuly.Location = new Point(7, 158);
            checkBoxJuly.Name = "checkBoxJuly";
            checkBoxJuly.Size = new Size(92, 17);
            checkBoxJuly.TabIndex = 6;
            checkBoxJuly.Tag = "6";
            checkBoxJuly.Text = "checkBoxJuly";
            checkBoxJuly.UseVisualStyleBackColor = true;
            checkBoxJuly.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxJune
            //
            checkBoxJune.AutoSize = true;
            checkBoxJune.Location = new Point(7, 135);
            checkBoxJune.Name = "checkBoxJune";
            checkBoxJune.Size = new Size(97, 17);
            checkBoxJune.TabIndex = 5;
            checkBoxJune.Tag = "5";
            checkBoxJune.Text = "checkBoxJune";
            checkBoxJune.UseVisualStyleBackColor = true;
            checkBoxJune.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxMay
            //
            checkBoxMay.AutoSize = true;
            checkBoxMay.Location = new Point(7, 112);
            checkBoxMay.Name = "checkBoxMay";
            checkBoxMay.Size = new Size(94, 17);
            checkBoxMay.TabIndex = 4;
            checkBoxMay.Tag = "4";
            checkBoxMay.Text = "checkBoxMay";
            checkBoxMay.UseVisualStyleBackColor = true;
            checkBoxMay.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxApril
            //
            checkBoxApril.AutoSize = true;
            checkBoxApril.Location = new Point(7, 89);
            checkBoxApril.Name = "checkBoxApril";
            checkBoxApril.Size = new Size(94, 17);
            checkBoxApril.TabIndex = 3;
            checkBoxApril.Tag = "3";
            checkBoxApril.Text = "checkBoxApril";
            checkBoxApril.UseVisualStyleBackColor = true;
            checkBoxApril.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxMarch
            //
            checkBoxMarch.AutoSize = true;
            checkBoxMarch.Location = new Point(7, 66);
            checkBoxMarch.Name = "checkBoxMarch";
            checkBoxMarch.Size = new Size(104, 17);
            checkBoxMarch.TabIndex = 2;
            checkBoxMarch.Tag = "2";
            checkBoxMarch.Text = "checkBoxMarch";
            checkBoxMarch.UseVisualStyleBackColor = true;
            checkBoxMarch.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxFebrary
            //
            checkBoxFebrary.AutoSize = true;
            checkBoxFebrary.Location = new Point(7, 43);
            checkBoxFebrary.Name = "checkBoxFebrary";
            checkBoxFebrary.Size = new Size(109, 17);
            checkBoxFebrary.TabIndex = 1;
            checkBoxFebrary.Tag = "1";
            checkBoxFebrary.Text = "checkBoxFebrary";
            checkBoxFebrary.UseVisualStyleBackColor = true;
            checkBoxFebrary.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // checkBoxJanuary
            //
            checkBoxJanuary.AutoSize = true;
            checkBoxJanuary.Location = new Point(7, 22);
            checkBoxJanuary.Name = "checkBoxJanuary";
            checkBoxJanuary.Size = new Size(111, 17);
            checkBoxJanuary.TabIndex = 0;
            checkBoxJanuary.Tag = "0";
            checkBoxJanuary.Text = "checkBoxJanuary";
            checkBoxJanuary.UseVisualStyleBackColor = true;
            checkBoxJanuary.CheckedChanged += checkBoxMonth_CheckedChanged;
            //
            // groupBoxWeekdays
            //
            groupBoxWeekdays.Controls.Add(checkBoxSaturday);
            groupBoxWeekdays.Controls.Add(checkBoxFriday);
            groupBoxWeekdays.Controls.Add(checkBoxThursday);
            groupBoxWeekdays.Controls.Add(checkBoxWednesday);
            groupBoxWeekdays.Controls.Add(checkBoxTuesday);
            groupBoxWeekdays.Controls.Add(checkBoxMonday);
            groupBoxWeekdays.Controls.Add(checkBoxSunday);
            groupBoxWeekdays.Location = new Point(209, 34);
            groupBoxWeekdays.Name = "groupBoxWeekdays";
            groupBoxWeekdays.Size = new Size(200, 183);
            groupBoxWeekdays.TabIndex = 2;
            groupBoxWeekdays.TabStop = false;
            groupBoxWeekdays.Text = "groupBoxWeekdays";
            //
            // checkBoxSaturday
            //
            checkBoxSaturday.AutoSize = true;
            checkBoxSaturday.Location = new Point(7, 158);
            checkBoxSaturday.Name = "checkBoxSaturday";
            checkBoxSaturday.Size = new Size(116, 17);
            checkBoxSaturday.TabIndex = 6;
            checkBoxSaturday.Tag = "22";
            checkBoxSaturday.Text = "checkBoxSaturday";
            checkBoxSaturday.UseVisualStyleBackColor = true;
            checkBoxSaturday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxFriday
            //
            checkBoxFriday.AutoSize = true;
            checkBoxFriday.Location = new Point(7, 135);
            checkBoxFriday.Name = "checkBoxFriday";
            checkBoxFriday.Size = new Size(102, 17);
            checkBoxFriday.TabIndex = 5;
            checkBoxFriday.Tag = "21";
            checkBoxFriday.Text = "checkBoxFriday";
            checkBoxFriday.UseVisualStyleBackColor = true;
            checkBoxFriday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxThursday
            //
            checkBoxThursday.AutoSize = true;
            checkBoxThursday.Location = new Point(7, 112);
            checkBoxThursday.Name = "checkBoxThursday";
            checkBoxThursday.Size = new Size(118, 17);
            checkBoxThursday.TabIndex = 4;
            checkBoxThursday.Tag = "20";
            checkBoxThursday.Text = "checkBoxThursday";
            checkBoxThursday.UseVisualStyleBackColor = true;
            checkBoxThursday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxWednesday
            //
            checkBoxWednesday.AutoSize = true;
            checkBoxWednesday.Location = new Point(7, 89);
            checkBoxWednesday.Name = "checkBoxWednesday";
            checkBoxWednesday.Size = new Size(131, 17);
            checkBoxWednesday.TabIndex = 3;
            checkBoxWednesday.Tag = "19";
            checkBoxWednesday.Text = "checkBoxWednesday";
            checkBoxWednesday.UseVisualStyleBackColor = true;
            checkBoxWednesday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxTuesday
            //
            checkBoxTuesday.AutoSize = true;
            checkBoxTuesday.Location = new Point(7, 66);
            checkBoxTuesday.Name = "checkBoxTuesday";
            checkBoxTuesday.Size = new Size(115, 17);
            checkBoxTuesday.TabIndex = 2;
            checkBoxTuesday.Tag = "18";
            checkBoxTuesday.Text = "checkBoxTuesday";
            checkBoxTuesday.UseVisualStyleBackColor = true;
            checkBoxTuesday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxMonday
            //
            checkBoxMonday.AutoSize = true;
            checkBoxMonday.Location = new Point(7, 43);
            checkBoxMonday.Name = "checkBoxMonday";
            checkBoxMonday.Size = new Size(112, 17);
            checkBoxMonday.TabIndex = 1;
            checkBoxMonday.Tag = "17";
            checkBoxMonday.Text = "checkBoxMonday";
            checkBoxMonday.UseVisualStyleBackColor = true;
            checkBoxMonday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // checkBoxSunday
            //
            checkBoxSunday.AutoSize = true;
            checkBoxSunday.Location = new Point(7, 21);
            checkBoxSunday.Name = "checkBoxSunday";
            checkBoxSunday.Size = new Size(110, 17);
            checkBoxSunday.TabIndex = 0;
            checkBoxSunday.Tag = "16";
            checkBoxSunday.Text = "checkBoxSunday";
            checkBoxSunday.UseVisualStyleBackColor = true;
            checkBoxSunday.CheckedChanged += checkBoxWeekDays_CheckedChanged;
            //
            // groupBoxWeeks
            //
            groupBoxWeeks.Controls.Add(checkBoxLast);
            groupBoxWeeks.Controls.Add(checkBoxForth);
            groupBoxWeeks.Controls.Add(checkBoxThird);
            groupBoxWeeks.Controls.Add(checkBoxSecond);
            groupBoxWeeks.Controls.Add(checkBoxFirst);
            groupBoxWeeks.Location = new Point(415, 34);
            groupBoxWeeks.Name = "groupBoxWeeks";
            groupBoxWeeks.Size = new Size(200, 141);
            groupBoxWeeks.TabIndex = 3;
            groupBoxWeeks.TabStop = false;
            groupBoxWeeks.Text = "groupBoxWeeks";
            //
            // checkBoxLast
            //
            checkBoxLast.AutoSize = true;
            checkBoxLast.Location = new Point(7, 112);
            checkBoxLast.Name = "checkBoxLast";
            checkBoxLast.Size = new Size(94, 17);
            checkBoxLast.TabIndex = 4;
            checkBoxLast.Tag = "4";
            checkBoxLast.Text = "checkBoxLast";
            checkBoxLast.UseVisualStyleBackColor = true;
            checkBoxLast.CheckedChanged += checkBoxWeeks_CheckedChanged;
            //
            // checkBoxForth
            //
            checkBoxForth.AutoSize = true;
            checkBoxForth.Location = new Point(7, 89);
            checkBoxForth.Name = "checkBoxForth";
            checkBoxForth.Size = new Size(98, 17);
            checkBoxForth.TabIndex = 3;
            checkBoxForth.Tag = "3";
            checkBoxForth.Text = "checkBoxForth";
            checkBoxForth.UseVisualStyleBackColor = true;
            checkBoxForth.CheckedChanged += checkBoxWeeks_CheckedChanged;
            //
            // checkBoxThird
            //
            checkBoxThird.AutoSize = true;
            checkBoxThird.Location = new Point(7, 66);
            checkBoxThird.Name = "checkBoxThird";
            checkBoxThird.Size = new Size(98, 17);
            checkBoxThird.TabIndex = 2;
            checkBoxThird.Tag = "2";
            checkBoxThird.Text = "checkBoxThird";
            checkBoxThird.UseVisualStyleBackColor = true;
            checkBoxThird.CheckedChanged += checkBoxWeeks_CheckedChanged;
            //
            // checkBoxSecond
            //
            checkBoxSecond.AutoSize = true;
            checkBoxSecond.Location = new Point(7, 43);
            checkBoxSecond.Name = "checkBoxSecond";
            checkBoxSecond.Size = new Size(111, 17);
            checkBoxSecond.TabIndex = 1;
            checkBoxSecond.Tag = "1";
            checkBoxSecond.Text = "checkBoxSecond";
            checkBoxSecond.UseVisualStyleBackColor = true;
            checkBoxSecond.CheckedChanged += checkBoxWeeks_CheckedChanged;
            //
            // checkBoxFirst
            //
            checkBoxFirst.AutoSize = true;
            checkBoxFirst.Location = new Point(7, 21);
            checkBoxFirst.Name = "checkBoxFirst";
            checkBoxFirst.Size = new Size(93, 17);
            checkBoxFirst.TabIndex = 0;
            checkBoxFirst.Tag = "0";
            checkBoxFirst.Text = "checkBoxFirst";
            checkBoxFirst.UseVisualStyleBackColor = true;
            checkBoxFirst.CheckedChanged += checkBoxWeeks_CheckedChanged;
            //
            // groupBoxMonthDays
            //
            groupBoxMonthDays.Controls.Add(labelDay31);
            groupBoxMonthDays.Controls.Add(labelDay30);
            groupBoxMonthDays.Controls.Add(labelDay29);
            groupBoxMonthDays.Controls.Add(labelDay28);
            groupBoxMonthDays.Controls.Add(labelDay27);
            groupBoxMonthDays.Controls.Add(labelDay26);
            groupBoxMonthDays.Controls.Add(labelDay25);
            groupBoxMonthDays.Controls.Add(labelDay24);
            groupBoxMonthDays.Controls.Add(labelDay23);
            groupBoxMonthDays.Controls.Add(labelDay22);
            groupBoxMonthDays.Controls.Add(labelDay21);
            groupBoxMonthDays.Controls.Add(labelDay20);
            groupBoxMonthDays.Controls.Add(labelDay19);
            groupBoxMonthDays.Controls.Add(labelDay18);
            groupBoxMonthDays.Controls.Add(labelDay17);
            groupBoxMonthDays.Controls.Add(labelDay16);
            groupBoxMonthDays.Controls.Add(labelDay15);
            groupBoxMonthDays.Controls.Add(labelDay14);
            groupBoxMonthDays.Controls.Add(labelDay13);
            groupBoxMonthDays.Controls.Add(labelDay12);
            groupBoxMonthDays.Controls.Add(labelDay11);
            groupBoxMonthDays.Controls.Add(labelDay10);
            groupBoxMonthDays.Controls.Add(labelDay9);
            groupBoxMonthDays.Controls.Add(labelDay8);
            groupBoxMonthDays.Controls.Add(labelDay7);
            groupBoxMonthDays.Controls.Add(labelDay6);
            groupBoxMonthDays.Controls.Add(labelDay5);
            groupBoxMonthDays.Controls.Add(labelDay4);
            groupBoxMonthDays.Controls.Add(labelDay3);
            groupBoxMonthDays.Controls.Add(labelDay2);
            groupBoxMonthDays.Controls.Add(labelDay1);
            groupBoxMonthDays.Location = new Point(209, 34);
            groupBoxMonthDays.Name = "groupBoxMonthDays";
            groupBoxMonthDays.Size = new Size(200, 120);
            groupBoxMonthDays.TabIndex = 4;
            groupBoxMonthDays.TabStop = false;
            groupBoxMonthDays.Text = "groupBoxMonthDays";
            //
            // labelDay31
            //
            labelDay31.BackColor = SystemColors.Control;
            labelDay31.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay31.Location = new Point(50, 96);
            labelDay31.Name = "labelDay31";
            labelDay31.Size = new Size(22, 20);
            labelDay31.TabIndex = 30;
            labelDay31.Tag = "30";
            labelDay31.Text = "31";
            labelDay31.Click += labelDay_Click;
            //
            // labelDay30
            //
            labelDay30.BackColor = SystemColors.Control;
            labelDay30.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay30.Location = new Point(28, 96);
            labelDay30.Name = "labelDay30";
            labelDay30.Size = new Size(22, 20);
            labelDay30.TabIndex = 29;
            labelDay30.Tag = "29";
            labelDay30.Text = "30";
            labelDay30.Click += labelDay_Click;
            //
            // labelDay29
            //
            labelDay29.BackColor = SystemColors.Control;
            labelDay29.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay29.Location = new Point(6, 96);
            labelDay29.Name = "labelDay29";
            labelDay29.Size = new Size(22, 20);
            labelDay29.TabIndex = 28;
            labelDay29.Tag = "28";
            labelDay29.Text = "29";
            labelDay29.Click += labelDay_Click;
            //
            // labelDay28
            //
            labelDay28.BackColor = SystemColors.Control;
            labelDay28.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay28.Location = new Point(138, 76);
            labelDay28.Name = "labelDay28";
            labelDay28.Size = new Size(22, 20);
            labelDay28.TabIndex = 27;
            labelDay28.Tag = "27";
            labelDay28.Text = "28";
            labelDay28.Click += labelDay_Click;
            //
            // labelDay27
            //
            labelDay27.BackColor = SystemColors.Control;
            labelDay27.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay27.Location = new Point(116, 76);
            labelDay27.Name = "labelDay27";
            labelDay27.Size = new Size(22, 20);
            labelDay27.TabIndex = 26;
            labelDay27.Tag = "26";
            labelDay27.Text = "27";
            labelDay27.Click += labelDay_Click;
            //
            // labelDay26
            //
            labelDay26.BackColor = SystemColors.Control;
            labelDay26.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay26.Location = new Point(94, 76);
            labelDay26.Name = "labelDay26";
            labelDay26.Size = new Size(22, 20);
            labelDay26.TabIndex = 25;
            labelDay26.Tag = "25";
            labelDay26.Text = "26";
            labelDay26.Click += labelDay_Click;
            //
            // labelDay25
            //
            labelDay25.BackColor = SystemColors.Control;
            labelDay25.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay25.Location = new Point(72, 76);
            labelDay25.Name = "labelDay25";
            labelDay25.Size = new Size(22, 20);
            labelDay25.TabIndex = 24;
            labelDay25.Tag = "24";
            labelDay25.Text = "25";
            labelDay25.Click += labelDay_Click;
            //
            // labelDay24
            //
            labelDay24.BackColor = SystemColors.Control;
            labelDay24.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay24.Location = new Point(50, 76);
            labelDay24.Name = "labelDay24";
            labelDay24.Size = new Size(22, 20);
            labelDay24.TabIndex = 23;
            labelDay24.Tag = "23";
            labelDay24.Text = "24";
            labelDay24.Click += labelDay_Click;
            //
            // labelDay23
            //
            labelDay23.BackColor = SystemColors.Control;
            labelDay23.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay23.Location = new Point(28, 76);
            labelDay23.Name = "labelDay23";
            labelDay23.Size = new Size(22, 20);
            labelDay23.TabIndex = 22;
            labelDay23.Tag = "22";
            labelDay23.Text = "23";
            labelDay23.Click += labelDay_Click;
            //
            // labelDay22
            //
            labelDay22.BackColor = SystemColors.Control;
            labelDay22.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay22.Location = new Point(6, 76);
            labelDay22.Name = "labelDay22";
            labelDay22.Size = new Size(22, 20);
            labelDay22.TabIndex = 21;
            labelDay22.Tag = "21";
            labelDay22.Text = "22";
            labelDay22.Click += labelDay_Click;
            //
            // labelDay21
            //
            labelDay21.BackColor = SystemColors.Control;
            labelDay21.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay21.Location = new Point(138, 56);
            labelDay21.Name = "labelDay21";
            labelDay21.Size = new Size(22, 20);
            labelDay21.TabIndex = 20;
            labelDay21.Tag = "20";
            labelDay21.Text = "21";
            labelDay21.Click += labelDay_Click;
            //
            // labelDay20
            //
            labelDay20.BackColor = SystemColors.Control;
            labelDay20.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay20.Location = new Point(116, 56);
            labelDay20.Name = "labelDay20";
            labelDay20.Size = new Size(22, 20);
            labelDay20.TabIndex = 19;
            labelDay20.Tag = "19";
            labelDay20.Text = "20";
            labelDay20.Click += labelDay_Click;
            //
            // labelDay19
            //
            labelDay19.BackColor = SystemColors.Control;
            labelDay19.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay19.Location = new Point(94, 56);
            labelDay19.Name = "labelDay19";
            labelDay19.Size = new Size(22, 20);
            labelDay19.TabIndex = 18;
            labelDay19.Tag = "18";
            labelDay19.Text = "19";
            labelDay19.Click += labelDay_Click;
            //
            // labelDay18
            //
            labelDay18.BackColor = SystemColors.Control;
            labelDay18.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay18.Location = new Point(72, 56);
            labelDay18.Name = "labelDay18";
            labelDay18.Size = new Size(22, 20);
            labelDay18.TabIndex = 17;
            labelDay18.Tag = "17";
            labelDay18.Text = "18";
            labelDay18.Click += labelDay_Click;
            //
            // labelDay17
            //
            labelDay17.BackColor = SystemColors.Control;
            labelDay17.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay17.Location = new Point(50, 56);
            labelDay17.Name = "labelDay17";
            labelDay17.Size = new Size(22, 20);
            labelDay17.TabIndex = 16;
            labelDay17.Tag = "16";
            labelDay17.Text = "17";
            labelDay17.Click += labelDay_Click;
            //
            // labelDay16
            //
            labelDay16.BackColor = SystemColors.Control;
            labelDay16.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay16.Location = new Point(28, 56);
            labelDay16.Name = "labelDay16";
            labelDay16.Size = new Size(22, 20);
            labelDay16.TabIndex = 15;
            labelDay16.Tag = "15";
            labelDay16.Text = "16";
            labelDay16.Click += labelDay_Click;
            //
            // labelDay15
            //
            labelDay15.BackColor = SystemColors.Control;
            labelDay15.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay15.Location = new Point(6, 56);
            labelDay15.Name = "labelDay15";
            labelDay15.Size = new Size(22, 20);
            labelDay15.TabIndex = 14;
            labelDay15.Tag = "14";
            labelDay15.Text = "15";
            labelDay15.Click += labelDay_Click;
            //
            // labelDay14
            //
            labelDay14.BackColor = SystemColors.Control;
            labelDay14.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay14.Location = new Point(138, 36);
            labelDay14.Name = "labelDay14";
            labelDay14.Size = new Size(22, 20);
            labelDay14.TabIndex = 13;
            labelDay14.Tag = "13";
            labelDay14.Text = "14";
            labelDay14.Click += labelDay_Click;
            //
            // labelDay13
            //
            labelDay13.BackColor = SystemColors.Control;
            labelDay13.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay13.Location = new Point(116, 36);
            labelDay13.Name = "labelDay13";
            labelDay13.Size = new Size(22, 20);
            labelDay13.TabIndex = 12;
            labelDay13.Tag = "12";
            labelDay13.Text = "13";
            labelDay13.Click += labelDay_Click;
            //
            // labelDay12
            //
            labelDay12.BackColor = SystemColors.Control;
            labelDay12.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay12.Location = new Point(94, 36);
            labelDay12.Name = "labelDay12";
            labelDay12.Size = new Size(22, 20);
            labelDay12.TabIndex = 11;
            labelDay12.Tag = "11";
            labelDay12.Text = "12";
            labelDay12.Click += labelDay_Click;
            //
            // labelDay11
            //
            labelDay11.BackColor = SystemColors.Control;
            labelDay11.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay11.Location = new Point(72, 36);
            labelDay11.Name = "labelDay11";
            labelDay11.Size = new Size(22, 20);
            labelDay11.TabIndex = 10;
            labelDay11.Tag = "10";
            labelDay11.Text = "11";
            labelDay11.Click += labelDay_Click;
            //
            // labelDay10
            //
            labelDay10.BackColor = SystemColors.Control;
            labelDay10.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay10.Location = new Point(50, 36);
            labelDay10.Name = "labelDay10";
            labelDay10.Size = new Size(22, 20);
            labelDay10.TabIndex = 9;
            labelDay10.Tag = "9";
            labelDay10.Text = "10";
            labelDay10.Click += labelDay_Click;
            //
            // labelDay9
            //
            labelDay9.BackColor = SystemColors.Control;
            labelDay9.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay9.Location = new Point(28, 36);
            labelDay9.Name = "labelDay9";
            labelDay9.Size = new Size(22, 20);
            labelDay9.TabIndex = 8;
            labelDay9.Tag = "8";
            labelDay9.Text = "9";
            labelDay9.Click += labelDay_Click;
            //
            // labelDay8
            //
            labelDay8.BackColor = SystemColors.Control;
            labelDay8.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay8.Location = new Point(6, 36);
            labelDay8.Name = "labelDay8";
            labelDay8.Size = new Size(22, 20);
            labelDay8.TabIndex = 7;
            labelDay8.Tag = "7";
            labelDay8.Text = "8";
            labelDay8.Click += labelDay_Click;
            //
            // labelDay7
            //
            labelDay7.BackColor = SystemColors.Control;
            labelDay7.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay7.Location = new Point(138, 16);
            labelDay7.Name = "labelDay7";
            labelDay7.Size = new Size(22, 20);
            labelDay7.TabIndex = 6;
            labelDay7.Tag = "6";
            labelDay7.Text = "7";
            labelDay7.Click += labelDay_Click;
            //
            // labelDay6
            //
            labelDay6.BackColor = SystemColors.Control;
            labelDay6.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay6.Location = new Point(116, 16);
            labelDay6.Name = "labelDay6";
            labelDay6.Size = new Size(22, 20);
            labelDay6.TabIndex = 5;
            labelDay6.Tag = "5";
            labelDay6.Text = "6";
            labelDay6.Click += labelDay_Click;
            //
            // labelDay5
            //
            labelDay5.BackColor = SystemColors.Control;
            labelDay5.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay5.Location = new Point(94, 16);
            labelDay5.Name = "labelDay5";
            labelDay5.Size = new Size(22, 20);
            labelDay5.TabIndex = 4;
            labelDay5.Tag = "4";
            labelDay5.Text = "5";
            labelDay5.Click += labelDay_Click;
            //
            // labelDay4
            //
            labelDay4.BackColor = SystemColors.Control;
            labelDay4.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay4.Location = new Point(72, 16);
            labelDay4.Name = "labelDay4";
            labelDay4.Size = new Size(22, 20);
            labelDay4.TabIndex = 3;
            labelDay4.Tag = "3";
            labelDay4.Text = "4";
            labelDay4.Click += labelDay_Click;
            //
            // labelDay3
            //
            labelDay3.BackColor = SystemColors.Control;
            labelDay3.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay3.Location = new Point(50, 16);
            labelDay3.Name = "labelDay3";
            labelDay3.Size = new Size(22, 20);
            labelDay3.TabIndex = 2;
            labelDay3.Tag = "2";
            labelDay3.Text = "3";
            labelDay3.Click += labelDay_Click;
            //
            // labelDay2
            //
            labelDay2.BackColor = SystemColors.Control;
            labelDay2.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay2.Location = new Point(28, 16);
            labelDay2.Name = "labelDay2";
            labelDay2.Size = new Size(22, 20);
            labelDay2.TabIndex = 1;
            labelDay2.Tag = "1";
            labelDay2.Text = "2";
            labelDay2.Click += labelDay_Click;
            //
            // labelDay1
            //
            labelDay1.BackColor = SystemColors.Control;
            labelDay1.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            labelDay1.Location = new Point(6, 16);
            labelDay1.Name = "labelDay1";
            labelDay1.Size = new Size(22, 20);
            labelDay1.TabIndex = 0;
            labelDay1.Tag = "0";
            labelDay1.Text = "1";
            labelDay1.Click += labelDay_Click;
            //
            // groupBoxTimes
            //
            groupBoxTimes.Controls.Add(labelEnd);
            groupBoxTimes.Controls.Add(labelBegin);
            groupBoxTimes.Controls.Add(enhancedTextBoxEnd);
            groupBoxTimes.Controls.Add(enhancedTextBoxBegin);
            groupBoxTimes.Location = new Point(209, 258);
            groupBoxTimes.Name = "groupBoxTimes";
            groupBoxTimes.Size = new Size(200, 73);
            groupBoxTimes.TabIndex = 5;
            groupBoxTimes.TabStop = false;
            groupBoxTimes.Text = "groupBoxTimes";
            //
            // labelEnd
            //
            labelEnd.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelEnd.Location = new Point(12, 46);
            labelEnd.Name = "labelEnd";
            labelEnd.Size = new Size(114, 18);
            labelEnd.TabIndex = 2;
            labelEnd.Text = "labelEnd";
            labelEnd.TextAlign = ContentAlignment.TopRight;
            //
            // labelBegin
            //
            labelBegin.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelBegin.Location = new Point(12, 21);
            labelBegin.Name = "labelBegin";
            labelBegin.Size = new Size(114, 18);
            labelBegin.TabIndex = 0;
            labelBegin.Text = "labelBegin";
            labelBegin.TextAlign = ContentAlignment.TopRight;
            //
            // enhancedTextBoxEnd
            //
            enhancedTextBoxEnd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            enhancedTextBoxEnd.Location = new Point(132, 46);
            enhancedTextBoxEnd.Name = "enhancedTextBoxEnd";
            enhancedTextBoxEnd.ReadOnly = true;
            enhancedTextBoxEnd.Size = new Size(62, 20);
            enhancedTextBoxEnd.TabIndex = 3;
            enhancedTextBoxEnd.DoubleClick += enhancedTextBoxBeginEnd_DoubleClick;
            enhancedTextBoxEnd.KeyDown += enhancedTextBoxBeginEnd_KeyDown;
            //
            // enhancedTextBoxBegin
            //
            enhancedTextBoxBegin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            enhancedTextBoxBegin.Location = new Point(132, 20);
            enhancedTextBoxBegin.Name = "enhancedTextBoxBegin";
            enhancedTextBoxBegin.ReadOnly = true;
            enhancedTextBoxBegin.Size = new Size(62, 20);
            enhancedTextBoxBegin.TabIndex = 1;
            enhancedTextBoxBegin.DoubleClick += enhancedTextBoxBeginEnd_DoubleClick;
            enhancedTextBoxBegin.KeyDown += enhancedTextBoxBeginEnd_KeyDown;
            //
            // CalendarManager
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(groupBoxTimes);
            Controls.Add(groupBoxMonthDays);
            Controls.Add(groupBoxWeeks);
            Controls.Add(groupBoxWeekdays);
            Controls.Add(groupBoxMonths);
            Controls.Add(toolStripCalendar);
            Name = "CalendarManager";
            Size = new Size(628, 336);
            toolStripCalendar.ResumeLayout(false);
            toolStripCalendar.PerformLayout();
            groupBoxMonths.ResumeLayout(false);
            groupBoxMonths.PerformLayout();
            groupBoxWeekdays.ResumeLayout(false);
            groupBoxWeekdays.PerformLayout();
            groupBoxWeeks.ResumeLayout(false);
            groupBoxWeeks.PerformLayout();
            groupBoxMonthDays.ResumeLayout(false);
            groupBoxTimes.ResumeLayout(false);
            groupBoxTimes.PerformLayout();
            ResumeLayout(false);
        }
    }
}
