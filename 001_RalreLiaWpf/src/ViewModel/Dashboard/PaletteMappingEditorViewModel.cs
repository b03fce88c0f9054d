/*
 * Lets a user assign colors to chart categories and builds the resulting palette. The constructor
 * seeds Mappings from the palette's stored entries and AvailableCategories from the categories not
 * yet mapped; when categories are given, the add, remove and key-change paths rebuild or trim the
 * available list from the keys in use. With no categories the editor runs in free-text mode, where
 * adding has no limit and the available list stays empty. PaletteData turns the current entries
 * back into a palette object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Wpf.View.Dashboard.Support;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System;
using RalreLia.Shared.Modules.Dashboard;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Dashboard;

public class PaletteMappingEditorViewModel : ObservableObject
{
    public PaletteMappingEditorViewModel(MappedChartPalette palette, IEnumerable<string> categories,
        bool freeTextCategories = false)
    {
        _allCategories = categories.ToList();

        // Free-text palettes keep every stored entry when no categories are given, otherwise only
        // entries whose key is a category; outside free-text mode, no categories means no entries.
        if (freeTextCategories && palette.HasFreeTextMappings)
            Mappings = new ObservableCollection<PaletteMappingEntryViewModel>(
                palette.ColorMappings.Where(m => !_allCategories.Any() || _allCategories.Contains(m.Key))
                    .Select(m => new PaletteMappingEntryViewModel(m.Key, m.Value)));
        else
            Mappings = new ObservableCollection<PaletteMappingEntryViewModel>(palette.ColorMappings
                .Where(m => _allCategories.Contains(m.Key))
                .Select(m => new PaletteMappingEntryViewModel(m.Key, m.Value)));

        // Writes the chosen mode back onto the caller's palette object.
        palette.HasFreeTextMappings = freeTextCategories;

        Name = palette.Name;

        AvailableCategories =
            new ObservableCollection<string>(_allCategories.Except(Mappings.Select(m => m.Key)));

        // Entries loaded from the palette follow their key as added ones do.
        if (_allCategories.Any())
            foreach (var mapping in Mappings)
                mapping.PropertyChanged += Mapping_PropertyChanged;

        SetupCommands();
    }

    public ObservableCollection<PaletteMappingEntryViewModel> Mappings { get; }
    public ObservableCollection<string> AvailableCategories { get; }

    public string Name { get; }

    /// <summary>
    /// Built anew on each read: null keys are dropped and duplicate keys keep the first entry's
    /// color, e.g. two "A" rows, red then blue, give A as red's (A, R, G, B) tuple.
    /// </summary>
    public ColorMappedPalette PaletteData => new()
    {
        Name = Name,
        ColorMappings = Mappings
            .Where(m => m.Key != null)
            .GroupBy(m => m.Key)
            .ToDictionary(m => m.Key, mapping =>
            {
                var first = mapping.FirstOrDefault()!;

                return (first.Color.A, first.Color.R, first.Color.G, first.Color.B);
            })
    };

    public ICommand AddMappingCommand { get; private set; } = null!;
    public ICommand RemoveMappingCommand { get; private set; } = null!;

    public ICommand? LoadedCommand { get; set; }

    public bool HasCategories => _allCategories.Any();

    private List<string> _allCategories;

    private void SetupCommands()
    {
        AddMappingCommand = new RelayCommand(() =>
        {
            // Takes the first unmapped category; in free-text mode the list is empty, so the new
            // row starts with a null key and a transparent color.
            var entry = AvailableCategories.Except(Mappings.Select(m => m.Key))!.FirstOrDefault();

            var mapping = new PaletteMappingEntryViewModel(entry, System.Windows.Media.Colors.Transparent);


            if (_allCategories.Any())
                mapping.PropertyChanged += Mapping_PropertyChanged;

            Mappings.Add(mapping);
            AvailableCategories.Remove(entry);

            (AddMappingCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }, () => AvailableCategories.Any() || !_allCategories.Any());

        RemoveMappingCommand = new RelayCommand<PaletteMappingEntryViewModel>(mapping =>
        {
            if (mapping is null) return;

            Mappings.Remove(mapping);

            // Rebuilds the sorted available list so the removed key comes back; blank keys and
            // "new" skip the rebuild.
            if (_allCategories.Any() && !string.IsNullOrWhiteSpace(mapping.Key) && !mapping.Key.Equals("new"))
            {
                AvailableCategories.Clear();
                AvailableCategories.AddRange(_allCategories.Except(Mappings.Select(m => m.Key)).Order());
            }

            (AddMappingCommand as RelayCommand)?.NotifyCanExecuteChanged();
        });

        LoadedCommand = new RelayCommand(() =>
        {
            AvailableCategories.RemoveAll(a => Mappings.Select(m => m.Key).ToList().Contains(a as string));
        });
    }

    private void Mapping_PropertyChanged(object? s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Acts only on Key changes, matching the property name without regard to case.
        if (!e.PropertyName.Equals("key", StringComparison.OrdinalIgnoreCase)) return;

        var property = (s as PaletteMappingEntryViewModel)?.Key;

        if (string.IsNullOrWhiteSpace(property)) return;
        // Rebuilds only when the new key was still available: with categories A, B, C and A
        // mapped, changing that row to B turns the available list from B, C into A, C.
        if (!AvailableCategories.Contains(property)) return;

        AvailableCategories.Clear();

        AvailableCategories.AddRange(_allCategories.Except(Mappings.Select(m => m.Key)).Order());
    }
}

/// <summary>
/// One editable key and color row; IsSelected is plain bindable state.
/// </summary>
public class PaletteMappingEntryViewModel : ObservableObject
{
    private string _key;
    private System.Windows.Media.Color _color;
    private bool _isSelected;

    public PaletteMappingEntryViewModel(string key, System.Windows.Media.Color color)
    {
        _key = key;
        _color = color;
    }

    public string Key
    {
        get => _key;
        set => SetProperty(ref _key, value);
    }

    public System.Windows.Media.Color Color
    {
        get => _color;
        set => SetProperty(ref _color, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
