/*
 * Lets the user pick wireless sensors by polling the dongle every 500 ms and listing each device
 * it reports. Each device gets one ListItem keyed by its RF address, and later polls refresh that
 * item's name, last-communication time and disabled state instead of adding another. Clicking an
 * item toggles it in the selection, redraws the selection marks and tells the owner whether
 * anything is selected. InitTimer starts polling and resets state, while SaveProject stops polling
 * and syncs the project's device list with what was seen and selected.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.SensorSelection
{
    public partial class SensorSelectionPage : UserControl
    {
        #region Fields

        private readonly DispatcherTimer _timer;

        private Action<bool> _onReady;

        /// <summary>
        /// Holds every device listed since the last InitTimer, by RF address. SaveProject treats
        /// this map as the set of devices still present.
        /// </summary>
        private readonly IDictionary<uint, ListItem> _knownDevices = new Dictionary<uint, ListItem>();

        private readonly IList<IWirelessDevice> _selectedDevices = new List<IWirelessDevice>();

        #endregion

        #region Properties

        public IList<IWirelessDevice> SelectedDevices => _selectedDevices;

        /// <summary>
        /// Devices whose addresses appear here are shown disabled; null disables none.
        /// </summary>
        public IList<IWirelessDevice> DisabledDevices { get; set; }

        #endregion

        #region Constructors

        public SensorSelectionPage(Action<bool> onReady)
        {
            InitializeComponent();

            _onReady = onReady;

            _timer = new DispatcherTimer();
            _timer.Tick += GetSensors;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);

            // A page that has left the screen polls no more; InitTimer starts it again.
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                    _timer.Stop();
            };
        }

        #endregion

        #region Methods

        public void InitTimer()
        {
            _timer.Start();

            // The known devices, the selection and the displayed list are cleared together so they
            // stay in step. The owner is then told nothing is selected, so its confirming button
            // starts disabled.
            _knownDevices.Clear();

            _selectedDevices.Clear();

            DeviceList.Children.Clear();

            _onReady(false);
        }

        public void SaveProject()
        {
            _timer.Stop();

            // Removes project devices the poll never listed, unless IsW_COM is true for the
            // address. The next loop then adds selected devices that are not already in the
            // project, under their reported names.
            foreach (var rfAddress in RfProjectManager.Project.Devices.Keys)
                if (!rfAddress.IsW_COM() && !_knownDevices.ContainsKey(rfAddress))
                    RfProjectManager.Project.Devices.Remove(rfAddress);

            foreach (var device in _selectedDevices)
                if (!RfProjectManager.Project.Devices.ContainsKey(device.RfAddress))
                    RfProjectManager.Project.Devices.Add(device.RfAddress, device.Name);
        }

        private void GetSensors(object sender, EventArgs e)
        {
            var response = DongleManager.GetInstance().GetWirelessSensorDevices();

            if (!response.Success)
            {
                // After a failed poll, polling stays stopped until InitTimer is called again, and
                // the list keeps its current items.
                _timer.Stop();

                return;
            }

            foreach (var device in response.Data)
            {
                // If an address appears twice in one response, its second occurrence lands here,
                // because the first was added to the map earlier in this loop.
                if (_knownDevices.ContainsKey(device.RfAddress))
                {
                    if (RfProjectManager.Project.Devices.ContainsKey(device.RfAddress))
                        _knownDevices[device.RfAddress].ChangeName(RfProjectManager.Project.Devices[device.RfAddress]);

                    // A missing last-communication time becomes the default value of its type.
                    _knownDevices[device.RfAddress].LastCommunication = device.LastCommunication.GetValueOrDefault();

                    _knownDevices[device.RfAddress].Disabled = DisabledDevices?.Any(d => d.RfAddress == device.RfAddress) ?? false;
                }
                else
                {
                    var item = new ListItem(device)
                    {
                        Selected = SelectedDevices.Any(d => d.RfAddress == device.RfAddress),
                        Disabled = DisabledDevices?.Any(d => d.RfAddress == device.RfAddress) ?? false,
                        OnClick = () =>
                        {
                            // Toggling uses the device object from the poll that first listed this
                            // address.
                            if (_selectedDevices.Contains(device))
                                _selectedDevices.Remove(device);
                            else
                                _selectedDevices.Add(device);

                            UpdateList();

                            _onReady(_selectedDevices.Any());
                        },
                        LastCommunication = device.LastCommunication.GetValueOrDefault()
                    };

                    if (RfProjectManager.Project.Devices.ContainsKey(device.RfAddress))
                        item.ChangeName(RfProjectManager.Project.Devices[device.RfAddress]);

                    DeviceList.Children.Add(item);

                    _knownDevices.Add(device.RfAddress, item);
                }
            }
        }

        private void UpdateList()
        {
            // Refreshes the selection mark on every listed item from the current selection, rather
            // than only the item that was clicked.
            foreach (var child in DeviceList.Children)
                if (child is ListItem item)
                    item.Selected = _selectedDevices.Contains(item.Device);
        }

        #endregion
    }
}
