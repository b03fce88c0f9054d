namespace RalreLia.Wpf.ViewModel.BaseViewModel;

/// <summary>
/// Specifies what actions to take on a link
/// </summary>
internal enum LinkUpdateAction
{
    /// <summary> Reject the link</summary>
    Reject,

    /// <summary> Restore the link</summary>
    Unreject,

    /// <summary> Delete the link</summary>
    Delete
}
