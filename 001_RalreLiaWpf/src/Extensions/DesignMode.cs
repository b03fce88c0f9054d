/*
 * Holds one static, settable flag shared app-wide, named for design mode.
 */
namespace RalreLia.Wpf.Extensions;

public class DesignMode
{
    public static bool IsInDesignMode;
}
