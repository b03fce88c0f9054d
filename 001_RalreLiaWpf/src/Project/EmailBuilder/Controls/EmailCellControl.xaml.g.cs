#pragma warning disable CS1591

namespace RalreLia.Wpf.Project.EmailBuilder.Controls {
    
    
    /// <summary>
    /// EmailCellControl
    /// </summary>
    public class EmailCellControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 17 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
        internal RalreLia.Wpf.Project.EmailBuilder.Controls.EmailCellControl Control;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
        internal System.Windows.Controls.Border CellHeader;
        
        #line default
        #line hidden
        
        
        #line 61 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
        internal System.Windows.Controls.TextBlock ControlTypeName;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// Row Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty RowProperty = System.Windows.DependencyProperty.Register("Row", typeof(RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable.TableRowViewModel), typeof(EmailCellControl), new System.Windows.PropertyMetadata(((System.Windows.PropertyChangedCallback)(null))));
        
        /// <summary>
        /// PreviewLayout Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewLayoutProperty = System.Windows.DependencyProperty.Register("PreviewLayout", typeof(bool), typeof(EmailCellControl), new System.Windows.PropertyMetadata(true));
        
        /// <summary>
        /// DisableResizeButtons Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty DisableResizeButtonsProperty = System.Windows.DependencyProperty.Register("DisableResizeButtons", typeof(bool), typeof(EmailCellControl), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// IncreaseCellWidthCommand Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty IncreaseCellWidthCommandProperty = System.Windows.DependencyProperty.Register("IncreaseCellWidthCommand", typeof(System.Windows.Input.ICommand), typeof(EmailCellControl), new System.Windows.PropertyMetadata((object)null));

        /// <summary>
        /// DecreaseCellWidthCommand Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty DecreaseCellWidthCommandProperty = System.Windows.DependencyProperty.Register("DecreaseCellWidthCommand", typeof(System.Windows.Input.ICommand), typeof(EmailCellControl), new System.Windows.PropertyMetadata((object)null));

        /// <summary>
        /// ShiftCellLeftCommand Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShiftCellLeftCommandProperty = System.Windows.DependencyProperty.Register("ShiftCellLeftCommand", typeof(System.Windows.Input.ICommand), typeof(EmailCellControl), new System.Windows.PropertyMetadata((object)null));

        /// <summary>
        /// ShiftCellRightCommand Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShiftCellRightCommandProperty = System.Windows.DependencyProperty.Register("ShiftCellRightCommand", typeof(System.Windows.Input.ICommand), typeof(EmailCellControl), new System.Windows.PropertyMetadata((object)null));

        /// <summary>
        /// ClearCellCommand Property
        /// </summary>
        public static readonly System.Windows.DependencyProperty ClearCellCommandProperty = System.Windows.DependencyProperty.Register("ClearCellCommand", typeof(System.Windows.Input.ICommand), typeof(EmailCellControl), new System.Windows.PropertyMetadata((object)null));
        
        public bool PreviewLayout {
            get {
                return (bool)(this.GetValue(PreviewLayoutProperty));
            }
            set {
                this.SetValue(PreviewLayoutProperty, value);
            }
        }
        public bool DisableResizeButtons {
            get { return (bool)GetValue(DisableResizeButtonsProperty); }
            set { SetValue(DisableResizeButtonsProperty, value); }
        }
        /// <summary>
        /// IncreaseCellWidthCommand
        /// </summary>
        public System.Windows.Input.ICommand IncreaseCellWidthCommand {
            get { return (System.Windows.Input.ICommand)GetValue(IncreaseCellWidthCommandProperty); }
            set { SetValue(IncreaseCellWidthCommandProperty, value); }
        }

        /// <summary>
        /// DecreaseCellWidthCommand
        /// </summary>
        public System.Windows.Input.ICommand DecreaseCellWidthCommand {
            get { return (System.Windows.Input.ICommand)GetValue(DecreaseCellWidthCommandProperty); }
            set { SetValue(DecreaseCellWidthCommandProperty, value); }
        }

        /// <summary>
        /// ShiftCellLeftCommand
        /// </summary>
        public System.Windows.Input.ICommand ShiftCellLeftCommand {
            get { return (System.Windows.Input.ICommand)GetValue(ShiftCellLeftCommandProperty); }
            set { SetValue(ShiftCellLeftCommandProperty, value); }
        }

        /// <summary>
        /// ShiftCellRightCommand
        /// </summary>
        public System.Windows.Input.ICommand ShiftCellRightCommand {
            get { return (System.Windows.Input.ICommand)GetValue(ShiftCellRightCommandProperty); }
            set { SetValue(ShiftCellRightCommandProperty, value); }
        }

