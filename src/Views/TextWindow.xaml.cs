/*
 * Shows a string held in the Text dependency property, which XAML can bind to and callers can set
 * before showing the window.
 */
using System.Windows;

namespace PAY.Client.Views
{
    /// <summary>
    /// TextWindow.xaml 的交互逻辑：显示一段文本（错误详情）
    /// </summary>
    public partial class TextWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so Text is null until set.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextWindow));

        public TextWindow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Only closes the window; DialogResult is left unset.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
