/*
 * Loads place-name records from the gazetteer database into this window's WPF controls and writes
 * the user's edits back. A query result becomes a list of GazetteerItem entries whose first entry
 * is a placeholder header, and selecting an entry fills the detail panels through a chain of
 * lookup methods and draws its geometry on the map control. Edits such as adding a name, choosing
 * the preferred name, setting or removing a superior place and assigning projects are sent through
 * m_DatabaseQuery, often after a confirmation from SetRequest. Every query overwrites the shared
 * m_DataSet field, and paging state is kept in fields that ResetQueryTop resets and
 * ProcessQueryResults advances. Exceptions are mostly caught and passed to SetError rather than
 * thrown.
 */
using DiversityWorkbench;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WpfSamplingPlotPage;

namespace DiversityGazetteer
{
    public partial class Gazetteer : Window
    {

        #region Setting the values

        /// <summary>
        /// Inserts a GeoName row for the place and returns the new NameID, which it reads back
        /// through SCOPE_IDENTITY. If a project is selected, it also links the new name to that
        /// project in GeoProject. Returns -1 when the name or language is missing, when no table
        /// comes back, or on any exception.
        /// </summary>
        private int SetupAddNameQuery(string placeName, string placeId)
        {
            // Only the empty string is checked here. A null name makes the Replace call below
            // throw, and the catch then returns -1.
            if (placeName == string.Empty)
            {
                SetError(null, Properties.Resources.ErrMissingPlaceName);
                return -1;
            }

            // Each array holds a column name and its value. The value slot is filled in just
            // before the array is handed to a query object.
            string[] strPlaceIdAssignment = { "PlaceID", String.Empty };
            string[] strNameAssignment = { "Name", String.Empty };
            string[] strNameIdAssignment = { "NameID", String.Empty };
            string[] strLanguageCodeAssignment = { "LanguageCode", String.Empty };
            string[] strProjectIdAssignment = { "ProjectID", String.Empty };

            try
            {
                // The shared query list is cleared first so that queries left from an earlier call
                // are not sent again in this batch.
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query q = new DiversityDatabaseQuery.Query();
                q.InsertIntoAddTable = "GeoName";
                strPlaceIdAssignment[1] = placeId;      //Insert value for placeId as given in the parameter
                q.InsertIntoAddAssignment = strPlaceIdAssignment;
                // Any apostrophe ends the literal and is spliced back in with char(39). For
                // example, O'Hara becomes N'O' + char(39) + 'Hara'.
                strNameAssignment[1] = string.Format("N'{0}'", placeName.Replace("'", "' + char(39) + '")); //Format placeName
                q.InsertIntoAddAssignment = strNameAssignment;   //Insert value for placeName as given in the parameter
                // The language code is the DataContext of the selected combo item, and an empty
                // code means no language was chosen. This check runs before anything is sent, so a
                // missing language writes no row.
                string strLanguageValue = (string)(comboBoxInfoLanguage.SelectedItem as ComboBoxItem).DataContext;
                if (strLanguageValue == string.Empty)
                {
                    SetError(null, Properties.Resources.ErrMissingLanguage);
                    return -1;
                }
                strLanguageCodeAssignment[1] = string.Format("'{0}'", strLanguageValue); //Add LanguageCode
                q.InsertIntoAddAssignment = strLanguageCodeAssignment;

                m_DatabaseQuery.m_Queries.Add(q);
                // The SCOPE_IDENTITY select is queued in the same batch as the insert so that it
                // returns the identity that insert generated. Its value is then read from the
                // first row and first column of the first table.
                DiversityDatabaseQuery.Query qScopeIdentity = new DiversityDatabaseQuery.Query();
                qScopeIdentity.SelectAddOption = "SCOPE_IDENTITY() AS [SCOPE_IDENTITY]";
                m_DatabaseQuery.m_Queries.Add(qScopeIdentity);
                m_DataSet = m_DatabaseQuery.Query();

                // Only the table count is checked here. A table with no rows makes Rows[0] throw,
                // and the catch returns -1.
                if (m_DataSet.Tables.Count <= 0)
                {
                    return -1;
                }

                int nameId = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0]);

                // Write ProjectID to DB
                string strProjectValue = (string)(comboBoxProject.SelectedItem as ComboBoxItem).DataContext;
                // With no project selected, the name is saved without a project link and its id is
                // still returned.
                if (strProjectValue == string.Empty)
                {
                    return nameId;
                }

                // The list is cleared again so that the GeoName insert is not repeated together
                // with the project link.
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query query = new DiversityDatabaseQuery.Query();
                query.InsertIntoAddTable = "GeoProject";
                // The NameID just obtained is the key that connects the new name to the selected
                // project.
                strNameIdAssignment[1] = nameId.ToString();
                query.InsertIntoAddAssignment = strNameIdAssignment;
                strProjectIdAssignment[1] = strProjectValue;
                query.InsertIntoAddAssignment = strProjectIdAssignment;

                m_DatabaseQuery.m_Queries.Add(query);
                // The result of the project insert is not examined. Once no exception is thrown,
                // the new name id is returned.
                m_DataSet = m_DatabaseQuery.Query();

