/*
 * A WPF user control pairs a text box (ACTB) with a popup list (ACTBList) of suggestions filtered
 * from AutoCompleteList. Each key release reopens the popup and refilters. Text flows both ways:
 * TBVariable pushes into the box, and every text change writes back to TBVariable and raises the
 * bubbling TextUpdated event. Arrow keys hand focus to the list, and picking an item copies it
 * into the box, which triggers that same write-back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using nVe.Utility;

namespace zenvoLin.UserControls.AT
{
    /// <summary>
    /// Interaction logic for AutoCompleteTextBox.xaml
    /// </summary>
    public partial class AutoCompleteTextBox : UserControl
    {
        /// <summary>
        /// Changes go through OnTBVariableChanged, so a bound value reaches the inner text box
        /// without a separate handler.
        /// </summary>
        public static readonly DependencyProperty TBVariableProperty =
  DependencyProperty.Register("TBVariable", typeof(string), typeof(UserControl), new FrameworkPropertyMetadata(null, OnTBVariableChanged));

        public static readonly DependencyProperty AutoCompleteListProperty =
   DependencyProperty.Register("AutoCompleteList", typeof(ObservableCollection<string>), typeof(UserControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty =
          DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UserControl), new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));
        public static readonly RoutedEvent TextUpdatedEvent =
   EventManager.RegisterRoutedEvent("TextUpdated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserControl));
        public event RoutedEventHandler TextUpdated
        {
            add
            {
                AddHandler(TextUpdatedEvent, value);
            }
            remove
            {
                RemoveHandler(TextUpdatedEvent, value);
            }
        }
        /// <summary>
        /// A value bound in shows in the box; typing writes it back through ACTB_TextChanged.
        /// </summary>
        private static void OnTBVariableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The inequality check skips writing text the box already holds, which is the case
            // when the change started in ACTB_TextChanged.
            if (d is AutoCompleteTextBox box && box.ACTB.Text != (string)e.NewValue)
                box.ACTB.Text = (string)e.NewValue;
        }

        /// <summary>
        /// A value set in markup or bound reaches the inner text box.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AutoCompleteTextBox box)
                box.ACTB.IsReadOnly = (bool)e.NewValue;
        }

        public string TBVariable
        {
            get { return (string)GetValue(TBVariableProperty); }
            set { SetValue(TBVariableProperty, value); }
        }

        public ObservableCollection<string> AutoCompleteList
        {
            get { return (ObservableCollection<string>)GetValue(AutoCompleteListProperty); }
            set { SetValue(AutoCompleteListProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public AutoCompleteTextBox()
        {
            InitializeComponent();
            // The as cast leaves ACTB with no context menu when the resource is missing or is not
            // a ContextMenu.
            ACTB.ContextMenu = Application.Current.Resources["GoToGapMenu"] as ContextMenu;
            // Replaces default placement with placePopup, which puts the popup under the text box.
            ACTBPopup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopup);
        }

        public void ClearText()
        {
            ACTB.Text = string.Empty;
        }

        public string Text()
        {
            return ACTB.Text;
        }

        private void ACTBList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ACTBList.SelectedItem != null)
                ACTB.Text = ACTBList.SelectedValue.ToString();
        }
        private void ACTB_KeyUp(object sender, KeyEventArgs e)
        {
            ACTBPopup.IsOpen = true;
            // Both sides are trimmed and compared case-insensitively, so typing " ab " matches
            // "xABy". The query is lazy and is enumerated again by each Count() and by the list.
            var matchingStrings = AutoCompleteList.Where(td => td.Trim().Contains(ACTB.Text.Trim(), StringComparison.CurrentCultureIgnoreCase));
            // For example, 1001 matches shows the message and hides the list, while exactly 1000
            // still lists every match.
            if (matchingStrings.Count() > 1000)
            {
                ACTBPopup.VerticalOffset = 10;
                ACTBPopup.HorizontalOffset = 10;
                ACTBMessage.Text = $"More than 1000 matches ({matchingStrings.Count()}).";
                ACTBMessage.Text += " Type more characters";
                ACTBMessage.Visibility = Visibility.Visible;
                ACTBList.Visibility = Visibility.Hidden;
                // Clearing ItemsSource keeps the hidden list from holding matches for older text.
                ACTBList.ItemsSource = null;
            }
            else
            {
                ACTBPopup.VerticalOffset = 0;
                ACTBPopup.HorizontalOffset = 0;
                // Because the query is lazy, the list reads ACTB.Text whenever it enumerates, not
                // as it was at this line.
                ACTBList.ItemsSource = matchingStrings;
                ACTBList.Visibility = Visibility.Visible;
                ACTBMessage.Visibility = Visibility.Hidden;
            }
        }

        private void ACTBList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ACTBList.SelectedItem != null)
            {
                ACTBPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// Closing on Enter or Escape needs no copy step, because SelectionChanged has already
        /// written the choice into the box.
        /// </summary>
        private void ACTBList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                ACTBPopup.IsOpen = false;
            }
        }

        private void ACTB_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // Selecting index 0 fires ACTBList_SelectionChanged, so the first match lands in
                // the box at once.
                ACTBList.SelectedIndex = 0;
                ACTBList.Focus();
            }
        }

        private void ACTB_GotFocus(object sender, RoutedEventArgs e)
        {
            ACTBPopup.IsOpen = true;
        }

        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            // For example, ActualHeight 20 with View_Scale 1.5 moves the popup down 36 units from
            // the box's top-left corner.
            var ContainerHeight = ACTB.ActualHeight + 4; // 4 is for the border
            var Location = ACTB.TransformToAncestor(this).Transform(new Point(0, 0));
            // View_Scale must be a resource whose string form parses as a double in the current
            // culture, or the parse throws.
            double theScale = double.Parse(Application.Current.Resources["View_Scale"].ToString());
            Location.Y += (theScale * ContainerHeight);

            CustomPopupPlacement placement = new CustomPopupPlacement(Location, PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { placement };
        }

        /// <summary>
        /// Runs for programmatic changes too, such as from ClearText, list selection and
        /// OnTBVariableChanged, so TextUpdated fires for them as well.
        /// </summary>
        private void ACTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TBVariable = ACTB.Text;
            RaiseEvent(new RoutedEventArgs(TextUpdatedEvent));
        }
    }
}
