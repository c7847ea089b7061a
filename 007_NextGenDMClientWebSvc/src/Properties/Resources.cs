namespace NextGenDMClientWebSvc.Properties
{
    /// <summary>
    /// The client's registry key (under HKEY_LOCAL_MACHINE) and the names of its values that the
    /// relay download reads.
    /// </summary>
    internal static class Resources
    {
        internal const string LantariaRegPath = @"\SOFTWARE\RENTADEX\NextGenDMClient";
        internal const string OEProgramGUID = "OEProgramGUID";
        internal const string OEAssetGUID = "OEAssetGUID";
        internal const string OEIdentifierGUID = "OEIdentifierGUID";
        internal const string HttpRelayEnabled = "HttpRelayEnabled";
    }
}