                return nameId;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Reads the preferred NameID of the place, then fills the alias list with every name of
        /// the place and marks the preferred one in red.
        /// </summary>
        private void SearchAllNamesOfPlace(string placeID)
        {
            m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryGetPreferredNameId, placeID));
            // The field is reset first so that a preferred id left from a previously shown place
            // cannot highlight anything.
            m_PreferredNameID = -1;
            // The preferred id is taken only when exactly one row comes back and its value is not
            // empty. Zero rows, several rows or a DBNull value leave it at -1.
            if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count == 1)
            {
                foreach (DataRow row in m_DataSet.Tables[0].Rows)
                {
                    if (row[0].ToString() != string.Empty)
                    {
                        m_PreferredNameID = (int)row[0];
                    }
                }
            }

            // The alias panel appears only when the place has more than one name. With a single
            // name the panel is collapsed, and the list itself is not cleared.
            m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryOtherNamesOfPlace, placeID));
            if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 1)
            {
                stackPanelOtherNames.Visibility = Visibility.Visible;
                listBoxNameAliases.Items.Clear();
                foreach (DataRow row in m_DataSet.Tables[0].Rows)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = (string)row[0];
                    // The item's DataContext keeps the NameID, while its visible content is the
                    // name text.
                    item.DataContext = (int)row[1];
                    if ((int)row[1] == m_PreferredNameID)
                    {
                        item.Foreground = Brushes.Red;
                    }
                    listBoxNameAliases.Items.Add(item);
                }
            }
            else
            {
                stackPanelOtherNames.Visibility = Visibility.Collapsed;
                return;
            }
        }

        /// <summary>
        /// Sets the preferred name of the given place directly, without asking for confirmation and
        /// without refreshing the alias list.
        /// </summary>
        private void SetNameAsPreferred(int nameId, int placeId)
        {
            try
            {
                String setPreferredName = string.Format(StrQuerySetPreferredNameId, nameId, placeId);
                m_DataSet = m_DatabaseQuery.Query(setPreferredName);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation with the name, then sets the preferred name of the place currently
        /// shown and reloads the alias list.
        /// </summary>
        private void SetNameAsPreferred(int nameId, string name)
        {
            try
            {
                String strSetPreferredName = Properties.Resources.StrSetPreferredName;
                if (!SetRequest(string.Format(strSetPreferredName, name)))
                {
                    return;
                }
                // The place id comes from the place id label. An empty or non-numeric label makes
                // Convert throw, and the catch reports the error.
                int placeId = Convert.ToInt32(labelPlaceIDValue.Content as string);
                String setPreferredName = string.Format(StrQuerySetPreferredNameId, nameId, placeId);
                m_DataSet = m_DatabaseQuery.Query(setPreferredName);
                // The reload moves the red highlight to the newly preferred name.
                SearchAllNamesOfPlace(placeId.ToString());
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the place's current superior place, confirms the change with a prompt whose text
        /// depends on whether one is already set, and then writes superiorPlaceId as the new
        /// superior.
        /// </summary>
        private void SetSuperiorPlace(string placeID, string superiorPlaceName, int superiorPlaceId)
        {
            try
            {
                string getSuperiorPlaceId = string.Format(StrQueryGetSuperiorPlaceId, placeID);
                m_DataSet = m_DatabaseQuery.Query(getSuperiorPlaceId);
                // When the lookup returns no table or no row, the method returns silently and
                // shows no prompt.
                if (m_DataSet.Tables.Count <= 0 || m_DataSet.Tables[0].Rows.Count <= 0)
                {
                    return;
                }

                string setSuperiorPlaceText = string.Empty;
                // A DBNull superior selects the "set" message, which names the new superior place
                // and the current place. Otherwise the "change" message also includes the id of
                // the existing superior.
                if (Convert.IsDBNull(m_DataSet.Tables[0].Rows[0][0])) //no superior place set yet
                {
                    setSuperiorPlaceText = string.Format(Properties.Resources.StrSetSuperiorPlace, superiorPlaceName, textBoxNameValue.Text);
                }
                else                    // superior place already set.
                {
                    int actualSuperiorPlaceId = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0]);
                    setSuperiorPlaceText = string.Format(Properties.Resources.StrChangeSuperiorPlace, superiorPlaceName, textBoxNameValue.Text, actualSuperiorPlaceId);
                }

                if (!SetRequest(setSuperiorPlaceText))
                {
                    return;
                }

                // The superior id fills the first placeholder of StrQuerySetSuperiorPlaceId and
                // the place id the second. RemoveSuperiorPlace uses the same order.
                m_DataSet = m_DatabaseQuery.Query(string.Format(StrQuerySetSuperiorPlaceId, superiorPlaceId, placeID));
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the superior place of the given place after confirmation, and reports an error
        /// when no superior place is set.
        /// </summary>
        private void RemoveSuperiorPlace(string placeID)
        {
            try
            {
                string getSuperiorPlaceId = string.Format(StrQueryGetSuperiorPlaceId, placeID);
                m_DataSet = m_DatabaseQuery.Query(getSuperiorPlaceId);

                if (m_DataSet.Tables.Count <= 0 || m_DataSet.Tables[0].Rows.Count <= 0)
                {
                    return;
                }

                string removeSuperiorPlaceText = string.Empty;
                // With nothing to remove, the user gets a message through SetError and no
                // confirmation is asked.
                if (Convert.IsDBNull(m_DataSet.Tables[0].Rows[0][0])) // no superiorplace set
                {
                    SetError(null, string.Format(Properties.Resources.StrNoSuperiorPlace, textBoxNameValue.Text));
                    return;
                }

                removeSuperiorPlaceText = string.Format(Properties.Resources.StrRemoveSuperiorPlace, textBoxNameValue.Text);

                if (!SetRequest(removeSuperiorPlaceText))
                {
                    return;
                }

                // The text NULL goes into the superior-id slot of the same template, so the stored
                // reference is set to NULL.
                m_DataSet = m_DatabaseQuery.Query(string.Format(StrQuerySetSuperiorPlaceId, "NULL", placeID));
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Lists the projects linked to the name, restricted to projects the current database login
        /// belongs to through USER_NAME(). It also fills m_ProjectsList with their names for
        /// SearchAllOtherProjects, and resizes the information row to fit.
        /// </summary>
        private void SearchAllProjectsOfName(string nameID)
        {
            String StrQueryGetProjectsOfName = "SELECT P.Project, P.ProjectID FROM ProjectProxy P INNER JOIN ProjectUser PU ON P.ProjectID = PU.ProjectID INNER JOIN GeoProject GP ON P.ProjectID = GP.ProjectID "
              + "WHERE (GP.NameID = {0} AND PU.LoginName = USER_NAME())";
            m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryGetProjectsOfName, nameID));
            // With no table the projects panel is hidden and m_ProjectsList keeps its old
            // contents.
            if (m_DataSet.Tables.Count <= 0)
            {
                stackPanelProjects.Visibility = Visibility.Collapsed;
                return;
            }
            stackPanelProjects.Visibility = Visibility.Visible;
            // Editors always get an enabled list, even an empty one, so that projects can be moved
            // into it. Non-editors with no projects see the panel collapsed. Non-editors with
            // projects get a read-only list sized to its rows.
            if (m_IsEditor)
            {
                listBoxProjects.IsEnabled = true;
            }
            else if (m_DataSet.Tables[0].Rows.Count == 0)
            {
                stackPanelProjects.Visibility = Visibility.Collapsed;
            }
            else
            {
                listBoxProjects.IsEnabled = false;
                // The list grows by FontSize + 1 per row beyond the first. For example, with
                // MinHeight 20, FontSize 12 and 3 rows the height is 20 + 13 * 2 = 46.
                listBoxProjects.Height = listBoxProjects.MinHeight + (listBoxProjects.FontSize + 1) * (m_DataSet.Tables[0].Rows.Count - 1);
            }
            listBoxProjects.Items.Clear();
            // m_ProjectsList holds project names as plain strings and is rebuilt in step with the
            // list box.
            m_ProjectsList.Clear();
            foreach (DataRow row in m_DataSet.Tables[0].Rows)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = (string)row[0];
                item.DataContext = (int)row[1];
                listBoxProjects.Items.Add(item);
                m_ProjectsList.Add(item.Content.ToString());
            }
            // UpdateLayout forces a layout pass so that ActualHeight below reflects the items just
            // added.
            this.UpdateLayout();
            // A measured panel sets the row to its height plus 17, capped at 317. For example, 200
            // gives 217 and 350 gives 317. An unmeasured panel with height 0 falls back to the
            // other-projects list height plus 37.
            if (stackPanelInformation.ActualHeight > 0)
            {
                if (stackPanelInformation.ActualHeight > 300)
                {
                    rowInformation.Height = new GridLength(317);
                }
                else
                {
                    rowInformation.Height = new GridLength(stackPanelInformation.ActualHeight + 17);
                }
            }
            else
            {
                rowInformation.Height = new GridLength(listBoxOtherProjects.Height + 37);
            }
        }

        /// <summary>
        /// For editors, fills the list of available projects with the current user's projects that
        /// are not yet assigned to the shown name. For other users it does nothing.
        /// </summary>
        private void SearchAllOtherProjects()
        {
            //ONLY for editors:
            if (m_IsEditor)
            {
                //get a list of all projects of the current user
                string StrQueryGetOtherProjects = "SELECT ProjectProxy.Project, ProjectProxy.ProjectID FROM ProjectProxy, ProjectUser " +
                    "WHERE ProjectProxy.ProjectID = ProjectUser.ProjectID AND ProjectUser.LoginName = USER_NAME()";

                // This uses the same login filter as the assigned-project query but without the
                // GeoProject join, so it returns every project of the user.
                m_DataSet = m_DatabaseQuery.Query(StrQueryGetOtherProjects);

                if (m_DataSet.Tables.Count <= 0)
                {
                    stackPanelOtherProjects.Visibility = Visibility.Collapsed;
                    stackPanelAssignProjects.Visibility = Visibility.Collapsed;
                    return;
                }

                // This also shows the assigned-projects panel again, even when it was collapsed
                // earlier.
                stackPanelOtherProjects.Visibility = Visibility.Visible;
                stackPanelAssignProjects.Visibility = Visibility.Visible;
                stackPanelProjects.Visibility = Visibility.Visible;
                listBoxOtherProjects.Items.Clear();

                // Projects are matched by name text against m_ProjectsList, so this must run after
                // SearchAllProjectsOfName has filled that list. When called from ClearNameInfo the
                // list is empty and every project is offered. Two projects with the same name
                // count as one.
                foreach (DataRow row in m_DataSet.Tables[0].Rows)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = (string)row[0];
                    item.DataContext = (int)row[1];

                    //only add projects that are not in the project list yet.
                    if (!(m_ProjectsList.Contains(item.Content.ToString())))
                    {
                        listBoxOtherProjects.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the stored language code of the name and selects it in the language combo box. A
        /// result with no rows makes Rows[0] throw, and the error goes to SetError.
        /// </summary>
        private void SearchLanguageCode(string nameID)
        {
            try
            {
                m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryGetLanguageCode, nameID));
                string langCode = m_DataSet.Tables[0].Rows[0][0].ToString();
                // A code that matches no combo item leaves the current selection unchanged.
                SetSelectedItem(comboBoxInfoLanguage, langCode);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Lists the additional languages of a name, but only when m_DatabaseVersion is greater
        /// than 10021. Otherwise the list is not even cleared and keeps its previous contents.
        /// </summary>
        private void SearchGeoNameLanguages(string nameID)
        {
            try
            {
                if (m_DatabaseVersion > 10021)
                {
                    listBoxInfoMoreLanguages.Items.Clear();
                    m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryGetGeoNameLanguages, nameID));
                    // Tables[0] is read without checking that it exists. A missing table throws,
                    // and the catch reports it.
                    if (m_DataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int iLanguage = 0; iLanguage < m_DataSet.Tables[0].Rows.Count; iLanguage++)
                        {
                            listBoxInfoMoreLanguages.Items.Add(m_DataSet.Tables[0].Rows[iLanguage][0].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Lists the additional place types of a place, under the same m_DatabaseVersion &gt; 10021
        /// condition. Below that version the list keeps its previous contents.
        /// </summary>
        private void SearchGeoPlaceTypes(string placeID)
        {
            try
            {
                if (m_DatabaseVersion > 10021)
                {
                    listBoxInfoMorePlaceTypes.Items.Clear();
                    m_DataSet = m_DatabaseQuery.Query(string.Format(StrQueryGetGeoPlaceTypes, placeID));
                    if (m_DataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int iPlaceType = 0; iPlaceType < m_DataSet.Tables[0].Rows.Count; iPlaceType++)
                        {
                            listBoxInfoMorePlaceTypes.Items.Add(m_DataSet.Tables[0].Rows[iPlaceType][0].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        #endregion

        #region Funktions

        //-----List-elements------
        #region List box manipulation

        #region Functions

        private void ClearNameInfo()
        {
            // Empties every detail field, list and panel so that no data of a previously shown
            // place remains, and restores the information row and save button.
            textBoxNameValue.Text = string.Empty;
            labelNameIDValue.Content = string.Empty;
            labelPlaceIDValue.Content = string.Empty;
            labelCoordinatesValue.Content = string.Empty;
            // An empty code selects a combo item whose DataContext is empty, if one exists.
            // Otherwise the previous selection stays.
            SetSelectedItem(comboBoxInfoPlaceType, string.Empty);
            SetSelectedItem(comboBoxInfoLanguage, string.Empty);
            stackPanelOtherNames.Visibility = Visibility.Collapsed;
            stackPanelHierarchy.Visibility = Visibility.Collapsed;
            listBoxNameAliases.Items.Clear();
            listBoxProjects.Items.Clear();
            // m_ProjectsList is cleared before SearchAllOtherProjects so that editors are offered
            // every one of their projects.
            m_ProjectsList.Clear();
            if (m_IsEditor)
            {
                SearchAllOtherProjects();
            }
            listBoxInfoMorePlaceTypes.Items.Clear();
            listBoxInfoMoreLanguages.Items.Clear();
            textBoxNotesName.Text = string.Empty;
            textBoxNotesPlace.Text = string.Empty;
            // The stored height undoes the sizing that SearchAllProjectsOfName applied to the
            // information row.
            rowInformation.Height = m_RowInformationHeight;
            ResetButtonSavePlace();
        }

        /// <summary>
        /// Shows the selected result in the detail panels and on the map. Selecting the header
        /// entry shows every geometry in the result list, while selecting an ordinary entry loads
        /// that name's details through the lookup methods. The map is only updated when coordinates
        /// are available or not requested.
        /// </summary>
        private void ShowNameData(object sender, bool showGeoObjects)
        {
            try
            {
                // The geometry list is rebuilt on each call so the map shows only the current
                // selection.
                m_GeoObjects.Clear();
                ListBox listBox = sender as ListBox;
                if (listBox.SelectedItem == null)
                {
                    return;
                }
                ListBoxItem item = (ListBoxItem)listBox.SelectedItem;
                // A count of 1 or less means the result list holds only the placeholder that
                // ProcessQueryResults inserts, so there is nothing to show.
                if (item == null || listBoxResults.Items.Count <= 1)         //no item or no results
                {
                    return;
                }
                // The check always compares against listBoxResults, whichever list box raised the
                // event. Its first entry is the placeholder header, and selecting it aggregates
                // all places.
                if (item == listBoxResults.Items[0])                        // multiple places
                {
                    ClearNameInfo();
                    foreach (ListBoxItem result in listBoxResults.Items)
                    {
                        // The placeholder has a null DataContext and is skipped. Only entries with
                        // geometry data are added to the map list.
                        if (result.DataContext != null)
                        {
                            GazetteerItem gazetteerItem = result.DataContext as GazetteerItem;
                            if (gazetteerItem.Geo.GeometryData != null)
                            {
                                m_GeoObjects.Add(gazetteerItem.Geo);
                            }
                        }

                    }
                    labelNameIDValue.Content = Properties.Resources.StrMultiplePlaces;
                    textBoxNameValue.Text = string.Empty;
                    labelPlaceIDValue.Content = string.Empty;
                    labelCoordinatesValue.Content = string.Empty;
                    listBoxInfoMoreLanguages.Items.Clear();
                    listBoxInfoMorePlaceTypes.Items.Clear();
                    // Tools that act on a single place are disabled and dimmed. The remove-parent
                    // button is only disabled here, and the single-place branch below leaves its
                    // state alone.
                    EnableToolbarItems(false);
                    buttonSetParent.IsEnabled = false;
                    buttonSetParent.Opacity = 0.5;
                    buttonRemoveParent.IsEnabled = false;
                    buttonRemoveParent.Opacity = 0.5;

                    buttonShowNameParameters.IsEnabled = false;
                    buttonShowNameParameters.Opacity = 0.5;
                }
                else if (item.DataContext != null) //no multiple places selected
                {
                    GazetteerItem gazetteerItem = item.DataContext as GazetteerItem;
                    if (gazetteerItem.Geo.GeometryData != null)
                    {
                        m_GeoObjects.Add(gazetteerItem.Geo);
                    }
                    labelNameIDValue.Content = gazetteerItem.NameID.ToString();
                    // Underscores in stored names are shown as spaces.
                    textBoxNameValue.Text = gazetteerItem.Name.Replace('_', ' ');
                    labelPlaceIDValue.Content = gazetteerItem.PlaceID.ToString();
                    SetSelectedItem(comboBoxInfoPlaceType, gazetteerItem.PlaceType);
                    SearchGeoPlaceTypes(gazetteerItem.PlaceID.ToString());
                    SetSelectedItem(comboBoxInfoLanguage, gazetteerItem.LanguageCode);
                    SearchGeoNameLanguages(gazetteerItem.NameID.ToString());
                    // 999 is the sentinel that ProcessQueryResults assigns when a coordinate
                    // column is missing or unreadable. In that case no coordinates are shown.
                    if (gazetteerItem.Longitude == 999 || gazetteerItem.Latitude == 999)
                    {
                        labelCoordinatesValue.Content = string.Empty;
                    }
                    else
                    {
                        labelCoordinatesValue.Content = string.Format(Properties.Resources.StrCoordinatesValue, gazetteerItem.Longitude.ToString("F4"), gazetteerItem.Latitude.ToString("F4"));
                    }
                    // Order matters here. SearchAllProjectsOfName fills m_ProjectsList before
                    // SearchAllOtherProjects filters against it, and each lookup overwrites
                    // m_DataSet, so none of them may rely on an earlier result.
                    SearchAllNamesOfPlace(gazetteerItem.PlaceID.ToString());
                    SearchSuperiorNamesList(gazetteerItem.NameID.ToString());
                    SearchNotes(gazetteerItem.NameID.ToString(), gazetteerItem.PlaceID.ToString());
                    SearchAllProjectsOfName(gazetteerItem.NameID.ToString());
                    if (m_IsEditor)
                    {
                        SearchAllOtherProjects();
                    }
                    // Both project lists get the same height, based on their combined item count,
                    // replacing the height set in SearchAllProjectsOfName. For example, MinHeight
                    // 20, FontSize 12 and 2 + 3 items give 20 + 13 * 5 = 85.
                    listBoxOtherProjects.Height = listBoxProjects.Height = listBoxProjects.MinHeight + (listBoxProjects.FontSize + 1) * (listBoxOtherProjects.Items.Count + listBoxProjects.Items.Count);
                    EnableToolbarItems(true);
                    buttonSetParent.IsEnabled = true;
                    buttonSetParent.Opacity = 1;
                    buttonShowNameParameters.IsEnabled = true;
                    buttonShowNameParameters.Opacity = 1;
                }
                // After any selection the save button is reset and adding a name is disabled.
                ResetButtonSavePlace();
                buttonAddName.IsEnabled = false;
                buttonAddName.Opacity = 0.5;

                // When a map display is requested but no selected entry has geometry, an error is
                // shown and the map is left unchanged.
                if (showGeoObjects && m_GeoObjects.Count == 0)
                {
                    SetError(null, Properties.Resources.ErrMissingCoordinates);
                    return;
                }
                ShowResultsOnMap(showGeoObjects);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        //------Select Values or Toolbar-----
        private void EnableToolbarItems(bool enable)
        {
            // Disabled menu items are dimmed to opacity 0.3, while the buttons elsewhere use 0.5.
            menuItemNew.IsEnabled = enable;
            menuItemNew.Opacity = enable ? 1 : 0.3;
            menuItemDelete.IsEnabled = enable;
            menuItemDelete.Opacity = enable ? 1 : 0.3;
            menuItemSave.IsEnabled = enable;
            menuItemSave.Opacity = enable ? 1 : 0.3;
        }

        /// <summary>
        /// Selects the first combo item whose DataContext text equals code, by linear scan. When
        /// nothing matches, the previous selection is kept rather than cleared.
        /// </summary>
        private void SetSelectedItem(ComboBox comboBox, string code)
        {
            try
            {
                foreach (ComboBoxItem comboBoxItem in comboBox.Items)
                {
                    if (comboBoxItem.DataContext.ToString() == code)
                    {
                        comboBox.SelectedItem = comboBoxItem;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Refreshes the map position, then hands the geometries to the map control. A single
        /// geometry whose text starts with POINT goes to the overload that takes the extra value
        /// 12, and everything else uses the default overload. Samples are added only when
        /// showGeoObjects is true.
        /// </summary>
        private void ShowResultsOnMap(bool showGeoObjects)
        {
            m_WpfControl.UpdateWebBrowserUriByPos();
            if (m_GeoObjects.Count == 1 && m_GeoObjects[0].GeometryData != null && m_GeoObjects[0].GeometryData.StartsWith("POINT"))
            {
                m_WpfControl.WpfSetMapAndGeoObjects(m_GeoObjects, 12);
            }
            else
            {
                m_WpfControl.WpfSetMapAndGeoObjects(m_GeoObjects);
            }
            if (showGeoObjects)
            {
                m_WpfControl.WpfAddSample();
            }
        }

        /// <summary>
        /// Puts paging back to the start. m_LastNameIdShown = -1 makes IsQueryTop true. Start 1 and
        /// end 0 mean that loading 25 rows forward gives a header reading 1 to 25 of the total. The
        /// search button icon is restored as well.
        /// </summary>
        private void ResetQueryTop()
        {
            m_FirstNameIdShown = -1;
            m_LastNameIdShown = -1;
            m_StartIndex = 1;
            m_EndIndex = 0;
            m_NumberOfEntries = 0;
            buttonSearch.Content = GetIconFromFile("Filter.ico");
        }
        #endregion

        #endregion

        /// <summary>
        /// Validates a text box according to its Name. A valid value turns the box white and
        /// returns true. An out-of-range value or one that cannot be parsed turns it pink and
        /// returns false.
        /// </summary>
        private bool CheckNumericInput(TextBox textBox)
        {
            string strInputtedText = textBox.Text;
            try
            {
                double doubleValue = 0;
                switch (textBox.Name)
                {
                    case "textBoxLon":
                        // An empty longitude, latitude or distance leaves doubleValue at 0 and is
                        // accepted as valid.
                        if (strInputtedText.Length > 0)
                        {
                            doubleValue = Convert.ToDouble(strInputtedText, CultureInfo.InvariantCulture);
                        }
                        // Commas are rejected because the invariant culture treats them as group
                        // separators, so 12,5 would otherwise parse as 125. For example, 181 is
                        // rejected and 12.5 is accepted.
                        if (doubleValue < -180 || doubleValue > 180 || strInputtedText.Contains(','))
                        {
                            textBox.Background = Brushes.Pink;
                            return false;
                        }
                        break;
                    case "textBoxLat":
                        if (strInputtedText.Length > 0)
                        {
                            doubleValue = Convert.ToDouble(strInputtedText, CultureInfo.InvariantCulture);
                        }
                        if (doubleValue < -90 || doubleValue > 90 || strInputtedText.Contains(','))
                        {
                            textBox.Background = Brushes.Pink;
                            return false;
                        }
                        break;
                    case "textBoxDist":
                        if (strInputtedText.Length > 0)
                        {
                            doubleValue = Convert.ToDouble(strInputtedText, CultureInfo.InvariantCulture);
                        }
                        // The distance must lie between 0 and 20038 inclusive.
                        if (doubleValue < 0 || doubleValue > 20038 || strInputtedText.Contains(','))
                        {
                            textBox.Background = Brushes.Pink;
                            return false;
                        }
                        break;
                    case "textBoxQueryPlaceID":
                        // An empty ID box is not marked as an error, since it stays white, but it
                        // still returns false so callers do not use it.
                        if (strInputtedText.Length == 0)
                        {                          
                            textBox.Background = Brushes.White;
                            return false;
                        }
                        // Non-integer text such as 1.5 makes Convert.ToInt32 throw, and the catch
                        // turns the box pink.
                        if(Convert.ToInt32(strInputtedText, CultureInfo.InvariantCulture) < 0)
                        {
                            textBox.Background = Brushes.Pink;
                            return false;
                        }
                        break;
                    case "textBoxQueryNameID":
                        if (strInputtedText.Length == 0)
                        {
                            textBox.Background = Brushes.White;
                            return false;
                        }
                        if (Convert.ToInt32(strInputtedText, CultureInfo.InvariantCulture) < 0)
                        {
                            textBox.Background = Brushes.Pink;
                            return false;
                        }
                        break;
                    // Boxes with any other name are always valid and turn white.
                    default: break;
                }
            }
            catch
            {
                textBox.Background = Brushes.Pink;
                return false;
            }
            textBox.Background = Brushes.White;
            return true;
        }

        /// <summary>
        /// Moves the selected available project into the assigned list and highlights the save
        /// button. Only the lists change here; nothing is written to the database and
        /// m_ProjectsList is not updated.
        /// </summary>
        private void AddProject()
        {
            if (listBoxOtherProjects.SelectedItem == null)
            {
                return;
            }
            ListBoxItem item = (ListBoxItem)listBoxOtherProjects.SelectedItem;
            if (item == null)
            {
                return;
            }
            //add item to listBox Projects
            listBoxOtherProjects.Items.Remove(item);
            // The item is removed from the other list before this add, because the same
            // ListBoxItem element is moved rather than copied.
            listBoxProjects.Items.Add(item);
            HighlightButtonSavePlace();
        }

        /// <summary>
        /// Moves the selected assigned project back to the available list, again changing only the
        /// UI and highlighting the save button.
        /// </summary>
        private void RemoveProject()
        {
            if (listBoxProjects.SelectedItem == null)
            {
                return;
            }
            ListBoxItem item = (ListBoxItem)listBoxProjects.SelectedItem;
            if (item == null)
            {
                return;
            }
            listBoxProjects.Items.Remove(item);
            listBoxOtherProjects.Items.Add(item);
            HighlightButtonSavePlace();
        }

        private void UpdateClient()
        {
            // Opens a modal web browser dialog on a fixed portal address. ShowDialog blocks until
            // the user closes it.
            DiversityWorkbench.FormWebBrowser FWB = new DiversityWorkbench.FormWebBrowser("http://www.gazetteer-client.example/Portal/DiversityGazetteers");
            FWB.ShowDialog();
        }
        #endregion

        #region Handle queryResult
        /// <summary>
        /// Reports whether the results are at the top, which is true while no last NameID has been
        /// recorded, for example right after ResetQueryTop.
        /// </summary>
        private bool IsQueryTop()
        {
            if (m_LastNameIdShown != -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports the bottom of the results once the index of the last shown entry equals the
        /// total count. For example, an end index of 120 with 120 entries gives true.
        /// </summary>
        private bool IsQueryBottom()
        {
            if (m_EndIndex != m_NumberOfEntries)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a query result into list entries that carry GazetteerItem objects. When addResults
        /// is false the list is replaced, starting with a placeholder header. When it is true, the
        /// rows are added to the current list as a further page. The paging fields and the group
        /// box header are updated, and the method returns false when nothing could be listed or an
        /// error occurred.
        /// </summary>
        private bool ProcessQueryResults(ListBox listBox, DataSet dataSet, bool addResults)
        {
            try
            {
                Int32 geoIdx = -1;
                Int32 nameIdx = -1;
                Int32 placetypeIdx = -1;
                Int32 nameIdIdx = -1;
                Int32 placeIdIdx = -1;
                Int32 latIdx = -1;
                Int32 lonIdx = -1;
                Int32 languageCodeIdx = -1;

                // Exactly one table is required. Any other count returns false and leaves the list
                // untouched.
                if (dataSet.Tables.Count != 1)
                {
                    return false;
                }

                // The placeholder becomes entry 0, which ShowNameData treats as the "all places"
                // entry. It is created and added only when the list is replaced.
                ListBoxItem firstItem = new ListBoxItem();

                if (!addResults)
                {
                    listBox.Items.Clear();
                    groupboxResults.Header = Properties.Resources.LabelResults;
                    firstItem.Content = string.Empty;
                    firstItem.DataContext = null;
                    listBox.Items.Add(firstItem);
                    // An empty fresh result shows the no-places text in the placeholder, resets
                    // paging and returns false. An empty page in add mode skips the loop and still
                    // returns true.
                    if (dataSet.Tables[0].Rows.Count < 1)
                    {
                        (listBox.Items[0] as ListBoxItem).Content = Properties.Resources.StrNoPlacesFound;
                        groupboxResults.Header = Properties.Resources.LabelResults;
                        ResetQueryTop();
                        return false;
                    }
                }

                // Columns are located by their exact names. A missing column keeps index -1, and
                // the matching GazetteerItem field then stays at its default.
                for (int c = 0; c < dataSet.Tables[0].Columns.Count; c++)
                {
                    if (dataSet.Tables[0].Columns[c].ColumnName == "Name")
                    {
                        nameIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "PlaceType")
                    {
                        placetypeIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "Geography")
                    {
                        geoIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "NameID")
                    {
                        nameIdIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "PlaceID")
                    {
                        placeIdIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "Latitude")
                    {
                        latIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "Longitude")
                    {
                        lonIdx = c;
                    }
                    if (dataSet.Tables[0].Columns[c].ColumnName == "LanguageCode")
                    {
                        languageCodeIdx = c;
                    }
                }

                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    ListBoxItem item = new ListBoxItem();

                    // Build gazetteer item
                    GazetteerItem gazetteerItem = new GazetteerItem();
                    // 999 marks a missing coordinate, and ShowNameData checks for it.
                    gazetteerItem.Latitude = 999;
                    gazetteerItem.Longitude = 999;
                    if (nameIdIdx >= 0)
                    {
                        gazetteerItem.NameID = (int)row[nameIdIdx];
                    }
                    if (nameIdx >= 0)
                    {
                        gazetteerItem.Name = row[nameIdx].ToString();
                    }
                    if (placetypeIdx >= 0)
                    {
                        gazetteerItem.PlaceType = row[placetypeIdx].ToString();
                    }
                    if (placeIdIdx >= 0)
                    {
                        gazetteerItem.PlaceID = (int)row[placeIdIdx];
                    }
                    if (latIdx >= 0)
                    {
                        // A value that cannot be cast to double, such as DBNull, is ignored and
                        // leaves the 999 sentinel in place.
                        try
                        {
                            gazetteerItem.Latitude = (double)row[latIdx];
                        }
                        catch
                        { }
                    }
                    if (lonIdx >= 0)
                    {
                        try
                        {
                            gazetteerItem.Longitude = (double)row[lonIdx];
                        }
                        catch
                        {
                        }
                    }
                    if (languageCodeIdx >= 0)
                    {
                        try
                        {
                            gazetteerItem.LanguageCode = row[languageCodeIdx].ToString();
                        }
                        catch
                        {
                        }
                    }
                    // Rows are listed only when a NameID column exists. Without one nothing is
                    // added, yet the method still returns true.
                    if (nameIdIdx >= 0)
                    {
                        item.Content = string.Format("{0}: {1}, {2}", gazetteerItem.NameID, gazetteerItem.Name, gazetteerItem.PlaceType);
                        
                        if (!addResults)
                        {
                            // On a fresh load, the first shown id is always the first row's
                            // NameID. The last shown id follows each row in turn.
                            m_FirstNameIdShown = (int)dataSet.Tables[0].Rows[0][nameIdIdx];
                        }
                        m_LastNameIdShown = (int)row[nameIdIdx];
                        // Geometry is attached only when the geography text is not the literal
                        // Null. For example, latitude 48.1372 and longitude 11.5755 add "
                        // (48.137,11.576)" to the entry text.
                        if (geoIdx >= 0 && row[geoIdx].ToString() != "Null")    //add geodata
                        {
                            item.Content = item.Content + string.Format(" ({0},{1})", gazetteerItem.Latitude.ToString("F3", CultureInfo.InvariantCulture), gazetteerItem.Longitude.ToString("F3", CultureInfo.InvariantCulture));
                            gazetteerItem.Geo = CreateGeoObject(gazetteerItem.NameID.ToString(), gazetteerItem.Name, row[geoIdx].ToString());
                            item.DataContext = gazetteerItem;
                        }
                        else
                        {
                            item.DataContext = gazetteerItem;
                            // Entries without geometry are shown in gray and keep no map geometry
                            // of their own.
                            item.Foreground = Brushes.Gray;
                        }

                        // A row whose NameID is lower than the first shown id belongs before the
                        // current page. It is inserted directly after the header and the start
                        // index drops, so rows arriving as 99 then 98 end up ordered 98, 99. Other
                        // rows are appended and raise the end index.
                        if (m_FirstNameIdShown > m_LastNameIdShown)
                        {
                            m_StartIndex--;
                            listBox.Items.Insert(1, item);
                        }
                        else
                        {
                            m_EndIndex++;
                            listBox.Items.Add(item);
                        }
                    }
                }
                // After rows were inserted in front, the two ids are swapped. For example, First
                // 100 and Last 50 become First 50 and Last 100.
                if (m_FirstNameIdShown > m_LastNameIdShown)
                {
                    int newFirstIdShown = m_FirstNameIdShown;
                    m_FirstNameIdShown = m_LastNameIdShown;
                    m_LastNameIdShown = newFirstIdShown;
                }
                (listBox.Items[0] as ListBoxItem).Content = Properties.Resources.StrPlacesFound;
                // The header shows the start index, end index and total entry count of the current
                // view.
                groupboxResults.Header = string.Format(Properties.Resources.LabelResultsValues, m_StartIndex, m_EndIndex, m_NumberOfEntries);
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Builds a map object from the detail array, whose values are all passed as strings by
        /// position. For any geography containing POLYGON, including MULTIPOLYGON, the value at
        /// index 5 changes from 128 to 40. The rgbValues output of SetupGeoObject is not used.
        /// </summary>
        private WpfSamplingPlotPage.GeoObject CreateGeoObject(string id, string text, string geography)
        {
            WpfSamplingPlotPage.GeoObject Obj = new WpfSamplingPlotPage.GeoObject();
            string[] geoDetails = { id, text.ToString(), "Red", "Yellow", "255", "128", "1.00", "None", "0", geography };
            if (geography.Contains("POLYGON"))
            {
                geoDetails[5] = "40";
            }
            int rgbValues = 0;
            m_WpfControl.SetupGeoObject(ref Obj, geoDetails, ref rgbValues);
            return Obj;
        }

        #endregion
    }
}
