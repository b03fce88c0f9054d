/*
 * Base view model for a portal page element that mirrors a model object of type TModel through
 * reflection, matching properties by name. On construction it caches getter and setter delegates
 * for TModel and for the concrete view model type. It then copies the given model's values in,
 * wrapping nested element models in their view models through a type-keyed table. CreateModel runs
 * the reverse copy into a new TModel and turns nested view models back into models, and Clone
 * chains the two to make a separate copy. Derived classes only declare properties, which take part
 * in the copy whenever the model has a property of the same name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.Portal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages
{
    public abstract class PortalPageUIElementBaseViewModel<TModel> : ObservableObject, IPortalPageUIElementViewModel<TModel>, IHasRenderIfTest
        where TModel : class, IPortalPageUIElement, new()
    {
        private string _divId;
        private string _divClass;
        private string _renderIfTest;
        private bool _border;
        private bool _roundedBorder;
        private int _divPadding;
        private int _divMargin;
        private bool _isSelected;

        /// <summary>
        /// Maps a nested model's exact runtime type to a factory for its view model and is used
        /// when copying model values in. Because it is a static field of a generic class, each
        /// closed type, such as the one for PortalPageUIImage, holds its own copy, each starting
        /// from these twelve entries.
        /// </summary>
        private static Dictionary<Type, Func<IPortalPageUIElement, IPortalPageUIElementViewModel<IPortalPageUIElement>>> _compositeModelMapper = 
            new Dictionary<Type, Func<IPortalPageUIElement, IPortalPageUIElementViewModel<IPortalPageUIElement>>>()
        {
            { typeof(PortalPageDesignCell), m => new PortalPageDesignCellViewModel(m as PortalPageDesignCell) },
            { typeof(PortalPageDesignRow), m => new PortalPageDesignRowViewModel(m as PortalPageDesignRow) },
            { typeof(PortalPageUIButton), m => new PortalPageUIButtonViewModel(m as PortalPageUIButton) },
            { typeof(PortalPageUIAlertOrCallOut), m => new PortalPageUICallOutViewModel(m as PortalPageUIAlertOrCallOut) },
            { typeof(PortalPageAuthRedirect), m => new PortalPageAuthRedirectViewModel(m as PortalPageAuthRedirect) },
            { typeof(PortalPageUICard), m => new PortalPageUICardViewModel(m as PortalPageUICard) },
            { typeof(PortalPageUIDataminingReport), m => new PortalPageUIDataminingReportViewModel(m as PortalPageUIDataminingReport) },
            { typeof(PortalPageUIPieBarChart), m => new PortalPageUIPieBarChartViewModel(m as PortalPageUIPieBarChart) },
            { typeof(PortalPageUIIfElse), m => new PortalPageUIIfElseViewModel(m as PortalPageUIIfElse) },
            { typeof(PortalPageUIImage), m => new PortalPageUIImageViewModel(m as PortalPageUIImage) },
            { typeof(PortalPageUILine), m => new PortalPageUILineViewModel(m as PortalPageUILine) },
            { typeof(PortalPageUIText), m => new PortalPageUITextViewModel(m as PortalPageUIText) },
        };

        /// <summary>
        /// Reverse table, keyed by a view model property's declared type, in which each entry calls
        /// CreateModel on the nested view model. Like the model table, there is one per closed
        /// generic type.
        /// </summary>
        private static Dictionary<Type, Func<IPortalPageUIElementViewModel<IPortalPageUIElement>, IPortalPageUIElement>> _compositeViewModelMapper =
            new Dictionary<Type, Func<IPortalPageUIElementViewModel<IPortalPageUIElement>, IPortalPageUIElement>>()
        {
            { typeof(PortalPageDesignCellViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageDesignRowViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUIButtonViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUICallOutViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageAuthRedirectViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUICardViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUIDataminingReportViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUIPieBarChartViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUIIfElseViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUIImageViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUILineViewModel), vm => vm.CreateModel() },
            { typeof(PortalPageUITextViewModel), vm => vm.CreateModel() },
        };

        /// <summary>
        /// Per-instance caches keyed by property name for the readable and the writable public
        /// properties of TModel; each getter returns the declared property type alongside the value
        /// so the sync can choose a mapper.
        /// </summary>
        private Dictionary<string, Func<IPortalPageUIElement, (Type type, object value)>> _modelPropertyGetters;
        private Dictionary<string, Action<IPortalPageUIElement, object>> _modelPropertySetters;

        /// <summary>
        /// Same caches for the runtime view model type, so properties declared in derived classes
        /// are included along with the base ones.
        /// </summary>
        private Dictionary<string, Func<IPortalPageUIElementViewModel<IPortalPageUIElement>, (Type type, object value)>> _viewModelPropertyGetters;
        private Dictionary<string, Action<IPortalPageUIElementViewModel<IPortalPageUIElement>, object>> _viewModelPropertySetters;

        /// <summary>
        /// This overload starts with Border and RoundedBorder true and DivPadding 2; Initialize
        /// runs afterwards, so any same-named model property overwrites these.
        /// </summary>
        protected PortalPageUIElementBaseViewModel(string controlTypeName, IPortalPageUIElement model, bool addBorder) 
        {
            _border = true;
            _roundedBorder = true;
            _divPadding = 2;
            Initialize(controlTypeName, model);
        }

        protected PortalPageUIElementBaseViewModel(string controlTypeName, IPortalPageUIElement model)
        {
            Initialize(controlTypeName, model);
        }

        /// <summary>
        /// Field initializers run before any constructor body, so Align is "default" until a
        /// model's Align value replaces it during Initialize.
        /// </summary>
        private string _align = "default";


        /// <summary>
        /// The caches must be built before the sync, since SyncWithViewModel reads everything
        /// through them. GetType() returns the derived type even inside the base constructor, so
        /// derived properties are found; by this point derived field initializers have run but
        /// derived constructor bodies have not.
        /// </summary>
        private void Initialize(string controlTypeName, IPortalPageUIElement model)
        {
            ControlTypeName = controlTypeName;

            _modelPropertyGetters = typeof(TModel)
                .GetProperties()
                .Where(p => p.CanRead)
                .ToDictionary(
                    p => p.Name,
                    p => new Func<IPortalPageUIElement, (Type type, object value)>(m => (p.PropertyType, p.GetValue(m)))
                );

            _modelPropertySetters = typeof(TModel)
                .GetProperties()
                .Where(p => p.CanWrite)
                .ToDictionary(
                    p => p.Name,
                    p => new Action<IPortalPageUIElement, object>((m, val) => p.SetValue(m, val))
                );

            _viewModelPropertyGetters = GetType()
                .GetProperties()
                .Where(p => p.CanRead)
                .ToDictionary(
                    p => p.Name,
                    p => new Func<IPortalPageUIElementViewModel<IPortalPageUIElement>, (Type type, object value)>(vm => (p.PropertyType, p.GetValue(vm)))
                );


            _viewModelPropertySetters = GetType()
                .GetProperties()
                .Where(p => p.CanWrite)
                .ToDictionary(
                    p => p.Name,
                    p => new Action<IPortalPageUIElementViewModel<IPortalPageUIElement>, object>((vm, val) => p.SetValue(vm, val))
                );

            // A null model leaves every property at its field default, which is how derived
            // constructors called without a model create blank elements.
            if (model is null)
                return;

            SyncWithViewModel(model); 
        }

        public string ControlTypeName { get; set; }

        /// <summary>
        /// Recomputed by the derived class on every read; nothing raises a change notification for
        /// it, so a binding shows a new label only when it reads the property again.
        /// </summary>
        public string ControlLabel
        {
            get { return CreateControlLabel(); }
        }

        public bool Border
        {
            get { return _border; }
            set { SetProperty(ref _border, value); }
        }

        public bool RoundedBorder
        {
            get { return _roundedBorder; }
            set { SetProperty(ref _roundedBorder, value); }
        }

        public int DivPadding
        {
            get { return _divPadding; }
            set { SetProperty(ref _divPadding, value); }
        }

        public int DivMargin
        {
            get { return _divMargin; }
            set { SetProperty(ref _divMargin, value); }
        }

        public string DivId
        {
            get { return _divId; }
            set 
            { 
                SetProperty(ref _divId, value); 
            }
        }

        public string DivClass
        {
            get { return _divClass; }
            set 
            { 
                SetProperty(ref _divClass, value); 
            }
        }

        public string Align
        {
            get { return _align; }
            set 
            { 
                SetProperty(ref _align, value); 
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Maps display text to the stored Align value, so choosing Right stores "end". A new
        /// dictionary is built on each read.
        /// </summary>
        public Dictionary<string, string> AlignOptions
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Default", "default" },
                    { "Left", "start" },
                    { "Right", "end" },
                    { "Center", "center" }
                };
            }
        }

        protected abstract string CreateControlLabel();

        public string RenderIfTest 
        {
            get { return _renderIfTest; }
            set { SetProperty(ref _renderIfTest, value); }
        }

        /// <summary>
        /// Starts from a blank TModel and fills every model property that has a readable view model
        /// property of the same name.
        /// </summary>
        public virtual TModel CreateModel()
        {
            TModel model = new TModel();
            SyncWithModel(model);
            return model;
        }

        /// <summary>
        /// Registers an extra model-to-view-model factory only in the table of the calling closed
        /// generic type; a type that is already present is left as it is, so the first mapping
        /// wins.
        /// </summary>
        protected static void AddCompositeModelMapper(Type type, Func<IPortalPageUIElement, IPortalPageUIElementViewModel<IPortalPageUIElement>> mapper)
        {
            if (_compositeModelMapper.ContainsKey(type))
                return;

            _compositeModelMapper.Add(type, mapper);
        }

        /// <summary>
        /// Same as AddCompositeModelMapper, for the reverse table keyed by view model type.
        /// </summary>
        protected static void AddCompositeViewModelMapper(Type type, Func<IPortalPageUIElementViewModel<IPortalPageUIElement>, IPortalPageUIElement> mapper)
        {
            if (_compositeViewModelMapper.ContainsKey(type))
                return;

            _compositeViewModelMapper.Add(type, mapper);
        }


        /// <summary>
        /// Copies values for every name that is readable on TModel and writable here. The model
        /// must be a TModel instance, because the getters were built from TModel's properties.
        /// </summary>
        private void SyncWithViewModel(IPortalPageUIElement model)
        {
            foreach (var g in _modelPropertyGetters.Keys.Where(g => _viewModelPropertySetters.ContainsKey(g)))
            {
                var mp = _modelPropertyGetters[g].Invoke(model);
                var type = mp.type;
                var value = mp.value;
                // A non-null value's runtime type is used, so a nested element held in a property
                // declared as an interface or base type still finds its exact mapper. For null the
                // declared type is used, and if that type is mapped, its factory receives null and
                // returns a view model built without a model.
                type = value?.GetType() ?? type;
                if (_compositeModelMapper.ContainsKey(type))
                {
                    _viewModelPropertySetters[g].Invoke(this, _compositeModelMapper[type].Invoke(value as IPortalPageUIElement));
                }
                else
                {
                    // Unmapped values are assigned unchanged, so the view model property must
                    // accept the model's value type, for example int? to int? or string to string.
                    _viewModelPropertySetters[g].Invoke(this, value);
                }
            }
        }


        /// <summary>
        /// Copies values for every name that is readable here and writable on the model.
        /// </summary>
        private void SyncWithModel(IPortalPageUIElement model)
        {
            foreach (var g in _viewModelPropertyGetters.Keys.Where(g => _modelPropertySetters.ContainsKey(g)))
            {
                var vmp = _viewModelPropertyGetters[g].Invoke(this);
                var type = vmp.type;
                var value = vmp.value;
                // Unlike SyncWithViewModel, the lookup uses the declared property type, not the
                // runtime type.
                if (_compositeViewModelMapper.ContainsKey(type))
                {
                    _modelPropertySetters[g].Invoke(model, _compositeViewModelMapper[type].Invoke(value as IPortalPageUIElementViewModel<IPortalPageUIElement>));
                }
                else if (value is IPortalPageUIElementViewModel<IPortalPageUIElement> clonableUIElement)
                {
                    // Properties declared as the element interface, such as the If/Else branches,
                    // miss the table and arrive here, where the nested view model converts itself;
                    // a null value skips this branch and is written as null.
                    _modelPropertySetters[g].Invoke(model, clonableUIElement.CreateModel());
                }
                else
                {
                    _modelPropertySetters[g].Invoke(model, value);
                }    
            }
        }

        /// <summary>
        /// Passes a fresh model to the concrete type's constructor, so each derived class needs a
        /// public constructor that takes its model. Nested elements go through CreateModel and are
        /// wrapped again by the new instance, so they are rebuilt rather than shared with the
        /// original.
        /// </summary>
        public virtual IPortalPageUIElementViewModel<IPortalPageUIElement> Clone()
        {
            return Activator.CreateInstance(GetType(), CreateModel()) as IPortalPageUIElementViewModel<IPortalPageUIElement>;
        }
    }
}
