namespace Talsara.Animations.Controls
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// Canvas whose children are placed by the attached Position and Size, both given as fractions
    /// of the panel's size. Each child's layout is worked out again whenever the panel is resized.
    /// ClipToBounds keeps children that move past the edges from drawing outside the panel.
    /// </summary>
    public class TrayControl : Canvas, IDisposable
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TrayControl" /> class.
        /// </summary>
        public TrayControl()
        {
            this.ClipToBounds = true;
            // The weak subscription does not keep this control alive. That lets the finalizer
            // below run while the control is still subscribed.
            WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(
                this, 
                "SizeChanged", 
                this.HandleSizeChanged);
        }

        /// <summary>
        ///     Finalizes an instance of the <see cref="TrayControl" /> class.
        /// </summary>
        ~TrayControl()
        {
            WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(
                this, 
                "SizeChanged", 
                this.HandleSizeChanged);
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the time, in milliseconds, for the animations to complete.
        /// </summary>
        public int? AnimationTimeInMs
        {
            get
            {
                return (int?)this.GetValue(AnimationTimeInMsProperty);
            }

            set
            {
                this.SetValue(AnimationTimeInMsProperty, value);
            }
        }

        /// <summary>
        ///   Gets a value indicating whether object has been disposed.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Item i of this sequence applies to visual child i. When an ObservableCollection is
        /// assigned, later additions to it are applied as they arrive.
        /// </summary>
        public IEnumerable<TrayInstruction> Instructions
        {
            get
            {
                return (IEnumerable<TrayInstruction>)this.GetValue(InstructionsProperty);
            }

            set
            {
                this.SetValue(InstructionsProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Queries the Position attached property.
        /// </summary>
        /// <param name="element">Element to query.</param>
        /// <returns>Current Position value.</returns>
        public static Vector GetPosition(DependencyObject element)
        {
            return (Vector)element.GetValue(PositionProperty);
        }

        /// <summary>
        ///     Queries the Size attached property.
        /// </summary>
        /// <param name="element">Element to query.</param>
        /// <returns>Current Size value.</returns>
        public static Size GetSize(DependencyObject element)
        {
            return (Size)element.GetValue(SizeProperty);
        }

        /// <summary>
        ///     Modifies the Position attached property.
        /// </summary>
        /// <param name="element">Element to modify.</param>
        /// <param name="value">Value to set.</param>
        public static void SetPosition(DependencyObject element, Vector value)
        {
            element.SetValue(PositionProperty, value);
        }

        /// <summary>
        ///     Modifies the Size attached property.
        /// </summary>
        /// <param name="element">Element to modify.</param>
        /// <param name="value">Value to set.</param>
        public static void SetSize(DependencyObject element, Size value)
        {
            element.SetValue(SizeProperty, value);
        }

        /// <summary>
        ///     Releases the resources used by the control.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        #region Methods

        /// <summary>
        ///  Do the actual Dispose.
        /// </summary>
        /// <param name="disposeManaged">
        ///     If true, also dispose the managed objets the class is composed of; if false, just clean the unamanged refereces.
        /// </param>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (this.Disposed)
            {
                return;
            }

            if (disposeManaged)
            {
                // Only handlers attached by the instance itself are detached here. The collection
                // handler is removed so that the collection no longer holds a reference to this
                // control.
                WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(
                    this, 
                    "SizeChanged", 
                    this.HandleSizeChanged);
                var instructions = this.Instructions as ObservableCollection<TrayInstruction>;
                if (instructions != null)
                {
                    instructions.CollectionChanged -= this.HandleInstructionChanges;
                }
            }

            this.Disposed = true;
        }

        /// <summary>
        /// Runs for any element, but only acts on a FrameworkElement that has a FrameworkElement
        /// parent. The animation time is used only when that parent is a TrayControl; otherwise the
        /// duration passed on is null.
        /// </summary>
        private static void OnAttachedPositionPropertyChanged(
            DependencyObject dependencyObject, 
            DependencyPropertyChangedEventArgs args)
        {
            var attached = dependencyObject as FrameworkElement;
            if (attached == null)
            {
                return;
            }

            var parentElement = attached.Parent as FrameworkElement;
            if (parentElement == null)
            {
                return;
            }

            var trayControl = parentElement as TrayControl;
            TimeSpan? animationTime = (trayControl != null && trayControl.AnimationTimeInMs.HasValue)
                                          ? TimeSpan.FromMilliseconds(trayControl.AnimationTimeInMs.Value)
                                          : (TimeSpan?)null;

            Vector originalSize = parentElement.GetOriginalSize();

            UpdateChildPosition(attached, originalSize, animationTime);
        }

        private static void OnAttachedSizePropertyChanged(
            DependencyObject dependencyObject, 
            DependencyPropertyChangedEventArgs args)
        {
            // Size is a fraction of the parent. For example, (0.5, 0.25) in a parent of 400 by 200
            // gives a width of 200 and a height of 50.
            var size = (Size)args.NewValue;

            var attached = dependencyObject as FrameworkElement;
            if (attached == null || size.IsEmpty)
            {
                return;
            }

            var parentElement = attached.Parent as FrameworkElement;
            if (parentElement == null)
            {
                return;
            }

            var realSize = parentElement.GetRealSize();
            var widthHeight = new Vector(size.Width * realSize.X, size.Height * realSize.Y);
            SetChildSize(attached, widthHeight);
        }

        private static void OnNewInstructions(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var trayControl = (TrayControl)dependencyObject;
            // A null new value clears the instructions without applying any. The
            // instructions are applied once straight away, before subscribing, so items already in
            // the collection are not applied twice.
            if (args.NewValue != null)
            {
                trayControl.ExecuteInstructions((IEnumerable<TrayInstruction>)args.NewValue);
            }

            // The old collection is detached so that changes to it no longer move this control's
            // children.
            var oldInstructions = args.OldValue as ObservableCollection<TrayInstruction>;
            if (oldInstructions != null)
            {
                oldInstructions.CollectionChanged -= trayControl.HandleInstructionChanges;
            }

            var newInstructions = args.NewValue as ObservableCollection<TrayInstruction>;
            if (newInstructions != null)
            {
                newInstructions.CollectionChanged += trayControl.HandleInstructionChanges;
            }
        }

        private static void SetChildSize(FrameworkElement element, Vector newSize)
        {
            element.Width = newSize.X;
            element.Height = newSize.Y;
        }

        private static void UpdateChildPosition(
            FrameworkElement child, 
            Vector parentSize, 
            TimeSpan? animationDuration)
        {
            // Only Size.Empty, the default, leaves the child alone. Any other value is scaled.
            var size = (Size)child.GetValue(SizeProperty);
            if (size.IsEmpty)
            {
                return; // we give priority to Size property: if is no positioned explicitly shows original size.
            }

            var sizeAsFraction = new Vector(size.Width * parentSize.X, size.Height * parentSize.Y);
            SetChildSize(child, sizeAsFraction);

            var attachedPosition = (Vector)child.GetValue(PositionProperty);

            // Position is measured from the centre of the parent. For example, (0.25, -0.5) in a
            // 400 by 200 parent gives (100, -100), plus the half size (200, 100), for a
            // destination of (300, 0).
            var positionAsFraction = new Vector(attachedPosition.X * parentSize.X, attachedPosition.Y * parentSize.Y);
            var parentFractions = parentSize / 2;
            var destination = positionAsFraction + parentFractions;

            child.Animate(destination, null, null, animationDuration);
        }

        private void ExecuteInstruction(Visual child, TrayInstruction instruction)
        {
            // Size is set before Position because the position handler reads Size. The move is
            // then worked out with the new size.
            if (instruction.NewSize != null)
            {
                child.SetValue(SizeProperty, instruction.NewSize.Value);
            }

            if (instruction.NewPosition != null)
            {
                child.SetValue(PositionProperty, instruction.NewPosition.Value);
            }            
        }

        private void ExecuteInstructions(IEnumerable<TrayInstruction> instructions)
        {
            if (instructions == null)
            {
                throw new ArgumentNullException("instructions");
            }

            // The array is a snapshot, so changes to the source made during the loop do not affect
            // it.
            var instructionsAsArray = instructions.ToArray();

            for (var i = 0; i < this.Children.Count; i++)
            {
                // Children beyond the last instruction keep their current layout, and instructions
                // beyond the last child are ignored.
                if (instructionsAsArray.Length <= i)
                {
                    return; // length is 0 or instructions are not enough we stop
                }

                var instruction = instructionsAsArray[i];
                var child = this.GetVisualChild(i);

                this.ExecuteInstruction(child, instruction);
            }
        }

        private void HandleInstructionChanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets carry no new items, so they change nothing already on screen.
            if (e.NewItems == null)
            {
                return;
            }

            // Each new item is applied to the child at the index it was added at in the collection.
            var index = e.NewStartingIndex;
            foreach (TrayInstruction instruction in e.NewItems)
            {
                if (index >= 0 && index < this.Children.Count)
                {
                    this.ExecuteInstruction(this.GetVisualChild(index), instruction);
                }

                index++;
            }
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            TimeSpan? animationTime = this.AnimationTimeInMs.HasValue
                                          ? TimeSpan.FromMilliseconds(this.AnimationTimeInMs.Value)
                                          : (TimeSpan?)null;
            // The foreach cast requires every child to be a FrameworkElement; any other child
            // throws InvalidCastException.
            foreach (FrameworkElement child in this.Children)
            {
                // The new size is passed directly, because the panel's actual size may not have
                // been updated yet when this event is raised.
                UpdateChildPosition(child, (Vector)e.NewSize, animationTime);
            }
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// The value is null by default, which passes a null duration to the animation.
        /// </summary>
        public static readonly DependencyProperty AnimationTimeInMsProperty =
            DependencyProperty.Register(
                "AnimationTimeInMs", 
                typeof(int?), 
                typeof(TrayControl), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty InstructionsProperty =
            DependencyProperty.Register(
                "Instructions", 
                typeof(IEnumerable<TrayInstruction>), 
                typeof(TrayControl), 
                new PropertyMetadata(null, OnNewInstructions));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.RegisterAttached(
                "Position", 
                typeof(Vector), 
                typeof(TrayControl), 
                new PropertyMetadata(default(Vector), OnAttachedPositionPropertyChanged));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.RegisterAttached(
            "Size", 
            typeof(Size), 
            typeof(TrayControl), 
            new PropertyMetadata(Size.Empty, OnAttachedSizePropertyChanged));

        #endregion
    }
}
