using Microsoft.Win32;

namespace RalreLia.Wpf.Assets.Helper;

public static class SetFileAssociation
{
    /// <summary>
    /// Registers, for the current user, the program that opens files with the given extension
    /// (without the dot), so a double-clicked shortcut file starts the client with its path.
    /// </summary>
    public static void RegisterFileAssociation(string extension, string fileName, string exePath)
    {
        var progId = fileName + "." + extension;

        using (var extensionKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\." + extension))
        {
            extensionKey.SetValue("", progId);
        }

        using (var commandKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId + @"\shell\open\command"))
        {
            commandKey.SetValue("", $"\"{exePath}\" \"%1\"");
        }
    }
}
