/*
 * Builds the display side of the gazetteer window: the parameter view for one place name, the
 * localized texts and tooltips, help keywords, save-button highlighting and the sizing of the
 * embedded GIS control. SetNameParameters runs one SQL join over GeoName, GeoPlace and GeoCache
 * for m_NameID and hands the formatted values to a ShowNameParameters window. SelectLanguage
 * switches the thread cultures and then calls InitializeComponent, Localize and AssignToolTips, in
 * that order, before rebuilding the GIS control. The split methods rewrite m_GeoObjects in place:
 * MULTI geometries become either several single objects or one GEOMETRYCOLLECTION, with styling
 * copied by SetSingleGeoObject. Errors from the UI and database methods go to SetError instead of
 * propagating.
 */
using DiversityWorkbench;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Globalization;
using Microsoft.Win32;
using System.Resources;

namespace DiversityGazetteer
{
    public partial class Gazetteer : Window
    {

        /// <summary>
        /// Reads every column of the selected name, its place and the place's cache row, and shows
        /// them in a separate ShowNameParameters window, one value per line in select order. The
        /// last column is passed on its own as the report line.
        /// </summary>
        private void SetNameParameters()
        {
            try
            {
                // The select yields 29 columns, indices 0 to 28, and the loop below depends on
                // that count and order: 2 is GN.LanguageCode, 14 is the blank separator, 17 is
                // GP.Geography, 18 is GP.PlaceType and 28 is GP.Notes. m_NameID is put straight
                // into the WHERE clause, so it has to hold a numeric ID.
                string Query = "SELECT GN.NameID, GN.Name" +
                    // strings that later need to be joined with line-returns
                    ", GN.LanguageCode" +
                    // end of strings that later need to be joined with line-returns
                    ", GN.ExternalDatabaseID, GN.ExternalNameID, GN.LogInsertedBy, GN.LogInsertedWhen, GN.LogUpdatedBy, GN.LogUpdatedWhen" +
                    ", GC.Country, GC.HierarchyPlaceToCountry, GC.HierarchyCountryToPlace, GN.HierarchyList" +
                    ", GN.Notes" +
                    ", ' '" + // separator between relevant and administrative info
                    ", GP.PlaceID, GP.PreferredNameID, GP.Geography" +
                    // strings that later need to be joined with line-returns
                    ", GP.PlaceType" +
                    // end of strings that later need to be joined with line-returns
                    ", GP.SuperiorPlaceID, GP.CountryPlaceID_Cache, GP.RegionPlaceID_Cache, GP.ExternalDatabaseID, GP.ExternalNameID, GP.LogInsertedBy, GP.LogInsertedWhen, GP.LogUpdatedBy, GP.LogUpdatedWhen, GP.Notes" +
                    " FROM GeoName GN, GeoPlace GP, GeoCache GC WHERE GN.NameID = " + m_NameID + " AND GN.PlaceID = GP.PlaceID AND GC.PlaceID = GP.PlaceID";

                // The result replaces m_DataSet, so anything that read the earlier contents of
                // m_DataSet now sees this single-row result.
                m_DataSet = m_DatabaseQuery.Query(Query);

                // Exactly one table with exactly one row is required. No row, for example when the
                // name has no GeoCache entry and the join drops it, leads to the
                // StrShowParametersFailed error instead of a partial display.
                if (m_DataSet.Tables.Count == 1 && m_DataSet.Tables[0].Rows.Count == 1)
                {
                    string strDataSet = string.Empty;
                    string reportLine = string.Empty; 
                    DataRow dataRow = m_DataSet.Tables[0].Rows[0];
                    // The upper bound 29 matches the column count of the select above. Adding or
                    // removing a column means changing this bound and the case numbers together.
                    for (int i = 0; i < 29; i++)
                    {
                        // parameters, where a line separation is needed between the fields
                        string strTemp = dataRow[i].ToString();
                        switch (i)
                        {
                            // The language code is followed by every entry of
                            // listBoxInfoMoreLanguages, separated by StrCommaBlank, so all
                            // languages of the name share one line, e.g. "de" plus items "en" and
                            // "fr" gives "de" + separator + "en" + separator + "fr".
                            case (2):
                                strDataSet += strTemp;
                                foreach (string other_language in listBoxInfoMoreLanguages.Items)
                                {
                                    strDataSet += StrCommaBlank + other_language;
                                }
                                strDataSet += StrCR;
                                continue;
                            // Column 17 holds the place geometry. Text longer than 200 characters
                            // is cut to its first 200 and marked with " ...", so a 1,000-character
                            // polygon takes up a line of 204 characters.
                            case (17):
                                // shortening of long texts
                                if (strTemp.Length > 200)
                                {
                                    strTemp = strTemp.Substring(0, 200) + " ...";
                                }
                                strDataSet += strTemp + StrCR;
                                continue;
                            // Place type works like the language column: the primary value comes
                            // first, followed by every item of listBoxInfoMorePlaceTypes, all on
                            // one line.
                            case (18):
                                strDataSet += strTemp;
                                foreach (string other_placetype in listBoxInfoMorePlaceTypes.Items)
                                {
                                    strDataSet += StrCommaBlank + other_placetype;
                                }
                                strDataSet += StrCR;
                                continue;
                            // Column 28, GP.Notes, is not added to strDataSet. It becomes
                            // reportLine, which the parameter window receives as a separate
                            // argument.
                            case (28):
                                // Administrative information
                                reportLine = strTemp + StrCR;
                                continue;
                            // Every other column, including the blank separator at index 14, adds
                            // its text followed by StrCR. A DBNull value gives an empty line, so
                            // later lines keep their positions.
                            default:
                                // standard behavior
                                strDataSet += strTemp + StrCR;
                                continue;
                        }
                    }
                    // The window is created and shown non-modally, so this method returns at once
                    // and the window stays open alongside the main window.
                    ShowNameParameters ShowParameters = new ShowNameParameters(StrParameterLabels, strDataSet, reportLine);
                    ShowParameters.Show();
                }
                else
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.StrShowParametersFailed);
                }
            }
            catch (Exception ex)
            {
                // An exception from the query or the formatting, for example from an unexpected
                // column count, ends up here and is reported through SetError.
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }


