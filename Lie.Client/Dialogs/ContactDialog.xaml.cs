/*
 * Distinguishes three contact edit modes, None, Edit and New, with None as the zero default.
 */
using Lie.Client.Domain.Base;
using System.Windows.Controls;
using Lie.Client.Dialogs.Editors;

namespace Lie.Client.Dialogs
{
    public enum ContactEditMode
        {
            None,
            Edit,
            New
        }
}
