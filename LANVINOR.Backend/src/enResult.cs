/*
 * Outcomes of backend calls. Values 200 to 503 reuse HTTP status codes that
 * getResultFromStatusCode maps onto, while 800 to 802 and 900 to 903 are client-side and
 * unauthorized outcomes.
 */
namespace LANVINOR.Backend
{
    public enum enResult
    {
        Unknown,

        GeneralFailure = 1,

        Success = 200,

        BadRequest = 400,

        Unauthorized = 401,

        Forbidden = 403,

        NotFound = 404,

        ServerError = 500,

        ServerUnavailable = 503,

        ClientError = 800,

        SessionNotReadyOrActive = 801,

        ConnectivityError = 802,

        UnauthorizedIncorrectPinCode = 900,

        UnauthorizedIncorrectLogin = 901,

        UnauthorizedInvalidSession = 902,

        UnauthorizedSessionLocked = 903
    }
}
