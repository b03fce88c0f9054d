namespace RalreLia.Wpf.Properties
{
    /// <summary>
    /// Words the program shows in its own captions and buttons.
    /// </summary>
    public static class Resources
    {
        public static string New => "New";
        public static string Edit => "Edit";
        public static string Delete => "Delete";
        public static string Note => "Note";
        public static string Clear => "Clear";
        public static string AreYouSure => "Are you sure?";
    }
}
