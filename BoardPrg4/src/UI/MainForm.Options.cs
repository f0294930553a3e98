/*
 * Declares one shared tree of program options and a few small types for the main form.
 * `programOptions` holds three folders: general, visualization and communication. Each folder is a
 * VoidOption that holds leaf options, and the communication folder nests a further folder for the
 * remote service connection. The second argument of every entry is a dotted key that follows its
 * place in the tree, so a leaf's key always starts with its parent folder's key, e.g.
 * "CommunicationFolder.SimoneFolder.HostName".
 */
namespace BoardPrg4.UI {
    using BoardPrg4.Biz;
    using BoardPrg4.Biz.Utility;
    using BoardPrg4.GenericBiz;
    using static BoardPrg4.GenericBiz.SpecificSettings;
    using BoardPrg4.Properties;
    using BoardPrg4.UI;
    using BoardPrg4.UI.UserControls;
    using FluentFTP;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    public partial class MainForm : Form {

        /// <summary>
        /// Parameterless void callback type; the call itself carries no data, so any method with a
        /// void() signature fits.
        /// </summary>
        public delegate void ModifiedDelegate();
        /// <summary>
        /// Callback type for the start of an edit; it receives one string, msgKey, which is passed
        /// through as given and may be null.
        /// </summary>
        public delegate void StartEditDelegate(string msgKey);
        /// <summary>
        /// Callback type for the end of an edit; the bool tells the handler whether the edit was
        /// committed.
        /// </summary>
        public delegate void StopEditDelegate(bool committed);

        /// <summary>
        /// Static, so the tree is built once when the type is initialized and every MainForm shares
        /// the same option instances. Each folder's child list is fixed here. In the leaves, the
        /// fourth string repeats the option name, except in ForgetMyChoices, which passes an empty
        /// string as the folders do. The last argument is the value the option is created with,
        /// e.g. AutoSelectUsbController starts as true. The port entry is bounded to 0..65535 and
        /// uses the numeric format "####0", which shows at least one digit and no group separators.
        /// </summary>
        public static Options programOptions = new Options {
            new VoidOption("GeneralFolder", "GeneralFolder",
                "General", BaseElements.UserData, "", new List<Option> {
                    new BoolOption("ForgetMyChoices",
                    "GeneralFolder.ForgetMyChoices",
                    BaseElements.UserData, "", null,
                    false),
                    new BoolOption("HideProductCodes",
                    "GeneralFolder.HideProductCodes",
                    BaseElements.UserData, "HideProductCodes",
                    null, true),
                }),
            new VoidOption("VisualizatonFolder", "VisualizatonFolder",
                "Visualization", BaseElements.UserData, "", new List<Option> {
                    new BoolOption("UseOldVisualStyle",
                    "VisualizatonFolder.UseOldVisualStyle",
                    BaseElements.UserData, "UseOldVisualStyle", null,
                    false),
                    new BoolOption("ShowConnectButtons",
                    "VisualizatonFolder.ShowConnectButtons",
                    BaseElements.UserData, "ShowConnectButtons", null,
                    false),
                    new BoolOption("ShowDefaultButton",
                    "VisualizatonFolder.ShowDefaultButton",
                    BaseElements.UserData, "ShowDefaultButton", null,
                    false),
                    new BoolOption("ShowBitParamsInHex",
                    "VisualizatonFolder.ShowBitParamsInHex",
                    BaseElements.UserData, "ShowBitParamsInHex", null,
                    false),
                    new BoolOption("ExpertMode",
                    "VisualizatonFolder.ExpertMode",
                    BaseElements.UserData, "ExpertMode", null,
                    false),
                }),
            new VoidOption("CommunicationFolder", "CommunicationFolder",
                "Communication", BaseElements.UserData, "", new List<Option> {
                    new BoolOption("AutoSelectUsbController",
                    "CommunicationFolder.AutoSelectUsbController",
                    BaseElements.UserData, "AutoSelectUsbController",
                    null, true),
                    new BoolOption("AutoCopyAfterRead",
                    "CommunicationFolder.AutoCopyAfterRead",
                    BaseElements.UserData,
                    "AutoCopyAfterRead", null,
                    true),
                    new VoidOption("SimoneFolder",
                    "CommunicationFolder.SimoneFolder",
                    "Simone", BaseElements.UserData, "", new List<Option> {
                        new StringOption("Simone_HostName",
                        "CommunicationFolder.SimoneFolder.HostName",
                        BaseElements.UserData, "Simone_HostName", null,
                        "service-host.example"),
                        new NumericOption(0, 65535, "####0", "Simone_HostPort",
                        "CommunicationFolder.SimoneFolder.HostPort",
                        BaseElements.UserData, "Simone_HostPort", null,
                        53052),
                        new StringOption("Simone_UserName",
                        "CommunicationFolder.SimoneFolder.UserName",
                        BaseElements.UserData, "Simone_UserName", null,
                        ""),
                    }),
                }),
        };

        /// <summary>
        /// Explicit int values keep each mode's number fixed even if the members are reordered, so
        /// casts to and from int stay consistent.
        /// </summary>
        private enum ConnectMode : int {
            standard = 0, forReading = 1, forWriting = 2
        }
    }
}
