/*
 * Sets up the project-selection screen, where the user either opens a project from the recent list
 * or picks a file from disk. Both paths lead to the editing page with the loaded project. The page
 * talks back through two callbacks: OnChangeMessage shows an error line under the content, and
 * OnSelectProject enables or disables the first button. Each callback calls onUpdateData so the
 * host redraws.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using Button = Alrator.JALVOMEX.Wizard.Lite.Layouts.Button;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectSelection;

public class ProjectSelectionData : CommonLayoutData
{
    public ProjectSelectionData(System.Action<ProjectSelectionData> onUpdateData)
    {
        var displayedPage = new ProjectSelectionPage();
            
        Title = "Project Selection";
        Content = displayedPage;
        ActionButtons = new List<Button>
        {
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Open project file",
                IsDisabled = true,
                OnClick = () =>
                {
                    var project = displayedPage.LoadSelectedProject();
                    // A null result means loading failed. The page has already reported "File is
                    // not valid." through OnChangeMessage, so the user stays on this screen.
                    if (project == null)
                    {
                        return;
                    }
                    Navigator.GoTo(Page.ProjectEditing, project);
                }
            },
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Load project file",
                OnClick = () =>
                {
                    var project = displayedPage.LoadNewProject();
                    if (project == null)
                    {
                        return;
                    }
                    Navigator.GoTo(Page.ProjectEditing, project);
                }
            }
        };

        displayedPage.OnChangeMessage = (message) =>
        {
            // A null message, sent after a successful load, gives an empty text block, which
            // clears any earlier error.
            CustomBottomContent = new TextBlock
            {
                FontSize = 14,
                Foreground = new SolidColorBrush(Colors.Red),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Text = message
            };
            onUpdateData(this);
        };

        displayedPage.OnSelectProject = (project) =>
        {
            // Index 0 is "Open project file"; a null path from a deselect disables it again.
            ActionButtons[0].IsDisabled = project == null;
            onUpdateData(this);
        };
    }
}
