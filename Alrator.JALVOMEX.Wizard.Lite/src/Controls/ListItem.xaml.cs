using Alrator.JALVOMEX.Core.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Alrator.JALVOMEX.Wizard.Lite.Controls
{
    /// <summary>
    /// One row of a list: a device with its address, or a recent project with its path.
    /// </summary>
    public partial class ListItem : UserControl
    {
        #region Fields

        private bool _selected;

        private bool _disabled;

        private bool _selectable;

        private bool _editable;

        private ushort _lastCommunication;

        private Action _onDeleteClick;

        #endregion

        #region Properties

        /// <summary>
        /// Null for a recent project.
        /// </summary>
        public IWirelessDevice Device { get; }

        public Action OnClick { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                ItemBorder.Background = value ? Brushes.LightBlue : Brushes.Transparent;
            }
        }

        /// <summary>
        /// A disabled item is greyed and takes no clicks.
        /// </summary>
        public bool Disabled
        {
            get => _disabled;
            set
            {
                _disabled = value;
                IsEnabled = !value;
                Opacity = value ? 0.5 : 1;
            }
        }

        /// <summary>
        /// Shows the hand cursor over the item, telling that a click selects it.
        /// </summary>
        public bool Selectable
        {
            get => _selectable;
            set
            {
                _selectable = value;
                Cursor = value ? Cursors.Hand : null;
            }
        }

        /// <summary>
        /// Shows the name in a text box; typing in it renames the device.
        /// </summary>
        public bool Editable
        {
            get => _editable;
            set
            {
                _editable = value;
                NameTextBlock.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                NameTextBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ushort LastCommunication
        {
            get => _lastCommunication;
            set
            {
                _lastCommunication = value;
                LastCommunicationTextBlock.Text = $"Last communication: {value}";
                LastCommunicationTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The delete button is shown only while this is set.
        /// </summary>
        public Action OnDeleteClick
        {
            get => _onDeleteClick;
            set
            {
                _onDeleteClick = value;
                DeleteButton.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion

        #region Constructors

        public ListItem(IWirelessDevice device)
        {
            InitializeComponent();

            Device = device;
            ChangeName(device.Name);
            // ProjectEditingPage finds the item by the lowercase hex address in this text.
            DetailsTextBlock.Text = $"0x00{device.RfAddress:x}";
        }

        public ListItem(string name, string details)
        {
            InitializeComponent();

            ChangeName(name);
            // ProjectSelectionPage matches the selected project on this text.
            DetailsTextBlock.Text = details;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the new name and, for a device, renames it.
        /// </summary>
        public void ChangeName(string name)
        {
            if (Device != null)
            {
                Device.Name = name;
            }
            NameTextBlock.Text = name;
            NameTextBox.Text = name;
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            NameTextBlock.Text = NameTextBox.Text;
            if (Device != null)
            {
                Device.Name = NameTextBox.Text;
            }
        }

        private void ItemBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnClick?.Invoke();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            _onDeleteClick();
        }

        #endregion
    }
}
