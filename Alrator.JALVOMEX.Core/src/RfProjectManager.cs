using Alrator.JALVOMEX.Core.Rf;
using Newtonsoft.Json;

namespace Alrator.JALVOMEX.Core
{
    /// <summary>
    /// A Manager responsible for handling of project's files (json and mkp).
    /// </summary>
    public static class RfProjectManager
    {
        /// <summary>
        /// Represents project, which is currently contains in ram.
        /// </summary>
        public static RfProject Project { get; private set; }
        /// <summary>
        /// Represents legacy project (mkp), which is currently contains in ram.
        /// </summary>
        public static byte[] LegacyProject { get; private set; }
        /// <summary>
        /// The file name depends on Project.Name, so a null name (possible after a JSON load) makes
        /// Path.Combine throw.
        /// </summary>
        public static string ProjectFile => Path.Combine(GetProjectDirectory(), Project.Name + ".json");
        /// <summary>
        /// This uses the ".mkt" extension; LoadProject reads the legacy bytes from this same path.
        /// </summary>
        public static string LegacyProjectFile => Path.Combine(GetProjectDirectory(), Project.Name + ".mkt");
        public static string ReportFile => Path.Combine(GetReportDirectory(), Project.Name + ".txt");

        /// <summary>
        /// Runs before first use, so Project is never null on first access and both folders exist
        /// before any save.
        /// </summary>
        static RfProjectManager()
        {
            InitNewProject();

            // The folders sit under the current working directory, so a change of working
            // directory moves where projects and reports go.
            var projDir = GetProjectDirectory();
            if (!Directory.Exists(projDir))
            {
                Directory.CreateDirectory(projDir);
            }

            var reportDir = GetReportDirectory();
            if (!Directory.Exists(reportDir))
            {
                Directory.CreateDirectory(reportDir);
            }
        }

        /// <summary>
        /// Create new empty project in the RAM and overrides current.
        /// </summary>
        public static void InitNewProject()
        {
            Project = new RfProject();
        }

        /// <summary>
        /// Loads project from the .json
        /// </summary>
        /// <param name="projectFile"> Json file to load </param>
        /// <returns>True if the loaded project has a name and a password.</returns>
        public static bool LoadProject(string projectFile)
        {
            try
            {
                // A missing or unreadable file counts as a failed load.
                var projectData = File.ReadAllText(projectFile);
                // Project is replaced before the legacy file is read, so a failure there returns
                // false but leaves the new project in memory; empty or "null" content gives an empty
                // project, never null.
                Project = JsonConvert.DeserializeObject<RfProject>(projectData) ?? new RfProject();
                // The legacy file path comes from the newly loaded project's name, not from
                // projectFile.
                LegacyProject = File.ReadAllBytes(LegacyProjectFile);
                // A project without a name or a password counts as a failed load, even though it
                // stays loaded.
                return !(string.IsNullOrEmpty(Project.Name) || string.IsNullOrEmpty(Project.Password));
            }
            catch { return false; }
        }
        /// <summary>
        /// Saves project into the .json file in the default place (programm_directory/Projects/).
        /// </summary>
        public static void SaveProject()
        {
            var jsonProject = JsonConvert.SerializeObject(Project, Formatting.Indented);
            File.WriteAllText(ProjectFile, jsonProject);
        }

        public static void SaveLegacyProject(byte[] projectData)
        {
            // The in-memory copy is updated before the write, so it is set even if the file write
            // throws.
            LegacyProject = projectData;
            File.WriteAllBytes(LegacyProjectFile, projectData);
        }

        public static void SaveReport(RfReport report)
        {
            // This overwrites any earlier report for a project of the same name.
            File.WriteAllText(ReportFile, report.ToString());
        }

        private static string GetProjectDirectory()
        {
            return Path.Combine(Directory.GetCurrentDirectory(), "Projects");
        }

        private static string GetReportDirectory()
        {
            return Path.Combine(Directory.GetCurrentDirectory(), "Reports");
        }
    }
}
