// Stand-in for TabTale's state models and IStateData (TabTale, TabTale.Plugins), written for this project from their callers.
// A model's data is kept as JSON in Application.persistentDataPath/<GetStateName()>.json.
using System.IO;
using System.Text.Json;
using TabTale.Plugins;
using UnityEngine;

namespace TabTale.Plugins
{
    public interface IStateData
    {
        string GetStateName();
    }
}

namespace TabTale
{
    // Loads the saved data when made, or starts from the data's defaults; Save writes it back.
    public class StateModel<TData> where TData : class, IStateData, new()
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        protected TData _data;

        public StateModel()
        {
            Load();
        }

        public string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, new TData().GetStateName() + ".json"); }
        }

        public void Load()
        {
            string path = FilePath;
            _data = File.Exists(path) ? JsonSerializer.Deserialize<TData>(File.ReadAllText(path), options) : null;
            if (_data == null)
                _data = new TData();
        }

        public bool Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(_data, options));
            return true;
        }
    }

    public class InventoryStateModel
    {
    }

    public class GameStateModel
    {
    }

    // An item of the store's configuration, as a purchase names it.
    public class ItemConfigData
    {
    }
}
