// Stand-in for Telerik UI for WPF, written from this program's calls: the routed event args
// shared by the controls, and the drag-drop manager, done with WPF's own DragDrop.
using System;
using System.Windows;
using System.Windows.Input;
using WpfDragDrop = System.Windows.DragDrop;

namespace Telerik.Windows
{
    /// <summary>Routed event data raised by the Telerik stand-in controls.</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is EventHandler<RadRoutedEventArgs> handler)
            {
                handler(genericTarget, this);
            }
            else if (genericHandler is RoutedEventHandler routed)
            {
                routed(genericTarget, this);
            }
            else
            {
                genericHandler.DynamicInvoke(genericTarget, this);
            }
        }
    }
}

namespace Telerik.Windows.DragDrop
{
    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    /// <summary>Raised on a drag source when the mouse has moved far enough to start a drag.</summary>
    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        private readonly UIElement _dragSource;
        private readonly Point _startPoint;

        public DragInitializeEventArgs(RoutedEvent routedEvent, object source, UIElement dragSource, Point startPoint)
            : base(routedEvent, source)
        {
            _dragSource = dragSource;
            _startPoint = startPoint;
        }

        public DragDropEffects AllowedEffects { get; set; } = DragDropEffects.All;

        public object Data { get; set; }

        /// <summary>
        /// This stub never shows DragVisual or uses DragVisualOffset; Telerik draws the visual
        /// beside the cursor during the drag.
        /// </summary>
        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        public bool Cancel { get; set; }

        /// <summary>The press point, relative to the current Source of the event.</summary>
        public Point RelativeStartPoint
        {
            get
            {
                if (Source is UIElement target && !ReferenceEquals(target, _dragSource))
                {
                    try
                    {
                        return _dragSource.TranslatePoint(_startPoint, target);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }

                return _startPoint;
            }
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((DragInitializeEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>Drag data of a drag over or drop on a target, wrapping WPF's own.</summary>
    public class DragEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.DragEventArgs _inner;

        public DragEventArgs(System.Windows.DragEventArgs inner)
            : base(inner.RoutedEvent, inner.OriginalSource)
        {
            _inner = inner;
            Source = inner.Source;
            Handled = inner.Handled;
        }

        public IDataObject Data => _inner.Data;

        public Point GetPosition(IInputElement relativeTo) => _inner.GetPosition(relativeTo);

        internal void CopyBack() => _inner.Handled = Handled;
    }

    /// <summary>Feedback of the drag source during a drag, wrapping WPF's own.</summary>
    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs _inner;

        public GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs inner)
            : base(inner.RoutedEvent, inner.OriginalSource)
        {
            _inner = inner;
            Source = inner.Source;
            Handled = inner.Handled;
        }

        public void SetCursor(Cursor cursor)
        {
            _inner.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }

        internal void CopyBack() => _inner.Handled = Handled;
    }

    /// <summary>Makes the data object a drag carries.</summary>
    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The converter is ignored in this stub, so the drag carries only what is set on the data
        /// object; in Telerik the converter supplies the data in further formats when a target
        /// asks.
        /// </summary>
        public static IDataObject GeneratePayload(object dataConverter)
        {
            return new DataObject();
        }
    }

    /// <summary>
    /// Starts drags from elements that allow them (AllowDrag, or a DragInitialize handler) and
    /// hands the drag on to WPF's DragDrop; drop-side handlers listen to WPF's drag events.
    /// </summary>
    public static class DragDropManager
    {
        private static readonly RoutedEvent DragInitializeEvent =
            EventManager.RegisterRoutedEvent("DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDragChanged));

        public static readonly DependencyProperty AllowCapturedDragProperty =
            DependencyProperty.RegisterAttached("AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static readonly DependencyProperty DragStateProperty =
            DependencyProperty.RegisterAttached("DragState", typeof(DragState), typeof(DragDropManager), new PropertyMetadata(null));

        public static bool GetAllowDrag(DependencyObject obj) => (bool)obj.GetValue(AllowDragProperty);

        public static void SetAllowDrag(DependencyObject obj, bool value) => obj.SetValue(AllowDragProperty, value);

        public static bool GetAllowCapturedDrag(DependencyObject obj) => (bool)obj.GetValue(AllowCapturedDragProperty);

        public static void SetAllowCapturedDrag(DependencyObject obj, bool value) => obj.SetValue(AllowCapturedDragProperty, value);

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            if (element is UIElement uiElement)
            {
                EnsureDragSource(uiElement);
                uiElement.AddHandler(DragInitializeEvent, handler);
            }
        }

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler)
            => AddDragHandler(element, UIElement.DropEvent, handler);

        public static void AddDragEnterHandler(DependencyObject element, DragEventHandler handler)
            => AddDragHandler(element, UIElement.DragEnterEvent, handler);

        public static void AddDragLeaveHandler(DependencyObject element, DragEventHandler handler)
            => AddDragHandler(element, UIElement.DragLeaveEvent, handler);

        public static void AddPreviewDragOverHandler(DependencyObject element, DragEventHandler handler)
            => AddDragHandler(element, UIElement.PreviewDragOverEvent, handler);

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            if (element is UIElement uiElement)
            {
                uiElement.AddHandler(UIElement.GiveFeedbackEvent, new System.Windows.GiveFeedbackEventHandler((s, e) =>
                {
                    var args = new GiveFeedbackEventArgs(e);
                    handler(s, args);
                    args.CopyBack();
                }));
            }
        }

        private static void AddDragHandler(DependencyObject element, RoutedEvent routedEvent, DragEventHandler handler)
        {
            if (element is UIElement uiElement)
            {
                // This stub makes the element a drop target as soon as a handler is added; with
                // Telerik the element must have AllowDrop set to true itself.
                uiElement.AllowDrop = true;
                uiElement.AddHandler(routedEvent, new System.Windows.DragEventHandler((s, e) =>
                {
                    var args = new DragEventArgs(e);
                    handler(s, args);
                    args.CopyBack();
                }));
            }
        }

        private static void OnAllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element && (bool)e.NewValue)
            {
                EnsureDragSource(element);
            }
        }

        private static void EnsureDragSource(UIElement element)
        {
            if (element.GetValue(DragStateProperty) != null)
            {
                return;
            }

            var state = new DragState();
            element.SetValue(DragStateProperty, state);
            element.PreviewMouseLeftButtonDown += (s, e) =>
            {
                state.Start = e.GetPosition(element);
                state.PressedOn = e.OriginalSource as UIElement ?? element;
                state.Pressed = true;
            };
            element.PreviewMouseLeftButtonUp += (s, e) => state.Pressed = false;
            element.PreviewMouseMove += (s, e) =>
            {
                if (!state.Pressed || e.LeftButton != MouseButtonState.Pressed)
                {
                    state.Pressed = false;
                    return;
                }

                var position = e.GetPosition(element);
                if (Math.Abs(position.X - state.Start.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(position.Y - state.Start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                state.Pressed = false;
                StartDrag(element, state);
            };
        }

        private static void StartDrag(UIElement element, DragState state)
        {
            var origin = state.PressedOn;
            var args = new DragInitializeEventArgs(DragInitializeEvent, origin, element, state.Start);
            origin.RaiseEvent(args);
            if (args.Cancel || args.Data == null)
            {
                return;
            }

            WpfDragDrop.DoDragDrop(element, args.Data, args.AllowedEffects);
        }

        private sealed class DragState
        {
            public bool Pressed;
            public Point Start;
            public UIElement PressedOn;
        }
    }
}
