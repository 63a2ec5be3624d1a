/*
 * Code-behind for the project-selection page. It lists recently used project files, tracks which
 * one is selected, and loads a project either from that selection or from a file chosen in a
 * dialog. Loading goes through RfProjectManager; on success it records the file in the recent
 * list, and it reports the outcome via OnChangeMessage. The loaded project is kept in
 * _loadedProject for the caller to read. Both callbacks are invoked without null checks, so the
 * owner must assign them before any click or load.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Microsoft.Win32;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Wizard.Lite.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectSelection;

public partial class ProjectSelectionPage
{
    public Action<string> OnChangeMessage { get; set; }

    public Action<string> OnSelectProject { get; set; }

    private string _selectedProject;

    private RfProject _loadedProject;

    public ProjectSelectionPage()
    {
        InitializeComponent();
        LoadRecentlyProjects();
    }

    public RfProject LoadSelectedProject()
    {
        // On failure LoadProject clears _loadedProject, so null is returned.
        LoadProject(_selectedProject);
        return _loadedProject;
    }

    public RfProject LoadNewProject()
    {
        var openFileDialog = new OpenFileDialog
        {
            Filter = "JSON files (*.json)|*.json"
        };

        // The dialog opens in a Projects folder next to the executable when that folder exists,
        // otherwise in the dialog's default location.
        var projectPath = Path.Join(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Projects");
        if (Directory.Exists(projectPath))
        {
            openFileDialog.InitialDirectory = projectPath;
        }

        // A cancelled or closed dialog returns null without touching _loadedProject or the
        // message.
        if (!openFileDialog.ShowDialog().GetValueOrDefault(false))
        {
            return null;
        }

        var file = openFileDialog.FileName;
        LoadProject(file);

        return _loadedProject;
    }

    public void LoadProject(string projectPath)
    {
        if (RfProjectManager.LoadProject(projectPath) == false)
        {
            _loadedProject = null;
            OnChangeMessage("File is not valid.");
            return;
        }
            
        Logger.LogAction("Load project");
        _loadedProject = RfProjectManager.Project;

        AppData.GetInstance().AddRecentlyFile(_loadedProject.Name, projectPath);

        OnChangeMessage(null);
    }

    private void LoadRecentlyProjects()
    {
        foreach (var (filePath, name) in AppData.GetInstance().GetRecentlyFiles())
        {
            ProjectList.Children.Add(new ListItem(name, filePath)
            {
                Selectable = true,
                OnClick = () => OnProjectClick(filePath)
            });
        }
    }

    /// <summary>
    /// Clicking the already selected item deselects it. Each item's highlight is set by comparing
    /// its details text with the stored path, and OnSelectProject receives either that path or
    /// null.
    /// </summary>
    private void OnProjectClick(string selectedProject)
    {
        if (_selectedProject == selectedProject)
        {
            _selectedProject = null;
        }
        else
        {
            _selectedProject = selectedProject;
        }

        foreach (var e in ProjectList.Children)
        {
            if (e is ListItem item)
            {
                item.Selected = item.DetailsTextBlock.Text == _selectedProject;
            }
        }

        OnSelectProject(_selectedProject);
    }
}
