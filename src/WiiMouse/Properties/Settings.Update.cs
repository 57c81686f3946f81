namespace WiiMouse.Properties {
    internal sealed partial class Settings {
        /// <summary>
        /// Where the update check asks for the newest version (the stand-in server, stubs/UpdateServer.cs).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8731/")]
        public string UpdateServerUrl {
            get {
                return ((string)(this["UpdateServerUrl"]));
            }
            set {
                this["UpdateServerUrl"] = value;
            }
        }
    }
}
