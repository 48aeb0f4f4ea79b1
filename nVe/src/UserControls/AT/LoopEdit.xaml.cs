/*
 * Shows either the iterator and count fields or the collection field of a loop editor, depending
 * on the loop type picked in a combo box. It checks once at construction and again on every
 * selection change.
 */
using System.Windows.Controls;
using System.Windows;
using System;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Логика взаимодействия для LoopEdit.xaml
    /// </summary>
    public partial class LoopEdit : UserControl
    {
        public LoopEdit()
        {
            InitializeComponent();
            UpdateOptions();
        }

        private void UpdateOptions()
        {
            // With nothing selected, the blocks keep their XAML visibility. Otherwise "INTEGER"
            // shows iterator and count, and any other item shows only the collection.
            if (LoopTypeCB.SelectedItem != null)
            {
                IteratorBlock.Visibility = LoopTypeCB.SelectedItem.Equals("INTEGER") ? Visibility.Visible : Visibility.Collapsed;
                CountBlock.Visibility = LoopTypeCB.SelectedItem.Equals("INTEGER") ? Visibility.Visible : Visibility.Collapsed;
                CollectionBlock.Visibility = !LoopTypeCB.SelectedItem.Equals("INTEGER") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void LoopTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOptions();
        }
    }
}
