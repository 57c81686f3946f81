namespace WiiMouse.Properties {
    internal sealed partial class Settings {
        /// <summary>
        /// Where the update check asks for the newest version (the stand-in server, stubs/UpdateServer.cs).
        /// Application-scoped, so that saving the user's settings leaves it alone: it is set in the
        /// program's config file. (Earlier builds kept a user-scoped UpdateServerUrl, which Mono
        /// saved empty and, from a user.config they wrote, would still read under that name.)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8731/")]
        public string UpdateServerAddress {
            get {
                return ((string)(this["UpdateServerAddress"]));
            }
        }
    }
}
