/*
 * Shows the devices of an RF project as selectable list items and keeps the project, its saved
 * files and the dongle in step as devices are added or deleted. LoadProject rebuilds the list from
 * a project and hands it to the shared DongleManager instance. A click toggles SelectedDevice,
 * highlights the matching item and reports the result through OnSelectDevice. Adding or deleting
 * changes the list and RfProjectManager.Project on the calling thread, then a background task
 * pushes the project to the dongle, reads back the legacy project and saves both files.
 */
using Microsoft.Win32;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Modbus;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectEditing
{
    /// <summary>
    /// Interaction logic for ProjectEditingPage.xaml
    /// </summary>
    public partial class ProjectEditingPage : UserControl
    {
        /// <summary>
        /// Holds the device of the highlighted item, or null when no item is selected;
        /// OnDeviceClick toggles it.
        /// </summary>
        public Core.Models.IWirelessDevice SelectedDevice { get; set; }

        /// <summary>
        /// Called after every click with the new selection, which is null when the click cleared
        /// it.
        /// </summary>
        public Action<Core.Models.IWirelessDevice> OnSelectDevice { get; set; }

        public ProjectEditingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the existing items first, so calling it again for another project replaces the
        /// list rather than appending to it.
        /// </summary>
        public void LoadProject(RfProject rfProject)
        {
            DeviceList.Children.Clear();

            foreach (var device in rfProject.Devices.ToWirelessDevices())
            {
                DeviceList.Children.Add(CreateListItem(device));
            }

            // Update the sensor and submitter list in case one is deleted in the WorldDrive while it is running
            DongleManager.GetInstance().SetProject(rfProject, RfProjectManager.LegacyProject);
        }

        /// <summary>
        /// W_COM devices get a null delete handler, so their items offer no way to remove them from
        /// the project.
        /// </summary>
        private ListItem CreateListItem(Core.Models.IWirelessDevice device)
        {
            return new ListItem(device)
            {
                Selectable = true,
                OnClick = () => OnDeviceClick(device),
                OnDeleteClick = device.Type == Core.Models.WirelessDeviceType.W_COM ? null : () =>
                 {
                     Logger.LogAction("Delete device", device.RfAddress.ToString());
                     DeleteDeviceFromProject(device);
                 },
            };
        }

        /// <summary>
        /// Clicking the selected device again clears the selection: clicking A gives A, and
        /// clicking A again gives null. Clicking B while A is selected moves the selection to B.
        /// </summary>
        private void OnDeviceClick(Core.Models.IWirelessDevice selectedDevice)
        {
            if (SelectedDevice == selectedDevice)
            {
                SelectedDevice = null;
            }
            else
            {
                SelectedDevice = selectedDevice;
            }

            foreach (var child in DeviceList.Children)
            {
                if (child is ListItem listItem)
                {
                    // Selection is matched by comparing the item's whole details text with the
                    // address in lowercase hex, not by comparing device objects, so the details text
                    // must keep showing the address in that form.
                    listItem.Selected = SelectedDevice != null && listItem.DetailsTextBlock.Text == "0x00" + SelectedDevice.RfAddress.ToString("x");
                }
            }

            OnSelectDevice(SelectedDevice);
        }

        private void AddNewSensors()
        {
        }

        /// <summary>
        /// Builds the name, RF key and frequency registers for W_RU or W_100 addresses, using the
        /// project password as the key and the frequency as text. Any other address type yields an
        /// empty dictionary.
        /// </summary>
        private Dictionary<ModbusRegister, ModbusRegisterData> GetData(Core.Models.IWirelessDevice device)
        {
            var r = new Dictionary<ModbusRegister, ModbusRegisterData>();

            if (device.RfAddress.IsW_RU())
            {
                r.Add(W_RU_Modbus.Name, W_RU_Modbus.Name.CreateRegisterData(device.Name));
                r.Add(W_RU_Modbus.RfKey, W_RU_Modbus.RfKey.CreateRegisterData(RfProjectManager.Project.Password));
                r.Add(W_RU_Modbus.RfFrequency, W_RU_Modbus.RfFrequency.CreateRegisterData(RfProjectManager.Project.Frequency.ToString()));
            }
            else if (device.RfAddress.IsW_100())
            {
                r.Add(W_100_Modbus.Name, W_100_Modbus.Name.CreateRegisterData(device.Name));
                r.Add(W_100_Modbus.RfKey, W_100_Modbus.RfKey.CreateRegisterData(RfProjectManager.Project.Password));
                r.Add(W_100_Modbus.RfFrequency, W_100_Modbus.RfFrequency.CreateRegisterData(RfProjectManager.Project.Frequency.ToString()));
            }

            return r;
        }

        private void AddSensorsToProject(IList<Core.Models.IWirelessDevice> devices)
        {
            var dongle = DongleManager.GetInstance();

            // Add sensors to list
            var project = RfProjectManager.Project;
            foreach (var device in devices)
            {
                // A device whose address is already in the project is skipped, so it is neither
                // listed twice nor added to the project again.
                if (!project.Devices.ContainsKey(device.RfAddress))
                {
                    DeviceList.Children.Add(CreateListItem(device));
                    project.Devices.Add(device.RfAddress, device.Name);
                }
            }

            // Reads RfProjectManager.Project when the task runs, not when it is queued. If reading
            // the legacy project fails, it returns before either file is saved.
            Task.Run(() =>
            {
                dongle.SetProject(RfProjectManager.Project);

                // Update legacy project file
                var legacyResult = dongle.GetLegacyProject();
                if (!legacyResult.Success)
                {
                    return;
                }

                RfProjectManager.SaveProject();
                RfProjectManager.SaveLegacyProject(legacyResult.Data);
                dongle.SetLegacyProject(RfProjectManager.LegacyProject);
            });
        }

        private void DeleteDeviceFromProject(Core.Models.IWirelessDevice device)
        {
            foreach (var o in DeviceList.Children)
            {
                if (o is ListItem li)
                {
                    // Items are matched by RF address rather than by object, so a different
                    // instance with the same address still removes the item.
                    if (li.Device.RfAddress == device.RfAddress)
                    {
                        DeviceList.Children.Remove(li);
                        // Stops right after removing, because the enumeration must not continue
                        // over the collection it has just changed.
                        break;
                    }
                }
            }

            var dongle = DongleManager.GetInstance();

            // Removed before the background task starts, so the project pushed to the dongle no
            // longer contains the device.
            RfProjectManager.Project.Devices.Remove(device.RfAddress);

            Task.Run(() =>
            {
                dongle.SetProject(RfProjectManager.Project);

                // Update legacy project file
                var legacyResult = dongle.GetLegacyProject();
                if (!legacyResult.Success)
                {
                    return;
                }

                RfProjectManager.SaveProject();
                RfProjectManager.SaveLegacyProject(legacyResult.Data);
                dongle.SetLegacyProject(RfProjectManager.LegacyProject);
            });
        }
    }
}
