/*
 * Finds wireless gateways for a new project and lets the user pick one. Start resets the selection
 * and the list, then starts a timer. Its first tick triggers a dongle scan, and later ticks poll
 * the found gateways every three seconds, adding each new address once. SaveProject stops polling
 * and makes the chosen gateway the project's only device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Wizard.Lite.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.GatewaySelection;

public partial class GatewaySelectionPage
{
    private IWirelessDevice _selectedDevice;

    private readonly IDictionary<uint, ListItem> _knownGateways;

    private readonly DispatcherTimer _timer;

    private Action<bool> _onReady;

    public GatewaySelectionPage(Action<bool> onReady)
    {
        InitializeComponent();

        _onReady = onReady;

        _knownGateways = new Dictionary<uint, ListItem>();

        _timer = new DispatcherTimer();
        _timer.Tick += GetGateways;
    }

    public void Start()
    {
        // A zero interval marks the first tick, which GetGateways uses to start a scan.
        _timer.Interval = TimeSpan.Zero;
        _timer.Start();

        _selectedDevice = null;
        _knownGateways.Clear();
        GatewayList.Children.Clear();
        _onReady(false);
    }

    public void SaveProject()
    {
        _timer.Stop();

        RfProjectManager.Project.Devices.Clear();
        RfProjectManager.Project.Devices.Add(
            _selectedDevice.RfAddress, _selectedDevice.Name);
    }

    private void GetGateways(object sender, EventArgs e)
    {
        var manager = DongleManager.GetInstance();

        if (_timer.Interval == TimeSpan.Zero)
        {
            _timer.Interval = new TimeSpan(0, 0, 0, 3);
            manager.Scan();
            // Blocks the dispatcher thread for half a second after starting the scan, before the
            // first query.
            Thread.Sleep(500);
        }

        var result = manager.GetWirelessGatewayDevices();
            
        if (result.Success == false)
        {
            // A failed query ends polling until Start is called again.
            _timer.Stop();
            return;
        }

        foreach (var device in result.Data)
        {
            // Items are never removed, so a gateway that stops appearing stays listed.
            if (_knownGateways.ContainsKey(device.RfAddress))
            {
                continue;
            }

            var item = new ListItem(device)
            {
                Selected = device.RfAddress == _selectedDevice?.RfAddress,
                OnClick = () =>
                {
                    _selectedDevice = device;
                    _onReady(_selectedDevice != null);
                    UpdateList();
                }
            };

            GatewayList.Children.Add(item);
            _knownGateways.Add(device.RfAddress, item);
        }
    }

    private void UpdateList()
    {
        foreach (var e in GatewayList.Children)
        {
            if (e is ListItem item)
            {
                // Selection is matched by reference to the clicked device object.
                item.Selected = item.Device == _selectedDevice;
            }
        }
    }
}
