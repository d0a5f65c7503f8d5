using System.Windows;

namespace DiversityGazetteer
{
    /// <summary>
    /// The start of the program: opens the main window Gazetteer (StartupUri in App.xaml).
    /// </summary>
    public partial class App : Application
    {
    }
}
