/*
 * Declares GetModel on an observable base that returns object, and a typed subclass that narrows
 * the return to an EmailStyle model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public abstract class StyleViewModel<TModel>: StyleViewModelBase where TModel: EmailStyle
{
    public abstract override TModel GetModel();
    
}

public abstract class StyleViewModelBase: ObservableObject
{
    public abstract object GetModel();
}
