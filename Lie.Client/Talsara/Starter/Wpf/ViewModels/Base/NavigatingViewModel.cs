using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Talsara.Animations;
using Talsara.Animations.Controls;
using Talsara.Extensions;
using Talsara.UI;
using Talsara.UI.Events;
using Talsara.UI.Commands;
using Talsara.Wpf;

namespace Talsara.Starter.Wpf.ViewModels.Base
{
    /// <summary>
    /// Diese Klasse implementiert ein ViewModel für eine Anwendung
    /// mit fester Anzahl von Seiten.
    /// </summary>
    public abstract class NavigatingViewModel: PageViewModel
    {
        #region Member-Variables

        /// <summary>
        /// Diese Dictionary speichert die Seiten bezüglich Ihrer FixedPage-Namen.
        /// </summary>
        private readonly Dictionary<string, PageViewModel> fixedPages;

        /// <summary>
        /// Diese Collection beinhaltet alle Items in der History.
        /// </summary>
        private readonly ObservableCollection<NavigationMetaInfo> history;

        /// <summary>
        /// Diese Variable beinhaltet die aktuelle PageView.
        /// </summary>
        private PageViewModel currentPage;

        /// <summary>
        /// Diese Variable beinhaltet die SlideDirection beim Wechseln der Pages.
        /// </summary>
        private SlideDirection slideDirection;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="NavigatingViewModel"/> Klasse.
        /// </summary>
        protected NavigatingViewModel()
        {
            // Pages are keyed by name with ordinal, case-sensitive string comparison, so "Start"
            // and "start" count as two separate pages.
            fixedPages = new Dictionary<string, PageViewModel>();
            history = new ObservableCollection<NavigationMetaInfo>();
            // Only the starting value. Every navigation overwrites it, and the NavigateCommand
            // path never leaves it at None.
            slideDirection = SlideDirection.Left;

            Title = "NavigatingViewModel!";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the maybe dirty item.
        /// </summary>
        /// <value>Gibt den möglicherweise veränderten Wert zurück.</value>
        public override DataWrapper MaybeDirtyItem
        {
            get 
            {
                // With no page shown yet there is nothing to save, so callers see null rather than
                // an exception.
                if (CurrentPage == null)
                {
                    return null;
                }

                return CurrentPage.MaybeDirtyItem;
            }
        }

        /// <summary>
        /// Gets or sets the CurrentPage.
        /// </summary>
        public PageViewModel CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // Null is ignored silently, so a page, once set, cannot be cleared. This also
                // keeps the dialog subscription below pointing at a live page.
                if (value == null)
                {
                    return;
                }

                // Detach from the old page first, so that dialog requests from pages no longer
                // shown are not forwarded.
                if (currentPage != null)
                {
                    currentPage.DialogRequested -= HandleDialogRequests;
                }

                currentPage = value;

                if (currentPage != null)
                {
                    // Dialog requests from the shown page are passed up through this view model
                    // via HandleDialogRequests.
                    currentPage.DialogRequested += HandleDialogRequests;
                }
                
                OnPropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// Gets or sets the SlideDirection.
        /// </summary>
        /// <value>Die Übergangsrichtung.</value>
        public SlideDirection SlideDirection
        {
            get
            {
                return slideDirection;
            }
            protected set
            {
                // Setting the same direction again raises no PropertyChanged, so an animation
                // bound to it will not restart.
                if (slideDirection == value)
                {
                    return;
                }

                slideDirection = value;

                OnPropertyChanged(() => SlideDirection);
            }
        }

        /// <summary>
        /// Gets the Pages.
        /// </summary>
        /// <value>Die Seiten.</value>
        public IEnumerable<PageViewModel> Pages
        {
            get
            {
                // The order here is the dictionary's enumeration order. NavigateToInternal(string,
                // ...) uses the indices in this order to choose Up or Down.
                return fixedPages.Values;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the NavigateCommand.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                // A new command instance is created on every get, so bindings should read this
                // property once.
                return new RelayCommand<string>(location =>
                                                    {
                                                        // Passing None lets the direction be worked out from
                                                        // the page order.
                                                        NavigateToInternal(location, SlideDirection.None);
                                                    },
                                                location => !String.IsNullOrWhiteSpace(location) && fixedPages.ContainsKey(location) && Enabled);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Diese Methode fügt eine neue feste Seite zur Anwendung hinzu.
        /// </summary>
        /// <param name="pageName">Der Name der Seite.</param>
        /// <param name="page">Die Seite.</param>
        public void AddFixedPage(string pageName, PageViewModel page)
        {
            if (pageName == null)
            {
                throw new ArgumentNullException("pageName");
            }

            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // Names must be unique. Adding a duplicate throws instead of replacing the existing
            // page.
            if (fixedPages.ContainsKey(pageName))
            {
                throw new InvalidOperationException(String.Format("Die Seite {0} existiert bereits!", pageName));
            }

            fixedPages.Add(pageName, page);
        }

        #endregion

        #region NavigatingViewModel members

        /// <summary>
        /// Gets whether the viewmodel can save its dirty item in its state.
        /// </summary>
        public override bool CanSaveDirtyItem()
        {
            return CurrentPage != null && CurrentPage.CanSaveDirtyItem();
        }

        /// <summary>
        /// Versucht das aktuelle ViewModel zu verlassen, ohne zu speichern
        /// </summary>
        public override void TryToEscape()
        {
            if (CurrentPage == null)
            {
                return;
            }

            CurrentPage.TryToEscape();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Diese Methode refresht die aktuelle View, d.h., dass das <see cref="PageViewModel.ViewModelLoaded"/> 
        /// erneut ausgelöst wird, um Intern eventuell benötigte Daten erneut vom Server zu lesen.
        /// </summary>
        public void RefreshCurrentView()
        {
            var pageViewModel = CurrentPage;

            if (pageViewModel != null)
            {
                pageViewModel.Loaded();
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Diese Methode gibt die Änderung der Lokalisation an die CurrentPage weiter.
        /// </summary>
        internal override void OnLocalizationChanged()
        {
            if (CurrentPage != null)
            {
                CurrentPage.OnLocalizationChanged();       
            }

            base.OnLocalizationChanged();
        }

        /// <summary>
        /// Saves the current MaybeDirtyItem of the CurrentPage.
        /// </summary>
        protected override Task SaveDirtyItem()
        {
            if (CurrentPage == null)
            {
                // Save callers should check CanSaveDirtyItem first, since that returns false in
                // this case.
                throw new InvalidOperationException("Es ist kein CurrentPage ausgewählt, auf dem SaveMaybeDirtyItem ausgeführt werden könnte!");
            }

            return CurrentPage.SaveMaybeDirtyItem();
        }

        /// <summary>
        /// Diese Methode navigiert eine Seite zurück.
        /// </summary>
        protected void NavigateBackInternal()
        {
            // Going back needs at least the current entry and the one before it. With fewer than
            // two entries nothing happens.
            if (history.Count < 2)
            {
                return;
            }

            // The last history entry is the page shown now. Once it is removed, the new last entry
            // is the page to return to.
            history.Remove(history.Last());

            var data = history.Last();
            // Reversing the direction that was used to reach that page makes the animation play
            // backwards. For example, a page entered with Up is left with Down.
            var direction = GetOpposite(data.Direction);

            // The direction is set before the page so that a view reacting to the page change
            // already sees the new direction.
            SlideDirection = direction;

            CurrentPage = data.Page;
        }

        /// <summary>
        /// Navigates to the selected FixedPage.
        /// </summary>
        /// <param name="fixedPageName">The name of theFixedPage.</param>
        /// <param name="direction">Navigation Direction.</param>
        /// <exception cref="System.InvalidOperationException">Wird ausgelöst, wenn die Seite nicht existiert.</exception>
        protected void NavigateToInternal(string fixedPageName, SlideDirection direction = SlideDirection.None)
        {
            if (fixedPageName == null)
            {
                throw new ArgumentNullException("fixedPageName");
            }

            if (!fixedPages.ContainsKey(fixedPageName))
            {
                throw new InvalidOperationException(String.Format("Die Seite {0} existiert nicht!", fixedPageName));
            }
            
            // When no page is shown yet, oldIndex is the "not found" result (presumably -1), so
            // the first navigation comes out as Up.
            var oldIndex = fixedPages.Values.FindIndex(p => p == CurrentPage);
            var newPage = fixedPages[fixedPageName];

            var newIndex = fixedPages.Values.FindIndex(p => p == newPage);

            if (direction == SlideDirection.None)
            {
                // Moving to a later page in the order slides Up. An earlier page, or the same
                // page, slides Down.
                direction = oldIndex < newIndex
                                ? SlideDirection.Up
                                : SlideDirection.Down;
            }

            NavigateToInternal(newPage, direction);
        }

        /// <summary>
        /// Diese Methode navigiert zu einer Seite.
        /// </summary>
        /// <param name="page">Die zu navigierende Seite.</param>
        /// <param name="direction">Richtung der Slide-Animation.</param>
        /// <exception cref="System.ArgumentNullException">Wird ausgelöst, wenn 'page' null ist.</exception>
        protected void NavigateToInternal(PageViewModel page, SlideDirection direction = SlideDirection.Down)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // Every navigation forward is recorded, including navigating to the page already
            // shown, so the history can contain repeats.
            history.Add(new NavigationMetaInfo(page, direction));

            SlideDirection = direction;
            CurrentPage = page;
        }

        /// <summary>
        /// Diese Methode übergibt eine direction.
        /// </summary>
        /// <param name="direction">Die direction.</param>
        /// <returns>Die Gegenrichtung.</returns>
        private static SlideDirection GetOpposite(SlideDirection direction)
        {
            switch (direction)
            {
                case SlideDirection.Left:
                    return SlideDirection.Right;
                case SlideDirection.Right:
                    return SlideDirection.Left;
                case SlideDirection.Down:
                    return SlideDirection.Up;
                case SlideDirection.Up:
                    return SlideDirection.Down;
            }

            // None, or any other value, has no opposite and maps back to None.
            return SlideDirection.None;
        }

        /// <summary>
        /// Handles the DialogRequested event of the CurrentPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="OverlayRequestEventArgs"/> instance containing the event data.</param>
        private void HandleDialogRequests(object sender, OverlayRequestEventArgs e)
        {
            PropagateDialogRequested(e);
        }

        #endregion
        #region Classes

        /// <summary>
        /// A container class holding navigation meta information (ie. data for navigation history).
        /// </summary>
        private class NavigationMetaInfo
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="NavigatingViewModel.NavigationMetaInfo"/> class.
            /// </summary>
            /// <param name="page">The page.</param>
            /// <param name="direction">The slide direction.</param>
            public NavigationMetaInfo(PageViewModel page, SlideDirection direction)
            {
                Page = page;
                Direction = direction;
            }

            #endregion

            public SlideDirection Direction { get; private set; }

            public PageViewModel Page { get; private set; }
        }

        #endregion
    }
}
