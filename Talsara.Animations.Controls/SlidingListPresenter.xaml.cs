/*
 * Keeps one ContentPresenter per item of ItemSource on InternalCanvas. The presenter whose content
 * is SelectedItem sits at the center, and all the others are parked at ParkingPosition, by default
 * 10000 pixels right of the center. Changing the selection places the new item's presenter at the
 * off-screen spot and animates it to the center while the old one moves out the other way. One
 * completion callback then re-parks everything and notifies items that implement IDelayedLoading.
 * A collection raising CollectionChanged is followed item by item, and resizes and parking changes
 * re-run UpdateItemPositions, which defers its work to the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talsara.Animations.Core;
using Talsara.Tools;

namespace Talsara.Animations.Controls
{
    /// <summary>
    ///     Interaction logic for SlidingListPresenter.xaml
    /// </summary>
    public partial class SlidingListPresenter : UserControl
    {
        #region Constructors and Destructors

        public SlidingListPresenter()
        {
            InitializeComponent();
            // Weak subscription, detached again in the finalizer.
            WeakEventManager<SlidingListPresenter, SizeChangedEventArgs>.AddHandler(this, "SizeChanged", OnSizeChanged);
        }

        ~SlidingListPresenter()
        {
            WeakEventManager<SlidingListPresenter, SizeChangedEventArgs>.RemoveHandler(this, "SizeChanged", OnSizeChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The default is read from AnimationInterface once, when the static fields initialize;
        /// later changes there do not alter it.
        /// </summary>
        public static readonly DependencyProperty AnimationTimeInMsProperty = DependencyProperty.Register(
            "AnimationTimeInMs",
            typeof(int),
            typeof(SlidingListPresenter),
            new PropertyMetadata(AnimationInterface.AnimatingControlsAnimationTime));

        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(IEnumerable<object>), typeof(SlidingListPresenter), new PropertyMetadata(default(IEnumerable), OnItemSourceChanged));

        /// <summary>
        /// Where unselected presenters wait, relative to Center. Changing it re-parks them.
        /// </summary>
        public static readonly DependencyProperty ParkingPositionOffsetFromCenterProperty = DependencyProperty.Register("ParkingPositionOffsetFromCenter", typeof(Vector), typeof(SlidingListPresenter), new PropertyMetadata(new Vector(10000, 0d), OnParkingPositionChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(SlidingListPresenter), new PropertyMetadata(default(object), OnSelectedItemChanged));
        /// <summary>
        /// Defaults to None, for which PositionHelper returns the zero vector. Both the entering
        /// and the leaving item then start and end at the center, with no visible slide.
        /// </summary>
        public static readonly DependencyProperty SlideDirectionProperty = DependencyProperty.Register("SlideDirection", typeof(SlideDirection), typeof(SlidingListPresenter), new PropertyMetadata(SlideDirection.None));

        /// <summary>
        /// Null when nothing is selected or when no presenter holds the selected item.
        /// </summary>
        private ContentPresenter ActualContentPresenter
        {
            get
            {
                if (SelectedItem == null)
                {
                    return null;
                }

                return GetContentPresenterOf(SelectedItem);
            }
        }

        public int AnimationTimeInMs
        {
            get
            {
                return (int)GetValue(AnimationTimeInMsProperty);
            }
            set
            {
                SetValue(AnimationTimeInMsProperty, value);
            }
        }

        private Vector Center
        {
            get
            {
                return new Vector(ActualWidth / 2, ActualHeight / 2);
            }
        }

        private IEnumerable<ContentPresenter> Children
        {
            get
            {
                return InternalCanvas.Children.OfType<ContentPresenter>();
            }
        }

        public IEnumerable<object> ItemSource
        {
            get
            {
                return (IEnumerable<object>)GetValue(ItemSourceProperty);
            }
            set
            {
                SetValue(ItemSourceProperty, value);
            }
        }

        private Vector ParkingPosition
        {
            get { return Center + ParkingPositionOffsetFromCenter; }
        }

        public Vector ParkingPositionOffsetFromCenter
        {
            get
            {
                return (Vector)GetValue(ParkingPositionOffsetFromCenterProperty);
            }
            set
            {
                SetValue(ParkingPositionOffsetFromCenterProperty, value);
            }
        }

        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        public SlideDirection SlideDirection
        {
            get
            {
                return (SlideDirection)GetValue(SlideDirectionProperty);
            }
            set
            {
                SetValue(SlideDirectionProperty, value);
            }
        }

        #endregion

        #region Functions

        private static void OnItemSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var self = dependencyObject as SlidingListPresenter;
            if (self == null)
            {
                return;
            }

            // Unsubscribes from the old collection before SetItemSource rebuilds the presenters
            // and subscribes to the new one.
            var oldCollection = args.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= self.HandleCollectionChanges;
            }

            self.SetItemSource(args.NewValue);
            self.UpdateItemPositions();
        }

        private static void OnParkingPositionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var self = (SlidingListPresenter)dependencyObject;
            self.UpdateItemPositions();
        }

        private static void OnSelectedItemChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var self = dependencyObject as SlidingListPresenter;
            if (self != null)
            {
                self.OnSelectedItemChanged(args.OldValue, args.NewValue);
            }
        }

        /// <summary>
        /// New items are appended to the canvas and parked at once, whatever their index in the
        /// collection.
        /// </summary>
        private void AddItem(object item)
        {
            ContentPresenter presenter = BuildContentPresenter(item);
            presenter.SetPosition(ParkingPosition);
            InternalCanvas.Children.Add(presenter);
        }

        /// <summary>
        /// Sized to the control at creation. Before layout, ActualWidth and ActualHeight are 0, and
        /// UpdateItemPositions corrects the size later.
        /// </summary>
        private ContentPresenter BuildContentPresenter(object content)
        {
            return new ContentPresenter { Content = content, Width = ActualWidth, Height = ActualHeight };
        }

        private void Clear()
        {
            InternalCanvas.Children.Clear();
        }

        /// <summary>
        /// End point of the outgoing presenter. For example, with Left and width 400 it moves from
        /// Center to Center - (400, 0), while the new presenter comes from Center + (400, 0).
        /// </summary>
        private Vector GetActualNewPosition()
        {
            return Center - PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection, ActualWidth, ActualHeight);
        }

        private Vector GetActualTargetPosition()
        {
            return Center;
        }

        private ContentPresenter GetContentPresenterOf(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Matches by reference. If the same object sits in two presenters, SingleOrDefault
            // throws InvalidOperationException.
            return InternalCanvas.Children.OfType<ContentPresenter>().SingleOrDefault(fe => fe.Content == obj);
        }

        private Vector GetOffScreenTargetPosition()
        {
            return Center + PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection, ActualWidth, ActualHeight);
        }

        private void HandleCollectionChanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (object item in e.NewItems)
                        {
                            AddItem(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (object item in e.OldItems)
                        {
                            // Only the first presenter holding each removed item goes; see
                            // RemoveItem.
                            RemoveItem(item);
                        }
                    }
                    break;
                // Reset, Replace, Move and any other action rebuild every presenter from
                // ItemSource. These presenters get no position here; UpdateItemPositions below
                // parks them.
                default:
                    Clear();
                    foreach (object item in ItemSource)
                    {
                        InternalCanvas.Children.Add(BuildContentPresenter(item));
                    }
                    break;
            }

            UpdateItemPositions();
        }

        /// <summary>
        /// The callback is attached to only one animation: the new presenter's if there is one,
        /// otherwise the old presenter's, otherwise it runs at once.
        /// </summary>
        private void OnSelectedItemChanged(object oldItem, object newItem)
        {
            ContentPresenter oldContentPresenter = GetContentPresenterOf(oldItem);
            ContentPresenter newContentPresenter = GetContentPresenterOf(newItem);

            var callback = new Action(() =>
            {
                // Re-parks the presenter that just slid out and resizes all of them, before the
                // items are told they were unloaded or loaded.
                UpdateItemPositions();

                var delayedLoadingOldItem = oldItem as IDelayedLoading;
                if (delayedLoadingOldItem != null)
                {
                    delayedLoadingOldItem.Unloaded();
                }

                var delayedLoadingNewItem = newItem as IDelayedLoading;
                if (delayedLoadingNewItem != null)
                {
                    delayedLoadingNewItem.Loaded();
                }
            });


            if (newContentPresenter != null)
            {
                // Jumps to the off-screen spot first, so the slide starts there wherever the
                // presenter was parked.
                newContentPresenter.SetPosition(GetOffScreenTargetPosition());
                newContentPresenter.Move(GetActualTargetPosition(), TimeSpan.FromMilliseconds(AnimationTimeInMs), callback: callback);
            }

            if (oldContentPresenter != null)
            {
                // Set to the center first, so the outgoing slide starts from the center.
                oldContentPresenter.SetPosition(Center);
                oldContentPresenter.Move(GetActualNewPosition(), TimeSpan.FromMilliseconds(AnimationTimeInMs), callback: newContentPresenter != null ? null : callback);
            }

            // Neither item has a presenter, for example a change from null to null or to items not
            // in ItemSource, so no animation would run the callback.
            if (oldContentPresenter == null && newContentPresenter == null)
            {
                callback();
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The key, one per instance, coalesces bursts of size changes into one repositioning
            // after 50 ms.
            DelayHelper.DoOnlyOnce(
                "{564883C3-4F4F-46BF-81EE-66AD29507E71}" + GetHashCode(),
                UpdateItemPositions,
                50);
        }

        private void RemoveItem(object item)
        {
            // Removes only the first presenter whose content is the item, by reference.
            ContentPresenter presenter = Children.FirstOrDefault(fe => fe.Content == item);
            if (presenter != null)
            {
                InternalCanvas.Children.Remove(presenter);
            }
        }

        /// <summary>
        /// Clears the canvas first. A null or non-enumerable source leaves the canvas empty and
        /// subscribes to nothing. Presenters are added without a position, and callers follow up
        /// with UpdateItemPositions.
        /// </summary>
        private void SetItemSource(object source)
        {
            InternalCanvas.Children.Clear();

            var enumerable = source as IEnumerable;

            if (enumerable == null)
            {
                return;
            }

            foreach (object item in enumerable.Cast<object>())
            {
                InternalCanvas.Children.Add(BuildContentPresenter(item));
            }

            var collection = source as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += HandleCollectionChanges;
            }
        }

        /// <summary>
        /// Deferred to the dispatcher, so the sizes and positions are applied after the current
        /// work finishes.
        /// </summary>
        private void UpdateItemPositions()
        {
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                        {
                            foreach (ContentPresenter contentPresenter in Children)
                            {
                                contentPresenter.Width = ActualWidth;
                                contentPresenter.Height = ActualHeight;
                            }

                            ContentPresenter actualContentPresenter = ActualContentPresenter;
                            if (actualContentPresenter != null)
                            {
                                // The selected presenter animates to the center over
                                // ANIMATION_TIME.
                                actualContentPresenter.Move(Center, TimeSpan.FromMilliseconds(PositionHelper.ANIMATION_TIME));
                            }

                            // With no selection the array holds only null, which matches no
                            // presenter, so every presenter is parked.
                            IEnumerable<ContentPresenter> otherContentPresenters = Children.Except(new[] { actualContentPresenter });
                            foreach (ContentPresenter otherContentPresenter in otherContentPresenters)
                            {
                                // Unselected presenters are placed with SetPosition rather than
                                // Move.
                                otherContentPresenter.SetPosition(ParkingPosition);
                            }
                        }));
        }

        #endregion
    }
}
