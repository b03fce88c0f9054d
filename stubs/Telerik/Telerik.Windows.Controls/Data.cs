// Stand-in for Telerik UI for WPF, written from this program's calls: the data layer the grid
// works with (filter, sort and group descriptors, aggregate functions, collection views and the
// expression parser of conditional styles), evaluated over the items by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>A condition an item must meet to stay in view.</summary>
    public interface IFilterDescriptor : INotifyPropertyChanged
    {
    }

    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty,
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    /// <summary>Base of observable descriptors.</summary>
    public abstract class DescriptorBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>Compares one member of an item with a value.</summary>
    public class FilterDescriptor : DescriptorBase, IFilterDescriptor
    {
        private string _member;
        private FilterOperator _operator;
        private object _value;
        private bool _isCaseSensitive;

        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            _member = member;
            _operator = filterOperator;
            _value = filterValue;
        }

        public string Member
        {
            get => _member;
            set => Set(ref _member, value);
        }

        public FilterOperator Operator
        {
            get => _operator;
            set => Set(ref _operator, value);
        }

        public object Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        public bool IsCaseSensitive
        {
            get => _isCaseSensitive;
            set => Set(ref _isCaseSensitive, value);
        }

        public override string ToString() => $"{Member} {Operator} {Value}";
    }

    /// <summary>Joins several filters with And or Or.</summary>
    public class CompositeFilterDescriptor : DescriptorBase, IFilterDescriptor
    {
        private FilterCompositionLogicalOperator _logicalOperator;

        public CompositeFilterDescriptor()
        {
            FilterDescriptors.CollectionChanged += (s, e) => OnPropertyChanged(nameof(FilterDescriptors));
        }

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get => _logicalOperator;
            set => Set(ref _logicalOperator, value);
        }

        public FilterDescriptorCollection FilterDescriptors { get; } = new();

        public override string ToString() => string.Join($" {LogicalOperator} ", FilterDescriptors.Select(f => "(" + f + ")"));
    }

    /// <summary>Filters whose change notices can be held back while several are changed.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        private int _suspended;
        private bool _changedWhileSuspended;

        public void SuspendNotifications() => _suspended++;

        public void ResumeNotifications()
        {
            if (_suspended > 0 && --_suspended == 0 && _changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public bool IsSuspended => _suspended > 0;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suspended > 0)
            {
                _changedWhileSuspended = true;
                return;
            }

            base.OnCollectionChanged(e);
        }
    }

    public class ObservableItemCollection<T> : ObservableCollection<T>
    {
    }

    public interface ISortDescriptor
    {
    }

    public class SortDescriptorCollection : ObservableCollection<ISortDescriptor>
    {
    }

    public interface IGroupDescriptor
    {
    }

    public class GroupDescriptorCollection : ObservableCollection<IGroupDescriptor>
    {
    }

    /// <summary>A summary of the items of a column, for its footer (the stand-in draws no footers).</summary>
    public abstract class AggregateFunction
    {
        public string Caption { get; set; }

        public string ResultFormatString { get; set; }
    }

    /// <summary>
    /// No count is ever computed here; in Telerik this function gives the number of items in the
    /// column for its footer.
    /// </summary>
    public class CountFunction : AggregateFunction
    {
    }

    public class AggregateFunctionCollection : Collection<AggregateFunction>
    {
    }

    /// <summary>One member of an enum, with the name to show for it.</summary>
    public class EnumMemberViewModel
    {
        public EnumMemberViewModel(object value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public object Value { get; }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;
    }

    /// <summary>Lists the members of an enum for a selector.</summary>
    public static class EnumDataSource
    {
        /// <summary>
        /// The browsable members of T in declared order, each shown by its Display name, else its
        /// Description, else its own name.
        /// </summary>
        public static IEnumerable<EnumMemberViewModel> FromType<T>()
            where T : Enum
        {
            return typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(field => field.GetCustomAttributes(typeof(BrowsableAttribute), false)
                    .Cast<BrowsableAttribute>().All(attribute => attribute.Browsable))
                .Select(field => new EnumMemberViewModel(field.GetValue(null),
                    field.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false)
                        .Cast<System.ComponentModel.DataAnnotations.DisplayAttribute>().FirstOrDefault()?.GetName()
                    ?? field.GetCustomAttributes(typeof(DescriptionAttribute), false)
                        .Cast<DescriptionAttribute>().FirstOrDefault()?.Description
                    ?? field.Name))
                .ToList();
        }
    }

    /// <summary>A list view over any sequence, with current-item tracking, sorting and filtering.</summary>
    public class QueryableCollectionView : ListCollectionView
    {
        public QueryableCollectionView(IEnumerable source)
            : base(source as IList ?? source.Cast<object>().ToList())
        {
        }

        /// <summary>
        /// itemType is ignored, so nothing here records the item type; Telerik uses it to know the
        /// type of the items, for example while the source is still empty.
        /// </summary>
        public QueryableCollectionView(IEnumerable source, Type itemType)
            : this(source)
        {
        }
    }

    /// <summary>The items a grid shows, after its filters and sorting; the new-row placeholder is not one of them.</summary>
    public class DataItemCollection : IEnumerable, INotifyCollectionChanged
    {
        private readonly ItemCollection _items;

        internal DataItemCollection(ItemCollection items)
        {
            _items = items;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => ((INotifyCollectionChanged)_items).CollectionChanged += value;
            remove => ((INotifyCollectionChanged)_items).CollectionChanged -= value;
        }

        public int Count => _items.Count - (((IEditableCollectionView)_items).NewItemPlaceholderPosition == NewItemPlaceholderPosition.None ? 0 : 1);

        public int TotalItemCount => Count;

        public object this[int index] => _items[index];

        public ReadOnlyCollection<ItemPropertyInfo> ItemProperties => ((IItemProperties)_items).ItemProperties
            ?? new ReadOnlyCollection<ItemPropertyInfo>(new List<ItemPropertyInfo>());

        public int IndexOf(object item) => _items.IndexOf(item);

        public bool Contains(object item) => _items.Contains(item);

        public IEnumerator GetEnumerator() => _items.Cast<object>().Where(item => item != CollectionView.NewItemPlaceholder).GetEnumerator();
    }

    /// <summary>Turns text such as "ProcessId = 1" or "Status = 'Open'" into a test of an item.</summary>
    public class ExpressionTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only a single comparison of one member path with one literal is read, and anything else
        /// throws FormatException; Telerik's parser accepts fuller expressions, such as several
        /// conditions joined with and/or.
        /// </summary>
        private static readonly Regex Comparison = new(@"^\s*([\w.\[\]]+)\s*(=|==|!=|<>|<=|>=|<|>)\s*(.+?)\s*$", RegexOptions.Compiled);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string ?? throw new NotSupportedException();
            var match = Comparison.Match(text);
            if (!match.Success)
            {
                throw new FormatException($"Cannot read the expression '{text}'.");
            }

            var literal = match.Groups[3].Value;
            object operand;
            if (literal.Length >= 2 && literal[0] == '\'' && literal[^1] == '\'')
            {
                operand = literal.Substring(1, literal.Length - 2);
            }
            else if (literal.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                operand = null;
            }
            else if (bool.TryParse(literal, out var flag))
            {
                operand = flag;
            }
            else if (decimal.TryParse(literal, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
            {
                operand = number;
            }
            else
            {
                throw new FormatException($"Cannot read the value '{literal}'.");
            }

            var filterOperator = match.Groups[2].Value switch
            {
                "=" or "==" => FilterOperator.IsEqualTo,
                "!=" or "<>" => FilterOperator.IsNotEqualTo,
                "<" => FilterOperator.IsLessThan,
                "<=" => FilterOperator.IsLessThanOrEqualTo,
                ">" => FilterOperator.IsGreaterThan,
                _ => FilterOperator.IsGreaterThanOrEqualTo,
            };

            var item = Expression.Parameter(typeof(object), "item");
            var call = Expression.Call(
                typeof(FilterEngine).GetMethod(nameof(FilterEngine.Matches), new[] { typeof(object), typeof(IFilterDescriptor) }),
                item,
                Expression.Constant(new FilterDescriptor(match.Groups[1].Value, filterOperator, operand), typeof(IFilterDescriptor)));
            return Expression.Lambda<Func<object, bool>>(call, item);
        }
    }

    /// <summary>Reads members of items and decides whether items meet filter descriptors.</summary>
    internal static class FilterEngine
    {
        /// <summary>The value at a member path of an item (a column of a DataRowView, or properties).</summary>
        public static object GetValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }

            if (item is DataRowView row)
            {
                return row.Row.Table.Columns.Contains(path) ? (row[path] is DBNull ? null : row[path]) : null;
            }

            object current = item;
            foreach (var part in path.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                var property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                {
                    return null;
                }

                current = property.GetValue(current);
            }

            return current;
        }

        public static bool Matches(object item, IFilterDescriptor filter)
        {
            switch (filter)
            {
                case null:
                    return true;
                case CompositeFilterDescriptor composite:
                    if (composite.FilterDescriptors.Count == 0)
                    {
                        return true;
                    }

                    return composite.LogicalOperator == FilterCompositionLogicalOperator.And
                        ? composite.FilterDescriptors.All(f => Matches(item, f))
                        : composite.FilterDescriptors.Any(f => Matches(item, f));
                case FilterDescriptor descriptor:
                    return Compare(GetValue(item, descriptor.Member), descriptor.Operator, descriptor.Value, descriptor.IsCaseSensitive);
                case IItemFilter custom:
                    return custom.Matches(item);
                default:
                    return true;
            }
        }

        public static bool Compare(object left, FilterOperator op, object right, bool caseSensitive)
        {
            var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            switch (op)
            {
                case FilterOperator.IsNull:
                    return left == null;
                case FilterOperator.IsNotNull:
                    return left != null;
                case FilterOperator.IsEmpty:
                    return left is string s0 && s0.Length == 0;
                case FilterOperator.IsNotEmpty:
                    return !(left is string s1 && s1.Length == 0);
                case FilterOperator.StartsWith:
                    return Text(left).StartsWith(Text(right), comparison);
                case FilterOperator.EndsWith:
                    return Text(left).EndsWith(Text(right), comparison);
                case FilterOperator.Contains:
                    return Text(left).Contains(Text(right), comparison);
                case FilterOperator.DoesNotContain:
                    return !Text(left).Contains(Text(right), comparison);
                case FilterOperator.IsContainedIn:
                    return Text(right).Contains(Text(left), comparison);
                case FilterOperator.IsNotContainedIn:
                    return !Text(right).Contains(Text(left), comparison);
            }

            var order = Order(left, right, comparison);
            return op switch
            {
                FilterOperator.IsEqualTo => order == 0,
                FilterOperator.IsNotEqualTo => order != 0,
                FilterOperator.IsLessThan => order < 0,
                FilterOperator.IsLessThanOrEqualTo => order <= 0,
                FilterOperator.IsGreaterThan => order > 0,
                _ => order >= 0,
            };
        }

        private static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;

        private static int Order(object left, object right, StringComparison comparison)
        {
            if (left == null || right == null)
            {
                return left == null && right == null ? 0 : left == null ? -1 : 1;
            }

            if (IsNumber(left) && IsNumber(right))
            {
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }

            if (left.GetType().IsEnum && (right is string || IsNumber(right)))
            {
                return IsNumber(right)
                    ? Convert.ToInt64(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(right, CultureInfo.InvariantCulture))
                    : string.Compare(left.ToString(), (string)right, comparison);
            }

            if (left is DateTime leftDate && right is DateTime rightDate)
            {
                return leftDate.CompareTo(rightDate);
            }

            if (left.GetType() == right.GetType() && left is IComparable comparable)
            {
                return comparable.CompareTo(right);
            }

            return string.Compare(Text(left), Text(right), comparison);
        }

        private static bool IsNumber(object value) => value is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal;
    }

    /// <summary>A filter that tests items itself (the grid's column filters and search).</summary>
    internal interface IItemFilter
    {
        bool Matches(object item);
    }
}
