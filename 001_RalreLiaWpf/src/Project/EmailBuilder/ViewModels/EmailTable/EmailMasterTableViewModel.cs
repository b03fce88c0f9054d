/*
 * Wraps a MasterTable's table in an EmailTableViewModel, and GetModel rebuilds a new MasterTable
 * from that view model's current model.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailElements;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

public class EmailMasterTableViewModel : ElementViewModelBase<MasterTable>
{
    public EmailTableViewModel Table { get; } = new EmailTableViewModel();
    public EmailMasterTableViewModel()
    {
    }

    public EmailMasterTableViewModel(MasterTable model)
    {
        // The property initializer has already built a default table by this point, and this line
        // replaces it with one loaded from the model.
        Table = new EmailTableViewModel(model.Table);
    }

    public virtual MasterTable GetModel()
    {
        return new MasterTable { Table = Table.GetModel() };
    }
}
