namespace Our
{
    /// <summary>A link code shown to the player while it waits for another device to enter it.</summary>
    public interface IAccountLinkCodeOperation
    {
        string Code { get; }

        float RemainingTimeToExpireSecs { get; }

        void CancelLinking();
    }
}
