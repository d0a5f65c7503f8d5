/*
 * Handles the gazetteer window's events: it stores shapes from the map control as new places,
 * edits the names, hierarchy and projects of the shown place, pages through search results and
 * opens the menu dialogs. The shown place and name IDs live in labelPlaceIDValue and
 * labelNameIDValue, and the delete, save, add-name and parent handlers read them from there.
 * Paging uses m_StartIndex, m_EndIndex and m_NumberOfEntries; each paging button recounts whenever
 * IsQueryTop reports that the query was reset. Any change to a query criterion calls
 * ResetQueryTop, so the next paging click starts from a fresh count. Edits to place fields call
 * HighlightButtonSavePlace, and a successful save calls ResetButtonSavePlace.
 */
using DiversityWorkbench;
using DiversityWorkbench.Forms;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfSamplingPlotPage;

namespace DiversityGazetteer
{
    public partial class Gazetteer : Window
    {
        #region Saving


        #region Event handlers

        /// <summary>
        /// Inserts the map's geo objects as new places. They come one map object at a time or all
        /// at once, depending on the incremental checkbox, and each may first be split as the radio
        /// buttons choose. The user confirms once, for the first object. Later inserts go ahead
        /// without asking unless an insert fails.
        /// </summary>
        private void menuItemNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Makes sure the insert question is asked only once per click, however many
                // objects or parts follow.
                bool First = true;
                // The casts from bool? assume the radio buttons and checkbox are never in the
                // indeterminate state.
                m_SingleGeoObjects = (bool)radioButtonSingleObjects.IsChecked;
                m_GeometryCollection = (bool)radioButtonGeometryCollection.IsChecked;
                m_IncrementalGeoObjects = (bool)checkBoxIncremental.IsChecked;

                // The incremental path fetches one map object per index, splits only that object
                // and inserts its parts. The other path fetches every object in a single call.
                if (m_IncrementalGeoObjects)
                {
                    int i = 0;
                    GeoObject oGeoObject = new GeoObject();
                    // The call fills oGeoObject for index i and returns false once no object is
                    // left, which ends the loop.
                    while (m_WpfControl.WpfGetGeoObjectByIndex(ref oGeoObject, ref i))
                    {
                        // The list is cleared on each pass, so the split methods below work only
                        // on the current map object's parts.
                        m_GeoObjects.Clear();
                        m_GeoObjects.Add(oGeoObject);
                        // Both split flags are checked in turn, the single-object split first and
                        // the geometry-collection split second.
                        if (m_SingleGeoObjects) SplitMultiGeoObjectsToSingleObjects();
                        if (m_GeometryCollection) SplitMultiGeoObjectsToGeometryCollection();
                        foreach (GeoObject GO in m_GeoObjects)
                        {
                            // An empty DisplayText leaves the textbox unchanged. For example, if
                            // objects A ("Lake") and B ("") are inserted in that order, B is saved
                            // under the name "Lake".
                            if (GO.DisplayText != string.Empty)
                            { textBoxNameValue.Text = GO.DisplayText; }
                            labelNameIDValue.Content = string.Empty;
                            labelPlaceIDValue.Content = string.Empty;
                            labelCoordinatesValue.Content = string.Empty;
                            if (First)
                            {
                                // Declining the first confirmation clears the name and leaves
                                // without inserting anything. This early return skips the reset of
                                // the save button at the end of the method.
                                if (!SetRequest(string.Format(Properties.Resources.StrInsertNewPlace, textBoxNameValue.Text)))
                                {
                                    textBoxNameValue.Text = string.Empty;
                                    return;
                                }
                            }
                            First = false;
                            labelSaveInfo.Content = GO.DisplayText;
                            // A failed insert lets the user decide whether to go on with the next
                            // part. Declining resets the save state and stops the whole loop.
                            if (!SetupInsertQuery(GO.Identifier, textBoxNameValue.Text, GO.GeometryData))
                            {
                                if (!SetRequest(Properties.Resources.StrContinueWithNext))
                                {
                                    ResetButtonSavePlace();
                                    labelSaveInfo.Content = string.Empty;
                                    return;
                                }
                            }
                        }
                        // one index a map object, however many parts it was split into
                        i++;
                    }

                }
                else
                {
                    // The call replaces m_GeoObjects with the list from the map, so any earlier
                    // contents are dropped.
                    m_WpfControl.WpfGetGeoObjects(out m_GeoObjects);
                    if (m_GeoObjects.Count > 0)
                    {
                        if (m_SingleGeoObjects) SplitMultiGeoObjectsToSingleObjects();
                        if (m_GeometryCollection) SplitMultiGeoObjectsToGeometryCollection();
                        foreach (GeoObject GO in m_GeoObjects)
                        {
                            if (GO.DisplayText != string.Empty)
                            { textBoxNameValue.Text = GO.DisplayText; }
                            labelNameIDValue.Content = string.Empty;
                            labelPlaceIDValue.Content = string.Empty;
                            labelCoordinatesValue.Content = string.Empty;
                            if (First)
                            {
                                if (!SetRequest(string.Format(Properties.Resources.StrInsertNewPlace, textBoxNameValue.Text)))
                                {
                                    textBoxNameValue.Text = string.Empty;
                                    return;
                                }
                            }
                            First = false;
                            // This path shows the textbox name, while the incremental path shows
                            // GO.DisplayText. The two differ when DisplayText is empty.
                            labelSaveInfo.Content = textBoxNameValue.Text;
                            // The && chain short-circuits: the user is asked about continuing only
                            // when an insert fails and more than one object is queued. A single
                            // failed object ends the loop without a question.
                            if (!SetupInsertQuery(GO.Identifier, textBoxNameValue.Text, GO.GeometryData)
                                && m_GeoObjects.Count > 1
                                && !SetRequest(Properties.Resources.StrContinueWithNext))
                            { break; }
                        }
                    }
                }
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
            // Reached after a normal finish, a break or a caught exception, but not after the
            // early returns inside the try.
            ResetButtonSavePlace();
            labelSaveInfo.Content = string.Empty;
        }

