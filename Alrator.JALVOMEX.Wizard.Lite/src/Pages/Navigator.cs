/*
 * Static navigator built on a history list and on one page data object per Page, created once in a
 * static dictionary and reused on every visit, so page state carries over between visits. GoTo
 * pushes a page unless it is already on top, logs its title, hands its data to UpdateLayout and
 * then loads it with parameters. GoBack pops and reloads whatever is now on top. UpdateLayout must
 * be set before the first navigation, and the lambdas given to page data call it later when a page
 * asks for a relayout.
 */
using Alrator.JALVOMEX.Core.Utils;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using Alrator.JALVOMEX.Wizard.Lite.Pages.Common.DeviceSetup;
using Alrator.JALVOMEX.Wizard.Lite.Pages.Common.ProjectCreation;
using Alrator.JALVOMEX.Wizard.Lite.Pages.Common.SensorSelection;
using Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.DeviceEditing;
using Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectEditing;
using Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectReport;
using Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectSelection;
using Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.BaseSetup;
using Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.DeviceOverview;
using Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.GatewaySelection;
using Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.ProjectCreationReport;
using Alrator.JALVOMEX.Wizard.Lite.Pages.Signpost;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages
{

    public static class Navigator
    {
        /// <summary>
        /// Set by the host window and called with a page's data whenever the shown page or its
        /// layout changes.
        /// </summary>
        public static Action<ILayoutData> UpdateLayout { get; set; }

        private static readonly IList<Page> _history = new List<Page>();
        /// <summary>
        /// Last throws on an empty history, so read this only after the first GoTo.
        /// </summary>
        public static Page Current => _history.Last();
        /// <summary>
        /// Returns the title of the entry below the top. For example, the history [Signpost,
        /// BaseProjectSetup] gives Signpost's title, and fewer than two entries give null.
        /// </summary>
        public static string PreviousPageTitle => _history.Count < 2 ? null : _contentData[_history[_history.Count - 2]].Title;
        /// <summary>
        /// The lambdas refer to the UpdateLayout property by name, so they use whatever value it
        /// holds when they are called, not its value at static initialization.
        /// </summary>
        private static readonly IDictionary<Page, ILayoutData> _contentData = new Dictionary<Page, ILayoutData>()
        {
            #region Signpost
            { Page.Signpost, new SignpostData() },
            #endregion

            #region NewProject
            { Page.BaseProjectSetup, new BaseSetupData((BaseSetupData data) => UpdateLayout(data)) },
            { Page.DeviceSetupEdit, new DeviceSetupData_Edit((DeviceSetupData_Edit data) => UpdateLayout(data)) },
            { Page.DeviceSetupNew, new DeviceSetupData_New((DeviceSetupData_New data) => UpdateLayout(data)) },
            { Page.GatewaySelection, new GatewaySelectionData((GatewaySelectionData data) => UpdateLayout(data)) },
            { Page.SensorSelectionEdit, new SensorSelectionData_Edit((SensorSelectionData_Edit data) => UpdateLayout(data)) },
            { Page.SensorSelectionNew, new SensorSelectionData_New((SensorSelectionData_New data) => UpdateLayout(data)) },
            { Page.DeviceOverview, new DeviceOverviewData() },
            { Page.ProjectCreationEdit, new ProjectCreationData_Edit((ProjectCreationData_Edit data) => UpdateLayout(data)) },
            { Page.ProjectCreationNew, new ProjectCreationData_New((ProjectCreationData_New data) => UpdateLayout(data)) },
            { Page.ProjectCreationReport, new ProjectCreationReportData() },
            #endregion

            #region EditProject
            { Page.ProjectSelection, new ProjectSelectionData((ProjectSelectionData data) => UpdateLayout(data)) },
            { Page.ProjectEditing, new ProjectEditingData((ProjectEditingData data) => UpdateLayout(data)) },
            { Page.DeviceEditing, new DeviceEditingData((DeviceEditingData data) => UpdateLayout(data)) },
            { Page.ProjectReport, new ProjectReportData() },
            #endregion
        };

        public static void GoTo(Page page, object pageParams = null)
        {
            // Going to the page already on top skips the push, the log and the relayout but still
            // reloads the page. This is how Signpost gets a new DongleStatus while it is shown.
            if (_history.LastOrDefault() != page)
            {
                _history.Add(page);

                Logger.LogAction(_contentData[page].Title);

                UpdateLayout(_contentData[page]);
            }

            _contentData[page].LoadWithParams(pageParams);
        }


        public static void GoBack()
        {
            _history.Remove(_history.Last());

            Logger.LogAction(_contentData[_history.Last()].Title);

            UpdateLayout(_contentData[_history.Last()]);
            // Calls Load, not LoadWithParams, so the revealed page gets no parameters. If only one
            // entry was left before the pop, Last throws here.
            _contentData[_history.Last()].Load();
        }
        public static void GoBack(Page untilPage)
        {
            // Pops until untilPage is on top. If untilPage was never in the history, the list
            // empties and the Last call below throws.
            while (_history.Any() && _history.LastOrDefault() != untilPage)
            {
                _history.Remove(_history.Last());
            }

            Logger.LogAction(_contentData[_history.Last()].Title);

            UpdateLayout(_contentData[_history.Last()]);
            _contentData[_history.Last()].Load();
        }

        public static void RemoveHistory(Page untilPage)
        {
            // Trims the history the same way as GoBack(untilPage) but shows and loads nothing. An
            // untilPage that is absent clears the whole history.
            while (_history.Any() && _history.LastOrDefault() != untilPage)
            {
                _history.Remove(_history.Last());
            }
        }
    }
}
