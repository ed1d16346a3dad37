namespace OBDATEC.Protocol
{
    /// <summary>
    /// Parameter keys of the login events (EventCode 7 to 19): a result or number under Code, the
    /// main text (role list JSON, ticket) under Data, more text (account data) under Extra.
    /// </summary>
    public enum LoginEventParam : byte
    {
        Code = 0,
        Data = 1,
        Extra = 2,
    }
}
