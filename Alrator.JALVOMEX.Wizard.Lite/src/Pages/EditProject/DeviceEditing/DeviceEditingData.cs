/*
 * Builds the layout data for a device setup screen by wrapping a DeviceEditingPage with a title,
 * Save and Reset buttons and an optional battery readout in the bottom area. The page calls back
 * when its readiness changes, which toggles Save, and when battery data changes, which rebuilds
 * the bottom content. Both callbacks then pass this object to onUpdateData so the host can redraw.
 * LoadWithParams forwards the navigation argument to the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Controls;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using Button = Alrator.JALVOMEX.Wizard.Lite.Layouts.Button;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.DeviceEditing;

public class DeviceEditingData : CommonLayoutData
{
    public DeviceEditingData(Action<DeviceEditingData> onUpdateData)
    {
        var deviceEditingPage = new DeviceEditingPage((isReady) =>
        {
            // Index 0 is the Save button, so this relies on the page calling back only after
            // ActionButtons is assigned below.
            ActionButtons[0].IsDisabled = !isReady;
            onUpdateData(this);
        }, (percentage, text) =>
        {
            // A null percentage removes the battery readout entirely instead of showing an empty
            // one.
            if (percentage == null)
            {
                this.CustomBottomContent = null;
            }
            else
            {
                // The row holds the battery icon, a fixed label and the page-supplied text. The
                // label's foreground is then bound to the GreyBrush resource so it follows
                // resource changes.
                this.CustomBottomContent = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        new Battery()
                        {
                            Percentage = percentage.Value,
                            Margin = new System.Windows.Thickness(16, 0, 0, 0)
                        },
                        new TextBlock()
                        {
                            FontSize = 14,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Margin = new System.Windows.Thickness(10, 0, 0, 0),
                            Text = "Battery Level"
                        },
                        new TextBlock()
                        {
                            FontSize = 14,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Margin = new System.Windows.Thickness(10, 0, 0, 0),
                            Text = text
                        },
                    }
                };

                (((StackPanel)this.CustomBottomContent).Children[1] as TextBlock).SetResourceReference(TextBlock.ForegroundProperty, "GreyBrush");
            }

            onUpdateData(this);
        });

        Title = "Device Setup";
        Content = deviceEditingPage;
        ActionButtons = new List<Button>()
        {
            new Button() {
                Type = ButtonType.Primary,
                Label = "Save",
                IsDisabled = true,
                OnClick = async () =>
                {
                    // Navigation waits for the save to finish; if OnSave throws, GoBack is not
                    // reached.
                    await deviceEditingPage.OnSave();
                    Navigator.GoBack();
                }
            },
            new Button() {
                Type = ButtonType.Secondary,
                Label = "Reset",
                OnClick = () => deviceEditingPage.OnReset()
            }
        };
    }

    /// <summary>
    /// Data that is not an IWirelessDevice reaches Load as null.
    /// </summary>
    public override void LoadWithParams(object data)
    {
        ((Content as DeviceEditingPage)!).Load(data as IWirelessDevice);
    }
}
