namespace Our
{
    public enum DisplayAdResult
    {
        Completed = 0,
        Skipped = 1,
        Failed = 2
    }
}
