/*
 * Represents a page body design as an observable list of rows and renders it to HTML by joining
 * the HTML of each row, each followed by a CRLF. Replacing the Rows collection raises
 * PropertyChanged for Rows. Adding or removing rows inside the collection is reported by the
 * ObservableCollection itself, not by this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalPageDesign : IPortalPageDesignToHtml, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }


        public PortalPageDesign()
        {

        }

        private System.Collections.ObjectModel.ObservableCollection<PortalPageDesignRow> _rows =
            new System.Collections.ObjectModel.ObservableCollection<PortalPageDesignRow>();

        public System.Collections.ObjectModel.ObservableCollection<PortalPageDesignRow> Rows
        {
            get => _rows;
            set
            {
                // Static object.Equals falls back to reference equality for collections. Assigning
                // the same instance does nothing, but a different collection holding identical
                // rows still notifies.
                if (Equals(value, _rows)) return;
                _rows = value;
                OnPropertyChanged(nameof(Rows));
            }
        }


        /// <summary>
        /// Empty Rows returns "". Two rows rendering "&lt;a&gt;" and "&lt;b&gt;" give
        /// "&lt;a&gt;\r\n&lt;b&gt;\r\n", with a trailing CRLF. If Rows has been set to null, the
        /// foreach throws NullReferenceException.
        /// </summary>
        public string ToHtml()
        {
            string result = "";
            foreach (var row in Rows)
            {
                result += row.ToHtml() + "\r\n";
            }

            return result;
        }
    }
}
