using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DiversityGazetteer.Properties;

namespace DiversityGazetteer
{
    /// <summary>
    /// Optionwindow to define the QueryOptions - refine searchinformations like Stock, Project, Language besides the already selectable searching informations
    /// </summary>
    public partial class QueryOptions : Window
    {
        /// <summary>
        /// Default hit limit, used when the max hits box is empty.
        /// </summary>
        internal const int NumberOfResults = 20;
        /// <summary>
        /// Stays 0 until the max hits text changes for the first time; the default is not set at
        /// construction.
        /// </summary>
        private int m_NumberOfResults;

        #region Properties

        /// <summary>
        /// Number of maximum query results on single query - define in the query option window
        /// </summary>
        public int QueryNumberOfResults
        {
            get { return this.m_NumberOfResults; }
            set { this.m_NumberOfResults = value; }
        }
        #endregion

        /// <summary>
        /// Optionwindow to define the QueryOptions - refine searchinformations like Stock, Project, Language besides the already selectable searching informations
        /// </summary>
        public QueryOptions()
        {
            InitializeComponent();

            // The pack URI resolves only if Option.gif is built into the application as a
            // resource; otherwise creating the frame throws.
            this.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Option.gif", UriKind.RelativeOrAbsolute));

            this.labelMaxHits.Content = DiversityGazetteer.Properties.Resources.LabelMaxHits;
            this.buttonCancel.Content = DiversityGazetteer.Properties.Resources.ButtonCancel;
            this.buttonOK.Content = DiversityGazetteer.Properties.Resources.ButtonOK;
        }

        /// <summary>
        /// Close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel both just close; the hit limit is already applied while typing, so
            // Cancel does not undo it.
            this.Close();
        }

        /// <summary>
        /// Apply the typed number of maximum hits - when it goes wrong, reset to default value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxMaxHits_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.textBoxMaxHits.Text == string.Empty)
                {
                    // An empty box means the default limit of 20.
                    this.m_NumberOfResults = NumberOfResults;
                }
                else
                {
                    // Parsed with the invariant culture. Text that is not an integer or is outside
                    // the int range throws and goes to the catch. Negative numbers and zero are
                    // accepted as typed.
                    this.m_NumberOfResults = Convert.ToInt32(this.textBoxMaxHits.Text, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Input of maximum hits: " + ex.Message);
                // Clearing the text raises TextChanged again, which takes the empty branch and
                // restores the default of 20.
                this.textBoxMaxHits.Text = string.Empty;
            }
        }
    }
}
