namespace FenreMex.Properties
{
    using System.Configuration;

    internal sealed partial class Settings
    {
        /// <summary>TCP port the server listens on for its clients.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("1117")]
        public int tcpPort
        {
            get { return (int)this["tcpPort"]; }
        }

        /// <summary>Update site: the folder "&lt;version&gt;" under it lists the setups.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8117/FenreMex/")]
        public string defaultUrl
        {
            get { return (string)this["defaultUrl"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("FenreMex communication server")]
        public string applicationDescription
        {
            get { return (string)this["applicationDescription"]; }
        }

        /// <summary>Not 0: the bytes sent and received on the resources are logged.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("0")]
        public int logData
        {
            get { return (int)this["logData"]; }
        }
    }
}
