/*
 * Fills a panel with one editable list item per wireless device, then writes each item's device
 * name back into the project's device table, keyed by its RF address. SaveProject reads back the
 * items that Load placed in the panel.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.DeviceOverview
{
    public partial class DeviceOverviewPage : UserControl
    {
        public DeviceOverviewPage()
        {
            InitializeComponent();
        }

        public void Load(IList<IWirelessDevice> devices)
        {
            // Clearing first stops a repeated Load from stacking duplicate items.
            DeviceList.Children.Clear();

            foreach (var device in devices)
            {
                var item = new ListItem(device) { Editable = true };
                DeviceList.Children.Add(item);
            }
        }

        public void SaveProject()
        {
            foreach (var child in DeviceList.Children)
            {
                // Children that are not list items become null here and are skipped.
                var item = child as ListItem;
                if (item != null)
                {
                    RfProjectManager.Project.Devices[item.Device.RfAddress] = item.Device.Name;
                }
            }
        }
    }
}