        /// <summary>
        /// sets the language given by m_CultureInfo and reinitializes the window
        /// </summary>
        private void SelectLanguage()
        {
            // get the chosen language
            CultureInfo ci = new CultureInfo(m_CultureInfo);
            // The UI culture chooses which resource strings Properties.Resources returns. The
            // specific culture made from the same name sets number and date formatting, e.g. "de"
            // becomes "de-DE".
            Thread.CurrentThread.CurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture =
              CultureInfo.CreateSpecificCulture(m_CultureInfo);
            // InitializeComponent reloads the XAML content, which resets the texts to their
            // defaults. That is why Localize and AssignToolTips must run after it and not before.
            InitializeComponent();
            Localize();
            AssignToolTips();
            // Forces a layout pass so that canvasGisEditor.ActualHeight and ActualWidth are
            // current when AdaptGisControlArea reads them at the end.
            windowGazetteer.UpdateLayout();
            // refresh GIS-Editor
            canvasGisEditor.Children.Remove(m_WpfControl);
            m_WpfControl = null;
            // The GIS control takes the culture name in its constructor, so the only way to change
            // its language is to build a new instance.
            m_WpfControl = new WpfSamplingPlotPage.WpfControl(m_CultureInfo);
            canvasGisEditor.Children.Add(m_WpfControl);
            // The new control starts without the size and mode settings, so they are applied again
            // for the current m_MenuMode.
            AdaptGisControlArea();
        }

