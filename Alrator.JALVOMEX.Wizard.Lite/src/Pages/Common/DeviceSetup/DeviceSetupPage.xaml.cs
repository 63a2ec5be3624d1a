using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.DeviceSetup
{
    public partial class DeviceSetupPage : UserControl
    {
        #region Fields

        private readonly DispatcherTimer _timer;

        private readonly Action _onDone;

        private readonly IDictionary<uint, ListItem> _sensors = new Dictionary<uint, ListItem>();

        #endregion

        #region Constructors

        public DeviceSetupPage(Action onDone)
        {
            InitializeComponent();

            _onDone = onDone;

            _timer = new DispatcherTimer();
            _timer.Tick += GetWritingStatus;
            _timer.Interval = new TimeSpan(0, 0, 0, 1);

            // A page that has left the screen polls no more, so it neither redraws nor moves on.
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                    _timer.Stop();
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Before the project is written the page only asks for the devices; after it, the page
        /// writes the project into the sensors and calls onDone once all of them are written.
        /// </summary>
        public void Load(bool beforeWriting)
        {
            _timer.Stop();

            _sensors.Clear();

            DeviceList.Children.Clear();

            SwitchOnTextBlock.Visibility = beforeWriting ? Visibility.Visible : Visibility.Collapsed;
            WritingTextBlock.Visibility = beforeWriting ? Visibility.Collapsed : Visibility.Visible;

            if (beforeWriting)
                return;

            foreach (var device in RfProjectManager.Project.Devices.ToWirelessDevices())
            {
                if (device.Type is WirelessDeviceType.W_100 or WirelessDeviceType.W_RU)
                {
                    var item = new ListItem(device);

                    DeviceList.Children.Add(item);

                    _sensors.Add(device.RfAddress, item);
                }
            }

            // On failure nothing is polled, and the page waits for Skip writing.
            if (DongleManager.GetInstance().WriteProjectToAllDevices().Success)
                _timer.Start();
        }

        public void SkipWriting()
        {
            _timer.Stop();

            _onDone();
        }

        private void GetWritingStatus(object sender, EventArgs e)
        {
            var response = DongleManager.GetInstance().GetWritingIntoSensorsStatus(_sensors.Keys.ToList(), out var sensors);

            // A failed poll ends waiting, as in the scans; Skip writing still goes on.
            if (!response.Success)
            {
                _timer.Stop();

                return;
            }

            // A written sensor is shown selected.
            foreach (var (rfAddress, isWritten) in sensors)
                _sensors[rfAddress].Selected = isWritten;

            if (sensors.Values.All(isWritten => isWritten))
            {
                _timer.Stop();

                _onDone();
            }
        }

        #endregion
    }
}
