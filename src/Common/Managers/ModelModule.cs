using Common.Model;

namespace Common.Managers
{
    /// <summary>
    /// One group of remotely tuned settings: it gives the defaults of its keys and reads their values
    /// from settings once the model is downloaded.
    /// </summary>
    public abstract class ModelModule
    {
        protected internal ModelSettings settings;

        public ModelModule()
        {
        }

        public abstract void FillModelDescription(ModelDescription descriptions);

        public abstract void OnModelDownloaded();
    }
}
