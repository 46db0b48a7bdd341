namespace DaltaLor
{
    /// <summary>
    /// Names of the values the application keeps in the session.
    /// </summary>
    public static class Global
    {
        public const string InfoPipeKeyName = "InfoPipe";
    }
}
