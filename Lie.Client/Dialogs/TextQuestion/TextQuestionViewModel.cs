/*
 * View model for an overlay dialog that asks a question and takes a line of text as the answer. It
 * extends the base OK check so that, while input is required, blank or whitespace-only text keeps
 * OK disabled.
 */
namespace Lie.Client.Dialogs.TextQuestion
{
    using System.ComponentModel.DataAnnotations;

    using Talsara.UI;

    public class TextQuestionViewModel : OverlayDialogViewModel
    {
        #region Fields

        private string inputText;

        #endregion

        #region Constructors and Destructors

        public TextQuestionViewModel()
        {
            // Input is required by default; callers must set this to false to allow an empty
            // answer.
            this.InputRequired = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets a value indicating whether input is required.
        /// </summary>
        public bool InputRequired
        {
            get
            {
                return this.Get(() => this.InputRequired);
            }
            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.InputRequired);
            }
        }

        /// <summary>
        /// InputText keeps its own backing field and raises a change only when the value actually
        /// differs. The Required attribute names a resource for its validation message.
        /// </summary>
        [Required(ErrorMessageResourceName = "ValidationMessageRequired")]
        public string InputText
        {
            get
            {
                return this.inputText;
            }

            set
            {
                if (this.inputText == value)
                {
                    return;
                }

                this.inputText = value;
                this.OnPropertyChanged(() => this.InputText);
            }
        }

        #endregion

        public string Question { get => Get(() => Question); set => SetAndRaisePropertyChanged(value, () => Question); }

        #region Methods

        /// <summary>
        ///     Determines whether <see cref="OverlayDialogViewModel.OkCommand" /> can be
        ///     executed or not.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if current state is valid and
        ///     <see cref="OverlayDialogViewModel.CanOkCommandExecute" /> also resolves to <c>True</c>.
        /// </returns>
        protected override bool CanOkCommandExecute()
        {
            // Example: with InputRequired true, "  " fails here. "a" defers to the base check.
            if (this.InputRequired && string.IsNullOrWhiteSpace(this.InputText))
            {
                return false;
            }

            return base.CanOkCommandExecute();
        }

        #endregion
    }
}
