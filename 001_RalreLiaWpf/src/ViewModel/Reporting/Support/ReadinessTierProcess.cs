using System.Collections.ObjectModel;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>
/// A process (or sub-process) of a readiness tier. ReadyOutOfScope is 1 for ready, -1 for out of
/// scope and 0 for neither.
/// </summary>
public class ReadinessTierProcess
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int ReadyOutOfScope { get; set; }
    public ObservableCollection<ReadinessTierProcess> SubProcesses { get; set; } = new();

    public ReadinessTierProcess(int id, string name)
    {
        Id = id;
        Name = name;
    }
}
