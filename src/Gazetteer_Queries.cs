/*
 * Holds the gazetteer window's database work: it reads and upgrades the schema version, rebuilds
 * the cached place hierarchy, loads a name's superior and inferior places and notes, writes
 * places, names and project links, builds the paged search from the visible filter grids, and
 * handles the connect, update, hierarchy and backup menu items. Most methods share
 * m_DatabaseQuery, whose m_Queries list a builder clears, fills and runs as one call, and
 * m_DataSet, which each call overwrites with its latest result. Connecting must come first: it
 * creates m_DatabaseQuery and sets m_DatabaseVersion, which decides whether the choice boxes are
 * filled and whether filters also search the further place type and language tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DiversityGazetteer
{
    public partial class Gazetteer
    {
        #region Database check, update and version
        /// <summary>
        /// Packs the dotted result of dbo.Version() into one integer, two decimal digits per part.
        /// For example, "01.00.22" gives 1, then 100, then 10022, so the filters' test
        /// m_DatabaseVersion &gt; 10021 means version 1.00.22 or later. Without a connection or
        /// without the function, the result is 0.
        /// </summary>
        private int CheckDatabaseVersion()
        {
            string Query = "select dbo.Version()";
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(DiversityWorkbench.Settings.ConnectionString);
            System.Data.SqlClient.SqlCommand tableCommand = new System.Data.SqlClient.SqlCommand(Query, conn);
            // Stays 0 when the open or the scalar call throws. A part that is not a number stops
            // the loop and leaves the value built so far.
            int iVersion = 0;
            try
            {
                conn.Open();
                // ExecuteScalar returns the first column of the first row, and ToString turns it
                // into text such as "01.00.22"; a null result throws here and the version stays 0.
                string strVersion = tableCommand.ExecuteScalar().ToString();
                string[] Versions = strVersion.Split('.');
                for (int i = 0; i < Versions.Length; i++)
                    iVersion = iVersion * 100 + Convert.ToInt32(Versions[i]);
                conn.Close();
            }
            catch
            {
            }
            finally
            {
                // Runs on success and on failure alike, so the command and connection are released
                // even when the open or the scalar call threw.
                tableCommand.Dispose();
                conn.Dispose();
            }
            return iVersion;
        }

        /// <summary>
        /// Collects every string resource whose key starts with DiversityGazetteerUpdate_ and
        /// passes them, with the target version from Resources.DatabaseVersion, to the shared
        /// update form, which runs them against the current connection. When no such resource is
        /// found, the user only sees a message.
        /// </summary>
        private bool UpdateDatabase()
        {
            string strDBVersion = "";
            string Query = "select dbo.Version()";
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(DiversityWorkbench.Settings.ConnectionString);
            System.Data.SqlClient.SqlCommand tableCommand = new System.Data.SqlClient.SqlCommand(Query, conn);
            try
            {
                conn.Open();
                // Stays empty when the connection or dbo.Version() fails, for example on a
                // database that has no gazetteer tables yet.
                strDBVersion = tableCommand.ExecuteScalar().ToString();
                conn.Close();
            }
            catch
            {
            }
            finally
            {
                tableCommand.Dispose();
                conn.Dispose();
            }
            strDBVersion = strDBVersion.Replace(".", "").Replace("/", "");
            string strResourceVersion = DiversityGazetteer.Properties.Resources.DatabaseVersion;
            strResourceVersion = strResourceVersion.Replace(".", "").Replace("/", "");
            System.Collections.Generic.Dictionary<string, string> DictionaryUpdates = new Dictionary<string, string>();
            System.Globalization.CultureInfo Culture = new System.Globalization.CultureInfo("en-US");
            // Loads the en-US resource set, creating it if needed and falling back to the neutral
            // resources, so update scripts stored only in the default resources are still found.
            System.Resources.ResourceSet ResourceStatements = DiversityGazetteer.Properties.Resources.ResourceManager.GetResourceSet(Culture, true, true);
            if (ResourceStatements != null)
            {
                System.Collections.IDictionaryEnumerator StatementEnumerator = ResourceStatements.GetEnumerator();
                while (StatementEnumerator.MoveNext())
                {
                    // Takes only string values with the update prefix, so images or other resource
                    // types under the same prefix are skipped. Keys are unique in a resource set,
                    // so Add cannot meet a duplicate.
                    if (StatementEnumerator.Entry.Value is string && StatementEnumerator.Key.ToString().StartsWith("DiversityGazetteerUpdate_"))
                    {
                        DictionaryUpdates.Add(StatementEnumerator.Key.ToString(), StatementEnumerator.Value.ToString());
                    }
                }
            }
            if (DictionaryUpdates.Count > 0)
            {
                // Hands over the database name, the target version, the connection string, the
                // collected scripts and the help file. Which scripts to run, and in what order, is
                // decided by the form, not here.
                DiversityWorkbench.FormUpdateDatabase FormUpdate = new DiversityWorkbench.FormUpdateDatabase(
                    DiversityWorkbench.Settings.DatabaseName,
                    DiversityGazetteer.Properties.Resources.DatabaseVersion,
                    DiversityWorkbench.Settings.ConnectionString,
                    DictionaryUpdates,
                    this.StrHelpfileDiversityGazetteer);
                // Modal: control returns here only after the update form is closed, which lets
                // menuItemUpdate_Click re-read the version right afterwards.
                FormUpdate.ShowDialog();
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Upgrade resources are missing");
            }
            // This path and the dialog path both return true.
            return true;
        }

        /// <summary>
        /// Rebuilds GeoCache and the cached country and region IDs, then copies each place's cached
        /// hierarchy into names that have no hierarchy list. The order matters: the second
        /// statement reads GeoCache.HierarchyPlaceToCountry, which the first one writes.
        /// </summary>
        private void UpdateHierarchyCacheQuery()
        {
            try
            {
                // The cache rebuild walks the superiors of every place in one batch, so it gets a
                // much longer timeout than the small edits that use this query object.
                m_DatabaseQuery.QueryTimeout = 5000;
                m_DatabaseQuery.Query(StrQueryUpdateHierarchyCache);
                m_DatabaseQuery.Query(StrQueryUpdateHierarchyCacheAddHierarchyList);
                // Lets the WPF dispatcher process pending messages, so the window repaints after
                // the long blocking call.
                m_WpfControl.DoEvents();
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the HierarchyIncludesContinent setting. It counts as included when the scalar
        /// parses to 1 or reads "true"; any other text, and any exception, counts as not included.
        /// </summary>
        private bool HierarchyContinentIncluded()
        {
            try
            {
                int i = 0;
                string result = DiversityWorkbench.FormFunctions.SqlExecuteScalar(StrQueryHierarchyContinentsIncluded, false);
                // Accepts both the integer form 1 and a boolean that comes back as text; "0",
                // "false" and an empty result all give false.
                if ((int.TryParse(result, out i) && i == 1) || result.ToLower() == "true")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                // Reported errors also give false, so the menu handler then offers to include
                // continents.
                return false;
            }
        }

        /// <summary>
        /// Writes the setting to 1. The cached hierarchy keeps its old form until the next run of
        /// UpdateHierarchyCacheQuery.
        /// </summary>
        private void Hierarchy_IncludeContinent()
        {
            try
            {
                // A single-row update, so the short timeout is enough here, unlike the timeout for
                // the cache rebuild.
                m_DatabaseQuery.QueryTimeout = 5;
                m_DatabaseQuery.Query(StrQuerySetHierarchyIncludeContinent);
                m_WpfControl.DoEvents();
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the setting to 0. As with including, the cache changes only at its next rebuild.
        /// </summary>
        private void Hierarchy_ExcludeContinent()
        {
            try
            {
                m_DatabaseQuery.QueryTimeout = 5;
                m_DatabaseQuery.Query(StrQuerySetHierarchyExcludeContinent);
                m_WpfControl.DoEvents();
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }
        #endregion

        #region Hierachy
        /// <summary>
        /// Fills the hierarchy panel for one name in three steps: the chain of superior places, the
        /// name's stored hierarchy list, and the places directly below the name's place. The panel
        /// is shown only if at least one of the three has content. The name ID is kept in m_NameID
        /// for later edits.
        /// </summary>
        private void SearchSuperiorNamesList(string nameID)
        {
            try
            {
                m_NameID = nameID;
                bool bUseParents = true;
                // bUseParents is always true here, so {1} becomes "" and the rows come in
                // ascending Level order, from the name's own place (level 0) upward.
                string Query = string.Format(StrQueryNameSuperiorList, nameID, (bUseParents == true) ? "" : " DESC");
                m_DataSet = m_DatabaseQuery.Query(Query);
                // More than one row is needed because the first row is the name's own place. A
                // place with no superior returns just that row, so the list is hidden and removing
                // a parent is disabled.
                if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 1)
                {
                    listBoxHierarchy.Visibility = System.Windows.Visibility.Visible;
                    buttonRemoveParent.IsEnabled = true;
                    buttonRemoveParent.Opacity = 1;
                    // Cleared only in the visible branch, so items from the previous name stay in
                    // the hidden list until the next name with superiors arrives.
                    listBoxHierarchy.Items.Clear();
                    foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                    {
                        System.Windows.Controls.ListBoxItem Item = new System.Windows.Controls.ListBoxItem();
                        GazetteerItem NameItem = new GazetteerItem();
                        // 999 lies outside every valid latitude and longitude and marks "no
                        // coordinates". The superior rows carry no coordinates, so these items
                        // keep it.
                        NameItem.Latitude = 999;
                        NameItem.Longitude = 999;
                        // Column positions follow StrQueryNameSuperiorList: 1 Name, 2 PlaceType, 3
                        // NameID, 4 PlaceID, 5 LanguageCode; column 0 is the level and is not
                        // shown.
                        NameItem.Name = r[1].ToString();
                        NameItem.PlaceType = r[2].ToString();
                        NameItem.NameID = (int)r[3];
                        NameItem.PlaceID = (int)r[4];
                        // A failure to read the language column is ignored, so the item still
                        // appears, with no language code.
                        try
                        {
                            NameItem.LanguageCode = r[5].ToString();
                        }
                        catch
                        {
                        }
                        Item.Content = NameItem.Name;
                        Item.DataContext = NameItem;
                        listBoxHierarchy.Items.Add(Item);
                    }
                }
                else
                {
                    listBoxHierarchy.Visibility = System.Windows.Visibility.Collapsed;
                    buttonRemoveParent.IsEnabled = false;
                    buttonRemoveParent.Opacity = 0.5;
                }
                Query = string.Format(StrQueryNameHierarchyList, nameID);
                m_DataSet = m_DatabaseQuery.Query(Query);
                if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 0)
                {
                    textBoxHierarchyList.Visibility = System.Windows.Visibility.Visible;
                    // The query returns only a non-empty list for this NameID; with several rows,
                    // the last one would win.
                    foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                    {
                        textBoxHierarchyList.Text = (string)r[0];
                    }
                }
                else
                    textBoxHierarchyList.Visibility = System.Windows.Visibility.Collapsed;
                int placeID = 0;
                Query = string.Format(StrQueryNamePlaceID, nameID);
                m_DataSet = m_DatabaseQuery.Query(Query);
                // Only a single row gives a place ID. Otherwise the inferior list is neither
                // refilled nor hidden, and keeps whatever it showed before.
                if (m_DataSet.Tables.Count == 1 && m_DataSet.Tables[0].Rows.Count == 1)
                {
                    foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                    {
                        placeID = (int)r[0];
                    }
                    // Looks up the places whose SuperiorPlaceID is this place, each under its
                    // preferred name, or else its lowest NameID.
                    Query = string.Format(StrQueryNameInferiorList, placeID);
                    m_DataSet = m_DatabaseQuery.Query(Query);
                    if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 0)
                    {
                        listBoxHierarchyBelow.Visibility = System.Windows.Visibility.Visible;
                        listBoxHierarchyBelow.Items.Clear();
                        foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                        {
                            System.Windows.Controls.ListBoxItem Item = new System.Windows.Controls.ListBoxItem();
                            GazetteerItem NameItem = new GazetteerItem();
                            NameItem.Latitude = 999;
                            NameItem.Longitude = 999;
                            // Column positions follow StrQueryNameInferiorList: 0 Name, 1
                            // PlaceType, 2 NameID, 3 PlaceID, 4 LanguageCode, 5 Latitude, 6
                            // Longitude, 7 Geography.
                            NameItem.Name = r[0].ToString();
                            NameItem.PlaceType = r[1].ToString();
                            NameItem.NameID = (int)r[2];
                            NameItem.PlaceID = (int)r[3];
                            try
                            {
                                NameItem.LanguageCode = r[4].ToString();
                            }
                            catch
                            {
                            }
                            try
                            {
                                // A place without geography gives DBNull here, the cast throws,
                                // and the 999 marker stays.
                                NameItem.Latitude = (double)r[5];
                            }
                            catch { }
                            try
                            {
                                NameItem.Longitude = (double)r[6];
                            }
                            catch { }
                            // A map object is built only when both coordinates were read, from the
                            // geography in column 7 and with the NameID as its identifier.
                            if (NameItem.Latitude != 999 && NameItem.Longitude != 999)
                            {
                                NameItem.Geo = CreateGeoObject(NameItem.NameID.ToString(), NameItem.Name, r[7].ToString());
                            }
                            // The leading dash sets the places below visually apart from the
                            // superior list.
                            Item.Content = "- " + NameItem.Name;
                            Item.DataContext = NameItem;
                            listBoxHierarchyBelow.Items.Add(Item);
                        }
                    }
                    else
                        listBoxHierarchyBelow.Visibility = System.Windows.Visibility.Collapsed;
                }
                // The outer panel follows its parts, so a name with no superiors, no hierarchy
                // list and no places below collapses the whole hierarchy section.
                if (listBoxHierarchy.Visibility == System.Windows.Visibility.Visible
                    || textBoxHierarchyList.Visibility == System.Windows.Visibility.Visible
                    || listBoxHierarchyBelow.Visibility == System.Windows.Visibility.Visible
                    )
                    stackPanelHierarchy.Visibility = System.Windows.Visibility.Visible;
                else
                    stackPanelHierarchy.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }
        #endregion

        #region Remarks
        /// <summary>
        /// Loads the notes of the name and of its place into their two text boxes. When the name or
        /// place has no notes, its box is cleared, so text from the previously shown entry never
        /// remains.
        /// </summary>
        private void SearchNotes(string nameID, string placeID)
        {
            string Query = string.Format(StrQueryGetNameNotes, nameID);
            m_DataSet = m_DatabaseQuery.Query(Query);
            if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                {
                    // The template skips NULL notes, so the cast to string does not meet DBNull; a
                    // single row is expected per ID.
                    textBoxNotesName.Text = (string)r[0];
                }
            }
            else
                textBoxNotesName.Text = string.Empty;
            Query = string.Format(StrQueryGetPlaceNotes, placeID);
            m_DataSet = m_DatabaseQuery.Query(Query);
            if (m_DataSet.Tables.Count > 0 && m_DataSet.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow r in m_DataSet.Tables[0].Rows)
                {
                    textBoxNotesPlace.Text = (string)r[0];
                }
            }
            else
                textBoxNotesPlace.Text = string.Empty;
        }
        #endregion

        #region Insert and update
        /// <summary>
        /// Inserts a new place with its first name in three steps: a GeoPlace row with geography
        /// and place type, a GeoName row for that place, and one GeoProject link per listed
        /// project. The new name then becomes the place's preferred name. Each step reads back the
        /// new key via SCOPE_IDENTITY for the next one. Returns false after reporting the first
        /// missing input or failure.
        /// </summary>
        private bool SetupInsertQuery(string identifier, string placeName, string geography)
        {
            if (placeName == string.Empty)
            {
                SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceName);
                return false;
            }
            if (geography == string.Empty)
            {
                SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceGeography);
                return false;
            }
            // Each pair holds a column name and the SQL value text that goes into it; only the
            // second element is filled in below.
            string[] GeographyPair = { "Geography", "" };
            string[] PlaceTypePair = { "PlaceType", "" };
            string[] PlaceIDPair = { "PlaceID", "" };
            string[] NameIDPair = { "NameID", "" };
            string[] NamePair = { "Name", "" };
            string[] ExternalNameIDPair = { "ExternalNameID", "" };
            string[] LanguageCodePair = { "LanguageCode", "" };
            string[] ProjectIDPair = { "ProjectID", "" };
            try
            {
                // The shared query list may still hold queries from an earlier search, so it is
                // emptied before this batch is built.
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query Query = new DiversityDatabaseQuery.Query();
                Query.InsertIntoAddTable = "GeoPlace";
                // Builds the geography from well-known text with SRID 4326 (WGS 84 degrees);
                // quotes are doubled so that they stay inside the SQL literal.
                GeographyPair[1] = string.Format("geography::STGeomFromText('{0}', 4326)", geography.Replace("'", "''"));
                Query.InsertIntoAddAssignment = GeographyPair;
                // Index 0 of the box is the empty placeholder added by FillChoiceBox, whose
                // DataContext is "", so an unchosen type is caught by the next test before
                // anything is written.
                string PlaceType = (string)(comboBoxInfoPlaceType.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext;
                if (PlaceType == string.Empty)
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceType);
                    return false;
                }
                string LanguageCode = (string)(comboBoxInfoLanguage.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext;
                if (LanguageCode == string.Empty)
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingLanguage);
                    return false;
                }
                PlaceTypePair[1] = string.Format("'{0}'", PlaceType);
                Query.InsertIntoAddAssignment = PlaceTypePair;
                // Queued right after the insert so that the same call returns the identity value
                // the insert created; an INSERT yields no result set, so the first table holds
                // that value.
                DiversityDatabaseQuery.Query QueryScopeIdentity = new DiversityDatabaseQuery.Query();
                QueryScopeIdentity.SelectAddOption = "SCOPE_IDENTITY() AS [SCOPE_IDENTITY]";
                m_DatabaseQuery.m_Queries.Add(Query);
                m_DatabaseQuery.m_Queries.Add(QueryScopeIdentity);
                m_DataSet = m_DatabaseQuery.Query();
                if (m_DataSet.Tables.Count <= 0)
                {
                    SetError(null, string.Format(DiversityGazetteer.Properties.Resources.ErrInsertQueryFailed, placeName));
                    return false;
                }
                // Convert.ToInt32 is needed because SCOPE_IDENTITY() comes back as a decimal, not
                // an int.
                int PlaceID = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0]);
                m_DatabaseQuery.m_Queries.Clear();
                Query = new DiversityDatabaseQuery.Query();
                Query.InsertIntoAddTable = "GeoName";
                PlaceIDPair[1] = PlaceID.ToString();
                Query.InsertIntoAddAssignment = PlaceIDPair;
                // Quotes in the name become a concatenated char(39): O'Neill becomes N'O' +
                // char(39) + 'Neill', which SQL joins back to the original text. The N prefix
                // keeps non-Latin characters.
                NamePair[1] = string.Format("N'{0}'", placeName.Replace("'", "' + char(39) + '"));
                Query.InsertIntoAddAssignment = NamePair;
                ExternalNameIDPair[1] = string.Format("N'{0}'", identifier.Replace("'", "' + char(39) + '"));
                Query.InsertIntoAddAssignment = ExternalNameIDPair;
                LanguageCodePair[1] = string.Format("'{0}'", LanguageCode);
                Query.InsertIntoAddAssignment = LanguageCodePair;

                m_DatabaseQuery.m_Queries.Add(Query);
                // The same SCOPE_IDENTITY query object is reused, now to fetch the new NameID.
                m_DatabaseQuery.m_Queries.Add(QueryScopeIdentity);
                m_DataSet = m_DatabaseQuery.Query();
                if (m_DataSet.Tables.Count <= 0)
                {
                    SetError(null, string.Format(DiversityGazetteer.Properties.Resources.ErrInsertQueryFailed, placeName));
                    return false;
                }
                int NameID = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0]);
                m_DatabaseQuery.m_Queries.Clear();
                // Called only after both rows exist, since the preferred name must belong to the
                // place.
                SetNameAsPreferred(NameID, PlaceID);
                foreach (System.Windows.Controls.ListBoxItem ListItem in this.listBoxProjects.Items)
                {
                    // Cleared per project so that each link runs as its own call, with no earlier
                    // insert repeated.
                    m_DatabaseQuery.m_Queries.Clear();
                    string ProjectID = ListItem.DataContext.ToString();
                    // An item with an empty ID ends the method with success, so any items after it
                    // are not linked.
                    if (ProjectID == string.Empty)
                        return true;
                    Query = new DiversityDatabaseQuery.Query();
                    Query.InsertIntoAddTable = "GeoProject";
                    NameIDPair[1] = NameID.ToString();
                    Query.InsertIntoAddAssignment = NameIDPair;
                    ProjectIDPair[1] = ProjectID;
                    Query.InsertIntoAddAssignment = ProjectIDPair;
                    m_DatabaseQuery.m_Queries.Add(Query);
                    m_DataSet = m_DatabaseQuery.Query();
                }
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates a name's text and language code in one statement. The name keeps non-Latin
        /// characters through the N prefix, its quotes are rebuilt with char(39), the language code
        /// has its quotes doubled, and nameId goes into the statement as given, so it must be
        /// numeric text.
        /// </summary>
        private void UpdateNameEntry(string placeName, string languageCode, string nameId)
        {
            string Query = "UPDATE GN SET GN.Name = N'{0}', GN.LanguageCode = '{1}' FROM GeoName GN WHERE (GN.NameID = {2})";
            try
            {
                // Failures are reported, not thrown; the caller gets no result, so it cannot tell
                // whether the row changed.
                Query = string.Format(Query, placeName.Replace("'", "' + char(39) + '"), languageCode.Replace("'", "''"), nameId);
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Sets a place's main place type. Quotes are doubled; placeId is inserted without quotes
        /// and must be numeric text.
        /// </summary>
        private void UpdatePlaceType(string placeType, string placeId)
        {
            string Query = "UPDATE GP SET GP.PlaceType = '{0}' FROM GeoPlace GP WHERE (GP.PlaceID = {1})";
            try
            {
                Query = string.Format(Query, placeType.Replace("'", "''"), placeId);
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces a place's geography with the given well-known text, read as SRID 4326. Invalid
        /// text makes the server reject the statement, and the error reaches SetError.
        /// </summary>
        private void UpdatePlaceGeography(string geography, string placeId)
        {
            string Query = "UPDATE GP SET GP.Geography = geography::STGeomFromText('{0}', 4326) FROM GeoPlace GP WHERE (GP.PlaceID = {1})";
            try
            {
                Query = string.Format(Query, geography.Replace("'", "''"), placeId);
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }
        #endregion

        #region Hierarchy
        /// <summary>
        /// Stores a name's hierarchy list. An empty list counts as a request to delete it: the user
        /// must confirm, the column is set to NULL and the text box is hidden. Declining leaves the
        /// stored value unchanged.
        /// </summary>
        private void SetHierarchyList(string hierarchyList, string nameId)
        {
            try
            {
                string Query = string.Empty;
                if (hierarchyList != string.Empty)
                {
                    Query = string.Format(StrQuerySetHierarchyList, hierarchyList.Replace("'", "' + char(39) + '"), nameId);
                }
                else
                {
                    // Returns before building the statement, so the box stays visible and nothing
                    // runs when the user declines.
                    if (!SetRequest(DiversityGazetteer.Properties.Resources.StrDeleteHierarchyList))
                        return;
                    Query = string.Format(StrQueryDeleteHierarchyList, nameId);
                    textBoxHierarchyList.Visibility = System.Windows.Visibility.Collapsed;
                }
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
            
        }

        /// <summary>
        /// Stores or clears a name's notes. Unlike the hierarchy list, empty notes are set to NULL
        /// without asking, which keeps SearchNotes' NULL filter in step.
        /// </summary>
        private void SetNotesName(string notes, string nameId)
        {
            try
            {
                string Query = string.Empty;
                if (notes != string.Empty)
                {
                    Query = string.Format(StrQuerySetNameNotes, notes.Replace("'", "' + char(39) + '"), nameId);
                }
                else
                {
                    Query = string.Format(StrQueryDeleteNameNotes, nameId);
                }
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// The place counterpart of SetNotesName, keyed by PlaceID; empty text clears the notes
        /// without asking.
        /// </summary>
        private void SetNotesPlace(string notes, string placeId)
        {
            try
            {
                string Query = string.Empty;
                if (notes != string.Empty)
                {
                    Query = string.Format(StrQuerySetPlaceNotes, notes.Replace("'", "' + char(39) + '"), placeId);
                }
                else
                {
                    Query = string.Format(StrQueryDeletePlaceNotes, placeId);
                }
                m_DataSet = m_DatabaseQuery.Query(Query);
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Decides how much to delete by counting the names of the name's place. For example, a
        /// place with two names gives 2, so only the given name is removed; a place with one name
        /// gives 1, so the whole place is removed. A count of 0 returns false without a message.
        /// </summary>
        private bool SetupDeleteQuery(string nameID, string placeID)
        {
            try
            {
                // Both IDs are needed: the place ID for the count and the delete, the name ID for
                // deleting only a name.
                if (placeID == string.Empty || nameID == string.Empty)
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceName);
                    return false;
                }
                string[] TablePairGN = { "GeoName", "GN" };
                string[] TablePairGP = { "GeoPlace", "GP" };
                string[] JoinConditionPair = { "GN.PlaceID", "=", "GP.PlaceID" };
                string[] PlaceIdConditionPair = { "GP.PlaceID", "=", "" };
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query Query = new DiversityDatabaseQuery.Query();
                // Builds SELECT COUNT(*) FROM GeoName GN, GeoPlace GP with the join and the place
                // condition joined by AND.
                Query.SelectAddOption = "COUNT";
                Query.SelectAddElement = "(*)";
                Query.FromAddTable = TablePairGN;
                Query.FromAddTable = TablePairGP;
                Query.WhereAddOperator = "AND";
                Query.WhereAddOperation = JoinConditionPair;
                PlaceIdConditionPair[2] = placeID;
                Query.WhereAddOperation = PlaceIdConditionPair;
                m_DatabaseQuery.m_Queries.Add(Query);
                m_DataSet = m_DatabaseQuery.Query();
                // The count arrives as the single cell of the first table; going through ToString
                // and Convert handles any numeric type the provider returns.
                int iNames = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                if (iNames > 1)
                    return SetupDeleteNameQuery(nameID);
                else if (iNames == 1)
                    return SetupDeletePlaceQuery(placeID);
                else return false;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Asks for confirmation with the shown name and its ID, then deletes that single GeoName
        /// row. It is reached from SetupDeleteQuery when the place keeps other names.
        /// </summary>
        private bool SetupDeleteNameQuery(string nameID) 
        {
            if (nameID == string.Empty)
            {
                SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceName);
                return false;
            }
            string Message = string.Format(DiversityGazetteer.Properties.Resources.StrDeleteName, this.textBoxNameValue.Text, nameID);
            if (!SetRequest(Message))
                return false;
            string[] TableName = { "[GeoName]", "GN" };
            string[] Condition = { "GN.NameID", "=", "" };
            try
            {
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query Query = new DiversityDatabaseQuery.Query();
                // The alias goes to DELETE and the bracketed table with the same alias to FROM,
                // matching the DELETE alias FROM table alias form used in SaveProjectSettings.
                Query.DeleteAddTable = TableName[1];
                Query.FromAddTable = TableName;
                Condition[2] = nameID;
                Query.WhereAddOperation = Condition;
                m_DatabaseQuery.m_Queries.Add(Query);
                m_DataSet = m_DatabaseQuery.Query();
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes a whole GeoPlace row after confirmation. SetupDeleteQuery calls it when this is
        /// the place's last name, so nothing here deletes GeoName rows itself.
        /// </summary>
        private bool SetupDeletePlaceQuery(string placeID)
        {
            if (placeID == string.Empty)
            {
                SetError(null, DiversityGazetteer.Properties.Resources.ErrMissingPlaceName);
                return false;
            }
            if (!SetRequest(DiversityGazetteer.Properties.Resources.StrDeletePlace))
                return false;
            string[] TableName = { "[GeoPlace]", "GP" };
            string[] Condition = { "GP.PlaceID", "=", "" };
            try
            {
                m_DatabaseQuery.m_Queries.Clear();
                DiversityDatabaseQuery.Query Query = new DiversityDatabaseQuery.Query();
                Query.DeleteAddTable = TableName[1];
                Query.FromAddTable = TableName;
                Condition[2] = placeID;
                Query.WhereAddOperation = Condition;
                m_DatabaseQuery.m_Queries.Add(Query);
                m_DataSet = m_DatabaseQuery.Query();
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Projects
        /// <summary>
        /// Makes the project links of one name match listBoxProjects. It first deletes the link for
        /// every project in either list, then inserts one link per project in listBoxProjects.
        /// Deleting before inserting keeps a project listed before and after from getting a second
        /// link.
        /// </summary>
        private void SaveProjectSettings(string nameID)
        {
            // Delete Project entries
            string Query = "DELETE GP FROM [GeoProject] GP WHERE (GP.ProjectID = {0}) AND (GP.NameID = {1})";
            foreach (System.Windows.Controls.ListBoxItem LI in this.listBoxOtherProjects.Items)
            {
                try
                {
                    // DataContext must hold a boxed int. Any other content throws here, and the
                    // empty catch skips that item without a message.
                    int ProjectID = (int)LI.DataContext;
                    m_DatabaseQuery.Query(string.Format(Query, ProjectID, nameID));
                }
                catch { }
            }
            foreach (System.Windows.Controls.ListBoxItem LI in this.listBoxProjects.Items)
            {
                try
                {
                    int ProjectID = (int)LI.DataContext;
                    m_DatabaseQuery.Query(string.Format(Query, ProjectID, nameID));
                }
                catch { }
            }
            // insert new entries
            Query = "INSERT INTO GeoProject (ProjectID,NameID) VALUES ({0},{1})";
            // Only the assigned list is inserted, so projects in listBoxOtherProjects end with no
            // link to this name.
            foreach (System.Windows.Controls.ListBoxItem LI in this.listBoxProjects.Items)
            {
                try
                {
                    int ProjectID = (int)LI.DataContext;
                    m_DatabaseQuery.Query(string.Format(Query, ProjectID, nameID));
                }
                catch { }
            }
        }
        #endregion
        #region Queries

        /// <summary>
        /// Builds and runs the main search over GeoName GN joined with GeoPlace GP, with the
        /// filters of all visible grids added to its WHERE. Count returns COUNT(*) over names with
        /// NameID &gt; 0. Places returns the next page: the first m_NumberOfResults names with
        /// NameID above m_LastNameIdShown, in ascending order. PlacesDesc returns the page before:
        /// NameID below m_FirstNameIdShown, in descending order.
        /// </summary>
        private DataSet SetupQuery(QueryType queryType)
        {
            string[] TablePairGN = { "GeoName", "GN" };
            string[] TablePairGP = { "GeoPlace", "GP" };
            string[] NameIdConditionPair = { "GN.NameID", ">", "0" };
            string[] JoinConditionPair = { "GP.PlaceID", "=", "GN.PlaceID" };
            // An empty direction means the builder's default ascending order; only PlacesDesc sets
            // DESC.
            string[] OrderPair = { "GN.NameID", "" };
            m_DatabaseQuery.m_Queries.Clear();
            DiversityDatabaseQuery.Query Query = new DiversityDatabaseQuery.Query();
            switch (queryType)
            {
                case QueryType.Count:
                    Query.SelectAddOption = "COUNT";
                    Query.SelectAddElement = "(*)";
                    break;
                case QueryType.Places:
                    Query.SelectAddOption = "TOP";
                    // TOP and the count are added as two separate options, giving for example TOP
                    // 50 when m_NumberOfResults is 50.
                    Query.SelectAddOption = m_NumberOfResults.ToString();
                    // The result columns are 0 Name, 1 Geography, 2 PlaceType, 3 NameID, 4
                    // PlaceID, 5 Latitude, 6 Longitude, 7 LanguageCode, where latitude and
                    // longitude are the centre of the place's bounding envelope.
                    Query.SelectAddElement = "GN.Name";
                    Query.SelectAddElement = "GP.Geography";
                    Query.SelectAddElement = "GP.PlaceType";
                    Query.SelectAddElement = "GN.NameID";
                    Query.SelectAddElement = "GN.PlaceID";
                    Query.SelectAddElement = "GP.Geography.EnvelopeCenter().Lat AS Latitude";
                    Query.SelectAddElement = "GP.Geography.EnvelopeCenter().Long AS Longitude";
                    Query.SelectAddElement = "GN.LanguageCode";
                    // Keyset paging: with 50 results and NameID 1200 as the last one shown, the
                    // next page is the first 50 names with NameID above 1200.
                    NameIdConditionPair[2] = m_LastNameIdShown.ToString();
                    Query.OrderByAddOrder = OrderPair;
                    break;
                case QueryType.PlacesDesc:
                    Query.SelectAddOption = "TOP";
                    Query.SelectAddOption = m_NumberOfResults.ToString();
                    Query.SelectAddElement = "GN.Name";
                    Query.SelectAddElement = "GP.Geography";
                    Query.SelectAddElement = "GP.PlaceType";
                    Query.SelectAddElement = "GN.NameID";
                    Query.SelectAddElement = "GN.PlaceID";
                    Query.SelectAddElement = "GP.Geography.EnvelopeCenter().Lat AS Latitude";
                    Query.SelectAddElement = "GP.Geography.EnvelopeCenter().Long AS Longitude";
                    Query.SelectAddElement = "GN.LanguageCode";
                    NameIdConditionPair[1] = "<";
                    // Paging back reads downward from the first shown ID, so this page comes
                    // newest-first, and the caller must reverse it to show it in ascending order.
                    NameIdConditionPair[2] = m_FirstNameIdShown.ToString();
                    OrderPair[1] = "DESC";
                    Query.OrderByAddOrder = OrderPair;
                    break;
            }
            Query.FromAddTable = TablePairGN;
            Query.FromAddTable = TablePairGP;
            Query.WhereAddOperator = "AND";
            Query.WhereAddOperation = JoinConditionPair;
            Query.WhereAddOperation = NameIdConditionPair;
            // Each filter helper adds its condition only when its grid is visible and set; all
            // conditions are joined with the AND set above.
            SetupQuerySearch(Query);
            SetupQueryCoords(Query);
            SetupQueryPlace(Query);
            SetupQueryProject(Query);
            SetupQueryLanguage(Query);
            SetupQueryPlaceID(Query);
            SetupQueryNameID(Query);
            // Added last: SetupQueryCoords may already have queued the DECLARE and SET of @g,
            // which must run before the SELECT that uses it.
            m_DatabaseQuery.m_Queries.Add(Query);
            return m_DatabaseQuery.Query();
        }

        /// <summary>
        /// Adds the name filter. The label "~" means contains and becomes LIKE N'%text%'; any other
        /// label text is used as the SQL operator itself, with the text as an exact N literal. For
        /// example, "Bad" with "~" becomes GN.Name LIKE N'%Bad%'.
        /// </summary>
        private void SetupQuerySearch(DiversityDatabaseQuery.Query query)
        {
            string[] Condition = { "GN.Name", "", "" };
            if (this.gridQuerySearch.Visibility == System.Windows.Visibility.Visible)
            {
                if ((string)this.labelCondSearch.Content == "~")
                {
                    Condition[1] = "LIKE";
                    Condition[2] = string.Format("N'%{0}%'", this.textBoxSearch.Text.Replace("'", "' + char(39) + '"));
                }
                else
                {
                    Condition[1] = (string)this.labelCondSearch.Content;
                    Condition[2] = string.Format("N'{0}'", this.textBoxSearch.Text.Replace("'", "' + char(39) + '"));
                }
                query.WhereAddOperation = Condition;
            }
        }

        private void SetupQueryCoords(DiversityDatabaseQuery.Query query)
        {
            string[] VariablePair = { "@g", "geography" };
            // Well-known text takes longitude first, so the format gets the longitude box, then
            // the latitude box.
            string[] VariableConditionPair = { "@g", "=", "geography::STGeomFromText('POINT ({0} {1})', 4326)" };
            string[] DistanceConditionPair = { "GP.Geography.STDistance(@g)", "", "" };
            if (this.gridQueryCoords.Visibility == System.Windows.Visibility.Visible
                && this.textBoxLon.Text.Length > 0 && this.textBoxLat.Text.Length > 0)
            {
                DiversityDatabaseQuery.Query QueryDeclareVariable = new DiversityDatabaseQuery.Query();
                QueryDeclareVariable.DeclareAddDeclaration = VariablePair;
                m_DatabaseQuery.m_Queries.Add(QueryDeclareVariable);
                DiversityDatabaseQuery.Query QuerySetVariable = new DiversityDatabaseQuery.Query();
                VariableConditionPair[2] = string.Format(VariableConditionPair[2], this.textBoxLon.Text.Replace("'", "''"), this.textBoxLat.Text.Replace("'", "''"));
                QuerySetVariable.SetAddAssignment = VariableConditionPair;
                m_DatabaseQuery.m_Queries.Add(QuerySetVariable);
                // An empty distance box means 1. The text is parsed with a dot as decimal
                // separator whatever the user's culture, and a comma or letters throw to the
                // caller.
                double dDistance = 1;
                if (this.textBoxDist.Text != string.Empty)
                    dDistance = Convert.ToDouble(this.textBoxDist.Text, System.Globalization.CultureInfo.InvariantCulture);
                DistanceConditionPair[1] = (string)this.labelCondDistance.Content;
                // STDistance on SRID 4326 gives metres, so the entry is treated as kilometres:
                // "2.5" becomes 2500.00. The F2 format with the invariant culture always writes a
                // dot.
                DistanceConditionPair[2] = ((dDistance * 1000)).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                query.WhereAddOperation = DistanceConditionPair;
            }
        }

        /// <summary>
        /// Adds the place type filter unless the empty placeholder at index 0 is selected. The
        /// opening bracket in the column name is closed at the end, so for a database above 10021
        /// the OR test on GeoPlaceType stays grouped: (GP.PlaceType = 'town' OR GP.PlaceID in
        /// (SELECT PlaceID FROM GeoPlaceType where PlaceType = 'town')).
        /// </summary>
        private void SetupQueryPlace(DiversityDatabaseQuery.Query query)
        {
            string[] Condition = { "(GP.PlaceType", "", "" };
            if (this.gridQueryPlace.Visibility == System.Windows.Visibility.Visible && this.comboBoxPlace.SelectedIndex != 0)
            {
                Condition[1] = (string)this.labelCondPlace.Content;
                Condition[2] = string.Format("'{0}'", (this.comboBoxPlace.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext);
                if( this.m_DatabaseVersion > 10021)
                {
                    // Uses the operator from the label again, so a negated operator applies to the
                    // further types as well, while the two tests stay joined by OR.
                    Condition[2] += " OR GP.PlaceID in (SELECT PlaceID FROM GeoPlaceType where PlaceType "
                        + Condition[1] + string.Format(" '{0}'", (this.comboBoxPlace.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext) + ")";
                }
                // Needed in both cases, since the bracket opened in the column name is always
                // present; an older database gets just (GP.PlaceType = 'town').
                Condition[2] += ")";
                query.WhereAddOperation = Condition;
            }
        }

        /// <summary>
        /// Filters by project: it adds GeoProject P to FROM, joins it to the name, and compares
        /// P.ProjectID with the selected ID using the operator from the label. Names without any
        /// project link drop out while this filter is active.
        /// </summary>
        private void SetupQueryProject(DiversityDatabaseQuery.Query query)
        {
            string[] TablePair = { "GeoProject", "P" };
            string[] Condition = { "P.ProjectID", "", "" };
            string[] ConditionPair = { "GN.NameID", "=", "P.NameID" };
            if (this.gridQueryProject.Visibility == System.Windows.Visibility.Visible && this.comboBoxProject.SelectedIndex != 0)
            {
                Condition[1] = (string)this.labelCondProject.Content;
                // The project ID is inserted without quotes, as numeric text from the choice box.
                Condition[2] = (string)(this.comboBoxProject.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext;
                query.WhereAddOperation = Condition;
                query.WhereAddOperation = ConditionPair;
                query.FromAddTable = TablePair;
            }
        }

        /// <summary>
        /// The language counterpart of SetupQueryPlace: the main language code, and for a database
        /// above 10021 also the further languages in GeoNameLanguage, grouped in one bracketed OR
        /// condition.
        /// </summary>
        private void SetupQueryLanguage(DiversityDatabaseQuery.Query query)
        {
            string[] Condition = { "(GN.LanguageCode", "", "" };
            if (this.gridQueryLanguage.Visibility == System.Windows.Visibility.Visible && this.comboBoxLanguage.SelectedIndex != 0)
            {
                Condition[1] = (string)this.labelCondLanguage.Content;
                Condition[2] = string.Format("'{0}'", (this.comboBoxLanguage.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext);
                if( this.m_DatabaseVersion > 10021)
                {
                    Condition[2] += " OR GN.NameID in (SELECT NameID FROM GeoNameLanguage where LanguageCode "
                        + Condition[1] + string.Format(" '{0}'", (this.comboBoxLanguage.SelectedItem as System.Windows.Controls.ComboBoxItem).DataContext) + ")";
                }
                Condition[2] += ")";
                query.WhereAddOperation = Condition;
            }
        }

        /// <summary>
        /// Adds a PlaceID comparison only when CheckNumericInput accepts the box, so an empty or
        /// non-numeric entry adds no condition instead of breaking the SQL.
        /// </summary>
        private void SetupQueryPlaceID(DiversityDatabaseQuery.Query query)
        {
            string[] Condition = { "GP.PlaceID", "=", "" };
            if (this.gridQueryPlaceID.Visibility == System.Windows.Visibility.Visible && CheckNumericInput(textBoxQueryPlaceID))
            {
                Condition[1] = (string)this.labelCondQueryPlaceID.Content;
                Condition[2] = this.textBoxQueryPlaceID.Text;
                query.WhereAddOperation = Condition;
            }
        }

        /// <summary>
        /// Same as the PlaceID filter, for GN.NameID, with the operator taken from its own label.
        /// </summary>
        private void SetupQueryNameID(DiversityDatabaseQuery.Query query)
        {
            string[] Condition = { "GN.NameID", "=", "" };
            if (this.gridQueryNameID.Visibility == System.Windows.Visibility.Visible && CheckNumericInput(textBoxQueryNameID))
            {
                Condition[1] = (string)this.labelCondQueryNameID.Content;
                Condition[2] = this.textBoxQueryNameID.Text;
                query.WhereAddOperation = Condition;
            }
        }

        #endregion

        #region SQL templates
        // Filled with string.Format by their callers; the tables and columns come with the update scripts
        // (Properties/UpdateScripts). A place's name in lists is its preferred name, else its first name.

        // {0} PlaceID | col0 PreferredNameID
        private const string StrQueryGetPreferredNameId = "SELECT GP.PreferredNameID FROM GeoPlace GP WHERE GP.PlaceID = {0}";

        // {0} PlaceID | col0 Name, col1 NameID: all names of the place
        private const string StrQueryOtherNamesOfPlace = "SELECT GN.Name, GN.NameID FROM GeoName GN WHERE GN.PlaceID = {0} ORDER BY GN.Name, GN.NameID";

        // {0} NameID, {1} PlaceID: only a name of that place becomes its preferred name
        private const string StrQuerySetPreferredNameId = "UPDATE GP SET GP.PreferredNameID = {0} FROM GeoPlace GP WHERE GP.PlaceID = {1}"
            + " AND EXISTS (SELECT * FROM GeoName GN WHERE GN.NameID = {0} AND GN.PlaceID = GP.PlaceID)";

        // {0} PlaceID | col0 SuperiorPlaceID
        private const string StrQueryGetSuperiorPlaceId = "SELECT GP.SuperiorPlaceID FROM GeoPlace GP WHERE GP.PlaceID = {0}";

        // {0} superior PlaceID or NULL, {1} PlaceID: refused (no row changed) when the place is the superior or lies above it
        private const string StrQuerySetSuperiorPlaceId = "WITH Superiors (PlaceID, SuperiorPlaceID, Path) AS ("
            + "SELECT GP.PlaceID, GP.SuperiorPlaceID, CAST('/' + CAST(GP.PlaceID AS varchar(20)) + '/' AS varchar(max)) FROM GeoPlace GP WHERE GP.PlaceID = {0}"
            + " UNION ALL SELECT GP.PlaceID, GP.SuperiorPlaceID, S.Path + CAST(GP.PlaceID AS varchar(20)) + '/'"
            + " FROM Superiors S INNER JOIN GeoPlace GP ON GP.PlaceID = S.SuperiorPlaceID"
            + " WHERE S.Path NOT LIKE '%/' + CAST(GP.PlaceID AS varchar(20)) + '/%')"
            + " UPDATE GP SET GP.SuperiorPlaceID = {0} FROM GeoPlace GP WHERE GP.PlaceID = {1}"
            + " AND NOT EXISTS (SELECT * FROM Superiors S WHERE S.PlaceID = {1})";

        // {0} NameID | col0 LanguageCode
        private const string StrQueryGetLanguageCode = "SELECT GN.LanguageCode FROM GeoName GN WHERE GN.NameID = {0}";

        // {0} NameID | col0 LanguageCode of each further language of the name
        private const string StrQueryGetGeoNameLanguages = "SELECT GNL.LanguageCode FROM GeoNameLanguage GNL WHERE GNL.NameID = {0} ORDER BY GNL.LanguageCode";

        // {0} PlaceID | col0 PlaceType of each further place type of the place
        private const string StrQueryGetGeoPlaceTypes = "SELECT GPT.PlaceType FROM GeoPlaceType GPT WHERE GPT.PlaceID = {0} ORDER BY GPT.PlaceType";

        // {0} NameID, {1} "" (from the name's place upward) or " DESC" (from the top down)
        // | col0 Level (0 = the name's place), col1 Name, col2 PlaceType, col3 NameID, col4 PlaceID, col5 LanguageCode;
        // the name's place is shown under the given name, the places above under their preferred names
        private const string StrQueryNameSuperiorList = "WITH Superiors (Level, PlaceID, SuperiorPlaceID, Path) AS ("
            + "SELECT 0, GP.PlaceID, GP.SuperiorPlaceID, CAST('/' + CAST(GP.PlaceID AS varchar(20)) + '/' AS varchar(max))"
            + " FROM GeoName GN INNER JOIN GeoPlace GP ON GP.PlaceID = GN.PlaceID WHERE GN.NameID = {0}"
            + " UNION ALL SELECT S.Level + 1, GP.PlaceID, GP.SuperiorPlaceID, S.Path + CAST(GP.PlaceID AS varchar(20)) + '/'"
            + " FROM Superiors S INNER JOIN GeoPlace GP ON GP.PlaceID = S.SuperiorPlaceID"
            + " WHERE S.Path NOT LIKE '%/' + CAST(GP.PlaceID AS varchar(20)) + '/%')"
            + " SELECT S.Level, N.Name, GP.PlaceType, N.NameID, GP.PlaceID, N.LanguageCode"
            + " FROM Superiors S INNER JOIN GeoPlace GP ON GP.PlaceID = S.PlaceID"
            + " CROSS APPLY (SELECT TOP 1 GN.Name, GN.NameID, GN.LanguageCode FROM GeoName GN WHERE GN.PlaceID = GP.PlaceID"
            + " ORDER BY CASE WHEN S.Level = 0 AND GN.NameID = {0} THEN 0 WHEN GN.NameID = GP.PreferredNameID THEN 1 ELSE 2 END, GN.NameID) N"
            + " ORDER BY S.Level{1}";

        // {0} NameID | col0 HierarchyList (no row when it is empty)
        private const string StrQueryNameHierarchyList = "SELECT GN.HierarchyList FROM GeoName GN WHERE GN.NameID = {0} AND GN.HierarchyList IS NOT NULL AND GN.HierarchyList <> N''";

        // {0} NameID | col0 PlaceID
        private const string StrQueryNamePlaceID = "SELECT GN.PlaceID FROM GeoName GN WHERE GN.NameID = {0}";

        // {0} PlaceID | the places whose superior it is: col0 Name, col1 PlaceType, col2 NameID, col3 PlaceID, col4 LanguageCode,
        // col5 Latitude, col6 Longitude (float, centre of the envelope), col7 Geography
        private const string StrQueryNameInferiorList = "SELECT N.Name, GP.PlaceType, N.NameID, GP.PlaceID, N.LanguageCode"
            + ", GP.Geography.EnvelopeCenter().Lat AS Latitude, GP.Geography.EnvelopeCenter().Long AS Longitude, GP.Geography"
            + " FROM GeoPlace GP"
            + " CROSS APPLY (SELECT TOP 1 GN.Name, GN.NameID, GN.LanguageCode FROM GeoName GN WHERE GN.PlaceID = GP.PlaceID"
            + " ORDER BY CASE WHEN GN.NameID = GP.PreferredNameID THEN 0 ELSE 1 END, GN.NameID) N"
            + " WHERE GP.SuperiorPlaceID = {0} ORDER BY N.Name";

        // {0} NameID / PlaceID | col0 Notes (no row when there are none)
        private const string StrQueryGetNameNotes = "SELECT GN.Notes FROM GeoName GN WHERE GN.NameID = {0} AND GN.Notes IS NOT NULL";
        /// <summary>
        /// Read by SearchNotes with the PlaceID; NULL notes give no row, so the box is cleared
        /// instead of meeting DBNull.
        /// </summary>
        private const string StrQueryGetPlaceNotes = "SELECT GP.Notes FROM GeoPlace GP WHERE GP.PlaceID = {0} AND GP.Notes IS NOT NULL";

        // {0} text (quotes already escaped by the caller), {1} NameID / PlaceID
        private const string StrQuerySetNameNotes = "UPDATE GN SET GN.Notes = N'{0}' FROM GeoName GN WHERE GN.NameID = {1}";
        /// <summary>
        /// Used by SetNotesPlace for non-empty text.
        /// </summary>
        private const string StrQuerySetPlaceNotes = "UPDATE GP SET GP.Notes = N'{0}' FROM GeoPlace GP WHERE GP.PlaceID = {1}";

        // {0} NameID / PlaceID
        private const string StrQueryDeleteNameNotes = "UPDATE GN SET GN.Notes = NULL FROM GeoName GN WHERE GN.NameID = {0}";
        /// <summary>
        /// Used by SetNotesPlace when the text is empty.
        /// </summary>
        private const string StrQueryDeletePlaceNotes = "UPDATE GP SET GP.Notes = NULL FROM GeoPlace GP WHERE GP.PlaceID = {0}";

        // {0} text (quotes already escaped by the caller), {1} NameID / {0} NameID
        private const string StrQuerySetHierarchyList = "UPDATE GN SET GN.HierarchyList = N'{0}' FROM GeoName GN WHERE GN.NameID = {1}";
        /// <summary>
        /// Used by SetHierarchyList only after the user has confirmed deleting the list.
        /// </summary>
        private const string StrQueryDeleteHierarchyList = "UPDATE GN SET GN.HierarchyList = NULL FROM GeoName GN WHERE GN.NameID = {0}";

        // No placeholders. Walks SuperiorPlaceID upward from every place and fills GeoCache (Country: name of the nearest
        // country at or above the place; HierarchyPlaceToCountry "Place, Region, Country"; HierarchyCountryToPlace reversed)
        // and GeoPlace.CountryPlaceID_Cache / RegionPlaceID_Cache. The hierarchy ends at the country (all places above it
        // when there is none); continents above are added when the setting HierarchyIncludesContinent is 1.
        private const string StrQueryUpdateHierarchyCache = "SET NOCOUNT ON;"
            + " DECLARE @IncludeContinent int;"
            + " SELECT @IncludeContinent = CASE WHEN GS.Value = N'1' THEN 1 ELSE 0 END FROM GeoSetting GS WHERE GS.Setting = N'HierarchyIncludesContinent';"
            + " SET @IncludeContinent = ISNULL(@IncludeContinent, 0);"
            + " INSERT INTO GeoCache (PlaceID) SELECT GP.PlaceID FROM GeoPlace GP WHERE NOT EXISTS (SELECT * FROM GeoCache GC WHERE GC.PlaceID = GP.PlaceID);"
            + " WITH Chain (StartPlaceID, PlaceID, SuperiorPlaceID, Level, Path) AS ("
            + "SELECT GP.PlaceID, GP.PlaceID, GP.SuperiorPlaceID, 0, CAST('/' + CAST(GP.PlaceID AS varchar(20)) + '/' AS varchar(max)) FROM GeoPlace GP"
            + " UNION ALL SELECT C.StartPlaceID, GP.PlaceID, GP.SuperiorPlaceID, C.Level + 1, C.Path + CAST(GP.PlaceID AS varchar(20)) + '/'"
            + " FROM Chain C INNER JOIN GeoPlace GP ON GP.PlaceID = C.SuperiorPlaceID"
            + " WHERE C.Path NOT LIKE '%/' + CAST(GP.PlaceID AS varchar(20)) + '/%')"
            + " SELECT C.StartPlaceID, C.PlaceID, C.Level, GP.PlaceType, N.Name, CAST(0 AS bit) AS InHierarchy INTO #Chain"
            + " FROM Chain C INNER JOIN GeoPlace GP ON GP.PlaceID = C.PlaceID"
            + " OUTER APPLY (SELECT TOP 1 GN.Name FROM GeoName GN WHERE GN.PlaceID = GP.PlaceID"
            + " ORDER BY CASE WHEN GN.NameID = GP.PreferredNameID THEN 0 ELSE 1 END, GN.NameID) N"
            + " OPTION (MAXRECURSION 0);"
            + " SELECT C.StartPlaceID AS PlaceID, MIN(CASE WHEN C.PlaceType = N'country' THEN C.Level END) AS CountryLevel, CAST(NULL AS int) AS RegionLevel"
            + " INTO #Levels FROM #Chain C GROUP BY C.StartPlaceID;"
            + " UPDATE L SET L.RegionLevel = (SELECT MIN(C.Level) FROM #Chain C WHERE C.StartPlaceID = L.PlaceID AND C.PlaceType = N'region'"
            + " AND C.Level < ISNULL(L.CountryLevel, 2147483647)) FROM #Levels L;"
            + " UPDATE C SET C.InHierarchy = 1 FROM #Chain C INNER JOIN #Levels L ON L.PlaceID = C.StartPlaceID"
            + " WHERE C.Name IS NOT NULL AND (C.Level = 0 OR (C.PlaceType = N'continent' AND @IncludeContinent = 1)"
            + " OR (ISNULL(C.PlaceType, N'') <> N'continent' AND C.Level <= ISNULL(L.CountryLevel, 2147483647)));"
            + " UPDATE GC SET GC.Country = CP.Name, GC.HierarchyPlaceToCountry = UP.Hierarchy, GC.HierarchyCountryToPlace = DOWN.Hierarchy"
            + " FROM GeoCache GC INNER JOIN #Levels L ON L.PlaceID = GC.PlaceID"
            + " LEFT OUTER JOIN #Chain CP ON CP.StartPlaceID = L.PlaceID AND CP.Level = L.CountryLevel"
            + " OUTER APPLY (SELECT STRING_AGG(CAST(C.Name AS nvarchar(max)), N', ') WITHIN GROUP (ORDER BY C.Level) AS Hierarchy"
            + " FROM #Chain C WHERE C.StartPlaceID = L.PlaceID AND C.InHierarchy = 1) UP"
            + " OUTER APPLY (SELECT STRING_AGG(CAST(C.Name AS nvarchar(max)), N', ') WITHIN GROUP (ORDER BY C.Level DESC) AS Hierarchy"
            + " FROM #Chain C WHERE C.StartPlaceID = L.PlaceID AND C.InHierarchy = 1) DOWN;"
            + " UPDATE GP SET GP.CountryPlaceID_Cache = CP.PlaceID, GP.RegionPlaceID_Cache = RP.PlaceID"
            + " FROM GeoPlace GP INNER JOIN #Levels L ON L.PlaceID = GP.PlaceID"
            + " LEFT OUTER JOIN #Chain CP ON CP.StartPlaceID = L.PlaceID AND CP.Level = L.CountryLevel"
            + " LEFT OUTER JOIN #Chain RP ON RP.StartPlaceID = L.PlaceID AND RP.Level = L.RegionLevel;"
            + " DROP TABLE #Levels;"
            + " DROP TABLE #Chain;";

        // No placeholders. Names without a hierarchy list get the cached hierarchy of their place.
        private const string StrQueryUpdateHierarchyCacheAddHierarchyList = "UPDATE GN SET GN.HierarchyList = GC.HierarchyPlaceToCountry"
            + " FROM GeoName GN INNER JOIN GeoCache GC ON GC.PlaceID = GN.PlaceID"
            + " WHERE ISNULL(GN.HierarchyList, N'') = N'' AND ISNULL(GC.HierarchyPlaceToCountry, N'') <> N''";

        // No placeholders | scalar 1 when continents are included in the hierarchy, else 0 (no row: not included)
        private const string StrQueryHierarchyContinentsIncluded = "SELECT CASE WHEN GS.Value = N'1' THEN 1 ELSE 0 END FROM GeoSetting GS WHERE GS.Setting = N'HierarchyIncludesContinent'";

        // No placeholders: set the continent setting (takes effect with the next hierarchy cache update)
        private const string StrQuerySetHierarchyIncludeContinent = "UPDATE GS SET GS.Value = N'1' FROM GeoSetting GS WHERE GS.Setting = N'HierarchyIncludesContinent'";
        /// <summary>
        /// Run by Hierarchy_ExcludeContinent; like the include statement, it changes only an
        /// existing setting row and inserts none.
        /// </summary>
        private const string StrQuerySetHierarchyExcludeContinent = "UPDATE GS SET GS.Value = N'0' FROM GeoSetting GS WHERE GS.Setting = N'HierarchyIncludesContinent'";
        #endregion

        #region Connection, update, hierarchy and backup handlers
        /// <summary>
        /// Connects in a fixed order: the connection dialog, a new query object on the chosen
        /// connection, a connection check, the schema version, the editor role, and then the choice
        /// boxes. The version has to be read first, because FillChoiceBoxes does nothing while it
        /// is 0.
        /// </summary>
        private void menuItemConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                DiversityWorkbench.Forms.FormConnectToDatabase FormConnect = new DiversityWorkbench.Forms.FormConnectToDatabase();
                if (FormConnect.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                // Replaces the query object, so later queries use the newly chosen database.
                m_DatabaseQuery = new DiversityDatabaseQuery.DatabaseQuery(DiversityWorkbench.Settings.ConnectionString);
                if (!m_DatabaseQuery.CheckConnection(DiversityWorkbench.Settings.ConnectionString))
                {
                    SetError(null, DiversityGazetteer.Properties.Resources.ErrConnect);
                    return;
                }
                m_DatabaseVersion = CheckDatabaseVersion();
                // The user can edit when they belong to the DiversityGazetteerEditor role or own
                // the database; any scalar other than "1" means read-only.
                m_IsEditor = DiversityWorkbench.FormFunctions.SqlExecuteScalar("SELECT CASE WHEN IS_ROLEMEMBER(N'DiversityGazetteerEditor') = 1"
                    + " OR IS_ROLEMEMBER(N'db_owner') = 1 THEN 1 ELSE 0 END", false) == "1";
                FillChoiceBoxes();
                menuItemConnect.ToolTip = SetToolTip(DiversityGazetteer.Properties.Resources.ttMenuItemConnected);
            }
            catch (Exception ex)
            {
                SetError(ex, DiversityGazetteer.Properties.Resources.ErrConnect + StrCR + ex.Message);
            }
        }

        /// <summary>
        /// Fills the choice boxes of place types, languages and projects. A database without dbo.Version() has no
        /// gazetteer tables yet: it gets them by Administration - Update database, which fills the boxes then.
        /// </summary>
        private void FillChoiceBoxes()
        {
            if (m_DatabaseVersion > 0)
            {
                // Place types follow their display order first and their text second; languages
                // are sorted by text only.
                string QueryPlaceTypes = "SELECT DisplayText, Code FROM GeoPlaceType_Enum ORDER BY DisplayOrder, DisplayText";
                string QueryLanguages = "SELECT DisplayText, Code FROM GeoLanguageCode_Enum ORDER BY DisplayText";
                FillChoiceBox(comboBoxPlace, QueryPlaceTypes);
                FillChoiceBox(comboBoxInfoPlaceType, QueryPlaceTypes);
                FillChoiceBox(comboBoxLanguage, QueryLanguages);
                FillChoiceBox(comboBoxInfoLanguage, QueryLanguages);
                // Offers only projects that the current database user is listed for in
                // ProjectUser.
                FillChoiceBox(comboBoxProject, "SELECT P.Project, P.ProjectID FROM ProjectProxy P INNER JOIN ProjectUser PU ON PU.ProjectID = P.ProjectID"
                    + " WHERE PU.LoginName = USER_NAME() ORDER BY P.Project");
                // selecting the placeholders is no edit
                ResetButtonSavePlace();
            }
        }

        /// <summary>
        /// Fills a choice box: first the empty placeholder (DataContext ""), then one item per row of the query,
        /// with column 0 as the shown text and column 1, as a string, as the stored code in DataContext.
        /// </summary>
        private void FillChoiceBox(System.Windows.Controls.ComboBox comboBox, string query)
        {
            comboBox.Items.Clear();
            comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = string.Empty, DataContext = string.Empty });
            m_DataSet = m_DatabaseQuery.Query(query);
            if (m_DataSet.Tables.Count > 0)
            {
                foreach (DataRow r in m_DataSet.Tables[0].Rows)
                {
                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = r[0].ToString(), DataContext = r[1].ToString() });
                }
            }
            // Selects the empty placeholder, which the search filters skip (SelectedIndex 0) and
            // which SetupInsertQuery rejects as a missing choice.
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs the update dialog, then re-reads the version and refills the choice boxes, so a
        /// database that has just received its tables gets filled boxes at once.
        /// </summary>
        private void menuItemUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                UpdateDatabase();
                m_DatabaseVersion = CheckDatabaseVersion();
                FillChoiceBoxes();
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the hierarchy cache after a confirmation. It shows a wait cursor and a status
        /// text, and pumps messages once so both appear before the blocking call. The finally block
        /// restores both even when the rebuild fails.
        /// </summary>
        private void subMenuItemUpdateHierarchyCache_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SetRequest(DiversityGazetteer.Properties.Resources.StrHierarchyUpdateWarning))
                return;
            try
            {
                windowGazetteer.Cursor = System.Windows.Input.Cursors.Wait;
                labelSaveInfo.Content = DiversityGazetteer.Properties.Resources.StrHierarchyCacheUpdating;
                m_WpfControl.DoEvents();
                UpdateHierarchyCacheQuery();
            }
            catch (Exception ex)
            {
                SetError(ex, ex.ToString() + " - " + ex.Message);
            }
            finally
            {
                labelSaveInfo.Content = string.Empty;
                windowGazetteer.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Toggles the continent setting: if it is on, the user is asked to turn it off, and
        /// otherwise to turn it on. Declining changes nothing, and the cached hierarchy changes
        /// only at its next rebuild.
        /// </summary>
        private void subMenuItemHierarchyIncludeContinent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (HierarchyContinentIncluded())
            {
                if (SetRequest(DiversityGazetteer.Properties.Resources.StrHierarchyExcludeContinentWarning))
                    Hierarchy_ExcludeContinent();
            }
            else if (SetRequest(DiversityGazetteer.Properties.Resources.StrHierarchyIncludeContinentWarning))
                Hierarchy_IncludeContinent();
        }

        /// <summary>
        /// Backs up the connected database to a file named after it with a timestamp, in the form
        /// Name_yyyyMMdd_HHmmss.bak. The success message comes only after the command returns
        /// without error; the catch returns before it, and the finally block still resets the
        /// cursor and status text.
        /// </summary>
        private void subMenuItemBackupDatabase_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SetRequest(DiversityGazetteer.Properties.Resources.StrDatabaseBackup))
                return;
            // no folder: the server writes the file to its default backup folder
            string BackupFile = DiversityWorkbench.Settings.DatabaseName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".bak";
            try
            {
                windowGazetteer.Cursor = System.Windows.Input.Cursors.Wait;
                labelSaveInfo.Content = DiversityGazetteer.Properties.Resources.StrDatabaseBackupInProgress;
                m_WpfControl.DoEvents();
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(DiversityWorkbench.Settings.ConnectionString))
                using (System.Data.SqlClient.SqlCommand BackupCommand = new System.Data.SqlClient.SqlCommand("BACKUP DATABASE @database TO DISK = @file", conn))
                {
                    // CommandTimeout is in seconds, so a backup may run up to an hour before the
                    // client gives up.
                    BackupCommand.CommandTimeout = 3600;
                    // BACKUP DATABASE accepts variables for both the database name and the file,
                    // so they are passed as parameters with the server's name and path lengths.
                    BackupCommand.Parameters.Add("@database", SqlDbType.NVarChar, 128).Value = DiversityWorkbench.Settings.DatabaseName;
                    BackupCommand.Parameters.Add("@file", SqlDbType.NVarChar, 260).Value = BackupFile;
                    conn.Open();
                    BackupCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SetError(ex, string.Format(DiversityGazetteer.Properties.Resources.StrDatabaseBackupFailed, ex.Message));
                return;
            }
            finally
            {
                labelSaveInfo.Content = string.Empty;
                windowGazetteer.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            System.Windows.MessageBox.Show(string.Format(DiversityGazetteer.Properties.Resources.StrDatabaseBackupSuccessful, BackupFile));
        }
        #endregion
    }
}
