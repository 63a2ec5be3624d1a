/*
 * Maps each run type to a list of pages. The create-project run lists five pages, from base setup
 * to the creation report, and the write-project run lists none.
 */
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages
{
    public enum RunType
    {
        CreateNewProject,
        WriteProject
    }

    public class Wizard
    {
        /// <summary>
        /// A public field filled by the constructor with one entry per RunType value.
        /// </summary>
        public IDictionary<RunType, IList<Page>> Runs;

        public Wizard()
        {
            Runs = new Dictionary<RunType, IList<Page>>
            {
                {
                    RunType.CreateNewProject,
                    new List<Page>
                        {
                            Page.BaseProjectSetup,
                            Page.GatewaySelection,
                            Page.SensorSelectionNew,
                            Page.DeviceOverview,
                            Page.ProjectCreationReport
                        }
                },
                {
                    RunType.WriteProject,
                    new List<Page>
                        {
                        }
                }
            };
        }
    }
}
