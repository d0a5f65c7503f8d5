using System.Windows;
using System.Windows.Input;

namespace DiversityGazetteer.HelpProvider
{
    /// <summary>
    /// Attached help file name and keyword for any element; F1 opens the help file at the keyword
    /// of the focused element or of its nearest ancestor that has a help file
    /// </summary>
    public static class Help
    {
        #region attached properties
        public static readonly DependencyProperty FilenameProperty =
            DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));

        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));

        public static string GetFilename(DependencyObject d)
        {
            return (string)d.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }

        public static string GetKeyword(DependencyObject d)
        {
            return (string)d.GetValue(KeywordProperty);
        }

        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }
        #endregion

        #region F1
        static Help()
        {
            // ApplicationCommands.Help is bound to F1 and routed up from the focused element; each
            // element without a help file lets it pass on to its parent.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Help_Executed, Help_CanExecute));
        }

        private static void Help_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            e.CanExecute = d != null && !string.IsNullOrEmpty(GetFilename(d));
        }

        private static void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            try
            {
                // An HTML help file opens in the browser at the anchor named by the keyword.
                System.Windows.Forms.Help.ShowHelp(null, GetFilename(d), GetKeyword(d));
            }
            catch (System.Exception ex)
            {
                // e.g. the help file is missing beside the program
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
