namespace LANTARIAReadinessCheck
{
    /// <summary>
    /// Outcome of the readiness client's calls. A PAK validation's code is stored as its number in
    /// the PAK_status registry value, which the client service reads: 0 the PAK waits to be
    /// validated, 1 it was submitted and waits for approval, 6 it is invalid.
    /// </summary>
    public enum ReadinessCheckClientErrorCode
    {
        /// <summary>
        /// The server could not be reached, or it did not answer the call.
        /// </summary>
        ConnectionFailed = -1,

        NoError = 0,

        Success = NoError,

        NormalProcessing = 1,

        InvalidPak = 6
    }
}
