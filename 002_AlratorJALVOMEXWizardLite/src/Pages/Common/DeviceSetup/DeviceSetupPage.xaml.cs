using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Button = Alrator.JALVOMEX.Wizard.Lite.Layouts.Button;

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
        }

        #endregion

        #region Methods

        /// <summary>
        /// Before the project is written the page only asks for the devices, and its button goes on
        /// to nextPage; after it, the page writes the project into the sensors and calls onDone once
        /// all of them are written, and its button skips the writing.
        /// </summary>
        public IList<Button> Load(bool beforeWriting, string nextLabel, Page nextPage)
        {
            _timer.Stop();

            _sensors.Clear();

            DeviceList.Children.Clear();

            SwitchOnTextBlock.Visibility = beforeWriting ? Visibility.Visible : Visibility.Collapsed;
            WritingTextBlock.Visibility = beforeWriting ? Visibility.Collapsed : Visibility.Visible;

            if (beforeWriting)
                return new List<Button>
                {
                    new()
                    {
                        Type = ButtonType.Primary,
                        Label = nextLabel,
                        OnClick = () => Navigator.GoTo(nextPage),
                    }
                };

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

            return new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Skip writing",
                    OnClick = SkipWriting,
                }
            };
        }

        private void SkipWriting()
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
