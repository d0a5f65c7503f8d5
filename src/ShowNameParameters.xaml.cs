using System.Windows;

namespace DiversityGazetteer
{
    /// <summary>
    /// Read-only window with all parameters of a name: each label beside its value, one a line,
    /// and the last column below them
    /// </summary>
    public partial class ShowNameParameters : Window
    {
        public ShowNameParameters(string labels, string values, string lastColumn)
        {
            InitializeComponent();
            textBlockLabels.Text = labels;
            textBlockValues.Text = values;
            textBlockLastColumn.Text = lastColumn;
        }
    }
}
