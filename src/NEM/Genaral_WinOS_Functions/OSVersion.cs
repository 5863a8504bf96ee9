namespace NEM.Genaral_WinOS_Functions
{
    /// <summary>
    /// Windows versions that Windows_Information.WindowsVersion can tell apart.
    /// </summary>
    public enum OSVersion
    {
        Unknown,
        Windows_95,
        Windows_98,
        Windows_ME,
        Windows_NT,
        Windows_2000,
        Windows_XP,
        Windows_Vista,
        Windows_7,
        Windows_8,
        Windows_8_1
    }
}
