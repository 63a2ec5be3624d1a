using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.ProjectCreation
{
    public partial class ProjectCreationPage : UserControl
    {
        #region Fields

        private readonly DispatcherTimer _timer;

        private readonly Action<int> _onProgress;

        private readonly Action _onDone;

        private bool _isWaiting;

        #endregion

        #region Constructors

        public ProjectCreationPage(Action<int> onProgress, Action onDone)
        {
            InitializeComponent();

            _onProgress = onProgress;

            _onDone = onDone;

            // Reads the gateway write's progress on the UI thread while the write itself runs on a
            // worker thread.
            _timer = new DispatcherTimer();
            _timer.Tick += GetProgress;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);

            // A page that has left the screen stops waiting, so it neither redraws nor moves on.
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                {
                    _timer.Stop();

                    _isWaiting = false;
                }
            };
        }

        #endregion

        #region Methods

        public void LoadDevices(IList<IWirelessDevice> devices)
        {
            DeviceList.Children.Clear();

            foreach (var device in devices)
                DeviceList.Children.Add(new ListItem(device));
        }

        public async void StartCreation()
        {
            var dongle = DongleManager.GetInstance();

            dongle.SetProject(RfProjectManager.Project);

            var response = dongle.GetLegacyProject();

            // On failure nothing is saved or written, and the page waits for Skip creation.
            if (!response.Success)
                return;

            RfProjectManager.SaveLegacyProject(response.Data);

            RfProjectManager.SaveProject();

            _isWaiting = true;

            _timer.Start();

            // The write blocks until the gateway is done; the code after the await runs on the UI
            // thread again.
            await Task.Run(() => dongle.WriteToGateway());

            // A skipped or left creation has already stopped waiting.
            if (_isWaiting)
                StopWaiting();
        }

        public void SkipCreation()
        {
            StopWaiting();
        }

        private void StopWaiting()
        {
            _timer.Stop();

            _isWaiting = false;

            _onDone();
        }

        private void GetProgress(object sender, EventArgs e)
        {
            var response = DongleManager.GetInstance().GetLoadingProjectProgress();

            if (response.Success)
                _onProgress(response.Data);
        }

        #endregion
    }
}
