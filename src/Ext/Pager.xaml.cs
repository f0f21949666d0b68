/*
 * A paging bar control that displays the current page, total pages, total item count and a
 * page-size choice, all held as string dependency properties. Each property's change callback
 * finds a named element from the XAML with FindName and copies the new value into it. The control
 * does not compute or change pages itself: its buttons only raise direct routed events, and the
 * host reacts to them. Choosing a page size is the one action that writes state back: it updates
 * PageSize first and then raises SelectPageSize, so handlers can read the new value from PageSize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PAY.Client.Ext
{
    /// <summary>
    /// Pager.xaml 的交互逻辑
    /// </summary>
    public partial class Pager : UserControl
    {
        public Pager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Direct routing means these events fire only on the Pager itself and never bubble, so
        /// handlers must be attached to the Pager instance, for example through the CLR event
        /// wrappers below.
        /// </summary>
        public static RoutedEvent FirstPageEvent = EventManager.RegisterRoutedEvent("FirstPage", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Pager));

        public static RoutedEvent PreviousPageEvent = EventManager.RegisterRoutedEvent("PreviousPage", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Pager));

        public static RoutedEvent NextPageEvent = EventManager.RegisterRoutedEvent("NextPage", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Pager));

        public static RoutedEvent LastPageEvent = EventManager.RegisterRoutedEvent("LastPage", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Pager));

        /// <summary>
        /// The registered name is "PageSize", while the CLR wrapper is called SelectPageSize.
        /// </summary>
        public static RoutedEvent SelectPageSizeEvent = EventManager.RegisterRoutedEvent("PageSize", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(Pager));

        /// <summary>
        /// Change callbacks run only when a value actually changes, so the empty-string default is
        /// never pushed into the XAML elements until a different value is set.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(string), typeof(Pager), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnCurrentPageChanged)));

        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register("TotalPage", typeof(string), typeof(Pager), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnTotalPageChanged)));

        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(string), typeof(Pager), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnPageSizeChanged)));

        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register("TotalCount", typeof(string), typeof(Pager), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnTotalCountChanged)));

        public string CurrentPage
        {
            get { return (string)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public string TotalPage
        {
            get { return (string)GetValue(TotalPageProperty); }
            set { SetValue(TotalPageProperty, value); }
        }

        public string PageSize
        {
            get { return (string)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public string TotalCount
        {
            get { return (string)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        /// <summary>
        /// Each wrapper forwards add and remove to the routed-event system, so it has no backing
        /// delegate field.
        /// </summary>
        public event RoutedEventHandler FirstPage
        {
            add { this.AddHandler(FirstPageEvent, value); }
            remove { this.RemoveHandler(FirstPageEvent, value); }
        }

        public event RoutedEventHandler PreviousPage
        {
            add { this.AddHandler(PreviousPageEvent, value); }
            remove { this.RemoveHandler(PreviousPageEvent, value); }
        }

        public event RoutedEventHandler NextPage
        {
            add { this.AddHandler(NextPageEvent, value); }
            remove { this.RemoveHandler(NextPageEvent, value); }
        }

        public event RoutedEventHandler LastPage
        {
            add { this.AddHandler(LastPageEvent, value); }
            remove { this.RemoveHandler(LastPageEvent, value); }
        }

        public event RoutedEventHandler SelectPageSize
        {
            add { this.AddHandler(SelectPageSizeEvent, value); }
            remove { this.RemoveHandler(SelectPageSizeEvent, value); }
        }

        /// <summary>
        /// The XAML must define a Run named rTotal, because the cast and the Text assignment rely
        /// on it. The same pattern holds for rCurrent, rPageSize and rTotalCount in the callbacks
        /// below.
        /// </summary>
        public static void OnTotalPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pager control = d as Pager;
            if (control != null)
            {
                var rTotal = (Run)control.FindName("rTotal");
                rTotal.Text = (string)e.NewValue;
            }
        }

        static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pager control = d as Pager;
            if (control != null)
            {
                var rCurrent = (Run)control.FindName("rCurrent");
                rCurrent.Text = (string)e.NewValue;
            }
        }

        static void OnPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pager control = d as Pager;
            if (control != null)
            {
                var rPageSize = (ComboBox)control.FindName("rPageSize");
                // SelectedValue is matched against the combo box's items, so a string that matches
                // no item leaves the combo box with no selection.
                rPageSize.SelectedValue = (string)e.NewValue;
            }
        }

        static void OnTotalCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pager control = d as Pager;
            if (control != null)
            {
                var rTotalCount = (Run)control.FindName("rTotalCount");
                rTotalCount.Text = (string)e.NewValue;
            }
        }

        /// <summary>
        /// These button handlers only announce the request. Nothing here updates CurrentPage, so
        /// the control shows the old page until the host sets the property again.
        /// </summary>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(FirstPageEvent, this));
        }

        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(PreviousPageEvent, this));
        }

        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(NextPageEvent, this));
        }

        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(LastPageEvent, this));
        }

        private void PageSize_SelectChanged(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // A null selection is stored as "0" so PageSize never becomes null. For example, a
            // selected value of 20 is stored as "20". Setting PageSize also runs
            // OnPageSizeChanged, which writes that string back into the combo box.
            this.PageSize = comboBox.SelectedValue == null ? "0" : comboBox.SelectedValue.ToString();
            // The event is raised after PageSize is assigned so that handlers reading PageSize
            // already see the new size.
            RaiseEvent(new RoutedEventArgs(SelectPageSizeEvent, this));
        }
    }
}
