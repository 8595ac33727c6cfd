/*
 * A modal window lists exceptions and closes from its button. Both Show overloads end on the
 * application dispatcher through BeginInvoke, so they can be called from any thread and return
 * before the dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Talsara.Wpf.Controls
{
    /// <summary>
    /// Interaktionslogik für ErrorMessageBox.xaml
    /// </summary>
    public partial class ErrorMessageBox : Window
    {
        private ErrorMessageBox(List<Exception> exceptions)
        {
            InitializeComponent();
            // The ListBox binds to Exceptions on this window, which has no change notification,
            // so they are set before the DataContext.
            Exceptions = exceptions;
            DataContext = this;
        }

        public static void Show(IEnumerable<Exception> exceptions, string caption = "Error")
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null sequence becomes a null Exceptions list rather than an empty one.
                var en = new ErrorMessageBox(exceptions != null ? exceptions.ToList() : null)
                {
                    Title = caption
                };

                en.ShowDialog();

            }));
        }

        public static void Show(Exception exception, string caption = null)
        {
            // Flattens the InnerException chain outermost first. An outer exception wrapping one
            // inner gives [outer, inner], and a null exception gives an empty list.
            var exs = new List<Exception>();

            var ex = exception;

            while (ex != null)
            {
                exs.Add(ex);
                ex = ex.InnerException;
            }

            Show(exs, caption);
        }

        public List<Exception> Exceptions { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
