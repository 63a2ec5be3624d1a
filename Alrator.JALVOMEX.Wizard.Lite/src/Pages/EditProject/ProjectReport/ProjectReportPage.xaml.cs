/*
 * Code-behind for a page whose click handler opens Windows Explorer with the project's report file
 * selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Alrator.JALVOMEX.Core;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectReport
{
    public partial class ProjectReportPage : UserControl
    {
        public ProjectReportPage()
        {
            InitializeComponent();
        }

        private void RevealReportFile(object sender, RoutedEventArgs e)
        {
            // Quoting the path keeps a path with spaces as one argument to the select switch.
            Process.Start("explorer.exe", String.Format("/select,\"{0}\"", RfProjectManager.ReportFile));
        }
    }
}
