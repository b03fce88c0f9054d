// Stand-in for Telerik UI for WPF, written from this program's calls: RadGridView and
// RadTreeListView on WPF's DataGrid, with Telerik's columns, cells, rows, descriptors, search
// panel and events raised from the DataGrid's own occasions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using LambdaExpression = System.Linq.Expressions.LambdaExpression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.SearchPanel;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum GridViewNewRowPosition
    {
        None,
        Top,
        Bottom,
    }

    /// <summary>Sort state of a column; Ascending and Descending match ListSortDirection.</summary>
    public enum SortingState
    {
        Ascending,
        Descending,
        None,
    }

    public enum GridViewEditAction
    {
        Commit,
        Cancel,
    }

    public enum GridViewEditOperationType
    {
        None,
        Insert,
        Edit,
    }

    public class GridViewRowEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewEditAction EditAction { get; internal set; }

        public GridViewEditOperationType EditOperationType { get; internal set; }

        public object NewData { get; internal set; }

        public GridViewRowItem Row { get; internal set; }
    }

    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewEditAction EditAction { get; internal set; }

        public GridViewCell Cell { get; internal set; }

        public object NewData { get; internal set; }

        public FrameworkElement EditingElement { get; internal set; }
    }

    public class GridViewColumnEventArgs : RadRoutedEventArgs
    {
        public GridViewColumnEventArgs(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; }
    }

    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star,
    }

    /// <summary>A column width: pixels, stars or automatic.</summary>
    [TypeConverter(typeof(GridViewLengthConverter))]
    public readonly struct GridViewLength
    {
        public GridViewLength(double value)
            : this(value, GridViewLengthUnitType.Pixel)
        {
        }

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }

        public GridViewLengthUnitType UnitType { get; }

        internal DataGridLength ToDataGridLength() => UnitType switch
        {
            GridViewLengthUnitType.Auto => DataGridLength.Auto,
            GridViewLengthUnitType.SizeToCells => DataGridLength.SizeToCells,
            GridViewLengthUnitType.SizeToHeader => DataGridLength.SizeToHeader,
            GridViewLengthUnitType.Star => new DataGridLength(Value, DataGridLengthUnitType.Star),
            _ => new DataGridLength(Value),
        };

        internal static GridViewLength From(DataGridLength length) => length.UnitType switch
        {
            DataGridLengthUnitType.Auto => new GridViewLength(1, GridViewLengthUnitType.Auto),
            DataGridLengthUnitType.SizeToCells => new GridViewLength(1, GridViewLengthUnitType.SizeToCells),
            DataGridLengthUnitType.SizeToHeader => new GridViewLength(1, GridViewLengthUnitType.SizeToHeader),
            DataGridLengthUnitType.Star => new GridViewLength(length.Value, GridViewLengthUnitType.Star),
            _ => new GridViewLength(length.Value),
        };
    }

    public class GridViewLengthConverter : TypeConverter
    {
        private static readonly DataGridLengthConverter Inner = new();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => Inner.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => GridViewLength.From((DataGridLength)Inner.ConvertFrom(context, culture, value));
    }

    /// <summary>A header grouping several columns.</summary>
    public class GridViewColumnGroup : DependencyObject
    {
        public string Name { get; set; }

        public object Header { get; set; }
    }

    /// <summary>The grid's columns, kept in the DataGrid's own column list, found also by unique name.</summary>
    public class GridViewColumnCollection : IList<GridViewColumn>, IList, INotifyCollectionChanged
    {
        private readonly ObservableCollection<DataGridColumn> _inner;

        internal GridViewColumnCollection(ObservableCollection<DataGridColumn> inner)
        {
            _inner = inner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _inner.CollectionChanged += value;
            remove => _inner.CollectionChanged -= value;
        }

        public int Count => _inner.Count;

        public bool IsReadOnly => false;

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        public GridViewColumn this[int index]
        {
            get => (GridViewColumn)_inner[index];
            set => _inner[index] = value;
        }

        /// <summary>The column with this unique name, or null.</summary>
        public GridViewColumn this[string uniqueName] =>
            _inner.OfType<GridViewColumn>().FirstOrDefault(c => c.UniqueName == uniqueName);

        object IList.this[int index]
        {
            get => _inner[index];
            set => _inner[index] = (DataGridColumn)value;
        }

        public void Add(GridViewColumn item) => _inner.Add(item);

        public void Insert(int index, GridViewColumn item) => _inner.Insert(index, item);

        public bool Remove(GridViewColumn item) => _inner.Remove(item);

        public void RemoveAt(int index) => _inner.RemoveAt(index);

        public void Clear() => _inner.Clear();

        public bool Contains(GridViewColumn item) => _inner.Contains(item);

        public int IndexOf(GridViewColumn item) => _inner.IndexOf(item);

        public void CopyTo(GridViewColumn[] array, int arrayIndex) => _inner.OfType<GridViewColumn>().ToList().CopyTo(array, arrayIndex);

        public IEnumerator<GridViewColumn> GetEnumerator() => _inner.OfType<GridViewColumn>().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        int IList.Add(object value)
        {
            _inner.Add((DataGridColumn)value);
            return _inner.Count - 1;
        }

        bool IList.Contains(object value) => value is DataGridColumn c && _inner.Contains(c);

        int IList.IndexOf(object value) => value is DataGridColumn c ? _inner.IndexOf(c) : -1;

        void IList.Insert(int index, object value) => _inner.Insert(index, (DataGridColumn)value);

        void IList.Remove(object value)
        {
            if (value is DataGridColumn c)
            {
                _inner.Remove(c);
            }
        }

        void ICollection.CopyTo(Array array, int index) => ((ICollection)_inner).CopyTo(array, index);
    }

    /// <summary>Base of the data controls.</summary>
    public abstract class DataControl : DataGrid
    {
        public static new readonly DependencyProperty ItemsSourceProperty = ItemsControl.ItemsSourceProperty;
    }

    public class RadGridView : GridViewDataControl
    {
    }

    /// <summary>Where a tree list finds the children of an item.</summary>
    public class TreeListChildTableDefinition : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(TreeListChildTableDefinition), new PropertyMetadata(null));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The path of the children, from the binding set on ItemsSource or given as its value.</summary>
        internal string ChildPath => (ItemsSource as Binding ?? BindingOperations.GetBinding(this, ItemsSourceProperty))?.Path?.Path;
    }

    /// <summary>
    /// A grid of a tree of items: every item is listed, each after its parent. A row added in the
    /// grid is an item of the program's collection and goes into it as a top-level item.
    /// </summary>
    public class RadTreeListView : GridViewDataControl
    {
        private bool _flattening;

        public RadTreeListView()
        {
            ChildTableDefinitions.CollectionChanged += (s, e) =>
            {
                if (_source == null && ItemsSource != null)
                {
                    OnItemsSourceChanged(null, ItemsSource);
                }
            };
            RowEditEnded += (s, e) =>
            {
                if (e.EditOperationType == GridViewEditOperationType.Insert && e.EditAction == GridViewEditAction.Commit && _source is IList source)
                {
                    source.Add(e.NewData);
                }
            };
        }

        public ObservableCollection<TreeListChildTableDefinition> ChildTableDefinitions { get; } = new();

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldSource && !_flattening)
            {
                oldSource.CollectionChanged -= OnSourceChanged;
            }

            if (!_flattening && newValue != null && ChildTableDefinitions.FirstOrDefault()?.ChildPath is { } path)
            {
                if (newValue is INotifyCollectionChanged source)
                {
                    source.CollectionChanged += OnSourceChanged;
                }

                _source = newValue;
                _flattening = true;
                SetCurrentValue(ItemsSourceProperty, Flatten(newValue, path).ToList());
                _flattening = false;
                return;
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private IEnumerable _source;

        /// <summary>The listed rows are a flat copy, so a new row is made of the type the program's collection holds.</summary>
        protected override void OnAddingNewItem(AddingNewItemEventArgs e)
        {
            base.OnAddingNewItem(e);
            var itemType = _source?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (e.NewItem == null && itemType != null)
            {
                e.NewItem = Activator.CreateInstance(itemType);
            }
        }

        /// <summary>Every item is listed already: the rows are listed again, with the item's children as they are now.</summary>
        public new void ExpandHierarchyItem(object item) => OnSourceChanged(item, null);

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ChildTableDefinitions.FirstOrDefault()?.ChildPath is { } path && _source != null)
            {
                _flattening = true;
                SetCurrentValue(ItemsSourceProperty, Flatten(_source, path).ToList());
                _flattening = false;
            }
        }

        private static IEnumerable<object> Flatten(IEnumerable items, string path)
        {
            foreach (var item in items)
            {
                yield return item;
                if (FilterEngine.GetValue(item, path) is IEnumerable children && children is not string)
                {
                    foreach (var child in Flatten(children, path))
                    {
                        yield return child;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A grid column. Cells show CellTemplate (its root becomes the cell's content), and
    /// CellStyleSelector picks the cell style per item. IsVisible and Width follow Telerik's types.
    /// </summary>
    [RuntimeNameProperty(nameof(Name))]
    public class GridViewColumn : DataGridColumn
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(GridViewColumn),
                new PropertyMetadata(true, (d, e) => ((DataGridColumn)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));

        private string _uniqueName;
        private Style _headerCellStyle;

        public string Name { get; set; }

        internal GridViewDataControl Owner { get; private set; }

        public virtual string UniqueName
        {
            get => _uniqueName ?? Name;
            set => _uniqueName = value;
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public new GridViewLength Width
        {
            get => GridViewLength.From(base.Width);
            set => base.Width = value.ToDataGridLength();
        }

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }

        public StyleSelector CellStyleSelector { get; set; }

        /// <summary>Style of the header cell (GridViewHeaderCell), applied to the DataGrid header.</summary>
        public Style HeaderCellStyle
        {
            get => _headerCellStyle;
            set
            {
                _headerCellStyle = value;
                HeaderStyle = StyleHelper.Retarget(value, typeof(DataGridColumnHeader));
            }
        }

        public string ColumnGroupName { get; set; }

        public object Footer { get; set; }

        /// <summary>
        /// This stub never evaluates these functions; Telerik computes them over the rows for the
        /// footers.
        /// </summary>
        public AggregateFunctionCollection AggregateFunctions { get; } = new();

        /// <summary>
        /// This stub draws no filter control in the headers and never reads this value; in Telerik
        /// false hides the column's filtering UI.
        /// </summary>
        public bool IsFilterable { get; set; } = true;

        public SortingState SortingState
        {
            get => SortDirection switch
            {
                ListSortDirection.Ascending => SortingState.Ascending,
                ListSortDirection.Descending => SortingState.Descending,
                _ => SortingState.None,
            };
            set => SortDirection = value switch
            {
                SortingState.Ascending => ListSortDirection.Ascending,
                SortingState.Descending => ListSortDirection.Descending,
                _ => null,
            };
        }

        /// <summary>Removes the column's own filter conditions.</summary>
        public virtual void ClearFilters()
        {
        }

        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            return CellTemplate?.LoadContent() as FrameworkElement ?? new ContentPresenter();
        }

        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            return CreateCellElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // The new-item row is blank, its templates' buttons included, until a row is added through it.
            if (dataItem == CollectionView.NewItemPlaceholder)
            {
                return new ContentPresenter();
            }

            ApplyCellStyle(cell, dataItem);
            return CreateCellElement(cell as GridViewCell, dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return CreateCellEditElement(cell as GridViewCell, dataItem);
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            editingElement?.Focus();
            if (editingElement is TextBox box)
            {
                var original = box.Text;
                if (editingEventArgs is TextCompositionEventArgs typed)
                {
                    box.Text = typed.Text;
                    box.CaretIndex = box.Text.Length;
                }
                else
                {
                    box.SelectAll();
                }

                return original;
            }

            return null;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            StyleHelper.UpdateBindings(editingElement, source: true);
            return base.CommitCellEdit(editingElement);
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            StyleHelper.UpdateBindings(editingElement, source: false);
            base.CancelCellEdit(editingElement, uneditedValue);
        }

        /// <summary>
        /// Called when the column joins a grid: bindings set on the column that name no source are
        /// pointed at the grid's DataContext, which a DataGrid column does not inherit.
        /// </summary>
        internal void AttachTo(GridViewDataControl grid)
        {
            Owner = grid;
            var local = GetLocalValueEnumerator();
            var rebinds = new List<(DependencyProperty, Binding)>();
            while (local.MoveNext())
            {
                if (BindingOperations.GetBinding(this, local.Current.Property) is { Source: null, RelativeSource: null, ElementName: null } binding)
                {
                    rebinds.Add((local.Current.Property, binding));
                }
            }

            foreach (var (property, binding) in rebinds)
            {
                BindingOperations.SetBinding(this, property, new Binding("DataContext." + binding.Path.Path)
                {
                    Source = grid,
                    Mode = binding.Mode,
                    Converter = binding.Converter,
                    ConverterParameter = binding.ConverterParameter,
                    FallbackValue = binding.FallbackValue,
                });
            }
        }

        private void ApplyCellStyle(DataGridCell cell, object dataItem)
        {
            if (CellStyleSelector?.SelectStyle(dataItem, cell) is { } style)
            {
                cell.Style = style;
            }
            else if (CellStyleSelector != null)
            {
                cell.ClearValue(FrameworkElement.StyleProperty);
            }
        }
    }

    /// <summary>A column showing one member of the row item, with its own filter conditions.</summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding _dataMemberBinding;

        public GridViewBoundColumnBase()
        {
            ColumnFilter = new ColumnFilter(this);
        }

        public Binding DataMemberBinding
        {
            get => _dataMemberBinding;
            set
            {
                _dataMemberBinding = value;
                if (string.IsNullOrEmpty(SortMemberPath) && value?.Path != null)
                {
                    SortMemberPath = value.Path.Path;
                }

                if (Header == null && value?.Path != null)
                {
                    Header = value.Path.Path;
                }
            }
        }

        public Type DataType { get; set; }

        public string DataFormatString { get; set; }

        public TextSearchMode DistinctValuesSearchMode { get; set; }

        public override string UniqueName
        {
            get => base.UniqueName ?? DataMemberPath;
            set => base.UniqueName = value;
        }

        public IColumnFilterDescriptor ColumnFilterDescriptor => ColumnFilter;

        internal ColumnFilter ColumnFilter { get; }

        internal string DataMemberPath => DataMemberBinding?.Path?.Path;

        public override void ClearFilters() => ColumnFilter.Clear();

        /// <summary>The path of the member the column shows.</summary>
        public string GetDataMemberName() => DataMemberPath;

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (CellTemplate != null || DataMemberBinding == null)
            {
                return base.CreateCellElement(cell, dataItem);
            }

            if (IsBooleanType)
            {
                var check = new CheckBox { IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Center };
                check.SetBinding(ToggleButton.IsCheckedProperty, CopyBinding(BindingMode.OneWay));
                return check;
            }

            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
            text.SetBinding(TextBlock.TextProperty, CopyBinding(BindingMode.OneWay, DataFormatString));
            return text;
        }

        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            if (DataMemberBinding == null)
            {
                return base.CreateCellEditElement(cell, dataItem);
            }

            if (IsBooleanType)
            {
                var check = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
                check.SetBinding(ToggleButton.IsCheckedProperty, CopyBinding(BindingMode.TwoWay, null, UpdateSourceTrigger.Explicit));
                return check;
            }

            var box = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            box.SetBinding(TextBox.TextProperty, CopyBinding(BindingMode.TwoWay, null, UpdateSourceTrigger.Explicit));
            return box;
        }

        internal Binding CopyBinding(BindingMode mode, string format = null, UpdateSourceTrigger trigger = UpdateSourceTrigger.Default)
        {
            var source = DataMemberBinding;
            var binding = new Binding
            {
                Path = source.Path,
                Converter = source.Converter,
                ConverterParameter = source.ConverterParameter,
                ConverterCulture = source.ConverterCulture,
                Mode = mode,
                UpdateSourceTrigger = trigger,
                TargetNullValue = source.TargetNullValue,
                FallbackValue = source.FallbackValue,
                StringFormat = format ?? source.StringFormat,
            };
            if (source.Source != null)
            {
                binding.Source = source.Source;
            }

            return binding;
        }

        private bool IsBooleanType => (Nullable.GetUnderlyingType(DataType ?? typeof(object)) ?? DataType) == typeof(bool);
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>A column editing its value with a combo box of ItemsSource.</summary>
    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        public IEnumerable ItemsSource { get; set; }

        public string DisplayMemberPath { get; set; }

        public string SelectedValueMemberPath { get; set; }

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (CellTemplate != null || DataMemberBinding == null)
            {
                return base.CreateCellElement(cell, dataItem);
            }

            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
            var binding = CopyBinding(BindingMode.OneWay);
            binding.Converter = new LookupConverter(this, binding.Converter);
            text.SetBinding(TextBlock.TextProperty, binding);
            return text;
        }

        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            if (DataMemberBinding == null)
            {
                return base.CreateCellEditElement(cell, dataItem);
            }

            var combo = new RadComboBox
            {
                ItemsSource = ItemsSource,
                DisplayMemberPath = DisplayMemberPath,
                SelectedValuePath = SelectedValueMemberPath,
                IsEditable = false,
            };
            combo.SetBinding(string.IsNullOrEmpty(SelectedValueMemberPath) ? Selector.SelectedItemProperty : Selector.SelectedValueProperty,
                CopyBinding(BindingMode.TwoWay, null, UpdateSourceTrigger.Explicit));
            return combo;
        }

        /// <summary>Shows the display member of the item whose value the cell holds.</summary>
        private sealed class LookupConverter : IValueConverter
        {
            private readonly GridViewComboBoxColumn _column;
            private readonly IValueConverter _inner;

            public LookupConverter(GridViewComboBoxColumn column, IValueConverter inner)
            {
                _column = column;
                _inner = inner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                value = _inner?.Convert(value, targetType, parameter, culture) ?? value;
                if (_column.ItemsSource == null)
                {
                    return value;
                }

                foreach (var item in _column.ItemsSource)
                {
                    var key = string.IsNullOrEmpty(_column.SelectedValueMemberPath) ? item : FilterEngine.GetValue(item, _column.SelectedValueMemberPath);
                    if (Equals(key, value))
                    {
                        return string.IsNullOrEmpty(_column.DisplayMemberPath) ? item : FilterEngine.GetValue(item, _column.DisplayMemberPath);
                    }
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }

    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
        public GridViewCheckBoxColumn()
        {
            DataType = typeof(bool);
        }

        /// <summary>
        /// This stub never reads this value, so the edit check box stays two-state; in Telerik true
        /// lets the cell take a null third state.
        /// </summary>
        public bool IsThreeState { get; set; }
    }

    /// <summary>A column of check boxes that select their rows.</summary>
    public class GridViewSelectColumn : GridViewColumn
    {
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            var check = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(DataGridRow.IsSelected))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                Mode = BindingMode.TwoWay,
            });
            return check;
        }
    }

    /// <summary>Picks the style of the first rule whose condition holds for the item.</summary>
    public class ConditionalStyleSelector : StyleSelector
    {
        public List<StyleRule> Rules { get; } = new();

        public override Style SelectStyle(object item, DependencyObject container)
        {
            foreach (var rule in Rules)
            {
                if (rule.Matches(item))
                {
                    return rule.Style;
                }
            }

            return base.SelectStyle(item, container);
        }
    }

    /// <summary>A style with the condition (a lambda over the item) under which it applies.</summary>
    public class StyleRule
    {
        private Func<object, bool> _compiled;
        private Expression _condition;

        public Style Style { get; set; }

        public Expression Condition
        {
            get => _condition;
            set
            {
                _condition = value;
                _compiled = null;
            }
        }

        internal bool Matches(object item)
        {
            if (_condition is not LambdaExpression lambda)
            {
                return false;
            }

            _compiled ??= lambda.Compile() as Func<object, bool>;
            try
            {
                return _compiled?.Invoke(item) == true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>Turns true into false and back.</summary>
    public class InvertedBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
    }

    /// <summary>Walks the visual tree from an element.</summary>
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>Every descendant of type T (a grid's search panel counts as its descendant).</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            if (element is GridViewDataControl grid && grid.SearchPanel is T panel)
            {
                yield return panel;
            }

            if (element is not Visual && element is not System.Windows.Media.Media3D.Visual3D)
            {
                yield break;
            }

            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The nearest visual ancestor of type T, or null.</summary>
        public static T GetVisualParent<T>(this DependencyObject element)
            where T : DependencyObject
        {
            var current = element == null ? null : Parent(element);
            while (current != null && current is not T)
            {
                current = Parent(current);
            }

            return current as T;
        }

        private static DependencyObject Parent(DependencyObject element)
            => element is Visual or System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
    }

    /// <summary>Small helpers for styles and bindings of the grid.</summary>
    internal static class StyleHelper
    {
        public static Style Retarget(Style style, Type targetType)
        {
            if (style == null)
            {
                return null;
            }

            var result = new Style(targetType);
            foreach (var setter in style.Setters.OfType<Setter>())
            {
                result.Setters.Add(new Setter(setter.Property, setter.Value, setter.TargetName));
            }

            return result;
        }

        public static void UpdateBindings(DependencyObject element, bool source)
        {
            var local = element.GetLocalValueEnumerator();
            while (local.MoveNext())
            {
                if (BindingOperations.GetBindingExpression(element, local.Current.Property) is { } expression)
                {
                    if (source)
                    {
                        expression.UpdateSource();
                    }
                    else
                    {
                        expression.UpdateTarget();
                    }
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The grid: a DataGrid whose rows and cells are GridViewRow and GridViewCell, whose columns
    /// are GridViewColumns, and whose sort, filter and search settings are applied to its view.
    /// </summary>
    [ContentProperty(nameof(Columns))]
    public class GridViewDataControl : DataControl
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty =
            DependencyProperty.Register(nameof(RowIndicatorVisibility), typeof(Visibility), typeof(GridViewDataControl),
                new PropertyMetadata(Visibility.Visible, (d, e) => ((DataGrid)d).HeadersVisibility = (Visibility)e.NewValue == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, (d, e) => ((GridViewDataControl)d).ShowBusy()));

        public static readonly DependencyProperty HierarchyChildTemplateProperty =
            DependencyProperty.Register(nameof(HierarchyChildTemplate), typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(null, OnHierarchyChildTemplateChanged));

        private GridViewColumnCollection _columns;
        private DataItemCollection _items;
        private readonly HashSet<object> _newItems = new();
        private readonly ObservableCollection<object> _selectedItems = new();
        private bool _dataLoadedPending;
        private bool _syncingSelection;
        private GridViewNewRowPosition _newRowPosition;

        public GridViewDataControl()
        {
            base.SelectionMode = DataGridSelectionMode.Single;
            CanUserAddRows = false;
            FilterDescriptors.CollectionChanged += (s, e) =>
            {
                WatchFilters(e);
                ApplyFilter();
            };
            SortDescriptors.CollectionChanged += (s, e) => ApplySort();
            SearchPanel = new GridViewSearchPanel(this);
            ((INotifyCollectionChanged)base.Items).CollectionChanged += (s, e) => ScheduleDataLoaded();
            base.Columns.CollectionChanged += OnColumnsChanged;
            Loaded += (s, e) => ScheduleDataLoaded();
            _selectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public new GridViewColumnCollection Columns => _columns ??= new GridViewColumnCollection(base.Columns);

        public new DataItemCollection Items => _items ??= new DataItemCollection(base.Items);

        public new SelectionMode SelectionMode
        {
            get => base.SelectionMode == DataGridSelectionMode.Single ? SelectionMode.Single : SelectionMode.Extended;
            set => base.SelectionMode = value == SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
        }

        /// <summary>The selected items, kept in step with the rows selected in the grid both ways.</summary>
        public new ObservableCollection<object> SelectedItems => _selectedItems;

        public FilterDescriptorCollection FilterDescriptors { get; } = new();

        public SortDescriptorCollection SortDescriptors { get; } = new();

        /// <summary>
        /// Nothing reads these descriptors in this stub, so rows are never grouped; Telerik groups
        /// the rows by them.
        /// </summary>
        public GroupDescriptorCollection GroupDescriptors { get; } = new();

        /// <summary>
        /// This stub only stores the groups; Telerik draws a common header over the columns whose
        /// ColumnGroupName names a group.
        /// </summary>
        public ObservableCollection<GridViewColumnGroup> ColumnGroups { get; } = new();

        /// <summary>
        /// This stub only stores the value and draws no group panel; Telerik shows one above the
        /// headers while it is true.
        /// </summary>
        public bool ShowGroupPanel
        {
            get => (bool)GetValue(ShowGroupPanelProperty);
            set => SetValue(ShowGroupPanelProperty, value);
        }

        /// <summary>
        /// ShowGroupFooters and ShowColumnFooters are only stored in this stub, which draws no
        /// footer rows; Telerik shows each column's Footer and aggregate results there.
        /// </summary>
        public bool ShowGroupFooters { get; set; }

        public bool ShowColumnFooters { get; set; }

        public Visibility RowIndicatorVisibility
        {
            get => (Visibility)GetValue(RowIndicatorVisibilityProperty);
            set => SetValue(RowIndicatorVisibilityProperty, value);
        }

        /// <summary>Top or Bottom shows WPF's new-item row, which stands at the bottom; Insert adds a row at any position.</summary>
        public GridViewNewRowPosition NewRowPosition
        {
            get => _newRowPosition;
            set
            {
                _newRowPosition = value;
                CanUserAddRows = value != GridViewNewRowPosition.None;
            }
        }

        /// <summary>True covers the grid with a loading message.</summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public DataTemplate HierarchyChildTemplate
        {
            get => (DataTemplate)GetValue(HierarchyChildTemplateProperty);
            set => SetValue(HierarchyChildTemplateProperty, value);
        }

        /// <summary>The search box model; its text filters the rows on every column.</summary>
        internal GridViewSearchPanel SearchPanel { get; }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public new event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;

        public new event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        public event EventHandler<EventArgs> DataLoaded;

        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded;

        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;

        /// <summary>Adds the items to the selection.</summary>
        public void Select(IEnumerable items)
        {
            foreach (var item in items)
            {
                if (base.SelectionMode == DataGridSelectionMode.Single)
                {
                    SelectedItem = item;
                }
                else if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            }
        }

        public void ScrollIndexIntoViewAsync(int index, Action<FrameworkElement> scrollFinishedCallback)
        {
            if (index < 0 || index >= base.Items.Count)
            {
                return;
            }

            var item = base.Items[index];
            ScrollIntoView(item);
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                scrollFinishedCallback?.Invoke(ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement)));
        }

        public void ExpandAllGroups() => SetGroupsExpanded(true);

        public void CollapseAllGroups() => SetGroupsExpanded(false);

        /// <summary>Shows the hierarchy child of the row holding this item.</summary>
        public void ExpandHierarchyItem(object item)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRow row)
            {
                row.IsExpanded = true;
            }
        }

        internal void ApplyFilter()
        {
            if (FilterDescriptors.IsSuspended || !base.Items.CanFilter)
            {
                return;
            }

            var columnFilters = Columns.OfType<GridViewBoundColumnBase>()
                .Select(c => c.ColumnFilter)
                .Where(f => f.IsActive)
                .ToList();
            var search = SearchPanel.SearchViewModel.SearchText;
            var filters = FilterDescriptors.ToList();
            if (filters.Count == 0 && columnFilters.Count == 0 && string.IsNullOrWhiteSpace(search))
            {
                base.Items.Filter = null;
                return;
            }

            base.Items.Filter = item =>
                filters.All(f => FilterEngine.Matches(item, f))
                && columnFilters.All(f => f.Matches(item))
                && MatchesSearch(item, search);
        }

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!_syncingSelection)
            {
                _syncingSelection = true;
                try
                {
                    foreach (var item in e.RemovedItems)
                    {
                        _selectedItems.Remove(item);
                    }

                    foreach (var item in e.AddedItems)
                    {
                        if (!_selectedItems.Contains(item))
                        {
                            _selectedItems.Add(item);
                        }
                    }
                }
                finally
                {
                    _syncingSelection = false;
                }
            }

            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.RemovedItems, e.AddedItems));
        }

        /// <summary>Selects in the grid what the program adds to or removes from SelectedItems.</summary>
        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingSelection)
            {
                return;
            }

            _syncingSelection = true;
            try
            {
                if (base.SelectionMode == DataGridSelectionMode.Single)
                {
                    SelectedItem = _selectedItems.LastOrDefault();
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    base.SelectedItems.Clear();
                    foreach (var item in _selectedItems)
                    {
                        base.SelectedItems.Add(item);
                    }
                }
                else
                {
                    foreach (var item in e.OldItems ?? Array.Empty<object>())
                    {
                        base.SelectedItems.Remove(item);
                    }

                    foreach (var item in e.NewItems ?? Array.Empty<object>())
                    {
                        base.SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            SelectedCellsChanged?.Invoke(this, new GridViewSelectedCellsChangedEventArgs());
        }

        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);
            ColumnReordered?.Invoke(this, new GridViewColumnEventArgs(e.Column as GridViewColumn));
        }

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            if (e.Row is GridViewRow row)
            {
                row.IsExpandable = HierarchyChildTemplate != null;
            }

            RowLoaded?.Invoke(this, new RowLoadedEventArgs(e.Row as GridViewRowItem, e.Row.Item));
        }

        protected override void OnAddingNewItem(AddingNewItemEventArgs e)
        {
            base.OnAddingNewItem(e);
            var args = new GridViewAddingNewEventArgs(this) { NewObject = e.NewItem };
            AddingNewDataItem?.Invoke(this, args);
            // This stub never reads Cancel on the args, so the row is added anyway; in Telerik
            // setting Cancel stops the new row.
            if (args.NewObject != null)
            {
                e.NewItem = args.NewObject;
            }
        }

        protected override void OnInitializingNewItem(InitializingNewItemEventArgs e)
        {
            base.OnInitializingNewItem(e);
            _newItems.Add(e.NewItem);
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            if (e.Cancel)
            {
                return;
            }

            var item = e.Row.Item;
            var isNew = _newItems.Remove(item);
            var args = new GridViewRowEditEndedEventArgs
            {
                EditAction = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel,
                EditOperationType = isNew ? GridViewEditOperationType.Insert : GridViewEditOperationType.Edit,
                NewData = item,
                Row = e.Row as GridViewRowItem,
            };
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // The new-item row shown for Insert goes once no row is being added.
                if (!((IEditableCollectionView)base.Items).IsAddingNew)
                {
                    CanUserAddRows = NewRowPosition != GridViewNewRowPosition.None;
                }

                RowEditEnded?.Invoke(this, args);
            }));
        }

        /// <summary>Insert starts a new row in the first column, through the new-item row shown while it is added.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Insert && base.Columns.Count > 0 && CommitEdit(DataGridEditingUnit.Row, true))
            {
                CanUserAddRows = true;
                if (CanUserAddRows)
                {
                    ScrollIntoView(CollectionView.NewItemPlaceholder, base.Columns[0]);
                    CurrentCell = new DataGridCellInfo(CollectionView.NewItemPlaceholder, base.Columns[0]);
                    e.Handled = BeginEdit();
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel)
            {
                return;
            }

            var args = new GridViewCellEditEndedEventArgs
            {
                EditAction = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel,
                Cell = e.Column.GetCellContent(e.Row)?.Parent as GridViewCell,
                NewData = e.Row.Item,
                EditingElement = e.EditingElement,
            };
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => CellEditEnded?.Invoke(this, args)));
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (e.Cancel || e.Column is GridViewColumn)
            {
                return;
            }

            var type = Nullable.GetUnderlyingType(e.PropertyType) ?? e.PropertyType;
            e.Column = new GridViewDataColumn
            {
                Header = e.Column.Header,
                DataMemberBinding = new Binding(e.PropertyName),
                DataType = e.PropertyType,
                IsReadOnly = e.Column.IsReadOnly,
                DataFormatString = type == typeof(DateTime) ? "d" : null,
            };
        }

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            if (eventArgs.Column is not GridViewColumn column || !column.CanUserSort)
            {
                return;
            }

            var next = column.SortingState switch
            {
                SortingState.None => (ListSortDirection?)ListSortDirection.Ascending,
                SortingState.Ascending => ListSortDirection.Descending,
                _ => null,
            };
            var keepOthers = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            var existing = SortDescriptors.OfType<ColumnSortDescriptor>().FirstOrDefault(d => d.Column == column);
            if (!keepOthers)
            {
                SortDescriptors.Clear();
            }
            else if (existing != null)
            {
                SortDescriptors.Remove(existing);
            }

            if (next != null)
            {
                SortDescriptors.Add(new ColumnSortDescriptor { Column = column, SortDirection = next.Value });
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            _newItems.Clear();
            ApplySort();
            ApplyFilter();
            ScheduleDataLoaded();
        }

        private void ScheduleDataLoaded()
        {
            if (_dataLoadedPending)
            {
                return;
            }

            _dataLoadedPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                _dataLoadedPending = false;
                DataLoaded?.Invoke(this, EventArgs.Empty);
            }));
        }

        private void ApplySort()
        {
            foreach (var column in Columns)
            {
                column.SortingState = SortingState.None;
            }

            if (!base.Items.CanSort)
            {
                return;
            }

            using (base.Items.DeferRefresh())
            {
                base.Items.SortDescriptions.Clear();
                foreach (var descriptor in SortDescriptors.OfType<ColumnSortDescriptor>())
                {
                    var path = descriptor.Column?.SortMemberPath;
                    if (string.IsNullOrEmpty(path))
                    {
                        continue;
                    }

                    base.Items.SortDescriptions.Add(new SortDescription(path, descriptor.SortDirection));
                    descriptor.Column.SortingState = descriptor.SortDirection == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending;
                }
            }
        }

        private void WatchFilters(NotifyCollectionChangedEventArgs e)
        {
            foreach (var filter in (e.NewItems ?? Array.Empty<object>()).OfType<INotifyPropertyChanged>())
            {
                filter.PropertyChanged -= OnFilterPropertyChanged;
                filter.PropertyChanged += OnFilterPropertyChanged;
            }
        }

        private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (FilterDescriptors.Contains(sender as IFilterDescriptor))
            {
                ApplyFilter();
            }
        }

        private bool MatchesSearch(object item, string search)
        {
            if (string.IsNullOrWhiteSpace(search))
            {
                return true;
            }

            foreach (var column in Columns.OfType<GridViewBoundColumnBase>())
            {
                if (column.Visibility != Visibility.Visible)
                {
                    continue;
                }

                var value = FilterEngine.GetValue(item, column.DataMemberPath);
                if (value != null && Convert.ToString(value, CultureInfo.CurrentCulture).Contains(search.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var column in (e.NewItems ?? Array.Empty<object>()).OfType<GridViewColumn>())
            {
                column.AttachTo(this);
            }
        }

        private BusyAdorner _busyAdorner;

        private void ShowBusy()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                if (IsBusy)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(ShowBusy));
                }

                return;
            }

            if (IsBusy && _busyAdorner == null)
            {
                _busyAdorner = new BusyAdorner(this);
                layer.Add(_busyAdorner);
            }
            else if (!IsBusy && _busyAdorner != null)
            {
                layer.Remove(_busyAdorner);
                _busyAdorner = null;
            }
        }

        /// <summary>A translucent cover with a loading message.</summary>
        private sealed class BusyAdorner : Adorner
        {
            private readonly Border _cover;

            public BusyAdorner(UIElement adorned)
                : base(adorned)
            {
                _cover = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)),
                    Child = new TextBlock { Text = "Loading...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center },
                };
                AddVisualChild(_cover);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => _cover;

            protected override Size ArrangeOverride(Size finalSize)
            {
                _cover.Arrange(new Rect(AdornedElement.RenderSize));
                return finalSize;
            }
        }

        private void SetGroupsExpanded(bool expanded)
        {
            foreach (var expander in this.ChildrenOfType<Expander>())
            {
                expander.IsExpanded = expanded;
            }
        }

        private static void OnHierarchyChildTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataGrid)d;
            grid.RowDetailsTemplate = (DataTemplate)e.NewValue;
            grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
        }
    }

    /// <summary>Base of grid cells: double-clicking one raises CellDoubleClick.</summary>
    public class GridViewCellBase : DataGridCell
    {
        public static readonly RoutedEvent CellDoubleClickEvent =
            EventManager.RegisterRoutedEvent("CellDoubleClick", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(GridViewCellBase));

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            RaiseEvent(new RadRoutedEventArgs(CellDoubleClickEvent, this));
        }
    }

    public class GridViewCell : GridViewCellBase
    {
        public GridViewRow ParentRow => this.GetVisualParent<GridViewRow>();

        /// <summary>True when the cell sits in a row of the grid.</summary>
        public bool ParentRowValid => ParentRow != null;
    }

    public class GridViewHeaderCell : DataGridColumnHeader
    {
    }

    public class GridViewRowItem : DataGridRow
    {
    }

    /// <summary>A grid row whose cells are GridViewCells; an expandable row shows its hierarchy child.</summary>
    public class GridViewRow : GridViewRowItem
    {
        public static readonly DependencyProperty IsExpandableProperty =
            DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(GridViewRow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(GridViewRow),
                new PropertyMetadata(false, (d, e) => ((DataGridRow)d).DetailsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public GridViewRow()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"DataGridRow\"><Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" SnapsToDevicePixels=\"True\">"
                + "<SelectiveScrollingGrid><SelectiveScrollingGrid.ColumnDefinitions><ColumnDefinition Width=\"Auto\"/><ColumnDefinition Width=\"Auto\"/><ColumnDefinition Width=\"*\"/></SelectiveScrollingGrid.ColumnDefinitions>"
                + "<SelectiveScrollingGrid.RowDefinitions><RowDefinition Height=\"*\"/><RowDefinition Height=\"Auto\"/></SelectiveScrollingGrid.RowDefinitions>"
                + "<g:GridViewCellsPresenter Grid.Column=\"2\" ItemsPanel=\"{TemplateBinding ItemsPanel}\" SnapsToDevicePixels=\"{TemplateBinding SnapsToDevicePixels}\"/>"
                + "<DataGridDetailsPresenter Grid.Column=\"2\" Grid.Row=\"1\" Visibility=\"{TemplateBinding DetailsVisibility}\" SelectiveScrollingGrid.SelectiveScrollingOrientation=\"{Binding AreRowDetailsFrozen, ConverterParameter={x:Static SelectiveScrollingOrientation.Vertical}, Converter={x:Static DataGrid.RowDetailsScrollingConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}\"/>"
                + "<DataGridRowHeader Grid.RowSpan=\"2\" SelectiveScrollingGrid.SelectiveScrollingOrientation=\"Vertical\" Visibility=\"{Binding HeadersVisibility, ConverterParameter={x:Static DataGridHeadersVisibility.Row}, Converter={x:Static DataGrid.HeadersVisibilityConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}\"/>"
                + "<ToggleButton x:Name=\"Expander\" Grid.Column=\"1\" Width=\"18\" Padding=\"0\" VerticalAlignment=\"Top\" Content=\"+\" Focusable=\"False\" Visibility=\"Collapsed\" SelectiveScrollingGrid.SelectiveScrollingOrientation=\"Vertical\""
                + " IsChecked=\"{Binding IsExpanded, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}\"/>"
                + "</SelectiveScrollingGrid></Border><ControlTemplate.Triggers>"
                + "<DataTrigger Binding=\"{Binding IsExpandable, RelativeSource={RelativeSource Self}}\" Value=\"True\"><Setter TargetName=\"Expander\" Property=\"Visibility\" Value=\"Visible\"/></DataTrigger>"
                + "</ControlTemplate.Triggers></ControlTemplate>");
        }

        public bool IsExpandable
        {
            get => (bool)GetValue(IsExpandableProperty);
            set => SetValue(IsExpandableProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
    }

    /// <summary>Makes the cells of a GridViewRow.</summary>
    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride() => new GridViewCell();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewCell;
    }

    public class RowLoadedEventArgs : RadRoutedEventArgs
    {
        public RowLoadedEventArgs(GridViewRowItem row, object dataElement)
        {
            Row = row;
            DataElement = dataElement;
        }

        public GridViewRowItem Row { get; }

        public object DataElement { get; }
    }

    public class GridViewAddingNewEventArgs : RadRoutedEventArgs
    {
        public GridViewAddingNewEventArgs(GridViewDataControl owner)
        {
            OwnerGridViewItemsControl = owner;
        }

        public GridViewDataControl OwnerGridViewItemsControl { get; }

        public object NewObject { get; set; }

        public bool Cancel { get; set; }
    }

    public class GridViewSelectedCellsChangedEventArgs : RadRoutedEventArgs
    {
    }

    /// <summary>Sorts a grid by one of its columns.</summary>
    public class ColumnSortDescriptor : ISortDescriptor
    {
        public GridViewColumn Column { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>The filter conditions of one column.</summary>
    public interface IColumnFilterDescriptor
    {
        bool IsActive { get; }

        IDistinctValuesFilterDescriptor DistinctFilter { get; }

        IFieldFilterDescriptor FieldFilter { get; }
    }

    /// <summary>Keeps the rows whose value is one of the chosen values.</summary>
    public interface IDistinctValuesFilterDescriptor
    {
        IEnumerable<object> DistinctValues { get; }

        void AddDistinctValue(object value);
    }

    /// <summary>Keeps the rows whose value meets one or two conditions.</summary>
    public interface IFieldFilterDescriptor
    {
        FilterDescriptor Filter1 { get; }

        FilterDescriptor Filter2 { get; }

        FilterCompositionLogicalOperator LogicalOperator { get; set; }
    }

    internal sealed class ColumnFilter : IColumnFilterDescriptor, IDistinctValuesFilterDescriptor, IFieldFilterDescriptor, IItemFilter
    {
        private readonly GridViewBoundColumnBase _column;
        private readonly List<object> _distinct = new();
        private FilterCompositionLogicalOperator _logicalOperator;

        public ColumnFilter(GridViewBoundColumnBase column)
        {
            _column = column;
            Filter1.PropertyChanged += (s, e) => Changed();
            Filter2.PropertyChanged += (s, e) => Changed();
        }

        public bool IsActive => _distinct.Count > 0 || IsSet(Filter1) || IsSet(Filter2);

        public IDistinctValuesFilterDescriptor DistinctFilter => this;

        public IFieldFilterDescriptor FieldFilter => this;

        public FilterDescriptor Filter1 { get; } = new();

        public FilterDescriptor Filter2 { get; } = new();

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get => _logicalOperator;
            set
            {
                _logicalOperator = value;
                Changed();
            }
        }

        public IEnumerable<object> DistinctValues => _distinct;

        public void AddDistinctValue(object value)
        {
            _distinct.Add(value);
            Changed();
        }

        public void Clear()
        {
            _distinct.Clear();
            Filter1.Value = null;
            Filter2.Value = null;
            Changed();
        }

        public bool Matches(object item)
        {
            var value = FilterEngine.GetValue(item, _column.DataMemberPath);
            if (_distinct.Count > 0 && !_distinct.Any(d => FilterEngine.Compare(value, FilterOperator.IsEqualTo, d, false)))
            {
                return false;
            }

            var first = IsSet(Filter1) ? FilterEngine.Compare(value, Filter1.Operator, Filter1.Value, Filter1.IsCaseSensitive) : (bool?)null;
            var second = IsSet(Filter2) ? FilterEngine.Compare(value, Filter2.Operator, Filter2.Value, Filter2.IsCaseSensitive) : (bool?)null;
            if (first == null || second == null)
            {
                return first ?? second ?? true;
            }

            return LogicalOperator == FilterCompositionLogicalOperator.And ? first.Value && second.Value : first.Value || second.Value;
        }

        private static bool IsSet(FilterDescriptor filter) => filter.Value != null
            || filter.Operator is FilterOperator.IsNull or FilterOperator.IsNotNull or FilterOperator.IsEmpty or FilterOperator.IsNotEmpty;

        private void Changed()
        {
            _column.Owner?.ApplyFilter();
        }
    }

    /// <summary>The search box of a grid: its SearchViewModel text filters the grid's rows.</summary>
    public class GridViewSearchPanel : Control
    {
        internal GridViewSearchPanel(GridViewDataControl grid)
        {
            SearchViewModel = new SearchViewModel(grid);
            DataContext = SearchViewModel;
        }

        internal SearchViewModel SearchViewModel { get; }
    }
}

namespace Telerik.Windows.Controls.GridView.SearchPanel
{
    /// <summary>The text searched for in a grid; changing it re-filters the grid.</summary>
    public class SearchViewModel : INotifyPropertyChanged
    {
        private readonly GridViewDataControl _grid;
        private string _searchText = string.Empty;

        internal SearchViewModel(GridViewDataControl grid)
        {
            _grid = grid;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value)
                {
                    return;
                }

                _searchText = value ?? string.Empty;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchText)));
                _grid.ApplyFilter();
            }
        }
    }
}
