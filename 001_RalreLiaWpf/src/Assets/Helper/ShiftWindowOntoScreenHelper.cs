using System;
using System.Windows;

namespace RalreLia.Wpf.Assets.Helper;

public static class ShiftWindowOntoScreenHelper
{
    /// <summary>
    /// Moves (and if need be shrinks) a window so that it lies inside the virtual screen, e.g. after
    /// a monitor it was last shown on has been removed.
    /// </summary>
    public static void ShiftWindowOntoScreen(Window window)
    {
        var left = SystemParameters.VirtualScreenLeft;
        var top = SystemParameters.VirtualScreenTop;
        var width = SystemParameters.VirtualScreenWidth;
        var height = SystemParameters.VirtualScreenHeight;

        if (window.Width > width) window.Width = width;
        if (window.Height > height) window.Height = height;

        window.Left = Math.Min(Math.Max(window.Left, left), left + width - window.Width);
        window.Top = Math.Min(Math.Max(window.Top, top), top + height - window.Height);
    }
}
