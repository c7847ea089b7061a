/*
 * Values match the Win32 SERVICE_CONFIG_DESCRIPTION and SERVICE_CONFIG_FAILURE_ACTIONS info
 * levels.
 */
namespace NextGenDMClientSvc
{
    internal enum ServiceConfig2InfoLevel
    {
        ServiceConfigDescription = 1,
        ServiceConfigFailureActions = 2,
    }
}
