using LorbeDex;

namespace CortexAPILib.CrtxApiTypes
{
    /// <summary>
    /// Return codes of the audio session calls.
    /// </summary>
    public enum enNSSErr
    {
        NSS_OK = MU.API_ERR_SUCCESS,
        NSS_INVALID_RESPONSE = MU.API_ERR_WRONG_XML_FORMAT,
        NSS_MVSIP_UNAVAILABLE = MU.API_ERR_MVS_NOT_ACTIVE,
        NSS_ERROR_PENDING = MU.API_ERR_SESSION_ALLREADY_OPEN_FOR_DIFFERENT_DEVICE
    }

    /// <summary>
    /// Return codes of the calls to a directly connected edge device.
    /// </summary>
    public enum CortexApiErrors
    {
        NONE = MU.API_ERR_SUCCESS,
        UNSUPPORTED = MU.API_ERR_NOT_SUPPORTED,
        CONNECTION_BROKEN = MU.API_ERR_DISCONNECTED,
        ILLEGAL_MSF_BUFFER_XML = MU.API_ERR_WRONG_MSF_FORMAT,
        DEVICE_NOT_FOUND = MU.API_ERR_SCANNER_NOT_ACTIVE,
        INVALID_PARAMETERS = MU.API_ERR_UNDEFINED,
        INACTIVE_SCENE = MU.API_ERR_MSF_NOT_ACTIVE
    }
}
