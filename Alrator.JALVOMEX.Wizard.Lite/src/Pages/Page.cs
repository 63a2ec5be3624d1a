/*
 * Names each wizard page that Navigator.GoTo and GoBack take; a pair such as DeviceSetupEdit and
 * DeviceSetupNew serves the editing and creation flows.
 */
namespace Alrator.JALVOMEX.Wizard.Lite.Pages
{
    public enum Page
    {
        Signpost,
        BaseProjectSetup,
        DeviceSetupEdit,
        DeviceSetupNew,
        GatewaySelection,
        SensorSelectionEdit,
        SensorSelectionNew,
        DeviceOverview,
        ProjectCreationEdit,
        ProjectCreationNew,
        ProjectCreationReport,
        ProjectSelection,
        ProjectEditing,
        DeviceEditing,
        ProjectReport
    }
}
