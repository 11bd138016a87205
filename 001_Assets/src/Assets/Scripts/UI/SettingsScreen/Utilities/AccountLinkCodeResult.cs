namespace Our
{
    /// <summary>How linking a device to an account with a link code ended.</summary>
    public enum AccountLinkCodeResult
    {
        Success,
        Failed,
        Expired,
        Cancelled,
        AleardyLinked,
    }
}