        /// <summary>
        /// ClearCellCommand
        /// </summary>
        public System.Windows.Input.ICommand ClearCellCommand {
            get { return (System.Windows.Input.ICommand)GetValue(ClearCellCommandProperty); }
            set { SetValue(ClearCellCommandProperty, value); }
        }
        
        public RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable.TableRowViewModel Row
        {
            get
            {
                return (RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable.TableRowViewModel) GetValue(RowProperty);
            }
            set
            {
                SetValue(RowProperty, value);
            }
        }
        
        public EmailCellControl()
        {
            this.InitializeComponent();
        }
        
        public bool IsValidDropTarget(System.Windows.DependencyObject target)
        {
            return RalreLia.Wpf.Project.EmailBuilder.Support.Extensions.IsChildOfOrEqual(this.CellHeader, target);
        }

        private void EmailCellControl_OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var model = DataContext;
        }

        private void ApplyHtmlTag(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.MenuItem item) return;

            // Get parent ContextMenu
            if (item.Parent is not System.Windows.Controls.MenuItem parentMenu) return;
            if (parentMenu.Parent is not System.Windows.Controls.ContextMenu contextMenu) return;

            // Get the TextBox that opened the context menu
            if (contextMenu.PlacementTarget is not System.Windows.Controls.TextBox { SelectedText.Length: > 0 } textBox) return;

            string tag = item.Tag.ToString();

            // Apply the tag formatting to selected text
            textBox.SelectedText = $"<{tag}>{textBox.SelectedText}</{tag}>";
        }

        private void FontColorChanged(object sender, System.EventArgs e)
        {
            var picker = sender as Telerik.Windows.Controls.RadColorPicker;
            if (picker == null) return;
            var contextMenu = RalreLia.Wpf.Project.EmailBuilder.Support.UIHelper.FindAncestor<System.Windows.Controls.ContextMenu>(picker);
            if (contextMenu?.PlacementTarget is not System.Windows.Controls.TextBox textBox || string.IsNullOrEmpty(textBox.SelectedText)) return;

            var color = picker.SelectedColor;
            string hex = $"#{color.R:X2}{color.G:X2}{color.B:X2}"; // e.g. #00FF00
            textBox.SelectedText = $"<span style='color:{hex}'>{textBox.SelectedText}</span>";
        }

        private void BackgroundColorChanged(object sender, System.EventArgs e)
        {
            var picker = sender as Telerik.Windows.Controls.RadColorPicker;
            if (picker == null) return;
            var contextMenu = RalreLia.Wpf.Project.EmailBuilder.Support.UIHelper.FindAncestor<System.Windows.Controls.ContextMenu>(picker);
            if (contextMenu?.PlacementTarget is not System.Windows.Controls.TextBox textBox || string.IsNullOrEmpty(textBox.SelectedText)) return;

            var color = picker.SelectedColor;
            string hex = $"#{color.R:X2}{color.G:X2}{color.B:X2}"; // e.g. #AABBCC
            textBox.SelectedText = $"<span style='background-color:{hex}'>{textBox.SelectedText}</span>";
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RalreLia;component/project/emailbuilder/controls/emailcellcontrol.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.4.0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.4.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Control = ((RalreLia.Wpf.Project.EmailBuilder.Controls.EmailCellControl)(target));
            
            #line 22 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            this.Control.DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.EmailCellControl_OnDataContextChanged);
            
            #line default
            #line hidden
            return;
            case 2:
            case 3:
            case 4:
            case 5:
            ((System.Windows.Markup.IStyleConnector)(this)).Connect(connectionId, target);
            return;
            case 6:
            ((Telerik.Windows.Controls.RadColorPicker)(target)).SelectedColorChanged += new System.EventHandler(this.FontColorChanged);
            return;
            case 7:
            ((Telerik.Windows.Controls.RadColorPicker)(target)).SelectedColorChanged += new System.EventHandler(this.BackgroundColorChanged);
            return;
            case 8:
            this.CellHeader = ((System.Windows.Controls.Border)(target));
            return;
            case 9:
            this.ControlTypeName = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.4.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
            
            #line 125 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ApplyHtmlTag);
            
            #line default
            #line hidden
            break;
            case 3:
            
            #line 136 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ApplyHtmlTag);
            
            #line default
            #line hidden
            break;
            case 4:
            
            #line 147 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ApplyHtmlTag);
            
            #line default
            #line hidden
            break;
            case 5:
            
            #line 153 "..\..\..\..\Project\EmailBuilder\Controls\EmailCellControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ApplyHtmlTag);
            
            #line default
            #line hidden
            break;
            default:
            break;
            }
        }
    }
}

#pragma warning restore CS1591
