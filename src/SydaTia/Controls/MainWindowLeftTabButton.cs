/*
 * Defines a RadioButton-based tab button for the main window's left side that holds three images:
 * a normal, a hover and a selected icon. The class never chooses among them itself. Its static
 * constructor points WPF at a default style keyed to this type, so any switching between icons has
 * to come from that style's template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTia.Controls
{
   

    public class MainWindowLeftTabButton : RadioButton
    {
        /// <summary>
        /// The three icon properties are registered without metadata, so each one is null until it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty IconNormalProperty = DependencyProperty.Register("IconNormal", typeof(ImageSource), typeof(MainWindowLeftTabButton));
        public static readonly DependencyProperty IconHoverProperty = DependencyProperty.Register("IconHover", typeof(ImageSource), typeof(MainWindowLeftTabButton));
        public static readonly DependencyProperty IconSelectedProperty = DependencyProperty.Register("IconSelected", typeof(ImageSource), typeof(MainWindowLeftTabButton));

        static MainWindowLeftTabButton()
        {
            // Without this override WPF would apply the stock RadioButton template, which never
            // references the icon properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MainWindowLeftTabButton), new FrameworkPropertyMetadata(typeof(MainWindowLeftTabButton)));
        }
        public ImageSource IconNormal
        {
            get { return (ImageSource)GetValue(IconNormalProperty); }
            set { SetValue(IconNormalProperty, value); }
        }

        public ImageSource IconHover
        {
            get { return (ImageSource)GetValue(IconHoverProperty); }
            set { SetValue(IconHoverProperty, value); }
        }

        public ImageSource IconSelected
        {
            get { return (ImageSource)GetValue(IconSelectedProperty); }
            set { SetValue(IconSelectedProperty, value); }
        }
    }
}
