/*
 * Shows one content at a time and animates each change between two presenters. The new content
 * goes into the off-screen presenter, which slides to the center while the current one slides out,
 * and then the two presenters swap roles. Until the control has loaded, new content is only
 * stored; the Loaded handler adds both presenters to ContentHost and shows any stored content with
 * a zero-length slide. Size and direction changes put both presenters back at their resting spots,
 * but a reset requested during a slide is held back and replayed when the slide completes.
 * HorizontalOffset shifts every computed position sideways.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Talsara.Animations.Core;
using Talsara.Tools;

namespace Talsara.Animations.Controls
{
    /// <summary>
    ///     Interaction logic for SlidingContentPresenter.xaml
    /// </summary>
    [DefaultProperty("SlidingContent")]
    [ContentProperty("SlidingContent")]
    public partial class SlidingContentPresenter : UserControl
    {
        #region Constructors and Destructors

        public SlidingContentPresenter()
        {
            InitializeComponent();
            Loaded += SlidingContentPresenter_Loaded;
            // WeakEventManager means the event source keeps only a weak reference to this handler;
            // the finalizer detaches it.
            WeakEventManager<SlidingContentPresenter, SizeChangedEventArgs>.AddHandler(this, "SizeChanged", OnSizeChanged);
        }

        ~SlidingContentPresenter()
        {
            WeakEventManager<SlidingContentPresenter, SizeChangedEventArgs>.RemoveHandler(this, "SizeChanged", OnSizeChanged);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Horizontal shift added to every computed position. Changing it animates both presenters
        /// to their shifted resting spots using the shared animation time, not ANIMATION_TIME.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            "HorizontalOffset",
            typeof(double),
            typeof(SlidingContentPresenter),
            new PropertyMetadata(0.0, OnHorizontalOffsetChanged));

        public static readonly DependencyProperty SlideDirectionProperty = DependencyProperty.Register("SlideDirection", typeof(SlideDirection), typeof(SlidingContentPresenter), new PropertyMetadata(SlideDirection.Left, OnSlideDirectionChanged));
        public static readonly DependencyProperty SlidingContentProperty = DependencyProperty.Register("SlidingContent", typeof(object), typeof(SlidingContentPresenter), new PropertyMetadata(default(object), OnSlidingContentChanged));

        /// <summary>
        /// Presenter currently shown. It trades places with offScreenPresenter at the end of each
        /// slide, so neither field always refers to the same instance.
        /// </summary>
        private ContentPresenter actualPresenter = new ContentPresenter();
        /// <summary>
        /// Set once by the Loaded handler; until then SlideIn only stores content.
        /// </summary>
        private bool hasLoaded;
        /// <summary>
        /// True from the start of a slide until its completion callback runs. While it is set,
        /// ResetPositions only records the request.
        /// </summary>
        private bool isSliding;
        private ContentPresenter offScreenPresenter = new ContentPresenter();
        /// <summary>
        /// Holds a reset requested during a slide so that the completion callback can replay it.
        /// </summary>
        private bool postponedReset;

        #endregion

        #region Properties

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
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

        public object SlidingContent
        {
            get
            {
                return GetValue(SlidingContentProperty);
            }
            set
            {
                SetValue(SlidingContentProperty, value);
            }
        }

        private Vector Center
        {
            // All positions below are built on this point, for example (200, 150) for a 400 by 300
            // control.
            get { return new Vector(ActualWidth / 2, ActualHeight / 2); }
        }

        #endregion

        #region Functions

        private static void OnHorizontalOffsetChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var self = (SlidingContentPresenter)dependencyObject;
            self.actualPresenter.Move(self.GetActualTargetPosition(), TimeSpan.FromMilliseconds(AnimationInterface.AnimatingControlsAnimationTime));
            self.offScreenPresenter.Move(self.GetOffScreenTargetPosition(), TimeSpan.FromMilliseconds(AnimationInterface.AnimatingControlsAnimationTime));
        }

        private static void OnSlideDirectionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var self = (SlidingContentPresenter)dependencyObject;
            self.ResetPositions();
        }

        private static void OnSlidingContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var self = (SlidingContentPresenter)dependencyObject;
            object newValue = dependencyPropertyChangedEventArgs.NewValue;
            self.SlideIn(newValue);
        }

        /// <summary>
        /// End point of the outgoing presenter, the mirror of the off-screen spot. With
        /// SlideDirection Left, width 400 and HorizontalOffset 0, the incoming content starts at
        /// Center + (400, 0) and the outgoing content ends at Center - (400, 0), so both move
        /// leftward.
        /// </summary>
        private Vector GetActualNewPosition()
        {
            return Center
                - PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection, ActualWidth, ActualHeight)
                + new Vector(HorizontalOffset, 0);
        }

        /// <summary>
        /// Resting spot of the visible presenter.
        /// </summary>
        private Vector GetActualTargetPosition()
        {
            return Center + new Vector(HorizontalOffset, 0);
        }

        /// <summary>
        /// Resting spot of the waiting presenter, one control size away on the side opposite the
        /// slide.
        /// </summary>
        private Vector GetOffScreenTargetPosition()
        {
            return Center + PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection, ActualWidth, ActualHeight) + new Vector(HorizontalOffset, 0);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The key, one per instance, coalesces resize bursts for 50 ms; the work is then
            // deferred to the dispatcher so it sees the final size.
            DelayHelper.DoOnlyOnce(
                "{043DDBB3-7BDD-4411-8B65-8DF691887908}" + GetHashCode(),
                () =>
                    {
                        Dispatcher.BeginInvoke(
                            new System.Action(
                                () =>
                                    {
                                        // Both presenters take the control's full size before they
                                        // are repositioned, since the off-screen offset is
                                        // computed from ActualWidth and ActualHeight.
                                        ResetDimensions(new Size(ActualWidth, ActualHeight));
                                        ResetPositions();
                                    }));
                    },
                50);

        }

        private void ResetDimensions(Size newSize)
        {
            actualPresenter.Width = newSize.Width;
            actualPresenter.Height = newSize.Height;

            offScreenPresenter.Width = newSize.Width;
            offScreenPresenter.Height = newSize.Height;
        }

        /// <summary>
        /// Moves both presenters to their resting spots over ANIMATION_TIME. During a slide it only
        /// sets postponedReset and moves nothing.
        /// </summary>
        private void ResetPositions()
        {
            if (isSliding)
            {
                postponedReset = true;
                return;
            }

            actualPresenter.Move(GetActualTargetPosition(), TimeSpan.FromMilliseconds(PositionHelper.ANIMATION_TIME));

            offScreenPresenter.Move(GetOffScreenTargetPosition(), TimeSpan.FromMilliseconds(PositionHelper.ANIMATION_TIME));

            // Cleared here, so any reset that actually runs, whether called directly or replayed,
            // uses up the pending request.
            postponedReset = false;
        }

        /// <summary>
        /// Content goes into the off-screen presenter first, so content set before loading stays
        /// there for the Loaded handler to pick up.
        /// </summary>
        private void SlideIn(object newContent, int? durationOverride = null)
        {
            offScreenPresenter.Content = newContent;

            if (!hasLoaded)
            {
                return;
            }

            // Runs before isSliding is set, so this reset takes effect instead of being postponed,
            // and both presenters start the slide from their resting spots.
            ResetPositions();
            isSliding = true;
            // A null durationOverride falls back to the shared animation time; the Loaded handler
            // passes 0.
            offScreenPresenter.Move(GetActualTargetPosition(), TimeSpan.FromMilliseconds(durationOverride ?? AnimationInterface.AnimatingControlsAnimationTime));
            // Only this move carries the completion callback, so the role swap is tied to the
            // outgoing presenter's animation.
            actualPresenter.Move(
                GetActualNewPosition(),
                TimeSpan.FromMilliseconds(durationOverride ?? AnimationInterface.AnimatingControlsAnimationTime),
                callback: () =>
                            {
                                // A slide started during this one stacks a second callback on the
                                // same presenter; only the first completes the swap.
                                if (!isSliding)
                                {
                                    return;
                                }

                                // Completion order: unload the old content, clear it, swap roles,
                                // load the content now shown, then run any reset held back during
                                // the slide.
                                var delayedLoading = actualPresenter.Content as IDelayedLoading;
                                if (delayedLoading != null)
                                {
                                    delayedLoading.Unloaded();
                                }

                                // Drops the outgoing content, so the presenter that becomes the
                                // off-screen one stays empty until the next SlideIn fills it.
                                actualPresenter.Content = null;
                                // Swaps the roles, so the presenter now at the center becomes
                                // actualPresenter.
                                var tmpPresenter = actualPresenter;
                                actualPresenter = offScreenPresenter;
                                offScreenPresenter = tmpPresenter;

                                var newDelayedLoading = actualPresenter.Content as IDelayedLoading;
                                if (newDelayedLoading != null)
                                {
                                    newDelayedLoading.Loaded();
                                }

                                // Cleared before the replay so that ResetPositions does not
                                // postpone itself again.
                                isSliding = false;
                                if (postponedReset)
                                {
                                    ResetPositions();
                                }
                            });
        }

        private void SlidingContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so this setup runs only on the first Loaded.
            Loaded -= SlidingContentPresenter_Loaded;
            hasLoaded = true;
            ResetDimensions(new Size(ActualWidth, ActualHeight));
            ResetPositions();

            // The presenters join ContentHost only here, after they have been sized and
            // positioned.
            ContentHost.Children.Add(actualPresenter);
            ContentHost.Children.Add(offScreenPresenter);

            // Content assigned before loading, for example from markup through the ContentProperty
            // attribute, is shown now with a zero-length slide.
            if (offScreenPresenter.Content != null)
            {
                SlideIn(offScreenPresenter.Content, 0);
            }
        }

        #endregion
    }
}
