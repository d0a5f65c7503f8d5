// Stand-in for the outside library "WpfSamplingPlotPage", the map renderer control of the gazetteer.
// It draws no map: it lists the objects it is given as text and, in editor mode, lets the user type
// objects (a name and a WKT geometry each) that it hands back as its samples.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace WpfSamplingPlotPage
{
    public class GeoObject
    {
        public string Identifier = string.Empty;
        public string DisplayText = string.Empty;
        public string GeometryData;
        public Brush FillBrush;
        public Brush StrokeBrush;
        public byte FillTransparency;
        public byte StrokeTransparency;
        public double StrokeThickness;
        public string PointType;
        public double PointSymbolSize;
    }

    public class WpfControl : UserControl
    {
        #region fields
        private readonly List<GeoObject> m_GeoObjects = new List<GeoObject>();
        private readonly List<GeoObject> m_Samples = new List<GeoObject>();
        private int m_Mode;
        private int m_Zoom;
        private bool m_ViewerMode;
        private readonly TextBlock m_Header = new TextBlock();
        private readonly ListBox m_ObjectList = new ListBox();
        private readonly StackPanel m_Editor = new StackPanel();
        private readonly ListBox m_SampleList = new ListBox { Height = 80 };
        private readonly TextBox m_NameBox = new TextBox();
        private readonly TextBox m_GeometryBox = new TextBox { TextWrapping = TextWrapping.Wrap, MaxHeight = 60, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly Button m_ReplaceButton = new Button { Content = "Replace selected", IsEnabled = false, Margin = new Thickness(4, 2, 0, 2) };
        #endregion

        #region construction
        public WpfControl(string cultureName)
        {
            Language = XmlLanguage.GetLanguage(cultureName);
            Button addButton = new Button { Content = "Add", Margin = new Thickness(0, 2, 0, 2) };
            addButton.Click += buttonAdd_Click;
            m_ReplaceButton.Click += buttonReplace_Click;
            m_SampleList.SelectionChanged += listSamples_SelectionChanged;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(addButton);
            buttons.Children.Add(m_ReplaceButton);
            m_Editor.Children.Add(new TextBlock { Text = "Samples (select one to edit it):" });
            m_Editor.Children.Add(m_SampleList);
            m_Editor.Children.Add(new TextBlock { Text = "Name" });
            m_Editor.Children.Add(m_NameBox);
            m_Editor.Children.Add(new TextBlock { Text = "Geometry (WKT, e.g. POINT(11.58 48.15))" });
            m_Editor.Children.Add(m_GeometryBox);
            m_Editor.Children.Add(buttons);
            DockPanel.SetDock(m_Header, Dock.Top);
            DockPanel.SetDock(m_Editor, Dock.Bottom);
            DockPanel root = new DockPanel { Background = Brushes.White };
            root.Children.Add(m_Header);
            root.Children.Add(m_Editor);
            root.Children.Add(m_ObjectList);
            Content = root;
            ViewerMode = true;
            RefreshList();
        }
        #endregion

        #region mode and view
        public bool ViewerMode
        {
            get { return m_ViewerMode; }
            set
            {
                m_ViewerMode = value;
                m_Editor.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // In viewer mode the caller moves the control 70 px left and 75 px up behind the canvas edges.
                Padding = value ? new Thickness(70, 75, 0, 0) : new Thickness(0);
            }
        }

        public void WpfSetMode(int mode)
        {
            m_Mode = mode;
            RefreshList();
        }

        /// <summary>
        /// The real control re-centers its map page here; the stand-in has none and refreshes its lists.
        /// </summary>
        public void UpdateWebBrowserUriByPos()
        {
            RefreshList();
        }

        public void DoEvents()
        {
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        private void RefreshList()
        {
            m_Header.Text = "Map stand-in, mode " + m_Mode + (m_Zoom > 0 ? ", zoom " + m_Zoom : string.Empty);
            m_ObjectList.Items.Clear();
            foreach (GeoObject geoObject in m_GeoObjects)
                m_ObjectList.Items.Add(geoObject.DisplayText + ": " + geoObject.GeometryData);
            m_SampleList.Items.Clear();
            foreach (GeoObject sample in m_Samples)
                m_SampleList.Items.Add(sample.DisplayText + ": " + sample.GeometryData);
        }
        #endregion

        #region objects
        public void WpfSetMapAndGeoObjects(List<GeoObject> geoObjects)
        {
            WpfSetMapAndGeoObjects(geoObjects, 0);
        }

        public void WpfSetMapAndGeoObjects(List<GeoObject> geoObjects, int zoom)
        {
            m_Zoom = zoom;
            m_GeoObjects.Clear();
            m_GeoObjects.AddRange(geoObjects);
            RefreshList();
        }

        /// <summary>
        /// Fills obj from id, text, stroke colour, fill colour, stroke and fill transparency, stroke thickness,
        /// point type, point size and geometry; rgbValues gets the stroke colour as 0xRRGGBB.
        /// </summary>
        public void SetupGeoObject(ref GeoObject obj, string[] details, ref int rgbValues)
        {
            BrushConverter brushConverter = new BrushConverter();
            obj.Identifier = details[0];
            obj.DisplayText = details[1];
            obj.StrokeBrush = (Brush)brushConverter.ConvertFromString(details[2]);
            obj.FillBrush = (Brush)brushConverter.ConvertFromString(details[3]);
            obj.StrokeTransparency = byte.Parse(details[4], CultureInfo.InvariantCulture);
            obj.FillTransparency = byte.Parse(details[5], CultureInfo.InvariantCulture);
            obj.StrokeThickness = double.Parse(details[6], CultureInfo.InvariantCulture);
            obj.PointType = details[7];
            obj.PointSymbolSize = double.Parse(details[8], CultureInfo.InvariantCulture);
            obj.GeometryData = details[9];
            Color stroke = ((SolidColorBrush)obj.StrokeBrush).Color;
            rgbValues = (stroke.R << 16) | (stroke.G << 8) | stroke.B;
        }
        #endregion

        #region samples
        /// <summary>
        /// Copies the shown objects into the samples, so that their geometry can be edited and handed back.
        /// </summary>
        public void WpfAddSample()
        {
            m_Samples.AddRange(m_GeoObjects);
            RefreshList();
        }

        public void WpfClearAllSamples(bool updateView)
        {
            m_Samples.Clear();
            if (updateView) RefreshList();
        }

        public bool WpfGetGeoObjects(out List<GeoObject> geoObjects)
        {
            geoObjects = new List<GeoObject>(m_Samples);
            return geoObjects.Count > 0;
        }

        public bool WpfGetGeoObjectByIndex(ref GeoObject geoObject, ref int index)
        {
            if (index < 0 || index >= m_Samples.Count) return false;
            geoObject = m_Samples[index];
            return true;
        }

        private void listSamples_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_ReplaceButton.IsEnabled = m_SampleList.SelectedIndex >= 0;
            if (m_SampleList.SelectedIndex < 0) return;
            m_NameBox.Text = m_Samples[m_SampleList.SelectedIndex].DisplayText;
            m_GeometryBox.Text = m_Samples[m_SampleList.SelectedIndex].GeometryData;
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            m_Samples.Add(new GeoObject { DisplayText = m_NameBox.Text.Trim(), GeometryData = m_GeometryBox.Text.Trim() });
            RefreshList();
        }

        /// <summary>
        /// Puts a new object in place of the selected sample (the shown object it came from stays as it is).
        /// </summary>
        private void buttonReplace_Click(object sender, RoutedEventArgs e)
        {
            int index = m_SampleList.SelectedIndex;
            m_Samples[index] = new GeoObject { Identifier = m_Samples[index].Identifier, DisplayText = m_NameBox.Text.Trim(), GeometryData = m_GeometryBox.Text.Trim() };
            RefreshList();
        }
        #endregion
    }
}