        /// <summary>
        /// Sizes and switches the embedded GIS control based on m_MenuMode. Both branches read the
        /// canvas's ActualHeight and ActualWidth, so the canvas must have been laid out first.
        /// </summary>
        private void AdaptGisControlArea ()
        {
            try
            {
                // In menu mode the control is editable (ViewerMode false) and fills the canvas
                // exactly, with no offset.
                if (m_MenuMode)
                {
                    m_WpfControl.ViewerMode = false;
                    Thickness margin = new Thickness(0, 0, 0, 0);
                    m_WpfControl.Margin = margin;
                    m_WpfControl.Height = canvasGisEditor.ActualHeight;
                    m_WpfControl.Width = canvasGisEditor.ActualWidth;
                    m_WpfControl.ClipToBounds = true;
                }
                else
                {
                    m_WpfControl.ViewerMode = true;
                    // In viewer mode the negative margin moves the control's top-left corner 70
                    // units left and 75 units up from the canvas origin, which places that strip
                    // of the control outside the canvas.
                    Thickness margin = new Thickness(-70, -75, 0, 0);
                    m_WpfControl.Margin = margin;
                    // The added 75 and 70 cancel the offset, so the right and bottom edges still
                    // meet the canvas edges. For example, a 400 by 300 canvas gives a 470 by 375
                    // control that starts at (-70, -75).
                    m_WpfControl.Height = canvasGisEditor.ActualHeight + 75;
                    m_WpfControl.Width = canvasGisEditor.ActualWidth + 70;
                    m_WpfControl.ClipToBounds = true;
                }
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the edited name, language, place type and, where shown, the hierarchy list and
        /// notes back through the Update and Set methods, and then saves the project settings for
        /// the name. The IDs come from the two ID labels, which must already hold the current
        /// record.
        /// </summary>
        private void UpdateNameDataEntry()
        {
            try
            {
                // A null place ID label means no record is loaded. In that case nothing is written
                // and ErrNoPlaceNameSelected is reported.
                if (labelPlaceIDValue.Content != null)
                {
                    // The language code sent to the database is the DataContext of the selected
                    // ComboBoxItem, not its display text. With no selection the cast gives null,
                    // and the resulting exception is caught below.
                    ComboBoxItem itemLanguage = (ComboBoxItem)comboBoxInfoLanguage.SelectedItem;
                    string strLanguage = itemLanguage.DataContext.ToString();
                    UpdateNameEntry(textBoxNameValue.Text, strLanguage, labelNameIDValue.Content.ToString());

                    ComboBoxItem itemPlaceType = (ComboBoxItem)comboBoxInfoPlaceType.SelectedItem;
                    string strPlaceType = itemPlaceType.DataContext.ToString();
                    UpdatePlaceType(strPlaceType, labelPlaceIDValue.Content.ToString());

                    // The hierarchy list and both notes fields are written only while their text
                    // boxes are visible, so hidden fields are never written back with whatever
                    // text they currently hold.
                    if (textBoxHierarchyList.Visibility == Visibility.Visible)
                    {
                        SetHierarchyList(textBoxHierarchyList.Text, labelNameIDValue.Content.ToString());
                    }

                    if (textBoxNotesName.Visibility == Visibility.Visible)
                    {
                        SetNotesName(textBoxNotesName.Text, labelNameIDValue.Content.ToString());
                    }
                    if (textBoxNotesPlace.Visibility == Visibility.Visible)
                    {
                        SetNotesPlace(textBoxNotesPlace.Text, labelPlaceIDValue.Content.ToString());
                    }
                    // Project settings are saved last, after all field updates have been issued.
                    SaveProjectSettings(labelNameIDValue.Content.ToString());
                }
                else
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.ErrNoPlaceNameSelected);
                }
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Loads another name of the place that is already shown. The place ID label stays
        /// unchanged, while the name ID label and every name-specific list are refreshed for
        /// nameID.
        /// </summary>
        private void UpdateOtherNameDataEntry(string nameID)
        {
            // The label is set first, so later saves through UpdateNameDataEntry use this name ID.
            labelNameIDValue.Content = nameID;
            SearchSuperiorNamesList(nameID);
            SearchNotes(nameID, labelPlaceIDValue.Content.ToString());
            SearchAllProjectsOfName(nameID);
            // The list of other projects is loaded only for users with editor rights; for other
            // users it keeps its earlier contents.
            if (m_IsEditor)
            {
                SearchAllOtherProjects();
            }
            SearchLanguageCode(nameID);
            SearchGeoNameLanguages(nameID);
        }

        /// <summary>
        /// Colors the toolbar save button and the save menu item red to show unsaved changes.
        /// ResetButtonSavePlace clears this again.
        /// </summary>
        private void HighlightButtonSavePlace()
        {
            buttonSavePlace.Background = Brushes.Red;
            menuItemSave.Background = Brushes.Red;
        }

        private void ResetButtonSavePlace()
        {
            // Plain buttonAddName and menuItemDelete act as the reference for the default look, so
            // the save controls return to the background those two currently have.
            buttonSavePlace.Background = buttonAddName.Background;
            menuItemSave.Background = menuItemDelete.Background;
        }

        /// <summary>
        /// Replaces every MULTI geometry in m_GeoObjects with one object per part, numbered in the
        /// display text. Other objects, and objects without geometry data, are copied over
        /// unchanged.
        /// </summary>
        private void SplitMultiGeoObjectsToSingleObjects ()
        {
            List<WpfSamplingPlotPage.GeoObject> singleGeoObjects = new List<WpfSamplingPlotPage.GeoObject>();
            char[] charSeparatorsLvl1 = new char[] { '(', ')' };
            char[] charSeparatorsLvl2 = new char[] { ',', ' ' };
            foreach (WpfSamplingPlotPage.GeoObject geoObject in m_GeoObjects)
            {
                // The test ignores case, so "multipolygon" and "MULTIPOLYGON" are both split.
                if (geoObject.GeometryData != null && geoObject.GeometryData.ToUpper().StartsWith("MULTI"))
                {
                    // Splitting on both brackets with empty entries removed leaves the type name
                    // first, then coordinate lists with ", " gaps between them. For example
                    // "MULTIPOLYGON (((0 0, 1 0, 0 0)), ((5 5, 6 5, 5 5)))" gives ["MULTIPOLYGON
                    // ", "0 0, 1 0, 0 0", ", ", "5 5, 6 5, 5 5"].
                    string[] strGeocoords = geoObject.GeometryData.Split(charSeparatorsLvl1, StringSplitOptions.RemoveEmptyEntries);
                    int intCount = 0;
                    if (strGeocoords.Count() > 0)
                    {
                        // Dropping the first five characters, "MULTI", leaves the single-part
                        // type. "MULTIPOLYGON" becomes "POLYGON", and "MULTILINESTRING" becomes
                        // "LINESTRING"; the trim drops the blank SQL Server writes after the type.
                        string strGeoType = strGeocoords[0].Substring(5).Trim();
                        // The type entry is blanked after its name is taken, so the loop below
                        // does not treat it as a coordinate list.
                        strGeocoords[0] = String.Empty;
                        foreach (string strGeoCoord in strGeocoords)
                        {
                            // Trimming trailing commas and blanks reduces the ", " gap entries to
                            // empty strings, so only real coordinate lists are kept. In the
                            // example above two parts remain.
                            string strCoord = strGeoCoord.TrimEnd(charSeparatorsLvl2);
                            if (strCoord != string.Empty)
                            {
                                // intCount is increased before it is passed on, so the parts are
                                // numbered from 1, giving display texts such as "Lake (1)" and
                                // "Lake (2)".
                                singleGeoObjects.Add(SetSingleGeoObject(geoObject, strGeoType, strGeoCoord, ++intCount));
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    singleGeoObjects.Add(geoObject);
                }
            }
            // The new list replaces m_GeoObjects as a whole, so callers see the split objects in
            // their original order, with each part taking the place of its source object.
            m_GeoObjects = singleGeoObjects;
        }

        /// <summary>
        /// Turns every MULTI geometry into one GEOMETRYCOLLECTION built from its single parts,
        /// keeping one object per source entry. Non-MULTI objects are copied over unchanged.
        /// </summary>
        private void SplitMultiGeoObjectsToGeometryCollection()
        {
            List<WpfSamplingPlotPage.GeoObject> singleGeoObjects = new List<WpfSamplingPlotPage.GeoObject>();
            char[] charSeparatorsLvl1 = new char[] { '(', ')' };
            char[] charSeparatorsLvl2 = new char[] { ',', ' '};
            foreach (WpfSamplingPlotPage.GeoObject geoObject in m_GeoObjects)
            {
                if (geoObject.GeometryData != null && geoObject.GeometryData.ToUpper().StartsWith("MULTI"))
                {
                    string[] strGeocoords = geoObject.GeometryData.Split(charSeparatorsLvl1, StringSplitOptions.RemoveEmptyEntries);
                    if (strGeocoords.Count() > 0)
                    {
                        // Takes the single-part type in the same way as in
                        // SplitMultiGeoObjectsToSingleObjects, by dropping the five-character
                        // "MULTI" prefix and trimming.
                        string strGeoType = strGeocoords[0].Substring(5).Trim();
                        strGeocoords[0] = String.Empty;
                        string geocoords = string.Empty;
                        foreach (string strGeoCoord in strGeocoords)
                        {
                            string strCoord = strGeoCoord.TrimEnd(charSeparatorsLvl2);
                            if (strCoord != string.Empty)
                            {
                                // polygons need a double brackets
                                if (strGeoType == "POLYGON")
                                {
                                    // The bracket split removed the ring's own brackets, so a
                                    // polygon part needs two pairs to be valid WKT again, e.g.
                                    // "POLYGON((0 0, 1 0, 0 0)), ". Each part ends with ", " as a
                                    // separator.
                                    geocoords = geocoords + strGeoType + "((" + strCoord + ")), ";
                                }
                                else
                                {
                                    geocoords = geocoords + strGeoType + "(" + strCoord + "), ";
                                }
                            }
                        }
                        // Removes the last ", " separator and any other trailing commas or blanks,
                        // so the part list ends with its closing bracket.
                        geocoords = geocoords.TrimEnd(charSeparatorsLvl2);
                        // Count 0 keeps the display text unchanged, and the non-polygon branch
                        // wraps the list once, giving for example
                        // "GEOMETRYCOLLECTION(POLYGON((a)), POLYGON((b)))".
                        singleGeoObjects.Add(SetSingleGeoObject(geoObject, "GEOMETRYCOLLECTION", geocoords, 0));
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    singleGeoObjects.Add(geoObject);
                }
            }
            m_GeoObjects = singleGeoObjects;
        }

        /// <summary>
        /// Creates a new GeoObject with the identifier and every style property of geo, and with
        /// geometry data built from geoType and coords. Both split methods use it.
        /// </summary>
        private WpfSamplingPlotPage.GeoObject SetSingleGeoObject(WpfSamplingPlotPage.GeoObject geo, string geoType, string coords, int count)
        {
            WpfSamplingPlotPage.GeoObject geoNew = new WpfSamplingPlotPage.GeoObject();
            geoNew.Identifier = geo.Identifier;
            // Count 0 means no numbering. Any other count is added in brackets, e.g. "Lake" with
            // count 3 becomes "Lake (3)".
            if (count == 0)
            {
                geoNew.DisplayText = geo.DisplayText;
            }
            else
            {
                geoNew.DisplayText = String.Format("{0} ({1})", geo.DisplayText, count);
            }
            geoNew.FillBrush = geo.FillBrush;
            geoNew.FillTransparency = geo.FillTransparency;
            geoNew.StrokeBrush = geo.StrokeBrush;
            geoNew.StrokeThickness = geo.StrokeThickness;
            geoNew.StrokeTransparency = geo.StrokeTransparency;
            geoNew.PointType = geo.PointType;
            geoNew.PointSymbolSize = geo.PointSymbolSize;
            // The type comparison ignores case. Only POLYGON gets double brackets; LINESTRING,
            // POINT and GEOMETRYCOLLECTION get single brackets around coords.
            if (geoType.ToUpper() == "POLYGON")
            {
                geoNew.GeometryData = String.Format("{0}(({1}))", geoType, coords);
            }
            else
            { 
                geoNew.GeometryData = String.Format("{0}({1})", geoType, coords);
            }
            return geoNew;
        }

        /// <summary>
        /// replaces all texts with the texts in the actual selected language
        /// </summary>
        private void Localize()
        {
            // Menu
            menuItemConnection.Header = DiversityGazetteer.Properties.Resources.MenuConnection;
            // Each Resources property is looked up in the thread's current UI culture, so this
            // method shows the language set by SelectLanguage only when called after the culture
            // change.
            subMenuItemConnection.Header = DiversityGazetteer.Properties.Resources.MenuConnectionSubDatabase;
            subMenuItemModuleConnections.Header = DiversityGazetteer.Properties.Resources.MenuConnectionSubModuleConnections;
            subMenuItemTransferPreviousSettings.Header = DiversityGazetteer.Properties.Resources.MenuConnectionSubTransferPreviousSettings;
            subMenuItemQuit.Header = DiversityGazetteer.Properties.Resources.MenuConnectionSubQuit;

            menuItemData.Header = DiversityGazetteer.Properties.Resources.MenuData;
            subMenuItemImport.Header = DiversityGazetteer.Properties.Resources.MenuImport;
            subSubMenuItemImportWizard.Header = DiversityGazetteer.Properties.Resources.MenuImportWizard;
            subMenuItemBackupDatabase.Header = DiversityGazetteer.Properties.Resources.MenuConnectionBackupDatabase;
            subSubSubMenuItemImportGazetteerData.Header = DiversityGazetteer.Properties.Resources.MenuGazetteerData;

            menuItemAdministration.Header = DiversityGazetteer.Properties.Resources.MenuAdministration;
            subMenuItemUsersAndProjects.Header = DiversityGazetteer.Properties.Resources.MenuAdministrationSubUsersAndProjects;
            subMenuItemRenameDatabase.Header = DiversityGazetteer.Properties.Resources.MenuConnectionRenameDatabase;
            subMenuItemSetBaseURL.Header = DiversityGazetteer.Properties.Resources.MenuConnectionSetBaseURL;
            subMenuItemUpdateHierarchyCache.Header = DiversityGazetteer.Properties.Resources.MenuAdministrationSubUpdateHierarchyCache;
            subMenuItemDocumentation.Header = DiversityGazetteer.Properties.Resources.MenuAdministrationSubDocumentation;

            menuItemHelp.Header = DiversityGazetteer.Properties.Resources.MenuHelp;
            subMenuItemManual.Header = DiversityGazetteer.Properties.Resources.MenuHelpManual;
            subMenuItemFeedback.Header = DiversityGazetteer.Properties.Resources.MenuHelpFeedback;
            subMenuItemFeedbackHistory.Header = DiversityGazetteer.Properties.Resources.MenuHelpFeedbackHistory;
            subMenuItemInfo.Header = DiversityGazetteer.Properties.Resources.MenuHelpInfo;
            subMenuItemWebsites.Header = DiversityGazetteer.Properties.Resources.MenuHelpWebSites;
            subSubMenuItemDownloadApplications.Header = DiversityGazetteer.Properties.Resources.MenuDownloadApplications;
            subSubMenuItemInformationModels.Header = DiversityGazetteer.Properties.Resources.MenuInformationModels;
            // Query Results
            groupboxResults.Header = DiversityGazetteer.Properties.Resources.LabelResults;
            // query conditions
            groupboxQueryConditions.Header = DiversityGazetteer.Properties.Resources.GroupboxQueryConditions;
            labelSearch.Content = DiversityGazetteer.Properties.Resources.LabelName;
            labelLon.Content = DiversityGazetteer.Properties.Resources.LabelLon;
            labelLat.Content = DiversityGazetteer.Properties.Resources.LabelLat;
            labelDistance.Content = DiversityGazetteer.Properties.Resources.LabelDistance;
            labelPlace.Content = DiversityGazetteer.Properties.Resources.LabelPlace;
            labelProject.Content = DiversityGazetteer.Properties.Resources.LabelProject;
            labelLanguage.Content = DiversityGazetteer.Properties.Resources.LabelLanguage;
            labelQueryPlaceID.Content = DiversityGazetteer.Properties.Resources.LabelPlaceID;
            labelQueryNameID.Content = DiversityGazetteer.Properties.Resources.LabelNameID;
            // query Options
            groupBoxSaveOptions.Header = DiversityGazetteer.Properties.Resources.GroupBoxSaveOptions;
            labelMultiObjects.Content = DiversityGazetteer.Properties.Resources.LabelSaveMultiObjects;
            radioButtonMultiObject.Content = DiversityGazetteer.Properties.Resources.RadioButtonMultiObjectContent;
            radioButtonSingleObjects.Content = DiversityGazetteer.Properties.Resources.RadioButtonSingleObjectsContent;
            radioButtonGeometryCollection.Content = DiversityGazetteer.Properties.Resources.RadioButtonGeometryCollectionContent;
            checkBoxIncremental.Content = DiversityGazetteer.Properties.Resources.CheckBoxIncrementalContent;
            // Entry Fields
            labelNameID.Content = DiversityGazetteer.Properties.Resources.LabelInfoNameID;
            labelName.Content = DiversityGazetteer.Properties.Resources.LabelInfoName;
            labelPlaceID.Content = DiversityGazetteer.Properties.Resources.LabelInfoPlaceID;
            labelPlaceType.Content = DiversityGazetteer.Properties.Resources.LabelInfoPlace;
            labelInfoLanguage.Content = DiversityGazetteer.Properties.Resources.LabelInfoLanguage;
            labelCoordinates.Content = DiversityGazetteer.Properties.Resources.LabelInfoCoordinates;
            labelNameAliases.Content = DiversityGazetteer.Properties.Resources.LabelInfoNameAliases;
            labelHierarchy.Content = DiversityGazetteer.Properties.Resources.LabelInfoHierarchy;
            labelProjects.Content = DiversityGazetteer.Properties.Resources.LabelInfoProjects;
            labelOtherProjects.Content = DiversityGazetteer.Properties.Resources.LabelInfoOtherProjects;
            labelNotes.Content = DiversityGazetteer.Properties.Resources.LabelInfoNotes;
        }

        /// <summary>
        /// fills the language specific ToolTips onto the objects
        /// </summary>
        private void AssignToolTips()
        {
            // Every tooltip text goes through SetToolTip, which turns the escaped line breaks in
            // the resource text into real ones.
            menuItemConnect.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemConnect);
            menuItemSave.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemSave);
            menuItemQueryOptions.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemQueryOptions);
            menuItemLanguage.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemLanguage);
            menuItemDelete.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemDelete);
            menuItemNew.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemNew);

            listBoxResults.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttListBoxResults);
            buttonNext.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonNext);
            buttonLast.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonLast);
            buttonSearch.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonSearch);
            buttonMore.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonMore);
            buttonClear.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonClear);
            buttonEditor.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonEditor);

            // All nine condition combo boxes share the same ttComboBoxCondition text, so changing
            // that resource changes all of their tooltips.
            comboBoxCondSearch.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondLon.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondLat.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondDistance.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondPlace.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondProject.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondLanguage.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondQueryPlaceID.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);
            comboBoxCondQueryNameID.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxCondition);

            textBoxSearch.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxSearch);
            textBoxLon.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxLon);
            textBoxLat.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxLat);
            textBoxDist.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxDist);
            textBoxQueryPlaceID.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxQueryPlaceID);
            textBoxQueryNameID.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxQueryNameID);

            // The query place box and the info place type box share one tooltip text, as do the
            // two language boxes below.
            comboBoxPlace.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxPlace);
            comboBoxInfoPlaceType.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxPlace);
            comboBoxProject.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxProject);
            comboBoxLanguage.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxLanguage);
            comboBoxInfoLanguage.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttComboBoxLanguage);

            radioButtonMultiObject.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttRadioButtonMultiObject);
            radioButtonSingleObjects.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttRadioButtonSingleObjects);
            radioButtonGeometryCollection.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttRadioButtonGeometryCollection);
            checkBoxIncremental.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttCheckBoxIncremental);

            buttonAddName.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonAddName);
            buttonSetParent.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonSetParent);
            buttonRemoveParent.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonRemoveParent);
            buttonShowNameParameters.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonShowNameParameters);

            listBoxNameAliases.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttListBoxNameAliases);
            listBoxProjects.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttListBoxProjects);
            listBoxOtherProjects.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttListBoxOtherProjects);
            buttonAddProject.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonAddProject);
            buttonRemoveProject.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttButtonRemoveProject);
            textBoxNameValue.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxNameValue);

            textBoxHierarchyList.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxHierarchyList);
            listBoxHierarchy.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxHierarchy);
            listBoxHierarchyBelow.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxLowerHierarchy);
            textBoxNotesName.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxNotesName);
            textBoxNotesPlace.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttTextBoxNotesPlace);
        }

        /// <summary>
        /// Builds a tooltip from a resource string. It is internal, so code in the same assembly
        /// can reuse it. A null text throws here because Replace is called on it.
        /// </summary>
        internal ToolTip SetToolTip(string text)
        {
            // The literal four-character sequence backslash-r-backslash-n stored in the resource
            // text is replaced by StrCR, which produces real line breaks inside the tooltip.
            text = text.Replace("\\r\\n", StrCR);
            return new ToolTip { Content = text };
        }

        /// <summary>
        /// Gives each window element the help file StrHelpfileDiversityGazetteer and a keyword, so
        /// help can be looked up for the region the element belongs to. m_WpfControl must exist
        /// before this runs.
        /// </summary>
        public void SetHelpKeywords()
        {
            // The GIS control gets its own keyword. Because SelectLanguage replaces m_WpfControl,
            // the new instance has no keyword until this method runs again.
            this.SetHelpGazetteer(windowGazetteer, "Gazetteer");
            this.SetHelpGazetteer(m_WpfControl, "GisEditor");
            // Menus
            this.SetHelpGazetteer(toolBarMenu, "Menu");
            this.SetHelpGazetteer(menuMenu, "Menu");
            this.SetHelpGazetteer(menuItemConnection, "DatabaseAccess");
            this.SetHelpGazetteer(subMenuItemConnection, "DatabaseAccess");
            this.SetHelpGazetteer(subMenuItemModuleConnections, "Connections");
            this.SetHelpGazetteer(subMenuItemTransferPreviousSettings, "Menu");
            this.SetHelpGazetteer(subMenuItemQuit, "Menu");
            this.SetHelpGazetteer(menuItemAdministration, "UserAdministration");
            this.SetHelpGazetteer(subMenuItemUsersAndProjects, "UserAdministration");
            this.SetHelpGazetteer(menuItemHelp, "Menu");
            this.SetHelpGazetteer(subMenuItemManual, "UserAdministration");
            this.SetHelpGazetteer(subMenuItemFeedback, "Feedback");
            this.SetHelpGazetteer(subMenuItemFeedbackHistory, "Feedback");
            this.SetHelpGazetteer(subMenuItemInfo, "Version");
            this.SetHelpGazetteer(subMenuItemWebsites, "Menu");
            this.SetHelpGazetteer(subSubMenuItemDownloadApplications, "Menu");
            this.SetHelpGazetteer(subSubMenuItemInformationModels, "Menu");
            // Bereiche
            this.SetHelpGazetteer(gridGazetteer, "Gazetteer");
            this.SetHelpGazetteer(gridLeft, "Gazetteer");
            this.SetHelpGazetteer(gridSplitterLeft1, "Gazetteer");
            this.SetHelpGazetteer(gridSplitterLeft2, "Gazetteer");
            // Toolbar und Menu Buttons
            this.SetHelpGazetteer(toolBarButtons, "Toolbar");
            this.SetHelpGazetteer(menuButtons, "Toolbar");
            this.SetHelpGazetteer(menuItemConnect, "DatabaseAccess");
            this.SetHelpGazetteer(menuItemSave, "Toolbar");
            this.SetHelpGazetteer(menuItemDelete, "Toolbar");
            this.SetHelpGazetteer(menuItemNew, "Toolbar");
            this.SetHelpGazetteer(menuItemQueryOptions, "Query");
            // Query Results
            this.SetHelpGazetteer(groupboxResults, "QueryResults");
            this.SetHelpGazetteer(gridQueryResults, "QueryResults");
            this.SetHelpGazetteer(listBoxResults, "QueryResults");
            this.SetHelpGazetteer(buttonLast, "QueryResults");
            this.SetHelpGazetteer(buttonNext, "QueryResults");
            this.SetHelpGazetteer(buttonSearch, "QueryResults");
            this.SetHelpGazetteer(buttonMore, "QueryResults");
            this.SetHelpGazetteer(buttonClear, "QueryResults");
            this.SetHelpGazetteer(buttonEditor, "QueryResults");
            // Query Conditions
            this.SetHelpGazetteer(groupboxQueryConditions, "QueryResults");
            this.SetHelpGazetteer(scrollViewerQueryConditions, "Query");
            this.SetHelpGazetteer(stackPanelQueryOptions, "Query");
            this.SetHelpGazetteer(gridQuerySearch, "Query");
            this.SetHelpGazetteer(labelSearch, "Query");
            this.SetHelpGazetteer(comboBoxCondSearch, "Query");
            this.SetHelpGazetteer(labelCondSearch, "Query");
            this.SetHelpGazetteer(textBoxSearch, "Query");
            this.SetHelpGazetteer(gridQueryCoords, "Query");
            this.SetHelpGazetteer(labelLon, "Query");
            this.SetHelpGazetteer(comboBoxCondLon, "Query");
            this.SetHelpGazetteer(labelCondLon, "Query");
            this.SetHelpGazetteer(textBoxLon, "Query");
            this.SetHelpGazetteer(labelLat, "Query");
            this.SetHelpGazetteer(comboBoxCondLat, "Query");
            this.SetHelpGazetteer(labelCondLat, "Query");
            this.SetHelpGazetteer(textBoxLat, "Query");
            this.SetHelpGazetteer(labelDistance, "Query");
            this.SetHelpGazetteer(comboBoxCondDistance, "Query");
            this.SetHelpGazetteer(labelCondDistance, "Query");
            this.SetHelpGazetteer(textBoxDist, "Query");
            this.SetHelpGazetteer(gridQueryPlace, "Query");
            this.SetHelpGazetteer(labelPlace, "Query");
            this.SetHelpGazetteer(comboBoxCondPlace, "Query");
            this.SetHelpGazetteer(labelCondPlace, "Query");
            this.SetHelpGazetteer(comboBoxPlace, "Query");
            this.SetHelpGazetteer(gridQueryProject, "Query");
            this.SetHelpGazetteer(labelProject, "Query");
            this.SetHelpGazetteer(comboBoxCondProject, "Query");
            this.SetHelpGazetteer(labelCondProject, "Query");
            this.SetHelpGazetteer(comboBoxProject, "Query");
            this.SetHelpGazetteer(gridQueryLanguage, "Query");
            this.SetHelpGazetteer(labelLanguage, "Query");
            this.SetHelpGazetteer(comboBoxCondLanguage, "Query");
            this.SetHelpGazetteer(labelCondLanguage, "Query");
            this.SetHelpGazetteer(comboBoxLanguage, "Query");
            this.SetHelpGazetteer(labelQueryPlaceID, "Query");
            this.SetHelpGazetteer(comboBoxCondQueryPlaceID, "Query");
            this.SetHelpGazetteer(labelCondQueryPlaceID, "Query");
            this.SetHelpGazetteer(textBoxQueryPlaceID, "Query");
            this.SetHelpGazetteer(labelQueryNameID, "Query");
            this.SetHelpGazetteer(comboBoxCondQueryNameID, "Query");
            this.SetHelpGazetteer(labelCondQueryNameID, "Query");
            this.SetHelpGazetteer(textBoxQueryNameID, "Query");
            // Bereich links/rechts
            this.SetHelpGazetteer(gridSplitterCol1, "Gazetteer");
            this.SetHelpGazetteer(gridRight, "Gazetteer");
            // GIS-Editor
            this.SetHelpGazetteer(gridGisEditor, "GisEditor");
            this.SetHelpGazetteer(canvasGisEditor, "GisEditor");
            //Show Places / Info
            this.SetHelpGazetteer(stackPanelInformation, "ShowPlaces");
            this.SetHelpGazetteer(labelNameID, "ShowPlaces");
            this.SetHelpGazetteer(labelNameIDValue, "ShowPlaces");
            this.SetHelpGazetteer(labelName, "ShowPlaces");
            this.SetHelpGazetteer(textBoxNameValue, "ShowPlaces");
            this.SetHelpGazetteer(labelPlaceID, "ShowPlaces");
            this.SetHelpGazetteer(labelPlaceIDValue, "ShowPlaces");
            this.SetHelpGazetteer(labelPlaceType, "ShowPlaces");
            this.SetHelpGazetteer(labelCoordinates, "ShowPlaces");
            this.SetHelpGazetteer(labelCoordinatesValue, "ShowPlaces");
            this.SetHelpGazetteer(buttonDeletePlace, "ShowPlaces");
            // textBoxNameValue was already given the same keyword a few lines above, so this call
            // writes the same value again.
            this.SetHelpGazetteer(textBoxNameValue, "ShowPlaces");
            // Save Options
            this.SetHelpGazetteer(groupBoxSaveOptions, "AddPlaces");
            this.SetHelpGazetteer(radioButtonMultiObject, "AddPlaces");
            this.SetHelpGazetteer(radioButtonSingleObjects, "AddPlaces");
            this.SetHelpGazetteer(radioButtonGeometryCollection, "AddPlaces");
            this.SetHelpGazetteer(checkBoxIncremental, "AddPlaces");
            this.SetHelpGazetteer(labelMultiObjects, "AddPlaces");
            this.SetHelpGazetteer(labelSaveInfo, "AddPlaces");
        }

        /// <summary>
        /// Stores on d both the help file name and the keyword through HelpProvider.Help, so every
        /// element registered here points to the same help file.
        /// </summary>
        public void SetHelpGazetteer(DependencyObject d, string keyword)
        {
            HelpProvider.Help.SetFilename(d, this.StrHelpfileDiversityGazetteer);
            HelpProvider.Help.SetKeyword(d, keyword);
        }
    }
}
