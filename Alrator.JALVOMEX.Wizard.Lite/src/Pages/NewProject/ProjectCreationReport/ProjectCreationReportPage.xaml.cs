/*
 * Final page of the new-project flow: it opens Explorer on the created files or moves on to
 * editing the project held by the shared manager.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.ProjectCreationReport
{
    public partial class ProjectCreationReportPage : UserControl
    {
        public ProjectCreationReportPage()
        {
            InitializeComponent();
        }

        private void RevealProjectFile(object sender, RoutedEventArgs e)
        {
            // "/select," opens the containing folder with the file highlighted; the quotes keep
            // paths with spaces whole.
            Process.Start("explorer.exe", $"/select,\"{Core.RfProjectManager.ProjectFile}\"");
        }

        private void RevealReportFile(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", $"/select,\"{Core.RfProjectManager.ReportFile}\"");
        }

        private void GoToSettingsSensors(object sender, RoutedEventArgs e)
        {
            Navigator.RemoveHistory(Page.Signpost);
            Navigator.GoTo(Page.ProjectEditing, Core.RfProjectManager.Project);
        }
    }
}
