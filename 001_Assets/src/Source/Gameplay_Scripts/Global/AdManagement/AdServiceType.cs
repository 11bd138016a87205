namespace Our
{
    public enum AdServiceType
    {
        SUPERSONIC = 0
    }
}
