namespace LorbeDex
{
    /// <summary>
    /// Return codes of the API's start, stop and request calls. Each is 0 on success, the value
    /// every caller treats as success.
    /// </summary>
    public class CrtxTypes
    {
        public enum enAccessStatus
        {
            NoErrors = MU.API_ERR_SUCCESS,
            AlreadyActive = MU.API_ERR_ALLREADY_RUNNING,
            NotActive = MU.API_ERR_NOT_RUNNING
        }

        public enum enProtocolErrors
        {
            NoErrors = MU.API_ERR_SUCCESS,
            CommMgrMemErr = MU.API_ERR_INTERNAL_TYPE_CONVERSION_FAILED
        }

        public enum enRequestStatus
        {
            noError = MU.API_ERR_SUCCESS,
            badRequest = MU.API_ERR_WRONG_XML_FORMAT
        }
    }
}
