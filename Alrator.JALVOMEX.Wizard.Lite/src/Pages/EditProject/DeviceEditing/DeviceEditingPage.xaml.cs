/*
 * Shows and edits the settings of one wireless device of type W_100, W_RU or W_COM through the
 * shared dongle. Load stores the device and arranges the panels for its type. It then starts a
 * worker-thread loop that reads the device's registers until one read succeeds, copying the values
 * into the controls on the UI thread. Every text change checks the fields against their Modbus
 * registers, tints bad boxes, and tells the host through _onSaveReady whether saving is allowed.
 * OnSave renames the device in the project when the name changed, then writes the form back as a
 * register dictionary built for the type. The _loadNumber counter goes up with each load and each
 * time the page hides, and it is what ends a poll loop before that loop succeeds.
 */
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Core.Modbus;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.DeviceEditing
{
    public partial class DeviceEditingPage : UserControl
    {
        /// <summary>
        /// The device shown, set by Load and possibly null, in which case layout and polling are
        /// skipped. OnSave, OnReset and the validation read it directly, so they expect a non-null
        /// device.
        /// </summary>
        private IWirelessDevice _device;
        /// <summary>
        /// Counts the loads: a polling loop goes on only while its load is the last one.
        /// </summary>
        private int _loadNumber;
        /// <summary>
        /// Shared dongle obtained from DongleManager.GetInstance; every read, write and cancel on
        /// this page goes through it.
        /// </summary>
        private readonly DongleManager _dongle;
        /// <summary>
        /// Told true when the form may be saved and false when it may not; SetLayout sets the
        /// starting value and TextBox_TextChanged updates it.
        /// </summary>
        private readonly Action<bool> _onSaveReady;
        /// <summary>
        /// Receives the battery level and its text; SetLayout clears both with nulls, and a
        /// successful sensor read fills them from BatState.
        /// </summary>
        private readonly Action<int?, string> _onSetBattery;
        /// <summary>
        /// Hex ModbusIds of W-100 models that have a humidity sensor. The id read from the device is
        /// matched as a whole, in four uppercase hex digits.
        /// </summary>
        private readonly IList<string> W_100_SensorsWithHumidity = new List<string>
        {
            "0xF018", // W-100-01-0.2-RSB-2-B с потолочным датчиком уличного исполнения
        };

        /// <summary>
        /// ModbusIds of W-RU models with a CO2 sensor, matched by LoadWRu in the same whole
        /// four-digit uppercase form as the humidity list.
        /// </summary>
        private readonly IList<string> W_RU_SensorsWithCo2 = new List<string>
        {
            "0x0515", // W-ru-09 с двумя подпружиненным токопроводами,
            "0x0516", // W-ru-09 с четырьмя подпружиненными токопроводами
            "0x050B"  // W-ru-09 в уличном исполнении с двумя подпружиненными токопроводами
        };

        /// <summary>
        /// Takes the two host callbacks and registers a visibility handler that stops polling when
        /// the page is hidden.
        /// </summary>
        public DeviceEditingPage(Action<bool> onSaveReady, Action<int?, string> onSetBattery)
        {
            InitializeComponent();
            _dongle = DongleManager.GetInstance();
            _onSaveReady = onSaveReady;
            _onSetBattery = onSetBattery;

            // A page that has left the screen polls no more; the next Load starts again.
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible)
                    _loadNumber++;
            };
        }

        /// <summary>
        /// Entry point for showing a device. A null device keeps the current name text and leaves
        /// the layout as it was, and LoadData then only cancels a pending dongle request. For
        /// sensor devices the overlay stays up until the first successful read hides it; a W_COM
        /// device does not turn it on here.
        /// </summary>
        public void Load(IWirelessDevice device)
        {
            _device = device;

            if (_device != null)
            {
                NameTextBox.Text = device.Name;
            }

            if (_device != null && _device.Type != WirelessDeviceType.W_COM)
            {
                Overlay.Visibility = Visibility.Visible;
            }

            // SetLayout runs first so the save flag and battery are reset before the poll loop can
            // report fresh values.
            SetLayout();
            LoadData();
        }

        /// <summary>
        /// Requires a loaded device. Shows the overlay for sensors, stores a changed name in the
        /// project, writes the registers for the device type and then hides the overlay; a type
        /// outside the three cases writes nothing.
        /// </summary>
        public async Task OnSave()
        {
            Logger.LogAction("Save settings", _device.RfAddress.ToString());

            if (_device.Type != WirelessDeviceType.W_COM)
            {
                Overlay.Visibility = Visibility.Visible;
            }

            // The name is stored in the project as well as on the device. If the legacy project
            // cannot be read, the method hides the overlay and returns before any register write.
            if(NameTextBox.Text != _device.Name)
            {
                var responseLegacy = _dongle.GetLegacyProject();

                if (!responseLegacy.Success)
                {
                    // Hiding here keeps the page usable after the failed read; nothing is written
                    // to the device.
                    Overlay.Visibility = Visibility.Hidden;
                    return;
                }

                // The project keeps names in Devices keyed by the RF address; the legacy data read
                // above is saved before the project itself.
                RfProjectManager.Project.Devices[_device.RfAddress] = NameTextBox.Text;
                RfProjectManager.SaveLegacyProject(responseLegacy.Data);
                RfProjectManager.SaveProject();
            }

            switch (_device.Type)
            {
                case WirelessDeviceType.W_100:
                    await WriteW100();
                    break;
                case WirelessDeviceType.W_RU:
                    await WriteWRu();
                    break;
                case WirelessDeviceType.W_COM:
                    await WriteWCom();
                    break;
            }

            Overlay.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Puts register defaults into the period and correction boxes; the name is left as is and
        /// W_COM gets no change. Setting the text raises the same text-change validation as typed
        /// input.
        /// </summary>
        public void OnReset()
        {
            if (_device.Type == WirelessDeviceType.W_100)
            {
                SetDefaultData(ScanPeriod.TextBox, W_100_Modbus.MeasurePeriod);
                SetDefaultData(TemperatureCorrection.TextBox, W_100_Modbus.CorrectionTemperature);
                SetDefaultData(HumidityCorrection.TextBox, W_100_Modbus.CorrectionRh);
            }
            else if (_device.Type == WirelessDeviceType.W_RU)
            {
                SetDefaultData(ScanPeriod.TextBox, W_RU_Modbus.MeasurePeriod);
                SetDefaultData(TemperatureCorrection.TextBox, W_RU_Modbus.CorrectionTemperature);
                SetDefaultData(HumidityCorrection.TextBox, W_RU_Modbus.CorrectionRh);
                SetDefaultData(Co2Correction.TextBox, W_RU_Modbus.CorrectionCo2);
            }
        }

        /// <summary>
        /// W_100 gets the 19 image when it has a humidity sensor and the 09 image otherwise; W_COM
        /// and W_RU have one image each, and any other type gives null.
        /// </summary>
        private static Uri GetPreviewUri(WirelessDeviceType type, bool withHumidity = false)
        {
            if (type == WirelessDeviceType.W_100)
            {
                return withHumidity 
                    ? new Uri("pack://application:,,,/Wizard.Lite;component/Assets/Settings/w_100_19_real.jpg")
                    : new Uri("pack://application:,,,/Wizard.Lite;component/Assets/Settings/w_100_09_real.jpg");
            }
            else if(type == WirelessDeviceType.W_COM)
            {
                return new Uri("pack://application:,,,/Wizard.Lite;component/Assets/Settings/w_com_real.jpg");
            }
            else if(type == WirelessDeviceType.W_RU)
            {
                return new Uri("pack://application:,,,/Wizard.Lite;component/Assets/Settings/w_ru_real.jpg");
            }

            return null;
        }

        private void SetLayout()
        {
            if (_device == null)
            {
                return;
            }

            // The W_100 preview starts as the image without humidity; LoadW100 replaces it once
            // the ModbusId is known.
            PreviewImage.Source = new BitmapImage(GetPreviewUri(_device.Type));

            // The gateway needs no read before saving, so it is save-ready at once; its sensor
            // block is Hidden rather than Collapsed, so it keeps its layout space.
            if (_device.Type == WirelessDeviceType.W_COM)
            {
                CurrentTemperaturePanel.Visibility = Visibility.Collapsed;
                CurrentHumidityPanel.Visibility = Visibility.Collapsed;
                CurrentCo2Panel.Visibility = Visibility.Collapsed;
                ValuesPanel.Visibility = Visibility.Visible;
                GatewayValues.Visibility = Visibility.Visible;
                SensorValues.Visibility = Visibility.Hidden;
                _onSaveReady(true);
                _onSetBattery(null, null);
            }
            else
            {
                CurrentTemperaturePanel.Visibility = Visibility.Visible;
                CurrentHumidityPanel.Visibility = Visibility.Visible;
                // Humidity starts visible for both sensor types; LoadW100 may collapse it after
                // reading the ModbusId, and LoadWRu may collapse the CO2 panel shown here.
                CurrentCo2Panel.Visibility = _device.Type == WirelessDeviceType.W_100
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                ValuesPanel.Visibility = Visibility.Visible;
                GatewayValues.Visibility = Visibility.Hidden;
                SensorValues.Visibility = Visibility.Visible;
                Co2Correction.Visibility = _device.Type == WirelessDeviceType.W_100
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                // Sensors are not save-ready until a successful read fills the form and runs the
                // validation.
                _onSaveReady(false);
                _onSetBattery(null, null);
            }
        }

        private void LoadData()
        {
            // A new load ends the polling of the one before.
            var loadNumber = ++_loadNumber;
            // The loop keeps the device it started with in a local, so a later change of _device
            // does not alter what this loop reads.
            var device = _device;

            if (device == null)
            {
                // The increment above already stopped any earlier loop; this also asks the dongle
                // to drop a request still in flight.
                _dongle.TryToCancelRequest();
                return;
            }
            
            // Polls on a worker thread until one read succeeds, waiting one second between failed
            // attempts. The loop stops without a success once another load starts or the page
            // leaves the screen, and the overlay is hidden only after a success.
            Task.Run(async () =>
            {
                var success = false;

                // Checked before each attempt: once the page hides or Load runs again the counters
                // differ and the loop ends. For a type not listed below, success stays false and
                // the loop sleeps each second until then.
                while(!success && loadNumber == _loadNumber)
                {
                    if(device.Type == WirelessDeviceType.W_100)
                    {
                        success = await LoadW100(device.RfAddress);
                    }
                    else if (device.Type == WirelessDeviceType.W_COM)
                    {
                        success = await LoadWCom(device.RfAddress);
                    }
                    else if (device.Type == WirelessDeviceType.W_RU)
                    {
                        success = await LoadWRu(device.RfAddress);
                    }

                    if (!success)
                    {
                        // Sleep blocks this pool thread, not the UI thread.
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                if (success)
                    Dispatcher.Invoke(() => Overlay.Visibility = Visibility.Hidden);
            });
        }

        /// <summary>
        /// Builds register data holding only MaskData; the register is used only for the null
        /// check. The callers pass 128, which has just bit 7 set.
        /// </summary>
        private static ModbusRegisterData CreateRegisterDataWithMask(ModbusRegister register, ushort mask)
        {
            if (register == null)
            {
                return null;
            }

            return new ModbusRegisterData()
            {
                MaskData = mask
            };
        }

        /// <summary>
        /// Writes the register's default into the box, formatted through ModbusExtensions.ToString
        /// for that register; with no default the box keeps its text. The register must not be
        /// null.
        /// </summary>
        private static void SetDefaultData(TextBox textBox, ModbusRegister register)
        {
            if (!register.DefaultValue.HasValue)
            {
                return;
            }
            var defaultValue = register.DefaultValue.Value;
            textBox.Text = ModbusExtensions.ToString(defaultValue, register);
        }

        /// <summary>
        /// Another save path: cancels any pending dongle request first, then puts the form data
        /// into the dongle cache under the device address and asks the dongle to write that cache
        /// into the sensor. W_COM and any other type put null into the cache.
        /// </summary>
        private async void WriteViaGateway()
        {
            Logger.LogAction("Save settings via gateway", _device.RfAddress.ToString());

            await _dongle.TryToCancelRequest();

            Dictionary<ModbusRegister, ModbusRegisterData> data;

            switch (_device.Type)
            {
                case WirelessDeviceType.W_100: 
                    data = GetW100Data();
                    break;
                case WirelessDeviceType.W_RU:
                    data = GetWRuData();
                    break;
                default:
                    data = null;
                    break;
            }

            _dongle.WriteToCache(_device.RfAddress, data);
            _dongle.WriteIntoSensor(_device.RfAddress);
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Name edits run the same full check as value edits, since the name is validated
            // against its register too.
            TextBox_TextChanged();
        }

        /// <summary>
        /// The text changes of the four value boxes bubble up to their panel.
        /// </summary>
        private void SensorValues_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_TextChanged();
        }

        /// <summary>
        /// Validates the name and the value boxes for the device type and reports the result. The
        /// &amp;&amp; chain stops at the first invalid box, so the boxes after it keep their
        /// previous tint: with a bad name, the period and correction boxes are not checked. W_COM
        /// checks only the name, against the W_RU name register; other types count as valid.
        /// </summary>
        private void TextBox_TextChanged()
        {
            var isValid = true; 
            
            if(_device.Type == WirelessDeviceType.W_100)
            {
                isValid = IsValid(NameTextBox, W_100_Modbus.Name)
                    && IsValid(ScanPeriod.TextBox, W_100_Modbus.MeasurePeriod)
                    && IsValid(TemperatureCorrection.TextBox, W_100_Modbus.CorrectionTemperature)
                    && IsValid(HumidityCorrection.TextBox, W_100_Modbus.CorrectionRh);
            }
            else if (_device.Type == WirelessDeviceType.W_RU)
            {
                isValid = IsValid(NameTextBox, W_RU_Modbus.Name)
                    && IsValid(ScanPeriod.TextBox, W_RU_Modbus.MeasurePeriod)
                    && IsValid(TemperatureCorrection.TextBox, W_RU_Modbus.CorrectionTemperature)
                    && IsValid(HumidityCorrection.TextBox, W_RU_Modbus.CorrectionRh)
                    && IsValid(Co2Correction.TextBox, W_RU_Modbus.CorrectionCo2);
            }
            else if (_device.Type == WirelessDeviceType.W_COM)
            {
                isValid = IsValid(NameTextBox, W_RU_Modbus.Name);
            }

            // Reports whether the form can be saved.
            _onSaveReady(isValid);
        }

        /// <summary>
        /// A missing register counts as valid and leaves the box untouched; otherwise the box turns
        /// white or pink to match the register's check.
        /// </summary>
        private static bool IsValid(TextBox textBox, ModbusRegister register)
        {
            if (register == null)
            {
                return true;
            }

            var isValid = register.IsRegisterDataValid(textBox.Text);
            textBox.Background = new SolidColorBrush(isValid ? Colors.White : Colors.Pink);

            return isValid;
        }

        private void BaudrateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void ParityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void StopbitComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the eight W_100 registers in one request and returns false on a failed or empty
        /// response, which makes LoadData try again. On success Dispatcher.Invoke copies the values
        /// into the controls on the UI thread and waits until that is done before returning true.
        /// </summary>
        private async Task<bool> LoadW100(uint rfAddress)
        {
            var registers = new[]
            {
                W_100_Modbus.ModbusId,
                W_100_Modbus.Name,
                W_100_Modbus.ActualTemperature,
                W_100_Modbus.CorrectionTemperature,
                W_100_Modbus.ActualRh,
                W_100_Modbus.CorrectionRh,
                W_100_Modbus.MeasurePeriod,
                W_100_Modbus.BatState,
            };
            var response = await _dongle.ReadAsync(rfAddress, registers);

            if (!response.Success || response.Data == null)
            {
                return false;
            }

            var registerValues = response.Data;

            Dispatcher.Invoke(() =>
            {
                // The ModbusId is formatted as "0x" and four uppercase hex digits and must equal a
                // listed id, so 0xF018 matches "0xF018" and no shorter id matches a part of it.
                var hasHumiditySensor = W_100_SensorsWithHumidity.Contains("0x" + registerValues[W_100_Modbus.ModbusId].RawData.ToString("X4"));
                CurrentHumidityPanel.Visibility = hasHumiditySensor ? Visibility.Visible : Visibility.Collapsed;
                PreviewImage.Source = new BitmapImage(GetPreviewUri(_device.Type, hasHumiditySensor));

                // The address is shown as lowercase hex without padding after a fixed "0x00":
                // 0x1A2B gives "0x001a2b".
                RfAddressValue.Text = "0x00" + rfAddress.ToString("x");

                NameTextBox.Text = registerValues[W_100_Modbus.Name].StringData;
                TemperatureValue.Text = registerValues[W_100_Modbus.ActualTemperature].StringData;
                TemperatureCorrection.TextBox.Text = registerValues[W_100_Modbus.CorrectionTemperature].StringData;
                HumidityValue.Text = registerValues[W_100_Modbus.ActualRh].StringData;
                HumidityCorrection.TextBox.Text = registerValues[W_100_Modbus.CorrectionRh].StringData;
                ScanPeriod.TextBox.Text = registerValues[W_100_Modbus.MeasurePeriod].StringData;
                // Values read equal to those shown raise no text change, so the check runs here too.
                TextBox_TextChanged();

                // BatState goes to the host both as its converted number cast to int and as its
                // display text.
                _onSetBattery((int)registerValues[W_100_Modbus.BatState].ConvertedData, registerValues[W_100_Modbus.BatState].StringData);
            });

            return true;
        }

        /// <summary>
        /// Collects the W_100 registers to write: Status with mask 128, the three edited values and
        /// the name from the boxes, and RfKey and RfFrequency taken from the current project rather
        /// than from the form.
        /// </summary>
        private Dictionary<ModbusRegister, ModbusRegisterData> GetW100Data()
        {
            return new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_100_Modbus.Status, CreateRegisterDataWithMask(W_100_Modbus.Status, 128) },
                { W_100_Modbus.CorrectionTemperature, W_100_Modbus.CorrectionTemperature.CreateRegisterData(TemperatureCorrection.TextBox.Text) },
                { W_100_Modbus.CorrectionRh, W_100_Modbus.CorrectionRh.CreateRegisterData(HumidityCorrection.TextBox.Text) },
                { W_100_Modbus.MeasurePeriod, W_100_Modbus.MeasurePeriod.CreateRegisterData(ScanPeriod.TextBox.Text) },
                { W_100_Modbus.Name, W_100_Modbus.Name.CreateRegisterData(NameTextBox.Text) },
                { W_100_Modbus.RfKey, W_100_Modbus.RfKey.CreateRegisterData(RfProjectManager.Project.Password) },
                { W_100_Modbus.RfFrequency, W_100_Modbus.RfFrequency.CreateRegisterData(RfProjectManager.Project.Frequency.ToString()) }
            };
        }

        /// <summary>
        /// Sends the whole W_100 dictionary in one write to the device address.
        /// </summary>
        private async Task WriteW100()
        {
            await _dongle.WriteAsync(_device.RfAddress, GetW100Data());
        }

        /// <summary>
        /// Reads baud rate, parity and name for the gateway; returns false on failure, like the
        /// sensor loads.
        /// </summary>
        private async Task<bool> LoadWCom(uint rfAddress)
        {
            var registers = new[] 
            { 
                W_COM_Modbus.Baudrate,
                W_COM_Modbus.Parity,
                W_COM_Modbus.Name 
            };
            var response = await _dongle.ReadAsync(rfAddress, registers);

            if (!response.Success || response.Data == null)
            {
                return false;
            }

            var registerValues = response.Data;

            // The Parity register packs two settings: clearing bit 2 leaves the parity index, and
            // bit 2 alone gives the stop-bit index, 1 when set and 0 when clear. GetWComData
            // builds the same layout back.
            var parity = registerValues[W_COM_Modbus.Parity].RawData;
            parity = parity.SetBit(false, 2);
            var stopbit = registerValues[W_COM_Modbus.Parity].RawData.GetBit(2) ? 1 : 0;

            Dispatcher.Invoke(() =>
            {
                RfAddressValue.Text = "0x00" + rfAddress.ToString("x");

                NameTextBox.Text = registerValues[W_COM_Modbus.Name].StringData;
                // The baud index is the GetMsb value minus 10; GetWComData adds the 10 back, so
                // index 3 is written from the byte 13.
                BaudrateComboBox.SelectedIndex = registerValues[W_COM_Modbus.Baudrate].RawData.GetMsb() - 10;
                ParityComboBox.SelectedIndex = parity;
                StopbitComboBox.SelectedIndex = stopbit;
            });

            return true;
        }

        /// <summary>
        /// Rebuilds the gateway registers from the combo boxes. It packs the stop-bit choice into
        /// bit 2 of the parity value and offsets the baud index by 10 before AppendLsb(1). Each
        /// value is passed to CreateRegisterData as text.
        /// </summary>
        private Dictionary<ModbusRegister, ModbusRegisterData> GetWComData()
        {
            var parity = (ushort)ParityComboBox.SelectedIndex;

            if (StopbitComboBox.SelectedIndex == 1)
            {
                parity = parity.SetBit(true, 2);
            }

            return new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_COM_Modbus.Baudrate, W_COM_Modbus.Baudrate.CreateRegisterData(((byte)(BaudrateComboBox.SelectedIndex + 10)).AppendLsb(1).ToString()) },
                { W_COM_Modbus.Parity, W_COM_Modbus.Parity.CreateRegisterData(parity.ToString()) },
                { W_COM_Modbus.Name, W_COM_Modbus.Name.CreateRegisterData(NameTextBox.Text) },
            };
        }

        private async Task WriteWCom()
        {
            await _dongle.WriteAsync(_device.RfAddress, GetWComData());
        }

        /// <summary>
        /// Reads the ten W_RU registers, which are the W_100 set plus ActualCo2 and CorrectionCo2,
        /// and fills the form like LoadW100. Unlike LoadW100, it leaves the humidity panel and the
        /// preview image as SetLayout set them.
        /// </summary>
        private async Task<bool> LoadWRu(uint rfAddress)
        {
            var registers = new[]
            {
                W_RU_Modbus.ModbusId,
                W_RU_Modbus.Name,
                W_RU_Modbus.ActualTemperature,
                W_RU_Modbus.CorrectionTemperature,
                W_RU_Modbus.ActualRh,
                W_RU_Modbus.CorrectionRh,
                W_RU_Modbus.ActualCo2,
                W_RU_Modbus.CorrectionCo2,
                W_RU_Modbus.MeasurePeriod,
                W_RU_Modbus.BatState,
            };
            var response = await _dongle.ReadAsync(rfAddress, registers);

            if (!response.Success || response.Data == null)
            {
                return false;
            }

            var registerValues = response.Data;

            Dispatcher.Invoke(() =>
            {
                // The CO2 panel is shown only when the reported ModbusId equals one of the listed
                // ids, matched as in the humidity check.
                CurrentCo2Panel.Visibility = 
                    W_RU_SensorsWithCo2.Contains("0x" + registerValues[W_RU_Modbus.ModbusId].RawData.ToString("X4")) 
                        ? Visibility.Visible 
                        : Visibility.Collapsed;

                RfAddressValue.Text = "0x00" + rfAddress.ToString("x");

                NameTextBox.Text = registerValues[W_RU_Modbus.Name].StringData;
                TemperatureValue.Text = registerValues[W_RU_Modbus.ActualTemperature].StringData;
                TemperatureCorrection.TextBox.Text = registerValues[W_RU_Modbus.CorrectionTemperature].StringData;
                HumidityValue.Text = registerValues[W_RU_Modbus.ActualRh].StringData;
                HumidityCorrection.TextBox.Text = registerValues[W_RU_Modbus.CorrectionRh].StringData;
                Co2Value.Text = registerValues[W_RU_Modbus.ActualCo2].StringData;
                Co2Correction.TextBox.Text = registerValues[W_RU_Modbus.CorrectionCo2].StringData;
                ScanPeriod.TextBox.Text = registerValues[W_RU_Modbus.MeasurePeriod].StringData;
                // Values read equal to those shown raise no text change, so the check runs here too.
                TextBox_TextChanged();

                _onSetBattery((int)registerValues[W_RU_Modbus.BatState].ConvertedData, registerValues[W_RU_Modbus.BatState].StringData);
            });

            return true;
        }

        /// <summary>
        /// Same set as GetW100Data plus CorrectionCo2, so the CO2 correction is written even when
        /// the CO2 reading panel is collapsed.
        /// </summary>
        private Dictionary<ModbusRegister, ModbusRegisterData> GetWRuData()
        {
            return new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_RU_Modbus.Status, CreateRegisterDataWithMask(W_RU_Modbus.Status, 128) },
                { W_RU_Modbus.CorrectionTemperature, W_RU_Modbus.CorrectionTemperature.CreateRegisterData(TemperatureCorrection.TextBox.Text) },
                { W_RU_Modbus.CorrectionRh , W_RU_Modbus.CorrectionRh.CreateRegisterData(HumidityCorrection.TextBox.Text) },
                { W_RU_Modbus.MeasurePeriod, W_RU_Modbus.MeasurePeriod.CreateRegisterData(ScanPeriod.TextBox.Text) },
                { W_RU_Modbus.Name, W_RU_Modbus.Name.CreateRegisterData(NameTextBox.Text) },
                { W_RU_Modbus.RfKey, W_RU_Modbus.RfKey.CreateRegisterData(RfProjectManager.Project.Password) },
                { W_RU_Modbus.RfFrequency, W_RU_Modbus.RfFrequency.CreateRegisterData(RfProjectManager.Project.Frequency.ToString()) },
                { W_RU_Modbus.CorrectionCo2 , W_RU_Modbus.CorrectionCo2.CreateRegisterData(Co2Correction.TextBox.Text) }
            };
        }

        /// <summary>
        /// Sends the W_RU dictionary in one write; OnSave awaits it before hiding the overlay.
        /// </summary>
        private async Task WriteWRu()
        {
            await _dongle.WriteAsync(_device.RfAddress, GetWRuData());
        }
    }
}
