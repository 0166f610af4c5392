using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Drop-down list of the countries that phone call-out supports: flag, name and dialling prefix
    /// </summary>
    public class CountryComboBoxControl : UserControl
    {
        #region Fields

        private readonly ComboBox countryComboBox = new ComboBox();

        private List<CountryInfo> countries = new List<CountryInfo>();

        #endregion

        #region Constructors

        public CountryComboBoxControl()
        {
            this.Content = countryComboBox;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Dialling prefix of the selected country with a leading "+" (e.g. "+86"); empty when none is selected
        /// </summary>
        public string FullCountryCode
        {
            get
            {
                int index = countryComboBox.SelectedIndex;
                return index < 0 ? string.Empty : ToFullCountryCode(countries[index].PhonePrefix);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the list; the country of the current region is selected, else the first one
        /// </summary>
        public void SetCountrySource(List<CountryInfo> list)
        {
            countries = list ?? new List<CountryInfo>();
            countryComboBox.Items.Clear();
            foreach (var country in countries)
            {
                var item = new StackPanel { Orientation = Orientation.Horizontal };
                item.Children.Add(new Image { Source = country.Image, Width = 20, Height = 14, Margin = new Thickness(0, 0, 6, 0) });
                item.Children.Add(new TextBlock { Text = country.CountryName + " " + ToFullCountryCode(country.PhonePrefix) });
                countryComboBox.Items.Add(item);
            }

            string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            int regionIndex = countries.FindIndex(c => string.Equals(c.ISOCountryCode, region, System.StringComparison.OrdinalIgnoreCase));
            countryComboBox.SelectedIndex = regionIndex >= 0 ? regionIndex : (countries.Count > 0 ? 0 : -1);
        }

        private static string ToFullCountryCode(string phonePrefix)
        {
            return "+" + (phonePrefix ?? string.Empty).TrimStart('+');
        }

        #endregion
    }
}
