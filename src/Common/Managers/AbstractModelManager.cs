using System.Collections.Generic;
using Common.Model;

namespace Common.Managers
{
    /// <summary>
    /// Builds the game's model modules, gathers their defaults, downloads the remote values for
    /// modelVersion and hands the settings to every module.
    /// </summary>
    public abstract class AbstractModelManager : Manager
    {
        protected abstract int modelVersion { get; }

        protected abstract List<ModelModule> ConstructModelModules();

        public override void Init()
        {
            List<ModelModule> modules = ConstructModelModules();

            ModelDescription description = new ModelDescription();
            foreach (ModelModule module in modules)
            {
                module.FillModelDescription(description);
            }

            ModelSettings settings = new ModelSettings(description, RemoteSettingsServer.Download(modelVersion));
            foreach (ModelModule module in modules)
            {
                module.settings = settings;
            }

            // Every module holds the settings before any of them reacts to the download.
            foreach (ModelModule module in modules)
            {
                module.OnModelDownloaded();
            }
        }
    }
}
