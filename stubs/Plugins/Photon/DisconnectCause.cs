// Stand-in for PUN's DisconnectCause: why a connection failed (values as PUN's, from Photon's StatusCode/ErrorCode).
public enum DisconnectCause
{
    ExceptionOnConnect = 1023,
    SecurityExceptionOnConnect = 1022,
    TimeoutDisconnect = 1040,
    InternalReceiveException = 1039,
    DisconnectByServer = 1041,
    DisconnectByServerLogic = 1043,
    DisconnectByServerUserLimit = 1042,
    Exception = 1026,
    InvalidRegion = 32756,
    MaxCcuReached = 32757
}
