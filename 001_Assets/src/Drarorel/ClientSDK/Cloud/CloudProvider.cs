namespace Drarorel.ClientSDK.Cloud {
    /// <summary>
    /// The cloud save service a <see cref="CloudConfiguration"/> asks for; GoogleIOS uses Play
    /// Games on iOS alongside iCloud.
    /// </summary>
    public enum CloudProvider {
        Google,
        ICloud,
        GoogleIOS
    }
}
