/*
 * Abstract bases for element view models that add nothing to ObservableObject except a generic
 * form carrying the model type.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

public abstract class ElementViewModelBase : ObservableObject
{
    protected ElementViewModelBase()
    {
    }
}
public abstract class ElementViewModelBase<TModel> : ElementViewModelBase
{
    protected ElementViewModelBase()
    {
    }
}
