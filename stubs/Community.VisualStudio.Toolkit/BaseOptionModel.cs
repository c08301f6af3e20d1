// Stand-in for Community.VisualStudio.Toolkit: an options model kept in the host's user settings store, and the
// Tools > Options page that edits it.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Settings;

namespace Community.VisualStudio.Toolkit
{
    public abstract class BaseOptionModel<T> where T : BaseOptionModel<T>, new()
    {
        private static T _liveModel;

        /// <summary>
        /// The one instance the options page edits, loaded from the settings store on first use.
        /// </summary>
        public static Task<T> GetLiveInstanceAsync()
        {
            // The instance is created and loaded synchronously with no locking, whereas the
            // toolkit loads it asynchronously through an AsyncLazy.
            if (_liveModel == null)
            {
                _liveModel = new T();
                _liveModel.Load();
            }
            return Task.FromResult(_liveModel);
        }

        /// <summary>
        /// This stub has only synchronous Load and Save, while the toolkit also offers LoadAsync,
        /// SaveAsync and a Saved event.
        /// </summary>
        public virtual void Load()
        {
            WritableSettingsStore store = GetStore();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (store.PropertyExists(CollectionName, property.Name))
                {
                    string text = store.GetString(CollectionName, property.Name);
                    property.SetValue(this, Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }

        public virtual void Save()
        {
            WritableSettingsStore store = GetStore();
            if (!store.CollectionExists(CollectionName))
            {
                store.CreateCollection(CollectionName);
            }
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                store.SetString(CollectionName, property.Name,
                    Convert.ToString(property.GetValue(this), CultureInfo.InvariantCulture));
            }
        }

        private string CollectionName => typeof(T).FullName;

        private static WritableSettingsStore GetStore()
        {
            return new ShellSettingsManager(ServiceProvider.GlobalProvider).GetWritableSettingsStore(SettingsScope.UserSettings);
        }
    }

    public abstract class BaseOptionPage<T> : DialogPage where T : BaseOptionModel<T>, new()
    {
        private readonly T _model = BaseOptionModel<T>.GetLiveInstanceAsync().Result;

        public override object AutomationObject => _model;

        public override void LoadSettingsFromStorage()
        {
            _model.Load();
        }

        public override void SaveSettingsToStorage()
        {
            _model.Save();
        }
    }
}
