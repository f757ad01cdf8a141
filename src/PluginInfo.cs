namespace ExtendedSecurityFootageWindow;

/// <summary>
/// Shared identifiers for this mod.
/// </summary>
internal static class PluginInfo
{
    /// <summary>
    /// Prefixes every log line, so changing it changes how this mod's messages are found in the
    /// log.
    /// </summary>
    internal const string Guid = "ZalteTra.ExtendedSecurityFootageWindow";
    internal const string Name = "Extended Security Footage Window";
    internal const string Version = "1.0.1";
}