        /// <summary>
        /// Deletes the shown name and refreshes the place's name list. The name field and the save
        /// highlight are cleared only when SetupDeleteQuery reports success.
        /// </summary>
        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only a null place ID is rejected here. An empty string passes on to
            // SetupDeleteQuery. The name ID label must also be non-null, or the ToString call
            // throws.
            if (labelPlaceIDValue.Content != null)
            {
                string placeID = labelPlaceIDValue.Content.ToString();
                if (SetupDeleteQuery(labelNameIDValue.Content.ToString(), placeID))
                {
                    SearchAllNamesOfPlace(placeID);
                    textBoxNameValue.Text = string.Empty;
                    labelNameIDValue.Content = string.Empty;
                    ResetButtonSavePlace();
                }
            }
            else
            { SetError(null, Properties.Resources.ErrNoPlaceNameSelected); }
        }

        /// <summary>
        /// Saves the edited name data and may then offer to replace the place geometry with the
        /// first map object's geometry. Each failed check stops the save before anything is
        /// written.
        /// </summary>
        private void menuItemSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing or empty place ID means no place is loaded, so there is nothing to
                // update.
                if (labelPlaceIDValue.Content == null || labelPlaceIDValue.Content.ToString() == string.Empty)
                {
                    SetError(null, Properties.Resources.ErrNoPlaceNameSelected);
                    ResetButtonSavePlace();
                    return;
                }

                bool HasGeometry = false;
                // HasGeometry is true only when the map returns objects and the first one carries
                // geometry; in that case the geography update is offered after the name data is
                // saved, instead of asking about missing changes.
                if (m_WpfControl.WpfGetGeoObjects(out m_GeoObjects) && m_GeoObjects[0].GeometryData != string.Empty)
                {
                    HasGeometry = true;
                }

                // A red save menu item is taken as the sign of pending edits. Without red and
                // without geometry the user must confirm, and declining ends the save with nothing
                // written.
                if (menuItemSave.Background != Brushes.Red)
                {
                    if (!HasGeometry)
                    {
                        if (!SetRequest(Properties.Resources.StrNoChanges)) return;
                    }
                }

                // The place type and language combos mark "none chosen" with an empty-string
                // DataContext. With no selected item the cast yields null and the member access
                // throws, which the catch block reports.
                if ((string)(comboBoxInfoPlaceType.SelectedItem as ComboBoxItem).DataContext == string.Empty)
                {
                    SetError(null, Properties.Resources.ErrMissingPlaceType);
                    return;
                }

                if ((string)(comboBoxInfoLanguage.SelectedItem as ComboBoxItem).DataContext == string.Empty)
                {
                    SetError(null, Properties.Resources.ErrMissingLanguage);
                    return;
                }

                // Name data is written before the geography question, so declining the geometry
                // update still keeps the name changes.
                UpdateNameDataEntry();
                if (HasGeometry)
                {
                    if (SetRequest(Properties.Resources.StrUpdateGeography))
                    { UpdatePlaceGeography(m_GeoObjects[0].GeometryData, labelPlaceIDValue.Content.ToString()); }
                }
                ResetButtonSavePlace();
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
        }

        #endregion

        #endregion

        #region Search

        /// <summary>
        /// Results list selection works in two modes. In parent mode an editor sets the picked
        /// result as the superior place of the shown place. Otherwise the picked result's name data
        /// is shown.
        /// </summary>
        private void listBoxResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Map samples are cleared first, in both modes.
            m_WpfControl.WpfClearAllSamples(true);
            if ((bool)buttonSetParent.IsChecked)
            {
                if (m_IsEditor)
                {
                    ListBox oList = sender as ListBox;
                    if (oList.SelectedItem == null) return;
                    ListBoxItem oListBoxItem = (ListBoxItem)oList.SelectedItem;
                    // In parent mode at least two results must be listed. The early returns here
                    // leave the parent toggle checked.
                    if (oListBoxItem == null || listBoxResults.Items.Count <= 1) return;
                    if (oListBoxItem.DataContext != null)
                    {
                        GazetteerItem oGazetteerItem = oListBoxItem.DataContext as GazetteerItem;
                        SetSuperiorPlace(labelPlaceIDValue.Content as string, oGazetteerItem.Name, oGazetteerItem.PlaceID);
                        SearchSuperiorNamesList(labelNameIDValue.Content as string);
                    }
                }
                // The toggle is unchecked after each assignment, and also when the user is not an
                // editor, so each parent assignment needs a fresh click on the toggle.
                buttonSetParent.IsChecked = false;
            }
            else
            { ShowNameData(sender, false); }
        }

        /// <summary>
        /// Runs the selection logic with null event args and then shows the name data with true. In
        /// parent mode a double-click therefore assigns the parent first and then displays the
        /// item.
        /// </summary>
        private void listBoxResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            listBoxResults_SelectionChanged(sender, null);
            ShowNameData(sender, true);
        }

        /// <summary>
        /// Pages backward and fills the list from the descending query. A fresh count is taken when
        /// the query is at its top or bottom.
        /// </summary>
        private void buttonLast_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                windowGazetteer.Cursor = Cursors.Wait;
                m_WpfControl.WpfSetMode(1);
                if (IsQueryTop())
                {
                    m_DataSet = SetupQuery(QueryType.Count);
                    // The count query returns one row with the total in the first cell, which is
                    // parsed into m_NumberOfEntries.
                    m_NumberOfEntries = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                }
                else
                {
                    // Away from the top, the start index steps back by one, unless it is already
                    // 0, and the end index is set one below the new start.
                    if (m_StartIndex > 0)
                    {
                        m_StartIndex--;
                        m_EndIndex = m_StartIndex - 1;
                    }
                }
                // At the bottom the query is reset to the top and recounted before the descending
                // page is loaded.
                if (IsQueryBottom())
                {
                    ResetQueryTop();
                    m_DataSet = SetupQuery(QueryType.Count);
                    m_NumberOfEntries = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                }
                m_DataSet = SetupQuery(QueryType.PlacesDesc);
                ProcessQueryResults(listBoxResults, m_DataSet, false);

            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
            finally { windowGazetteer.Cursor = Cursors.Arrow; }
        }

        /// <summary>
        /// Shows the next page. A reset query is counted first. At the bottom the handler returns
        /// without querying, and the finally block restores the cursor.
        /// </summary>
        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                windowGazetteer.Cursor = Cursors.Wait;
                m_WpfControl.WpfSetMode(1);
                if (IsQueryTop())
                {
                    m_DataSet = SetupQuery(QueryType.Count);
                    m_NumberOfEntries = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                }
                if (IsQueryBottom())
                { windowGazetteer.Cursor = Cursors.Arrow; return; }
                // The new page begins right after the last row of the previous one. For example,
                // an end index of 49 gives a start index of 50.
                m_StartIndex = m_EndIndex + 1;
                m_DataSet = SetupQuery(QueryType.Places);
                ProcessQueryResults(listBoxResults, m_DataSet, false);
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
            finally { windowGazetteer.Cursor = Cursors.Arrow; }
        }

        /// <summary>
        /// Starts a new search: resets the paging state, counts all hits and loads the first page.
        /// </summary>
        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                windowGazetteer.Cursor = Cursors.Wait;
                m_WpfControl.WpfSetMode(1);
                ResetQueryTop();
                m_DataSet = SetupQuery(QueryType.Count);
                m_NumberOfEntries = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                m_DataSet = SetupQuery(QueryType.Places);
                ProcessQueryResults(listBoxResults, m_DataSet, false);
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
            finally { windowGazetteer.Cursor = Cursors.Arrow; }
        }

        /// <summary>
        /// Works like buttonNext, except that m_StartIndex is not moved and ProcessQueryResults
        /// receives true instead of false.
        /// </summary>
        private void buttonMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                windowGazetteer.Cursor = Cursors.Wait;
                m_WpfControl.WpfSetMode(1);
                if (IsQueryTop())
                {
                    m_DataSet = SetupQuery(QueryType.Count);
                    m_NumberOfEntries = Convert.ToInt32(m_DataSet.Tables[0].Rows[0][0].ToString());
                }
                if (IsQueryBottom())
                { windowGazetteer.Cursor = Cursors.Arrow; return; }
                m_DataSet = SetupQuery(QueryType.Places);
                ProcessQueryResults(listBoxResults, m_DataSet, true);
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
            finally { windowGazetteer.Cursor = Cursors.Arrow; }
        }

        /// <summary>
        /// Resetting the query top here makes the next paging click recount before loading rows.
        /// </summary>
        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            ResetQueryTop();
            listBoxResults.Items.Clear();
            groupboxResults.Header = Properties.Resources.LabelResults;
        }

        #endregion

        #region Editor

        /// <summary>
        /// m_MenuMode is set before AdaptGisControlArea runs, so the layout change sees the new
        /// mode.
        /// </summary>
        private void buttonEditor_Checked(object sender, RoutedEventArgs e)
        {
            m_MenuMode = true;
            buttonEditor.Background = Brushes.Gold;
            AdaptGisControlArea();
        }

        private void buttonEditor_Unchecked(object sender, RoutedEventArgs e)
        {
            m_MenuMode = false;
            buttonEditor.Background = Brushes.LightGray;
            AdaptGisControlArea();
        }

        #endregion

        #region Query

        /// <summary>
        /// Each condition handler copies the selected item's content into its matching label. Each
        /// one expects a ComboBoxItem to be selected.
        /// </summary>
        private void comboBoxCondSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondSearch.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondLon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondLon.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondLat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondLat.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondDistance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondDistance.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondPlace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondPlace.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondProject.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondLanguage.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondQueryPlaceID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondQueryPlaceID.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }
        private void comboBoxCondQueryNameID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oCombo = (ComboBox)sender;
            labelCondQueryNameID.Content = (oCombo.SelectedItem as ComboBoxItem).Content;
        }

        /// <summary>
        /// Changes to search criteria reset the query top, so the next paging click counts again
        /// instead of reusing a stale total.
        /// </summary>
        private void textBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetQueryTop();
        }
        /// <summary>
        /// Numeric query fields are checked by CheckNumericInput before the paging state is reset.
        /// </summary>
        private void textBoxQuery_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckNumericInput(sender as TextBox);
            ResetQueryTop();
        }
        private void comboBoxPlace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { ResetQueryTop(); }

        private void comboBoxProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { ResetQueryTop(); }

        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { ResetQueryTop(); }

        private void textBoxQueryPlaceID_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckNumericInput(sender as TextBox);
            ResetQueryTop();
        }

        private void textBoxQueryNameID_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckNumericInput(sender as TextBox);
            ResetQueryTop();

        }
        #endregion

        #region EditorTab "Names"

        /// <summary>
        /// Any edit to the name marks the place as changed and enables adding the text as a further
        /// name.
        /// </summary>
        private void textBoxNameValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightButtonSavePlace();
            buttonAddName.IsEnabled = true;
            buttonAddName.Opacity = 1;
        }

        /// <summary>
        /// Adds the textbox text as a new name of the shown place. A negative ID from
        /// SetupAddNameQuery means the insert did not happen, and nothing else changes.
        /// </summary>
        private void buttonAddName_Click(object sender, RoutedEventArgs e)
        {
            if (labelPlaceIDValue.Content != null)
            {
                string s_PlaceID = labelPlaceIDValue.Content.ToString();
                int i_NameID = SetupAddNameQuery(textBoxNameValue.Text, s_PlaceID);
                if (i_NameID >= 0)
                {
                    // Dimming the add button blocks a second add of the same text until the name
                    // text changes again.
                    buttonAddName.IsEnabled = false;
                    buttonAddName.Opacity = 0.5;
                    SearchAllNamesOfPlace(s_PlaceID);
                    // The project settings are stored for the new name ID returned by the insert.
                    SaveProjectSettings(i_NameID.ToString());
                    ResetButtonSavePlace();
                }
            }
            else
            { SetError(null, Properties.Resources.ErrNoPlaceNameSelected); }
        }
        /// <summary>
        /// Puts the results list into parent mode. The red border and the changed tooltip mark the
        /// mode until selecting a result unchecks it.
        /// </summary>
        private void buttonSetParent_Checked(object sender, RoutedEventArgs e)
        {
            buttonSetParent.BorderBrush = Brushes.Red;
            listBoxResults.ToolTip = SetToolTip(Properties.Resources.ttListBoxSetParent);
        }

        private void buttonSetParent_Unchecked(object sender, RoutedEventArgs e)
        {
            // The normal border is copied from the remove-parent button, so both buttons look the
            // same again.
            buttonSetParent.BorderBrush = buttonRemoveParent.BorderBrush;
            listBoxResults.ToolTip = SetToolTip(Properties.Resources.ttListBoxResults);
        }

        /// <summary>
        /// Removes the shown place's superior place and then refreshes the superior names list.
        /// Does nothing unless the user is an editor.
        /// </summary>
        private void buttonRemoveParent_Click(object sender, RoutedEventArgs e)
        {
            if (m_IsEditor)
            {
                RemoveSuperiorPlace(labelPlaceIDValue.Content as string);
                SearchSuperiorNamesList(labelNameIDValue.Content as string);
            }
        }

        /// <summary>
        /// A right-click makes the selected alias the preferred name. The item's DataContext holds
        /// the name ID as an int and its Content holds the text.
        /// </summary>
        private void listBoxNameAliases_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (m_IsEditor)
                {
                    ListBox oList = sender as ListBox;
                    if (oList.SelectedItem == null) return;
                    ListBoxItem oListBoxItem = (ListBoxItem)oList.SelectedItem;
                    // With only one alias there is nothing to switch, so the handler returns.
                    if (oListBoxItem == null || oList.Items.Count <= 1) return;
                    SetNameAsPreferred((int)oListBoxItem.DataContext, (string)oListBoxItem.Content);
                }
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }
        }

        /// <summary>
        /// A double-click loads the selected alias into the name field and its other data through
        /// UpdateOtherNameDataEntry, using the DataContext as the name ID.
        /// </summary>
        private void listBoxNameAliases_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListBox oList = sender as ListBox;
                if (oList.SelectedItem == null) return;
                ListBoxItem oListBoxItem = (ListBoxItem)oList.SelectedItem;
                if (oListBoxItem == null || oList.Items.Count <= 0) return;
                // TrimChars are stripped from the start of the list text before it goes into the
                // textbox.
                textBoxNameValue.Text = oListBoxItem.Content.ToString().TrimStart(TrimChars);
                UpdateOtherNameDataEntry(oListBoxItem.DataContext.ToString());
                ResetButtonSavePlace();
            }
            catch (Exception ex)
            { SetError(ex, ex.ToString() + " - " + ex.Message); }

        }

        private void listBoxHierarchy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        { ShowNameData(sender, false); }

        /// <summary>
        /// Unlike the single-click handler on the hierarchy list above, this one clears the map
        /// samples before showing the name data.
        /// </summary>
        private void listBoxHierarchyBelow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            m_WpfControl.WpfClearAllSamples(true);
            ShowNameData(sender, true);
        }
        #endregion

        /// <summary>
        /// Changes to the hierarchy text, place type, language and notes only mark the place as
        /// changed. Nothing is written until a save.
        /// </summary>
        private void textBoxHierarchyList_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightButtonSavePlace();
        }

        private void comboBoxInfoPlaceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HighlightButtonSavePlace();
        }

        private void comboBoxInfoLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HighlightButtonSavePlace();
        }

        #region EditorTab "Resources"

        /// <summary>
        /// A double-click in either project list does the same as the matching add or remove
        /// button.
        /// </summary>
        private void listBoxRemoveProject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        { RemoveProject(); }

        private void buttonAddProject_Click(object sender, RoutedEventArgs e)
        { AddProject(); }

        private void buttonRemoveProject_Click(object sender, RoutedEventArgs e)
        { RemoveProject(); }

        private void listBoxAddProject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        { AddProject(); }

        private void textBoxNotesName_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightButtonSavePlace();
        }

        private void textBoxNotesPlace_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightButtonSavePlace();
        }
        #endregion

        #region EditorTab "Parameters"

        private void buttonShowNameParameters_Click(object sender, RoutedEventArgs e)
        {
            SetNameParameters();
        }

        /// <summary>
        /// Unlike menuItemDelete, this handler refreshes the names whatever SetupDeleteQuery
        /// returns, and it leaves the name field and the save highlight unchanged.
        /// </summary>
        private void buttonDeletePlaceName_Click(object sender, RoutedEventArgs e)
        {
            if (labelPlaceIDValue.Content != null)
            {
                string s_PlaceID = labelPlaceIDValue.Content.ToString();
                SetupDeleteQuery(labelNameIDValue.Content.ToString(), s_PlaceID);
                SearchAllNamesOfPlace(s_PlaceID);
            }
            else
            { SetError(null, Properties.Resources.ErrNoPlaceNameSelected); }
        }

        /// <summary>
        /// Writes the name data directly. It skips the place type and language checks and the
        /// geometry update that menuItemSave performs.
        /// </summary>
        private void buttonSavePlace_Click(object sender, RoutedEventArgs e)
        {
            UpdateNameDataEntry();
            ResetButtonSavePlace();
        }

        #endregion

        #region Menu
        /// <summary>
        /// Web pages that the two browser menu items open in FormWebBrowser.
        /// </summary>
        private const string StrUrlDownloadApplications = "http://www.gazetteer-client.example/Portal/Downloads";
        private const string StrUrlInformationModels = "http://www.gazetteer-client.example/Portal/InformationModels";

        /// <summary>
        /// The options dialog is seeded with the current visibility of each query section and the
        /// current hit limit. Its values are applied after it closes, whatever the dialog result.
        /// </summary>
        private void menuItemQueryOptions_Click(object sender, RoutedEventArgs e)
        {
            QueryOptions options = new QueryOptions();
            options.Owner = this;
            options.checkBoxSearch.IsChecked = gridQuerySearch.Visibility == Visibility.Visible;
            options.checkBoxCoords.IsChecked = gridQueryCoords.Visibility == Visibility.Visible;
            options.checkBoxPlace.IsChecked = gridQueryPlace.Visibility == Visibility.Visible;
            options.checkBoxProject.IsChecked = gridQueryProject.Visibility == Visibility.Visible;
            options.checkBoxLanguage.IsChecked = gridQueryLanguage.Visibility == Visibility.Visible;
            options.checkBoxPlaceID.IsChecked = gridQueryPlaceID.Visibility == Visibility.Visible;
            options.checkBoxNameID.IsChecked = gridQueryNameID.Visibility == Visibility.Visible;
            options.textBoxMaxHits.Text = m_NumberOfResults.ToString();
            options.ShowDialog();
            gridQuerySearch.Visibility = options.checkBoxSearch.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryCoords.Visibility = options.checkBoxCoords.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryPlace.Visibility = options.checkBoxPlace.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryProject.Visibility = options.checkBoxProject.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryLanguage.Visibility = options.checkBoxLanguage.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryPlaceID.Visibility = options.checkBoxPlaceID.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            gridQueryNameID.Visibility = options.checkBoxNameID.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            // A new hit limit changes the paging, so the query top is reset and the next click
            // recounts.
            m_NumberOfResults = options.QueryNumberOfResults;
            ResetQueryTop();
        }

        private void menuItemLanguage_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the culture. "de-DE" becomes "en-US", and "en-US" or any other value becomes
            // "de-DE". The UI texts and help keywords are then reloaded.
            m_CultureInfo = m_CultureInfo == "de-DE" ? "en-US" : "de-DE";
            SelectLanguage();
            SetHelpKeywords();
        }

        private void subMenuItemQuit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void subSubMenuItemImportWizard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The import wizard gets the names of both table enums, the main tables first and
                // the gazetteer tables after them.
                System.Collections.Generic.List<string> tables = Enum.GetNames(typeof(ImportWizardMainTables))
                    .Concat(Enum.GetNames(typeof(ImportWizardGazetteersTables))).ToList();
                new FormImportWizard(Properties.Resources.MenuGazetteerData, tables, Settings.ConnectionString, StrHelpfileDiversityGazetteer).ShowDialog();
            }
            catch (Exception ex)
            { SetError(ex, Properties.Resources.ErrImportWizard + StrCR + ex.Message); }
        }

        private void subMenuItemAdministration_Click(object sender, RoutedEventArgs e)
        {
            new FormUserAdministration(Settings.ConnectionString, StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemRenameDatabase_Click(object sender, RoutedEventArgs e)
        {
            // The program goes on with the database under its new name.
            if (new FormRenameDatabase(Settings.ConnectionString, Settings.DatabaseName, StrHelpfileDiversityGazetteer).ShowDialog() == System.Windows.Forms.DialogResult.OK)
            { m_DatabaseQuery = new DiversityDatabaseQuery.DatabaseQuery(Settings.ConnectionString); }
        }

        private void subMenuItemSetBaseURL_Click(object sender, RoutedEventArgs e)
        {
            new FormSetBaseURL(Settings.ConnectionString, StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemDocumentation_Click(object sender, RoutedEventArgs e)
        {
            new FormDocumentation(Settings.ConnectionString, StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemModuleConnections_Click(object sender, RoutedEventArgs e)
        {
            new FormModuleConnections(StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemTransferPreviousSettings_Click(object sender, RoutedEventArgs e)
        {
            new FormTransferPreviousSettings(StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemFeedback_Click(object sender, RoutedEventArgs e)
        {
            // The feedback form receives the database name and this assembly's version.
            new FormFeedback(Settings.DatabaseName, GetType().Assembly.GetName().Version.ToString(), StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemFeedbackHistory_Click(object sender, RoutedEventArgs e)
        {
            new FormFeedbackHistory(Settings.DatabaseName, StrHelpfileDiversityGazetteer).ShowDialog();
        }

        private void subMenuItemInfo_Click(object sender, RoutedEventArgs e)
        {
            // The info dialog shows the assembly name and version and the value returned by the
            // database's dbo.Version() function.
            new FormInfo(GetType().Assembly.GetName().Name, GetType().Assembly.GetName().Version.ToString(),
                FormFunctions.SqlExecuteScalar("SELECT dbo.Version()", false)).ShowDialog();
        }

        private void subMenuItemManual_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help file with no parent control.
            System.Windows.Forms.Help.ShowHelp(null, StrHelpfileDiversityGazetteer);
        }

        private void subMenuItemUpdateVersion_Click(object sender, RoutedEventArgs e)
        {
            UpdateClient();
        }

        private void subSubMenuItemDownloadApplications_Click(object sender, RoutedEventArgs e)
        {
            new FormWebBrowser(StrUrlDownloadApplications).ShowDialog();
        }

        private void subSubMenuItemInformationModels_Click(object sender, RoutedEventArgs e)
        {
            new FormWebBrowser(StrUrlInformationModels).ShowDialog();
        }
        #endregion
    }
}
