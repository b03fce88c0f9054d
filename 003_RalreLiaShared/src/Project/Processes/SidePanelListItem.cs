/*
 * Represents an entry in a side-panel filter list that can nest child entries in SecondLevel and
 * shows how many items it matches. TotalCount and FilteredTotal raise their own change and
 * ShowingLabel on every assignment, even of an unchanged value; the other properties raise
 * nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Processes;

namespace RalreLia.Shared.Project.Processes
{
    public class SidePanelListItem : INotifyPropertyChanged
    {
        public string FilterType { get; set; }
        public string FilterString { get; set; }
        public int FilterInt { get; set; }
        public int? ParentId { get; set; }
        public int Id { get; set; }
        public string StatusLabel { get; set; }
        public bool IsFirstLevel { get; set; }
        public List<SidePanelListItem> SecondLevel { get; set; }
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Example: FilteredTotal 3 and TotalCount 10 give "3 of 10"; both at 10 give "10"; a new
        /// item with both at 0 gives "0".
        /// </summary>
        public string ShowingLabel
        {
            get
            {
                if (FilteredTotal != TotalCount)
                {
                    return $"{FilteredTotal} of {TotalCount}";
                }
                return TotalCount.ToString();
            }
        }


        private int _totalCount;
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                OnPropertyChanged(nameof(TotalCount));
                OnPropertyChanged(nameof(ShowingLabel));
            }
        }

        private int _filteredTotal;
        public int FilteredTotal
        {
            get => _filteredTotal;
            set
            {
                _filteredTotal = value;
                OnPropertyChanged(nameof(FilteredTotal));
                OnPropertyChanged(nameof(ShowingLabel));
            }
        }


        /// <summary>
        /// SecondLevel starts as an empty list, so walking children needs no null check unless a
        /// caller replaces it with null.
        /// </summary>
        public SidePanelListItem()
        {
            SecondLevel = new List<SidePanelListItem>();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
