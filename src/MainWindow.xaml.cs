/*
 * The Gazetteer window builds a map control into the editor canvas, then calls Localize,
 * AssignToolTips, ConnectLayoutEvents, SetHelpKeywords and ResetQueryTop, in that order. It holds
 * the state that the query, paging and editing handlers share: a DataSet, a database query object,
 * the geo objects for the map, paging counters, editor and map-mode flags and the chosen culture.
 * Message helpers show errors and yes/no questions under the error caption. Size changes of the
 * window or of the editor grid both lead to AdaptGisControlArea, which fits the map area to the
 * new size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DiversityGazetteer
{
    #region class description
    /// <summary>
    /// The mainwindow of the gazetteer<br/>
    /// - displays the query results<br/>
    /// - displays the query options<br/>
    /// - displays the detail informations for the selected hit of query results
    /// </summary>
    #endregion

    public partial class Gazetteer : Window
    {
        #region constants
        /// <summary>
        /// Windows line break, so each label of StrParameterLabels starts a new line when the
        /// string is shown.
        /// </summary>
        private const string StrCR = "\r\n";
        private const string StrCommaBlank = ", ";
        /// <summary>
        /// Marker characters in front of a name in the lists (the inferior places show as "- Name").
        /// </summary>
        private static readonly char[] TrimChars = { '-', ' ' };
        /// <summary>
        /// One label a line for the columns 0 to 27 of the query in SetNameParameters; column 28 is shown apart.
        /// </summary>
        private const string StrParameterLabels = "NameID" + StrCR + "Name" + StrCR + "Language" + StrCR
            + "External database ID" + StrCR + "External name ID" + StrCR + "Name inserted by" + StrCR + "Name inserted when" + StrCR
            + "Name updated by" + StrCR + "Name updated when" + StrCR + "Country" + StrCR + "Hierarchy place to country" + StrCR
            + "Hierarchy country to place" + StrCR + "Hierarchy list" + StrCR + "Notes on the name" + StrCR + " " + StrCR
            + "PlaceID" + StrCR + "Preferred NameID" + StrCR + "Geography" + StrCR + "Place type" + StrCR
            + "Superior PlaceID" + StrCR + "Country PlaceID (cache)" + StrCR + "Region PlaceID (cache)" + StrCR
            + "External database ID" + StrCR + "External name ID" + StrCR + "Place inserted by" + StrCR + "Place inserted when" + StrCR
            + "Place updated by" + StrCR + "Place updated when";
        /// <summary>
        /// Resolved against the folder of the running executable through the WinForms StartupPath,
        /// so the help file is found whatever the current working directory is.
        /// </summary>
        private readonly string StrHelpfileDiversityGazetteer = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "DiversityGazetteer.html");
        #endregion

        #region member data
        private DataSet m_DataSet = new DataSet();
        private DiversityDatabaseQuery.DatabaseQuery m_DatabaseQuery = new DiversityDatabaseQuery.DatabaseQuery(string.Empty);
        /// <summary>
        /// Created in the constructor with the culture string and then placed in canvasGisEditor.
        /// </summary>
        private WpfSamplingPlotPage.WpfControl m_WpfControl;
        private List<WpfSamplingPlotPage.GeoObject> m_GeoObjects = new List<WpfSamplingPlotPage.GeoObject>();
        private int m_NumberOfEntries;
        private int m_FirstNameIdShown;
        private int m_LastNameIdShown;
        private int m_StartIndex;
        private int m_EndIndex;
        private bool m_IsEditor;
        private List<string> m_ProjectsList = new List<string>();
        private bool m_SingleGeoObjects;
        private bool m_GeometryCollection;
        private bool m_IncrementalGeoObjects;
        /// <summary>
        /// true while the editor mode of the map area is on
        /// </summary>
        private bool m_MenuMode;
        private int m_PreferredNameID = -1;
        /// <summary>
        /// A German user interface gives "de-DE" and any other language gives "en-US"; for example,
        /// a French user interface gets "en-US". The map control receives this value in the
        /// constructor.
        /// </summary>
        private string m_CultureInfo = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de-DE" : "en-US";
        /// <summary>
        /// Starts from the default of QueryOptions, which is 20 hits.
        /// </summary>
        private int m_NumberOfResults = QueryOptions.NumberOfResults;
        private string m_NameID = string.Empty;
        /// <summary>
        /// Database version as a number, e.g. 10034 for 01.00.34
        /// </summary>
        private int m_DatabaseVersion;
        /// <summary>
        /// Taken at the end of the constructor, so it holds the height of the information row as
        /// laid out in XAML, before any handler can change it.
        /// </summary>
        private GridLength m_RowInformationHeight;
        #endregion

        #region construction
        /// <summary>
        /// The order matters: named XAML elements exist only after InitializeComponent, and the map
        /// control must be in the canvas before any handler that sizes it is attached.
        /// </summary>
        public Gazetteer()
        {
            InitializeComponent();
            // The map control is built with the same culture string as the window, so both use one
            // language.
            m_WpfControl = new WpfSamplingPlotPage.WpfControl(m_CultureInfo);
            canvasGisEditor.Children.Add(m_WpfControl);
            Localize();
            AssignToolTips();
            // Handlers are attached only after m_WpfControl has been set, so a size change raised
            // later already finds the map control.
            ConnectLayoutEvents();
            SetHelpKeywords();
            ResetQueryTop();
            // Read last, after the layout has been initialized from XAML.
            m_RowInformationHeight = rowInformation.Height;
        }
        #endregion

        #region messages and icons
        /// <summary>
        /// Shows the given text in a modal error box owned by this window, with only an OK button.
        /// </summary>
        private void SetError(Exception ex, string text)
        {
            MessageBox.Show(this, text, Properties.Resources.ErrCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Returns true only when the user answers Yes; No gives false.
        /// </summary>
        private bool SetRequest(string text)
        {
            return MessageBox.Show(this, text, Properties.Resources.ErrCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Button content from the art built into the program
        /// </summary>
        private object GetIconFromFile(string fileName)
        {
            return new Image { Source = new BitmapImage(new Uri("pack://application:,,,/" + fileName)), Width = 16, Height = 16 };
        }

        /// <summary>
        /// Subscribed both to the window and to gridGisEditor, so resizing either one re-fits the
        /// map area.
        /// </summary>
        private void gridGazetteer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdaptGisControlArea();
        }
        #endregion

        #region enum
        private enum ImportWizardMainTables { GeoPlace };
        private enum ImportWizardGazetteersTables { GeoName, GeoProject };
        #endregion

        #region layout events
        /// <summary>
        /// Connects the controls of the window with their event handlers
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // window
            this.SizeChanged += gridGazetteer_SizeChanged;

            // main menu
            this.subMenuItemConnection.Click += menuItemConnect_Click;
            this.subMenuItemModuleConnections.Click += subMenuItemModuleConnections_Click;
            this.subMenuItemTransferPreviousSettings.Click += subMenuItemTransferPreviousSettings_Click;
            this.subMenuItemQuit.Click += subMenuItemQuit_Click;
            this.subMenuItemBackupDatabase.Click += subMenuItemBackupDatabase_Click;
            this.subSubSubMenuItemImportGazetteerData.Click += subSubMenuItemImportWizard_Click;
            // The users and projects item runs the administration handler; handler names need not
            // match item names.
            this.subMenuItemUsersAndProjects.Click += subMenuItemAdministration_Click;
            this.subMenuItemRenameDatabase.Click += subMenuItemRenameDatabase_Click;
            this.subMenuItemSetBaseURL.Click += subMenuItemSetBaseURL_Click;
            this.subMenuItemUpdateHierarchyCache.Click += subMenuItemUpdateHierarchyCache_Click;
            this.subMenuItemHierarchyIncludeContinent.Click += subMenuItemHierarchyIncludeContinent_Click;
            this.subMenuItemDocumentation.Click += subMenuItemDocumentation_Click;
            // Runs menuItemUpdate_Click, the same naming pattern as the toolbar items.
            this.subMenuItemUpdateDatabase.Click += menuItemUpdate_Click;
            this.subMenuItemUpdateVersion.Click += subMenuItemUpdateVersion_Click;
            this.subMenuItemManual.Click += subMenuItemManual_Click;
            this.subMenuItemFeedback.Click += subMenuItemFeedback_Click;
            this.subMenuItemFeedbackHistory.Click += subMenuItemFeedbackHistory_Click;
            this.subMenuItemInfo.Click += subMenuItemInfo_Click;
            this.subSubMenuItemDownloadApplications.Click += subSubMenuItemDownloadApplications_Click;
            this.subSubMenuItemInformationModels.Click += subSubMenuItemInformationModels_Click;

            // toolbar menu
            this.menuItemConnect.Click += menuItemConnect_Click;
            // The toolbar connect item above shares menuItemConnect_Click with the main menu
            // connection item, so both paths run the same code.
            this.menuItemQueryOptions.Click += menuItemQueryOptions_Click;
            this.menuItemLanguage.Click += menuItemLanguage_Click;
            this.menuItemNew.Click += menuItemNew_Click;
            this.menuItemDelete.Click += menuItemDelete_Click;
            this.menuItemSave.Click += menuItemSave_Click;

            // query results
            this.listBoxResults.SelectionChanged += listBoxResults_SelectionChanged;
            // Selecting a hit and double-clicking it are handled apart, so a double click can do
            // more than a plain selection change.
            this.listBoxResults.MouseDoubleClick += listBoxResults_MouseDoubleClick;
            this.buttonLast.Click += buttonLast_Click;
            this.buttonNext.Click += buttonNext_Click;
            this.buttonSearch.Click += buttonSearch_Click;
            this.buttonMore.Click += buttonMore_Click;
            this.buttonClear.Click += buttonClear_Click;
            // The editor button is a toggle: switching it off raises only Unchecked, so both edges
            // need a handler.
            this.buttonEditor.Checked += buttonEditor_Checked;
            this.buttonEditor.Unchecked += buttonEditor_Unchecked;

            // query conditions
            this.comboBoxCondSearch.SelectionChanged += comboBoxCondSearch_SelectionChanged;
            // The search text has its own handler, while longitude, latitude and distance below
            // share textBoxQuery_TextChanged.
            this.textBoxSearch.TextChanged += textBoxSearch_TextChanged;
            this.comboBoxCondLon.SelectionChanged += comboBoxCondLon_SelectionChanged;
            // One handler serves the longitude, latitude and distance boxes.
            this.textBoxLon.TextChanged += textBoxQuery_TextChanged;
            this.comboBoxCondLat.SelectionChanged += comboBoxCondLat_SelectionChanged;
            this.textBoxLat.TextChanged += textBoxQuery_TextChanged;
            this.comboBoxCondDistance.SelectionChanged += comboBoxCondDistance_SelectionChanged;
            this.textBoxDist.TextChanged += textBoxQuery_TextChanged;
            this.comboBoxCondPlace.SelectionChanged += comboBoxCondPlace_SelectionChanged;
            this.comboBoxPlace.SelectionChanged += comboBoxPlace_SelectionChanged;
            this.comboBoxCondProject.SelectionChanged += comboBoxCondProject_SelectionChanged;
            this.comboBoxProject.SelectionChanged += comboBoxProject_SelectionChanged;
            this.comboBoxCondLanguage.SelectionChanged += comboBoxCondLanguage_SelectionChanged;
            this.comboBoxLanguage.SelectionChanged += comboBoxLanguage_SelectionChanged;
            // Place ID and name ID queries each pair a condition combo box with a text box, like
            // the other conditions.
            this.comboBoxCondQueryPlaceID.SelectionChanged += comboBoxCondQueryPlaceID_SelectionChanged;
            this.textBoxQueryPlaceID.TextChanged += textBoxQueryPlaceID_TextChanged;
            this.comboBoxCondQueryNameID.SelectionChanged += comboBoxCondQueryNameID_SelectionChanged;
            this.textBoxQueryNameID.TextChanged += textBoxQueryNameID_TextChanged;

            // editor
            this.gridGisEditor.SizeChanged += gridGazetteer_SizeChanged;

            // information
            this.buttonDeletePlace.Click += buttonDeletePlaceName_Click;
            // The delete button of the information area runs buttonDeletePlaceName_Click.
            this.buttonSavePlace.Click += buttonSavePlace_Click;
            this.textBoxNameValue.TextChanged += textBoxNameValue_TextChanged;
            this.buttonAddName.Click += buttonAddName_Click;
            // Setting the parent is a toggle mode, with separate handlers for switching it on and
            // off.
            this.buttonSetParent.Checked += buttonSetParent_Checked;
            this.buttonSetParent.Unchecked += buttonSetParent_Unchecked;
            this.buttonRemoveParent.Click += buttonRemoveParent_Click;
            this.buttonShowNameParameters.Click += buttonShowNameParameters_Click;
            // Right-clicking an alias is handled on button release, apart from the double click
            // below.
            this.listBoxNameAliases.MouseRightButtonUp += listBoxNameAliases_MouseRightButtonUp;
            this.listBoxNameAliases.MouseDoubleClick += listBoxNameAliases_MouseDoubleClick;
            // Both hierarchy lists share one left-click handler; the lower list also gets its own
            // double-click handler.
            this.listBoxHierarchy.MouseLeftButtonUp += listBoxHierarchy_MouseLeftButtonUp;
            this.textBoxHierarchyList.TextChanged += textBoxHierarchyList_TextChanged;
            this.listBoxHierarchyBelow.MouseDoubleClick += listBoxHierarchyBelow_MouseDoubleClick;
            this.listBoxHierarchyBelow.MouseLeftButtonUp += listBoxHierarchy_MouseLeftButtonUp;
            this.comboBoxInfoPlaceType.SelectionChanged += comboBoxInfoPlaceType_SelectionChanged;
            this.comboBoxInfoLanguage.SelectionChanged += comboBoxInfoLanguage_SelectionChanged;
            // A double click in the project list goes to the remove handler and one in the other
            // projects list goes to the add handler, the same as the add and remove buttons.
            this.listBoxProjects.MouseDoubleClick += listBoxRemoveProject_MouseDoubleClick;
            this.buttonAddProject.Click += buttonAddProject_Click;
            this.buttonRemoveProject.Click += buttonRemoveProject_Click;
            this.listBoxOtherProjects.MouseDoubleClick += listBoxAddProject_MouseDoubleClick;
            // The name notes and the place notes each have their own change handler.
            this.textBoxNotesName.TextChanged += textBoxNotesName_TextChanged;
            this.textBoxNotesPlace.TextChanged += textBoxNotesPlace_TextChanged;
        }
        #endregion
    }
}
