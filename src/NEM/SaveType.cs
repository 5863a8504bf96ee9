namespace NEM
{
    /// <summary>
    /// Where the Application Settings are saved to and loaded from.
    /// </summary>
    public enum SaveType
    {
        Registry,
        File
    }
}
