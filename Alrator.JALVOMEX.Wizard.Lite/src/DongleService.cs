/*
 * Tracks whether a dongle is present by polling the DongleManager and raises DongleStateChanged
 * only when that presence flips. GetService creates the single instance lazily. The constructor
 * registers one DongleProps with the manager, runs a first search and starts a one-second
 * DispatcherTimer only once that search completes. Each tick searches again and sets
 * IsDongleConnected from whether any device came back.
 */
using Alrator.JALVOMEX.Core;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Linq;
using Device.Net;
using System.Collections.Generic;
using System;

namespace Alrator.JALVOMEX.Wizard.Lite
{
    public delegate void DongleStateChangedHandler(object sender);
    public class DongleService
    {
        private bool _isDongleConnected = false;
        public event DongleStateChangedHandler DongleStateChanged;

        private static DongleService _dongleService;
        private readonly DongleManager _dongleManager;

        public bool IsDongleConnected
        {
            get => _isDongleConnected;
            private set
            {
                // The event fires only on a real change, so repeated searches that find the same
                // state stay silent.
                if (_isDongleConnected != value)
                {
                    _isDongleConnected = value;
                    DongleStateChanged?.Invoke(this);
                }
                else
                {
                    _isDongleConnected = value;
                }
            }
        }

        private DongleService()
        {
            _dongleManager = DongleManager.GetInstance();
            _dongleManager.RegisterDongle(new Core.Models.DongleProps(0x483, 0xa283));
            var searchTimer = new DispatcherTimer();
            searchTimer.Tick += DispatcherTimerTick;
            searchTimer.Interval = new System.TimeSpan(0, 0, 0, 1);

            // Starting the timer in the continuation keeps the first tick's search from running
            // alongside the initial one.
            SearchDongles().GetAwaiter().OnCompleted(() =>
            {
                searchTimer.Start();
            });
        }

        private async Task SearchDongles()
        {
            IList<ConnectedDeviceDefinition> deviceList = await _dongleManager.SearchDongles();
            // An empty device list means disconnected, and any entry at all means connected.
            IsDongleConnected = deviceList.Any();
        }

        private async void DispatcherTimerTick(object sender, EventArgs e)
        {
            await SearchDongles();
        }

        /// <summary>
        /// The first caller builds the instance, which also starts polling. Every later caller gets
        /// that same instance.
        /// </summary>
        public static DongleService GetService() => _dongleService ?? (_dongleService = new DongleService());
    }
}
